/*
 * Sets up a calculation context of current time, point list, index and flags, then asks the
 * subclass for a value or data point and returns it with whatever flags the calculation left. It
 * also offers analysis functions over a DataPointList for equations to use: mean, standard
 * deviation, extremes, sums, differential, integral and moving averages, plus weighting profiles
 * for the moving average. A per-calculation cache keyed by list and function name holds means,
 * cumulative integral lists and profiles, beside a cache of data items looked up by name.
 * BeginCalculation and EndCalculation clear both caches; the AtTime entry points call them
 * themselves, while Calculate leaves them to the caller so the caches last across a run of points.
 */
using System;
using System.Collections.Generic;

namespace Brivonor.CalculationEngine
{
  public abstract partial class ValueCalculatorBase
  {
    #region Protected Constants
    /// <summary>
    /// Used by ExponentialProfile when it builds its weightings.
    /// </summary>
    protected const double Pi = Math.PI;
    #endregion

    #region Private Fields
    /// <summary>
    /// Holds doubles from Mean, cumulative DataPointLists from Integral and IProfile instances, so
    /// each reader casts according to the name in its key.
    /// </summary>
    private readonly Dictionary<CacheInfo, object> m_dataPointCacheTable = new Dictionary<CacheInfo, object>();
    private readonly string m_templateName;
    private readonly IDataItemManager m_dataItemManager;
    private uint m_flags;
    /// <summary>
    /// long.MaxValue is what the AtTime entry points store when they are given a null time.
    /// </summary>
    private long m_time = long.MaxValue;
    private DataPointList m_dataPoints;
    private int m_index = -1;
    private bool m_isCalculating;
    /// <summary>
    /// Keyed by the name as passed to GetDataItemFromName, not by the qualified name.
    /// </summary>
    private readonly Dictionary<string, IDataItem> m_dataItemsByName = new Dictionary<string, IDataItem>();
    #endregion

    #region Constructors

    protected ValueCalculatorBase( string templateName, IDataItemManager dataItemManager )
    {
      if ( string.IsNullOrEmpty( templateName ) ) { throw new ArgumentException( "templateName cannot be null or empty", "templateName" ); }
      if ( dataItemManager == null ) { throw new ArgumentNullException( "dataItemManager" ); }

      m_templateName = templateName;
      m_dataItemManager = dataItemManager;

      m_flags = DefaultFlags;
    }

    #endregion

    #region Public Abstract Properties
    public abstract IList<string> ChildDataItemNames { get; }

    public abstract CalculationReturnType ReturnType { get; }
    #endregion

    #region Public Properties
    public string TemplateName
    {
      get { return m_templateName; }
    }

    public IDataItemManager DataItemManager
    {
      get { return m_dataItemManager; }
    }

    public long Time
    {
      get { return m_time; }
    }

    public long LastTime
    {
      // Time of the point before the current one in the list; long.MaxValue at index 0 or when no
      // list is set and the index is -1.
      get { return ( m_index > 0 ) ? m_dataPoints[ m_index - 1 ].Time : long.MaxValue; }
    }

    public DateTime DateTime
    {
      get  { return TimeHelper.GetClosestDateTimeFromTicks( m_time ); }
    }

    public int Index
    {
      get { return m_index; }
    }

    public uint Flags
    {
      get { return m_flags; }
      // Settable so equation code can mark its result; the value at the end of a calculation
      // becomes the returned flags.
      set { m_flags = value; }
    }

    protected DataPointList DataPoints
    {
      get { return m_dataPoints; }
    }

    protected Dictionary<CacheInfo, object> DataPointCacheTable
    {
      get { return m_dataPointCacheTable; }
    }

    /// <summary>
    /// Restored at the start of every calculation and whenever the caches are cleared.
    /// </summary>
    protected virtual uint DefaultFlags
    {
      get { return DataPoint.NoFlags; }
    }
    #endregion
       
    #region Public Methods
    public DataPoint CalculateDataPointAtTime( long? time )
    {
      // Called before the try, so a rejected nested call never reaches the finally and leaves the
      // running calculation's state alone.
      BeginCalculation();

      // A time-only calculation has no point list, and a null time becomes long.MaxValue.
      m_dataPoints = null;
      m_index = -1;
      m_time = time == null ? long.MaxValue : time.Value;
      m_flags = DefaultFlags;

      try
      {
        return CalculateCurrentDataPoint();
      }
      catch ( CalculationAbortException )
      {
        throw;
      }
      catch ( Exception ex )
      {
        // Abort exceptions pass through unchanged; any other failure is wrapped with the time and
        // the inner message.
        throw new CalculationException( string.Format( "Error calculating data point at time {0} ('{1}')", time.ToString(), ex.Message ), ex );
      }
      finally
      {        
        // Always ends the calculation, so the next BeginCalculation doesn't throw "Already
        // calculating".
        EndCalculation();
      }
    }
   
