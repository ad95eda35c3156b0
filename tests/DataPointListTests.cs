/*
 * Tests DataPointList as a time-ordered series of points. The tests are grouped into editing,
 * lookups by time, interpolation, copies, and extremes and comparisons. Most tests build their
 * input with List and check results as a string with Text. List puts times and flags on a fixed
 * pattern, so a point's flags tell which position it came from.
 */
using System;
using System.Linq;
using Brivonor.CalculationEngine;
using Xunit;

namespace Tests
{
  public class DataPointListTests
  {
    /// <summary>
    /// Points at times 10, 20, 30, … with the given values and flags 0, 1, 2, ….
    /// </summary>
    internal static DataPointList List(params double[] values)
    {
      DataPointList list = new DataPointList();
      for (int i = 0; i < values.Length; i++)
      {
        // For example, List(1, 2, 3) gives 10:1:0 20:2:1 30:3:2.
        list.Add(new DataPoint((i + 1) * 10, values[i], (uint)i));
      }
      return list;
    }

    /// <summary>
    /// The points as "time:value:flags", space separated.
    /// </summary>
    internal static string Text(DataPointList list)
    {
      // Each field uses its default ToString, so a NaN value prints as NaN.
      return string.Join(" ", list.Select(p => p.Time + ":" + p.Value + ":" + p.Flags));
    }

    // 1. A time series

    [Fact]
    public void AddKeepsTimeOrderAndReplacesThePointAtTheSameTime()
    {
      DataPointList list = new DataPointList();
      list.Add(new DataPoint(30, 3, 0));
      list.Add(new DataPoint(10, 1, 0));
      list.Add(new DataPoint(20, 2, 0));
      DataPoint replacement = new DataPoint(20, 5, 0);

      // The points were added out of order but are kept sorted by time. A point at an existing
      // time replaces the old point object instead of sitting beside it.
      list.Add(replacement);

      Assert.Equal("10:1:0 20:5:0 30:3:0", Text(list));
      Assert.Same(replacement, list[1]);
      // Insert and the indexer setter would let a caller pick a position regardless of time, so
      // both throw NotSupportedException.
      Assert.Throws<NotSupportedException>(() => list.Insert(0, replacement));
      Assert.Throws<NotSupportedException>(() => list[0] = replacement);
    }

    [Fact]
    public void RemovalsTakeOnlyTheirPoints()
    {
      DataPointList list = List(1, 2, 3, 4, 5, 6, 7, 8);

      // Trace on times 10 to 80: RemoveAt(0) drops 10, Remove drops 20, and RemovePoint(30) drops
      // 30. RemovePoint(35) finds no exact time and returns false.
      list.RemoveAt(0);
      Assert.True(list.Remove(list[0]));
      Assert.True(list.RemovePoint(30));
      Assert.False(list.RemovePoint(35));
      // From the times 50 and 55, only 50 exists, so only 50 goes. RemoveRange(55, 65) then takes
      // 60, and RemovePointsFrom(75) takes 80, leaving 40 and 70.
      list.RemovePoints(new[] { new DataPoint(50, 0, 0), new DataPoint(55, 0, 0) });
      list.RemoveRange(55, 65);
      list.RemovePointsFrom(75);

      Assert.Equal("40:4:3 70:7:6", Text(list));
    }

    [Fact]
    public void MergeReplacesThePointsInTheIncomingSpan()
    {
      DataPointList list = List(1, 2, 3, 4);

      // The incoming points cover 15 to 25, so the existing point at 20 inside that span is
      // dropped. The points at 10, 30 and 40 outside it stay.
      list.Merge(new DataPointList(new[] { new DataPoint(25, 8, 0), new DataPoint(15, 9, 0) }, true));

      Assert.Equal("10:1:0 15:9:0 25:8:0 30:3:2 40:4:3", Text(list));
    }

    [Fact]
    public void AddRangeAddsCopiesAndReplacesAtTheSameTime()
    {
      DataPointList list = List(1, 2);
      DataPointList other = new DataPointList(new[] { new DataPoint(10, 5, 0), new DataPoint(15, 6, 0) });

      // The incoming point at 10 replaces value 1 with 5, and 15 is inserted. The list holds
      // copies, not the other list's objects.
      list.AddRange(other);

      Assert.Equal("10:5:0 15:6:0 20:2:1", Text(list));
      Assert.NotSame(other[0], list[0]);
    }

