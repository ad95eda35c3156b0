// Stand-in for the calculation engine's REST service, which can't be had here. It serves what
// RESTcalls in DemoRESTwinformsapp sends and expects, and nothing more: one DataPointList per
// data item, the item named by the URL's path, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Brivonor.CalculationEngine;

namespace Stubs
{
  public class RestServer
  {
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, DataPointList> dataItems = new Dictionary<string, DataPointList>();
    private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

    public RestServer(string prefix)
    {
      listener.Prefixes.Add(prefix);
    }

    static void Main(string[] args)
    {
      string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
      new RestServer(prefix).Start();
      Console.WriteLine("REST service stand-in listening on " + prefix);
      Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
      listener.Start();
      new Thread(serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
      listener.Close();
    }

    private void serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try
        {
          context = listener.GetContext();
        }
        catch (Exception)
        {
          return; // the listener was stopped
        }
        handle(context.Request, context.Response);
      }
    }

    private void handle(HttpListenerRequest request, HttpListenerResponse response)
    {
      string name = request.Url.AbsolutePath.Trim('/');
      // The body is read before any reply, so that none of it is left on the connection.
      string body = new StreamReader(request.InputStream).ReadToEnd();
      DataPointList dataPoints;
      dataItems.TryGetValue(name, out dataPoints);

      if (string.IsNullOrEmpty(request.Headers["Authorization"]))
      {
        reply(response, 401, "No Authorization header was given");
      }
      else if (request.HttpMethod == "POST")
      {
        // A POST with no data (postURL) only makes the item.
        DataPointList received = new DataPointList();
        try
        {
          if (request.HasEntityBody)
          {
            received = new DataPointList(serializer.Deserialize<DataPoint[]>(body), true);
          }
        }
        catch (Exception ex)
        {
          reply(response, 400, ex.Message);
          return;
        }
        if (dataPoints == null)
        {
          dataItems[name] = dataPoints = new DataPointList();
        }
        dataPoints.Merge(received);
        reply(response, 200, ": " + received.Count + " points received, " + dataPoints.Count + " stored");
      }
      else if (dataPoints == null)
      {
        reply(response, 404, "Data item '" + name + "' does not exist");
      }
      else
      {
        reply(response, 200, serializer.Serialize(dataPoints));
      }
    }

    private static void reply(HttpListenerResponse response, int status, string text)
    {
      byte[] body = Encoding.UTF8.GetBytes(text);
      response.StatusCode = status;
      response.ContentLength64 = body.Length;
      response.OutputStream.Write(body, 0, body.Length);
      response.Close();
    }
  }
}
