using System;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Calculation exception, wraps internal exception when calling a Calculate method.
    /// </summary>
    public class CalculationException : Exception {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CalculationException() {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public CalculationException(string message)
            : base(message) {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner wraped exception.</param>
        public CalculationException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        protected CalculationException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
