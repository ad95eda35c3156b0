using System;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Specifies an data item in the calculation engine which holds raw or calculated
    /// data points. This interface contains the public properties and methods of a 
    /// data item.
    /// </summary>
    public interface IDataItem : IEquatable<IDataItem> {
        /// <summary>
        /// This is the data item manager that created this data item.
        /// </summary>
        IDataItemManager ParentDataItemManager { get; }

        /// <summary>
        /// This is the data item name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// This indicates whether or not the data item is an input or a calculated data item.
        /// </summary>
        bool IsCalculated { get; }

        /// <summary>
        /// This is the equation of a calcuted data item that is used to calculate its data
        /// points.
        /// </summary>
        string Equation { get; }

        /// <summary>
        ///  This is the error from setting the equation property. It is empty if there are no
        /// issues with the equation.
        /// </summary>
        string EquationError { get; }

        /// <summary>
        /// This indicate whether the current equation is valid - unfortunately this method
        /// requires some time to calculate so use it with care.
        /// </summary>
        bool IsEquationValid { get; }

        /// <summary>
        /// This indicates if the equation has been set.
        /// </summary>
        /// <remarks>
        /// This method returns true if either no equation has not been set or if it is an empty
        /// string.
        /// </remarks>
        bool IsEquationSet { get; }

        /// <summary>
        /// This is the data item's current data item calculator template name.
        /// </summary>
        string DataItemCalculatorTemplate { get; }

        /// <summary>
        /// This is the data item's current value calculator template name.
        /// </summary>
        string ValueCalculatorTemplate { get; }

        /// <summary>
        /// This method indicates if the calculated data points of this data item needs
        /// recalculation.
        /// </summary>
        /// <remarks>
        /// It can be set directly which will recalculate all data points in background.
        /// It can be set indirectly by setting the values of any of the data items
        /// of which its value depends on.
        /// </remarks>
        bool IsStorageDirty { get; }

        /// <summary>
        /// This is the StorageDirtyId of this data item. It is only valid if the
        /// IsStorageDirty property is true.
        /// </summary>
        Guid StorageDirtyId { get; }

        /// <summary>
        /// This indiciates whether the data items data points can be changed.
        /// </summary>
        /// <remarks>
        /// This is true if the setup data item is set to not calculated or has called
        /// the UpdateDataPoints method. In the last case this method is reset everytime
        /// the equation is changed.
        /// </remarks>
        bool IsReadOnly { get; }

        /// <summary>
        /// This is the same as calling GetDataPoints with a time value being this data
        /// data items last data point. If there are no data points then an empty
        /// data point list is returned.
        /// </summary>
        /// <remarks>
        /// A copy of the actual list.
        /// </remarks>
        DataPointList DataPoints { get; }

        /// <summary>
        /// This is the data item setup info.
        /// </summary>
        DataItemInfo DataItemInfo { get; }

        /// <summary>
        /// This is an array of all the data item names that this data item use to
        /// calculate its data points.
        /// </summary>
        string[] ImplicitDataItemReferences { get; }

        /// <summary>
        /// Time from which the calculation recalculation of this data item must
        /// start from.
        /// </summary>
        DateTime CalculationStartTime { get; set; }

        /// <summary>
        /// This is the Method use to set the current progress of the calculation and
        /// it will raise the DataItemProgressChanged event.
        /// </summary>
        /// <param name="progress">This is the current progress value to set
        /// = it can be null.</param>
        /// <param name="description">This is the description of what progress set
        /// represents e.g. a period during the calculation of this data item.</param>
        void SetCalculationProgress(double? progress, string description);
    }
}