    public double CalculateValueAtTime( long? time, out uint flags )
    {
      double result = double.NaN;

      BeginCalculation();
      
      m_dataPoints = null;
      m_index = -1;
      m_time = time == null ? long.MaxValue : time.Value;
      m_flags = DefaultFlags;

      try
      {
        result = CalculateCurrentValue();
      }
      catch ( CalculationAbortException )
      {
        throw;
      }
      catch ( Exception ex )
      {
        throw new CalculationException( string.Format( "Error calculating value at time {0} ('{1}')", time.ToString(), ex.Message ), ex );
      }
      finally
      {
        // Flags must be read before EndCalculation, whose ClearCaching resets m_flags to
        // DefaultFlags.
        flags = m_flags;
        EndCalculation();
      }

      return result;
    }

    /// <summary>
    /// Calculates the point at index in dataPoints for time without calling BeginCalculation or
    /// EndCalculation, so cached results and item lookups persist between calls until the caller
    /// ends the calculation.
    /// </summary>
    public DataPoint Calculate( DataPointList dataPoints, int index, long time )
    {
      // NOTE WEL: This method is intentionally NOT wrapped in a try/catch

      m_dataPoints = dataPoints;
      m_index = index;
      m_time = time;
      m_flags = DefaultFlags;
      double value = CalculateCurrentValue();
      
      // The flags the equation left in m_flags travel with the returned point.
      return new DataPoint( time, value, m_flags );
    }

    #endregion

    #region Protected Methods

    protected abstract DataPoint CalculateCurrentDataPoint();

    protected abstract double CalculateCurrentValue();

    /// <summary>
    /// Returns the data item for a name and caches it for the rest of the calculation; on a miss
    /// the name is qualified with the current list's parent item when there is one, and an unknown
    /// name throws CalculationException.
    /// </summary>
    protected IDataItem GetDataItemFromName( string dataItemName )
    {
      IDataItem result;

      if ( !m_dataItemsByName.TryGetValue( dataItemName, out result ) )
      {
        // This code is required to support weir equations which are calculated at 
        // weir site level and must reference their turndown items. If names
        // are uniquely qualified then the current equation's parent data item is used
        string fullDataItemName = dataItemName;
        DataPointList dataPoints = DataPoints;

        if ( ( dataPoints != null ) && ( dataPoints.ParentDataItem != null ) )
        {
          fullDataItemName = DataItemManager.DataProvider.GetFullDataItemName( dataPoints.ParentDataItem.Name, dataItemName );            
        }

        result = m_dataItemManager.GetDataItemFromName( fullDataItemName );

        if ( result == null ) { throw new CalculationException( "Data item '" + dataItemName + "' does not exist" ); }

        // Cache the data item
        m_dataItemsByName.Add( dataItemName, result );
      }

      return result;
    }

    public virtual void BeginCalculation()
    {
      // Refuses nested calculations on the same instance, since each would overwrite the shared
      // context and caches.
      if ( m_isCalculating ) { throw new InvalidOperationException( "Already calculating" ); }

      m_isCalculating = true;

      ClearCaching();
    }

    public virtual void EndCalculation()
    {
      if ( !m_isCalculating ) { throw new InvalidOperationException( "Calculation has not begun" ); }

      m_isCalculating = false;

      ClearCaching(); // Clear all caches at the end of a calculation, as these have no meaning after
    }

    /// <summary>
    /// Resets the current context as well as both caches, so values from one calculation never
    /// carry into the next.
    /// </summary>
    private void ClearCaching()
    {
      // Clear all cached data
      DataPointCacheTable.Clear();
      m_dataItemsByName.Clear();
      
      m_dataPoints = null;
      m_index      = -1;
      m_time       = long.MaxValue;
      m_flags      = DefaultFlags;
    }
    #endregion

    #region Analysis Functions

