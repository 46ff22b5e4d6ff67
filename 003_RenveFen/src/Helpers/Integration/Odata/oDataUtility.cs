/*
 * Repeat yields a sequence back to back a given number of times, reading it once into an array
 * first: [a,b] twice gives a,b,a,b, and zero times gives nothing.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration.Odata
{
    public static class oDataUtility
    {
		private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(oDataUtility));

        public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source, int times) {
			using (_logger.TraceMethod(_logger.Params(source,times, new { traceLevel = "4" })))
			{ 
			source = source.ToArray();
            return Enumerable.Range(0, times).SelectMany(x => source); 
			}
		}
    }
}
