using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// A list of data points kept in time order, at most one point a time - 
    /// specified access is provided for efficient look-up (with and without interpolation/extrapolation).
    /// </summary>
    [KnownType(typeof (DataPoint))]
    [KnownType(typeof (SortedList<long, DataPoint>))]
    public partial class DataPointList {
        /// <summary>
        /// The new list holds a copy of each point, so an edit of one list leaves the other as it was.
        /// </summary>
        public DataPointList CopyDeep() {
            var copy = new DataPointList();
            copy.DataPoints = this.DataPoints.ConvertAll(dataPoint => new DataPoint(dataPoint));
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
                        newList.AddPoint(
                            new DataPoint(dataPoint.Time, double.NaN, DataPoint.NoFlags));
                    }
                    break;
                case DataPointListCopyMode.DeepWithTimesAndFlagsOnly:
                    foreach (var dataPoint in DataPoints) {
                        newList.AddPoint(
                            new DataPoint(dataPoint.Time, double.NaN, dataPoint.Flags));
                    }
                    break;
                case DataPointListCopyMode.Deep:
                    foreach (var dataPoint in DataPoints) {
                        newList.AddPoint(
                            new DataPoint(dataPoint.Time, dataPoint.Value,
                                dataPoint.Flags));
                    }
                    break;
            }
            return newList;
        }

        public void AddRange(DataPointList list) {
            foreach (DataPoint item in list) {
                // Each point is copied, and an existing point at the same time is replaced rather
                // than duplicated.
                Add(new DataPoint(item));
            }
        }

        public void RemovePoints(IEnumerable<DataPoint> points) {
            foreach (DataPoint item in points) {
                RemovePoint(item.Time);
            }
        }

        public void AddPoint(DataPoint point) {
            // Add overwrites any point already at this time instead of throwing on a duplicate.
            Add(point);
        }

        public bool RemovePoint(long timeToRemove) {
            int index = GetIndexAtTime(timeToRemove, TimeMatch.Exact);
            if (index == -1) {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemovePointsFrom(long startTime) {
            RemoveRange(startTime, long.MaxValue);
        }

        public DataPoint GetPoint(long timeToGet, TimeMatch timeMatch) {
            int index = GetIndexAtTime(timeToGet, timeMatch);

            // When nothing matches, the shared Empty point is returned instead of null, with time
            // long.MaxValue and value NaN.
            return index == -1 ? DataPoint.Empty : DataPoints[index];
        }

        public override string ToString() {
            var output = "";
            output += DataPoints.Count + " points";

            // Flags are printed only for lists of up to 50 points; longer lists show values only
            // and stop after 51 entries.
            if (DataPoints.Count <= 50) {
                foreach (var dataPoint in DataPoints) {
                    output += "\n" + dataPoint.Time + ": " + dataPoint.Value + " (" + dataPoint.Flags + ")";
                }
            }
            else {
                int c = 0;
                foreach (var dataPoint in DataPoints) {
                    output += "\n" + dataPoint.Time + ": " + dataPoint.Value;

                    if (++c > 50) {
                        break;
                    }
                }
            }

            return output;
        }
    }
}
