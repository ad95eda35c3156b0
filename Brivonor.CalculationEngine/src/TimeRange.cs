/*
 * Immutable time interval with inclusive ends, empty whenever start is after end; LimitToRange
 * intersects two intervals and returns the shared Empty instance when they don't overlap.
 */
using System;

namespace Brivonor.CalculationEngine
{
	public class TimeRange
	{
		public TimeRange( long start, long end )
		{
			m_start = start;
			m_end   = end;
		}

    public long Start { get { return m_start; } }

    public long End { get { return m_end; } }
    
    /// <summary>
    /// [10, 10] has duration 0, and empty ranges report 0 rather than a negative span.
    /// </summary>
    public long Duration { get { return IsEmpty ? 0 : m_end - m_start; } }
    
    public bool IsEmpty { get { return m_start > m_end; } }

    public TimeRange LimitToRange( TimeRange limitRange ) { return LimitToRange( limitRange.Start, limitRange.End ); }
    /// <summary>
    /// e.g. [0, 100] limited to [50, 200] gives [50, 100].
    /// </summary>
    public TimeRange LimitToRange( long limitStart, long limitEnd )
    {
      TimeRange result = null;
      long start = Math.Max( m_start, limitStart );
      long end = Math.Min( m_end, limitEnd );

      if ( start <= end )
      {
        result = new TimeRange( start, end );
      }
      else
      {
        result = Empty;
      }
      return result;
    }

    public static readonly TimeRange Empty = new TimeRange( long.MaxValue, long.MinValue );

    #region Private Fields
		private readonly long m_start;
		private readonly long m_end;
    #endregion

  }
}