    /// <summary>
    /// Population standard deviation of the stored points inside the window around Mean's result,
    /// divided by the number of indices in range; e.g. values 2 and 4 with mean 3 give sqrt((1 + 1)
    /// / 2) = 1. NaN when the mean is NaN or no stored point lies inside.
    /// </summary>
    public virtual double StandardDeviation( DataPointList dataPoints, long startTime, long endTime )
    {
      double result = double.NaN;

      double mean = Mean( dataPoints, startTime, endTime );

      if ( !double.IsNaN( mean ) )
      {
        DataPointTimeRange timeRange = new DataPointTimeRange( dataPoints, startTime, endTime );

        if ( timeRange.HasIndices )
        {
          double sum = 0.0;

          int firstIndex = timeRange.StartIndex;
          int lastIndex  = timeRange.EndIndex;

          for ( int i = firstIndex; i <= lastIndex; i++ )
          {
            DataPoint dataPoint = dataPoints[ i ];

            double value = dataPoint.Value;

            if ( !double.IsNaN( value ) )
            {
              double delta = value - mean;

              sum += ( delta * delta );
            }
          }

          result = Math.Sqrt( sum / ( ( lastIndex - firstIndex ) + 1 ) );
        }
      }

      return result;
    }

    /// <summary>
    /// Unweighted average of the interpolated start and end points, when the window edges fall
    /// between points, and of every stored point in the index span, skipping NaN values; NaN when
    /// nothing counts.
    /// </summary>
    public virtual double Mean( DataPointList dataPoints, long startTime, long endTime )
    {
      double result = double.NaN;

      // Check to see if there is a cached value for this calculation
      bool isCacheable = ( ( !dataPoints.IsShallowCopy ) &&
                           ( dataPoints.StartTime >= startTime ) &&
                           ( dataPoints.EndTime <= endTime ) );      
      bool haveCachedValue = false;
      CacheInfo cacheInfo = null;

      // The key holds no window times, which is why only windows covering the whole list are
      // cached; every such window gives the same mean.
      if ( isCacheable )
      {
        // Generate a key to find any previously cached
        cacheInfo = new CacheInfo( dataPoints, "Mean" );

        object cachedResult;

        if ( DataPointCacheTable.TryGetValue( cacheInfo, out cachedResult ) )
        {
          result = ( double )cachedResult;
          haveCachedValue = true;
        }
      }

      if ( !haveCachedValue )
      {
        DataPointTimeRange timeRange = new DataPointTimeRange( dataPoints, startTime, endTime );

        if ( !timeRange.IsEmpty )
        {
          double total = 0.0;
          int n = 0;

          DataPoint startDataPoint = timeRange.StartDataPoint;

          if ( timeRange.IsStartInterpolated && ( startDataPoint != DataPoint.Empty ) )
          {
            double value = startDataPoint.Value;

            if ( !double.IsNaN( value ) )
            {
              total = value;
              n++;
            }
          }

          if ( timeRange.IsEndInterpolated )
          {
            DataPoint endDataPoint = timeRange.EndDataPoint;

            // An end point that compares equal to the start point is not counted a second time.
            if ( ( endDataPoint != DataPoint.Empty ) && ( endDataPoint != startDataPoint ) )
            {
              double value = endDataPoint.Value;

              if ( !double.IsNaN( value ) )
              {
                total += value;
                n++;
              }
            }
          }

          if ( timeRange.HasIndices )
          {
            int firstIndex = timeRange.StartIndex;
            int lastIndex = timeRange.EndIndex;

            for ( int i = firstIndex; i <= lastIndex; i++ )
            {
              DataPoint point = dataPoints[ i ];

              double value = point.Value;

              if ( !double.IsNaN( value ) ) { total += value; n++; }
            }
          }

          if ( n > 0 ) { result = total / n; }
        }

        // NaN results are cached too.
        if ( isCacheable ) { DataPointCacheTable.Add( cacheInfo, result ); }
      }

      return result;
    }

    public virtual double Maximum( DataPointList dataPoints, long startTime, long endTime )
    {
      double result = double.NaN;

      DataPointTimeRange timeRange = new DataPointTimeRange( dataPoints, startTime, endTime );

      // Interpolated edge values are ignored, and the result is NaN when no stored point lies
      // inside the window.
      if ( timeRange.HasIndices ) { result = this.MaximumWithIndices( dataPoints, timeRange.StartIndex, timeRange.EndIndex ); }

      return result;
    }

