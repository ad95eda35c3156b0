/*
 * Tests the calculator base class with one Calculator on a DataItemManager, whose Equation by
 * default returns twice the time with flags 4. The first group covers single calculations: the
 * value, flags and list position they report, how equation exceptions are wrapped, Begin/End
 * pairing, name lookup relative to a list's parent item, and input checks. The second group checks
 * the analysis functions against the four-point list, with worked values.
 */
using System;
using Brivonor.CalculationEngine;
using Xunit;

namespace Tests
{
  public class ValueCalculatorBaseTests
  {
    readonly DataItemManager manager = new DataItemManager();
    readonly Calculator calculator;
    // Times 10, 20, 30, 40 with values 2, 4, 6, 4.
    readonly DataPointList list = DataPointListTests.List(2, 4, 6, 4);

    public ValueCalculatorBaseTests()
    {
      calculator = new Calculator(manager);
      // Every test relies on this known result unless it replaces Equation.
      calculator.Equation = c => { c.Flags = 4; return c.Time * 2; };
    }

    // 7. Calculating

    [Fact]
    public void CalculationsGiveTheEquationsValueFlagsAndPosition()
    {
      uint flags;
      // At time 100 with no list the result is 200 with flags 4. SeenIndex -1 and SeenLastTime
      // long.MaxValue show that no list position was used.
      Assert.Equal(200, calculator.CalculateValueAtTime(100, out flags));
      Assert.Equal(4u, flags);
      Assert.Equal(-1, calculator.SeenIndex);
      Assert.Equal(long.MaxValue, calculator.SeenLastTime);

      Assert.Equal(new DataPoint(100, 200, 4), calculator.CalculateDataPointAtTime(100));
      // A null time leaves SeenTime at long.MaxValue.
      calculator.CalculateDataPointAtTime(null);
      Assert.Equal(long.MaxValue, calculator.SeenTime);

      // Index 2 of the list is time 30, so the result is 60. SeenLastTime 20 is the time of the
      // preceding point at index 1.
      Assert.Equal(new DataPoint(30, 60, 4), calculator.Calculate(list, 2, 30));
      Assert.Equal(2, calculator.SeenIndex);
      Assert.Equal(20, calculator.SeenLastTime);
    }

    [Fact]
    public void AnEquationsExceptionIsWrappedButAnAbortIsNot()
    {
      uint flags;
      InvalidOperationException fault = new InvalidOperationException("fault");
      calculator.Equation = c => throw fault;

      // Any other exception is wrapped in a CalculationException that keeps the original as
      // InnerException, while CalculationAbortException passes through unwrapped.
      Assert.Same(fault, Assert.Throws<CalculationException>(() => calculator.CalculateValueAtTime(1, out flags)).InnerException);
      Assert.Same(fault, Assert.Throws<CalculationException>(() => calculator.CalculateDataPointAtTime(1)).InnerException);

      calculator.Equation = c => throw new CalculationAbortException();
      Assert.Throws<CalculationAbortException>(() => calculator.CalculateValueAtTime(1, out flags));
      Assert.Throws<CalculationAbortException>(() => calculator.CalculateDataPointAtTime(1));
    }

    [Fact]
    public void BeginCalculationTwiceThrows()
    {
      // Begin and End must alternate: a second Begin throws, and so does an End with no open
      // Begin.
      calculator.BeginCalculation();

      Assert.Throws<InvalidOperationException>(() => calculator.BeginCalculation());
      calculator.EndCalculation();
      Assert.Throws<InvalidOperationException>(() => calculator.EndCalculation());
    }

    [Fact]
    public void GetDataItemFromNameQualifiesTheNameByTheListsParent()
    {
      DataItem level = new DataItem(), siteLevel = new DataItem();
      manager.Items["Level"] = level;
      manager.Items["Site.Level"] = siteLevel;
      IDataItem found = null;
      calculator.Equation = c => { found = c.DataItemFromName("Level"); return 0; };

      // With no list, "Level" resolves as given.
      calculator.CalculateDataPointAtTime(1);
      Assert.Same(level, found);

      // Once the list's parent item is named "Site", the same name resolves to "Site.Level".
      list.ParentDataItem = new DataItem { Name = "Site" };
      calculator.Calculate(list, 0, 10);
      Assert.Same(siteLevel, found);

      calculator.Equation = c => { c.DataItemFromName("Flow"); return 0; };
      // An unknown name throws a CalculationException with this message.
      Assert.Equal("Data item 'Flow' does not exist", Assert.Throws<CalculationException>(() => calculator.Calculate(list, 0, 10)).Message);
    }

    [Fact]
    public void GetNeededDataPointAsksTheManagerWithTheNameAsEquation()
    {
      uint flags;

      // The manager answers 42 with flags 3 and records the call it received in Calculated.
      Assert.Equal(42, calculator.Needed("Level", 5, out flags));

      Assert.Equal(3u, flags);
      Assert.Equal("'' 'Level' 5", manager.Calculated);
    }

