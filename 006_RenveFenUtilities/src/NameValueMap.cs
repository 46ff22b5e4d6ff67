/*
 * Keeps a one-to-one mapping between string names and string values that can be queried from
 * either side. Two dictionaries hold the same pairs in opposite directions, and every mutator (the
 * indexer setter, the two delete methods and Clear) updates both, so each name maps to one value
 * and each value maps back to one name. Each public member, the constructor included, is wrapped
 * in the same tracing pattern. First comes a guarded enter trace with a Stopwatch timestamp, then
 * the work inside try. On failure a leave trace carries the exception before it is rethrown, and
 * on success a leave trace carries the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
	/// <summary>
	/// Names and values both use the default string comparer, so lookups on both sides are ordinal
	/// and case-sensitive. A null name or value makes the underlying dictionary calls throw
	/// ArgumentNullException.
	/// </summary>
	public class NameValueMap
	{
		/// <summary>
		/// Forward direction, name to value. Every entry here has a matching reversed entry in
		/// _valueToName. Since only this class's members touch these private readonly fields, the
		/// two dictionaries hold the same number of pairs.
		/// </summary>
		private readonly Dictionary<string, string> _nameToValue;
		/// <summary>
		/// Reverse direction, value to name. Its keys are the map's values. This lets the setter
		/// reject a value already used by any name, and lets GetKey and DeleteByValue find entries
		/// by hash lookup instead of a scan.
		/// </summary>
		private readonly Dictionary<string, string> _valueToName;

		/// <summary>
		/// Reads and writes by name. Reading a missing name throws KeyNotFoundException rather than
		/// returning null, and writing requires that the value is not already in use.
		/// </summary>
		public string this[string index]
		{
			get
			{
				// TraceEnter runs and the start timestamp is taken only when ShouldTrace agrees.
				// Otherwise traceStartTimestamp keeps 0, and that 0 is what any later TraceLeave
				// in this member receives as its start.
				long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"get_Item(String)", parmNames: new string[ 1 ] { "index" }, parmValues: new object[ 1 ] { index } ) ) { NameValueMapTracer.TraceEnter( memberName: @"get_Item(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "index" }, parmValues: new object[ 1 ] { index } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

				string returnValue;

				try
				{
					// ContainsKey is checked first so that a missing name produces a
					// KeyNotFoundException whose message includes the requested key. A null index
					// makes ContainsKey itself throw ArgumentNullException, which takes the same
					// catch path.
					if ( _nameToValue.ContainsKey( index ) ) { returnValue = _nameToValue[ index ]; }
					else throw new KeyNotFoundException( $"Invalid key: {index}" );
				}
				catch ( Exception caughtException )
				{
					// On the failure path, the caught exception is traced under the parameter name
					// $exception, together with the start and end timestamps.
					if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"get_Item(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"get_Item(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
					// A bare throw rethrows the same exception with its original stack trace, so
					// callers see exactly what the lookup raised and tracing never swallows an
					// error.
					throw;
				}

				// On the success path, the single parameter name is null. Every member here uses a
				// null name to mark the traced entry as its return value rather than an argument.
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"get_Item(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"get_Item(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
				return returnValue;
			}

			// Assigns a value to a name in both dictionaries and refuses any value already present
			// in _valueToName. Example: with {a→x, b→y}, setting this["a"] = "z" gives forward
			// {a→z, b→y} and reverse {z→a, y→b}. Setting this["a"] = "y" throws because y belongs
			// to b. Setting a name to the value it already holds also throws, because that value
			// is present in the reverse map.
			set
			{
				long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"set_Item(String, String)", parmNames: new string[ 2 ] { "index", "value" }, parmValues: new object[ 2 ] { index, value } ) ) { NameValueMapTracer.TraceEnter( memberName: @"set_Item(String, String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 2 ] { "index", "value" }, parmValues: new object[ 2 ] { index, value } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

				try
				{
					// For an existing name, the old value must be dropped from the reverse map so
					// it becomes free for other names to use.
					if ( _nameToValue.ContainsKey( index ) )
					{
						// The duplicate check runs before any write, so a rejected assignment
						// leaves both dictionaries unchanged.
						if ( _valueToName.ContainsKey( value ) )
							throw new ArgumentException( $"Duplicate value mapping: {value}" );

						// The previous value must be read before the forward entry is overwritten.
						// After the overwrite it could no longer be found, so it could not be
						// removed from the reverse map.
						var previousValue = _nameToValue[ index ];
						_nameToValue[ index ] = value;
						// Removing the old reverse entry stops a stale value from pointing at this
						// name. Without this step, ContainsValue and GetKey would still report the
						// old value.
						_valueToName.Remove( previousValue );
						// The new value now points back to this name, which restores the pairing
						// between the two dictionaries.
						_valueToName[ value ] = index;
					}
					else
					{
						// For a new name, the same duplicate-value check applies before anything
						// is added.
						if ( _valueToName.ContainsKey( value ) )
							throw new ArgumentException( $"Duplicate value mapping: {value}" );

						// The forward entry is added first, then the reverse. Neither can collide
						// here, because the name was just found absent from the forward map and
						// the value absent from the reverse map.
						_nameToValue[ index ] = value;
						_valueToName[ value ] = index;
					}
				}
				catch ( Exception caughtException )
				{
					if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"set_Item(String, String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"set_Item(String, String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
					throw;
				}

				// The setter has no return value, so its leave trace passes null for both the name
				// and value arrays.
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"set_Item(String, String)", parmNames: null, parmValues: null ) ) { NameValueMapTracer.TraceLeave( memberName: @"set_Item(String, String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: null, parmValues: null ); }
			}
		}

		/// <summary>
		/// Empties both dictionaries together so the map and its reverse stay consistent. On an
		/// empty map it changes nothing and only traces.
		/// </summary>
		public void Clear()
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"Clear()", parmNames: null, parmValues: null ) ) { NameValueMapTracer.TraceEnter( memberName: @"Clear()", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: null, parmValues: null ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			try
			{
				_nameToValue.Clear();
				_valueToName.Clear();
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"Clear()", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"Clear()", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"Clear()", parmNames: null, parmValues: null ) ) { NameValueMapTracer.TraceLeave( memberName: @"Clear()", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: null, parmValues: null ); }
		}

		/// <summary>
		/// Tests only the name side. A name found here also has a reverse entry for its value.
		/// </summary>
		public bool ContainsKey( string key )
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"ContainsKey(String)", parmNames: new string[ 1 ] { "key" }, parmValues: new object[ 1 ] { key } ) ) { NameValueMapTracer.TraceEnter( memberName: @"ContainsKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "key" }, parmValues: new object[ 1 ] { key } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			bool returnValue;

			try
			{
				// A null key makes the dictionary throw ArgumentNullException, which is traced and
				// rethrown like any other failure.
				returnValue = _nameToValue.ContainsKey( key );
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"ContainsKey(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"ContainsKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"ContainsKey(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"ContainsKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
			return returnValue;
		}

		/// <summary>
		/// Answers from the reverse dictionary, so it is a hash lookup rather than a scan over all
		/// values. Because values are unique, a true result means the value belongs to exactly one
		/// name.
		/// </summary>
		public bool ContainsValue( string value )
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"ContainsValue(String)", parmNames: new string[ 1 ] { "value" }, parmValues: new object[ 1 ] { value } ) ) { NameValueMapTracer.TraceEnter( memberName: @"ContainsValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "value" }, parmValues: new object[ 1 ] { value } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			bool returnValue;

			try
			{
				returnValue = _valueToName.ContainsKey( value );
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"ContainsValue(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"ContainsValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"ContainsValue(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"ContainsValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
			return returnValue;
		}

		/// <summary>
		/// Inverse of GetValue: returns the single name mapped to the value. Example: with {a→x},
		/// GetKey("x") returns "a", while GetKey("q") throws KeyNotFoundException with a message
		/// naming the value.
		/// </summary>
		public string GetKey( string value )
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"GetKey(String)", parmNames: new string[ 1 ] { "value" }, parmValues: new object[ 1 ] { value } ) ) { NameValueMapTracer.TraceEnter( memberName: @"GetKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "value" }, parmValues: new object[ 1 ] { value } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			string returnValue;

			try
			{
				// The reverse map is checked before indexing so that a missing value raises
				// KeyNotFoundException with the value in its message.
				if ( _valueToName.ContainsKey( value ) ) { returnValue = _valueToName[ value ]; }
				else throw new KeyNotFoundException( $"Invalid value: {value}" );
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"GetKey(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"GetKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"GetKey(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"GetKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
			return returnValue;
		}

		/// <summary>
		/// Same result and failure behavior as the indexer getter, with its own trace entries under
		/// the GetValue name.
		/// </summary>
		public string GetValue( string key )
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"GetValue(String)", parmNames: new string[ 1 ] { "key" }, parmValues: new object[ 1 ] { key } ) ) { NameValueMapTracer.TraceEnter( memberName: @"GetValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "key" }, parmValues: new object[ 1 ] { key } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			string returnValue;

			try
			{
				if ( _nameToValue.ContainsKey( key ) ) { returnValue = _nameToValue[ key ]; }
				else throw new KeyNotFoundException( $"Invalid key: {key}" );
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"GetValue(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"GetValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"GetValue(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"GetValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
			return returnValue;
		}

		/// <summary>
		/// Removes a name and its value from both sides. It returns false, without throwing, when
		/// the name is absent, and true after removing the pair. Example: with {a→x, b→y},
		/// DeleteByKey("a") returns true and leaves {b→y}, and a second call returns false.
		/// </summary>
		public bool DeleteByKey( string key )
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"DeleteByKey(String)", parmNames: new string[ 1 ] { "key" }, parmValues: new object[ 1 ] { key } ) ) { NameValueMapTracer.TraceEnter( memberName: @"DeleteByKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "key" }, parmValues: new object[ 1 ] { key } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			bool returnValue;

			try
			{
				if ( !_nameToValue.ContainsKey( key ) ) { returnValue = false; }
				else
				{
					// The value is read before the forward entry is removed, because it is the key
					// needed to find the reverse entry.
					var value = _nameToValue[ key ];
					_nameToValue.Remove( key );
					// Removing the reverse entry frees the value, so another name can later be
					// assigned it through the setter.
					_valueToName.Remove( value );
					returnValue = true;
				}
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"DeleteByKey(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"DeleteByKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"DeleteByKey(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"DeleteByKey(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
			return returnValue;
		}

		/// <summary>
		/// Mirror of DeleteByKey, driven from the reverse map. It returns false when the value is
		/// unknown and true after both entries are removed.
		/// </summary>
		public bool DeleteByValue( string value )
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"DeleteByValue(String)", parmNames: new string[ 1 ] { "value" }, parmValues: new object[ 1 ] { value } ) ) { NameValueMapTracer.TraceEnter( memberName: @"DeleteByValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: new string[ 1 ] { "value" }, parmValues: new object[ 1 ] { value } ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			bool returnValue;

			try
			{
				if ( !_valueToName.ContainsKey( value ) ) { returnValue = false; }
				else
				{
					// The name is captured before the reverse entry is removed, since it is the
					// only way to locate the forward entry.
					var key = _valueToName[ value ];
					_valueToName.Remove( value );
					// Removing the forward entry as well keeps ContainsKey and GetValue from still
					// reporting the deleted name.
					_nameToValue.Remove( key );
					returnValue = true;
				}
			}
			catch ( Exception caughtException )
			{
				if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"DeleteByValue(String)", parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ) ) { NameValueMapTracer.TraceLeave( memberName: @"DeleteByValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { "$exception" }, parmValues: new object[ 1 ] { caughtException } ); }
				throw;
			}

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @"DeleteByValue(String)", parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ) ) { NameValueMapTracer.TraceLeave( memberName: @"DeleteByValue(String)", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: new string[ 1 ] { null }, parmValues: new object[ 1 ] { returnValue } ); }
			return returnValue;
		}

		/// <summary>
		/// Starts with both dictionaries empty. Every other member assumes they are non-null, and
		/// because the fields are readonly they cannot be replaced afterwards.
		/// </summary>
		public NameValueMap()
		{
			long traceStartTimestamp = 0; if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @".ctor()", parmNames: null, parmValues: null ) ) { NameValueMapTracer.TraceEnter( memberName: @".ctor()", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, parmNames: null, parmValues: null ); traceStartTimestamp = Stopwatch.GetTimestamp(); }

			// The constructor has no try block, so an exception raised here would skip the leave
			// trace below.
			_nameToValue = new Dictionary<string, string>();
			_valueToName = new Dictionary<string, string>();

			if ( NameValueMapTracer.ShouldTrace( traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, memberName: @".ctor()", parmNames: null, parmValues: null ) ) { NameValueMapTracer.TraceLeave( memberName: @".ctor()", traceParms: new Tuple<string, string>[ 1 ] { new Tuple<string, string>( item1: "traceLevel", item2: "5" ) }, startTimestamp: traceStartTimestamp, endTimestamp: Stopwatch.GetTimestamp(), parmNames: null, parmValues: null ); }
		}

		/// <summary>
		/// Shared by all instances and obtained from LogManagerAdapter.GetLogger using this class's
		/// type. As a static field initializer it runs before the first constructor call, so the
		/// tracer exists when the constructor's enter trace runs.
		/// </summary>
		private static LoggerAdapter NameValueMapTracer = LogManagerAdapter.GetLogger( typeof( NameValueMap ) );
	}
}