    [Fact]
    public void SetValueReplacesThePointWithNewValueOrFlags()
    {
      DataPointList list = List(1, 2, 3);
      DataPoint old = list[1];

      // A null argument keeps that field: here the flags 1 stay. The next call keeps value 3 and
      // sets flags 9.
      list.SetValueAtTime(20, 7, null);
      list.SetValueAtIndex(2, null, 9);

      Assert.Equal("10:1:0 20:7:1 30:3:9", Text(list));
      // The old object still has value 2, so setting a value swaps in a new point rather than
      // changing the existing one.
      Assert.Equal(2, old.Value);
      // A time with no point throws; it is not inserted.
      Assert.Throws<ArgumentException>(() => list.SetValueAtTime(25, 1, 0));
    }

    // 2. Lookups by time

    [Theory]
    [InlineData(20, TimeMatch.Exact, 1)]
    [InlineData(25, TimeMatch.Exact, -1)]
    [InlineData(20, TimeMatch.Previous, 0)]
    [InlineData(25, TimeMatch.Previous, 1)]
    [InlineData(10, TimeMatch.Previous, -1)]
    [InlineData(5, TimeMatch.Previous, -1)]
    [InlineData(20, TimeMatch.Next, 2)]
    [InlineData(25, TimeMatch.Next, 2)]
    [InlineData(30, TimeMatch.Next, -1)]
    [InlineData(35, TimeMatch.Next, -1)]
    [InlineData(20, TimeMatch.ClosestPrevious, 1)]
    [InlineData(25, TimeMatch.ClosestPrevious, 1)]
    [InlineData(5, TimeMatch.ClosestPrevious, -1)]
    [InlineData(35, TimeMatch.ClosestPrevious, 2)]
    [InlineData(20, TimeMatch.ClosestNext, 1)]
    [InlineData(25, TimeMatch.ClosestNext, 2)]
    [InlineData(5, TimeMatch.ClosestNext, 0)]
    [InlineData(35, TimeMatch.ClosestNext, -1)]
    public void GetIndexAtTimeFollowsTheMatchType(long time, TimeMatch match, int index)
    {
      // Indices on times 10, 20 and 30: Exact needs the same time, and Previous and Next need a
      // strictly earlier or later point. The Closest kinds also accept an equal time. Past the
      // end, ClosestPrevious gives the last index, and before the start, ClosestNext gives the
      // first. Where no point fits, the answer is -1.
      Assert.Equal(index, List(1, 2, 3).GetIndexAtTime(time, match));
    }

    [Theory]
    [InlineData(25, TimeMatch.ClosestPrevious, 20)]
    [InlineData(35, TimeMatch.Next, 30)]
    [InlineData(5, TimeMatch.Previous, 10)]
    public void GetClosestTimeFallsBackToTheEnds(long time, TimeMatch match, long closest)
    {
      // When no point fits, the time of the nearest end comes back: Next at 35 gives 30, and
      // Previous at 5 gives 10.
      Assert.Equal(closest, List(1, 2, 3).GetClosestTime(time, match));
    }

    [Fact]
    public void GetClosestTimeThrowsOnAnExactMiss()
    {
      // An Exact miss does not fall back to an end.
      Assert.Throws<ArgumentException>(() => List(1, 2, 3).GetClosestTime(25, TimeMatch.Exact));
    }

    [Fact]
    public void GetPointExactMissGivesEmpty()
    {
      DataPointList list = List(1, 3, 2);

      // A miss returns the shared DataPoint.Empty instance. The values 1, 3 and 2 are out of
      // order, which shows the lookup goes by time, not by value.
      Assert.Same(DataPoint.Empty, list.GetPoint(15, TimeMatch.Exact));
      Assert.Equal(3, list.GetPoint(20, TimeMatch.Exact).Value);
      Assert.Equal(20, list.GetPoint(15, TimeMatch.ClosestNext).Time);
      Assert.Equal(10, list.GetPoint(15, TimeMatch.ClosestPrevious).Time);
    }

