/*
 * Guard helpers that throw when an argument is missing and otherwise return it unchanged, so a
 * caller can check and assign in one expression. The class overload casts to object so the null
 * test ignores any overloaded == operator. NotEmpty rejects null, empty and whitespace strings
 * alike.
 */
using System;
using System.Runtime.CompilerServices;

namespace RenveFen.Utilities
{
    public static class Check
    {
        public static T NotNull<T>(T value, string parameterName) where T : class
        {
            if ((object) value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        public static T? NotNull<T>(T? value, string parameterName) where T : struct
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        public static string NotEmpty(string value, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Argument is null or whitespace [" + parameterName + "]");
            }

            return value;
        }
    }
}
