using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Base of the class-based enumerations: each member is a public static field of the derived
    /// class holding an instance with its own Value.
    /// </summary>
    public abstract class Enumeration : IComparable
    {
        protected Enumeration(int value)
        {
            Value = value;
        }

        public int Value { get; }

        /// <summary>
        /// All members of T: the public static fields declared on T whose value is a T, in
        /// declaration order. Reading a field runs T's static constructor first.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : Enumeration
        {
            return typeof(T)
                .GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(field => typeof(T).IsAssignableFrom(field.FieldType))
                .Select(field => field.GetValue(null))
                .OfType<T>()
                .ToList();
        }

        public override bool Equals(object obj)
        {
            return obj is Enumeration other && other.GetType() == GetType() && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public int CompareTo(object other)
        {
            return Value.CompareTo(((Enumeration)other).Value);
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>
    /// Class-based enumeration whose members also carry a display name.
    /// </summary>
    public abstract class EnumerationWithDisplayName : Enumeration
    {
        protected EnumerationWithDisplayName(int value, string displayName) : base(value)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