    [Fact]
    public void GetLastTakesTheLatestPointPassingBothMasks()
    {
      DataPointList list = List(1, 2, 3, 4);

      // Flags are 0 to 3 at times 10 to 40. The first mask keeps points with bit 1 set (20 and
      // 40). The second mask drops points with bit 2 set, so 40 (flags 3) goes and 20 remains. No
      // flags carry bit 4, so Empty comes back.
      Assert.Equal(40, list.GetLast(1, 0).Time);
      Assert.Equal(20, list.GetLast(1, 2).Time);
      Assert.Same(DataPoint.Empty, list.GetLast(4, 0));
    }

    [Fact]
    public void ContainsTimeIsTheSpanAndContainsTimesNeedsEveryTime()
    {
      DataPointList list = List(1, 2, 3);

      // ContainsTime is true anywhere from StartTime to EndTime, even where no point sits, as at
      // 15. An empty list contains no time.
      Assert.True(list.ContainsTime(15));
      Assert.False(list.ContainsTime(35));
      Assert.False(new DataPointList().ContainsTime(0));
      Assert.True(list.ContainsTimes(List(1, 2)));
      // ContainsTimes needs every time of the argument to be present as a point, so 15 fails. A
      // null argument passes.
      Assert.False(list.ContainsTimes(new DataPointList(new[] { new DataPoint(10, 0, 0), new DataPoint(15, 0, 0) })));
      Assert.True(list.ContainsTimes(null));
    }

    // 3. Interpolation

    [Theory]
    [InlineData(20, 2)]
    [InlineData(15, 1.5)]
    [InlineData(25, 2.5)]
    [InlineData(5, double.NaN)]
    [InlineData(35, double.NaN)]
    public void GetValueAtTimeInterpolatesInsideOnly(long time, double value)
    {
      // Values are interpolated linearly between neighbours, so 15 gives 1 + (2 − 1) × 5 / 10 =
      // 1.5. Outside 10 to 30 the result is NaN.
      Assert.Equal(value, List(1, 2, 3).GetValueAtTime(time));
    }

    [Fact]
    public void InterpolationNeedsBothValuesAndUnityIsOne()
    {
      // A NaN neighbour makes the result NaN.
      Assert.True(double.IsNaN(DataPointList.InterpolateDataPoints(new DataPoint(10, 1, 0), new DataPoint(20, double.NaN, 0), 15)));
      // Two points at the same time return their value rather than dividing by a zero time span.
      Assert.Equal(4, DataPointList.InterpolateDataPoints(new DataPoint(10, 4, 0), new DataPoint(10, 4, 0), 10));
      // Unity gives 1 at any time.
      Assert.Equal(1.0, DataPointList.Unity.GetValueAtTime(DateTime.Now.Ticks));
    }

    // 4. Copies

    [Fact]
    public void CopyConstructorMakesNewPointsWithTheSameData()
    {
      DataPointList list = List(1, 3, 2);

      // The copy constructor matches point for point but builds new point objects, and it works
      // out the extremes for the new list.
      DataPointList copy = new DataPointList(list);

      Assert.True(copy.IsMatch(list));
      Assert.NotSame(list[0], copy[0]);
      Assert.Equal(3, copy.MaxValue);
    }

    [Theory]
    [InlineData(DataPointListCopyMode.Deep, true, "15:1.5:1 20:2:1 30:3:2 40:4:3 45:4.5:1")]
    [InlineData(DataPointListCopyMode.Deep, false, "20:2:1 30:3:2 40:4:3")]
    [InlineData(DataPointListCopyMode.DeepWithTimesOnly, true, "15:7:0 20:7:0 30:7:0 40:7:0 45:7:0")]
    [InlineData(DataPointListCopyMode.DeepWithTimesAndFlagsOnly, false, "20:7:1 30:7:2 40:7:3")]
    [InlineData(DataPointListCopyMode.Shallow, true, "15:1.5:1 20:2:1 30:3:2 40:4:3 45:4.5:1")]
    public void CopyTakesTheWindowAsTheModeSays(DataPointListCopyMode mode, bool interpolateEnds, string expected)
    {
      DataPointList list = List(1, 2, 3, 4, 5);
      DataPointList copy = List(9);

      // The window 15 to 45 lies inside times 10 to 50. Interpolating the ends adds 15 at 1.5 and
      // 45 at 4.5; without it only 20, 30 and 40 are copied. The TimesOnly modes put the default 7
      // in every value, and TimesOnly also clears the flags. The copy's earlier point at 10 is
      // always gone.
      copy.Copy(mode, list, 15, 45, interpolateEnds, 7);

      Assert.Equal(expected, Text(copy));
      Assert.Equal(mode == DataPointListCopyMode.Shallow, copy.IsShallowCopy);
      // Only Shallow mode marks the copy and shares the source's point objects, checked here on
      // the point at 20.
      Assert.Equal(mode == DataPointListCopyMode.Shallow, copy.Any(p => ReferenceEquals(p, list[1])));
    }

