/*
 * Role keeps one string Value under the element name "role", and ToString returns that Value so
 * that a role prints as its text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Tracer.Serilog.Extensions;
using Newtonsoft.Json;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class Role : XmlObject
    {
        public string Value;

        public Role() : base("role") 
        {
            using (ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}", "5", new Tuple<string, string>("traceLevel", "5")))
            {
                try
                {

                }
                catch (Exception ex)
                {
                    _log.Error("$Exception={$Exception}", ex);
                    throw;
                }
            }
        }

        public override string ToString()
        {
            using (ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}", "4", new Tuple<string, string>("traceLevel", "4")))
            {
                try
                {
                    // Returns null while Value is unset, so callers that dereference the result
                    // must allow for that.
                    return Value;
                }
                catch (Exception ex)
                {
                    _log.Error("$Exception={$Exception}", ex);
                    throw;
                }
            }
        }

		/// <summary>
		/// Static initialization sets the logger before the constructor first uses it.
		/// </summary>
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(Role));
	}
}
