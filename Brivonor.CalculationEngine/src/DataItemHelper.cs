namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Provides common utility methods for working with DataItems.
    /// </summary>
    public static class DataItemHelper {
        /// <summary>
        /// Specifies the char that indicates that the start/end of a data item.
        /// </summary>
        public const char DataItemReferenceStartChar = '[';

        /// <summary>
        /// Specifies the char that indicates that the start/end of a data item.
        /// </summary>
        public const char DataItemReferenceEndChar = ']';
    }
}
