using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// This calculator imitates the base of a scalar data item calculator.
    /// </summary>
    public abstract partial class ValueCalculatorBase {
        /// <summary>
        /// Used by the calculation manager to set the dependency graph - is null if
        /// not set.
        /// </summary>
        internal IDictionary<string, DataPointList> Graph { get; set; }

        /// <summary>
        /// Incorrect input No input has been given.
        /// </summary>
        protected void ThrowExceptionIfInputDataPointsIsNull(long? time,
            IEnumerable<object> input) {
            // A check is made only when a time is given; then a null input, or any null element in
            // it, is rejected.
            if (time != null && (input == null || input.Any(x => x == null))) {
                throw new ArgumentException("input");
            }
        }

        /// <summary>
        /// Some of the input of this calculator is time sensitive while other input items are not.
        /// </summary>
        protected void ThrowExceptionIfInputDataPointValueIsNaN(long? time,
            IEnumerable<DataPoint> input) {
            // Here input is enumerated without a null check, so a null input throws
            // ArgumentNullException rather than this ArgumentException.
            if (time != null && !input.All(dataPoint => !Double.IsNaN(dataPoint.Value))) {
                throw new ArgumentException("Some of the input is time sensitive, others not");
            }
        }

        /// <summary>
        /// This is a wrapper around IDataItemManager.CalculateValueAtTime and
        /// is used by value calculator to get the value of a calculated
        /// data item at a given time.
        /// </summary>
        /// <param name="dataItemName">The calculated data item to get the
        /// value of.</param>
        /// <param name="requestedTime">The time at which to calculate the value.</param>
        /// <returns>The calculated value of the requested data item name at the
        /// requested time.</returns>
        protected double GetNeededDataPointFromDataItemManager(string dataItemName,
            long? requestedTime, out uint flags) {
            // DataItemManager is set by the calculation manager, so a calculator created without
            // it cannot look up other data items.
            if (DataItemManager == null) {
                throw new ArgumentNullException("DataItemManager");
            }

            // The data item name is passed where the equation is expected and the template name is
            // left empty.
            return DataItemManager.CalculateValueAtTime(string.Empty, dataItemName, requestedTime,
                out flags);
        }

        /// <summary>
        /// Allows the calculator to specify in addition to the interpolation flag -
        /// if the value is optimized i.e. the interpolated flag is set for some datapoints
        /// interpolated flags may be transferred to the result.
        /// </summary>
        protected bool IsOptimized { get; set; }

        /// <summary>
        /// Returns a visual string representation of the method this class
        /// was compiled from = used for debugging.
        /// </summary>
        public override abstract string ToString();
    }
}
