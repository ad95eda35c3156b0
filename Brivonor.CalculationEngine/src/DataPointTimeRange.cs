/*
 * Describes a sub-range of a DataPointList both as a time window and as the inclusive index span
 * of the stored points inside it. It is built either from a desired time window clipped to the
 * list's span, or from point indices whose times become the window. Index lookups and edge data
 * points are computed on first use and cached. An edge that doesn't fall exactly on a stored point
 * is served as a point interpolated at the edge time. An empty range keeps start time
 * long.MaxValue and end time long.MinValue.
 */
using System;

namespace Brivonor.CalculationEngine
{
  public class DataPointTimeRange
  {
    #region Time window constructor
    public DataPointTimeRange( DataPointList dataPointList, long desiredStartTime, long desiredEndTime )
    {
      if ( dataPointList == null ) { throw new ArgumentNullException( "dataPointList" ); }

      m_dataPoints = dataPointList;

      long dataPointListStartTime = dataPointList.StartTime;
      long dataPointListEndTime = dataPointList.EndTime;

      long startTime = Math.Max( desiredStartTime, dataPointListStartTime );
      long endTime = Math.Min( desiredEndTime, dataPointListEndTime );

      // No overlap with the list leaves both times at their defaults, so IsEmpty is true; indices
      // stay dirty and are resolved later by RefreshIndicesIfDirty.
      if ( endTime >= startTime ) { m_adjustedStartTime = startTime; m_adjustedEndTime = endTime; }
      else
      {
        // Both values default to edge values
      }
    }
    #endregion
    #region Whole list constructor
    /// <summary>
    /// The whole list, by the indices of its first and last points; an empty list gives an empty
    /// range.
    /// </summary>
    public DataPointTimeRange( DataPointList dataPointList )
    : this( dataPointList, Math.Min( 0, dataPointList.Count - 1 ), dataPointList.Count - 1 )
    {
    }
    #endregion
    #region Index constructors
    public static DataPointTimeRange FromIndices( DataPointList dataPointList, int startIndex, int endIndex )
    {
      return new DataPointTimeRange( dataPointList, startIndex, endIndex );
    }
    private DataPointTimeRange( DataPointList dataPointList, int startIndex, int endIndex )
    {
      if ( dataPointList == null ) { throw new ArgumentNullException( "dataPointList" ); }

      // -1 passes these checks and, like an end index below the start index, leads to the empty
      // default range.
      if ( ( startIndex < -1 ) || ( startIndex >= dataPointList.Count ) ) { throw new IndexOutOfRangeException( "startIndex is out of range" ); }
      if ( ( endIndex < -1 ) || ( endIndex >= dataPointList.Count ) ) { throw new IndexOutOfRangeException( "endIndex is out of range" ); }

      m_dataPoints = dataPointList;

      // Valid indices need no lookup, so they are marked clean and the window times are taken from
      // the points themselves.
      if ( endIndex >= startIndex && startIndex != -1 ) 
      { 
        m_startIndex = startIndex; m_endIndex = endIndex; m_areIndicesDirty = false; 
        m_adjustedStartTime = dataPointList[startIndex].Time;
        m_adjustedEndTime = dataPointList[endIndex].Time;
      }
      else
      {
        // We just accept default values
      }
    }
    #endregion
    #region Public Properties
    public bool IsEmpty
    {
      get { return m_adjustedStartTime > m_adjustedEndTime; }
    }
    public bool HasIndices
    {
      get { return ( StartIndex != -1 ) && ( EndIndex != -1 ); }
    }
    public long StartTime
    {
      get { return m_adjustedStartTime; }
    }
    public long EndTime
    {
      get { return m_adjustedEndTime; }
    }
    /// <summary>
    /// True only when the window equals the list's own start and end times.
    /// </summary>
    public bool IsAllData
    {
      get { return ( m_dataPoints.StartTime == m_adjustedStartTime ) && ( m_dataPoints.EndTime == m_adjustedEndTime ); }
    }
    public int StartIndex
    {
      get { RefreshIndicesIfDirty(); return m_startIndex; }
    }

