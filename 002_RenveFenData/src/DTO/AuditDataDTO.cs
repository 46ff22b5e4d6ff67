/*
 * Configures Json.NET for audit objects: properties with any setter, private ones included, become
 * writable, ValidationResults is skipped both ways, and PrimaryKeyValues is named PrimaryKey in
 * JSON.
 */
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace RenveFen.Data.DTO
{
	public class AuditDataChange
	{
		/// <summary>
		/// These private setters can be filled on deserialization through
		/// AuditDataContractResolver, which makes them writable.
		/// </summary>
		public string ColumnName { get; private set; }
		public string OriginalValue { get; private set; }
		public string NewValue { get; private set; }
		
	}

	
	public class AuditDataContractResolver : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member,
														Newtonsoft.Json.MemberSerialization memberSerialization)
		{
			var jProperty = MakeWriteable(base.CreateProperty(member, memberSerialization), member);

			if (jProperty.PropertyName == "ValidationResults")
			{
				jProperty.ShouldDeserialize = (o) => false;

				jProperty.ShouldSerialize = (o) => false;
			}

			if (jProperty.PropertyName == "PrimaryKeyValues")
				jProperty.PropertyName = "PrimaryKey";
			return jProperty;
		}

		static private bool IsPropertyWithSetter(MemberInfo member)
		{
			// Yields false for fields and getter-only properties.
			return (member as PropertyInfo)?.SetMethod != null;
		}

		static private JsonProperty MakeWriteable(JsonProperty jProperty, MemberInfo member)
		{
			if (!jProperty.Writable)
				jProperty.Writable = IsPropertyWithSetter(member);
			
			return jProperty;
		}
	}

}
