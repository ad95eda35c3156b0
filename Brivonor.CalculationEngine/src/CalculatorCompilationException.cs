using System;
using System.Runtime.Serialization;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// Wraps exceptions when an equation is used to create a new calculator instance.
    /// </summary>
    [Serializable]
    public class CalculatorCompilationException : Exception {
        /// <summary>
        /// Tagged Serializable with the standard constructors so the exception can be serialized
        /// and rethrown across boundaries.
        /// </summary>
        public CalculatorCompilationException() {
        }

        public CalculatorCompilationException(string message)
            : base(message) {
        }

        public CalculatorCompilationException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// This constructor is used by the runtime to rebuild the exception during deserialization.
        /// </summary>
        protected CalculatorCompilationException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
