/*
 * Checks LockSlimWrapper against a real ReaderWriterLockSlim by reading its recursion counts. The
 * counts are read before construction, after construction and after Dispose, to see whether the
 * wrapper took a lock and gave it back. Count and Enter map each mode to the matching count
 * property and enter method. They treat any mode other than Read or Upgradable as Write.
 */
using System;
using System.Threading;
using Brivonor.CalculationEngine;
using Xunit;

namespace Tests
{
  public class LockSlimWrapperTests
  {
    static int Count(ReaderWriterLockSlim source, LockSlimWrapperMode mode)
    {
      switch (mode)
      {
        case LockSlimWrapperMode.Read: return source.RecursiveReadCount;
        case LockSlimWrapperMode.Upgradable: return source.RecursiveUpgradeCount;
        default: return source.RecursiveWriteCount;
      }
    }

    static void Enter(ReaderWriterLockSlim source, LockSlimWrapperMode mode)
    {
      switch (mode)
      {
        case LockSlimWrapperMode.Read: source.EnterReadLock(); break;
        case LockSlimWrapperMode.Upgradable: source.EnterUpgradeableReadLock(); break;
        default: source.EnterWriteLock(); break;
      }
    }

    /// <summary>
    /// Each row gives the lock already held, the mode asked for, and how much that mode's count
    /// rises. The wrapper enters only if no lock at the asked level or above is held. So an
    /// Upgradable lock held followed by a Write request enters, while a Write lock held followed by
    /// a Read request enters nothing.
    /// </summary>
    [Theory]
    [InlineData(null, LockSlimWrapperMode.Read, 1)]
    [InlineData(LockSlimWrapperMode.Upgradable, LockSlimWrapperMode.Read, 0)]
    [InlineData(LockSlimWrapperMode.Write, LockSlimWrapperMode.Read, 0)]
    [InlineData(null, LockSlimWrapperMode.Upgradable, 1)]
    [InlineData(LockSlimWrapperMode.Write, LockSlimWrapperMode.Upgradable, 0)]
    [InlineData(null, LockSlimWrapperMode.Write, 1)]
    [InlineData(LockSlimWrapperMode.Upgradable, LockSlimWrapperMode.Write, 1)]
    [InlineData(LockSlimWrapperMode.Write, LockSlimWrapperMode.Write, 0)]
    public void EntersOnlyWhenNoLockIsHeldAtThatLevelOrAbove(LockSlimWrapperMode? held, LockSlimWrapperMode mode, int entered)
    {
      ReaderWriterLockSlim source = new ReaderWriterLockSlim();
      if (held.HasValue)
      {
        Enter(source, held.Value);
      }
      // The count is read after the held lock is taken, so it includes that lock.
      int before = Count(source, mode);

      LockSlimWrapper wrapper = new LockSlimWrapper(source, mode);
      Assert.Equal(before + entered, Count(source, mode));
      // Disposing twice must leave the count where it started: the wrapper releases only what it
      // entered, and only once.
      wrapper.Dispose();
      wrapper.Dispose();

      Assert.Equal(before, Count(source, mode));
    }

    [Theory]
    [InlineData(LockSlimWrapperMode.Upgradable)]
    [InlineData(LockSlimWrapperMode.Write)]
    public void AHigherLockAfterAReadLockThrows(LockSlimWrapperMode mode)
    {
      ReaderWriterLockSlim source = new ReaderWriterLockSlim();
      source.EnterReadLock();

      // Assert.Throws does not accept derived types, so the test expects exactly
      // InvalidOperationException.
      Assert.Throws<InvalidOperationException>(() => new LockSlimWrapper(source, mode));
    }
  }
}
