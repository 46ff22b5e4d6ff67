// Part of the RenveFen tracer library: a named trace parameter (e.g. traceLevel = 3).
using System.Collections.Generic;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>A name and value passed to the tracer along with the traced arguments.</summary>
    public class TraceParameter
    {
        public TraceParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }

        /// <summary>The parameter as a typed key/value pair.</summary>
        public KeyValuePair<TName, TValue> Cast<TName, TValue>()
            => new KeyValuePair<TName, TValue>((TName)(object)Name, (TValue)Value);

        public override string ToString() => Name + "=" + TraceFormat.Value(Value);
    }
}
