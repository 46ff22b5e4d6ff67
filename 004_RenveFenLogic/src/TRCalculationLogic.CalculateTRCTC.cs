using Serilog;
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework;
using RenveFen.Utilities;
using EFM = RenveFen.Framework.Model.Entities;
using LOG = RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
#if OTHER_VERSION // the copy built is TRCalculationLogic.ReviewCommentXmlAndDeletes.cs
        static LOG.LoggerAdapter logger = LOG.LogManagerAdapter.GetLogger(typeof(TRCalculationLogic));
#endif

        /// <summary>
        /// Calculates the current tax charge for one return year; lockInfo is passed through
        /// unchanged to whichever calculation runs.
        /// </summary>
        public static async Task CalculateTRCTC(Framework.Model.IRenveFenDbContext db, int trYearID, Data.LockInfo lockInfo)
        {
            // The trace scope wraps both branches, so either calculation is logged at trace level
            // one.
            using (logger.TraceEnter(new Tuple<string, string>("traceLevel", "1")))
            {
                // Any income category at all selects the special calculation.
                if (Framework.Model.FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID).Count > 0)
                {
                    await CalculateSpecialTRCTC(db, trYearID, lockInfo);
                }
                else
                {
                    await CalculateNormalTRCTC(db, trYearID, lockInfo);
                }
            }
        }
    }
}
