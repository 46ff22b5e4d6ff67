// Part of the RenveFen tracer library: a traced function entry named explicitly, left on Dispose.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer
{
    /// <summary>Traces the function <c>memberName</c> on <c>logger</c> at the level in <c>option</c>, with its arguments.</summary>
    public sealed class InternalFunctionEntrance : IDisposable
    {
        private readonly LoggerAdapter.ScopedLogger _scope;

        public InternalFunctionEntrance(string memberName, LoggerAdapter logger, Tuple<string, string> option, params object[] args)
        {
            _scope = (logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).OpenScope(memberName, TraceFormat.LevelOf(new[] { option }), args);
        }

        /// <summary>Records the returned value and hands it back.</summary>
        public T Return<T>(T value) => _scope.Return(value);

        public void Dispose() => _scope.Dispose();
    }
}
