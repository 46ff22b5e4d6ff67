// Part of the RenveFen tracer library: a traced method scope (enter on creation, leave on Dispose).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    public partial class LoggerAdapter
    {
        /// <summary>An immutable list of open scopes, innermost first.</summary>
        internal sealed class ScopeNode
        {
            public ScopeNode(ScopedLogger scope, ScopeNode next)
            {
                Scope = scope;
                Next = next;
                Depth = (next?.Depth ?? 0) + 1;
            }

            public ScopedLogger Scope { get; }
            public ScopeNode Next { get; }
            public int Depth { get; }
        }

        /// <summary>
        /// The scopes open in the current logical flow (it follows awaits), innermost first. Scopes that are never
        /// disposed are dropped from the bottom beyond <see cref="MaxOpenScopes"/>.
        /// </summary>
        private static readonly System.Threading.AsyncLocal<ScopeNode> _openScopes = new System.Threading.AsyncLocal<ScopeNode>();

        private const int MaxOpenScopes = 256;

        /// <summary>The open scopes, innermost first.</summary>
        internal static IEnumerable<ScopedLogger> OpenScopes
        {
            get
            {
                for (var node = _openScopes.Value; node != null; node = node.Next)
                    yield return node.Scope;
            }
        }

        private static void PushScope(ScopedLogger scope)
        {
            var top = _openScopes.Value;
            if (top != null && top.Depth >= MaxOpenScopes) top = Rebuild(OpenScopes.Take(MaxOpenScopes / 2));
            _openScopes.Value = new ScopeNode(scope, top);
        }

        private static void RemoveScope(ScopedLogger scope)
        {
            var top = _openScopes.Value;
            if (top == null) return;
            if (top.Scope == scope) { _openScopes.Value = top.Next; return; }
            if (OpenScopes.Contains(scope)) _openScopes.Value = Rebuild(OpenScopes.Where(s => s != scope));
        }

        /// <summary>A list holding <paramref name="innermostFirst"/> in the same order.</summary>
        private static ScopeNode Rebuild(IEnumerable<ScopedLogger> innermostFirst)
        {
            ScopeNode node = null;
            foreach (var scope in innermostFirst.Reverse()) node = new ScopeNode(scope, node);
            return node;
        }

        /// <summary>The innermost open scope of this logger on the current thread, or null.</summary>
        internal ScopedLogger CurrentScope
        {
            get
            {
                foreach (var scope in OpenScopes)
                    if (scope.Owner == this) return scope;
                return null;
            }
        }

        /// <summary>Opens a scope for the calling method (or <paramref name="memberName"/>) at a trace level.</summary>
        internal ScopedLogger OpenScope(string memberName, int? traceLevel, IEnumerable<KeyValuePair<string, object>> arguments)
        {
            var list = arguments?.ToList();
            if ((list == null || list.Count == 0) && PresetArguments != null) list = PresetArguments;
            return new ScopedLogger(this, memberName, traceLevel ?? PresetLevel, list);
        }

        internal Span OpenSpan(string memberName, int? traceLevel, object[] args)
        {
            var arguments = TraceFormat.Expand(args, out var level);
            return new Span(this, memberName, traceLevel ?? level, arguments);
        }

        /// <summary>A scope opened with tags (see <see cref="LoggerAdapter.EnterWithTag"/>).</summary>
        public class Span : ScopedLogger
        {
            protected internal Span(LoggerAdapter owner, string memberName, int? traceLevel, IEnumerable<KeyValuePair<string, object>> arguments)
                : base(owner, memberName, traceLevel, arguments)
            {
            }
        }

        /// <summary>Opens a scope from loosely typed arguments (pairs, anonymous objects, values, a traceLevel entry).</summary>
        internal ScopedLogger OpenScope(string memberName, int? traceLevel, object[] args)
        {
            // With tracing off nothing is written, so the arguments are not examined at all.
            if (!(ConfiguredTracingLevel > 0)) return OpenScope(memberName, traceLevel, (IEnumerable<KeyValuePair<string, object>>)null);
            var arguments = TraceFormat.Expand(args, out var level);
            return OpenScope(memberName, traceLevel ?? level, arguments);
        }

        /// <summary>
        /// A traced method: writes the entry when created and the exit with the elapsed time, the
        /// <see cref="ReturnValue"/> or the recorded exception when disposed. It is itself a logger of the
        /// same source context, so calls on it log as the owner does.
        /// </summary>
        public partial class ScopedLogger : LoggerAdapter
        {
            private readonly long _startTimestamp = Stopwatch.GetTimestamp();
            private List<KeyValuePair<string, object>> _arguments;
            private bool _entered;
            private bool _disposed;
            private bool _hasReturnValue;
            private object _returnValue;

            protected internal ScopedLogger(LoggerAdapter owner, string memberName, int? traceLevel, IEnumerable<KeyValuePair<string, object>> arguments)
                : base(owner.Name)
            {
                Owner = owner is ScopedLogger scoped ? scoped.Owner : owner;
                TraceEventLevel = owner.TraceEventLevel;
                MemberName = memberName;
                TraceLevel = traceLevel;
                _arguments = arguments == null ? new List<KeyValuePair<string, object>>() : new List<KeyValuePair<string, object>>(arguments);
                PushScope(this);
                Enter();
            }

            /// <summary>Writes through the logger the scope was opened on.</summary>
            public override global::Serilog.ILogger Logger => Owner.Logger;

            /// <summary>The logger the scope was opened on.</summary>
            public LoggerAdapter Owner { get; }

            /// <summary>The traced method; the caller's name when not given.</summary>
            public string MemberName { get; private set; }

            /// <summary>The trace level of the traced method (null means 1).</summary>
            public int? TraceLevel { get; private set; }

            /// <summary>Whether this scope writes events.</summary>
            public bool Enabled => IsTraceLevelEnabled(TraceLevel);

            /// <summary>The milliseconds since the scope was opened.</summary>
            public double ElapsedMilliseconds => TraceFormat.ElapsedMilliseconds(_startTimestamp, Stopwatch.GetTimestamp());

            /// <summary>The exception the method is leaving with, written on exit.</summary>
            public Exception Exception { get; set; }

            /// <summary>The value the method returns, written on exit.</summary>
            public dynamic ReturnValue
            {
                get => _returnValue;
                set { _returnValue = value; _hasReturnValue = true; }
            }

            private void Enter()
            {
                if (_entered || !Enabled) return;
                MemberName ??= TraceFormat.CallerName();
                _entered = true;
                WriteEnter(MemberName, _arguments);
            }

            /// <summary>Changes the trace level of the scope.</summary>
            public ScopedLogger Level(int traceLevel)
            {
                TraceLevel = traceLevel;
                Enter();
                return this;
            }

            /// <summary>Adds argument values to the scope and writes them.</summary>
            private ScopedLogger AddParams(object[] args)
            {
                var added = TraceFormat.Expand(args, out var level);
                _arguments.AddRange(added);
                if (level != null && level != TraceLevel) Level(level.Value);
                if (_entered && added.Count > 0 && Enabled)
                    Logger.Write(TraceEventLevel, "{Method} arguments: {Arguments}", MemberName, TraceFormat.Describe(added));
                return this;
            }

            /// <summary>Records the returned value and hands it back.</summary>
            public T Return<T>(T value)
            {
                ReturnValue = value;
                return value;
            }

            public T Returning<T>(T value) => Return(value);

            /// <summary>Records the returned value, leaves the scope and hands the value back.</summary>
            public T Exit<T>(T value)
            {
                ReturnValue = value;
                Dispose();
                return value;
            }

            /// <summary>Leaves the scope, recording the value (or exception) it leaves with.</summary>
            public void Leave(object value = null)
            {
                if (value is Exception exception) Exception = exception;
                else if (value != null) ReturnValue = value;
                Dispose();
            }

            /// <summary>Runs the body of the traced method, recording its result, and leaves the scope.</summary>
            public T WhenExited<T>(Func<T> body)
            {
                try
                {
                    return Exit(body());
                }
                catch (Exception exception)
                {
                    Exception = exception;
                    Dispose();
                    throw;
                }
            }

            public void Throwing(Exception exception) => Exception = exception;
            public void SetException(Exception exception) => Exception = exception;

            public ScopedLogger WhenThrew(Exception exception)
            {
                Exception = exception;
                return this;
            }

            public ScopedLogger WhenEntered(params object[] args) => Params(args);
            public ScopedLogger Parameters(params object[] args) => Params(args);

            /// <summary>Adds one named argument.</summary>
            public ScopedLogger P(string name, object value) => Params(new KeyValuePair<string, object>(name, value));

            /// <summary>Adds arguments and a level given as an enum or number.</summary>
            public ScopedLogger EnterScope(object args = null, object level = null)
            {
                if (level == null && args is Enum) { level = args; args = null; }
                if (TraceFormat.ToLevel(level) is int l) Level(l);
                return args == null ? this : Params(args);
            }

            /// <summary>Adds arguments and writes the enter/leave events of this scope at Information.</summary>
            public ScopedLogger Info(object args)
            {
                TraceEventLevel = LogEventLevel.Information;
                return Params(args);
            }

            /// <summary>Writes the enter/leave events of this scope at Debug.</summary>
            public new ScopedLogger Debug()
            {
                TraceEventLevel = LogEventLevel.Debug;
                return this;
            }

            public new ScopedLogger Params(params object[] args) => AddParams(args);

            /// <summary>Adds one named argument to the scope (chained after <see cref="LoggerAdapter.Context"/>).</summary>
            public ScopedLogger Arg(string name, object value) => AddParams(new object[] { new KeyValuePair<string, object>(name, value) });

            /// <summary>Records the exception the method leaves with and hands it back.</summary>
            public TException Throw<TException>(TException exception) where TException : Exception
            {
                Exception = exception;
                return exception;
            }

            public override void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                RemoveFromOpenScopes();
                if (!_entered) return;
                var results = new List<KeyValuePair<string, object>>();
                if (Exception != null) results.Add(new KeyValuePair<string, object>("$exception", Exception));
                else if (_hasReturnValue) results.Add(new KeyValuePair<string, object>("$return", _returnValue));
                WriteLeave(MemberName, ElapsedMilliseconds, results);
            }

            private void RemoveFromOpenScopes() => RemoveScope(this);
        }
    }
}