    /// <summary>
    /// Inclusive index loop in which a NaN is only taken while the result is still NaN, so [NaN, 3,
    /// 5] gives 5 and an empty span gives NaN.
    /// </summary>
    public virtual double MaximumWithIndices( DataPointList dataPoints, int firstIndex, int lastIndex )
    {
      double result = double.NaN;

      for ( int i = firstIndex; i <= lastIndex; i++ )
      {
        DataPoint point = dataPoints[ i ];

        double value = point.Value;

        if ( double.IsNaN( result ) || ( value > result ) ) { result = value; }
      }

      return result;
    }

    public virtual double Minimum( DataPointList dataPoints, long startTime, long endTime )
    {
      double result = double.NaN;

      DataPointTimeRange timeRange = new DataPointTimeRange( dataPoints, startTime, endTime );

      if ( timeRange.HasIndices ) { result = this.MinimumWithIndices( dataPoints, timeRange.StartIndex, timeRange.EndIndex ); }

      return result;
    }

    /// <summary>
    /// Same NaN handling as MaximumWithIndices, so [NaN, 3, 1] gives 1.
    /// </summary>
    public virtual double MinimumWithIndices( DataPointList dataPoints, int firstIndex, int lastIndex )
    {
      double result = double.NaN;

      for ( int i = firstIndex; i <= lastIndex; i++ )
      {
        DataPoint point = dataPoints[ i ];

        double value = point.Value;

        if ( double.IsNaN( result ) || ( value < result ) ) { result = value; }
      }

      return result;
    }

    public virtual double Sum( DataPointList dataPoints, long startTime, long endTime )
    {
      // Unlike Maximum and Minimum, a window with no stored points gives 0.0, not NaN.
      double result = 0.0;

      DataPointTimeRange timeRange = new DataPointTimeRange( dataPoints, startTime, endTime );

      if ( timeRange.HasIndices ) { result = this.SumWithIndices( dataPoints, timeRange.StartIndex, timeRange.EndIndex ); }

      return result;
    }

    public virtual double SumWithIndices( DataPointList dataPoints, int firstIndex, int lastIndex )
    {
      double result = 0.0;

      for ( int i = firstIndex; i <= lastIndex; i++ )
      {
        DataPoint point = dataPoints[ i ];

        double value = point.Value;

        // NaN values are skipped rather than turning the whole sum into NaN.
        if ( !double.IsNaN( value ) ) { result += value; }
      }

      return result;
    }

    /// <summary>
    /// Backward difference from the stored point found with TimeMatch.Previous to the value at
    /// time, per unit of time; e.g. 10 at time 105 and a previous point of 4 at time 100 give (10 -
    /// 4) / 5 = 1.2. NaN when either value is NaN or no earlier point exists.
    /// </summary>
    public virtual double Differential( DataPointList dataPoints, long time )
    {
      double result = double.NaN;

      double value = dataPoints.GetValueAtTime( time );

      if ( !double.IsNaN( value ) )
      {
        int previousIndex = dataPoints.GetIndexAtTime( time, TimeMatch.Previous );

        if ( previousIndex != -1 )
        {
          DataPoint previous = dataPoints[ previousIndex ];

          long previousTime = previous.Time;

          if ( previousTime < time )
          {
            double previousValue = previous.Value;

            if ( !double.IsNaN( previousValue ) ) { result = ( value - previousValue ) / ( time - previousTime ); }
          }
        }
      }

      return result;
    }

    // weightingProfile must be calculated by one of the methods in this class to ensure the weightings are cached within the datapoints
    public virtual double MovingAverage( DataPointList dataPoints, long timeMargin, long time )
    {
      return this.MovingAverage( dataPoints, timeMargin, time, null );
    }

