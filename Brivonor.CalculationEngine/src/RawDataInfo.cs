using System;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Raw data information class containing data item name and calculation start time.
    /// </summary>
    public class RawDataInfo {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataItemName">This is the data item nam of the the data item for
        /// which raw data has changed.</param>
        /// <param name="calculationStartTime">This is the time from which recalculated
        ///  is required - it is often the previous data timestamp.</param>
        public RawDataInfo(string dataItemName, DateTime calculationStartTime) {
            // Only the name is held and not the data item itself, so the name must be resolved
            // through the manager before the item can be used.
            DataItemName = dataItemName;
            CalculationStartTime = calculationStartTime;
        }

        /// <summary>
        /// Constructor setting the recalculation start time to DateTime.MaxValue.
        /// </summary>
        public RawDataInfo(string dataItemName) {
            DataItemName = dataItemName;
            // Without a given start time, DateTime.MaxValue is used, the latest possible time, so
            // any real start time will be earlier than it.
            CalculationStartTime = DateTime.MaxValue;
        }

        /// <summary>
        /// This is the data item nam of the the data item for which raw data has changed.
        /// </summary>
        public string DataItemName { get; private set; }

        /// <summary>
        /// This is the time from which recalculated is required
        /// - it is often the previous data timestamp.
        /// </summary>
        public DateTime CalculationStartTime { get; set; }
    }
}
