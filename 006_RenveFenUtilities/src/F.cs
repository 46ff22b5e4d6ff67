/*
 * Provides small control-flow helpers. These cover counted loops that can stop early and
 * conditional execution. They also include wrappers that run an initializer and then an action on
 * its result, or that type or invoke a lambda inline.
 */
using System;
using System.Reactive.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public static class F
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(F));

        /// <summary>
        /// Calls action on the indices from start to start+count-1 and stops at the first false.
        /// For example, start 3 and count 2 calls 3 and then 4. A zero or negative count calls
        /// nothing.
        /// </summary>
        public static void DoTimes(int start, int count, Func<int, bool> action)
        {
            if (count > 0)
            {
                var end = start + count;
                for (var i = start; i < end; i++)
                    if (!action(i)) break;
            }
        }

        public static void DoTimes(int start, int count, Action<int> action)
        {
            // Wraps the action so it always returns true, which means every index runs.
            DoTimes(start, count, x =>
            {
                action(x);
                return true;
            });
        }

        public static void When(bool condition, Action action)
        {
            if (condition) action();
        }

        public static void Unless(bool condition, Action action)
        {
            if (!condition) action();
        }

        public delegate void LetAction<TResult>(ref TResult variable);

        /// <summary>
        /// The struct is passed by ref so the action's changes reach the value that is returned.
        /// The class overload below passes the reference instead, since changes to the object show
        /// through it.
        /// </summary>
        public static TResult Let<TResult>(Func<TResult> init, LetAction<TResult> action) where TResult : struct
        {
            var result = init();
            action(ref result);
            return result;
        }

        public static TResult Let<TResult>(Func<TResult> init, Action<TResult> action) where TResult : class
        {
            var result = init();
            action(result);
            return result;
        }

        /// <summary>
        /// Returning f unchanged gives a lambda a concrete delegate type, so it can be stored in
        /// var or chained.
        /// </summary>
        public static Func<TResult> Lambda<TResult>(Func<TResult> f)
        {
            return f;
        }

        /// <summary>
        /// Invokes the lambda at once and returns its value.
        /// </summary>
        public static TResult LambdaExec<TResult>(Func<TResult> f)
        {
            return f();
        }

        public static Func<T, TResult> Lambda<T, TResult>(Func<T, TResult> f)
        {
            return f;
        }

        public static TResult LambdaExec<T, TResult>(Func<T, TResult> f, T param)
        {
            return f(param);
        }
    }
}
