/*
 * Exception type for equation check and parse failures; each constructor passes its arguments
 * straight to Exception, so message, inner exception and serialized state behave as in the base
 * class.
 */
using System;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Indicates problems with checking/parsing equations.
    /// </summary>
    [Serializable]
    public class EquationParseException : Exception {
        public EquationParseException() {
        }

        public EquationParseException(string message)
            : base(message) {
        }

        public EquationParseException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// With [Serializable], this constructor rebuilds a serialized instance; the base
        /// constructor restores all state, as the type adds no fields.
        /// </summary>
        protected EquationParseException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
