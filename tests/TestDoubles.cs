/*
 * Provides test doubles for the library's interfaces and base classes. DataItem records progress
 * as strings, and ValueCalculatorFactory logs each request and can be set to fail. DataItemManager
 * answers name lookups and returns a fixed value. Calculator and ItemCalculator run delegates as
 * their work and expose protected base members through public wrappers.
 */
using System;
using System.Collections.Generic;
using Brivonor.CalculationEngine;

namespace Tests
{
  // Test doubles for the interfaces that the library's classes take from their caller; members the
  // tests do not reach throw.

  class DataItem : IDataItem
  {
    /// <summary>
    /// Each report is stored as the progress, a space and the description, as in "0.75 Halfway". A
    /// null progress leaves only the space before the description.
    /// </summary>
    public readonly List<string> Progress = new List<string>();
    public string Name { get; set; }
    public string Equation { get; set; }
    public string ValueCalculatorTemplate { get; set; }
    public bool IsCalculated => true;
    public void SetCalculationProgress(double? progress, string description) { Progress.Add(progress + " " + description); }
    /// <summary>
    /// Equality is by reference, so two doubles with the same name are different items.
    /// </summary>
    public bool Equals(IDataItem other) => ReferenceEquals(this, other);

    public IDataItemManager ParentDataItemManager => throw new NotSupportedException();
    public string EquationError => throw new NotSupportedException();
    public bool IsEquationValid => throw new NotSupportedException();
    public bool IsEquationSet => throw new NotSupportedException();
    public string DataItemCalculatorTemplate => throw new NotSupportedException();
    public bool IsStorageDirty => throw new NotSupportedException();
    public Guid StorageDirtyId => throw new NotSupportedException();
    public bool IsReadOnly => throw new NotSupportedException();
    public DataPointList DataPoints => throw new NotSupportedException();
    public DataItemInfo DataItemInfo => throw new NotSupportedException();
    public string[] ImplicitDataItemReferences => throw new NotSupportedException();
    public DateTime CalculationStartTime { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
  }

  class DataItemManager : IDataItemManager
  {
    public readonly Dictionary<string, IDataItem> Items = new Dictionary<string, IDataItem>();
    /// <summary>
    /// Holds the arguments of the last CalculateValueAtTime call as "'template' 'equation' time". A
    /// null time leaves nothing after the last space.
    /// </summary>
    public string Calculated;
    public IDataProvider DataProvider { get; } = new DataProvider();
    /// <summary>
    /// An unknown name gives null, not an exception.
    /// </summary>
    public IDataItem GetDataItemFromName(string name) { IDataItem item; Items.TryGetValue(name, out item); return item; }
    public double CalculateValueAtTime(string templateName, string equation, long? time, out uint flags)
    {
      Calculated = "'" + templateName + "' '" + equation + "' " + time;
      // The fixed flags 3 and value 42 let a test see that a result came from the manager.
      flags = 3;
      return 42;
    }

    /// <summary>
    /// These events accept and ignore handlers, so subscribing does not throw, unlike the other
    /// unused members.
    /// </summary>
    public event EventHandler<DataItemEventArgs> DataItemAdded { add { } remove { } }
    public event EventHandler<DataItemEventArgs> DataItemRemoving { add { } remove { } }
    public HashSet<IDataItem> DataItems => throw new NotSupportedException();
    public DateTime CalculationStartTime => throw new NotSupportedException();
    public string GetNameError(string name) => throw new NotSupportedException();
    public string GetEquationError(IDataItem dataItem) => throw new NotSupportedException();
    public IDataItem AddDataItem(DataItemSetupInfo dataItemSetupInfo, bool addToStorage) => throw new NotSupportedException();
    public void RemoveDataItems(IEnumerable<IDataItem> dataItems, bool removeFromStorage) => throw new NotSupportedException();
    public List<IDataItem> GetDataItemsFromNames(IList<string> names) => throw new NotSupportedException();
    public IEnumerable<IDataItem> GetConsumedDataItems(IDataItem dataItem, bool collapsedListRequired) => throw new NotSupportedException();
    public IEnumerable<IDataItem> GetConsumerDataItems(IDataItem dataItem, bool collapsedListRequired) => throw new NotSupportedException();
    public void DirtyDataItemStorage(IDataItem dataItem, bool delayCalculation, bool addToQueue) => throw new NotSupportedException();
    public void DirtyDataItemStorage(IEnumerable<CalculationInfo> calculationInfos, bool delayCalculation, bool addToQueue) => throw new NotSupportedException();
    public void DirtyDataItemStorage(IEnumerable<IDataItem> dataItems, bool delayCalculation, bool addToQueue) => throw new NotSupportedException();
    public void DirtyDataItemConsumerStorage(IEnumerable<RawDataInfo> rawDataInfos, bool delayCalculation, bool addToQueue) => throw new NotSupportedException();
    public void ChangeEquation(IDataItem dataItem, string newEquation, bool overrideReadOnly) => throw new NotSupportedException();
    public List<string> GetEquationNameReferences(string equation, string referenceDataItemName) => throw new NotSupportedException();
    public DataPoint CalculateDataPointAtTime(string templateName, string equation, long? time) => throw new NotSupportedException();
    public bool ClearCachedDataPoints() => throw new NotSupportedException();
    public string GetDynamicEquationError(string dataItemName, string templateName, string equation) => throw new NotSupportedException();
  }

