using System;
using System.Collections.Generic;
using System.Text;

namespace RenveFen.Utilities
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends each item in order through the given append function and returns the builder.
        /// </summary>
        public static StringBuilder AppendSequence<T>(this StringBuilder builder, IEnumerable<T> items, Func<StringBuilder, T, StringBuilder> append)
        {
            if (items == null) return builder;
            foreach (var item in items)
                builder = append(builder, item);
            return builder;
        }

        /// <summary>
        /// Runs the append function only when the condition holds; returns the builder either way.
        /// </summary>
        public static StringBuilder AppendWhen(this StringBuilder builder, Func<bool> condition, Func<StringBuilder, StringBuilder> append)
        {
            return condition() ? append(builder) : builder;
        }

        /// <summary>
        /// Runs the first append function when the condition holds, else the second; returns the result.
        /// </summary>
        public static StringBuilder AppendIfElse(this StringBuilder builder, Func<bool> condition, Func<StringBuilder, StringBuilder> appendIf, Func<StringBuilder, StringBuilder> appendElse)
        {
            return condition() ? appendIf(builder) : appendElse(builder);
        }

        /// <summary>
        /// Appends the formatted text followed by a line terminator.
        /// </summary>
        public static StringBuilder AppendFormattedLine(this StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(format, args).AppendLine();
        }
    }
}
