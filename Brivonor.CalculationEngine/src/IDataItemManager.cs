using System;
using System.Collections.Generic;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Interface to the calculation engine.
    /// </summary>
    /// <remarks>
    /// This class calculates data points of calculated data items.
    /// </remarks>
    public interface IDataItemManager {
        #region DataItemManager Events

        /// <summary>
        /// This event is raised after a data item is added to the calculation engine.
        /// </summary>
        event EventHandler<DataItemEventArgs> DataItemAdded;

        /// <summary>
        /// This event is raised before a data item is about to be removed from the calculation
        /// engine.
        /// </summary>
        event EventHandler<DataItemEventArgs> DataItemRemoving;

        #endregion DataItemManager Events

        /// <summary>
        /// This is the data provider used by this calculation engine instance to access values
        /// and data item information.
        /// </summary>
        IDataProvider DataProvider { get; }

        /// <summary>
        /// This is the list of data items added to the calculation engine.
        /// </summary>
        HashSet<IDataItem> DataItems { get; }

        /// <summary>
        /// This is the start time to use during dirtying. 
        /// </summary>
        DateTime CalculationStartTime { get; }

        /// <summary>
        /// This method returns a string describing if there is an error with a name
        /// for a new data item -
        /// - otherwise it returns an empty string.
        /// </summary>
        /// <param name="name">This is the name we want check.</param>
        /// <returns>Name error or empty string.</returns>
        string GetNameError(string name);

        /// <summary>
        /// This call gets given data items equation error.
        /// </summary>
        string GetEquationError(IDataItem dataItem);

        /// <summary>
        /// This method adds a new data item to the calculation engine.
        /// </summary>
        /// <param name="dataItemSetupInfo">This contains all the setup info required to
        /// add the data item i.e. name, isCalculated etc.</param>
        /// <param name="addToStorage">This flag indicates if the method should persist the
        /// added data item in storage.</param>
        /// <returns>This is the data item that was added.</returns>
        /// <remarks>
        /// The DataPointAdded event is not raised during this call.
        /// </remarks>
        IDataItem AddDataItem(DataItemSetupInfo dataItemSetupInfo, bool addToStorage);

        /// <summary>
        /// This method removes a data item from the calculation engine.
        /// </summary>
        /// <param name="dataItems">This is the data items to remove.</param>
        /// <param name="removeFromStorage">This flag indicates if the method should
        /// also remove the data items from storage.</param>
        void RemoveDataItems(IEnumerable<IDataItem> dataItems, bool removeFromStorage);

        /// <summary>
        /// This method gets the data item set up with a given name,
        /// if no name match is found null is returned.
        /// </summary>
        /// <param name="name">This is the name to match to.</param>
        IDataItem GetDataItemFromName(string name);

        /// <summary>
        /// This method gets the data items that have names that are in the given list i.e.
        /// this is the same as performing a call on GetDataItemFromName on each item in the list
        /// of name.
        /// </summary>
        /// <param name="names">List of names of data items to get.</param>
        /// <returns>List of data items having names of the names that was passed in.</returns>
        List<IDataItem> GetDataItemsFromNames(IList<string> names);

        /// <summary>
        /// This method gets all the data items that this data item is using to calculate its
        /// data points.
        /// </summary>
        /// <param name="dataItem">This is the data item whose consumed data items to get.</param>
        /// <param name="collapsedListRequired">This flag indicates if the returned list
        /// should contain all the data items that the data item uses to calculate its
        /// data points or if the list should only contain those directly referenced i.e.
        /// used the equation of this data item.</param>
        /// <returns>List of data items.</returns>
        IEnumerable<IDataItem> GetConsumedDataItems(IDataItem dataItem, bool collapsedListRequired);

        /// <summary>
        /// This method gets all the data items that this data item is using to calculate its
        /// data points.
        /// </summary>
        /// <param name="dataItem">This is the data item whose consumer data items to get.</param>
        /// <param name="collapsedListRequired">This flag indicates if the returned list
        /// should contain all the data items that use this data item's data points
        /// to calculate their data points or if the list should only contain data items
        /// that are directly referenced in the equation of those data items.</param>
        /// <returns>List of data items.</returns>
        IEnumerable<IDataItem> GetConsumerDataItems(IDataItem dataItem, bool collapsedListRequired);

        /// <summary>
        /// THis method marks a data item consumer data items storage as dirty which will cause a
        /// delayed recalculation.
        /// </summary>
        /// <param name="dataItem">This is the data item whose consumers should be marked as dirty.</param>
        /// <param name="delayCalculation">This flag indicates whether the recalculation should be
        /// delayed a few seconds so multiple quick changes in this data item don't cause excessive
        /// recalculation.</param>
        /// <param name="addToQueue">This flag indicates whether the data item consumers account
        /// needed for recalculation should be added to the dirty queue.</param>
        void DirtyDataItemStorage(IDataItem dataItem, bool delayCalculation, bool addToQueue);

        /// <summary>
        /// THis method marks the mutiple given data item consumer data items storage as dirty,
        /// can make a very big difference.
        /// </summary>
        /// <param name="calculationInfos">This is the data item infos whose consumers should be marked as dirty.</param>
        /// <param name="delayCalculation">This flag indicates whether the recalculation should be
        /// delayed a few seconds so multiple quick changes in this data item don't cause excessive
        /// recalculation.</param>
        /// <param name="addToQueue">This flag indicates whether the data item consumers account
        /// needed for recalculation should be added to the dirty queue.</param>
        void DirtyDataItemStorage(IEnumerable<CalculationInfo> calculationInfos, bool delayCalculation, bool addToQueue);

        /// <summary>
        /// THis method marks the mutiple given data item consumer data items storage as dirty,
        /// can make a very big difference.
        /// </summary>
        /// <param name="dataItems">This is the data items whose consumers should be marked as dirty.</param>
        /// <param name="delayCalculation">This flag indicates whether the recalculation should be
        /// delayed a few seconds so multiple quick changes in this data item don't cause excessive
        /// recalculation.</param>
        /// <param name="addToQueue">This flag indicates whether the data item consumers account
        /// needed for recalculation should be added to the dirty queue.</param>
        void DirtyDataItemStorage(IEnumerable<IDataItem> dataItems, bool delayCalculation, bool addToQueue);

        /// <summary>
        /// This method marks mutiple data item consumer data items storage as dirty, which will cause a
        /// delayed recalculation.
        /// </summary>
        /// <param name="rawDataInfos">This datastructure has a name of the raw data item
        /// and a time that those consumers have to recalculate from.</param>
        /// <param name="delayCalculation">This flag indicates whether the recalculation
        /// should be delayed a few seconds so multiple quick changes in this data item
        /// don't cause excessive recalculation.</param>
        /// <param name="addToQueue">This flag indicates whether the data item consumers
        /// account needed for recalculation should be added to the dirty queue.</param>
        void DirtyDataItemConsumerStorage(IEnumerable<RawDataInfo> rawDataInfos, bool delayCalculation,
            bool addToQueue);

        /// <summary>
        /// This method updates a data items equation and if the data item is that of a
        /// calculated data item then it invalidates its calculation. 
        /// </summary>
        /// <param name="dataItem">The data item to change equation of.</param>
        /// <param name="newEquation">The equation to set.</param>
        /// <param name="overrideReadOnly">Flag indicating whether the value can be
        /// set even if the data item is read only.</param>
        void ChangeEquation(IDataItem dataItem, string newEquation,
            bool overrideReadOnly);

        /// <summary>
        /// This is a utility function that returns a list of all data item names
        /// referred to by the provided equation.
        /// </summary>
        /// <param name="equation">The equation to get the name references from.</param>
        /// <param name="referenceDataItemName">This data items name is used to find
        /// the full data item name of any any partial name matching data items
        /// if no match is found null is returned for the given name reference.</param>
        /// <returns>List of data item names found in equation.</returns>
        List<string> GetEquationNameReferences(string equation, string referenceDataItemName);

        /// <summary>
        /// This method calculates the data point of an equation at a given time created
        /// by a calculator instance build from a given value calculator template.
        /// </summary>
        /// <param name="templateName">The value calculator template name to use
        /// to build a calculator instance which is used to create the data point.</param>
        /// <param name="equation">The equation to use to build a calculator instance
        /// which is used to create the data point.</param>
        /// <param name="time">The time to calculate the data point at.</param>
        /// <returns>The calculated data point.</returns>
        DataPoint CalculateDataPointAtTime(string templateName, string equation, long? time);

        /// <summary>
        /// This method calculates the value of an equation at a given time created
        /// by a calculator instance build from a given value calculator template.
        /// </summary>
        /// <param name="templateName">The value calculator template name to use
        /// to build a calculator instance which is used to create the data point.</param>
        /// <param name="equation">The equation to use to build a calculator instance
        /// which is used to create the data point.</param>
        /// <param name="time">The time to calculate the value at.</param>
        /// <returns>The value of the calculation.</returns>
        double CalculateValueAtTime(string templateName, string equation, long? time, out uint flags);

        /// <summary>
        /// This method simply clear the Dependency Graph.
        /// </summary>
        bool ClearCachedDataPoints();

        /// <summary>
        /// This method is used to check the equation of a data item.
        /// </summary>
        /// <param name="dataItemName">This is the name of the calculated data item
        /// to get the equation error of.</param>
        /// <param name="templateName">This the template name of ValueCalculatorTemplate
        /// to use to check the equation.</param>
        /// <param name="equation">This is the equation to check.</param>
        /// <returns>An empty string is no problem is encoutered or a string
        /// describing the equation error encountered.</returns>
        string GetDynamicEquationError(string dataItemName, string templateName, string equation);
    }
}
