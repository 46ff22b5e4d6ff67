// Part of the RenveFen tracer library: the scope-opening members of LoggerAdapter (enter now, leave on Dispose).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenveFen.Tracer.Serilog;
using System.Runtime.CompilerServices;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    public partial class LoggerAdapter
    {
        // Every member here opens a ScopedLogger for the calling method. Arguments may be plain values,
        // ("name", value) pairs, anonymous objects, dictionaries or lambdas producing them; an entry named
        // traceLevel (or an explicit level argument) sets the trace level of the method.

        /// <summary>Groups argument values for <see cref="TraceMethod(object[])"/>.</summary>
        public object[] Params(params object[] args) => args ?? new object[0];

        /// <summary>
        /// Passes no member name and no level, so the level comes from a traceLevel entry that
        /// TraceFormat.Expand finds among the arguments, or else from PresetLevel.
        /// </summary>
        public ScopedLogger TraceMethod(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// The level is the first of traceLevel, tracingLevel and level that TraceFormat.ToLevel
        /// turns into a number. The four argument slots follow the target, and OpenTargetScope
        /// drops the ones left null.
        /// </summary>
        public ScopedLogger TraceMethod(object target = null, object traceLevel = null, string tracingLevel = null, object parameters = null, object args = null, object level = null, object values = null, object methodParams = null)
            => OpenTargetScope(target, TraceFormat.ToLevel(traceLevel) ?? TraceFormat.ToLevel(tracingLevel) ?? TraceFormat.ToLevel(level), parameters, args, values, methodParams);

        /// <summary>
        /// Pairs turns an even list like ("id", 5, "name", x) into named arguments before
        /// expansion. Any other list is expanded as it is.
        /// </summary>
        public ScopedLogger Trace(params object[] args) => OpenScope(null, null, Pairs(args));
        /// <summary>
        /// A levelModifier of zero or less becomes null, so the default call leaves the level to
        /// the arguments or PresetLevel instead of forcing level 0.
        /// </summary>
        public ScopedLogger Trace(int levelModifier = 0, object args = null) => OpenScope(null, levelModifier > 0 ? levelModifier : (int?)null, TraceFormat.One(args));
        /// <summary>Runs <paramref name="body"/> as a traced call and returns (and traces) its result.</summary>
        public T Trace<T>(Func<T> body)
        {
            // Disposing at the end of the using block writes the leave line, and this happens
            // after the return value or exception has been recorded.
            using (var scope = OpenScope(null, null, (object[])null))
            {
                try
                {
                    return scope.Return(body());
                }
                catch (Exception exception)
                {
                    // The catch runs inside the using, so Exception is set before Dispose writes
                    // the leave line. Dispose then writes $exception in preference to any $return.
                    // The exception is rethrown unchanged.
                    scope.Exception = exception;
                    throw;
                }
            }
        }

        public ScopedLogger Trace(string memberName, (string, string)[] options, Func<object[]> arguments)
        {
            // Stays null when options is null or no option has a level name, and OpenScope then
            // falls back to a level in the arguments or PresetLevel.
            int? level = null;
            if (options != null)
                foreach (var option in options)
                    if (TraceFormat.IsLevelName(option.Item1)) level = TraceFormat.ToLevel(option.Item2);
            // The arguments delegate is wrapped in a Func<object> so that it is only reached
            // through argument expansion. With tracing off, OpenScope skips expansion and the
            // delegate is never invoked.
            return OpenScope(memberName, level, new object[] { (Func<object>)(() => arguments?.Invoke()) });
        }

        public ScopedLogger TraceScope(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// The single traceParm is wrapped in a one-element array so that the same LevelOf used for
        /// attribute lists reads its level.
        /// </summary>
        public ScopedLogger TraceScope(string memberName, Tuple<string, string> traceParm, string[] parmNames = null, object[] parmValues = null)
            => OpenScope(memberName, TraceFormat.LevelOf(new[] { traceParm }), TraceFormat.Zip(parmNames, parmValues));
        /// <summary>
        /// An empty memberName becomes null, so the name is filled in from TraceFormat.CallerName
        /// when the scope is entered. Box keeps each tuple's name with its value.
        /// </summary>
        public ScopedLogger TraceScope(string memberName, VerbosityState verbosity, object options, params (string, object)[] arguments)
            => OpenScope(string.IsNullOrEmpty(memberName) ? null : memberName, (int)verbosity, Box(arguments));
        /// <summary>
        /// The delegate is passed as one argument element, left for TraceFormat.Expand to handle.
        /// </summary>
        public ScopedLogger TraceScope(string memberName, Func<object> arguments) => OpenScope(memberName, null, new object[] { arguments });
        /// <summary>
        /// OpenTargetScope reads a string target as the member name and a LogEventLevel target as
        /// the event level.
        /// </summary>
        public ScopedLogger TraceScope(object target = null, object level = null) => OpenTargetScope(target, TraceFormat.ToLevel(level));

        /// <summary>
        /// Like the other params forms that pass null for both, this leaves the member name to
        /// TraceFormat.CallerName on entry and the level to the arguments or PresetLevel.
        /// </summary>
        public ScopedLogger TraceEnter(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// TraceFormat.Zip pairs each parameter name with the value at the same position.
        /// </summary>
        public ScopedLogger TraceEnter(string[] parmNames, object[] parmValues) => OpenScope(null, null, TraceFormat.Zip(parmNames, parmValues));
        public ScopedLogger TraceEnter(object target = null, object traceLevel = null, object parameters = null) => OpenTargetScope(target, TraceFormat.ToLevel(traceLevel), parameters);
        /// <summary>
        /// These three do not change the event level; the scope copies TraceEventLevel from this
        /// logger. DebugWatch and the BeginTrace...Scope forms below go through WithEventLevel
        /// instead.
        /// </summary>
        public ScopedLogger DebugCall(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger VerboseCall(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger InfoCall(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger Enter(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// Unlike Trace(int, object), the level is passed as given, including zero or less, and
        /// being non-null it overrides PresetLevel.
        /// </summary>
        public ScopedLogger Enter(int traceLevel) => OpenScope(null, traceLevel, (object[])null);
        public ScopedLogger Enter(object target = null, object traceLevel = null) => OpenTargetScope(target, TraceFormat.ToLevel(traceLevel));
        public ScopedLogger EnterMethod(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger EnterMethod(int traceLevel, string[] parmNames = null, object[] parmValues = null) => OpenScope(null, traceLevel, TraceFormat.Zip(parmNames, parmValues));
        /// <summary>
        /// arg0 is put in front of more, and a null more counts as empty. For example,
        /// EnterMethod(2, "a", "b") opens at level 2 with arguments ["a", "b"].
        /// </summary>
        public ScopedLogger EnterMethod(int traceLevel, object arg0, params object[] more) => OpenScope(null, traceLevel, new[] { arg0 }.Concat(more ?? new object[0]).ToArray());
        /// <summary>
        /// Omitted optional arguments are null and TrimTrailingNulls drops them. traceLevel is
        /// never null here, so in OpenScope it wins over any level entry found among the arguments.
        /// </summary>
        public ScopedLogger TraceMethodEntry(object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null, int traceLevel = 1)
            => OpenScope(null, traceLevel, TrimTrailingNulls(arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7));
        public ScopedLogger TraceMethodScope(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceMethodScope(string memberName, params (string, object)[] args) => OpenScope(memberName, null, Box(args));
        public ScopedLogger TraceIn(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceInLower(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceInOut(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceCall(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// Through array covariance, each inner array of traceEntryValues becomes one element of
        /// the argument list given to OpenScope.
        /// </summary>
        public ScopedLogger TraceCall(object[][] traceEntryValues = null, bool traceExitReturnValue = false) => OpenScope(null, null, traceEntryValues);
        public ScopedLogger DebugCall(object[][] traceEntryValues = null, bool traceExitReturnValue = false) => OpenScope(null, null, traceEntryValues);
        /// <summary>
        /// Pairs is applied first, so Log("id", 5) gives a named argument id = 5, while Log(5)
        /// keeps the plain value.
        /// </summary>
        public ScopedLogger Log(params object[] args) => OpenScope(null, null, Pairs(args));
        public ScopedLogger Indent(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceEnterExit(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceEnterExit(Tuple<string, string> traceParm, string[] parmNames = null, object[] parmValues = null)
            => OpenScope(null, TraceFormat.LevelOf(new[] { traceParm }), TraceFormat.Zip(parmNames, parmValues));
        public ScopedLogger TraceLeaveScope(object args = null, string level = null) => OpenScope(null, TraceFormat.ToLevel(level), TraceFormat.One(args));
        /// <summary>
        /// The level found by Expand is discarded, so traceLevel alone is passed. Expand runs here
        /// even when tracing is off, because OpenScope's shortcut is not used.
        /// </summary>
        public Tracer StartTrace(int traceLevel = 1, params object[] args) => new Tracer(this, null, traceLevel, TraceFormat.Expand(args, out _));
        /// <summary>
        /// Name/value lists are paired before expansion, as in Log.
        /// </summary>
        public Tracer StartTrace(string memberName, int traceLevel = 1, params object[] args) => new Tracer(this, memberName, traceLevel, TraceFormat.Expand(Pairs(args), out _));

        /// <summary>Opens a <see cref="Tracer"/> scope with a variable argument list (<c>__arglist(...)</c>).</summary>
        public Tracer StartTrace(__arglist)
        {
            // ArgIterator walks the __arglist values in order, and TypedReference.ToObject boxes
            // each one into the list.
            var iterator = new ArgIterator(__arglist);
            var args = new List<object>();
            while (iterator.GetRemainingCount() > 0) args.Add(TypedReference.ToObject(iterator.GetNextArg()));
            // No member name or level is given, so the Tracer gets only the expanded values.
            return new Tracer(this, null, null, TraceFormat.Expand(args.ToArray(), out _));
        }
        public ScopedLogger TraceBlock(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceScopeMethod(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceScopeMethod(int traceLevel, params object[] args) => OpenScope(null, traceLevel, args);
        /// <summary>Opens a scope for up to twelve argument values (trailing nulls are not written) and a trace level.</summary>
        public ScopedLogger TraceMethodInformation(object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null,
            object arg6 = null, object arg7 = null, object arg8 = null, object arg9 = null, object arg10 = null, object arg11 = null, object traceLevel = null)
        {
            // Only the unset values at the end are removed. For example, (a, null, b) keeps all
            // three values, while (a, b, null, null) becomes [a, b].
            return OpenScope(null, TraceFormat.ToLevel(traceLevel), TrimTrailingNulls(arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11));
        }

        /// <summary>The given values without the unset (null) ones at the end.</summary>
        private static object[] TrimTrailingNulls(params object[] args)
        {
            // The scan counts down from the end and stops at the first non-null value. A call with
            // every value null yields an empty array.
            int count = args.Length;
            while (count > 0 && args[count - 1] == null) count--;
            var result = new object[count];
            // The first count values are copied, so the order of the arguments is kept.
            Array.Copy(args, result, count);
            return result;
        }
        public ScopedLogger BeginMemberMethodScope(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger LogMethodScope(int level = 1, params object[] args) => OpenScope(null, level, args);
        public ScopedLogger VoidEnterExitContext(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger ReturnEnterExitContext(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// The compiler fills memberName with the calling member's name, so the scope is named even
        /// before TraceFormat.CallerName would be consulted.
        /// </summary>
        public ScopedLogger EnteringNewScope(object arguments = null, [CallerMemberName] string memberName = null) => OpenScope(memberName, null, TraceFormat.One(arguments));
        public ScopedLogger TraceExecuteMethod(int traceLevel = 1, params object[] args) => OpenScope(null, traceLevel, args);
        public ScopedLogger TraceMemberScope(object args = null, int traceLevel = 1) => OpenScope(null, traceLevel, TraceFormat.One(args));
        public ScopedLogger RunTimer(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger RunTimer(object args = null, int traceLevel = 1, bool gettersOrSetters = false) => OpenScope(null, traceLevel, TraceFormat.One(args));
        public ScopedLogger BeginSemanticScope(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// The fixed level 2 is non-null, so it overrides a traceLevel entry among the arguments.
        /// The arguments are paired as in Log.
        /// </summary>
        public ScopedLogger TraceTraceLevel2Method(params object[] args) => OpenScope(null, 2, Pairs(args));
        public ScopedLogger TraceTraceLevel3Method(params object[] args) => OpenScope(null, 3, Pairs(args));
        public ScopedLogger Scope(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger Scope(int traceLevel, params object[] args) => OpenScope(null, traceLevel, args);
        public ScopedLogger MethodTraceLevel5Entry(params object[] args) => OpenScope(null, 5, args);
        public ScopedLogger MethodTraceLevel3Entry(params object[] args) => OpenScope(null, 3, args);
        public ScopedLogger DebugTrace(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// The expanded arguments go straight to a LogScope rather than through OpenScope, and the
        /// level Expand reports is discarded.
        /// </summary>
        public LogScope TraceWithParams(params object[] args) => new LogScope(this, null, null, TraceFormat.Expand(args, out _));
        public ScopedLogger EnterMember(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger EnterMember(int traceLevel, params object[] args) => OpenScope(null, traceLevel, args);
        /// <summary>
        /// The fixed levels 1, 2 and 3 override any level among the arguments. With tracing off,
        /// the arguments are not expanded at all.
        /// </summary>
        public ScopedLogger TraceMethodL1(params object[] args) => OpenScope(null, 1, args);
        public ScopedLogger TraceMethodL2(params object[] args) => OpenScope(null, 2, args);
        public ScopedLogger TraceMethodL3(params object[] args) => OpenScope(null, 3, args);
        /// <summary>
        /// As with DebugCall, these names do not change the event level.
        /// </summary>
        public ScopedLogger InfoMethod(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger DebugMethod(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger VerboseMethod(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger LogTraceScope(int traceLevel, params object[] args) => OpenScope(null, traceLevel, Pairs(args));
        public ScopedLogger TraceMethodEnterLeave(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceMethodEnterLeave(string memberName) => OpenScope(memberName, null, (object[])null);
        public ScopedLogger BeginTraceScope(string memberName, params object[] args) => OpenScope(memberName, null, Pairs(args));
        /// <summary>Opens a scope whose leave line is written when <see cref="ScopedLogger.End"/> is called, for async methods that cannot hold a using block.</summary>
        public ScopedLogger BeginDeferrableTrace(string memberName, params object[] args) => OpenScope(memberName, null, Pairs(args));
        public ScopedLogger EnterMetric(params object[] args) => OpenScope(null, null, Pairs(args));
        public ScopedLogger EnterTrace(int traceLevel, params object[] args) => OpenScope(null, traceLevel, args);
        public ScopedLogger EnterGetter(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger Track(int level, params object[] args) => OpenScope(null, level, args);
        public ScopedLogger TraceTrack(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceMethodWithLevel(object level, object parameters = null) => OpenScope(null, null, TraceFormat.One(parameters));
        public ScopedLogger LogEnterAndLeaveLevel1(params object[] args) => OpenScope(null, 1, Pairs(args));
        public ScopedLogger LogEnterAndLeaveLevel3(params object[] args) => OpenScope(null, 3, Pairs(args));
        public ScopedLogger VoidEntryExit(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger VoidEntryExitWithArguments(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger ValueEntryExit(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger ValueEntryExitWithArguments(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// The scope is handed back only as IDisposable, so callers of these forms can dispose it
        /// but cannot add values or a return value through it.
        /// </summary>
        public IDisposable TraceMethodLevel1(params object[] args) => OpenScope(null, 1, args);
        public IDisposable TraceMethodLevel2(params object[] args) => OpenScope(null, 2, args);
        public IDisposable TraceMethodLevel3(params object[] args) => OpenScope(null, 3, args);
        /// <summary>
        /// CallerMemberName names the scope after the calling member. The args array is passed on
        /// as the argument list.
        /// </summary>
        public IDisposable TraceMethodLevel1(object[] args = null, [CallerMemberName] string memberName = null) => OpenScope(memberName, 1, args);
        public IDisposable TraceMethodLevel2(object[] args = null, [CallerMemberName] string memberName = null) => OpenScope(memberName, 2, args);
        public IDisposable TraceMethodLevel3(object[] args = null, [CallerMemberName] string memberName = null) => OpenScope(memberName, 3, args);
        public ScopedLogger TraceIf(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger EnterExitLog(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceEnterLeave(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger Action(int traceLevel = 1, params object[] args) => OpenScope(null, traceLevel, args);
        public ScopedLogger TraceDebugScope(params object[] args) => OpenScope(null, null, Pairs(args));
        public ScopedLogger TraceInfoScope(params object[] args) => OpenScope(null, null, Pairs(args));
        public ScopedLogger RecordTrace(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger EnterWithParams(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger TraceMethodInfo(params object[] args) => OpenScope(null, null, args);
        /// <summary>
        /// A null method leaves the name to be filled in on entry. Otherwise
        /// TraceFormat.MethodSignature of the method is used as the member name.
        /// </summary>
        public ScopedLogger TraceOnEnterOnLeave(MethodBase method, params object[] args) => OpenScope(method == null ? null : TraceFormat.MethodSignature(method), null, args);
        public ScopedLogger VerboseCall(MethodBase method, params object[] args) => OpenScope(method == null ? null : TraceFormat.MethodSignature(method), null, args);
        public ScopedLogger TraceProfile(int traceLevel = 1, params object[] args) => OpenScope(null, traceLevel, args);
        public ScopedLogger TraceTimedMethod(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger EnterClass(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger AutoTrace(params object[] args) => OpenScope(null, null, args);
        public LogScope TraceExecutionTime(params object[] args) => new LogScope(this, null, null, TraceFormat.Expand(args, out _));
        /// <summary>
        /// The whole state object becomes the scope's single argument through TraceFormat.One.
        /// </summary>
        public ScopedLogger TraceWithObjectState(string memberName, object state) => OpenScope(memberName, null, TraceFormat.One(state));
        public ScopedLogger traceEnter(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger Tracer(string memberName, params object[] args) => OpenScope(memberName, null, Pairs(args));
        public ScopedLogger TracerTrace(string memberName, params object[] args) => OpenScope(memberName, null, Pairs(args));
        /// <summary>
        /// The scope is opened on the logger that WithEventLevel returns. The ScopedLogger
        /// constructor copies that logger's TraceEventLevel and takes its Owner.
        /// </summary>
        public ScopedLogger DebugWatch(string[] parmNames, object[] parmValues) => WithEventLevel(LogEventLevel.Debug).OpenScope(null, null, TraceFormat.Zip(parmNames, parmValues));
        public ScopedLogger RenveFenTrace(string[] parmNames = null, object[] parmValues = null) => OpenScope(null, null, TraceFormat.Zip(parmNames, parmValues));
        public ScopedLogger TracerLogger(string[] parmNames, object[] parmValues) => OpenScope(null, null, TraceFormat.Zip(parmNames, parmValues));
        public ScopedLogger TraceScope2(string memberName, string[] parmNames = null, params object[] parmValues) => OpenScope(memberName, null, TraceFormat.Zip(parmNames, parmValues));
        /// <summary>
        /// The paired and expanded arguments are given to a ScopedLock instead of a ScopedLogger.
        /// </summary>
        public ScopedLock TraceMethodTrace(params object[] args) => new ScopedLock(this, null, null, TraceFormat.Expand(Pairs(args), out _));
        public ScopedLogger TraceWithLevel(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger BeginTraceVerboseScope(object args = null) => WithEventLevel(LogEventLevel.Verbose).OpenScope(null, null, TraceFormat.One(args));
        public ScopedLogger BeginTraceDebugScope(object args = null) => WithEventLevel(LogEventLevel.Debug).OpenScope(null, null, TraceFormat.One(args));
        public ScopedLogger WriteEntryAndArguments(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger IfTrace(params object[] args) => OpenScope(null, null, args);
        public ScopedLogger LogReturn(object returnValue)
        {
            // The constructor pushes the scope and writes the entry line at once. The value below
            // only appears in the leave line that Dispose writes.
            var scope = OpenScope(null, null, (object[])null);
            // Setting ReturnValue also marks it as present, so $return is written on leave even
            // for a null value, unless an exception is recorded first.
            scope.ReturnValue = returnValue;
            return scope;
        }

        /// <summary>
        /// Opens a scope from a leading target: a string names the method, a Serilog level sets the event
        /// level, anything else is an argument.
        /// </summary>
        private ScopedLogger OpenTargetScope(object target, int? traceLevel, params object[] more)
        {
            // A string target is the member name and is not also written as an argument.
            string memberName = target as string;
            var logger = this;
            // A LogEventLevel target only chooses the logger, so it is neither the name nor an
            // argument.
            if (target is LogEventLevel eventLevel) logger = WithEventLevel(eventLevel);
            var args = new List<object>();
            // Any other target, such as 42, becomes the first argument, ahead of the extra values.
            if (memberName == null && !(target is LogEventLevel)) args.Add(target);
            if (more != null) args.AddRange(more);
            // Nulls are removed from every position, not just the end, so an unset optional value
            // and an explicit null argument both vanish.
            args.RemoveAll(a => a == null);
            return logger.OpenScope(memberName, traceLevel, args.ToArray());
        }

        private static object[] Box((string, object)[] pairs)
        {
            // A null array stays null, which lets OpenScope treat it as no arguments.
            if (pairs == null) return null;
            var list = new object[pairs.Length];
            // Each tuple becomes a KeyValuePair, so its name is kept as the argument name.
            for (int i = 0; i < pairs.Length; i++) list[i] = new KeyValuePair<string, object>(pairs[i].Item1, pairs[i].Item2);
            return list;
        }

        /// <summary>Reads "name", value, "name", value, ... lists as pairs; other lists are kept as they are.</summary>
        private static object[] Pairs(object[] args)
        {
            // Only even-length lists can be pairs. An empty, null or odd list such as ("a", 1, 2)
            // is returned unchanged.
            if (args == null || args.Length == 0 || args.Length % 2 != 0) return args;
            for (int i = 0; i < args.Length; i += 2)
                if (!(args[i] is string)) return args;
            var pairs = new object[args.Length / 2];
            // Each name at position i is paired with the value at i + 1. For example, ("id", 5,
            // "name", x) gives two pairs, id = 5 and name = x.
            for (int i = 0; i < args.Length; i += 2) pairs[i / 2] = new KeyValuePair<string, object>((string)args[i], args[i + 1]);
            return pairs;
        }
    }
}
