namespace Brivonor.CalculationEngine {
    /// <summary>
    /// This type is use to indicate the mode of the LockSlimWrapper.
    /// </summary>
    /// <remarks>
    /// These modes are direct mapping to lock mode of the ReaderWriterLockSlim class.
    /// </remarks>
    public enum LockSlimWrapperMode {
        /// <summary>
        /// This wrapper mode only grabs a read lock.
        /// </summary>
        Read,

        /// <summary>
        /// This wrapper mode only grabs an upgradable lock.
        /// </summary>
        Upgradable,

        /// <summary>
        /// This wrapper mode only grabs a write lock.
        /// </summary>
        Write
    }
}
