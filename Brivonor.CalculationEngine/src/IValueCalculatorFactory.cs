using System.Diagnostics.CodeAnalysis;

namespace Brivonor.CalculationEngine {
    /// <summary>
    /// This factory is responsible for returning compiled calculators from template / method signature.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Return")]
    public interface IValueCalculatorFactory {
        /// <summary>
        /// Loads the calculator based on the template and returns a compiled instance of that template.
        /// </summary>
        /// <param name="templateName">This is the template name of the calculator.</param>
        /// <param name="dataItemName">This is the name of the data item to calculate its data points.</param>
        /// <param name="equation">This is the equation of the template to complete.</param>
        /// <param name="returnType">Return type of our instance.</param>
        [SuppressMessage("Microsoft.Design",
            "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Verified by Assert.")]
        ValueCalculatorBase GetValueCalculator(string templateName, string dataItemName,
            string equation, CalculationReturnType returnType);
    }
}
