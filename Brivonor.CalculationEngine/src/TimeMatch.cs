using System;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// This type is used by GetPoint to tell what kind of match is required.
    /// </summary>
    [Flags]
    public enum TimeMatch {
        /// <summary>
        /// This flag indicates that exact match with the time passed in
        /// should be returned.
        /// </summary>
        Exact = (1 << 0),

        /// <summary>
        /// This flag indicates that the first data point before
        /// (if the Calculate only is an option) the data point with the time 
        /// passed in should be returned.
        /// </summary>
        Previous = (1 << 1),

        /// <summary>
        /// This flag indicates that the first data point after
        /// (if the Calculate only is an option) the data point with the time 
        /// passed in should be returned.
        /// </summary>
        Next = (1 << 2),

        /// <summary>
        /// This flag indicates that an exact match with the time passed in
        /// or the first data point before should be returned.
        /// </summary>
        ClosestPrevious = Exact | Previous,

        /// <summary>
        /// This flag indicates that an exact match with the time passed in
        /// or the first data point after should be returned.
        /// </summary>
        ClosestNext = Exact | Next,
    }
}
