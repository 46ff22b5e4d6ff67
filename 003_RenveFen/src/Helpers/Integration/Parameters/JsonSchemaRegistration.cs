/*
 * Wraps a JSON schema together with a typed accessor that turns a TType instance into a string,
 * and exposes the schema's properties as data parameters. The constructor turns the typed accessor
 * into an object-taking one. It then walks every schema property, maps its JSON type to a CLR type
 * through ConvertJsonType and builds one GenericJsonDataParameter per property, all sharing that
 * one accessor. Every member runs its body inside the same trace pattern: Log.ShouldTrace gates a
 * TraceEnter with a Stopwatch timestamp, and a matching TraceLeave records either the return value
 * or the exception before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NJsonSchema;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers.Integration.Parameters
{
	public class JsonSchemaRegistration<TType> : IJsonSchemaRegistration
		where TType : class
	{
		/// <summary>
		/// Object-typed wrapper around the caller's typed accessor, built in the constructor and
		/// handed to every data parameter, so they all share one delegate instance.
		/// </summary>
		private readonly Func<object, string> _dataAccessor;
		private readonly JsonSchema _schema;
		private readonly string _targetProperty;
		/// <summary>
		/// Built once in the constructor with one entry per schema property, in the order
		/// schema.Properties enumerates them.
		/// </summary>
		private readonly IReadOnlyCollection<GenericJsonDataParameter> _availableDataParameters;
		/// <summary>
		/// A static field exists once per constructed generic type, so each distinct TType has its
		/// own logger, requested for that closed type.
		/// </summary>
		private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(JsonSchemaRegistration<TType>));
		/// <summary>
		/// Returns the wrapper, not the typed delegate passed in, so callers can pass any object;
		/// one that is not a TType reaches the typed accessor as null because of the as cast.
		/// </summary>
		public Func<object, string> DataAccessor
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				// Stays 0 when the enter check declines, so if the later leave check is allowed,
				// TraceLeave receives 0 as its start time.
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_DataAccessor()", array, null, null))
				{
					Log.TraceEnter("get_DataAccessor()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				Func<object, string> result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _dataAccessor;
				}
				catch (Exception ex)
				{
					// On failure the exception is passed to the trace under the name $exception,
					// and the bare throw below rethrows it with its original stack trace.
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_DataAccessor()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_DataAccessor()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				// On success the returned value goes to TraceLeave with a null name, in the slot
				// the failure path uses for $exception.
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_DataAccessor()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_DataAccessor()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// The closed generic argument, which is also the type given to every data parameter built
		/// in the constructor.
		/// </summary>
		public Type TargetType
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_TargetType()", array, null, null))
				{
					Log.TraceEnter("get_TargetType()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				Type result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = typeof(TType);
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_TargetType()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_TargetType()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_TargetType()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_TargetType()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// schema must not be null, because its Properties are read right away; a null dataAccessor
		/// is accepted here and only fails when the wrapper is first invoked.
		/// </summary>
		public JsonSchemaRegistration(JsonSchema schema, Func<TType, string> dataAccessor, string targetProperty)
		{
			string[] array = new string[3] { "schema", "dataAccessor", "targetProperty" };
			object[] array2 = new object[3] { schema, dataAccessor, targetProperty };
			Tuple<string, string>[] array3 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			long logEnterTicks = default(long);
			if (Log.ShouldTrace(".ctor(JsonSchema, Func`2, String)", array3, array, array2))
			{
				Log.TraceEnter(".ctor(JsonSchema, Func`2, String)", array3, array, array2);
				logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				_schema = schema;
				_targetProperty = targetProperty;
				// Must be assigned before the query below: the query reads DataAccessor and ToList
				// runs it at once, so assigning this later would give every parameter a null
				// accessor.
				_dataAccessor = (object o) => dataAccessor(o as TType);
				// ToList evaluates eagerly, so any property whose JSON type ConvertJsonType
				// rejects makes this constructor throw. Example: properties age (integer) and name
				// (string) yield two parameters typed int and string; adding an array property
				// makes construction fail with ArgumentException.
				_availableDataParameters = (from x in schema.Properties
					select new GenericJsonDataParameter(x.Key, typeof(TType), ConvertJsonType(x.Value.Type), DataAccessor)).ToList().AsReadOnly();
			}
			catch (Exception ex)
			{
				string[] args = new string[1] { "$exception" };
				object[] values = new object[1] { ex };
				array3 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace(".ctor(JsonSchema, Func`2, String)", array3, args, values))
				{
					Log.TraceLeave(".ctor(JsonSchema, Func`2, String)", array3, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), args, values);
				}
				throw;
			}
			array3 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			if (Log.ShouldTrace(".ctor(JsonSchema, Func`2, String)", array3, null, null))
			{
				Log.TraceLeave(".ctor(JsonSchema, Func`2, String)", array3, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
		public JsonSchema Schema
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_Schema()", array, null, null))
				{
					Log.TraceEnter("get_Schema()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				JsonSchema result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _schema;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_Schema()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_Schema()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_Schema()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_Schema()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// Stored exactly as passed in; this class never checks it against the schema's property
		/// names or uses it itself.
		/// </summary>
		public string TargetProperty
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_TargetProperty()", array, null, null))
				{
					Log.TraceEnter("get_TargetProperty()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _targetProperty;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_TargetProperty()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_TargetProperty()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_TargetProperty()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_TargetProperty()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// Returns the same read-only list on every call; because it was copied with ToList, adding
		/// or removing schema properties after construction does not change it.
		/// </summary>
		public IReadOnlyCollection<GenericJsonDataParameter> AvailableDataParameters
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_AvailableDataParameters()", array, null, null))
				{
					Log.TraceEnter("get_AvailableDataParameters()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				IReadOnlyCollection<GenericJsonDataParameter> result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _availableDataParameters;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_AvailableDataParameters()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_AvailableDataParameters()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_AvailableDataParameters()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_AvailableDataParameters()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// Maps a JSON property type to the CLR type of a data parameter: Boolean to bool, Integer
		/// to int, Number to decimal and String to string.
		/// </summary>
		private static Type ConvertJsonType(JsonObjectType jsonType)
		{
			long logEnterTicks = default(long);
			string[] array = new string[1] { "jsonType" };
			object[] args = new object[1] { jsonType };
			Tuple<string, string>[] array2 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			if (Log.ShouldTrace("ConvertJsonType(JsonObjectType)", array2, array, args))
			{
				Log.TraceEnter("ConvertJsonType(JsonObjectType)", array2, array, args);
				logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			Type result;
			try
			{
				switch (jsonType)
				{
				case JsonObjectType.Boolean:
					result = typeof(bool);
					break;
				case JsonObjectType.Integer:
					result = typeof(int);
					break;
				// Number maps to decimal, so parameters built from JSON numbers are typed decimal
				// rather than double.
				case JsonObjectType.Number:
					result = typeof(decimal);
					break;
				case JsonObjectType.String:
					result = typeof(string);
					break;
				// Any value matching none of the listed cases lands here and gives
				// ArgumentOutOfRangeException, unlike the ArgumentException thrown for the named
				// but unsupported types below.
				default:
					throw new ArgumentOutOfRangeException("jsonType", jsonType, null);
				// Named types with no scalar CLR mapping are refused; when called from the
				// constructor, this aborts the whole registration.
				case JsonObjectType.None:
				case JsonObjectType.Object:
				case JsonObjectType.Array:
				case JsonObjectType.Null:
				case JsonObjectType.File:
					throw new ArgumentException($"Cannot process json type [{jsonType}]");
				}
			}
			catch (Exception ex)
			{
				array = new string[1] { "$exception" };
				args = new object[1] { ex };
				array2 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("ConvertJsonType(JsonObjectType)", array2, array, args))
				{
					Log.TraceLeave("ConvertJsonType(JsonObjectType)", array2, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), array, args);
				}
				throw;
			}
			array = new string[1] { null };
			args = new object[1] { result };
			array2 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			if (Log.ShouldTrace("ConvertJsonType(JsonObjectType)", array2, array, args))
			{
				Log.TraceLeave("ConvertJsonType(JsonObjectType)", array2, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), array, args);
			}
			return result;
		}
	}
}
