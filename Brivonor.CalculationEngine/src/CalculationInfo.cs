using System;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Calculation information class that contains the data item and the calculation start time.
    /// </summary>
    public class CalculationInfo {
        /// <summary>
        /// The constructor sets both the properties.
        /// </summary>
        public CalculationInfo(IDataItem dataItem, DateTime calculationStartTime) {
            // DataItem is fixed once constructed, while CalculationStartTime stays settable so a
            // queued entry can be moved to an earlier start.
            DataItem = dataItem;
            CalculationStartTime = calculationStartTime;
        }

        /// <summary>
        /// This constructor sets the calculation start time to DateTime.MaxValue.
        /// </summary>
        public CalculationInfo(IDataItem dataItem) {
            DataItem = dataItem;
            // DateTime.MaxValue is the latest possible time, so any real start time compared
            // against it will be earlier.
            CalculationStartTime = DateTime.MaxValue;
        }

        /// <summary>
        /// Data item to recalculate.
        /// </summary>
        public IDataItem DataItem { get; private set; }

        /// <summary>
        /// Recalculates from time.
        /// </summary>
        public DateTime CalculationStartTime { get; set; }
    }
}
