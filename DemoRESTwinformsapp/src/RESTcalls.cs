using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using Brivonor.CalculationEngine;



namespace DemoRESTwinformsapp
{
  /// <summary>
  /// Each call builds a fresh request; on an HTTP error the server's response body is returned in
  /// place of a result, and with no reply at all the exception's message.
  /// </summary>
  class RESTcalls
  {
    public string returnResult(string URL, string authHeader)
    {
      string s = "";
      try
      {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
        request.Headers[HttpRequestHeader.Authorization] = authHeader;
        request.KeepAlive = true;
        request.ProtocolVersion = HttpVersion.Version10;
        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
        using (Stream resStream = response.GetResponseStream())
        {
          s = new StreamReader(resStream).ReadToEnd(); //fairly standard way to read stream into a string
        }
        response.Close();
      }
      catch (WebException webex)
      {
        using (webex.Response)
        {
          s = errorText(webex);
        }

      }
      return s;
    } // returnResult

    public string postURL(string strUri, string authHeader)
    {
      string s = "";
      try
      {
        Uri u = new Uri(strUri);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(u);
        request.Method = "POST";
        // POST no data
        request.ContentLength = 0;
        request.Headers[HttpRequestHeader.Authorization] = authHeader;
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        {
          // The response body is not read; a successful status alone yields this message.
          s = "Data Posted - " + strUri;
        }


      }
         
      catch (WebException webex)
      {
        using (webex.Response)
        {
          return errorText(webex);
        }
      }
      return s;
    } // end postURL

    public string setRawData(string strUri, int numberOfPoints, string authHeader,DataPointList _dataPointList)
    {
      Random r = new Random();
      string s = "";
      try
      {
        DataPointList data;
        // A supplied list is sent as is and numberOfPoints is ignored; only a null list triggers
        // random generation.
        if (_dataPointList==null)
        {
        data = new DataPointList();
        for (int i = 0; i < numberOfPoints; i++)
        {
          // Points are one hour apart starting now, values in [0, 100), no flags; five points span
          // four hours.
          data.Add(new DataPoint(DateTime.Now.AddHours(i).Ticks, r.NextDouble() * 100, DataPoint.NoFlags));
        }
        
        }
        else
        {
          data = _dataPointList;
        }

        Uri u = new Uri(strUri);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(u);
        request.Method = "POST";
        request.ContentType = "application/octet-stream";
        request.Headers[HttpRequestHeader.Authorization] = authHeader;
        request.SendChunked = true;
        request.AllowWriteStreamBuffering = true;

        JavaScriptSerializer ser = new JavaScriptSerializer();


        string json = ser.Serialize(data);
        // The request body must be fully written and the writer disposed before GetResponse,
        // otherwise the chunked upload is never completed.
        using (StreamWriter requestStreamWriter = new StreamWriter(request.GetRequestStream()))
        {
          requestStreamWriter.Write(json);
          requestStreamWriter.Flush();
        }

        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
        // The server's reply body is appended directly after this prefix.
        s = "RAW Data Written";
        using (Stream resStream = response.GetResponseStream())
          s += new StreamReader(resStream).ReadToEnd();
      }
      catch (WebException webex)
      {
        using (webex.Response)
        {
          return errorText(webex);
        }
      }
      return s;
    } // end setRawData

    private string errorText(WebException webex)
    {
      // webex.Response is null when no reply arrived (timeout, DNS failure); the exception's
      // message is returned then.
      if (webex.Response == null)
      {
        return webex.Message;
      }
      string s = "";
      using (Stream errStream = webex.Response.GetResponseStream())
      {
        s = new StreamReader(errStream).ReadToEnd();
      }

      return s;
    }

    public string returnResultData(string URL, string authHeader)
    {
      string s = "";

      try
      {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);

        request.Headers[HttpRequestHeader.Authorization] = authHeader;
        
        request.KeepAlive = true;
        request.ProtocolVersion = HttpVersion.Version10;
        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
        using (Stream resStream = response.GetResponseStream())
        {
          s = new StreamReader(resStream).ReadToEnd(); //fairly standard way to read stream into a string
        }
        response.Close();
      }
      catch (WebException webex)
      {
        using (webex.Response)
        {
          return errorText(webex);
        }

      }
      // decode to list of data points
      List<jsonDataPoint> getResult = new JavaScriptSerializer().Deserialize<List<jsonDataPoint>>(s);


      if (getResult != null)
      {
        s += "<br><br>";
        foreach (jsonDataPoint dataPoint in getResult)
        {
          // Time is taken as a tick count, the form setRawData sends via DateTime.Ticks; a value
          // of 864000000000 prints as 2 January of year 1, midnight.
          s += "<br> Time = " +
            new DateTime(Convert.ToInt64(dataPoint.Time)).ToString() +
            " : Value = " + dataPoint.Value;
        }
      }



      return s;
    } // end returnResultData
  } //end class

  /// <summary>
  /// All fields are strings so the deserializer accepts numeric or text JSON values alike.
  /// </summary>
  public class jsonDataPoint
  {
    private string _time;
    private string _value;
    private string _flags;
    public string Time { get { return _time; } set { _time = value; } }
    public string Value { get { return _value; } set { _value = value; } }
    public string Flags { get { return _flags; } set { _flags = value; } }

  } // end class jsonDataPoint

} // end namespace
