// Part of the RenveFen tracer library: names for trace records.
using System.Runtime.CompilerServices;

namespace RenveFen.Tracer.Serilog.Adapters
{
    public static class ToStringHelper
    {
        /// <summary>The name of the method that calls this.</summary>
        public static string GetCurrentMethodName([CallerMemberName] string memberName = null) => memberName;
    }
}
