namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Various types of deepcopies available.
    /// </summary>
    public enum DataPointListCopyMode {
        /// <summary>
        /// Double values, times are copied.
        /// </summary>
        Deep,

        /// <summary>
        /// Double values are NaN, times are copied.
        /// </summary>
        DeepWithTimesOnly,

        /// <summary>
        /// Values are set to NaN, times and flags are copied
        /// </summary>
        DeepWithTimesAndFlagsOnly,

        /// <summary>
        /// Only references are copied.
        /// </summary>
        Shallow
    }
}
