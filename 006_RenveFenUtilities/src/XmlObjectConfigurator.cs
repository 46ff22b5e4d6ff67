/*
 * Records XML mapping rules on an XmlObject through chained calls. Each call resolves a member
 * from a lambda, then stores its name in the instance's NameMap or SubObjects. Each call returns
 * the same configurator, so calls can be chained.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
namespace RenveFen.Utilities
{

	public class XmlObjectConfigurator<T> where T : XmlObject
	{

		private readonly T _instance;

		internal XmlObjectConfigurator(T instance)
		{
			_instance = instance;
		}

		public XmlObjectConfigurator<T> MapMember<T2>(Expression<Func<T, T2>> expression, string xmlElementName)
		{
			// The property lookup comes first; the field lookup runs only when it yields null.
			MemberInfo memberInfo = (MemberInfo)ReflectionHelpers.GetPropertyInfoFromExpression(expression) ?? ReflectionHelpers.GetFieldInfoFromExpression(expression);
			_instance.NameMap[xmlElementName] = memberInfo.Name;
			return this;
		}

		public XmlObjectConfigurator<T> MapSubObject<T2>(Expression<Func<T, T2>> expression)
		{
			MemberInfo memberInfo = (MemberInfo)ReflectionHelpers.GetPropertyInfoFromExpression(expression) ?? ReflectionHelpers.GetFieldInfoFromExpression(expression);
			// Any member that is not a field is cast to PropertyInfo, so the check below uses the
			// member's declared type.
			Type type = (memberInfo as FieldInfo)?.FieldType ?? ((PropertyInfo)memberInfo).PropertyType;
			if (type.GetInterface("IXmlObject") == null)
			{
				throw new InvalidOperationException("Only sub-objects implementing IXmlObject can be serialised");
			}

			// Only the member name is stored; its type is checked here and not kept.
			_instance.SubObjects.Add(memberInfo.Name);
			return this;
		}
	}
}
