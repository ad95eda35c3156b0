using System;
using System.Threading;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// This class can be used to enter read/upgradable/write locks on a ReaderWriterLockSlim
    /// if the lock has not already been entered at a higher level.
    /// </summary>
    /// <remarks>
    /// This class makes it easy to grab read/upgradable/write locks on a ReaderWriterLockSlim
    /// without the risk of using more than the desired lock levels of the ReaderWriterLockSlim.
    /// </remarks>
    public sealed class LockSlimWrapper : IDisposable {
        /// <summary>
        /// See Mode property.
        /// </summary>
        private readonly LockSlimWrapperMode m_mode;

        /// <summary>
        /// This is the source lock of the LockSlimWrapper.
        /// </summary>
        private readonly ReaderWriterLockSlim m_sourceLock;

        /// <summary>
        /// This indicates if the lock mode needs to lock.
        /// </summary>
        private bool m_isReleaseLockRequired;

        /// <summary>
        /// This constructor entered the desired lock level if it is not already paired with
        /// a higher level lock (lock levels are read->upgradable->write).
        /// </summary>
        /// <param name="sourceLock">This is the source lock object.</param>
        /// <param name="mode">This is the mode to lock the source lock at.</param>
        public LockSlimWrapper(ReaderWriterLockSlim sourceLock, LockSlimWrapperMode mode) {
            // A missing lock fails at once here rather than later inside Dispose.
            if (sourceLock == null) {
                throw new ArgumentNullException("sourceLock");
            }

            m_sourceLock = sourceLock;

            m_mode = mode;

            // The wrapper records whether it took the lock itself, so nested wrappers on the same
            // thread only release what they acquired.
            switch (m_mode) {
                case LockSlimWrapperMode.Read:
                    // If the data item is currently write locked by the calling thread or if
                    // we already have some other sort of lock grabbed then we do not need to
                    // do anything since we can read from data item - otherwise we need to
                    // grab a read lock on the data item lock.
                    if (!m_sourceLock.IsReadLockHeld
                        && !m_sourceLock.IsUpgradeableReadLockHeld
                        && !m_sourceLock.IsWriteLockHeld) {
                        // If any lock is already held on this thread, reading is already allowed
                        // and nothing more is entered.
                        m_sourceLock.EnterReadLock();
                        m_isReleaseLockRequired = true;
                    }
                    break;
                case LockSlimWrapperMode.Upgradable:
                    // If we already have a read lock grabbed then throw an exception.
                    if (m_sourceLock.IsReadLockHeld) {
                        throw new InvalidOperationException(
                            "Cannot have an upgradable lock after a read lock on the same thread");
                    }

                    // If we already have an upgradable or write lock grabbed then we
                    // do not need to do anything since we can call AquireUpdateLock
                    // method - otherwise we need to grab an upgradable lock ourselves.
                    if (!m_sourceLock.IsUpgradeableReadLockHeld) {
                        if (!m_sourceLock.IsWriteLockHeld) {
                            // A held write lock already covers upgradeable access, so a new lock
                            // is entered only when neither is held.
                            m_sourceLock.EnterUpgradeableReadLock();
                            m_isReleaseLockRequired = true;
                        }
                    }
                    break;
                case LockSlimWrapperMode.Write:
                    // If we already have a read lock grabbed then throw an exception.
                    if (m_sourceLock.IsReadLockHeld) {
                        throw new InvalidOperationException(
                            "Cannot have a write lock after a read lock on the same thread");
                    }

                    // If we already have a write lock grabbed then we do not need
                    // to do anything since we can use the existing write lock -
                    // otherwise we need to grab a write lock ourselves.
                    if (!m_sourceLock.IsWriteLockHeld) {
                        // A write lock entered while the thread holds an upgradeable lock is an
                        // upgrade, and the upgradeable lock is still held afterwards.
                        m_sourceLock.EnterWriteLock();
                        m_isReleaseLockRequired = true;
                    }
                    break;
                default:
                    throw new InvalidOperationException("Unhandled mode");
            }
        }

        /// <summary>
        /// This method releases the lock.
        /// </summary>
        public void Dispose() {
            // Only the wrapper that entered the lock releases it, so nested wrappers can be
            // disposed in any order on the same thread.
            if (m_isReleaseLockRequired) {
                switch (m_mode) {
                    case LockSlimWrapperMode.Read:
                        m_sourceLock.ExitReadLock();
                        break;
                    case LockSlimWrapperMode.Upgradable:
                        m_sourceLock.ExitUpgradeableReadLock();
                        break;
                    case LockSlimWrapperMode.Write:
                        m_sourceLock.ExitWriteLock();
                        break;
                    default:
                        throw new InvalidOperationException("Unhandled mode");
                }

                // The flag is cleared so that calling Dispose a second time does not release the
                // lock twice.
                m_isReleaseLockRequired = false;
            }
        }
    }
}
