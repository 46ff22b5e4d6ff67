namespace RenveFen.Utilities
{
	using System;
	using System.Linq.Expressions;
	using System.Reflection;
	using RenveFen.Tracer.Serilog.Adapters;
	
	/// <summary>Provides methods for getting info from Member Expressions</summary>
	public static class ReflectionHelpers
	{
		/// <summary>This is required in order to bypass exceptionFromGetProperty when accessing the reflection properties in obfuscated .dlls in the client machine. More info at http://stackoverflow.com/questions/21685751/c-sharp-reflection-getaccessors-of-an-expression-fails-when-assembly-is-obfusc</summary>
		///<param name="expression">As part of the Dependency Injection container referer, this parameter must bring a class with the Class.Property reference.</param>
		///<param name="unwrapObjectConvert">Whether to unwrap objects</param>
		///<returns> The PropertyInfo of the given expression.</returns>
		public static PropertyInfo GetPropertyInfo<T1, T2>(this Expression<Func<T1, T2>> expression, bool unwrapObjectConvert = true)
		{
			// Throws rather than returning null when the expression points to a field, so callers
			// always get a usable PropertyInfo. The unwrapObjectConvert argument is not passed on,
			// so the default of true always applies here.
			return (GetMemberInfoFromExpression(expression) as PropertyInfo) ?? throw new ArgumentException("Member is not a property.");
		}

		/// <summary>This is required in order to bypass exceptionFromGetProperty when accessing the reflection properties in obfuscated .dlls in the client machine. More info at http://stackoverflow.com/questions/21685751/c-sharp-reflection-getaccessors-of-an-expression-fails-when-assembly-is-obfusc</summary>
		///<param name="expression">expression to retrieve info from</param>
		///<param name="unwrapObjectConvert">should unwrap object</param>
		///<returns> The MemberInfo of the given expression.</returns>
		public static MemberInfo GetMemberInfoFromExpression<T1, T2>(Expression<Func<T1, T2>> expression, bool unwrapObjectConvert = true)
		{
			// The loop walks down from the lambda to its member access one node at a time. Each
			// pass either moves expr one level deeper, returns, or throws, so it always ends.
			var expr = expression as Expression;

			while (true)
			{
				switch (expr)
				{
					case LambdaExpression lambda when lambda.Body is MemberExpression:
						expr = lambda.Body;
						continue;
					// A lambda typed to return object boxes value-type members, as in x =>
					// (object)x.Id, which wraps the member in a Convert node. Only that one
					// Convert to object is stripped, and only when unwrapping is enabled. Any
					// other unary node is rejected.
					case LambdaExpression lambda when lambda.Body is UnaryExpression unary:
						if (unary.NodeType != ExpressionType.Convert || !(unary.Type == typeof(object) && unwrapObjectConvert))
							throw new ArgumentException(string.Format("Expression {0} refers to a method that cannot be unwrapped.", expression));
						// The operand is usually the MemberExpression itself, which the next pass
						// matches directly.
						expr = unary.Operand;
						continue;
					// Any other lambda body, such as a method call or constant, has no member to
					// report.
					case LambdaExpression _:
						throw new ArgumentException(string.Format("Expression {0} refers to a method .", expression));
					case MemberExpression memberExpression:
						{
							// The member is read straight from the expression tree rather than
							// looked up by name. This keeps working even when member names have
							// been renamed in the built assembly.
							var member = memberExpression.Member;
							switch (member)
							{
								case PropertyInfo property:
									return property;
								case FieldInfo field:
									return field;
								default:
									throw new ArgumentException("Unknown member type.");
							}
						}
					default:
						throw new ArgumentException(string.Format("Expression {0} refers to a method .", expression));
				}
			}
		}

		/// <summary>The property the expression's body reads, or null when it is not a property access.</summary>
		///<param name="expression">used to retrieve Property Info</param>
		///<returns> The PropertyInfo of the given expression, or null.</returns>
		public static PropertyInfo GetPropertyInfoFromExpression<T1, T2>(Expression<Func<T1, T2>> expression)
		{
			return ((expression.Body as MemberExpression)?.Member as PropertyInfo);
		}

		/// <summary>This is required in order to bypass exceptionFromGetProperty when accessing the reflection properties in obfuscated .dlls in the client machine. More info at http://stackoverflow.com/questions/21685751/c-sharp-reflection-getaccessors-of-an-expression-fails-when-assembly-is-obfusc</summary>
		///<param name="expression">used to retrieve Field Info</param>
		///<returns> The FieldInfo of the given property.</returns>
		public static FieldInfo GetFieldInfoFromExpression<T1, T2>(Expression<Func<T1, T2>> expression)
		{
			// Never throws: returns null when the body is not a member access or the member is a
			// property. A Convert-wrapped body is not unwrapped here.
			return ((expression.Body as MemberExpression)?.Member as FieldInfo);
		}
	}
}
