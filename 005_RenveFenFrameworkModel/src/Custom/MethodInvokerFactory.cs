using System;
using System.Linq.Expressions;
using System.Reflection;

namespace RenveFen.Core.API.Diagnostics
{
    /// <summary>
    /// Builds compiled delegates for members that callers cannot reach directly, such as a property
    /// with a private setter.
    /// </summary>
    public static class MethodInvokerFactory
    {
        /// <summary>
        /// A delegate that sets the named instance property of <typeparamref name="TTarget"/>,
        /// whatever the setter's accessibility.
        /// </summary>
        public static Action<TTarget, TValue> CreatePropertySetter<TTarget, TValue>(string propertyName)
        {
            var property = typeof(TTarget).GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentException($"{typeof(TTarget).Name} has no property {propertyName}.", nameof(propertyName));
            var setter = property.GetSetMethod(nonPublic: true)
                ?? throw new ArgumentException($"{typeof(TTarget).Name}.{propertyName} has no setter.", nameof(propertyName));
            var target = Expression.Parameter(typeof(TTarget), "target");
            var value = Expression.Parameter(typeof(TValue), "value");
            var call = Expression.Call(target, setter, Expression.Convert(value, property.PropertyType));
            return Expression.Lambda<Action<TTarget, TValue>>(call, target, value).Compile();
        }
    }
}
