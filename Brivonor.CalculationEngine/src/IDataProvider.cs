using System;
using System.Collections.Generic;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Collects the methods used access values and data item information set up
    /// in calculation engine.
    /// </summary>
    public interface IDataProvider {
        /// <summary>
        /// Get all the data items info :
        /// </summary>
        /// <param name="progressCallback">used by the calculationManager to handle load progress </param>
        /// <returns>List of data item information.</returns>
        IList<DataItemSetupInfo> GetAllDataItemInfos(ProgressCallback progressCallback);

        /// <summary>
        /// This method gets a given data items data points.
        /// </summary>
        /// <param name="dataItemName">The name of the data item to get the data points from.</param>
        /// <param name="calculationStartTime">Calculation start time is only used by external provider to determine from where to store database he data.</param>
        /// <returns>List of data points.</returns>
        DataPointList GetDataPoints(string dataItemName, DateTime calculationStartTime);

        /// <summary>
        /// This method inserts a data item that has been added to calculation engine.
        /// </summary>
        /// <param name="dataItemSetupInfo">The data item to insert.</param>
        /// <remarks>
        /// This method will only be called if parameter addToStorage passed to
        /// ICalculationManager.AddDataItem was true.
        /// </remarks>
        void InsertDataItem(DataItemSetupInfo dataItemSetupInfo);

        /// <summary>
        /// This method deletes a given data item.
        /// </summary>
        /// <param name="dataItemName">The name of the data item to delete.</param>
        /// <remarks>
        /// This method will only be called if parameter removeFromStorage passed to
        /// ICalculationManager.RemoveDataItem was true.
        /// </remarks>
        /// <remarks>
        /// The data item is still in storage when delete this method is called.
        /// </remarks>
        void DeleteDataItem(string dataItemName);

        /// <summary>
        /// This method updates data item properties in storage.
        /// </summary>
        /// <remarks>
        /// Since null values is not allowed for the properties the parameters new value
        /// are same as the old value.
        /// </remarks>
        /// <param name="dataItemName">The name of the data item to update.</param>
        /// <param name="equation">This is the new equation to set.</param>
        /// <param name="dataItemCalculatorTemplate">This is the new
        /// data item calculator factory template name to set.</param>
        /// <param name="valueCalculatorTemplate">This is the new value
        /// calculator factory template name to set.</param>
        /// <param name="isStorageDirty">This is the new storage dirty indication to set.</param>
        void UpdateDataItem(string dataItemName, string equation, string dataItemCalculatorTemplate,
            string valueCalculatorTemplate, bool isStorageDirty);

        /// <summary>
        /// This method updates the dirty state of a list of data items.
        /// </summary>
        /// <param name="dataItemNames">This is the names of each data items to update
        /// the dirty state of.</param>
        /// <param name="setDirty">This is the new dirty value to set.</param>
        void UpdateDataItemsDirtyState(IEnumerable<string> dataItemNames, bool setDirty);

        /// <summary>
        /// This method updates a data items calculated data points in storage.
        /// </summary>
        /// <param name="dataItemName">The name of the data item to update the data points of.</param>
        /// <param name="dataPoints">The new data points to set.</param>
        /// <param name="oldDataPoints">This is the old data points.</param>
        /// <param name="timeBeforeDifference">This is the time before the oldDataPoints
        /// and dataPoints contains differences.</param>
        /// <remarks>
        /// This method would be slow if called multiple times (there is no bulk update).
        /// This method also won't be called that frequently.
        /// </remarks>
        void UpdateDataPoints(string dataItemName, DataPointList dataPoints,
            DataPointList oldDataPoints, long timeBeforeDifference);

        /// <summary>
        /// This data provides any knowledge about which extra data items in the calculation
        /// system this data item may be referring to in its equation.
        /// </summary>
        /// <param name="partialName">This is an interpretation of how the data item name
        /// should be calculated given the name of the referencing data item.</param>
        /// <returns>The full data item name.</returns>
        string GetFullDataItemName(string referenceDataItemName, string partialName);

        /// <summary>
        /// This data provides any knowledge about how data item name could be shortened
        /// given the name of the referencing data item.
        /// </summary>
        /// <param name="referenceDataItemName">This is the name reference data item
        /// which might cause a partical reference being better given in the equation.
        /// This parameter can be null.</param>
        /// <param name="partialName">This is the full name to get the partial name off.</param>
        /// <returns>Possibly partial data item name.</returns>
        string GetReducedDataItemName(string referenceDataItemName, string partialName);

        /// <summary>
        /// This method updates data points of a raw data point.
        /// </summary>
        /// <param name="dataItemName">This is the name of the data items whose
        /// raw data points should be updated.</param>
        /// <param name="dataPoints">This is the data points to add to the raw data.
        /// The time of the first data point of this list should be before the time of
        /// the earliest data in raw data.</param>
        /// <param name="canImportHistoricData">This flag indicates wether it is allowed to
        /// perform a entire recalculation if the incoming dataPoints starts at a data point
        /// before the earliest existing data besides inserting the new data.</param>
        void UpdateRawData(string dataItemName, DataPointList dataPoints,
            bool canImportHistoricData);

        /// <summary>
        /// This method removes raw data.
        /// </summary>
        /// <param name="dataItemName">dataItemName</param>
        /// <param name="startTime">startTime</param>
        /// <param name="endTime">If provider sets this value raw data marked for
        /// deletion will be too (we typically wish to do that so whole hours/days are
        /// deleted).</param>
        void RemoveRawData(string dataItemName, long startTime, long endTime);

        /// <summary>
        /// This method is used by the calculation manager to find out when the time to
        /// start calculation should be.
        /// </summary>
        /// <param name="dataItemName">This is the name of the data item being set up.</param>
        /// <param name="now">This is now time.</param>
        /// <returns>Calculation activation time.</returns>
        DateTime GetDataItemCalculationActivationTime(string dataItemName, DateTime now);

        /// <summary>
        /// This method returns the calculation start time.
        /// </summary>
        /// <param name="dataItemCalculationStartTime">The start time being dirtied.</param>
        /// <returns>Calculation start time.</returns>
        DateTime GetDataItemCalculationStartTime(string dataItemName, DateTime dataItemCalculationStartTime);

        /// <summary>
        /// Takes a time in ticks and the data item name, and returns a tick value.
        /// </summary>
        long GetDataItemCalculationEndTime(long time, string dataItemName);
    }
}
