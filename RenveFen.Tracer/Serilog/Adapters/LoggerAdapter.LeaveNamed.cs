// Part of the RenveFen tracer library: leaving a scope with two named out values (as Deconstruct methods trace them).
using System;
using System.Collections.Generic;

namespace RenveFen.Tracer.Serilog.Adapters
{
    public partial class LoggerAdapter
    {
        /// <summary>Leaves the innermost open scope with an exception (or null) and two named results, e.g. (null, "a", a, "b", b).</summary>
        public void TraceLeave(Exception exception, string name1, object value1, string name2, object value2)
        {
            var values = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(name1, value1),
                new KeyValuePair<string, object>(name2, value2),
            };
            LeaveCurrent(exception == null ? TraceFormat.Describe(values) : null, exception, null, null);
        }
    }
}
