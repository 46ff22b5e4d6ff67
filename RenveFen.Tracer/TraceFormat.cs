// Part of the RenveFen tracer library: turns trace arguments into names, values, levels and text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace RenveFen.Tracer
{
    /// <summary>Helpers shared by the tracer types to read loosely typed trace arguments.</summary>
    internal static class TraceFormat
    {
        private static readonly Assembly TracerAssembly = typeof(TraceFormat).Assembly;
        private const int MaxValueLength = 500;

        /// <summary>The name of the first method on the stack that is not part of the tracer.</summary>
        public static string CallerName()
        {
            var method = CallerMethod();
            return method == null ? "?" : MethodSignature(method);
        }

        public static Type CallerType() => CallerMethod()?.DeclaringType;

        private static MethodBase CallerMethod()
        {
            var trace = new StackTrace(1, false);
            for (int i = 0; i < trace.FrameCount; i++)
            {
                var method = trace.GetFrame(i)?.GetMethod();
                if (method == null || method.DeclaringType?.Assembly == TracerAssembly) continue;
                // Compiler generated state machines and lambdas: report the method they came from.
                return method;
            }
            return null;
        }

        /// <summary>"Name(Type, Type)", the form the generated call sites use.</summary>
        public static string MethodSignature(MethodBase method)
            => method.Name + "(" + string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name)) + ")";

        /// <summary>Elapsed milliseconds between two <see cref="Stopwatch.GetTimestamp"/> values.</summary>
        public static double ElapsedMilliseconds(long startTimestamp, long endTimestamp)
            => (endTimestamp - startTimestamp) * 1000.0 / Stopwatch.Frequency;

        /// <summary>True for the names that carry a trace level rather than a traced value.</summary>
        public static bool IsLevelName(string name)
            => name != null && (name.Equals("traceLevel", StringComparison.OrdinalIgnoreCase)
                                || name.Equals("tracingLevel", StringComparison.OrdinalIgnoreCase)
                                || name.Equals("level", StringComparison.OrdinalIgnoreCase));

        /// <summary>Reads a trace level from an int, a numeric string or an enum (its numeric value).</summary>
        public static int? ToLevel(object value)
        {
            switch (value)
            {
                case null: return null;
                case int i: return i;
                case string s: return int.TryParse(s, out var parsed) ? parsed : (int?)null;
                case Enum e: return Convert.ToInt32(e);
                case IConvertible c:
                    try { return c.ToInt32(null); } catch { return null; }
                default: return null;
            }
        }

        /// <summary>The trace level named in trace options such as ("traceLevel", "3").</summary>
        public static int? LevelOf(IEnumerable<Tuple<string, string>> options)
        {
            if (options == null) return null;
            foreach (var option in options)
                if (option != null && IsLevelName(option.Item1))
                    return ToLevel(option.Item2);
            return null;
        }

        /// <summary>The level in alternating option names and values ("traceLevel", "1").</summary>
        public static object LevelFromOptions(string[] options)
        {
            for (int i = 0; options != null && i + 1 < options.Length; i += 2)
                if (IsLevelName(options[i])) return ToLevel(options[i + 1]);
            return null;
        }

        /// <summary>
        /// Splits loosely typed trace arguments into named values and a trace level. Name/value pairs
        /// (tuples, key/value pairs, dictionaries), anonymous objects and argument-producing lambdas are
        /// opened up; an entry named traceLevel gives the level; anything else is a positional value.
        /// </summary>
        public static List<KeyValuePair<string, object>> Expand(object[] args, out int? level)
        {
            level = null;
            var list = new List<KeyValuePair<string, object>>();
            if (args != null)
                foreach (var arg in args) Add(list, arg, ref level, 0);
            return list;
        }

        private static void Add(List<KeyValuePair<string, object>> list, object arg, ref int? level, int depth)
        {
            string name; object value;
            if (depth < 3 && TryPair(arg, out name, out value))
            {
                if (IsLevelName(name) && ToLevel(value) is int l) level = l;
                else list.Add(new KeyValuePair<string, object>(name, value));
                return;
            }
            switch (arg)
            {
                case Func<object> producer when depth < 3:
                    Add(list, producer(), ref level, depth + 1);
                    return;
                case IDictionary dictionary when depth < 3:
                    foreach (DictionaryEntry entry in dictionary)
                        Add(list, new KeyValuePair<string, object>(Convert.ToString(entry.Key), entry.Value), ref level, depth + 1);
                    return;
                case object[] array when depth < 3:
                    foreach (var item in array) Add(list, item, ref level, depth + 1);
                    return;
            }
            if (arg is IEnumerable pairs && !(arg is string) && depth < 3 && IsPairSequence(arg.GetType()))
            {
                foreach (var item in pairs) Add(list, item, ref level, depth + 1);
                return;
            }
            if (arg != null && IsAnonymous(arg.GetType()))
            {
                foreach (var property in arg.GetType().GetProperties())
                    Add(list, new KeyValuePair<string, object>(property.Name, property.GetValue(arg)), ref level, depth + 1);
                return;
            }
            list.Add(new KeyValuePair<string, object>("arg" + list.Count, arg));
        }

        private static bool IsPairSequence(Type type)
        {
            var element = type.IsArray ? type.GetElementType()
                : type.GetInterfaces().Concat(new[] { type }).Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    .Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
            return element != null && IsPairType(element);
        }

        private static bool IsPairType(Type type)
        {
            if (!type.IsGenericType) return false;
            var definition = type.GetGenericTypeDefinition();
            return (definition == typeof(Tuple<,>) || definition == typeof(ValueTuple<,>) || definition == typeof(KeyValuePair<,>))
                   && type.GetGenericArguments()[0] == typeof(string);
        }

        /// <summary>Reads a (string name, value) pair from a tuple, value tuple or key/value pair.</summary>
        public static bool TryPair(object arg, out string name, out object value)
        {
            name = null; value = null;
            if (arg is RenveFen.Tracer.Serilog.Adapters.TraceTag tag)
            {
                name = tag.Name;
                value = tag.Value;
                return true;
            }
            if (arg is RenveFen.Tracer.Serilog.Adapters.LogTraceOptions options)
            {
                name = "traceLevel";
                value = (int)options.traceLevel;
                return true;
            }
            if (arg is RenveFen.Tracer.Serilog.Adapters.TraceParameter parameter)
            {
                name = parameter.Name;
                value = parameter.Value;
                return true;
            }
            if (arg == null || !IsPairType(arg.GetType())) return false;
            var type = arg.GetType();
            var definition = type.GetGenericTypeDefinition();
            if (definition == typeof(ValueTuple<,>))
            {
                name = (string)type.GetField("Item1").GetValue(arg);
                value = type.GetField("Item2").GetValue(arg);
            }
            else if (definition == typeof(Tuple<,>))
            {
                name = (string)type.GetProperty("Item1").GetValue(arg);
                value = type.GetProperty("Item2").GetValue(arg);
            }
            else
            {
                name = (string)type.GetProperty("Key").GetValue(arg);
                value = type.GetProperty("Value").GetValue(arg);
            }
            return true;
        }

        /// <summary>A one-value argument list, or an empty one for null (an optional argument not given).</summary>
        public static object[] One(object value) => value == null ? new object[0] : new[] { value };

        public static bool IsAnonymous(Type type)
            => type.Name.Contains("AnonymousType") && type.IsDefined(typeof(CompilerGeneratedAttribute), false);

        /// <summary>Pairs parameter names with values; missing names become arg0, arg1, ...</summary>
        public static List<KeyValuePair<string, object>> Zip(string[] names, object[] values)
        {
            var list = new List<KeyValuePair<string, object>>();
            int count = Math.Max(names?.Length ?? 0, values?.Length ?? 0);
            for (int i = 0; i < count; i++)
                list.Add(new KeyValuePair<string, object>(
                    names != null && i < names.Length ? names[i] ?? "$return" : "arg" + i,
                    values != null && i < values.Length ? values[i] : null));
            return list;
        }

        /// <summary>"name=value, name=value" for a log message.</summary>
        public static string Describe(IEnumerable<KeyValuePair<string, object>> values)
        {
            if (values == null) return string.Empty;
            var text = new StringBuilder();
            foreach (var pair in values)
            {
                if (text.Length > 0) text.Append(", ");
                text.Append(pair.Key).Append('=').Append(Value(pair.Value));
            }
            return text.ToString();
        }

        /// <summary>A short, safe text for a traced value (never throws).</summary>
        public static string Value(object value)
        {
            string text;
            try
            {
                switch (value)
                {
                    case null: text = "null"; break;
                    case string s: text = "\"" + s + "\""; break;
                    case Exception ex: text = ex.GetType().Name + ": " + ex.Message; break;
                    case IEnumerable sequence when !(value is IDictionary):
                        var items = sequence.Cast<object>().Take(11).ToList();
                        text = value.GetType().Name + "[" + string.Join(", ", items.Take(10).Select(i => Value(i)))
                               + (items.Count > 10 ? ", ..." : "") + "]";
                        break;
                    default: text = value.ToString(); break;
                }
            }
            catch (Exception ex)
            {
                text = "<" + value.GetType().Name + ": " + ex.GetType().Name + ">";
            }
            return text != null && text.Length > MaxValueLength ? text.Substring(0, MaxValueLength) + "..." : text;
        }

        /// <summary>The exception among traced values named "$exception", if any.</summary>
        public static Exception FindException(IEnumerable<KeyValuePair<string, object>> values)
            => values?.Select(v => v.Value).OfType<Exception>().FirstOrDefault();
    }
}
