using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Information about the setup of a data item at a particular point in time.
    /// </summary>
    [DataContract]
    public class DataItemInfo {
        /// <summary>
        /// See Name property.
        /// </summary>
        private string m_name;

        /// <summary>
        /// See IsCalculated property.
        /// </summary>
        private bool m_isCalculated;

        /// <summary>
        /// See Equation property.
        /// </summary>
        private string m_equation;

        /// <summary>
        /// See EquationError property.
        /// </summary>
        private string m_equationError;

        /// <summary>
        /// See DataItemCalculatorTemplate property.
        /// </summary>
        private string m_dataItemCalculatorTemplate;

        /// <summary>
        /// See ValueCalculatorTemplate property.
        /// </summary>
        private string m_valueCalculatorTemplate;

        /// <summary>
        /// See IsStorageDirty property.
        /// </summary>
        private bool m_isStorageDirty;

        /// <summary>
        /// See IsReadOnly property.
        /// </summary>
        private bool m_isReadOnly;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">See Name property.</param>
        /// <param name="isCalculated">See IsCalculated property.</param>
        /// <param name="equation">See Equation property.</param>
        /// <param name="equationError">See EquationError property.</param>
        /// <param name="dataItemCalculatorTemplate">See DataItemCalculatorTemplate property.</param>
        /// <param name="valueCalculatorTemplate">See ValueCalculatorTemplate property.</param>
        /// <param name="isStorageDirty">See IsStorageDirty property.</param>
        /// <param name="isReadOnly">See IsReadOnly property.</param>
        public DataItemInfo(string name, bool isCalculated, string equation, string equationError,
            string dataItemCalculatorTemplate,
            string valueCalculatorTemplate, bool isStorageDirty,
            bool isReadOnly) {
            // No argument is checked here, so null strings and empty equations are stored exactly
            // as given.
            m_name = name;
            // IsCalculated and IsReadOnly are taken as given and not derived from each other, so
            // the caller must keep them consistent.
            m_isCalculated = isCalculated;
            m_equation = equation;
            m_equationError = equationError;
            m_dataItemCalculatorTemplate = dataItemCalculatorTemplate;
            m_valueCalculatorTemplate = valueCalculatorTemplate;
            m_isStorageDirty = isStorageDirty;
            m_isReadOnly = isReadOnly;
        }

        /// <summary>
        /// This is the data item name. This is also the unique identifier of a setup data item.
        /// </summary>
        [DataMember]
        public string Name {
            // Name is the identity of a setup data item, so two infos with the same name describe
            // the same data item.
            get { return m_name; }
            // The private setters exist for the data contract serializer, which restores each
            // member marked DataMember through them on deserialization.
            private set { m_name = value; }
        }

        /// <summary>
        /// This indicates whether the data item is an "input" data item or a calulated data item.
        /// </summary>
        [DataMember]
        public bool IsCalculated {
            get { return m_isCalculated; }
            private set { m_isCalculated = value; }
        }

        /// <summary>
        /// This is the equation of calculated data items that the calculated data item uses to calculate its value.
        /// </summary>
        [DataMember]
        public string Equation {
            get { return m_equation; }
            private set { m_equation = value; }
        }

        /// <summary>
        /// This is the error from setting the equation property. It is empty if there are no
        /// issues with the equation.
        /// </summary>
        [DataMember]
        public string EquationError {
            // An empty string here means the equation has no error, so callers should test for
            // emptiness rather than for null.
            get { return m_equationError; }
            private set { m_equationError = value; }
        }

        /// <summary>
        /// This is the name of this data items data item calculator template name.
        /// </summary>
        [DataMember]
        public string DataItemCalculatorTemplate {
            get { return m_dataItemCalculatorTemplate; }
            private set { m_dataItemCalculatorTemplate = value; }
        }

        /// <summary>
        /// This is the name of this data items value calculator factory template name.
        /// </summary>
        [DataMember]
        public string ValueCalculatorTemplate {
            get { return m_valueCalculatorTemplate; }
            private set { m_valueCalculatorTemplate = value; }
        }

        /// <summary>
        /// This indicates whether calculated data points of this data item needs recalculation.
        /// </summary>
        /// <remarks>
        /// A data item should be set dirty when some data points it is consuming values from
        /// is changed.
        /// </remarks>
        [DataMember]
        public bool IsStorageDirty {
            // When true, the calculated data points are stale because a data item they consume has
            // changed, and they must be recalculated.
            get { return m_isStorageDirty; }
            private set { m_isStorageDirty = value; }
        }

        /// <summary>
        /// This indicates whether the data item is read-only.
        /// </summary>
        /// <remarks>
        /// A data item is read-only if any of the following is true:
        /// 1) It is an input data item i.e. IsCalculated is false. 
        /// 2) ItContainsDataPoints is true. 
        /// </remarks>
        [DataMember]
        public bool IsReadOnly {
            // Per the remarks, this should be true for input data items and for data items that
            // already contain data points.
            get { return m_isReadOnly; }
            private set { m_isReadOnly = value; }
        }
    }
}
