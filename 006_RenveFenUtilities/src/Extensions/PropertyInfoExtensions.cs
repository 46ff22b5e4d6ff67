using System.Reflection;

namespace RenveFen.Utilities.Extensions
{
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// True when both describe the same property: same declaring type and name, whatever type
        /// each was reflected from.
        /// </summary>
        public static bool IsSameAs(this PropertyInfo propertyInfo, PropertyInfo other)
        {
            if (ReferenceEquals(propertyInfo, other))
                return true;
            if (propertyInfo == null || other == null)
                return false;
            return propertyInfo.DeclaringType == other.DeclaringType && propertyInfo.Name == other.Name;
        }
    }
}