    [Fact]
    public void CopyOfAReversedWindowIsEmpty()
    {
      DataPointList copy = List(9);

      // A start after the end yields an empty copy.
      copy.Copy(DataPointListCopyMode.Deep, List(1, 2, 3), 30, 10, true, 0);

      Assert.True(copy.IsEmpty);
      // An empty list reports double.MaxValue as its minimum.
      Assert.Equal(double.MaxValue, copy.MinValue);
    }

    [Fact]
    public void CopyWithTimesAndFlagsOnlyTakesExtremesOfTheDefaultValue()
    {
      DataPointList list = List(1, 3, 2);
      DataPointList copy = new DataPointList();

      // The copied values are the default 0, so both extremes are 0, not the source's 1 and 3.
      copy.Copy(DataPointListCopyMode.DeepWithTimesAndFlagsOnly, list, list.StartTime, list.EndTime, false, 0);

      Assert.Equal(0, copy.MinValue);
      Assert.Equal(0, copy.MaxValue);
    }

    [Fact]
    public void CopyDeepCopiesTheListAndItsPoints()
    {
      DataPointList list = List(4, 8);

      DataPointList copy = list.CopyDeep();

      // The points are equal but separate objects. Changing the copy's value and count leaves the
      // original's points, count and MaxValue as they were.
      Assert.Equal(list[1], copy[1]);
      Assert.NotSame(list[1], copy[1]);
      copy[1].Value = 99;
      copy.RemoveAt(0);
      Assert.Equal(2, list.Count);
      Assert.Equal(8, list[1].Value);
      Assert.Equal(8, list.MaxValue);
    }

