using System;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Provides common utility methods for working with time.
    /// </summary>
    public static class TimeHelper {
        /// <summary>
        /// This is the minimum tick value DateTime can be.
        /// </summary>
        public static readonly long MinTicks = DateTime.MinValue.Ticks;

        /// <summary>
        /// This is the maximum tick value DateTime can be.
        /// </summary>
        public static readonly long MaxTicks = DateTime.MaxValue.Ticks;

        /// <summary>
        /// This method returns a DateTime created with ticks value if ticks are within
        /// the DateTime tick range - otherwise if ticks are too high the function
        /// returns DateTime.MaxValue or if ticks are too low DateTime.MinValue is returned.
        /// </summary>
        /// <remarks>
        /// These rules are important when reading DateTime strings from for example the database
        /// since a DateTime with an incorrect high or low ticks values will be cause issues that
        /// are difficult to track.
        /// </remarks>
        public static DateTime GetClosestDateTimeFromTicks(long ticks) {
            // Starts at DateTime.MaxValue, so any ticks above MaxTicks fall through and return
            // MaxValue.
            var dateTime = DateTime.MaxValue;

            // Ticks beyond either bound are clamped instead of throwing: for example, -5 gives
            // DateTime.MinValue, while long.MaxValue gives DateTime.MaxValue.
            if (ticks <= MaxTicks) {
                if (ticks >= MinTicks) {
                    // Ticks within range are used exactly, and the result has
                    // DateTimeKind.Unspecified.
                    dateTime = new DateTime(ticks);
                }
                else {
                    dateTime = DateTime.MinValue;
                }
            }

            return dateTime;
        }
    }
}