    [Fact]
    public void InputChecksApplyOnlyWithATime()
    {
      // With a null time nothing is checked. With a time, a null input array, a null element or a
      // NaN value throws ArgumentException.
      calculator.CheckInputs(null, null);
      calculator.CheckInputs(1, new object[] { 1 });
      Assert.Throws<ArgumentException>(() => calculator.CheckInputs(1, new object[] { 1, null }));
      Assert.Throws<ArgumentException>(() => calculator.CheckInputs(1, null));

      calculator.CheckValues(null, new[] { new DataPoint(1, double.NaN, 0) });
      calculator.CheckValues(1, list);
      Assert.Throws<ArgumentException>(() => calculator.CheckValues(1, new[] { new DataPoint(1, double.NaN, 0) }));
    }

    // 8. Analysis functions

    [Fact]
    public void StatisticsOverAWindow()
    {
      // Mean over 10 to 40 is 16/4. Over 15 to 35 the interpolated ends 3 and 5 join 4 and 6,
      // giving 18/4 = 4.5. NaN is skipped, so the third case is (2+4)/2. Squared deviations 4, 0,
      // 4, 0 average 2, giving sqrt(2), a division by the count.
      Assert.Equal(4, calculator.Mean(list, 10, 40));
      Assert.Equal(4.5, calculator.Mean(list, 15, 35));
      Assert.Equal(3, calculator.Mean(DataPointListTests.List(2, double.NaN, 4), 0, 100));
      Assert.Equal(Math.Sqrt(2), calculator.StandardDeviation(list, 10, 40));
      Assert.Equal(6, calculator.Maximum(list, 10, 40));
      Assert.Equal(2, calculator.Minimum(list, 10, 40));
      Assert.Equal(16, calculator.Sum(list, 10, 40));
      // Past the data, from 45 to 50, Maximum gives NaN and Sum gives 0.
      Assert.True(double.IsNaN(calculator.Maximum(list, 45, 50)));
      Assert.Equal(0, calculator.Sum(list, 45, 50));
    }

    [Fact]
    public void DifferentialIsTheBackwardDifferencePerTick()
    {
      // Between 20 and 30 the value rises from 4 to 6, which is 0.2 per tick, compared to 10
      // decimals. At 10, the first point, there is nothing earlier, so the result is NaN.
      Assert.Equal(0.2, calculator.Differential(list, 25), 10);
      Assert.True(double.IsNaN(calculator.Differential(list, 10)));
    }

    [Fact]
    public void IntegralAddsTrapezoids()
    {
      // The trapezoids are 10 to 20: 30, 20 to 30: 50, and 30 to 40: 50, which total 130.
      Assert.Equal(130, calculator.Integral(list, 10, 40));
      Assert.Equal(50, calculator.Integral(list, 20, 30));
    }

    [Fact]
    public void MovingAverageWithoutAProfileIsTheIntegralOverTheWindow()
    {
      // 5 equals the integral from 20 to 30, which is 50, over 10 ticks.
      Assert.Equal(5, calculator.MovingAverage(list, 10, 30));
      Assert.Equal(3, calculator.MovingAverage(list, 10, 10));
    }

    [Fact]
    public void MovingAverageWeighsTheWindowBySlots()
    {
      // By the pattern in the next test, the linear profile weights its two slots 2 and 1 and the
      // exponential one weights them 1 and 2, so the same window gives 4.5 and 4.2.
      Assert.Equal(4.5, calculator.MovingAverage(list, 15, 25, calculator.GetLinearProfile(2, 1, 2)), 10);
      Assert.Equal(4.2, calculator.MovingAverage(list, 15, 25, calculator.GetExponentialProfile(Math.Log(2) / Math.PI, 2)), 10);
    }

    [Fact]
    public void ProfilesGiveTheirWeightingsAndAreShared()
    {
      // Linear (1, 3, 3) steps evenly from 1 to 3 over three slots. Exponential factor 1 over
      // three slots gives e^0, e^(π/2) and e^π. Equal arguments return the same instance, and a
      // different count returns a new one.
      Assert.Equal(new double[] { 1, 2, 3 }, calculator.GetLinearProfile(1, 3, 3).Weightings);
      Assert.Equal(new[] { 1, Math.Exp(Math.PI / 2), Math.Exp(Math.PI) }, calculator.GetExponentialProfile(1, 3).Weightings);
      Assert.Same(calculator.GetLinearProfile(1, 3, 3), calculator.GetLinearProfile(1, 3, 3));
      Assert.Same(calculator.GetExponentialProfile(1, 3), calculator.GetExponentialProfile(1, 3));
      Assert.NotSame(calculator.GetLinearProfile(1, 3, 3), calculator.GetLinearProfile(1, 3, 4));
    }
  }
}
