/*
 * Holds a display name and an account name, fixed at construction and read back through two getter
 * properties. The constructor and both getters follow the same traced shape. Each asks the shared
 * static Logger whether to trace, given the member's name and arguments, then records entry and a
 * start timestamp. The work runs inside a try, and on the way out the member reports either the
 * exception or the result before rethrowing or returning. No value is checked or changed, so null
 * or empty strings pass through as given.
 */
namespace RenveFen.Utilities.Installers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using RenveFen.Tracer.Serilog.Adapters;

    public class BuiltInServiceAccount
    {
        /// <summary>
        /// Readonly and set once in the constructor; DisplayName returns it unchanged.
        /// </summary>
        private readonly string _displayName;
        /// <summary>
        /// Readonly and set once in the constructor; AccountName returns it unchanged.
        /// </summary>
        private readonly string _accountName;

        /// <summary>
        /// Stores both arguments as given, with no validation. Entry is traced with both names and
        /// values, and leave is traced with timing only.
        /// </summary>
        public BuiltInServiceAccount(string displayName, string accountName)
        {
            const string methodName = ".ctor(String, String)";

            // A single name/value pair that is passed to every Logger call in this member; each
            // member of the class builds the same pair.
            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            // Names and values are parallel arrays, where entry i of one names entry i of the
            // other, so their order must stay in step.
            string[] argumentNames = { nameof(displayName), nameof(accountName) };
            object[] argumentValues = { displayName, accountName };

            // Despite its name, this holds a raw Stopwatch tick count, and it stays 0 when entry
            // was not traced. TraceLeave receives this start value together with the current tick
            // count.
            long elapsedMilliseconds = 0;
            // Enter and leave are decided separately, each with the arguments then at hand, so one
            // may be logged without the other.
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                _displayName = displayName;
                _accountName = accountName;
            }
            catch (Exception exception) // No, do not limit exception. Trap all Exceptions.
            {
                // The exception is reported under the fixed name "$exception", which sets a
                // failure apart from the named arguments and the result slot.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };

                if (Logger.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    Logger.TraceLeave(
                        methodName,
                        traceLevel,
                        elapsedMilliseconds,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        exceptionNames,
                        exceptionValues
                    );
                }

                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the failure just as they would without the tracing.
                throw;
            }

            // A constructor leaves with no result, so both arrays are null; the casts give the
            // null literals the array types the calls take.
            if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
            {
                Logger.TraceLeave(
                    methodName,
                    traceLevel,
                    elapsedMilliseconds,
                    System.Diagnostics.Stopwatch.GetTimestamp(),
                    (string[])null,
                    (object[])null
                );
            }
        }

        [SuppressMessage("ReSharper", "ReplaceAutoPropertyWithComputedProperty")]
        public string DisplayName
        {
            get
            {
                const string methodName = "get_DisplayName()";

                Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };

                long elapsedMilliseconds = 0;
                if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
                {
                    Logger.TraceEnter(methodName, traceLevel, (string[])null, (object[])null);
                    elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string returnToCaller;
                try
                {
                    returnToCaller = _displayName;
                }
                catch (Exception exception) // No, do not limit exception. Trap all Exceptions.
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };

                    if (Logger.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave(
                            methodName,
                            traceLevel,
                            elapsedMilliseconds,
                            System.Diagnostics.Stopwatch.GetTimestamp(),
                            exceptionNames,
                            exceptionValues
                        );
                    }

                    throw;
                }

                // The return value goes in one slot whose name is null, unlike the named arguments
                // on entry and the "$exception" slot on failure.
                string[] resultNames = { null };
                object[] resultValues = { returnToCaller };

                if (Logger.ShouldTrace(methodName, traceLevel, resultNames, resultValues))
                {
                    Logger.TraceLeave(
                        methodName,
                        traceLevel,
                        elapsedMilliseconds,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        resultNames,
                        resultValues
                    );
                }

                return returnToCaller;
            }
        }

        /// <summary>
        /// Same traced shape as DisplayName, returning _accountName.
        /// </summary>
        [SuppressMessage("ReSharper", "ReplaceAutoPropertyWithComputedProperty")]
        public string AccountName
        {
            get
            {
                const string methodName = "get_AccountName()";

                Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };

                long elapsedMilliseconds = 0;
                if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
                {
                    Logger.TraceEnter(methodName, traceLevel, (string[])null, (object[])null);
                    elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string returnToCaller;
                try
                {
                    returnToCaller = _accountName;
                }
                catch (Exception exception) // No, do not limit exception. Trap all Exceptions.
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };

                    if (Logger.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave(
                            methodName,
                            traceLevel,
                            elapsedMilliseconds,
                            System.Diagnostics.Stopwatch.GetTimestamp(),
                            exceptionNames,
                            exceptionValues
                        );
                    }

                    throw;
                }

                string[] resultNames = { null };
                object[] resultValues = { returnToCaller };

                if (Logger.ShouldTrace(methodName, traceLevel, resultNames, resultValues))
                {
                    Logger.TraceLeave(
                        methodName,
                        traceLevel,
                        elapsedMilliseconds,
                        System.Diagnostics.Stopwatch.GetTimestamp(),
                        resultNames,
                        resultValues
                    );
                }

                return returnToCaller;
            }
        }

        /// <summary>
        /// A static field initializer runs before any instance is built, so Logger is ready for the
        /// constructor's first ShouldTrace call even though the field is declared last.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(BuiltInServiceAccount));
    }
}