    [Fact]
    public void CopyDeepWithTimesOnlyMakesNewPointsWithNaNAndNoFlags()
    {
      DataPointList list = List(1, 3, 2);

      // With no default value given, CopyDeep fills each value with NaN and sets flags to 0.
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

    /// <summary>
    /// DeepWithTimesAndFlagsOnly keeps each point's flags but sets each value to NaN.
    /// </summary>
    [Theory]
    [InlineData(DataPointListCopyMode.Deep, "10:1:0 20:2:1")]
    [InlineData(DataPointListCopyMode.DeepWithTimesAndFlagsOnly, "10:NaN:0 20:NaN:1")]
    public void CopyDeepInTheOtherModesMakesNewPoints(DataPointListCopyMode mode, string expected)
    {
      DataPointList list = List(1, 2);

      DataPointList copy = list.CopyDeep(mode);

      Assert.Equal(expected, Text(copy));
      Assert.NotSame(list[0], copy[0]);
    }

    [Fact]
    public void ShallowCopySharesThePointsAndParent()
    {
      DataPointList list = List(1, 3, 2);
      list.ParentDataItem = new DataItem();
      DataPointList copy = new DataPointList();

      // The copy shares the point objects and ParentDataItem and works out its extremes from the
      // shared points.
      copy.ShallowCopy(list);

      Assert.Same(list[2], copy[2]);
      Assert.Same(list.ParentDataItem, copy.ParentDataItem);
      Assert.True(copy.IsShallowCopy);
      Assert.Equal(3, copy.MaxValue);
    }

    [Fact]
    public void ShallowCopyWithFlagFilterKeepsMatchingPointsAndRecomputesStaleExtremes()
    {
      DataPointList list = List(1, 3, 2, 5);
      DataPointList copy = new DataPointList();
      Assert.Equal(double.MaxValue, copy.MinValue);

      // Flags are 0 to 3. The first mask (0) requires no bits, and the second mask (2) drops
      // points with bit 2 set, so flags 0 and 1 remain. The extremes come from the kept values 1
      // and 3, not from the 5 that was filtered out.
      copy.ShallowCopyWithFlagFilter(list, 0, 2);

      Assert.Equal("10:1:0 20:3:1", Text(copy));
      Assert.Equal(1, copy.MinValue);
      Assert.Equal(3, copy.MaxValue);
      // Requiring bit 1 as well leaves only flags 1, at time 20.
      copy.ShallowCopyWithFlagFilter(list, 1, 2);
      Assert.Equal("20:3:1", Text(copy));
    }

    // 5. Extremes and comparisons

    [Fact]
    public void ExtremesSkipNaNAndFollowChanges()
    {
      // The NaN value is skipped when working out the extremes.
      DataPointList list = List(2, double.NaN, 5);
      Assert.Equal(2, list.MinValue);
      Assert.Equal(5, list.MaxValue);

      list.Add(new DataPoint(40, 1, 0));
      Assert.Equal(1, list.MinValue);
      // Index 2 holds the 5, so the maximum falls back to 2.
      list.RemoveAt(2);
      Assert.Equal(2, list.MaxValue);
      list.SetValueAtIndex(0, 9, null);
      Assert.Equal(9, list.MaxValue);
      list.Clear();
      // A cleared list reports double.MinValue as its maximum.
      Assert.Equal(double.MinValue, list.MaxValue);
    }

    [Fact]
    public void IsMatchComparesEveryPoint()
    {
      DataPointList list = List(1, 2, 3);

      // IsMatch needs the same count and each point equal. A shorter list or null fails.
      Assert.True(list.IsMatch(List(1, 2, 3)));
      Assert.False(list.IsMatch(List(1, 2, 4)));
      Assert.False(list.IsMatch(List(1, 2)));
      Assert.False(list.IsMatch(null));
    }

    [Fact]
    public void GetIndexBeforeDifferenceGivesTheLastMatchingIndex()
    {
      DataPointList list = List(1, 2, 3);

      // The result is null when the lists are identical. Otherwise it is the last index before the
      // first difference: at index 2 it is 1, and at index 0 it is -1. A longer list differs first
      // at index 3, giving 2. A shorter list differs at index 2, giving 1. Null gives -1.
      Assert.Null(list.GetIndexBeforeDifference(List(1, 2, 3)));
      Assert.Equal(1, list.GetIndexBeforeDifference(List(1, 2, 4)));
      Assert.Equal(-1, list.GetIndexBeforeDifference(List(0, 2, 3)));
      Assert.Equal(2, list.GetIndexBeforeDifference(List(1, 2, 3, 4)));
      Assert.Equal(1, list.GetIndexBeforeDifference(List(1, 2)));
      Assert.Equal(-1, list.GetIndexBeforeDifference(null));
    }

    [Fact]
    public void AggregateTimesIntersectOrJoinTheLists()
    {
      DataPointList[] lists = { List(1, 2, 3), new DataPointList(new[] { new DataPoint(20, 0, 0), new DataPoint(50, 0, 0) }) };

      // The times are {10, 20, 30} and {20, 50}. Intersecting gives the latest start (20) and the
      // earliest end (30). Joining gives the earliest start (10) and the latest end (50).
      Assert.Equal(20, DataPointList.GetAggregateStartTime(lists, true));
      Assert.Equal(10, DataPointList.GetAggregateStartTime(lists, false));
      Assert.Equal(30, DataPointList.GetAggregateEndTime(lists, true));
      Assert.Equal(50, DataPointList.GetAggregateEndTime(lists, false));
      // A time counts only if every list has a point there: 20 is in both lists, 30 only in the
      // first, and an empty array has none.
      Assert.True(DataPointList.AggregateTimeExists(lists, 20));
      Assert.False(DataPointList.AggregateTimeExists(lists, 30));
      Assert.False(DataPointList.AggregateTimeExists(new DataPointList[0], 20));
    }
  }
}
