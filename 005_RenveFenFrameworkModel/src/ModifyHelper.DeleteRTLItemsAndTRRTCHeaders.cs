using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        private static LoggerAdapter ImpLogger = LogManagerAdapter.GetLogger(typeof(ModifyHelper));

        

        #region Removals
        /// <summary>
        /// Items are matched through their header's CompanyID, so this runs while the headers still
        /// exist; headers themselves are not removed here.
        /// </summary>
        public static void DeleteRTLItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            //this method removes records for the specified company from the RTLItem table

            db.RemoveRange(
                   db.RTLItem
                     .Join(db.RTLHeader, itli => itli.RTLHeaderID, itlh => itlh.RTLHeaderID, (itli, itlh) => new { itli, itlh })
                     .Where(ep => ep.itlh.CompanyID == companyId)
                     .Select(h => h.itli)
                     , db.RTLItem
                   );
        }

        /// <summary>Reassigns Version on a set of MERGED Reports (by ID) to the order of that list</summary>
        /// <param name="trialBalances">The Set of Trial Balances (or Merged Reports) to be reordered. Unimportant about their current order, just reorder em to the order of the list provided</param>
        public static void SequenceTrialBalanceVersions(this IRenveFenDbContext db, List<MergedReport> trialBalances)
        {
            for (int i = 0; i < trialBalances.Count; i++)
            {
                // Version is 1-based list position: the third report in the list gets Version 3.
                // Values are assigned from the list order only, so reports left out of the list
                // keep their old Version and may collide with a new one.
                DatabaseSelector.TrackMergedReport(db, trialBalances[i].MergedReportID).Version = i + 1;
            }
            // One SaveChanges after the loop writes every Version together; an empty list still
            // calls it and changes nothing here.
            db.SaveChanges();
        }


        /// <summary>
        /// Headers are matched through TRYear's CompanyID; year rows are left in place.
        /// </summary>
        public static void DeleteTRRTCHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            //this method removes records for the specified company from the TRRTCHeaders table

            db.RemoveRange(
                   db.TRRTCHeader
                     .Join(db.TRYear, trrh => trrh.TRYearID, txry => txry.TRYearID, (trrh, txry) => new { trrh, txry })
                     .Where(ep => ep.txry.CompanyID == companyId)
                     .Select(h => h.trrh)
                     , db.TRRTCHeader

                   );
        }
        #endregion Removals
    }
}
