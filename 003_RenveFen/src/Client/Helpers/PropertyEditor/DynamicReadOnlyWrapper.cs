/*
 * Presents one object to property-grid style consumers through ICustomTypeDescriptor. Most
 * metadata queries go straight to the matching TypeDescriptor static call on the wrapped instance.
 * Property queries are the exception: GetProperties rebuilds the property list and swaps any
 * property whose name matches the configured target for a ReadOnlyPropertyDescriptor, passing it a
 * flag that a caller-supplied predicate computes from the instance. Every member has the same
 * tracing frame: an entry trace gated by ShouldTrace, the real work inside try/catch, an exception
 * trace that rethrows, and a result trace. The wrapped instance, target name and predicate are
 * fixed at construction and shared by all calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using LogManagerAdapter = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

#endregion Using Directives

namespace RenveFen.Client.Helpers.PropertyEditor
{
	/// <summary>
	/// Custom Type Descriptor
	/// </summary>
	public class DynamicReadOnlyWrapper : ICustomTypeDescriptor
	{
		/// <summary>
		/// One static logger for the type, shared by every wrapper instance. Each method passes its
		/// own signature string so trace output can be told apart.
		/// </summary>
		private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DynamicReadOnlyWrapper));

		/// <summary>
		/// The wrapped object. It is non-null by construction and never reassigned. It is the
		/// argument of every TypeDescriptor call and the owner returned for every property,
		/// including the replaced one.
		/// </summary>
		private readonly object _instance;
		/// <summary>
		/// Name of the single property whose descriptor gets replaced. It is compared
		/// case-insensitively and ordinally in GetProperties(Attribute[]), so "Status" also matches
		/// "status" or "STATUS".
		/// </summary>
		private readonly string _targetPropertyName;
		/// <summary>
		/// Decides the flag handed to ReadOnlyPropertyDescriptor. It receives the wrapped instance,
		/// never the property value, and is never null after construction.
		/// </summary>
		private readonly Func<object, bool> _isReadOnlyPredicate;

		/// <summary>
		/// Exposes the wrapped object as object. Use GetInstance&lt;T&gt; when a typed reference is
		/// wanted.
		/// </summary>
		public object Instance
		{
			get
			{

				#region Tracer

				// Trace level "3" applies only to this getter. Every other member uses "1", so
				// ShouldTrace can filter this frequently read accessor separately from the
				// descriptor calls.
				var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
				long traceStartTime = default(long);
				// Tracing is opt-in per call. When ShouldTrace declines, no entry trace is written
				// and traceStartTime keeps its default of zero, which is the value passed on to
				// any later TraceLeave.
				if (log.ShouldTrace("get_Instance()", traceConfig, null, null))
				{
					log.TraceEnter("get_Instance()", traceConfig, null, null);
					traceStartTime = Stopwatch.GetTimestamp();
				}

				#endregion Tracer

				#region Main Logic

				object result;
				// The try block only reads a field. It exists so the getter follows the same trace
				// frame as the members whose bodies can actually throw.
				try
				{
					result = _instance;
				}
				catch (Exception traceEx)
				{
					var exNames = new[] { "$exception" };
					var exValues = new object[] { traceEx };
					if (log.ShouldTrace("get_Instance()", traceConfig, exNames, exValues))
						log.TraceLeave("get_Instance()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
					// A bare throw rethrows the original exception with its stack trace intact.
					// The exception trace is therefore written in addition to normal propagation,
					// not instead of it.
					throw;
				}

				#endregion Main Logic

				#region Tracer

				// The result is reported under a null name, which tells the tracer it is the
				// return value rather than a named parameter.
				var resultNames = new string[] { null };
				var resultValues = new object[] { result };
				if (log.ShouldTrace("get_Instance()", traceConfig, resultNames, resultValues))
					log.TraceLeave("get_Instance()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

				#endregion Tracer

				return result;
			}
		}

		/// <summary>
		/// Returns the wrapped object typed as T. T is restricted to reference types because the
		/// body uses the as operator.
		/// </summary>
		public T GetInstance<T>() where T : class
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetInstance()", traceConfig, null, null))
			{
				log.TraceEnter("GetInstance()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			T result;
			try
			{
				// The as conversion yields null when the instance is not a T, for example
				// GetInstance<string>() on a wrapped form object. Callers must null-check rather
				// than expect an InvalidCastException.
				result = _instance as T;
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetInstance()", traceConfig, exNames, exValues))
					log.TraceLeave("GetInstance()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetInstance()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetInstance()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicReadOnlyWrapper"/> class.
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="targetPropertyName"></param>
		/// <param name="isReadOnlyPredicate"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public DynamicReadOnlyWrapper(object instance, string targetPropertyName, Func<object, bool> isReadOnlyPredicate)
		{
			// A missing instance or target name fails immediately. This keeps every later
			// TypeDescriptor call and the name comparison free of null checks.
			_instance = instance ?? throw new ArgumentNullException(nameof(instance));
			_targetPropertyName = targetPropertyName ?? throw new ArgumentNullException(nameof(targetPropertyName));
			// A null predicate becomes one that always returns false. The target property is then
			// still wrapped, but always with isReadOnly false.
			_isReadOnlyPredicate = isReadOnlyPredicate ?? new Func<object, bool>(_ => false);
		}

		/// <summary>
		/// Returns a collection of attributes for the instance.
		/// </summary>
		/// <returns>A <see cref="AttributeCollection"/> containing the attributes.</returns>
		public AttributeCollection GetAttributes()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetAttributes()", traceConfig, null, null))
			{
				log.TraceEnter("GetAttributes()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			AttributeCollection result;
			try
			{
				// Attributes come from TypeDescriptor for the instance itself. No attribute is
				// added or removed by the wrapper, so only GetProperties differs from the plain
				// instance.
				result = TypeDescriptor.GetAttributes(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetAttributes()", traceConfig, exNames, exValues))
					log.TraceLeave("GetAttributes()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetAttributes()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetAttributes()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the class name for the instance's type.
		/// </summary>
		/// <returns>A <see cref="string"/> containing the class name.</returns>
		public string GetClassName()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetClassName()", traceConfig, null, null))
			{
				log.TraceEnter("GetClassName()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			string result;
			try
			{
				// Delegates to TypeDescriptor, so the reported class name is that of the wrapped
				// object, not of this wrapper.
				result = TypeDescriptor.GetClassName(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetClassName()", traceConfig, exNames, exValues))
					log.TraceLeave("GetClassName()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetClassName()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetClassName()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the component name for the instance, or null if there is none.
		/// </summary>
		/// <returns>A <see cref="string"/> containing the name of the component instance.</returns>
		public string GetComponentName()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetComponentName()", traceConfig, null, null))
			{
				log.TraceEnter("GetComponentName()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			string result;
			try
			{
				// The component name is whatever TypeDescriptor reports for the wrapped instance.
				// The wrapper contributes no name of its own.
				result = TypeDescriptor.GetComponentName(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetComponentName()", traceConfig, exNames, exValues))
					log.TraceLeave("GetComponentName()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetComponentName()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetComponentName()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns a type converter for the instance's type.
		/// </summary>
		/// <returns>A <see cref="TypeConverter"/> that is the converter for this object, or a null reference if there is no <see cref="TypeConverter"/> for this object’s type.</returns>
		public TypeConverter GetConverter()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetConverter()", traceConfig, null, null))
			{
				log.TraceEnter("GetConverter()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			TypeConverter result;
			try
			{
				// Converter lookup is for the wrapped instance's type. Any conversion a grid
				// performs on the whole object therefore uses the instance's converter.
				result = TypeDescriptor.GetConverter(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetConverter()", traceConfig, exNames, exValues))
					log.TraceLeave("GetConverter()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetConverter()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetConverter()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the default event for the instance.
		/// </summary>
		/// <returns>An <see cref="EventDescriptor"/> that represents the default event for the instance, or a null reference if there are no events for this object.</returns>
		public EventDescriptor GetDefaultEvent()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetDefaultEvent()", traceConfig, null, null))
			{
				log.TraceEnter("GetDefaultEvent()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			EventDescriptor result;
			try
			{
				// Default event is taken unchanged from the wrapped instance; the wrapper does not
				// alter events at all.
				result = TypeDescriptor.GetDefaultEvent(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetDefaultEvent()", traceConfig, exNames, exValues))
					log.TraceLeave("GetDefaultEvent()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetDefaultEvent()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetDefaultEvent()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the default property for the instance.
		/// </summary>
		/// <returns>A <see cref="PropertyDescriptor"/> that represents the default property for the instance, or a null reference if there are no properties.</returns>
		public PropertyDescriptor GetDefaultProperty()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetDefaultProperty()", traceConfig, null, null))
			{
				log.TraceEnter("GetDefaultProperty()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			PropertyDescriptor result;
			try
			{
				// This descriptor comes directly from TypeDescriptor, not from GetProperties
				// below. If the default property is the target property, the descriptor returned
				// here is the unwrapped original.
				result = TypeDescriptor.GetDefaultProperty(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetDefaultProperty()", traceConfig, exNames, exValues))
					log.TraceLeave("GetDefaultProperty()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetDefaultProperty()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetDefaultProperty()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns an editor of the specified type for the instance.
		/// </summary>
		/// <param name="editorBaseType"></param>
		/// <returns>An <see cref="object"/> of the specified type that is the editor for this object, or a null reference if the editor cannot be found.</returns>
		public object GetEditor(Type editorBaseType)
		{

			#region Tracer

			// Parameter names and values are captured only for tracing. The same arrays are handed
			// to both ShouldTrace and TraceEnter.
			var paramNames = new[] { "editorBaseType" };
			var paramValues = new object[] { editorBaseType };
			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetEditor(Type)", traceConfig, paramNames, paramValues))
			{
				log.TraceEnter("GetEditor(Type)", traceConfig, paramNames, paramValues);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			object result;
			try
			{
				// Editor lookup is delegated with the requested base type unchanged. A null result
				// means TypeDescriptor found no editor of that type for the instance.
				result = TypeDescriptor.GetEditor(_instance, editorBaseType);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetEditor(Type)", traceConfig, exNames, exValues))
					log.TraceLeave("GetEditor(Type)", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetEditor(Type)", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetEditor(Type)", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the events for this instance using the specified attribute array as a filter.
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns>An <see cref="EventDescriptorCollection"/> that represents the filtered events for this component instance.</returns>
		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{

			#region Tracer

			var paramNames = new[] { "attributes" };
			var paramValues = new object[] { attributes };
			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetEvents(Attribute[])", traceConfig, paramNames, paramValues))
			{
				log.TraceEnter("GetEvents(Attribute[])", traceConfig, paramNames, paramValues);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			EventDescriptorCollection result;
			try
			{
				// Events are filtered by the given attributes through TypeDescriptor. Unlike
				// properties, they pass through unmodified.
				result = TypeDescriptor.GetEvents(_instance, attributes);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetEvents(Attribute[])", traceConfig, exNames, exValues))
					log.TraceLeave("GetEvents(Attribute[])", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetEvents(Attribute[])", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetEvents(Attribute[])", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the events for this instance.
		/// </summary>
		/// <returns>An <see cref="EventDescriptorCollection"/> that represents the events for this component instance.</returns>
		public EventDescriptorCollection GetEvents()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetEvents()", traceConfig, null, null))
			{
				log.TraceEnter("GetEvents()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			EventDescriptorCollection result;
			try
			{
				// Unfiltered event list for the wrapped instance, returned as TypeDescriptor
				// provides it.
				result = TypeDescriptor.GetEvents(_instance);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetEvents()", traceConfig, exNames, exValues))
					log.TraceLeave("GetEvents()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetEvents()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetEvents()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the properties for this instance of a component.
		/// </summary>
		/// <returns>A <see cref="PropertyDescriptorCollection"/> that represents the properties for this component instance.</returns>
		public PropertyDescriptorCollection GetProperties()
		{

			#region Tracer

			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetProperties()", traceConfig, null, null))
			{
				log.TraceEnter("GetProperties()", traceConfig, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			PropertyDescriptorCollection result;
			try
			{
				// Delegates to the filtered overload with a null filter, so both methods share one
				// replacement rule. With tracing on, this yields two nested enter/leave pairs, one
				// per overload.
				result = GetProperties(null);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetProperties()", traceConfig, exNames, exValues))
					log.TraceLeave("GetProperties()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetProperties()", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetProperties()", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns the properties for this instance of a component using the attribute array as a filter.
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns>A <see cref="PropertyDescriptorCollection"/> that represents the filtered properties for this component instance.</returns>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{

			#region Tracer

			var paramNames = new[] { "attributes" };
			var paramValues = new object[] { attributes };
			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetProperties(Attribute[])", traceConfig, paramNames, paramValues))
			{
				log.TraceEnter("GetProperties(Attribute[])", traceConfig, paramNames, paramValues);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			PropertyDescriptorCollection result;
			try
			{
				// noCustomTypeDesc: true makes TypeDescriptor read the properties from the
				// instance's type and ignore any ICustomTypeDescriptor the instance itself
				// implements. Without it, a wrapped object that is itself a wrapper would have its
				// own substitutions mixed in.
				var properties = TypeDescriptor.GetProperties(_instance, attributes, noCustomTypeDesc: true);
				// Capacity is preset to the source count because the output always has exactly one
				// entry per input descriptor. Descriptors are replaced, never added or dropped.
				var newProps = new List<PropertyDescriptor>(properties.Count);

				// The predicate runs once per GetProperties call, before the loop, so every
				// matching descriptor in one call shares the same flag. Because it runs on each
				// call, a later call can return a different flag if the instance's state has
				// changed.
				var isReadOnly = _isReadOnlyPredicate(_instance);

				foreach (PropertyDescriptor pd in properties)
				{
					// Only the name is compared; type and attributes are ignored. Example: with
					// target "status" and a predicate returning true, a property named "Status"
					// becomes ReadOnlyPropertyDescriptor(pd, true) and all others are added as-is.
					// If no name matches, the result holds the same descriptors as the source.
					if (string.Equals(pd.Name, _targetPropertyName, StringComparison.OrdinalIgnoreCase))
						newProps.Add(new ReadOnlyPropertyDescriptor(pd, isReadOnly));
					else
						newProps.Add(pd);
				}
				// The second argument makes the returned collection read-only, so consumers cannot
				// add or remove descriptors from it.
				result = new PropertyDescriptorCollection(newProps.ToArray(), true);
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetProperties(Attribute[])", traceConfig, exNames, exValues))
					log.TraceLeave("GetProperties(Attribute[])", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetProperties(Attribute[])", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetProperties(Attribute[])", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}

		/// <summary>
		/// Returns an object that contains the property described by the property descriptor.
		/// </summary>
		/// <param name="pd"></param>
		/// <returns>An <see cref="object"/> that represents the owner of the specified property.</returns>
		public object GetPropertyOwner(PropertyDescriptor pd)
		{

			#region Tracer

			// Only the descriptor is recorded for tracing. The body does not inspect it.
			var paramNames = new[] { "pd" };
			var paramValues = new object[] { pd };
			var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
			long traceStartTime = default(long);
			if (log.ShouldTrace("GetPropertyOwner(PropertyDescriptor)", traceConfig, paramNames, paramValues))
			{
				log.TraceEnter("GetPropertyOwner(PropertyDescriptor)", traceConfig, paramNames, paramValues);
				traceStartTime = Stopwatch.GetTimestamp();
			}

			#endregion Tracer

			#region Main Logic

			object result;
			try
			{
				// Whatever descriptor is passed, the owner is always the wrapped instance. Reads
				// and writes through any descriptor from GetProperties, wrapped or not, therefore
				// go to that object and never to this wrapper.
				result = _instance;
			}
			catch (Exception traceEx)
			{
				var exNames = new[] { "$exception" };
				var exValues = new object[] { traceEx };
				if (log.ShouldTrace("GetPropertyOwner(PropertyDescriptor)", traceConfig, exNames, exValues))
					log.TraceLeave("GetPropertyOwner(PropertyDescriptor)", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), exNames, exValues);
				throw;
			}

			#endregion Main Logic

			#region Tracer

			var resultNames = new string[] { null };
			var resultValues = new object[] { result };
			if (log.ShouldTrace("GetPropertyOwner(PropertyDescriptor)", traceConfig, resultNames, resultValues))
				log.TraceLeave("GetPropertyOwner(PropertyDescriptor)", traceConfig, traceStartTime, Stopwatch.GetTimestamp(), resultNames, resultValues);

			#endregion Tracer

			return result;
		}
	}
}
