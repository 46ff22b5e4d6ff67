/*
 * Represents a chain of reflected properties kept in order in a private list, with value
 * comparison on top. A path is built from a sequence or from a single PropertyInfo, and the static
 * constructor creates one shared empty instance; no member changes the list after a constructor
 * fills it. Count, the indexer and the enumerators read the list, and ToString joins the property
 * names with dots. Equals, GetHashCode and the two operators give paths value comparison. Most
 * members trace their entry and leave through the shared Logger and report exceptions before
 * rethrowing them; the enumerators are not traced.
 */
namespace RenveFen.Utilities.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities.Extensions;

    [SuppressMessage("ReSharper", "ReplaceAutoPropertyWithComputedProperty")]
    public class PropertyPath : IEnumerable<PropertyInfo>
    {
        /// <summary>
        /// Ordered components, filled only in a constructor; list order is the order in which
        /// ToString prints the names.
        /// </summary>
        private readonly List<PropertyInfo> _components;

        /// <summary>
        /// Set once by the static constructor and returned by Empty, so every caller shares one
        /// instance with no components.
        /// </summary>
        private static readonly PropertyPath EmptyPath;
        /// <summary>
        /// Assigned in the static constructor before EmptyPath, because building EmptyPath already
        /// calls into it.
        /// </summary>
        private static readonly LoggerAdapter Logger;

        /// <summary>
        /// Copies the given items into a new list, so later changes to the source sequence do not
        /// reach this path. An empty sequence gives Count 0, and a null sequence makes AddRange
        /// throw ArgumentNullException, which is reported and rethrown.
        /// </summary>
        public PropertyPath(IEnumerable<PropertyInfo> components)
        {
            // The traced name uses the metadata form IEnumerable`1 for the generic parameter type,
            // which keeps it distinct from the PropertyInfo constructor's name in traces.
            const string methodName = ".ctor(IEnumerable`1)";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            string[] argumentNames = { nameof(components) };
            object[] argumentValues = { components };

            // Holds a raw Stopwatch tick count, or 0 if entry was not traced; TraceLeave receives
            // it along with the end tick count.
            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // If AddRange throws, the exception still leaves the constructor, so the partly filled
            // object is never returned to a caller.
            _components = new List<PropertyInfo>();
            try
            {
                // AddRange enumerates the source once, so a lazy query runs here and only its
                // results at this moment are kept; null items are stored as they come.
                _components.AddRange(components);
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

            // A successful constructor leaves with no result, hence both arrays are null.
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

        /// <summary>
        /// Builds a path of exactly one component.
        /// </summary>
        public PropertyPath(PropertyInfo component)
        {
            const string methodName = ".ctor(PropertyInfo)";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            string[] argumentNames = { nameof(component) };
            object[] argumentValues = { component };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            _components = new List<PropertyInfo>();
            try
            {
                _components.Add(component);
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

        /// <summary>
        /// Private and used only by the static constructor to build the shared empty path. It calls
        /// Logger, so Logger must already be set.
        /// </summary>
        private PropertyPath()
        {
            const string methodName = ".ctor()";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
            {
                Logger.TraceEnter(methodName, traceLevel, (string[])null, (object[])null);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // No try here, because creating an empty list takes no caller input that could fail.
            _components = new List<PropertyInfo>();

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

        /// <summary>
        /// Number of components, which is 0 for Empty.
        /// </summary>
        public int Count
        {
            get
            {
                const string methodName = "get_Count()";

                Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };

                long elapsedMilliseconds = 0;
                if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
                {
                    Logger.TraceEnter(methodName, traceLevel, (string[])null, (object[])null);
                    elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                int returnToCaller;
                try
                {
                    // Guarded like every traced member, although reading List.Count does not
                    // throw.
                    returnToCaller = _components.Count;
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
        /// Returns the same EmptyPath instance on every call.
        /// </summary>
        public static PropertyPath Empty
        {
            get
            {
                const string methodName = "get_Empty()";

                Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };

                long elapsedMilliseconds = 0;
                if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
                {
                    Logger.TraceEnter(methodName, traceLevel, (string[])null, (object[])null);
                    elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                PropertyPath returnToCaller;
                try
                {
                    returnToCaller = EmptyPath;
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
        /// Zero-based, in path order. An index below 0, or at or above Count, makes the List
        /// indexer throw ArgumentOutOfRangeException, which is reported and rethrown.
        /// </summary>
        public PropertyInfo this[int index]
        {
            get
            {
                const string methodName = "get_Item(Int32)";

                Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
                string[] argumentNames = { nameof(index) };
                object[] argumentValues = { index };

                long elapsedMilliseconds = 0;
                if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
                {
                    Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                    elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                PropertyInfo returnToCaller;
                try
                {
                    returnToCaller = _components[index];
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
        /// Joins the component names with dots, in list order.
        /// </summary>
        public override string ToString()
        {
            const string methodName = "ToString()";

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
                StringBuilder propertyPathName = new StringBuilder();
                // Each name is followed by a dot, so the builder ends with one extra dot whenever
                // there are components. For example, Customer, Address, City builds
                // "Customer.Address.City." before trimming.
                _components.ForEach(pi =>
                {
                    propertyPathName.Append(pi.Name);
                    propertyPathName.Append('.');
                });

                // Length 0 covers the path with no components, giving an empty string. Otherwise
                // the last character, the trailing dot, is cut, so "Customer.Address.City."
                // becomes "Customer.Address.City" and a single "Id" gives "Id".
                returnToCaller = propertyPathName.Length == 0
                    ? string.Empty
                    : propertyPathName.ToString(0, propertyPathName.Length - 1);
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

        /// <summary>
        /// Typed value comparison; the Equals(object) override reaches it after its type check.
        /// </summary>
        public bool Equals(PropertyPath other)
        {
            const string methodName = "Equals(PropertyPath)";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            string[] argumentNames = { nameof(other) };
            object[] argumentValues = { other };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            bool returnToCaller;
            try
            {
                // ReferenceEquals is used instead of == because == is overloaded on PropertyPath
                // and would call back into the Equals methods.
                if (ReferenceEquals(other, null))
                {
                    // A null argument is never equal, not even to an empty path.
                    returnToCaller = false;
                }
                else
                {
                    // The same reference returns true at once. Otherwise the two component lists
                    // go to a SequenceEqual overload that takes IsSameAs as the test for each pair
                    // of elements.
                    returnToCaller = ReferenceEquals(this, other) || _components.SequenceEqual(
                        other._components,
                        (p1, p2) => p1.IsSameAs(p2));
                }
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

        /// <summary>
        /// Object-level equality, which == and != reach through the static object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string methodName = "Equals(Object)";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            string[] argumentNames = { nameof(obj) };
            object[] argumentValues = { obj };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            bool returnToCaller;
            try
            {
                if (ReferenceEquals(obj, null))
                {
                    returnToCaller = false;
                }
                else if (ReferenceEquals(this, obj))
                {
                    // The same reference is equal without looking at the components.
                    returnToCaller = true;
                }
                else if (obj.GetType() == typeof(PropertyPath))
                {
                    // The exact type test above means an instance of a class derived from
                    // PropertyPath never reaches this point. Only a plain PropertyPath is cast and
                    // passed to the typed Equals.
                    returnToCaller = Equals((PropertyPath)obj);
                }
                else
                {
                    // Any other type, including one derived from PropertyPath, is unequal unless
                    // it is the same reference.
                    returnToCaller = false;
                }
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

        /// <summary>
        /// Hash built from each component's declaring type and name.
        /// </summary>
        public override int GetHashCode()
        {
            const string methodName = "GetHashCode()";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
            {
                Logger.TraceEnter(methodName, traceLevel, (string[])null, (object[])null);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            int returnToCaller;
            try
            {
                // Each component adds its declaring type's hash times its name's hash times 397,
                // folded in with XOR from a seed of 0; since * binds tighter than ^, this is t ^
                // (a * b * 397). An empty path hashes to 0, and because XOR ignores order, A.B and
                // B.A hash alike. With hashes 2 and 3, one component gives 0 ^ 2382 = 2382, and a
                // second identical one gives 2382 ^ 2382 = 0.
                returnToCaller = _components.Aggregate(
                    0,
                    (t, n) => t ^ n.DeclaringType.GetHashCode() * n.Name.GetHashCode() * 397);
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

        /// <summary>
        /// Value equality operator.
        /// </summary>
        public static bool operator ==(PropertyPath left, PropertyPath right)
        {
            const string methodName = "op_Equality(PropertyPath, PropertyPath)";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            string[] argumentNames = { nameof(left), nameof(right) };
            object[] argumentValues = { left, right };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            bool returnToCaller;
            try
            {
                // With two arguments this binds to the static object.Equals(object, object). That
                // method returns true for the same reference or for two nulls and false when only
                // one side is null; otherwise it calls the Equals(object) override. So null ==
                // null is true, and == never calls itself.
                returnToCaller = Equals(left, right);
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

        public static bool operator !=(PropertyPath left, PropertyPath right)
        {
            const string methodName = "op_Inequality(PropertyPath, PropertyPath)";

            Tuple<string, string>[] traceLevel = { Tuple.Create("traceLevel", "5") };
            string[] argumentNames = { nameof(left), nameof(right) };
            object[] argumentValues = { left, right };

            long elapsedMilliseconds = 0;
            if (Logger.ShouldTrace(methodName, traceLevel, argumentNames, argumentValues))
            {
                Logger.TraceEnter(methodName, traceLevel, argumentNames, argumentValues);
                elapsedMilliseconds = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            bool returnToCaller;
            try
            {
                // The negation of the same static object.Equals call that == uses, so the two
                // operators never disagree.
                returnToCaller = !Equals(left, right);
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

        /// <summary>
        /// Enumerates the list directly, without tracing. As an explicit implementation it is
        /// reached only through the interface, which is how foreach and LINQ get it.
        /// </summary>
        IEnumerator<PropertyInfo> IEnumerable<PropertyInfo>.GetEnumerator() => _components.GetEnumerator();

        /// <summary>
        /// Non-generic form, returning the same list enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _components.GetEnumerator();

        /// <summary>
        /// Runs once, before the type is first used.
        /// </summary>
        static PropertyPath()
        {
            // This must stay first, because the private constructor below calls
            // Logger.ShouldTrace. A null Logger there would throw NullReferenceException and fail
            // type initialization.
            Logger = LogManagerAdapter.GetLogger(typeof(PropertyPath));

            // Built here once so that Empty always returns this one shared instance.
            EmptyPath = new PropertyPath();
        }
    }
}
