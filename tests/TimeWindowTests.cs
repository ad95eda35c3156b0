/*
 * Tests time windows over data point lists. They check how DataPointTimeRange clips a requested
 * span to the data and interpolates ends that fall between stored points, and how it builds a
 * range from indices. They also cover TimeRange intersection and clamping of tick counts to the
 * range of DateTime. Judging by these assertions, DataPointListTests.List places its values at
 * times 10, 20, 30 and onward.
 */
using System;
using Brivonor.CalculationEngine;
using Xunit;

namespace Tests
{
  public class TimeWindowTests
  {
    [Fact]
    public void DataPointTimeRangeIsClippedToTheListWithInterpolatedEnds()
    {
      // Points at times 10 to 50 with values 1 to 5.
      DataPointList list = DataPointListTests.List(1, 2, 3, 4, 5);

      // The end, 100, is clipped to the last point at 50. The start, 15, lies between indices 0
      // and 1, so the start point is interpolated to value 1.5 and indices 1 through 4 fall
      // inside, four in all.
      DataPointTimeRange range = new DataPointTimeRange(list, 15, 100);

      Assert.Equal(15, range.StartTime);
      Assert.Equal(50, range.EndTime);
      Assert.Equal(1, range.StartIndex);
      Assert.Equal(4, range.EndIndex);
      Assert.Equal(4, range.IndexCount);
      Assert.True(range.IsStartInterpolated);
      Assert.False(range.IsEndInterpolated);
      Assert.False(range.IsAllData);
      Assert.Equal(new DataPoint(15, 1.5, 1), range.StartDataPoint);
      Assert.Same(list[4], range.EndDataPoint);
      // IsAllData holds when the span reaches from the first point to the last, and also when no
      // span is given.
      Assert.True(new DataPointTimeRange(list, 0, 50).IsAllData);
      Assert.True(new DataPointTimeRange(list).IsAllData);
    }

    [Fact]
    public void DataPointTimeRangeBetweenTwoPointsHasNoIndices()
    {
      // 12 to 18 lies strictly between the points at 10 and 20. The range is not empty, but no
      // stored index falls inside, and both ends are interpolated.
      DataPointTimeRange range = new DataPointTimeRange(DataPointListTests.List(1, 2), 12, 18);

      Assert.False(range.IsEmpty);
      Assert.False(range.HasIndices);
      Assert.Equal(0, range.IndexCount);
      Assert.Equal(new DataPoint(12, 1.2, 1), range.StartDataPoint);
      Assert.Equal(new DataPoint(18, 1.8, 1), range.EndDataPoint);
    }

    [Fact]
    public void DataPointTimeRangeOutsideTheDataIsEmpty()
    {
      // The data ends at 20, so 30 to 40 has no overlap and both ends are the shared
      // DataPoint.Empty. An empty list gives an empty range too.
      DataPointTimeRange range = new DataPointTimeRange(DataPointListTests.List(1, 2), 30, 40);

      Assert.True(range.IsEmpty);
      Assert.False(range.HasIndices);
      Assert.Same(DataPoint.Empty, range.StartDataPoint);
      Assert.Same(DataPoint.Empty, range.EndDataPoint);
      Assert.True(new DataPointTimeRange(new DataPointList()).IsEmpty);
    }

    [Fact]
    public void FromIndicesTakesTheTimesOfItsPointsWithinBounds()
    {
      DataPointList list = DataPointListTests.List(1, 2, 3, 4);

      DataPointTimeRange range = DataPointTimeRange.FromIndices(list, 1, 2);

      Assert.Equal(20, range.StartTime);
      Assert.Equal(30, range.EndTime);
      Assert.Equal(2, range.EndIndex);
      Assert.False(range.IsStartInterpolated);
      // Indices -1, -1 give an empty range. A start of 4 on a four-element list throws, and so
      // does an end of -2.
      Assert.True(DataPointTimeRange.FromIndices(list, -1, -1).IsEmpty);
      Assert.Throws<IndexOutOfRangeException>(() => DataPointTimeRange.FromIndices(list, 4, 0));
      Assert.Throws<IndexOutOfRangeException>(() => DataPointTimeRange.FromIndices(list, 0, -2));
    }

    [Fact]
    public void LimitToRangeIntersectsOrGivesEmpty()
    {
      TimeRange range = new TimeRange(10, 50);

      // [10,50] and [30,80] overlap in [30,50], which has duration 20. The disjoint [60,80] yields
      // the shared TimeRange.Empty instance.
      TimeRange limited = range.LimitToRange(new TimeRange(30, 80));

      Assert.Equal(30, limited.Start);
      Assert.Equal(50, limited.End);
      Assert.Equal(20, limited.Duration);
      Assert.Same(TimeRange.Empty, range.LimitToRange(60, 80));
      Assert.Equal(0, TimeRange.Empty.Duration);
    }

    [Theory]
    [InlineData(-5, 0)]
    [InlineData(1000, 1000)]
    [InlineData(long.MaxValue, 3155378975999999999)]
    public void GetClosestDateTimeFromTicksClamps(long ticks, long expected)
    {
      Assert.Equal(expected, TimeHelper.GetClosestDateTimeFromTicks(ticks).Ticks);
    }
  }
}
