/*
 * Runs the calculation of one calculated data item and reports its progress back to that item.
 * Calculate refuses re-entry, reports start and completion around the subclass's
 * InternalCalculate, and resets the shared progress description afterwards. Subclasses get a value
 * calculator compiled lazily from the item's template, name and equation. They report progress
 * either directly or through a throttled overload that turns a loop index into a fraction.
 */
using System;

namespace Brivonor.CalculationEngine
{
  public abstract class DataItemCalculatorBase
  {
    #region Constants
    public const string LogSource = "Data Item Calculator";
    /// <summary>
    /// Number of calls to the throttled SetProgress overload between forced reports while the
    /// description stays the same.
    /// </summary>
    private const int ReportProgressInterval = 1000;
    #endregion

    #region Private Fields

    private readonly IDataItemManager m_dataItemManager;
    private readonly IDataItem m_dataItem;
    private readonly IValueCalculatorFactory m_valueCalculatorFactory;
    private ValueCalculatorBase m_valueCalculator;
    /// <summary>
    /// Set while Calculate runs, so a second Calculate on the same instance before the first
    /// returns is treated as a reference cycle.
    /// </summary>
    private bool m_isCalculating;
    /// <summary>
    /// Last non-null description, reused when a progress call passes null and compared against by
    /// the throttled overload.
    /// </summary>
    private string m_lastProgressDescription;  
    private int m_reportProgressCallCount;
    #endregion

    #region Constructors
    protected DataItemCalculatorBase( IDataItemManager dataItemManager, IDataItem dataItem, IValueCalculatorFactory valueCalculatorFactory )
    {
      if ( dataItem == null ) { throw new ArgumentNullException( "dataItem" ); }
      if ( !dataItem.IsCalculated ) { throw new ArgumentException( "dataItem must be calculated", "dataItem" ); }          
      if ( valueCalculatorFactory == null ) { throw new ArgumentNullException( "valueCalculatorFactory" ); }
      
      m_dataItemManager = dataItemManager;
      m_dataItem = dataItem;
      m_valueCalculatorFactory = valueCalculatorFactory;
    }
    #endregion

    #region Public Properties
    protected IDataItemManager DataItemManager
    {
      get { return m_dataItemManager; }
    }

    protected IDataItem DataItem
    {
      get { return m_dataItem; }
    }
    
    protected ValueCalculatorBase ValueCalculator
    {            
      // Compiled on first access and kept for the life of this calculator; a compile failure
      // surfaces as a CalculationException with the same message.
      get
      {
        if ( m_valueCalculator == null )
        {
          IDataItem dataItem = DataItem;

          try
          {
            m_valueCalculator = m_valueCalculatorFactory.GetValueCalculator( dataItem.ValueCalculatorTemplate, dataItem.Name, dataItem.Equation, CalculationReturnType.Double );
          }
          catch ( CalculatorCompilationException ex )
          {                        
            throw new CalculationException( ex.Message );
          }
        }

        return m_valueCalculator;
      }
    }
    #endregion

    #region Public Methods
    public virtual string GetDataItemError()
    {
      return null;
    }

    public void Calculate()
    {
      if ( m_isCalculating ) { throw new InvalidOperationException( "Cyclic referencing detected" ); }

      m_lastProgressDescription = null;

      m_isCalculating = true;

      try
      {        
        SetProgress( 0.0, "Started calculating..." );

        InternalCalculate();

        SetProgress( 1.0, "Calculation complete" );
      }
      finally
      {
        // Reset in finally so the instance can be calculated again after InternalCalculate throws.
        m_isCalculating = false;
        m_lastProgressDescription = null;
      }
    }
    #endregion

    #region Protected Methods
    protected abstract void InternalCalculate();

    protected virtual void AbortCheck()
    {
      DataItem.SetCalculationProgress( null, null );
    }

    protected virtual void SetProgress( double? progress, string description )
    {      
      if ( description != null ) { m_lastProgressDescription = description; }
      DataItem.SetCalculationProgress( progress, m_lastProgressDescription );
    }

    /// <summary>
    /// Maps index within count onto progressOffset to progressOffset + progressRange, e.g. offset
    /// 0.5, range 0.5, index 50, count 101 gives 0.5 + (50 / 100) * 0.5 = 0.75; a count of 0 or 1
    /// reports 0.0.
    /// </summary>
    protected virtual void SetProgress( double progressOffset, double progressRange, int index, int count, string description )
    {
      m_reportProgressCallCount++;

      // Only update after #ReportProgressInterval number of calls, or when description string has changed
      bool reportProgress = ( m_lastProgressDescription != description );
      reportProgress |= m_reportProgressCallCount >= ReportProgressInterval;

      if ( reportProgress )
      {
        m_reportProgressCallCount = 0;

        if ( description != null ) { m_lastProgressDescription = description; }

        double lastIndex = count - 1;
        if ( lastIndex <= 0.0 ) { DataItem.SetCalculationProgress( 0.0, m_lastProgressDescription ); }
        else { DataItem.SetCalculationProgress( ( progressOffset + ( ( index / lastIndex ) * progressRange ) ), m_lastProgressDescription ); }
      }
    }
    #endregion
  }
}