  class DataProvider : IDataProvider
  {
    /// <summary>
    /// Joins the names with a dot, so ("Plant", "Flow") gives "Plant.Flow".
    /// </summary>
    public string GetFullDataItemName(string referenceDataItemName, string partialName) => referenceDataItemName + "." + partialName;

    public IList<DataItemSetupInfo> GetAllDataItemInfos(ProgressCallback progressCallback) => throw new NotSupportedException();
    public DataPointList GetDataPoints(string dataItemName, DateTime calculationStartTime) => throw new NotSupportedException();
    public void InsertDataItem(DataItemSetupInfo dataItemSetupInfo) => throw new NotSupportedException();
    public void DeleteDataItem(string dataItemName) => throw new NotSupportedException();
    public void UpdateDataItem(string dataItemName, string equation, string dataItemCalculatorTemplate, string valueCalculatorTemplate, bool isStorageDirty) => throw new NotSupportedException();
    public void UpdateDataItemsDirtyState(IEnumerable<string> dataItemNames, bool setDirty) => throw new NotSupportedException();
    public void UpdateDataPoints(string dataItemName, DataPointList dataPoints, DataPointList oldDataPoints, long timeBeforeDifference) => throw new NotSupportedException();
    public string GetReducedDataItemName(string referenceDataItemName, string partialName) => throw new NotSupportedException();
    public void UpdateRawData(string dataItemName, DataPointList dataPoints, bool canImportHistoricData) => throw new NotSupportedException();
    public void RemoveRawData(string dataItemName, long startTime, long endTime) => throw new NotSupportedException();
    public DateTime GetDataItemCalculationActivationTime(string dataItemName, DateTime now) => throw new NotSupportedException();
    public DateTime GetDataItemCalculationStartTime(string dataItemName, DateTime dataItemCalculationStartTime) => throw new NotSupportedException();
    public long GetDataItemCalculationEndTime(long time, string dataItemName) => throw new NotSupportedException();
  }

  class ValueCalculatorFactory : IValueCalculatorFactory
  {
    public readonly List<string> Requests = new List<string>();
    public Exception Failure;

    public ValueCalculatorBase GetValueCalculator(string templateName, string dataItemName, string equation, CalculationReturnType returnType)
    {
      // The request is logged before Failure is checked, so a failing request is still counted.
      Requests.Add(templateName + " " + dataItemName + " " + equation + " " + returnType);
      if (Failure != null)
      {
        throw Failure;
      }
      // Each successful request gets a new Calculator with its own DataItemManager.
      return new Calculator(new DataItemManager());
    }
  }

  /// <summary>
  /// A value calculator whose equation is a delegate; it records the position each evaluation saw.
  /// </summary>
  class Calculator : ValueCalculatorBase
  {
    /// <summary>
    /// By default the equation evaluates to 0.
    /// </summary>
    public Func<Calculator, double> Equation = calculator => 0;
    public long SeenTime;
    public long SeenLastTime;
    public int SeenIndex;

    public Calculator(IDataItemManager dataItemManager) : base("template", dataItemManager) { }

    public override IList<string> ChildDataItemNames => new string[0];
    public override CalculationReturnType ReturnType => CalculationReturnType.Double;
    public override string ToString() => "calculator";
    /// <summary>
    /// C# evaluates arguments left to right, so Flags is read after the equation has run and
    /// reflects any flags it set.
    /// </summary>
    protected override DataPoint CalculateCurrentDataPoint() => new DataPoint(Time, CalculateCurrentValue(), Flags);
    protected override double CalculateCurrentValue()
    {
      // The position is recorded before the equation runs, so the Seen fields hold what the
      // equation saw.
      SeenTime = Time;
      SeenIndex = Index;
      SeenLastTime = LastTime;
      return Equation(this);
    }

    /// <summary>
    /// These public wrappers let tests call the base class's protected helpers directly.
    /// </summary>
    public IDataItem DataItemFromName(string name) => GetDataItemFromName(name);
    public double Needed(string name, long? time, out uint flags) => GetNeededDataPointFromDataItemManager(name, time, out flags);
    public void CheckInputs(long? time, IEnumerable<object> input) => ThrowExceptionIfInputDataPointsIsNull(time, input);
    public void CheckValues(long? time, IEnumerable<DataPoint> input) => ThrowExceptionIfInputDataPointValueIsNaN(time, input);
  }

  /// <summary>
  /// A data item calculator whose work is a delegate.
  /// </summary>
  class ItemCalculator : DataItemCalculatorBase
  {
    public Action<ItemCalculator> Work = calculator => { };

    public ItemCalculator(IDataItem dataItem, IValueCalculatorFactory factory) : base(null, dataItem, factory) { }

    /// <summary>
    /// Work receives this calculator, so it can report progress or call Calculate again from inside
    /// a calculation.
    /// </summary>
    protected override void InternalCalculate() => Work(this);
    public void Progress(double offset, double range, int index, int count, string description) => SetProgress(offset, range, index, count, description);
    /// <summary>
    /// Exposes the base's ValueCalculator, which the tests show is requested from the factory only
    /// once.
    /// </summary>
    public ValueCalculatorBase Calculator => ValueCalculator;
  }
}
