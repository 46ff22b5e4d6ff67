using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Objects;

namespace RenveFen.Utilities.Extensions
{
    /// <summary>
    ///     Extension methods for handling expressions generically
    /// </summary>
    /// <seealso cref="System.Linq.Expressions.Expression" />
    /// <seealso cref="System.Linq.Expressions.Expression" />
    public static class ExpressionExtensions
    {
        #region ExpressionExtensions Class

        #region PROPERTIES

        /// <summary>
        ///     The non public static field accessors
        /// </summary>
        public static ConcurrentDictionary<Type, ConcurrentDictionary<string, Func<object>>>
            nonPublicStaticFieldAccessors =
                new ConcurrentDictionary<Type, ConcurrentDictionary<string, Func<object>>>();

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Func<TInstance, TReturn> GetNonPublicMethodFunc<TInstance, TReturn>(string methodName)
            where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Func<TInstance, TReturn>>(methodName,
                new List<Type>());
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Func<TInstance, T1, TReturn> GetNonPublicMethodFunc<TInstance, T1, TReturn>(string methodName)
            where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Func<TInstance, T1, TReturn>>(methodName,
                new List<Type> {typeof (T1)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Func<TInstance, T1, T2, TReturn> GetNonPublicMethodFunc<TInstance, T1, T2, TReturn>(
            string methodName) where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Func<TInstance, T1, T2, TReturn>>(methodName,
                new List<Type> {typeof (T1), typeof (T2)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="T3">The type of the 3.</typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Func<TInstance, T1, T2, T3, TReturn> GetNonPublicMethodFunc<TInstance, T1, T2, T3, TReturn>(
            string methodName) where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Func<TInstance, T1, T2, T3, TReturn>>(methodName,
                new List<Type> {typeof (T1), typeof (T2), typeof (T3)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="T3">The type of the 3.</typeparam>
        /// <typeparam name="T4">The type of the 4.</typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Func<TInstance, T1, T2, T3, T4, TReturn> GetNonPublicMethodFunc<TInstance, T1, T2, T3, T4,
            TReturn>(string methodName) where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Func<TInstance, T1, T2, T3, T4, TReturn>>(methodName,
                new List<Type> {typeof (T1), typeof (T2), typeof (T3), typeof (T4)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="T3">The type of the 3.</typeparam>
        /// <typeparam name="T4">The type of the 4.</typeparam>
        /// <typeparam name="T5">The type of the 5.</typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Func<TInstance, T1, T2, T3, T4, T5, TReturn> GetNonPublicMethodFunc<TInstance, T1, T2, T3, T4,
            T5, TReturn>(string methodName) where TInstance : class
        {
            return
                GetNonPublicMethodAccessorCore<TInstance, Func<TInstance, T1, T2, T3, T4, T5, TReturn>>(methodName,
                    new List<Type> {typeof (T1), typeof (T2), typeof (T3), typeof (T4), typeof (T5)});
        }

        /// <summary>
        /// Builds a compiled delegate that calls a non-public, parameterless instance method on
        /// TInstance and discards its result.
        /// </summary>
        public static Action<TInstance> GetNonPublicMethodAction<TInstance>(string methodName) where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Action<TInstance>>(methodName,
                new List<Type>());
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Action<TInstance, T1> GetNonPublicMethodAction<TInstance, T1>(string methodName)
            where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Action<TInstance, T1>>(methodName,
                new List<Type> {typeof (T1)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Action<TInstance, T1, T2> GetNonPublicMethodAction<TInstance, T1, T2>(string methodName)
            where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Action<TInstance, T1, T2>>(methodName,
                new List<Type> {typeof (T1), typeof (T2)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="T3">The type of the 3.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Action<TInstance, T1, T2, T3> GetNonPublicMethodAction<TInstance, T1, T2, T3>(string methodName)
            where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Action<TInstance, T1, T2, T3>>(methodName,
                new List<Type> {typeof (T1), typeof (T2), typeof (T3)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="T3">The type of the 3.</typeparam>
        /// <typeparam name="T4">The type of the 4.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Action<TInstance, T1, T2, T3, T4> GetNonPublicMethodAction<TInstance, T1, T2, T3, T4>(
            string methodName) where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Action<TInstance, T1, T2, T3, T4>>(methodName,
                new List<Type> {typeof (T1), typeof (T2), typeof (T3), typeof (T4)});
        }

        /// <summary>
        ///     Gets the non public method function.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <typeparam name="T3">The type of the 3.</typeparam>
        /// <typeparam name="T4">The type of the 4.</typeparam>
        /// <typeparam name="T5">The type of the 5.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        public static Action<TInstance, T1, T2, T3, T4, T5> GetNonPublicMethodAction<TInstance, T1, T2, T3, T4, T5>(
            string methodName) where TInstance : class
        {
            return GetNonPublicMethodAccessorCore<TInstance, Action<TInstance, T1, T2, T3, T4, T5>>(methodName,
                new List<Type> {typeof (T1), typeof (T2), typeof (T3), typeof (T4), typeof (T5)});
        }

        /// <summary>
        ///     Gets the non public method accessor core.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TReturn">The type of the return.</typeparam>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="parameterTypes">The parameter types.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        private static TReturn GetNonPublicMethodAccessorCore<T, TReturn>(string methodName,
            IEnumerable<Type> parameterTypes) where T : class
        {
            // The list is materialised once so it can be enumerated twice below, once for the
            // method lookup and once to build the parameters.
            parameterTypes = parameterTypes.ToList();
            // The lookup needs the exact parameter types in order; only instance methods are
            // found, and a public method of the same name is not found because only non-public
            // members are searched.
            MethodInfo memberInfo = typeof (T).GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                parameterTypes.ToArray(), null);
            if (memberInfo == null)
            {
                // The exception names only the method, not the parameter types, so an overload
                // mismatch reports the same way as a missing method.
                throw new ArgumentException("Method " + methodName + " not found");
            }
            ParameterExpression instanceParameterExpression = Expression.Parameter(typeof (T), "instance");

            // Parameter names arg0, arg1 and so on are for readability only; the position in the
            // list is what binds each argument to the call.
            List<ParameterExpression> parameterExpressions =
                parameterTypes.Select((x, i) => Expression.Parameter((x), string.Format("arg{0}", i))).ToList();

            MethodCallExpression methodCallExpression = Expression.Call(instanceParameterExpression, memberInfo,
                parameterExpressions);

            // TReturn must be a delegate type whose parameters and return match the method;
            // otherwise Expression.Lambda throws when the accessor is built.
            return
                Expression.Lambda<TReturn>(
                        methodCallExpression,
                        new[] {instanceParameterExpression}.Concat(parameterExpressions).ToArray())
                    .Compile();
        }

        /// <summary>
        ///     Gets the non public static field accessor.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TReturnType">The type of the return type.</typeparam>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static Func<TReturnType> GetNonPublicStaticFieldAccessor<T, TReturnType>(string fieldName)
            where T : class
        {
            // The name lookup ignores case, so two static fields whose names differ only by case
            // can make the match ambiguous.
            FieldInfo memberInfo = typeof (T).GetField(fieldName,
                BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.Static);
            if (memberInfo == null)
            {
                throw new ArgumentException("Field " + fieldName + " not found");
            }
            // A null target makes this a static member access.
            MemberExpression memberExpression = Expression.MakeMemberAccess(null, memberInfo);

            return
                (Func<TReturnType>)
                    Expression.Lambda(
                            typeof (Func<TReturnType>),
                            memberExpression
                        )
                        .Compile();
        }

        /// <summary>
        ///     Gets the field accessor.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TReturnType">The type of the return type.</typeparam>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public static Func<T, TReturnType> GetFieldAccessor<T, TReturnType>(string fieldName) where T : class
        {
            var parameterExpression = Expression.Parameter(typeof (T), "arg");

            // Expression.Field also finds non-public fields and throws ArgumentException when no
            // field of that name exists on T.
            MemberExpression member = Expression.Field(parameterExpression, fieldName);

            return (Func<T, TReturnType>) Expression.Lambda(
                    typeof (Func<T, TReturnType>),
                    member,
                    parameterExpression
                )
                .Compile();
        }

        /// <summary>
        ///     Gets the property accessor.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TReturnType">The type of the return type.</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static Func<T, TReturnType> GetPropertyAccessor<T, TReturnType>(string propertyName) where T : class
        {
            var parameterExpression = Expression.Parameter(typeof (T), "arg");

            // The property must exist on T and have a getter; TReturnType must match its type, or
            // building the lambda throws.
            MemberExpression member = Expression.Property(parameterExpression, propertyName);

            return (Func<T, TReturnType>) Expression.Lambda(
                    typeof (Func<T, TReturnType>),
                    member,
                    parameterExpression
                )
                .Compile();
        }

        /// <summary>
        ///     Gets the set property accessor.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TValueType">The type of the value type.</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static Action<T, TValueType> GetSetPropertyAccessor<T, TValueType>(string propertyName) where T : class
        {
            var parameterExpression = Expression.Parameter(typeof (T), "arg");

            ParameterExpression valueExpression = Expression.Parameter(typeof (TValueType), "value");

            // Assigning requires a writable property whose type matches TValueType; otherwise
            // building the expression throws. Each call compiles a fresh delegate, so callers
            // should keep the result.
            Action<T, TValueType> expression = (Action<T, TValueType>) Expression
                .Lambda<Action<T, TValueType>>(
                    Expression.Assign(
                        Expression.Property(parameterExpression, propertyName),
                        valueExpression
                    ),
                    parameterExpression,
                    valueExpression
                )
                .Compile();

            return expression;
        }

        /// <summary>
        ///     Converts to property path.
        /// </summary>
        /// <param name="propertyAccessExpression">The property access expression.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException"></exception>
        public static IEnumerable<PropertyPath> GetSimplePropertyAccessList(
            this LambdaExpression propertyAccessExpression)
        {
            // A null match throws, with the expression text as the message, so callers always get
            // a non-empty list or an exception.
            return
                propertyAccessExpression.MatchPropertyAccessList(
                    (p, e) => MatchSimplePropertyAccess(e, p)) ??
                throw new InvalidOperationException(propertyAccessExpression.ToString());
        }

        /// <summary>
        ///     Converts to property path.
        /// </summary>
        /// <param name="lambdaExpression">The lambda expression.</param>
        /// <param name="propertyMatcher">The property matcher.</param>
        /// <returns></returns>
        private static IEnumerable<PropertyPath> MatchPropertyAccessList(
            this LambdaExpression lambdaExpression,
            Func<Expression, Expression, PropertyPath> propertyMatcher)
        {
            if (RemoveConvert(lambdaExpression.Body) is NewExpression newExpression)
            {
                // Single throws if the lambda does not have exactly one parameter.
                ParameterExpression parameterExpression = lambdaExpression.Parameters.Single();
                var propertyPaths =
                    newExpression.Arguments.Select(a => propertyMatcher(a, parameterExpression))
                        .Where(p => p != null)
                        .ToList();
                // Every argument of the anonymous-type constructor must be a valid property
                // access; if even one is not, the code falls through and tries to match the whole
                // body as a single access, which fails for a new expression and returns null.
                if (propertyPaths.Count() == newExpression.Arguments.Count)
                {
                    // If the anonymous type renames a member, for example new { N = x.Name }, the
                    // list is rejected with null rather than returned.
                    if (HasDefaultMembersOnly(newExpression, propertyPaths))
                    {
                        return propertyPaths;
                    }
                    return null;
                }
            }
            PropertyPath newPropertyPath =
                propertyMatcher(lambdaExpression.Body, lambdaExpression.Parameters.Single());
            if (newPropertyPath != null)
            {
                return new List<PropertyPath> {newPropertyPath};
            }
            // Not a valid expression
            return null;
        }

        /// <summary>
        ///     Matches the simple property access.
        /// </summary>
        /// <param name="parameterExpression">The parameter expression.</param>
        /// <param name="propertyAccessExpression">The property access expression.</param>
        /// <returns></returns>
        private static PropertyPath MatchSimplePropertyAccess(
            this Expression parameterExpression,
            Expression propertyAccessExpression)
        {
            PropertyPath propertyPath = parameterExpression.MatchPropertyAccess(propertyAccessExpression);
            // Only single-level accesses count as simple, so x => x.Name matches while x =>
            // x.Address.City is rejected.
            if (propertyPath != null && propertyPath.Count == 1)
            {
                return propertyPath;
            }
            return null;
        }

        /// <summary>
        ///     Matches the property access.
        /// </summary>
        /// <param name="parameterExpression">The parameter expression.</param>
        /// <param name="propertyAccessExpression">The property access expression.</param>
        /// <returns></returns>
        private static PropertyPath MatchPropertyAccess(
            this Expression parameterExpression,
            Expression propertyAccessExpression)
        {
            var properties = new List<PropertyInfo>();
            do
            {
                // Each pass strips one member access and moves one level toward the lambda
                // parameter. For x => x.Address.City the first pass records City, the second
                // records Address, and the loop stops once the remaining expression is the
                // parameter x.
                var memberExpression = RemoveConvert(propertyAccessExpression) as MemberExpression;
                if (memberExpression == null)
                {
                    // Any node other than a property access in the chain, such as a field, a
                    // method call or an indexer, makes the whole match fail.
                    return null;
                }
                var propertyInfo = memberExpression.Member as PropertyInfo;
                if (propertyInfo == null)
                {
                    return null;
                }
                // Inserting at the front keeps the path in source order, outermost property first,
                // even though the walk runs from the innermost access outward.
                properties.Insert(0, propertyInfo);
                propertyAccessExpression = memberExpression.Expression;
            } while (propertyAccessExpression != parameterExpression);
            return new PropertyPath(properties);
        }

        /// <summary>
        ///     Determines whether [has default members only] [the specified new expression].
        /// </summary>
        /// <param name="newExpression">The new expression.</param>
        /// <param name="propertyPaths">The property paths.</param>
        /// <returns>
        ///     <c>true</c> if [has default members only] [the specified new expression]; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasDefaultMembersOnly(
            this NewExpression newExpression,
            IEnumerable<PropertyPath> propertyPaths)
        {
            if (newExpression.Members == null)
            {
                return true;
            }
            // Member i is paired with path i, which relies on the paths staying in argument order;
            // the caller's null filter keeps that order only because it has already checked that
            // no argument was dropped.
            return
                !newExpression.Members.Where(
                        (t, i) =>
                            !string.Equals(t.Name, propertyPaths.ElementAt(i).Last().Name, StringComparison.Ordinal))
                    .Any();
        }

        // If it's a convert, grab the operand of the convert
        private static Expression RemoveConvert(this Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert ||
                   expression.NodeType == ExpressionType.ConvertChecked)
            {
                expression = ((UnaryExpression) expression).Operand;
            }
            return expression;
        }

        /// <summary>
        ///     Sets the property with no event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="control">The control.</param>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ArgumentException">property must be a property expression</exception>
        public static void SetPropertyWithNoEvent<T, TValue>(T control, Expression<Func<T, TValue>> property,
            TValue value)
            where T : Component
        {
            // The body is cast straight to MemberExpression, so a lambda whose body is a
            // conversion or a method call throws InvalidCastException here rather than the
            // ArgumentException below.
            var propertyInfo = ((MemberExpression) property.Body).Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException("property must be a property expression");
            }

            // The event key is looked up as a non-public static field named after the property
            // plus "changed"; the lookup ignores case, so a field such as "TextChanged" matches
            // "Text". If the type has no such field, an ArgumentException is thrown before
            // anything is changed.
            Func<object> changedEvent =
                GetNonPublicStaticFieldAccessor<T, object>(propertyInfo.Name + "changed");
            // The events list is indexed by the key object itself; if no handler is subscribed the
            // delegate is null, and removing then re-adding null leaves the list as it was.
            var eventDelegate = ComponentEventsHelper.Events(control)[changedEvent()];

            // The handler is taken off before the value is set and put back right after, so the
            // property setter raises its changed event with no subscriber attached. If SetValue
            // throws, the handler is still restored.
            ComponentEventsHelper.Events(control).RemoveHandler(changedEvent(), eventDelegate);
            try
            {
                propertyInfo.SetValue(control, value, null);
            }
            finally
            {
                ComponentEventsHelper.Events(control).AddHandler(changedEvent(), eventDelegate);
            }
        }
        
        #endregion METHODS

        #endregion ExpressionExtensions Class
    }
}
