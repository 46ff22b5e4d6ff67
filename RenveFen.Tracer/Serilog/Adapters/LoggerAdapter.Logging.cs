// Part of the RenveFen tracer library: LoggerAdapter's log-level writers and the members that leave an open scope.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    public partial class LoggerAdapter
    {
        // ----- checks -----

        public bool IsTraceEnabled() => IsTraceLevelEnabled(null);
        public bool IsTracing() => IsTraceLevelEnabled(null);
        public bool IsDebugEnabled => Logger.IsEnabled(LogEventLevel.Debug);
        public bool isDebugEnabled => Logger.IsEnabled(LogEventLevel.Debug);
        public bool isVerboseDebugEnabled => Logger.IsEnabled(LogEventLevel.Verbose);

        // ----- plain events -----

        /// <summary>Writes a message template with its values; an exception among the values is attached to the event.</summary>
        internal void WriteMessage(LogEventLevel level, string messageTemplate, object[] values)
        {
            if (!Logger.IsEnabled(level)) return;
            var exception = values?.OfType<Exception>().FirstOrDefault();
            Logger.Write(level, exception, messageTemplate ?? string.Empty, values ?? new object[0]);
        }

        public void Verbose(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Verbose, messageTemplate, values);
        public void Debug(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Debug, messageTemplate, values);
        public void Info(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Information, messageTemplate, values);
        public void Warning(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Warning, messageTemplate, values);
        public void Warn(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Warning, messageTemplate, values);
        public void Warn(Exception exception) => Logger.Write(LogEventLevel.Warning, exception, "{Message}", exception?.Message);
        public void Error(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Error, messageTemplate, values);
        public void Fatal(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Fatal, messageTemplate, values);

        /// <summary>Writes the exception at Error and hands it back (so <c>throw log.Error(ex)</c> works).</summary>
        public TException Error<TException>(TException exception) where TException : Exception
        {
            Logger.Write(LogEventLevel.Error, exception, "{Message}", exception?.Message);
            return exception;
        }

        /// <summary>Writes the exception at Error with context values (an anonymous object), and hands it back.</summary>
        public Exception Error(Exception exception, object context)
        {
            Logger.Write(LogEventLevel.Error, exception, "{Message} ({Context})", exception?.Message, TraceFormat.Describe(TraceFormat.Expand(new[] { context }, out _)));
            return exception;
        }

        public TException Fatal<TException>(TException exception) where TException : Exception
        {
            Logger.Write(LogEventLevel.Fatal, exception, "{Message}", exception?.Message);
            return exception;
        }

        public TException Exception<TException>(TException exception) where TException : Exception => Error(exception);

        /// <summary>Writes a composite format string (string.Format style) at Fatal.</summary>
        public void FatalFormat(string format, params object[] args)
            => Logger.Write(LogEventLevel.Fatal, args?.OfType<Exception>().FirstOrDefault(), "{Message}", string.Format(CultureInfo.InvariantCulture, format ?? string.Empty, args ?? new object[0]));

        /// <summary>Writes an error of the named method (as the generated catch blocks do).</summary>
        public void LogError(string memberName, string message, object[] values = null)
            => Logger.Write(LogEventLevel.Error, values?.OfType<Exception>().FirstOrDefault(), "{Method}: {Message}", memberName, message);

        public void LogError(string memberName, string message, Exception exception)
            => Logger.Write(LogEventLevel.Error, exception, "{Method}: {Message}", memberName, message);

        public void LogError(Exception exception, string message)
            => Logger.Write(LogEventLevel.Error, exception, "{Message}", message);

        public void LogInformation(string memberName, string message) => Logger.Write(LogEventLevel.Information, "{Method}: {Message}", memberName, message);
        public void LogDebug(string memberName, string message) => Logger.Write(LogEventLevel.Debug, "{Method}: {Message}", memberName, message);

        /// <summary>Write a message at their level when that level is enabled.</summary>
        public void InfoIf(string message) => WriteMessage(LogEventLevel.Information, "{Message}", new object[] { message });
        public void DebugIf(string message) => WriteMessage(LogEventLevel.Debug, "{Message}", new object[] { message });
        public void ErrorIf(string message) => WriteMessage(LogEventLevel.Error, "{Message}", new object[] { message });

        /// <summary>Records the value (or "name", value) returned by the innermost open scope of this logger.</summary>
        public void TraceReturnValue(object value)
        {
            var scope = CurrentScope;
            if (scope != null) scope.ReturnValue = TraceFormat.IsAnonymous(value?.GetType() ?? typeof(object)) ? TraceFormat.Describe(TraceFormat.Expand(new[] { value }, out _)) : value;
        }

        /// <summary>Records the value returned by the method <paramref name="memberName"/> (the innermost open scope) and hands it back.</summary>
        public T TraceMethodReturn<T>(string memberName, T value)
        {
            TraceReturnValue(value);
            return value;
        }

        // ----- exceptions inside traced methods -----

        /// <summary>Writes an exception at Error, with the method it was caught in.</summary>
        public Exception TraceException(Exception exception, object scope = null)
        {
            var open = scope as ScopedLogger ?? CurrentScope;
            if (open != null) open.Exception = exception;
            Logger.Write(LogEventLevel.Error, exception, "Exception in {Method}: {Message}", open?.MemberName ?? TraceFormat.CallerName(), exception?.Message);
            return exception;
        }

        public Exception TraceCaughtException(Exception exception) => TraceException(exception);
        public Exception TraceExceptionDetails(Exception exception) => TraceException(exception);
        public Exception TraceExceptionInMethod(Exception exception) => TraceException(exception);
        public Exception TraceError(Exception exception) => TraceException(exception);
        public Exception ReportException(Exception exception, object options = null) => TraceException(exception);
        public Exception LogException(Exception exception, int level = 1) => TraceException(exception);
        public Exception DebugMethodException(Exception exception) => TraceException(exception);
        public Exception VarTraceException(string name, Exception exception) => TraceException(exception);

        /// <summary>Writes an exception with its stack trace at Error and returns the stack trace.</summary>
        public string ErrorStackTrace(Exception exception)
        {
            Logger.Write(LogEventLevel.Error, exception, "{Message}{NewLine}{StackTrace}", exception?.Message, Environment.NewLine, exception?.StackTrace);
            return exception?.StackTrace;
        }

        /// <summary>Writes an exception at Debug when the level of the calling method is traced.</summary>
        public void LogDebugException(int traceLevel, Exception exception)
        {
            if (IsTraceLevelEnabled(traceLevel) || Logger.IsEnabled(LogEventLevel.Debug))
                Logger.Write(LogEventLevel.Debug, exception, "Exception in {Method}: {Message}", TraceFormat.CallerName(), exception?.Message);
        }

        // ----- leaving the innermost open scope of this logger -----

        /// <summary>Leaves the innermost open scope of this logger returning <paramref name="result"/>, and hands it back.</summary>
        public T TraceLeave<T>(T result)
        {
            LeaveCurrent(result, null, null, null);
            return result;
        }

        /// <summary>Leaves the innermost open scope of this logger (of <paramref name="memberName"/>) with a result or an exception.</summary>
        /// <remarks><paramref name="target"/> may be the method name, a trace option, the exception or the result.</remarks>
        public void TraceLeave(object target = null, object exception = null, object traceLevel = null, object result = null, string name = null, object value = null, object parameters = null)
        {
            // The second argument is the exception the method leaves with, or else its result.
            var thrown = exception as Exception ?? target as Exception;
            if (exception != null && !(exception is Exception) && result == null) result = exception;
            if (target is ScopedLogger scope)
            {
                if (thrown != null) scope.Exception = thrown;
                else if (result != null) scope.ReturnValue = result;
                scope.Dispose();
                return;
            }
            if (!(target is Exception) && !(target is string) && !(target is Tuple<string, string>) && !TraceFormat.IsAnonymous(target?.GetType() ?? typeof(object)) && result == null)
                result = target;
            LeaveCurrent(result, thrown, name, value);
        }

        /// <summary>Leaves the innermost open scope (timed from <paramref name="startTimestamp"/> by the caller).</summary>
        public void TraceLeave(long startTimestamp) => LeaveCurrent(null, null, null, null);

        /// <summary>Leaves the innermost open scope with named results (a "$exception" entry is the exception).</summary>
        public void TraceLeave(string[] parmNames, object[] parmValues, long startTimestamp = 0)
        {
            var results = TraceFormat.Zip(parmNames, parmValues);
            var exception = results.Where(r => r.Key == "$exception").Select(r => r.Value).OfType<Exception>().FirstOrDefault();
            results.RemoveAll(r => r.Key == "$exception");
            object result = results.Count == 0 ? null : results.Count == 1 ? results[0].Value : TraceFormat.Describe(results);
            LeaveCurrent(result, exception, null, null);
        }

        /// <summary>Leaves the innermost open scope; the first two arguments are a trace option (e.g. "traceLevel", "1").</summary>
        public void TraceLeave(string optionName, string optionValue, Exception exception = null, object result = null)
            => LeaveCurrent(result, exception, null, null);

        /// <summary>Leaves the innermost open scope with named results, e.g. ("$exception", ex) or ("ret", value).</summary>
        public void TraceLeave(string memberName, params (string, object)[] results)
        {
            Exception exception = null;
            var values = new List<KeyValuePair<string, object>>();
            foreach (var (name, value) in results ?? new (string, object)[0])
            {
                if (TraceFormat.IsLevelName(name)) continue;
                if (name == "$exception" && value is Exception thrown) exception = thrown;
                else values.Add(new KeyValuePair<string, object>(name, value));
            }
            LeaveCurrent(values.Count == 0 ? null : values.Count == 1 ? values[0].Value : TraceFormat.Describe(values), exception, null, null);
        }

        /// <summary>Leaves the innermost open scope with <paramref name="result"/>, or with the first of <paramref name="exceptions"/>.</summary>
        public void TraceLeave(Tuple<string, string>[] traceParms, string memberName, Exception[] exceptions, long startTimestamp, object result)
            => LeaveCurrent(result, exceptions?.FirstOrDefault(), null, null);

        /// <summary>Writes the exit of <paramref name="memberName"/> without timing.</summary>
        public void TraceLeave(string memberName, Tuple<string, string>[] traceParms, string[] parmNames = null, object[] parmValues = null)
        {
            if (!IsTraceLevelEnabled(TraceFormat.LevelOf(traceParms))) return;
            WriteLeave(memberName, 0, TraceFormat.Zip(parmNames, parmValues));
        }

        /// <summary>Writes the exit of <paramref name="memberName"/> with one named result; returns the elapsed milliseconds.</summary>
        public double TraceLeave(string memberName, Tuple<string, string> traceParm, long startTimestamp, long endTimestamp, string name, object value)
        {
            double elapsed = TraceFormat.ElapsedMilliseconds(startTimestamp, endTimestamp);
            if (IsTraceLevelEnabled(TraceFormat.LevelOf(new[] { traceParm })))
                WriteLeave(memberName, elapsed, new[] { new KeyValuePair<string, object>(name ?? (value is Exception ? "$exception" : "$return"), value) });
            return elapsed;
        }

        private void LeaveCurrent(object result, Exception exception, string name, object value)
        {
            var scope = CurrentScope;
            if (scope == null) return;
            if (result is Exception thrown) exception = thrown;
            else if (value is Exception named) exception = named;
            if (exception != null) scope.Exception = exception;
            else if (result != null) scope.ReturnValue = result;
            else if (name != null || value != null) scope.ReturnValue = value;
            scope.Dispose();
        }

        public void TraceLeaveWith(object value) => TraceLeave(value);
        public void TraceLeaveWith(string name, object value) => LeaveCurrent(null, null, name, value);
        public ScopedLogger TraceEnterWith(string name, object value) => OpenScope(null, null, new object[] { new KeyValuePair<string, object>(name, value) });
        public ScopedLogger Context(string name, object value) => TraceEnterWith(name, value);
        public void LeavingScope(Exception exception = null) => LeaveCurrent(null, exception, null, null);
        public void FunctionLeave(object returnValue = null) => LeaveCurrent(returnValue, null, null, null);
        public void DebugMethodExit(object returnValue = null) => LeaveCurrent(returnValue, null, null, null);
        public void TraceExitMethod(object returnValue = null) => LeaveCurrent(returnValue, null, null, null);
        public void TraceVoidReturn() => LeaveCurrent(null, null, null, null);
        public ScopedLogger FunctionEntry(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger DebugMethodEnter(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceEnterMethod(string[] parmNames = null, object[] parmValues = null) => OpenScope(null, null, TraceFormat.Zip(parmNames, parmValues));

        /// <summary>Leaves the innermost open scope returning <paramref name="result"/>, and hands it back.</summary>
        public T TraceExit<T>(T result)
        {
            TraceLeave(result);
            return result;
        }

        public T TraceExitSame<T>(T result) => TraceExit(result);
        public T TraceExitObject<T>(T result) => TraceExit(result);
        public T LeaveMethod<T>(T result, object traceLevel = null) => TraceExit(result);
        public T ReturnMethod<T>(T result, object options = null) => TraceExit(result);

        /// <summary>Records <paramref name="result"/> as the return value of the innermost open scope and hands it back.</summary>
        public T Return<T>(string memberName, T result)
        {
            var scope = CurrentScope;
            if (scope != null) scope.ReturnValue = result;
            return result;
        }

        /// <summary>Writes the value of a variable in the current method.</summary>
        public void VarTrace(string name, object value)
        {
            if (IsTraceLevelEnabled(CurrentScope?.TraceLevel))
                Logger.Write(LogEventLevel.Verbose, "{Method}: {Name} = {Value}", CurrentScope?.MemberName ?? TraceFormat.CallerName(), name, TraceFormat.Value(value));
        }

        /// <summary>Writes argument values of the current method.</summary>
        public void TraceParameters(params object[] args)
        {
            if (!IsTraceLevelEnabled(CurrentScope?.TraceLevel)) return;
            var values = TraceFormat.Expand(args, out _);
            Logger.Write(LogEventLevel.Verbose, "{Method}: {Values}", CurrentScope?.MemberName ?? TraceFormat.CallerName(), TraceFormat.Describe(values));
        }

        public void TraceVariables(params object[] args) => TraceParameters(args);
    }
}
