/*
 * Wraps one awaited call to AccessLogic.GetLockOrFail, passing the database context and lock info
 * through unchanged, between level-1 enter and leave trace calls.
 */
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Tracer.CodeInfo;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        private static async Task UpdateLockFromWorkbookModified(
            IRenveFenDbContext db, LockInfo lockInfo)
        {
            TraceEnter(traceLevel: 1);

            // If this await throws, the exception propagates to the caller and the TraceLeave
            // below does not run.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            TraceLeave();
        }
    }
}
