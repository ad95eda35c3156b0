using System;
using Brivonor.CalculationEngine;
using Xunit;

namespace Tests
{
  public class DataPointListTests
  {
    static DataPointList List(params double[] values)
    {
      DataPointList list = new DataPointList();
      for (int i = 0; i < values.Length; i++)
      {
        list.Add(new DataPoint((i + 1) * 10, values[i], (uint)i));
      }
      return list;
    }

    [Fact]
    public void GetPointExactMissGivesEmpty()
    {
      DataPointList list = List(1, 3, 2);

      Assert.Same(DataPoint.Empty, list.GetPoint(15, TimeMatch.Exact));
      Assert.Equal(3, list.GetPoint(20, TimeMatch.Exact).Value);
      Assert.Equal(20, list.GetPoint(15, TimeMatch.ClosestNext).Time);
      Assert.Equal(10, list.GetPoint(15, TimeMatch.ClosestPrevious).Time);
    }

    [Fact]
    public void CopyDeepWithTimesOnlyMakesNewPointsWithNaNAndNoFlags()
    {
      DataPointList list = List(1, 3, 2);

      DataPointList copy = list.CopyDeep(DataPointListCopyMode.DeepWithTimesOnly);

      Assert.Equal(3, copy.Count);
      for (int i = 0; i < 3; i++)
      {
        Assert.NotSame(list[i], copy[i]);
        Assert.Equal(list[i].Time, copy[i].Time);
        Assert.True(double.IsNaN(copy[i].Value));
        Assert.Equal(0u, copy[i].Flags);
      }
      Assert.Equal(3, list[1].Value);
    }

    [Fact]
    public void CopyWithTimesAndFlagsOnlyTakesExtremesOfTheDefaultValue()
    {
      DataPointList list = List(1, 3, 2);
      DataPointList copy = new DataPointList();

      copy.Copy(DataPointListCopyMode.DeepWithTimesAndFlagsOnly, list, list.StartTime, list.EndTime, false, 0);

      Assert.Equal(0, copy.MinValue);
      Assert.Equal(0, copy.MaxValue);
    }

    [Fact]
    public void ShallowCopyWithFlagFilterRecomputesStaleExtremes()
    {
      DataPointList list = List(1, 3, 2);
      DataPointList copy = new DataPointList();
      Assert.Equal(double.MaxValue, copy.MinValue);

      copy.ShallowCopyWithFlagFilter(list, 0, 0);

      Assert.Equal(1, copy.MinValue);
      Assert.Equal(3, copy.MaxValue);
    }
  }
}
