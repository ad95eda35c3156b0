namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Enumeration of cases in which we would like to create a calculator instance.
    /// </summary>
    public enum CalculationReturnType {
        /// <summary>
        /// Calculation return type double.
        /// </summary>
        Double,

        /// <summary>
        /// Calculation return type with flags.
        /// </summary>
        DataPoint,
    }
}
