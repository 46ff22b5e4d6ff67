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
    }
}
