namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Specifies a profile.
    /// </summary>
    public interface IProfile {
        /// <summary>
        /// This is the number of weightings in the profile.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// This is a array of weightings in the profile.
        /// </summary>
        double[] Weightings { get; }

        /// <summary>
        /// Returns a string representation of the profile.
        /// </summary>
        string ToString();
    }
}
