using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// A specialized implementation of a SortedList using long as a key and DataPoint as a value - 
    /// specified access is provided for efficient look-up (with and without interpolation/extrapolation).
    /// </summary>
    [DataContract]
    [KnownType(typeof (DataPoint))]
    [KnownType(typeof (SortedList<long, DataPoint>))]
    public class DataPointList {
        private SortedList<long, DataPoint> m_dataPoints;

        [DataMember]
        private SortedList<long, DataPoint> DataPoints {
            get { return m_dataPoints; }
            set { m_dataPoints = value; }
        }

        /// <summary>
        /// The list is keyed by time in ticks, so at most one point can be held for any given time.
        /// </summary>
        public DataPointList() {
            DataPoints = new SortedList<long, DataPoint>();
        }

        /// <summary>
        /// The new SortedList copies its entries, but DataPoint is a class, so both lists still
        /// share the same point objects.
        /// </summary>
        public DataPointList CopyDeep() {
            var copy = new DataPointList();
            copy.DataPoints = new SortedList<long, DataPoint>(this.DataPoints);
            return copy;
        }

        /// <summary>
        /// Makes a copy of the list, but is only used for testing and debugging purposes.
        /// </summary>
        public DataPointList CopyDeep(DataPointListCopyMode mode) {
            // The Debug.Assert only fires in debug builds; in release builds Shallow matches no
            // case and an empty list is returned.
            Debug.Assert(mode != DataPointListCopyMode.Shallow,
                "Shallow copy is not allowed here, use other objects.");
            var newList = new DataPointList();
            switch (mode) {
                case DataPointListCopyMode.DeepWithTimesOnly:
                    foreach (var dataPoint in DataPoints) {
                        // The point object is added as is and not copied, so both lists share it,
                        // value included.
                        newList.AddPoint(dataPoint.Value);
                    }
                    break;
                case DataPointListCopyMode.DeepWithTimesAndFlagsOnly:
                    foreach (var dataPoint in DataPoints) {
                        newList.AddPoint(
                            new DataPoint(dataPoint.Value.Time, double.NaN, dataPoint.Value.Flags));
                    }
                    break;
                case DataPointListCopyMode.Deep:
                    foreach (var dataPoint in DataPoints) {
                        newList.AddPoint(
                            new DataPoint(dataPoint.Value.Time, dataPoint.Value.Value,
                                dataPoint.Value.Flags));
                    }
                    break;
            }
            return newList;
        }

        public void AddRange(DataPointList list) {
            foreach (DataPoint item in list.DataPoints.Values) {
                // Each point is copied, and an existing point at the same time is replaced rather
                // than duplicated.
                DataPoints[item.Time] = new DataPoint(item);
            }
        }

        public void RemovePoints(IEnumerable<DataPoint> points) {
            foreach (DataPoint item in points) {
                DataPoints.Remove(item.Time);
            }
        }

        public void AddPoint(DataPoint point) {
            // The indexer overwrites any point already at this time instead of throwing on a
            // duplicate key.
            DataPoints[point.Time] = point;
        }

        public bool RemovePoint(long timeToRemove) {
            return DataPoints.Remove(timeToRemove);
        }

        public void RemovePointsFrom(long startTime) {
            var keys = DataPoints.Keys;

            // FirstOrDefault returns 0 when no key is at or after startTime, so 0 is read as
            // nothing to remove.
            var firstKeyNotLessThanStartTime = keys.FirstOrDefault(key => key >= startTime);

            if (firstKeyNotLessThanStartTime != 0) {
                var endIndex = keys.IndexOf(firstKeyNotLessThanStartTime);

                // Removing from the end backwards keeps the lower indices valid while the loop
                // runs.
                for (var i = keys.Count - 1; i >= endIndex; i--) {
                    DataPoints.RemoveAt(i);
                }
            }
        }

        public DataPoint GetPoint(long timeToGet, TimeMatch timeMatch) {
            if ((timeMatch & TimeMatch.Exact) == TimeMatch.Exact) {
                DataPoint foundPoint;
                if (DataPoints.TryGetValue(timeToGet, out foundPoint)) {
                    return foundPoint;
                }
            }

            if ((timeMatch & TimeMatch.ClosestPrevious) != 0) {
                // LastOrDefault walks the keys in order and gives the latest key before the
                // requested time, or 0 if there is none.
                long firstLower = DataPoints.Keys.LastOrDefault(key => key < timeToGet);

                if (firstLower != 0) {
                    return DataPoints[firstLower];
                }
            }

            if ((timeMatch & TimeMatch.ClosestNext) != 0) {
                long firstHigher = DataPoints.Keys.FirstOrDefault(key => key > timeToGet);

                if (firstHigher != 0) {
                    return DataPoints[firstHigher];
                }
            }

            // When nothing matches, the shared Empty point is returned instead of null, with time
            // long.MaxValue and value NaN.
            return DataPoint.Empty;
        }

        public void Clear() {
            // A new list is assigned instead of clearing the old one, so anything holding the old
            // list is left untouched.
            DataPoints = new SortedList<long, DataPoint>();
        }

        public bool IsEmpty() {
            return !DataPoints.Any();
        }

        public override string ToString() {
            var output = "";
            output += DataPoints.Count + " points";

            // Flags are printed only for lists of up to 50 points; longer lists show values only
            // and stop after 51 entries.
            if (DataPoints.Count <= 50) {
                foreach (var key in DataPoints.Keys) {
                    output += "\n" + key + ": " + DataPoints[key].Value + " (" + DataPoints[key].Flags + ")";
                }
            }
            else {
                int c = 0;
                foreach (var key in DataPoints.Keys) {
                    output += "\n" + key + ": " + DataPoints[key].Value;

                    if (++c > 50) {
                        break;
                    }
                }
            }

            return output;
        }
    }
}
