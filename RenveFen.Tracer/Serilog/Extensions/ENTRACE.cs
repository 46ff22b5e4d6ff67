// Part of the RenveFen tracer library: the ENTRACE.ENTER entry point of the template-based tracing style.
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog.Extensions
{
    /// <summary>Opens a traced method scope whose entry is written with a message template.</summary>
    public static class ENTRACE
    {
        /// <summary>
        /// Opens a scope for the calling method at <paramref name="traceLevel"/>. <paramref name="args"/> may hold
        /// parameter names and values (string[] and object[]), "name:value" texts and trace options
        /// (Tuple&lt;string, string&gt;). When traced, the entry is also written with <paramref name="messageTemplate"/>,
        /// whose first property receives the trace level and the next ones the argument values.
        /// </summary>
        public static IDisposable ENTER(LoggerAdapter log, string messageTemplate, string traceLevel, params object[] args)
        {
            log ??= LogManagerAdapter.GetLogger(TraceFormat.CallerType());
            var arguments = new List<KeyValuePair<string, object>>();
            string[] names = null;
            int? level = TraceFormat.ToLevel(traceLevel);
            foreach (var arg in args ?? new object[0])
            {
                switch (arg)
                {
                    case Tuple<string, string> option when TraceFormat.IsLevelName(option.Item1):
                        level = TraceFormat.ToLevel(option.Item2) ?? level;
                        break;
                    case string[] parameterNames:
                        names = parameterNames;
                        break;
                    case object[] values:
                        arguments.AddRange(TraceFormat.Zip(names, values));
                        names = null;
                        break;
                    default:
                        arguments.Add(new KeyValuePair<string, object>("arg" + arguments.Count, arg));
                        break;
                }
            }

            var scope = log.OpenScope(null, level, arguments);
            if (scope.Enabled && !string.IsNullOrEmpty(messageTemplate))
                scope.Write(scope.TraceEventLevel, null, messageTemplate,
                    new object[] { level }.Concat(arguments.Select(a => (object)TraceFormat.Value(a.Value))).ToArray());
            return scope;
        }
    }
}
