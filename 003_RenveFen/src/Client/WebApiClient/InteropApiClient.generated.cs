using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RenveFen.Client.WebApiClient
{
  /// <summary>
  /// Exception class for <see cref = "ApiClient" />.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
  public class ApiException : System.Exception
  {
    private int _statusCode;
    private string _response;
    private System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> _headers;

    public int StatusCode 
    {
      get
      {
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("get_StatusCode()", traceAttributes, null, null))
        {
          _logger.TraceEnter("get_StatusCode()", traceAttributes, null, null);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        int returnValue; object exception; string[] names; object[] values;
        try
        {
          returnValue = _statusCode;
        }
        catch (System.Exception ex)
        {
          exception = ex; names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("get_StatusCode()", traceAttributes, names, values))
          {
            _logger.TraceLeave("get_StatusCode()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        names = new string[] { null }; values = new object[] { returnValue };
        if (_logger.ShouldTrace("get_StatusCode()", traceAttributes, names, values))
        {
          _logger.TraceLeave("get_StatusCode()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
        }
        return returnValue;
      }
      private set
      {
        string[] names = new string[] { "value" }; object[] values = new object[] { value };
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("set_StatusCode(Int32)", traceAttributes, names, values))
        {
          _logger.TraceEnter("set_StatusCode(Int32)", traceAttributes, names, values);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try
        {
          _statusCode = value;
        }
        catch (System.Exception ex)
        {
          object exception = ex;
          names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("set_StatusCode(Int32)", traceAttributes, names, values))
          {
            _logger.TraceLeave("set_StatusCode(Int32)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        if (_logger.ShouldTrace("set_StatusCode(Int32)", traceAttributes, null, null))
        _logger.TraceLeave("set_StatusCode(Int32)", traceAttributes, startTimestamp,
        System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
      }
    }

    public string Response 
    {
      get
      {
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("get_Response()", traceAttributes, null, null))
        {
          _logger.TraceEnter("get_Response()", traceAttributes, null, null);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        string returnValue; object exception; string[] names; object[] values;
        try
        {
          returnValue = _response;
        }
        catch (System.Exception ex)
        {
          exception = ex; names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("get_Response()", traceAttributes, names, values))
          {
            _logger.TraceLeave("get_Response()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        names = new string[] { null }; values = new object[] { returnValue };
        if (_logger.ShouldTrace("get_Response()", traceAttributes, names, values))
        {
          _logger.TraceLeave("get_Response()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
        }
        return returnValue;
      }
      private set
      {
        string[] names = new string[] { "value" }; object[] values = new object[] { value };
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("set_Response(String)", traceAttributes, names, values))
        {
          _logger.TraceEnter("set_Response(String)", traceAttributes,
          names, values);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try
        {
          _response = value;
        }
        catch (System.Exception ex)
        {
          object exception = ex;
          names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("set_Response(String)", traceAttributes, names, values))
          {
            _logger.TraceLeave("set_Response(String)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        if (_logger.ShouldTrace("set_Response(String)", traceAttributes, null, null))
        _logger.TraceLeave("set_Response(String)", traceAttributes, startTimestamp,
        System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
      }
    }

    public System.Collections.Generic.IReadOnlyDictionary<string,
    System.Collections.Generic.IEnumerable<string>> Headers 
    {
      get
      {
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("get_Headers()", traceAttributes, null, null))
        {
          _logger.TraceEnter("get_Headers()", traceAttributes, null, null);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> returnValue; object exception; string[] names; object[] values;
        try
        {
          returnValue = _headers;
        }
        catch (System.Exception ex)
        {
          exception = ex; names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("get_Headers()", traceAttributes, names, values))
          {
            _logger.TraceLeave("get_Headers()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        names = new string[] { null }; values = new object[] { returnValue };
        if (_logger.ShouldTrace("get_Headers()", traceAttributes, names, values))
        {
          _logger.TraceLeave("get_Headers()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
        }
        return returnValue;
      }
      private set
      {
        string[] names = new string[] { "value" }; object[] values = new object[] { value };
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("set_Headers(IReadOnlyDictionary`2)", traceAttributes, names, values))
        {
          _logger.TraceEnter("set_Headers(IReadOnlyDictionary`2)", traceAttributes, names, values);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try
        {
          _headers = value;
        }
        catch (System.Exception ex)
        {
          object exception = ex;
          names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("set_Headers(IReadOnlyDictionary`2)", traceAttributes, names, values))
          {
            _logger.TraceLeave("set_Headers(IReadOnlyDictionary`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        if (_logger.ShouldTrace("set_Headers(IReadOnlyDictionary`2)", traceAttributes, null, null))
        _logger.TraceLeave("set_Headers(IReadOnlyDictionary`2)", traceAttributes, startTimestamp,
        System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
      }
    }

    public ApiException(string message, int statusCode, string response,
    System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>>
    headers, System.Exception innerException) : base(message + "\n\nStatus: " +
    statusCode.ToString() + "\nResponse: \n" + (response == null ? "(null)" : response
    .Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
    {
      StatusCode = statusCode; Response = response; Headers = headers;
    }

    public override string ToString()
    {
      System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") };
      long startTimestamp = default(long);
      if (_logger.ShouldTrace("ToString()", traceAttributes, null, null))
      {
        _logger.TraceEnter("ToString()", traceAttributes, null, null);
        startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
      }
      string returnValue; object exception; string[] names; object[] values;
      try
      {
        returnValue = string.Format("HTTP Response: \n\n{0}\n\n{1}", Response, base.ToString());
      }
      catch (System.Exception ex)
      {
        exception = ex; names = new string[] { "$exception" }; values = new object[] { exception };
        if (_logger.ShouldTrace("ToString()", traceAttributes, names, values))
        {
          _logger.TraceLeave("ToString()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
        }
        throw;
      }
      names = new string[] { null }; values = new object[] { returnValue };
      if (_logger.ShouldTrace("ToString()", traceAttributes, names, values))
      {
        _logger.TraceLeave("ToString()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
      }
      return returnValue;
    }

    private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ApiException));
  }

  /// <summary>
  /// Exception class for <see cref = "ApiClient" />.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
  public class ApiException<TResult> : ApiException
  {
    private TResult _result;

    public TResult Result 
    {
      get
      {
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("get_Result()", traceAttributes, null, null))
        {
          _logger.TraceEnter("get_Result()", traceAttributes, null, null);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        TResult returnValue; object exception; string[] names; object[] values;
        try
        {
          returnValue = _result;
        }
        catch (System.Exception ex)
        {
          exception = ex; names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("get_Result()", traceAttributes, names, values))
          {
            _logger.TraceLeave("get_Result()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        names = new string[] { null }; values = new object[] { returnValue };
        if (_logger.ShouldTrace("get_Result()", traceAttributes, names, values))
        {
          _logger.TraceLeave("get_Result()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
        }
        return returnValue;
      }
      private set
      {
        string[] names = new string[] { "value" }; object[] values = new object[] { value };
        System.Tuple<string, string>[] traceAttributes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") };
        long startTimestamp = default(long);
        if (_logger.ShouldTrace("set_Result(TResult)", traceAttributes, names, values))
        {
          _logger.TraceEnter("set_Result(TResult)", traceAttributes,
          names, values);
          startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
        }
        try
        {
          _result = value;
        }
        catch (System.Exception ex)
        {
          object exception = ex;
          names = new string[] { "$exception" }; values = new object[] { exception };
          if (_logger.ShouldTrace("set_Result(TResult)", traceAttributes, names, values))
          {
            _logger.TraceLeave("set_Result(TResult)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
          }
          throw;
        }
        if (_logger.ShouldTrace("set_Result(TResult)", traceAttributes, null, null))
        _logger.TraceLeave("set_Result(TResult)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
      }
    }

    public ApiException(string message, int statusCode, string response,
    System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>>
    headers, TResult result, System.Exception innerException) : base(message, statusCode,
    response, headers, innerException) { Result = result; }

    private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ApiException<TResult>));
  }
}
