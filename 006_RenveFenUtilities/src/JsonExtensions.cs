/*
 * Builds a JsonReader over an in-memory JToken that uses the same parsing settings as a reader
 * already in use, so content read from the token is interpreted like the surrounding input. The
 * one extension method follows the shared tracing pattern. It logs its arguments on entry and the
 * returned reader on success. On failure it logs the exception and rethrows it unchanged.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public static class JsonExtensions
    {
        private static LoggerAdapter _tracer = LogManagerAdapter.GetLogger(typeof(JsonExtensions));

        /// <summary>
        /// Creates a new JsonReader that will have the same options as an existing one.
        /// </summary>
        /// <param name="jToken">A JToken, from which the JsonReader will be created.</param>
        /// <param name="existingReader">An existing JsonReader, from which the options will be gathered.</param>
        public static JsonReader CreateReaderForObject(this JToken jToken, JsonReader existingReader)
        {
            // Names and values are paired by position and go to ShouldTrace and TraceEnter
            // together, so both arrays must stay the same length and order.
            string[] parameterNames = { "jToken", "existingReader" };
            object[] parameterValues = { jToken, existingReader };
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (_tracer.ShouldTrace("CreateReaderForObject(JToken, JsonReader)", traceOptions, parameterNames, parameterValues))
            {
                _tracer.TraceEnter("CreateReaderForObject(JToken, JsonReader)", traceOptions, parameterNames, parameterValues);
                // When entry tracing is skipped the start stays 0, and a later TraceLeave then
                // receives 0 as its start time.
                startTimestamp = Stopwatch.GetTimestamp();
            }
            JsonReader newReader;
            try
            {
                // The new reader starts with its own defaults, and each line below copies one
                // setting from existingReader over them. A null jToken or existingReader throws
                // here and goes to the catch block.
                newReader = jToken.CreateReader();
                newReader.Culture = existingReader.Culture;
                newReader.DateFormatString = existingReader.DateFormatString;
                newReader.DateParseHandling = existingReader.DateParseHandling;
                newReader.DateTimeZoneHandling = existingReader.DateTimeZoneHandling;
                newReader.FloatParseHandling = existingReader.FloatParseHandling;
                newReader.MaxDepth = existingReader.MaxDepth;
                newReader.SupportMultipleContent = existingReader.SupportMultipleContent;
            }
            catch (Exception ex)
            {
                // The exception is reported under the fixed name "$exception", in the slot where
                // the return value goes on success.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (_tracer.ShouldTrace("CreateReaderForObject(JToken, JsonReader)", traceOptions, exceptionNames, exceptionValues))
                {
                    _tracer.TraceLeave("CreateReaderForObject(JToken, JsonReader)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the same exception with its original stack trace, after it
                // has been traced.
                throw;
            }
            string[] returnNames = { null };
            object[] returnValues = { newReader };
            if (_tracer.ShouldTrace("CreateReaderForObject(JToken, JsonReader)", traceOptions, returnNames, returnValues))
            {
                _tracer.TraceLeave("CreateReaderForObject(JToken, JsonReader)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return newReader;
        }
    }
}
