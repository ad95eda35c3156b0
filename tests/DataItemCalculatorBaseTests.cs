/*
 * Drives DataItemCalculatorBase through the ItemCalculator double, whose work is a delegate, and
 * reads back what happened from the DataItem double's Progress strings and the factory double's
 * Requests. xUnit builds a new instance for each test, so every test starts with an empty progress
 * list and a calculator that has not yet asked for its value calculator.
 */
using System;
using Brivonor.CalculationEngine;
using Xunit;

namespace Tests
{
  public class DataItemCalculatorBaseTests
  {
    readonly DataItem item = new DataItem { Name = "Flow", Equation = "[Level] * 2", ValueCalculatorTemplate = "Default" };
    readonly ValueCalculatorFactory factory = new ValueCalculatorFactory();
    readonly ItemCalculator calculator;

    public DataItemCalculatorBaseTests()
    {
      calculator = new ItemCalculator(item, factory);
    }

    [Fact]
    public void CalculateReportsItsStartAndEnd()
    {
      calculator.Work = c => c.Progress(0.5, 0.5, 50, 101, "Halfway");

      calculator.Calculate();

      // Progress maps index over count minus one into the given range: 0.5 + 0.5 × 50 / 100 =
      // 0.75. Calculate brackets the work with reports at 0 and 1.
      Assert.Equal(new[] { "0 Started calculating...", "0.75 Halfway", "1 Calculation complete" }, item.Progress);
    }

    [Fact]
    public void ThrottledProgressReportsOnANewDescriptionOrEveryThousandCalls()
    {
      // The first report and each new description always get through, but a repeated description
      // only gets through on every thousandth call, so the 999 calls in the loop add nothing after
      // this one.
      calculator.Progress(0.5, 0.5, 50, 101, "Halfway");
      for (int i = 0; i < 999; i++)
      {
        calculator.Progress(0, 1, i, 1000, "Halfway");
      }
      Assert.Single(item.Progress);

      // This is the thousandth repeat since the last report, so it is reported at 0 + 1 × 500 /
      // 1000 = 0.5. The next call has a count of 1 and a new description, and its fraction comes
      // out as 0.
      calculator.Progress(0, 1, 500, 1001, "Halfway");
      calculator.Progress(0, 1, 0, 1, "One point");

      Assert.Equal(new[] { "0.75 Halfway", "0.5 Halfway", "0 One point" }, item.Progress);
    }

    [Fact]
    public void CalculatingFromInsideItselfThrows()
    {
      calculator.Work = c => c.Calculate();

      // The nested Calculate throws, and the exception passes out through the outer call.
      Assert.Throws<InvalidOperationException>(() => calculator.Calculate());

      // Calculating again must still work, so the guard against re-entry is released even when the
      // work throws.
      calculator.Work = c => { };
      calculator.Calculate();
    }

    [Fact]
    public void ValueCalculatorIsAskedForOnce()
    {
      Assert.Same(calculator.Calculator, calculator.Calculator);

      // The property was read twice but reached the factory once, given as template, name,
      // equation and return type, with Double as the return type.
      Assert.Equal(new[] { "Default Flow [Level] * 2 Double" }, factory.Requests);
    }

    [Fact]
    public void ACompilationFailureComesBackAsCalculationException()
    {
      factory.Failure = new CalculatorCompilationException("bad equation");

      // A CalculatorCompilationException from the factory reaches the caller as a
      // CalculationException with the same message.
      Assert.Equal("bad equation", Assert.Throws<CalculationException>(() => calculator.Calculator).Message);
    }
  }
}
