/*
 * Exception type with the standard constructors that calculation code can throw to stop work;
 * ValueCalculatorBase rethrows it unchanged instead of wrapping it in a CalculationException.
 */
using System;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine
{
  public class CalculationAbortException : Exception
  {
    #region Constructors
    public CalculationAbortException()
    { }

    public CalculationAbortException( string message )
    : base( message )
    { }

    public CalculationAbortException( string message, Exception innerException )
    : base( message, innerException )
    { }
    
    protected CalculationAbortException( SerializationInfo info, StreamingContext context ) 
    : base( info, context )
    { }
    #endregion
  }
}
