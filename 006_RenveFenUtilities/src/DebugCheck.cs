namespace RenveFen.Utilities
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>Class DebugCheck.</summary>
    public static class DebugCheck
    {
        /// <summary>Checks for not enabled or disabled.</summary>
        /// <typeparam name="T">Type parameter.</typeparam>
        /// <param name="value">The value.</param>
        [Conditional("DEBUG")]
        public static void NotNull<T>(T value)
            where T : class
        {
        }

        /// <summary>Checks for not enabled or disabled.</summary>
        /// <typeparam name="T">Type parameter.</typeparam>
        /// <param name="value">The value.</param>
        [Conditional("DEBUG")]
        public static void NotNull<T>(T? value)
            where T : struct
        {
        }

        /// <summary>Checks for not enabled or disabled.</summary>
        /// <typeparam name="T">Type parameter.</typeparam>
        /// <typeparam name="TItem">Type parameter.</typeparam>
        /// <param name="value">Description.</param>
        [Conditional("DEBUG")]
        public static void NotNullOrEmpty<T, TItem>(T value)
            where T : IEnumerable<TItem>
        {
        }

        /// <summary>Checks for not enabled or disabled.</summary>
        /// <typeparam name="T">Type parameter.</typeparam>
        /// <param name="value">Description.</param>
        [Conditional("DEBUG")]
        public static void NotNullOrEmpty<T>(T value)
            where T : IList
        {
        }

        /// <summary>Checks for not enabled or disabled.</summary>
        /// <param name="value">The value.</param>
        [Conditional("DEBUG")]
        public static void NotEmpty(string value)
        {
        }
    }
}
