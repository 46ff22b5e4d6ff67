// Part of the RenveFen tracer library: TraceBlock, the using-block tracing of 004's DTCLogic (names first, then values).
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer
{
    /// <summary>Opens and closes traced blocks on the logger of the calling type.</summary>
    public static class TraceBlock
    {
        /// <summary>
        /// Opens a scope for <paramref name="method"/> at the level the <paramref name="attributes"/> give; the arguments
        /// are the argument names followed by as many values. The scope leaves when disposed.
        /// </summary>
        public static IDisposable Enter(string method, Tuple<string, string>[] attributes, params object[] namesThenValues)
        {
            var half = (namesThenValues?.Length ?? 0) / 2;
            var names = (namesThenValues ?? new object[0]).Take(half).Select(n => n as string).ToArray();
            var values = (namesThenValues ?? new object[0]).Skip(half).Take(half).ToArray();
            return LogManagerAdapter.GetLogger(TraceFormat.CallerType()).OpenScope(method, TraceFormat.LevelOf(attributes), TraceFormat.Zip(names, values));
        }

        /// <summary>The same as <see cref="Enter"/>, for async callers.</summary>
        public static Task<IDisposable> EnterAsync(string method, Tuple<string, string>[] attributes, params object[] namesThenValues)
            => Task.FromResult(Enter(method, attributes, namesThenValues));

        /// <summary>Records <paramref name="ex"/> on the innermost open scope; disposing the result leaves that scope.</summary>
        public static IDisposable Exception(string name, Exception ex)
        {
            var scope = LoggerAdapter.OpenScopes.FirstOrDefault();
            if (scope == null) return new NoOpenScope();
            scope.Exception = ex;
            return scope;
        }

        /// <summary>What <see cref="Exception"/> hands back when no scope is open: there is nothing to leave.</summary>
        private sealed class NoOpenScope : IDisposable
        {
            public void Dispose() { }
        }
    }
}
