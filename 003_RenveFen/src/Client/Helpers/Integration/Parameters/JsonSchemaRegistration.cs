/*
 * Describes how objects of one class type are read through a JSON schema: for each schema property
 * it builds one data parameter, typed from the property's JSON type. Each parameter shares a
 * single string accessor that takes any object. The schema, the target property name and the
 * parameter list are fixed once the constructor returns.
 */
using RenveFen.Tracer.Serilog.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using NJsonSchema;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration.Parameters;

[LogFlow( TraceLevel.Maximum )]
public class JsonSchemaRegistration<TType> : IJsonSchemaRegistration where TType : class
{
	public Func<object, string> DataAccessor => myDataAccessor;
	public Type                 TargetType   => typeof( TType );

	public JsonSchemaRegistration( JsonSchema schema, Func<TType, string> dataAccessor, string targetProperty )
	{
		// The accessor casts with "as", so an object that is not a TType reaches the typed
		// delegate as null instead of throwing here.
		myDataAccessor = o => dataAccessor.Invoke( o as TType );
		mySchema       = schema;
		myTargetProperty = targetProperty;
		// This must run after the accessor is assigned, because DataAccessor reads that field.
		// ToList evaluates the mapping now, so a property with an unsupported JSON type makes the
		// constructor throw.
		myAvailableDataParameters = Enumerable.Select(
			schema.Properties,
			x => new GenericJsonDataParameter(
				x.Key,
				typeof( TType ),
				ConvertJsonType( x.Value.Type ),
				DataAccessor
			)
		).ToList().AsReadOnly();
	}

	public JsonSchema Schema => mySchema;

	public string TargetProperty => myTargetProperty;

	public IReadOnlyCollection<GenericJsonDataParameter> AvailableDataParameters => myAvailableDataParameters;

	private static Type ConvertJsonType( JsonObjectType jsonType )
	{
		// Integer maps to int and Number maps to decimal. The listed structural types throw
		// ArgumentException. Any other value, including combined flag values, throws
		// ArgumentOutOfRangeException.
		switch( jsonType )
		{
			case JsonObjectType.Boolean:
				return typeof( bool );

			case JsonObjectType.Integer:
				return typeof( int );

			case JsonObjectType.Number:
				return typeof( decimal );

			case JsonObjectType.String:
				return typeof( string );

			case JsonObjectType.None:
			case JsonObjectType.Array:
			case JsonObjectType.Object:
			case JsonObjectType.Null:
			case JsonObjectType.File:
				throw new ArgumentException( $"Cannot process json type [{jsonType}]" );

			default:
				throw new ArgumentOutOfRangeException( nameof( jsonType ), jsonType, null );
		}
	}

	private readonly Func<object, string>                myDataAccessor;
	private readonly JsonSchema                          mySchema;
	private readonly string                              myTargetProperty;
	private readonly IReadOnlyCollection<GenericJsonDataParameter> myAvailableDataParameters;
	
	private static LoggerAdapter Logger = LogManagerAdapter.GetLogger( typeof( JsonSchemaRegistration<TType> ) );
}