    /// <summary>
    /// Averages over the window time ± timeMargin clipped to the list's span; without a profile
    /// this is the integral over the clipped window divided by its duration, a time-weighted mean,
    /// and NaN when the window misses the data entirely.
    /// </summary>
    public virtual double MovingAverage( DataPointList dataPoints, long timeMargin, long time, IProfile weightingProfile )
    {
      double result = double.NaN;

      // Time range representing data points
      TimeRange dataTimeRange = new TimeRange( dataPoints.StartTime, dataPoints.EndTime );

      // Time range representing moving window
      TimeRange windowTimeRange = new TimeRange( time - timeMargin, time + timeMargin );

      TimeRange windowTimeRangeValid = windowTimeRange.LimitToRange( dataTimeRange );

      if ( !windowTimeRangeValid.IsEmpty )
      {
        if ( weightingProfile != null )
        {
          // Apply each weighting, averaging over the time sub-range each weighting applies to

          // An odd number of weightings must be used so the middle weighting can be applied
          // to the midpoint of the moving average.
          double[] weightings = weightingProfile.Weightings;
          int weightingsCount = weightings.Length;
          // A profile of k weightings is mirrored into 2k - 1 equal slots with weightings[0] in
          // the centre: for k = 3, slot i uses weightings[|i - 2|], giving w2, w1, w0, w1, w2.
          int fullWeightingsCount = ( weightingsCount * 2 ) - 1;
          int middle = weightingsCount - 1;

          // Slots are cut from the full window; slots lying partly outside the data are clipped
          // below.
          double weightingDuration = windowTimeRange.Duration / fullWeightingsCount;
          double valueTotal = 0.0;
          // With every weighting 1 and the window fully inside the data, the factor comes to about
          // fullWeightingsCount, so the result reduces to integral over duration, the plain moving
          // average.
          double totalApplicationFactor = 0.0;

          for ( int i = 0; i < fullWeightingsCount; i++ )
          {
            double weighting = weightings[ Math.Abs( i - middle ) ];

            // NaN and zero weightings skip their slot entirely and add nothing to either total.
            if ( ( !double.IsNaN( weighting ) ) && ( weighting != 0.0 ) )
            {
              // Apply weighting to integral of this weighting range
              TimeRange weightingTimeRange = new TimeRange(
                                        windowTimeRange.Start + ( long )( weightingDuration * i ),
                                        windowTimeRange.Start + ( long )( weightingDuration * ( i + 1 ) ) );

              TimeRange weightingTimeRangeValid = weightingTimeRange.LimitToRange( dataTimeRange );

              if ( !weightingTimeRangeValid.IsEmpty )
              {
                // Each slot adds its integral times its weighting, while the factor adds the
                // weighting scaled by the fraction of the slot that lies inside the data.
                double integral = this.Integral( dataPoints, weightingTimeRangeValid.Start, weightingTimeRangeValid.End );
                valueTotal += ( integral * weighting );

                // Apply weighting to total so we can proportionally adjust based on the total weighting to calculate the mean value
                totalApplicationFactor += ( weighting * ( weightingTimeRangeValid.Duration / weightingDuration ) );
              }
            }
          }

          // totalApplicationFactor can be zero when called by MovingAverageCalculation.ComputeRate when weightings array is all 0 e.g. "MMV_ØP_Tx_q_m_RAW+(0.0*1.9), 3, P_m_filter");
          if ( totalApplicationFactor != 0.0 ) { result = ( valueTotal / ( windowTimeRange.Duration * ( totalApplicationFactor / fullWeightingsCount ) ) ); }
        }
        else
        {
          // Just do a regular moving average
          result = this.Integral( dataPoints, windowTimeRangeValid.Start, windowTimeRangeValid.End ) / windowTimeRangeValid.Duration;
        }
      }

      return result;
    }
    #endregion

    #region Weightings
    /// <summary>
    /// Returns the profile already cached for these parameters in this calculation when there is
    /// one, so its computed weightings are reused.
    /// </summary>
    public IProfile GetExponentialProfile( double exponentMultiplier, int pointCount )
    {
      ExponentialProfile exponentialProfile = new ExponentialProfile( exponentMultiplier, pointCount );

      return GetCachedProfile( exponentialProfile );
    }

    public IProfile GetLinearProfile( double start, double end, int pointCount )
    {
      LinearProfile linearProfile = new LinearProfile( start, end, pointCount );

      return GetCachedProfile( linearProfile );
    }

    private IProfile GetCachedProfile( IProfile profile )
    {
      // A null list makes the key depend only on the profile's string, and such keys stay
      // matchable because there is no weak reference to lose.
      CacheInfo cacheInfo = new CacheInfo( null, profile.ToString() );

      object cachedResult;

      if ( DataPointCacheTable.TryGetValue( cacheInfo, out cachedResult ) )
      {
        // If cache contains the profile then we override the specified generated profile with the cached version
        // because the cached version has had its weightings array cached so is quicker
        profile = ( IProfile )cachedResult;
      }
      else
      {
        // Profile is not cached, so we have just generated it, so add it to the cache to speed up use in the future
        DataPointCacheTable.Add( cacheInfo, profile );
      }

      return profile;
    }

