/*
 * Runs RESTcalls as the window calls it, against a RestServer started for each test on a free
 * loopback port and stopped in Dispose. Every test uses the data item Flow and the key "key".
 * Stored reads back what the server holds by deserializing the JSON that returnResult gets. The
 * assertions fix the exact strings RESTcalls returns, including the server's own text on refusals.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;
using Brivonor.CalculationEngine;
using DemoRESTwinformsapp;
using Stubs;
using Xunit;

namespace Tests
{
  /// <summary>
  /// RESTcalls as the window calls it, against the REST service stand-in on a free loopback port.
  /// </summary>
  public class RESTcallsTests : IDisposable
  {
    const string Key = "key";
    readonly RESTcalls rest = new RESTcalls();
    readonly RestServer server;
    readonly string url;

    public RESTcallsTests()
    {
      // Binding to port 0 makes the system choose a free port. The probe is stopped so that
      // HttpListener can bind that port.
      TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      server = new RestServer("http://localhost:" + port + "/");
      server.Start();
      url = "http://localhost:" + port + "/Flow";
    }

    public void Dispose()
    {
      server.Stop();
    }

    static DataPointList TwoPoints()
    {
      // 864000000000 ticks is one day, so the points lie one day and two days after tick zero.
      return new DataPointList(new[] { new DataPoint(864000000000, 2.5, 1), new DataPoint(864000000000 * 2, 4, 0) });
    }

    DataPoint[] Stored()
    {
      return new JavaScriptSerializer().Deserialize<DataPoint[]>(rest.returnResult(url, Key));
    }

    [Fact]
    public void ReturnResultGivesTheItemsPointsAsJson()
    {
      // When a list is supplied, its points are sent and the count is not used.
      rest.setRawData(url, 0, Key, TwoPoints());

      // The JSON fields come out as Time, Value, Flags; 864000000000 × 2 = 1728000000000.
      Assert.Equal("[{\"Time\":864000000000,\"Value\":2.5,\"Flags\":1},{\"Time\":1728000000000,\"Value\":4,\"Flags\":0}]",
        rest.returnResult(url, Key));
    }

    [Fact]
    public void PostURLMakesTheItem()
    {
      // A POST with no data creates an empty item, so Stored then finds no points.
      Assert.Equal("Data Posted - " + url, rest.postURL(url, Key));

      Assert.Empty(Stored());
    }

    [Fact]
    public void SetRawDataSendsRandomPointsOneHourApart()
    {
      // The reply is "RAW Data Written" followed by the server's text, which starts with ": ".
      Assert.Equal("RAW Data Written: 5 points received, 5 stored", rest.setRawData(url, 5, Key, null));

      DataPoint[] stored = Stored();
      Assert.Equal(5, stored.Length);
      for (int i = 1; i < stored.Length; i++)
      {
        // Consecutive generated times are one hour apart, allowing up to one extra second.
        Assert.InRange(stored[i].Time - stored[i - 1].Time, TimeSpan.TicksPerHour, TimeSpan.TicksPerHour + TimeSpan.TicksPerSecond);
        Assert.InRange(stored[i].Value, 0, 100);
      }
    }

    [Fact]
    public void SetRawDataSendsASuppliedListAsItIs()
    {
      // The supplied two points win over the count of 5.
      Assert.Equal("RAW Data Written: 2 points received, 2 stored", rest.setRawData(url, 5, Key, TwoPoints()));

      Assert.True(TwoPoints().IsMatch(new DataPointList(Stored())));
    }

    [Fact]
    public void ReturnResultDataListsEachPoint()
    {
      rest.setRawData(url, 0, Key, TwoPoints());

      string result = rest.returnResultData(url, Key);

      // Each point ends up as "<br> Time = … : Value = …", after three "<br>". DateTime is
      // formatted with the current culture on both sides.
      Assert.EndsWith("<br><br><br> Time = " + new DateTime(864000000000) + " : Value = 2.5"
        + "<br> Time = " + new DateTime(864000000000 * 2) + " : Value = 4", result);
    }

    [Fact]
    public void WithoutAuthorizationTheServersTextComesBack()
    {
      const string refusal = "No Authorization header was given";

      // An empty key gets the server's 401 text back as the result of each call.
      Assert.Equal(refusal, rest.returnResult(url, ""));
      Assert.Equal(refusal, rest.postURL(url, ""));
      Assert.Equal(refusal, rest.setRawData(url, 5, "", null));
      Assert.Equal(refusal, rest.returnResultData(url, ""));
      // With a key, a GET of an item never written returns the server's 404 text.
      Assert.Equal("Data item 'Flow' does not exist", rest.returnResult(url, Key));
    }

    [Fact]
    public void WithNoReplyTheErrorMessageComesBack()
    {
      // With the listener closed, each call returns a non-empty message instead of throwing.
      server.Stop();

      Assert.NotEmpty(rest.returnResult(url, Key));
      Assert.NotEmpty(rest.postURL(url, Key));
      Assert.NotEmpty(rest.setRawData(url, 5, Key, null));
      Assert.NotEmpty(rest.returnResultData(url, Key));
    }
  }
}
