using System;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// This is the main data point class.
    /// </summary>
    [DataContract]
    public class DataPoint : IEquatable<DataPoint> {
        /// <summary>
        /// Empty data point.
        /// </summary>
        private static readonly DataPoint m_empty = new DataPoint(long.MaxValue,
            double.NaN, NoFlags);

        /// <summary>
        /// This specifies a flag value indicating that there are no time related indications.
        /// </summary>
        public const uint NoFlags = 0x0000;

        /// <summary>
        /// This specifies a flag value indicating that a data point is interpolated.
        /// </summary>
        public const uint InterpolatedFlag = 0x0001;

        /// <summary>
        /// See Time property.
        /// </summary>
        private long m_time;

        /// <summary>
        /// See Value property.
        /// </summary>
        private double m_value;

        /// <summary>
        /// See Flags property.
        /// </summary>
        private uint m_flags;

        /// <summary>
        /// Copies the three fields into a new point, so changing the copy leaves the original
        /// unchanged.
        /// </summary>
        public DataPoint(DataPoint pointToCopy) {
            m_time = pointToCopy.m_time;
            m_value = pointToCopy.m_value;
            m_flags = pointToCopy.m_flags;
        }

        /// <summary>
        /// No args constructor.
        /// </summary>
        public DataPoint() {
            // Do nothing here.
        }

        /// <summary>
        /// The time is a tick count; the flags are bits such as InterpolatedFlag.
        /// </summary>
        public DataPoint(long time, double value, uint flags) {
            m_time = time;
            m_value = value;
            m_flags = flags;
        }

        /// <summary>
        /// This is one shared instance and its setters are public, so changing it changes the Empty
        /// point for every caller.
        /// </summary>
        public static DataPoint Empty {
            get {
                return m_empty;
            }
        }

        /// <summary>
        /// This is the time of the data point.
        /// </summary>
        [DataMember]
        public long Time {
            get { return m_time; }
            set { m_time = value; }
        }

        /// <summary>
        /// This is the value of the data point.
        /// </summary>
        [DataMember]
        public double Value {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// This flags are a bit wise enumeration and can contains several binary DataPoint.
        /// </summary>
        [DataMember]
        public uint Flags {
            get { return m_flags; }
            set { m_flags = value; }
        }

        #region Equality Members

        /// <summary>
        /// Returns true if other is the same as this.
        /// </summary>
        /// <param name="other">Data point to compare with.</param>
        public bool Equals(DataPoint other) {
            // base.Equals is reference equality; otherwise the three fields are compared, and
            // since NaN == NaN is false, a point with a NaN value equals only itself.
            return (base.Equals(other)
                    || (!ReferenceEquals(other, null)
                    && m_time == other.m_time && m_value == other.m_value 
                    && m_flags == other.m_flags));
        }

        public override bool Equals(object obj) {
            return obj is DataPoint && this.Equals((DataPoint)obj);
        }

        public override int GetHashCode() {
            // Only the time goes into the hash, so points that are equal always share a hash, and
            // points at the same time but with different values fall in the same bucket.
            return m_time.GetHashCode();
        }

        public static bool operator ==(DataPoint first, DataPoint second) {
            // object.Equals handles null first, so comparing with == never fails on a null
            // operand.
            return object.Equals(first, second);
        }

        public static bool operator !=(DataPoint first, DataPoint second) {
            return !object.Equals(first, second);
        }

        #endregion Equality Members
    }
}
