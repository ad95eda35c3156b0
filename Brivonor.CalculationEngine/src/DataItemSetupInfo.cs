/*
 * Carries the setup of one data item as a data contract: its name, whether it is calculated, its
 * equation and templates, storage and read-only state, and any implicit references to other items.
 * The shorter constructors describe a non-calculated item that defaults to read-only. The long
 * constructor describes a calculated item, requires both templates and trims the name and
 * equation. Properties have private setters, so only the constructors and deserialization assign
 * them; CalculationStartTime alone has a public setter and, not being a data member, is not
 * serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine
{
  [DataContract]
  public class DataItemSetupInfo
  {
    #region Private Fields
    private string m_name;
    private bool m_isCalculated;
    private string m_equation;
    private string m_dataItemCalculatorTemplate;
    private string m_valueCalculatorTemplate;
    private bool m_isStorageDirty;
    private bool m_isReadOnly;
    private string[] m_implicitDataItemReferences;
    private DateTime m_calculationStartTime;

    #endregion

    #region Constructors
    public DataItemSetupInfo( string name )
    : this( name, null )
    {
    }

    /// <summary>
    /// Non-calculated item: the name is stored as given, equation and templates stay null and the
    /// start time is DateTime.MinValue.
    /// </summary>
    public DataItemSetupInfo( string name, string[] implicitDataItemReferences )
    {
      if ( string.IsNullOrEmpty( name ) ) { throw new ArgumentException( "name cannot be null or empty", "name" ); }

      m_name                      = name;
      m_isCalculated              = false;
      m_equation                  = null;
      m_dataItemCalculatorTemplate = null;
      m_valueCalculatorTemplate   = null;
      m_isStorageDirty            = false;
      m_isReadOnly                = true; // Read-only defaults to true
      m_implicitDataItemReferences = implicitDataItemReferences;
      m_calculationStartTime      = DateTime.MinValue;
    }

    /// <summary>
    /// Calculated item: IsCalculated is always true here, and a null equation stays null rather
    /// than being trimmed.
    /// </summary>
    public DataItemSetupInfo(
      string name,
      string equation,
      string dataItemCalculatorTemplate,
      string valueCalculatorTemplate,
      bool isStorageDirty,
      bool isReadOnly,
      string[] implicitDataItemReferences,
      DateTime calculationStartTime )
    {
      if ( string.IsNullOrEmpty( name ) ) { throw new ArgumentException( "name cannot be null or empty", "name" ); }
      // Both templates are required, while the equation may be null.
      if ( dataItemCalculatorTemplate == null ) { throw new ArgumentNullException( "dataItemCalculatorTemplate" ); }
      if ( valueCalculatorTemplate == null ) { throw new ArgumentNullException( "valueCalculatorTemplate" ); }

      m_name = name.Trim();
      m_isCalculated = true;
      m_equation = (equation != null) ? equation.Trim() : null;
      m_dataItemCalculatorTemplate = dataItemCalculatorTemplate;
      m_valueCalculatorTemplate = valueCalculatorTemplate;
      m_isStorageDirty = isStorageDirty;
      m_isReadOnly = isReadOnly;
      m_implicitDataItemReferences = implicitDataItemReferences;
      m_calculationStartTime = calculationStartTime;
    }
    #endregion

    #region Public Properties

    [DataMember]
    public string Name { get { return m_name; } private set { m_name = value; } }

    [DataMember]
    public bool IsCalculated { get { return m_isCalculated; } private set { m_isCalculated = value; } }

    [DataMember]
    public string Equation { get { return m_equation; } private set { m_equation = value; } }

    [DataMember]
    public string DataItemCalculatorTemplate { get { return m_dataItemCalculatorTemplate; } private set { m_dataItemCalculatorTemplate = value; } }

    [DataMember]
    public string ValueCalculatorTemplate { get { return m_valueCalculatorTemplate; } private set { m_valueCalculatorTemplate = value; } }

    [DataMember]
    public bool IsStorageDirty { get { return m_isStorageDirty; } private set { m_isStorageDirty = value; } }

    [DataMember]
    public bool IsReadOnly { get { return m_isReadOnly; } private set { m_isReadOnly = value; } }

    [DataMember]
    public string[] ImplicitDataItemReferences { get { return m_implicitDataItemReferences; } private set { m_implicitDataItemReferences = value; } }

    /// <summary>
    /// Not a DataMember, so a deserialized instance holds default(DateTime) here until it is set.
    /// </summary>
    public DateTime CalculationStartTime { get { return m_calculationStartTime; } set { m_calculationStartTime = value; } }
    #endregion
  }
}
