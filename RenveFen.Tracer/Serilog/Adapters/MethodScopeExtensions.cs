// Part of the RenveFen tracer library: method scopes opened on a Serilog logger (BeginMetodScope).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>
    /// Method scopes opened straight on a Serilog logger: the entry (with the named arguments and the scope's options,
    /// e.g. traceLevel) is written at Verbose when the scope opens, the leave when it is disposed.
    /// </summary>
    public static class MethodScopeExtensions
    {
        public static IDisposable BeginMetodScope(this ILogger logger, Dictionary<string, string> options, string[] parmNames, object[] parmValues, [CallerMemberName] string memberName = null)
        {
            return new MethodScope(logger, options, parmNames, parmValues, memberName);
        }

        private sealed class MethodScope : IDisposable
        {
            private readonly ILogger _logger;
            private readonly string _memberName;
            private readonly string _traceLevel;
            private bool _disposed;

            public MethodScope(ILogger logger, Dictionary<string, string> options, string[] parmNames, object[] parmValues, string memberName)
            {
                _logger = logger;
                _memberName = memberName;
                string traceLevel = null;
                options?.TryGetValue("traceLevel", out traceLevel);
                _traceLevel = traceLevel;
                if (_logger != null && _logger.IsEnabled(LogEventLevel.Verbose))
                {
                    var names = parmNames ?? new string[0];
                    var values = parmValues ?? new object[0];
                    string arguments = string.Join(", ", names.Select((name, index) => name + "=" + (index < values.Length ? values[index] ?? "null" : "?")));
                    _logger.Verbose("Enter {Method}({Arguments}) TraceLevel={TraceLevel}", _memberName, arguments, _traceLevel);
                }
            }

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                if (_logger != null && _logger.IsEnabled(LogEventLevel.Verbose))
                    _logger.Verbose("Leave {Method} TraceLevel={TraceLevel}", _memberName, _traceLevel);
            }
        }
    }
}