    #endregion

    #region Integral
    /// <summary>
    /// Trapezoid integral of the list between the clipped window's start and end, and 0.0 for an
    /// empty window. A cumulative-total list over the whole of dataPoints is built once per
    /// calculation; the result is the difference of its values at the two edges, e.g. points (0,
    /// 2), (10, 4), (20, 4) give totals 0, 30, 70, so 0 to 20 yields 70.
    /// </summary>
    public virtual double Integral( DataPointList dataPoints, long startTime, long endTime )
    {
      double result = 0.0;

      DataPointTimeRange dataPointTimeRange = new DataPointTimeRange( dataPoints, startTime, endTime );

      if ( !dataPointTimeRange.IsEmpty )
      {
        // Check cache
        bool isCacheable = !dataPoints.IsShallowCopy;
        bool haveCachedValue = false;
        DataPointList integralDataPoints = null;
        CacheInfo cacheInfo = null;

        // Only the list identity and a name form the key, so one cumulative list serves every
        // window over the same list.
        if ( isCacheable )
        {
          // Generate a key to find any previously cached
          cacheInfo = new CacheInfo( dataPoints, "Integral" );

          object cachedResult;

          if ( DataPointCacheTable.TryGetValue( cacheInfo, out cachedResult ) )
          {
            integralDataPoints = ( DataPointList )cachedResult;
            haveCachedValue = true;
          }
        }

        if ( !haveCachedValue )
        {
          // Iterate over calculations
          integralDataPoints = new DataPointList( dataPoints );

          // Empty marks that there is no earlier point, so the first total stays 0.
          DataPoint priorDataPoint = DataPoint.Empty;
          double total = 0.0;

          for ( int n = integralDataPoints.Count, index = 0; index < n; index++ )
          {
            DataPoint currentDataPoint = integralDataPoints[ index ];

            // Segments use the values from dataPoints, while integralDataPoints holds the running
            // totals being written.
            if ( priorDataPoint != DataPoint.Empty ) { total += TwoPointIntegral( priorDataPoint.Time, priorDataPoint.Value, currentDataPoint.Time, dataPoints[ index ].Value ); }

            // Each total keeps the interpolated flag of its point, and all other flags are
            // dropped.
            integralDataPoints.SetValueAtIndex( index, total, ( currentDataPoint.Flags & DataPoint.InterpolatedFlag ) == DataPoint.InterpolatedFlag ? DataPoint.InterpolatedFlag : DataPoint.NoFlags );
            priorDataPoint = dataPoints[ index ];
          }

          if ( isCacheable ) { DataPointCacheTable.Add( cacheInfo, integralDataPoints ); }
        }

        result = integralDataPoints.GetValueAtTime( dataPointTimeRange.EndTime ) - integralDataPoints.GetValueAtTime( dataPointTimeRange.StartTime );
      }

      return result;
    }

    /// <summary>
    /// Trapezoid area ((value1 + value2) / 2) * (time2 - time1), e.g. 2 and 4 over 10 time units
    /// give 30; 0 when either value is NaN or the time doesn't advance.
    /// </summary>
    private double TwoPointIntegral( long time1, double value1, long time2, double value2 )
    {
      // For consistency the function must handle double.NaN

      double result = 0.0;
      if ( !( double.IsNaN( value1 ) || double.IsNaN( value2 ) ) )
      {
        long timeDifference = time2 - time1;
        if ( timeDifference > 0.0 ) { result = ( ( value1 + value2 ) / 2.0 ) * ( timeDifference ); }
      }
      return result;
    }

    #endregion

    #region Caching Support
    /// <summary>
    /// Cache key pairing a point list with a function or profile name; the list is held weakly so
    /// the cache doesn't keep it alive, and lists are compared with == on DataPointList.
    /// </summary>
    protected class CacheInfo : IEquatable<CacheInfo>
    {
      #region Private Fields
      private readonly WeakReference m_inputDataPointsReference;
      private readonly string        m_name;
      #endregion

      #region Constructors
      public CacheInfo( DataPointList inputDataPoints, string name )
      {
        if ( string.IsNullOrEmpty( name ) ) { throw new ArgumentException( "name cannot be null or empty", "name" ); }

        m_inputDataPointsReference = ( inputDataPoints != null ) ? new WeakReference( inputDataPoints, false ) : null;
        m_name = name;
      }
      #endregion

