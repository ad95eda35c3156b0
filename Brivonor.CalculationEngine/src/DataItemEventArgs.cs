using System;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Event args to pass when a data item is added or removed. 
    /// </summary>
    public class DataItemEventArgs : EventArgs {
        // NOTE:    Cannot use DataItemReader here since consumers might refer to DataItem in
        //          DataItemAdded event which would then try to read from storage. Reading storage
        //          is disallowed by DataItemReader since it might block for too long.

        /// <summary>
        /// This is the data item that was added or removed.
        /// </summary>
        private readonly IDataItem m_dataItem;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataItem">Data item that was added/removed.</param>
        public DataItemEventArgs(IDataItem dataItem) {
            // The argument is rejected up front so the DataItem property never returns null to
            // event handlers.
            if (dataItem == null) {
                throw new ArgumentNullException("dataItem");
            }

            // Stored once and never replaced, so every handler of the same event sees the same
            // item.
            m_dataItem = dataItem;
        }

        /// <summary>
        /// This is the data item that was added or removed.
        /// </summary>
        public IDataItem DataItem {
            // Returns the item itself rather than a reader over it, so handlers can read its
            // properties without a storage access being forced.
            get { return m_dataItem; }
        }
    }
}