    /// <summary>
    /// Looks up the first index with ClosestNext from the start time and the last with
    /// ClosestPrevious from the end time; if either is missing or they cross, for example a window
    /// lying wholly between two adjacent points, both stay -1 even though the range itself is not
    /// empty.
    /// </summary>
    private void RefreshIndicesIfDirty()
    {
      if ( m_areIndicesDirty )
      {
        m_startIndex = -1;
        m_endIndex = -1;

        int startIndex = m_dataPoints.GetIndexAtTime( m_adjustedStartTime, TimeMatch.ClosestNext );

        if ( startIndex != -1 )
        {
          int endIndex = m_dataPoints.GetIndexAtTime( m_adjustedEndTime, TimeMatch.ClosestPrevious );

          if ( ( endIndex != -1 ) && ( startIndex <= endIndex ) ) { m_startIndex = startIndex; m_endIndex = endIndex; }
        }

        m_areIndicesDirty = false;
      }
    }

    public int EndIndex
    {
      get { RefreshIndicesIfDirty(); return m_endIndex; }
    }
    public int IndexCount
    {
      // Inclusive count, so indices 3 to 7 give 5; 0 when there are no indices.
      get { return !HasIndices ? 0 : ( ( EndIndex - StartIndex ) + 1 ); }
    }
    public DataPoint StartDataPoint
    {
      get
      {
        if ( m_isStartDataPointDirty )
        {
          m_startDataPoint = DataPoint.Empty;

          // IsStartInterpolated is evaluated first and refreshes the indices, so m_startIndex is
          // current by the time the stored point is read.
          if ( !IsEmpty )
          {
            // When the window edge falls between points, a point interpolated at that time is made
            // with the interpolated flag.
            if ( IsStartInterpolated ) { m_startDataPoint = new DataPoint( m_adjustedStartTime, m_dataPoints.GetValueAtTime( m_adjustedStartTime ), DataPoint.InterpolatedFlag ); }
            else { m_startDataPoint = m_dataPoints[ m_startIndex ]; }
          }

          m_isStartDataPointDirty = false;
        }

        return m_startDataPoint;
      }
    }
    public DataPoint EndDataPoint
    {
      get
      {
        if ( m_isEndDataPointDirty )
        {
          m_endDataPoint = DataPoint.Empty;

          if ( !IsEmpty )
          {
            if ( IsEndInterpolated ) { m_endDataPoint = new DataPoint( m_adjustedEndTime, m_dataPoints.GetValueAtTime( m_adjustedEndTime ), DataPoint.InterpolatedFlag ); }
            else { m_endDataPoint = m_dataPoints[ m_endIndex ]; }
          }

          m_isEndDataPointDirty = false;
        }

        return m_endDataPoint;
      }
    }
    public bool IsStartInterpolated
    {
      // True when there is no start index or the stored point at that index lies at a different
      // time than the window start.
      get { RefreshIndicesIfDirty(); return ( m_startIndex == -1 ) || ( m_dataPoints[ m_startIndex ].Time != m_adjustedStartTime ); }
    }
    public bool IsEndInterpolated
    {
      get { RefreshIndicesIfDirty(); return ( m_endIndex == -1 ) || ( m_dataPoints[ m_endIndex ].Time != m_adjustedEndTime ); }
    }
    #endregion
    #region Private fields

    private readonly DataPointList m_dataPoints;
    /// <summary>
    /// These defaults form an empty range, with start after end, and are only replaced in the
    /// constructors.
    /// </summary>
    private readonly long m_adjustedStartTime = long.MaxValue;
    private readonly long m_adjustedEndTime = long.MinValue;
    private int m_startIndex = -1;
    private int m_endIndex = -1;
    private DataPoint m_startDataPoint = DataPoint.Empty;
    private DataPoint m_endDataPoint = DataPoint.Empty;
    private bool m_isStartDataPointDirty = true;
    private bool m_isEndDataPointDirty = true;
    /// <summary>
    /// True by default so a range built from times finds its indices lazily.
    /// </summary>
    private bool m_areIndicesDirty = true;
    #endregion
  }
}