      #region Private Properties
      private DataPointList InputDataPoints
      {
        get { return m_inputDataPointsReference != null ? ( DataPointList )m_inputDataPointsReference.Target : null; }
      }

      private bool IsInputDataPointsAlive
      {
        get { return ( m_inputDataPointsReference == null ) || ( m_inputDataPointsReference.Target != null ); }
      }
      #endregion

      #region Public Methods
      public bool Equals( CacheInfo other )
      {
        // Never equal once the weak reference's target has been collected
        return ( other != null ) && IsInputDataPointsAlive && ( InputDataPoints == other.InputDataPoints ) && ( m_name == other.m_name );
      }

      public override bool Equals( object obj ) { return Equals( obj as CacheInfo ); }

      /// <summary>
      /// Uses the live list's hash combined with the name's hash, falling back to the name's hash
      /// alone for a null or collected list.
      /// </summary>
      public override int GetHashCode()
      {
        DataPointList inputDataPoints = InputDataPoints;
        return inputDataPoints == null ? m_name.GetHashCode() : inputDataPoints.GetHashCode() ^ m_name.GetHashCode();
      }
      #endregion
    }
    #endregion

    #region Support Classes

    /// <summary>
    /// Weightings are exp(Pi * multiplier * i / (count - 1)) for i from 0 to count - 1, so the
    /// first is always 1; e.g. multiplier -1 and count 3 give 1, about 0.208 and about 0.043. They
    /// are computed on first read and kept.
    /// </summary>
    protected class ExponentialProfile : IProfile
    {
      private readonly double m_exponentMultiplier;
      private readonly int m_count;
      private double[] m_weightings;

      public ExponentialProfile( double exponentMultiplier, int count )
      {
        // At least 2 so that count - 1 is never 0 in the weighting formula.
        if ( count < 2 ) { throw new ArgumentOutOfRangeException( "count", "At least 2 weightings are required" ); }

        m_exponentMultiplier = exponentMultiplier;
        m_count = count; // Number of data points to apply weighting to
      }
      #region IProfile Members

      public int Count
      {
        get { return m_count; }
      }

      public double[] Weightings
      {
        get
        {
          if ( m_weightings == null )
          {
            m_weightings = new double[ m_count ];

            double last = m_count - 1;

            for ( int i = 0; i < m_count; i++ )
            {
              m_weightings[ i ] = Math.Exp( ( Pi * m_exponentMultiplier ) * ( i / last ) );
            }
          }

          return m_weightings;
        }
      }
      #endregion
      /// <summary>
      /// Serves as the cache key, so profiles whose multiplier and count format to the same text
      /// share one cache entry.
      /// </summary>
      public override string ToString()
      {
        return "ExpWeightingProfile|" + m_exponentMultiplier.ToString() + "|" + m_count.ToString();
      }
    }

    /// <summary>
    /// Weightings step evenly from start to end, e.g. start 1, end 0, count 3 give 1, 0.5, 0; since
    /// MovingAverage puts the first weighting in the centre, this tapers to zero at the window
    /// edges, where zero slots are skipped.
    /// </summary>
    protected class LinearProfile : IProfile
    {
      private readonly double m_start;
      private readonly double m_end;
      private readonly int m_count;
      private double[] m_weightings;

      public LinearProfile( double start, double end, int count )
      {
        if ( count < 2 ) { throw new ArgumentOutOfRangeException( "count", "At least 2 weightings are required" ); }

        m_start = start;     // What we start with
        m_end = end;        // What we end with
        m_count = count;     // Number of data points to apply weighting to
      }
      #region IProfile Members

      public int Count
      {
        get { return m_count; }
      }

      public double[] Weightings
      {
        get
        {
          if ( m_weightings == null )
          {
            m_weightings = new double[ m_count ];

            double diff = m_end - m_start;
            double last = m_count - 1;

            for ( int i = 0; i < m_count; i++ )
            {
              m_weightings[ i ] = m_start + ( diff * ( i / last ) );
            }
          }

          return m_weightings;
        }
      }
      #endregion

      /// <summary>
      /// Cache key text; profiles whose start, end and count format to the same text share one
      /// cache entry.
      /// </summary>
      public override string ToString()
      {
        return "LinearWeightingProfile|" + m_start.ToString() + "|" + m_end.ToString() + "|" + m_count.ToString();
      }

    }

    #endregion
  }
}
