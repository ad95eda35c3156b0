using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine
{
  [DataContract]
  public partial class DataPointList : IList<DataPoint>
  {
    #region Public Static Fields

    /// <summary>
    /// Returns a static DataPointList with no data
    /// </summary>
    public static readonly DataPointList Empty = new DataPointList();

    /// <summary>
    /// Provides a default, unity DataPointList
    /// </summary>
    public static readonly DataPointList Unity;
    
    #endregion

    #region Private Static Fields

    /// <summary>
    /// Comparer for comparing by time only
    /// </summary>
    static readonly DataPointTimeComparer m_dataPointTimeComparer = new DataPointTimeComparer();

    #endregion

    #region Private Fields

    /// <summary>
    /// List of data points ordered by ascending time
    /// </summary>
    List<DataPoint> m_dataPoints;

    /// <summary>
    /// Minimum data point value in list
    /// </summary>
    double? m_minValue;

    /// <summary>
    /// Maximum data point value in list
    /// </summary>
    double? m_maxValue;

    /// <summary>
    /// Data item that uses this data point item list
    /// </summary>
    IDataItem m_parentDataItem;

    /// <summary>
    /// TRUE if item is a shallow copy of another dataPointList 
    /// </summary>
    bool m_isShallowCopy;

    #endregion

    #region Static Constructor

    /// <summary>
    /// Creates a static unity data point list
    /// </summary>
    static DataPointList()
    {
      // Unity spans the full DateTime tick range with a value of 1.0 at both ends, so
      // interpolation anywhere inside it gives 1.0.
      Unity = new DataPointList(new DataPoint[] { 
                                                  new DataPoint(DateTime.MinValue.Ticks, 1.0D, DataPoint.NoFlags),
                                                  new DataPoint(DateTime.MaxValue.Ticks, 1.0D, DataPoint.NoFlags) 
                                                });

    }
    
    #endregion

    #region Public Constructors

    /// <summary>
    /// Constructs an empty data point list
    /// </summary>
    public DataPointList()
    {
      m_dataPoints = new List<DataPoint>();
    }

    /// <summary>
    /// Constructs a data point list copying a source list
    /// </summary>
    public DataPointList(DataPointList dataPointListToCopy)
    {
      if (dataPointListToCopy == null) throw new ArgumentNullException("dataPointListToCopy");

      m_dataPoints = new List<DataPoint>(dataPointListToCopy.Count);

      // Copying the whole source span in Deep mode makes new point objects and carries over the
      // source's cached min and max.
      Copy(DataPointListCopyMode.Deep, dataPointListToCopy, dataPointListToCopy.StartTime, dataPointListToCopy.EndTime, false, Double.NaN);
    }

    /// <summary>
    /// Constructs data point list that will own the specified data points
    /// </summary>
    /// <param name="dataPointsToOwn"></param>
    /// <param name="requiresSort"></param>
    public DataPointList(List<DataPoint> dataPointsToOwn, bool requiresSort)
    {
      if (dataPointsToOwn == null) throw new ArgumentNullException("dataPointsToOwn");
      if (requiresSort)
      {
        // The caller's list is sorted in place and then held without copying, so later changes
        // made through either reference are seen by both.
        dataPointsToOwn.Sort(m_dataPointTimeComparer);
      }
      m_dataPoints = dataPointsToOwn;
    }

    /// <summary>
    /// Constructs a data point list that will use the specified array for its contents
    /// </summary>
    /// <param name="dataPointsToOwn"></param>
    public DataPointList(DataPoint[] dataPointsToOwn)
    {
      if (dataPointsToOwn == null) throw new ArgumentNullException("dataPointsToOwn");

      // The array is copied but not sorted; the caller must supply points already in ascending
      // time order, since searches depend on it.
      m_dataPoints = new List<DataPoint>(dataPointsToOwn);
    }

    public DataPointList(IEnumerable<DataPoint> dataPointsToOwn, bool requiresSort)
    {
      if (dataPointsToOwn == null) throw new ArgumentNullException("dataPointsToOwn");

      m_dataPoints = new List<DataPoint>(dataPointsToOwn);

      if (requiresSort)
      {
        m_dataPoints.Sort(m_dataPointTimeComparer);
      }
    }
    #endregion

    #region Private Interface

    /// <summary>
    /// The list of data points contained in this list
    /// </summary>
    [DataMember]
    List<DataPoint> DataPoints
    {
      get
      {
        return m_dataPoints;
      }
      set
      {
        m_dataPoints = value;
      }
    }

    #endregion

    #region Public Interface

    /// <summary>
    /// The data item that uses this data point item list
    /// </summary>
    public IDataItem ParentDataItem
    {
      set { m_parentDataItem = value; }
      get { return m_parentDataItem; }
    }

    /// <summary>
    /// The starting time of this list
    /// </summary>
    public long StartTime
    {
      get
      {
        // An empty list gives Int64.MaxValue here and Int64.MinValue as EndTime, so start is after
        // end and ContainsTime is false for every time.
        long startTime = Int64.MaxValue;

        if (!IsEmpty)
        {
          startTime = m_dataPoints[0].Time;
        }

        return startTime;
      }
    }

    /// <summary>
    /// The ending time of this list
    /// </summary>
    public long EndTime
    {
      get
      {
        long endTime = Int64.MinValue;

        if (!IsEmpty)
        {
          endTime = m_dataPoints[m_dataPoints.Count - 1].Time;
        }

        return endTime;
      }
    }

    /// <summary>
    /// The minimum value in the list
    /// </summary>
    public double MinValue
    {
      get
      {
        // The minimum is cached until a change dirties it. NaN values are skipped, so an empty or
        // all-NaN list reports Double.MaxValue.
        if (!m_minValue.HasValue)
        {
          double minValue = Double.MaxValue;
          double dataPointValue;

          foreach (DataPoint dataPoint in m_dataPoints)
          {
            dataPointValue = dataPoint.Value;

            if (!Double.IsNaN(dataPointValue))
            {
              if (dataPointValue < minValue)
                minValue = dataPointValue;
            }
          }

          m_minValue = minValue;
        }

        return m_minValue.Value;
      }
    }

    /// <summary>
    /// The maximum value in the list
    /// </summary>
    public double MaxValue
    {
      get
      {
        // Cached like the minimum; an empty or all-NaN list reports Double.MinValue.
        if (!m_maxValue.HasValue)
        {
          double maxValue = Double.MinValue;
          double dataPointValue;

          foreach (DataPoint dataPoint in m_dataPoints)
          {
            dataPointValue = dataPoint.Value;

            if (!Double.IsNaN(dataPointValue))
            {
              if (dataPointValue > maxValue)
                maxValue = dataPointValue;
            }
          }

          m_maxValue = maxValue;
        }

        return m_maxValue.Value;
      }
    }

    public DataPoint First
    {
      get
      {
        return IsEmpty ? DataPoint.Empty : m_dataPoints[0];
      }
    }

    public DataPoint Last
    {
      get
      {
        return IsEmpty ? DataPoint.Empty : m_dataPoints[m_dataPoints.Count - 1];
      }
    }

    /// <summary>
    /// TRUE if the list is empty
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return m_dataPoints.Count == 0;
      }
    }

    /// <summary>
    /// TRUE if this item is a shallow copy of another item
    /// </summary>
    public bool IsShallowCopy
    {
      get
      {
        return m_isShallowCopy;
      }
    }
    #endregion

    #region IList<DataPoint> Members

    /// <summary>
    /// Returns the index of the specified data point
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public int IndexOf(DataPoint item)
    {
      if (item == null) throw new ArgumentNullException("item");

      // BinarySearch compares times only, so a hit can be a different point at the same time; the
      // reference check below makes the result -1 unless it is this exact item.
      int index = m_dataPoints.BinarySearch(item, m_dataPointTimeComparer);

      if (index >= 0)
      {
        if (m_dataPoints[index] != item)
          index = -1;
      }
      else
        index = -1;

      return index;
    }

    /// <summary>
    /// Not supported for this list
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    public void Insert(int index, DataPoint item)
    {
      throw new NotSupportedException("Insert is not supported. Use Add instead");
    }

    /// <summary>
    /// Removes the data point at the specified index
    /// </summary>
    /// <param name="index"></param>
    public void RemoveAt(int index)
    {
      // No ordering check is needed, since removing a point keeps the remaining points sorted.
      m_dataPoints.RemoveAt(index);
      DirtyValueRange();
    }

    /// <summary>
    /// Returns a data point by index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public DataPoint this[int index]
    {
      get
      {
        return m_dataPoints[index];
      }
      set
      {
        throw new NotSupportedException("A data point cannot be replaced in the list");
      }
    }

    /// <summary>
    /// Adds or replaces a data point by time.
    /// </summary>
    /// <param name="item"></param>
    public void Add(DataPoint item)
    {
      // Points are kept sorted by ascending time with one point per time: an existing time is
      // replaced, otherwise the point is inserted at the complement of the search result to keep
      // the order.
      int index = m_dataPoints.BinarySearch(item, m_dataPointTimeComparer);

      if (index >= 0)
      {
        m_dataPoints[index] = item;
      }
      else
      {
        // Inserting at the complement index keeps the list sorted without a full sort.
        m_dataPoints.Insert(~index, item);
      }

      DirtyValueRange();
    }

    /// <summary>
    /// Clears all data point from the list
    /// </summary>
    public void Clear()
    {
      // Clearing always ends shallow sharing, even for an already empty list.
      m_isShallowCopy = false;

      if (!IsEmpty)
      {
        m_dataPoints.Clear();
        DirtyValueRange();
      }
    }

    public bool Contains(DataPoint item)
    {
      return m_dataPoints.Contains(item);
    }

    public bool ContainsTime(long time)
    {
      // This checks only that the time lies within the list's span, not that a point exists at it.
      return time >= StartTime && time <= EndTime;
    }

    public void CopyTo(DataPoint[] array, int arrayIndex)
    {
      m_dataPoints.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return m_dataPoints.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool Remove(DataPoint item)
    {
      bool removed = m_dataPoints.Remove(item);

      if (removed)
        DirtyValueRange();

      return removed;
    }

    #region IEnumerable<DataPoint> Members

    public IEnumerator<DataPoint> GetEnumerator()
    {
      return m_dataPoints.GetEnumerator();
    }
    #endregion

      #region IEnumerable Members

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return m_dataPoints.GetEnumerator();
      }

      #endregion
    #endregion

    #region Public Methods

    public DataPoint GetItem(int index)
    {
      return m_dataPoints[index];
    }
    /// <summary>
    /// Equivalent to setting this list to reference the same data as the DataPointList specified
    /// i.e. this will be a reference copy of the data points
    /// </summary>
    public void ShallowCopy(DataPointList dataPointList)
    {
      m_isShallowCopy = true;
      m_parentDataItem = dataPointList.ParentDataItem;
      m_dataPoints.Clear();
      // Point references are shared with the source, and the source's extremes are computed now
      // and cached here.
      m_dataPoints.AddRange(dataPointList);
      m_minValue = dataPointList.MinValue;
      m_maxValue = dataPointList.MaxValue;              //save this recalculation
    }

    public void ShallowCopyWithFlagFilter(DataPointList dataPointList, uint validFlagMask, uint invalidFlagMask)
    {
      m_isShallowCopy = true;
      m_parentDataItem = dataPointList.ParentDataItem;

      m_dataPoints.Clear();

      foreach (DataPoint dataPoint in dataPointList)
      {
        // A point is kept only when all bits of validFlagMask are set and no bit of
        // invalidFlagMask is set; a zero valid mask accepts every flag set.
        if ((dataPoint.Flags & validFlagMask) == validFlagMask && ((dataPoint.Flags & invalidFlagMask) == 0))
        { 
          m_dataPoints.Add(dataPoint);
        }
      }

      DirtyValueRange();
    }

    /// <summary>
    /// This method copies data points from the specified source. The call is supplied enough data to create an efficient copy
    /// When the copyMode = DataPointListCopyMode.DeepWithTimesOnly or DataPointListCopyMode.DeepWithTimesAndFlagsOnly,
    /// the values of the data points will all be set to the defaultValue
    /// </summary>
    /// <param name="copyMode">Sets the method used to copy the data points</param>
    /// <param name="sourceDataPointList">The list of data points to copy</param>
    /// <param name="startTime">The starting time for copying - points between the start and end times are copied, plus one point before the start time and one after the end time (known as the end points)</param>
    /// <param name="endTime">The ending time for copying</param>
    /// <param name="interpolateEnds">TRUE if end points should be added at the specified start and end times if no data points exist at these times</param>
    /// <param name="defaultValue">The default value used for new points created in copy modes WithTimesOnly</param>
    public void Copy(DataPointListCopyMode copyMode, DataPointList sourceDataPointList, long startTime, long endTime, bool interpolateEnds, double defaultValue)
    {
      //the list is always cleared first of anything left from a previous copy
      bool dirtyRange = false;

      // Only Shallow mode shares point references with the source; every deep mode makes new
      // points.
      m_isShallowCopy = (copyMode == DataPointListCopyMode.Shallow);

      m_parentDataItem = sourceDataPointList.ParentDataItem;

      if (!IsEmpty)
      {
        m_dataPoints.Clear();
        dirtyRange = true;
      }

      // A reversed range copies nothing and leaves this list empty.
      if (endTime >= startTime)
      {
        DataPointTimeRange timeRange = new DataPointTimeRange(sourceDataPointList, startTime, endTime);

        if (!timeRange.IsEmpty)
        {
          // When the source range has data, the value range is set or dirtied further down, so the
          // earlier clear need not dirty it a second time.
          dirtyRange = false; //the value range is set or dirtied below
          
          DataPoint startDataPoint = timeRange.StartDataPoint;
          
          // An end point is added only when the range says the start was interpolated,
          // interpolateEnds is set and the source supplied a point there.
          if (timeRange.IsStartInterpolated)
          {
            //only add an interpolated value if the source list does contain an end point
            if (interpolateEnds && startDataPoint != DataPoint.Empty)
            {
              // Times-only modes give the end point the default value with zero flags; other modes
              // copy the source end point.
              if (copyMode == DataPointListCopyMode.DeepWithTimesOnly || copyMode == DataPointListCopyMode.DeepWithTimesAndFlagsOnly)
              {
                m_dataPoints.Add(new DataPoint(startDataPoint.Time, defaultValue, DataPoint.NoFlags));
              }
              else
              {
                m_dataPoints.Add(new DataPoint(startDataPoint));
              }
            }
          }

          //copy the bulk of the data (which will be between the start and end time
          if (timeRange.HasIndices)
          {
            int startIndex = timeRange.StartIndex, endIndex = timeRange.EndIndex;

            switch (copyMode)
            {
              case DataPointListCopyMode.Deep:
                for (int i = startIndex; i <= endIndex; i++)
                {
                  m_dataPoints.Add(new DataPoint(sourceDataPointList[i]));
                }
                break;

              case DataPointListCopyMode.DeepWithTimesOnly:
                for (int i = startIndex; i <= endIndex; i++)
                {
                  m_dataPoints.Add(new DataPoint(sourceDataPointList[i].Time, defaultValue, DataPoint.NoFlags));
                }
                break;

              case DataPointListCopyMode.DeepWithTimesAndFlagsOnly:
                for (int i = startIndex; i <= endIndex; i++)
                {
                  DataPoint dataPoint = sourceDataPointList[i];
                  m_dataPoints.Add(new DataPoint(dataPoint.Time, defaultValue, dataPoint.Flags));
                }
                break;

              case DataPointListCopyMode.Shallow:
                for (int i = startIndex; i <= endIndex; i++)
                {
                  m_dataPoints.Add(sourceDataPointList[i]);
                }
                break;

              default:
                break;
            }
          }
          
          if (timeRange.IsEndInterpolated)
          {
            if (interpolateEnds)
            {
              DataPoint endDataPoint = timeRange.EndDataPoint;
              //only add an interpolated value if the source list does contain an end point
              if (endDataPoint != DataPoint.Empty && endDataPoint != startDataPoint) //so we don't add a start and end point with the same time!
              {
                if (copyMode == DataPointListCopyMode.DeepWithTimesOnly || copyMode == DataPointListCopyMode.DeepWithTimesAndFlagsOnly)
                {
                  m_dataPoints.Add(new DataPoint(endDataPoint.Time, defaultValue, DataPoint.NoFlags));
                }
                else
                {
                  m_dataPoints.Add(new DataPoint(endDataPoint));
                }
              }
            }
          }

          //if all the source data is copied with its values, the min and max values will be the same as the source
          if ((copyMode == DataPointListCopyMode.Deep || copyMode == DataPointListCopyMode.Shallow) && timeRange.IsAllData)
          {
            m_minValue = sourceDataPointList.MinValue;
            m_maxValue = sourceDataPointList.MaxValue;
          }
          else //we'll need recalculation later
          {
            DirtyValueRange();
          }
        } //else the time range is beyond the range of available data
      } //else the start and end time are in the wrong order!

      if (dirtyRange)  //only dirty the range if we needed to
        DirtyValueRange();
    }

    /// <summary>
    /// Removes all data points in time from startTime up to and including endTime
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    public void RemoveRange(long startTime, long endTime)
    {
      DataPointTimeRange timeRange = new DataPointTimeRange(this, startTime, endTime);

      if (timeRange.HasIndices)
      {
        // The count is inclusive of both end indices. Example: indices 2 to 4 remove 3 points.
        m_dataPoints.RemoveRange(timeRange.StartIndex, (timeRange.EndIndex - timeRange.StartIndex) + 1);
        DirtyValueRange();
      }
    }

    /// <summary>
    /// Merges in the specified data point list. Data points between start and end time of the
    /// supplied list are removed, plus end points
    /// </summary>
    /// <param name="dataPointList"></param>
    public void Merge(DataPointList dataPointList)
    {
      if (dataPointList == null) throw new ArgumentNullException("dataPointList");

      // Own points within the incoming span are removed first, so the incoming points take their
      // place. Re-sorting afterwards restores time order, since the incoming points may fall
      // anywhere.
      RemoveRange(dataPointList.StartTime, dataPointList.EndTime);
      m_dataPoints.AddRange(dataPointList.m_dataPoints);
      m_dataPoints.Sort(m_dataPointTimeComparer);

      DirtyValueRange();
    }

    /// <summary>
    /// Sets the value and flags specified for the data point at the index specified
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    /// <param name="flags"></param>
    public void SetValueAtIndex(int index, double? value, uint? flags)
    {
      DataPoint newDataPoint = m_dataPoints[index];

      // The point is replaced only when something actually changes, so an unchanged call keeps the
      // cached extremes.
      if (value.HasValue && value.Value != newDataPoint.Value || (flags.HasValue && flags.Value != newDataPoint.Flags))
      {
        // A new point is created rather than changed in place, since the old instance may be
        // shared by shallow copies.
        m_dataPoints[index] = new DataPoint(newDataPoint.Time, value.HasValue ? value.Value : newDataPoint.Value, flags.HasValue ? flags.Value : newDataPoint.Flags);

        DirtyValueRange();
      }
    }

    /// <summary>
    /// Sets the data point at the specified time to the value and flags supplied.
    /// If the value and flags are both specified as null, no change is made.
    /// </summary>
    /// <param name="time">The time of the data point. The data point must already exist</param>
    /// <param name="value">Null to use the existing data point value. Supply an actual value to use the new value</param>
    /// <param name="flags">  Null to use the existing data point flags. Supply actual flags to use the new flags</param>
    public void SetValueAtTime(long time, double? value, uint? flags)
    {
      // A probe point carries only the time, because the comparer ignores value and flags.
      int index = m_dataPoints.BinarySearch(new DataPoint(time, 0D, DataPoint.NoFlags), m_dataPointTimeComparer);

      if (index >= 0)
      {
        SetValueAtIndex(index, value, flags);
      }
      else
      {
        throw new ArgumentException("Data point at specified time does not exist");
      }
    }

    /// <summary>
    /// Returns the closest time in the list to the time specified for the match type.
    /// Requires exact time to match, or return the next or previous time.
    /// If no next or previous value is available, returns the end or start time.
    /// </summary>
    /// <param name="time"></param>
    /// <param name="matchType"></param>
    /// <returns></returns>
    public long GetClosestTime(long time, TimeMatch matchType)
    {
      // An empty list with a directional match returns Int64.MaxValue or Int64.MinValue from
      // StartTime or EndTime, not this initial zero.
      long closestTime = 0;

      // A -1 from the index search is turned into the end or start time for the directional types,
      // so callers never receive -1 as a time.
      int index = GetIndexAtTime(time, matchType);

      if (index != -1)
      {
        closestTime = m_dataPoints[index].Time;
      }
      else //return either first or last time for the next or previous types
      {
        switch (matchType)
        {
          case TimeMatch.Next:
          case TimeMatch.ClosestNext:
            closestTime = EndTime;
            break;

          case TimeMatch.Previous:
          case TimeMatch.ClosestPrevious:
            closestTime = StartTime;
            break;

          case TimeMatch.Exact:
            throw new ArgumentException("Exact time match not found");
        }
      }

      return closestTime;
    }

    /// <summary>
    /// Returns the index of the closest match for the specified time and match type
    /// </summary>
    /// <param name="time"></param>
    /// <param name="matchType"></param>
    /// <returns>-1 if no match is found</returns>
    public int GetIndexAtTime(long time, TimeMatch matchType)
    {
      int index = m_dataPoints.BinarySearch(new DataPoint(time, 0D, DataPoint.NoFlags), m_dataPointTimeComparer);

      if (index < 0) //this indicates that we were not an exact match - need to worry about type of matching.
      {
        if (matchType == TimeMatch.Exact) //no data found
        {
          index = -1;
        }
        else
        {
          // The complement of a negative BinarySearch result is the index of the first point later
          // than the time. Example: times 10, 20, 30 and time 25 give 2, which Previous moves back
          // to 1 and Next keeps.
          index = ~index;

          //need to do what the match type says
          if ((matchType & TimeMatch.Previous) == TimeMatch.Previous)
          {
            if (index > 0)
            {
              index--;
            }
            else
            {
              index = -1;
            }
          }
          else if ((matchType & TimeMatch.Next) == TimeMatch.Next)
          {
            if (index >= m_dataPoints.Count) //passed the end
            {
              index = -1;
            }
          }
          else
          {
            throw new ArgumentException("matchType not supported");
          }
        }
      }
      else
      {
        // On an exact hit, any type holding the Exact bit returns that index; only plain Previous
        // or Next step to the neighbour, and other types without the Exact bit throw.
        if ((matchType & TimeMatch.Exact) != TimeMatch.Exact)
        {
          if (matchType == TimeMatch.Previous)
          {
            if (index == 0)
            {
              index = -1;
            }
            else
            {
              index--;
            }
          }
          else if (matchType == TimeMatch.Next)
          {
            // Next from the last point has no later point and gives -1, just as Previous from the
            // first point does.
            if (index == (m_dataPoints.Count - 1))
            {
              index = -1;
            }
            else
            {
              index++;
            }
          }
          else
          {
            throw new ArgumentException("matchType not supported");
          }
        }
      }

      return index;
    }

    /// <summary>
    /// Returns the value at the specified time. This may be interpolated or NaN if a value cannot be interpolated
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public double GetValueAtTime(long time)
    {
      double value = Double.NaN;

      int index = m_dataPoints.BinarySearch(new DataPoint(time, 0D, DataPoint.NoFlags), m_dataPointTimeComparer);

      if (index >= 0)
      {
        value = m_dataPoints[index].Value;
      }
      else //we may have gone beyond the end or before the start - if we have then indicate no data available
      {
        index = ~index;

        // A time before the first point or after the last has no bracketing pair, so the result
        // stays NaN; an empty list also returns NaN.
        if (index > 0 && index < m_dataPoints.Count)
        {
          value = InterpolateDataPoints(m_dataPoints[index - 1], m_dataPoints[index], time);
        }
      }

      return value;
    }

    public DataPoint GetLast(uint validFlagMask, uint invalidFlagMask)
    {
      DataPoint dataPoint = DataPoint.Empty;
      int count = m_dataPoints.Count;

      // This searches from the end, so the latest point whose flags pass both masks is returned,
      // or DataPoint.Empty if none does.
      for (int i = count - 1; i >= 0; i--)
      {
        DataPoint testDataPoint = m_dataPoints[i];

        if ((testDataPoint.Flags & validFlagMask) == validFlagMask
          && ((testDataPoint.Flags & invalidFlagMask) == 0))
        {
          dataPoint = testDataPoint;
          break;
        }
      }

      return dataPoint;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Indicates that min and max value need recalculation
    /// </summary>
    private void DirtyValueRange()
    {
      m_minValue = null;
      m_maxValue = null;
    }

    #endregion

    #region Public Comparison Methods

    /// <summary>
    /// Returns TRUE if this data and the data supplied are THE SAME
    /// </summary>
    /// <param name="otherDataPoints"></param>
    /// <returns></returns>
    public bool IsMatch(DataPointList otherDataPoints)
    {
      bool isMatch = false;

      if (otherDataPoints != null)
      {
        int count = m_dataPoints.Count;
        isMatch = count == otherDataPoints.Count;

        if (isMatch)
        {
          for (int i = 0; i < count; i++)
          {
            // Points are compared with the point type's != operator in index order; lists of
            // different length never match.
            if (m_dataPoints[i] != otherDataPoints[i])
            {
              isMatch = false;
              break;
            }
          }
        }
      }

      return isMatch;
    }

    /// <summary>
    /// Returns the APPROXIMATE index in a list where the time and data begins to differ
    /// </summary>
    /// <param name="otherDataPoints"></param>
    /// <returns></returns>
    public int? GetIndexBeforeDifference(DataPointList otherDataPoints)
    {
      int? index = null;

      if (otherDataPoints != null)
      {
        int count = m_dataPoints.Count;
        int otherCount = otherDataPoints.Count;

        // When the other list is longer and every point here matches, the result is the last index
        // here.
        if (otherCount > count)
        {
          index = count - 1;
        }

        for (int i = 0; i < count; i++)
        {
          if (i >= otherCount || m_dataPoints[i] != otherDataPoints[i])
          {
            // The result is the index before the first difference, which is -1 when the first
            // points differ. Equal lists give null.
            index = i - 1; //this isn't precise....
            break;
          }
        }
      }
      else
      {
        index = -1;
      }

      return index;
    }

    /// <summary>
    /// Returns TRUE if all the times in the otherDataPoints exist in this list
    /// </summary>
    /// <param name="otherDataPoints"></param>
    /// <returns></returns>
    public bool ContainsTimes(DataPointList otherDataPoints)
    {
      // A null list, or an empty one, counts as contained.
      bool matchesTimes = true;
      if (otherDataPoints != null)
      {
        foreach (DataPoint otherDataPoint in otherDataPoints)
        {
          if (GetIndexAtTime(otherDataPoint.Time, TimeMatch.Exact) == -1)
          {
            matchesTimes = false;
            break;
          }
        }
      }

      return matchesTimes;
    }
    #endregion

    #region Public Static Methods

    /// <summary>
    /// Returns the aggregate start time for the specified data point items
    /// </summary>
    /// <param name="dataPointItems"></param>
    /// <param name="intersectRequired"></param>
    /// <returns></returns>
    public static long GetAggregateStartTime(IList<DataPointList> dataPointItems, bool intersectRequired)
    {
      if (dataPointItems == null) throw new ArgumentNullException("dataPointItems");

      long startTime = Int64.MaxValue;

      if (dataPointItems.Count > 0)
      {
        startTime = dataPointItems[0].StartTime;

        //start and end time are different - could be no intersection
        for (int i = 1; i < dataPointItems.Count; i++)
        {
          if (intersectRequired)
          {
            // With intersection, the latest start is used; an empty member contributes
            // Int64.MaxValue and so pushes the start to it.
            startTime = Math.Max(dataPointItems[i].StartTime, startTime); //latest time
          }
          else
          {
            startTime = Math.Min(dataPointItems[i].StartTime, startTime); //earliest time
          }
        }
      }

      return startTime;
    }

    /// <summary>
    /// Returns the aggregate end time for the specified data point items
    /// </summary>
    /// <param name="dataPointItems"></param>
    /// <param name="intersectRequired"></param>
    /// <returns></returns>
    public static long GetAggregateEndTime(IList<DataPointList> dataPointItems, bool intersectRequired)
    {
      if (dataPointItems == null) throw new ArgumentNullException("dataPointItems");

      long endTime = Int64.MinValue;

      if (dataPointItems.Count > 0)
      {
        endTime = dataPointItems[0].EndTime;

        //start and end time are different
        for (int i = 1; i < dataPointItems.Count; i++)
        {
          if (intersectRequired)
          {
            // With intersection, the earliest end is used; an empty member contributes
            // Int64.MinValue.
            endTime = Math.Min(dataPointItems[i].EndTime, endTime); //earliest time
          }
          else
          {
            endTime = Math.Max(dataPointItems[i].EndTime, endTime); //latest time
          }
        }
      }

      return endTime;
    }

    /// <summary>
    /// Returns TRUE if a data point exists at the specified aggregate time
    /// </summary>
    /// <param name="dataPointItems"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public static bool AggregateTimeExists(IList<DataPointList> dataPointItems, long time)
    {
      if (dataPointItems == null) throw new ArgumentNullException("dataPointItems");
      bool exists = false;

      if (dataPointItems.Count > 0)
      {
        // The time exists only if every list has an exact point at it; an empty collection returns
        // false.
        exists = true;
        foreach (DataPointList dataPointItem in dataPointItems)
        {
          if (dataPointItem.GetIndexAtTime(time, TimeMatch.Exact) == -1)
          {
            exists = false;
            break;
          }
        }
      }
      return exists;
    }

    /// <summary>
    /// Returns the value at the time between the two supplied data points
    /// </summary>
    /// <param name="lowerDataPoint"></param>
    /// <param name="upperDataPoint"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public static double InterpolateDataPoints(DataPoint lowerDataPoint, DataPoint upperDataPoint, long time)
    {
      double value = Double.NaN; //technically this shouldnt' ever happen

      double lowerDataPointValue = lowerDataPoint.Value;
      double upperDataPointValue = upperDataPoint.Value;

      //if we don't have both end points we can't really do anything!!
      //not that this will happen normally
      if (!double.IsNaN(lowerDataPointValue) && !Double.IsNaN(upperDataPointValue))
      {
        long lowerTime = lowerDataPoint.Time;
        long upperTime = upperDataPoint.Time;

        if (upperTime > lowerTime)
        {
          // Linear interpolation across the bracketing points. Example: points (100, 2.0) and
          // (200, 4.0) at time 150 give (50 * 2.0 / 100) + 2.0 = 3.0. A time outside the pair
          // extrapolates along the same line.
          value = ((time - lowerTime) * (upperDataPoint.Value - lowerDataPointValue) / (upperTime - lowerTime)) + lowerDataPointValue;
        }
        else if (lowerTime == upperTime && lowerTime == time) {
          value = lowerDataPointValue;
        }
      }

      return value;
    }
    #endregion

    #region Private Classes

    /// <summary>
    /// Private class for comparing times
    /// </summary>
    private class DataPointTimeComparer : IComparer<DataPoint>
    {
      #region Public Member Methods

      /// <summary>
      /// Compares the times - only the time component of the data point is compared,
      /// so all other data is being ignored
      /// </summary>
      /// <param name="first"></param>
      /// <param name="second"></param>
      /// <returns></returns>
      public int Compare(DataPoint first, DataPoint second)
      {
        // Only times are compared, which makes two points at the same time equal for sorting and
        // searching.
        return first.Time.CompareTo(second.Time);
      }
      #endregion
    }
    #endregion
  }
}
