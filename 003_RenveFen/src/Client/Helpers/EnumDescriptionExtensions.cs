using System;
using System.ComponentModel;
using System.Reflection;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// The text an enum member shows to the user: its [Description] when it has one (e.g. "Microsoft Entra ID"),
    /// else the member name.
    /// </summary>
    public static class EnumDescriptionExtensions
    {
        public static string GetEnumDescription(this Enum value)
        {
            if (value == null)
                return string.Empty;
            var name = value.ToString();
            var field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            var description = field?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? name;
        }
    }
}
