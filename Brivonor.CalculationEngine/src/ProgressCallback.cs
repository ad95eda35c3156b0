namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Progress callback member.
    /// </summary>
    /// <param name="progress">Progress, between 0 and 1.</param>
    public delegate void ProgressCallback(double progress);
}
