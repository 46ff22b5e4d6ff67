using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework;
using RenveFen.Logic.Global;
using RenveFen.Data;
using RenveFen.Utilities;
using System.Data.Entity;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        public static async Task DeleteGroup(IRenveFenDbContext db, int groupID, LockInfo lockInfo)
        {
            // The lock must be held before any removal; if acquiring it fails, nothing is deleted
            // and the finally block is never reached, so a lock not taken is never released.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var group = db.TrackGroup(groupID);
                // Both view mappings are removed in the same SaveChanges as the group, so the
                // mappings and the group are deleted together or not at all.
                db.DISBSViewGroupMapping.RemoveRange(db.DISBSViewGroupMapping.Where(x => x.GroupId == groupID).ToList());
                db.DDTViewGroupMapping.RemoveRange(db.DDTViewGroupMapping.Where(x => x.GroupId == groupID).ToList());
                db.Group.Remove(group);
                await db.SaveChangesAsync();
            }
            finally
            {
                // A once-off lock is released even when the delete throws; a lock that is not
                // once-off stays with the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

#if OTHER_VERSION // the same nested type is built from GroupLogic.CombinedTableHelpers.cs
        public class CompanyGroupCBCData
        {
            public Company Company { get; set; }
            public Currency FunctionalCurrency { get; set; }
            public List<TaxYear> TaxYears { get; set; } = new List<TaxYear>();
            public TaxPeriod FirstTaxPeriod { get; set; } = new TaxPeriod();
            public TaxPeriod LastTaxPeriod { get; set; } = new TaxPeriod();
            public TaxPeriod PreviousTaxPeriod { get; set; } = new TaxPeriod();
            public CBC PreviousCBC { get; set; } = new CBC();
            public bool StartMatchesTaxYear { get; set; }
            public Dictionary<int, TaxPeriod> LastTaxPeriods { get; set; } = new Dictionary<int, TaxPeriod>();
            public Dictionary<int, CBC> CBCs { get; set; } = new Dictionary<int, CBC>();
            public CBC MostRecentCBC { get; set; } = new CBC();
            public CBCNote? MostRecentCBCNote { get; set; } = null;
            public CalcHeader? MostRecentCalculation { get; set; }
        }
#endif

        /// <summary>
        /// Gathers country-by-country reporting data for one company over startDate to endDate.
        /// </summary>
#if OTHER_VERSION // another copy of this member stands in GroupLogic.cs (wrapped there too: another program); this one fills the CompanyGroupCBCData of this file, whose name clashes with GroupLogic.CombinedTableHelpers.cs's built nested class
        public static async Task<CompanyGroupCBCData> GetCBCGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate)
        {
            var retval = new CompanyGroupCBCData()
            {
                Company = company,
                TaxYears = await db.SelectTaxYearsForGroupByCompanyAndDateRange(company.CompanyID, startDate, endDate)
            };

            var ccs = await db.SelectCompanyCurrenciesByCompany(company.CompanyID);

            // The latest functional currency change by sequence that covers endDate wins; if none
            // covers it, fc is null and the next line throws.
            var fc = ccs.Where(ch => ch.ChangeFC).OrderByDescending(ch => ch.Sequence).FirstOrDefault(ch => ch.BeginDate <= endDate && (ch.EndDate >= endDate || ch.EndDate == null));
            retval.FunctionalCurrency = db.SelectCurrency(fc.CurrencyID);

            var taxPeriods = await db.SelectTaxPeriodsForGroupByCompanyAndDateRange(company.CompanyID, startDate, endDate);
            // With no periods, first and last fall back to empty TaxPeriod objects, so the lookups
            // below run on their default IDs.
            retval.FirstTaxPeriod = taxPeriods.FirstOrDefault() ?? new TaxPeriod();
            retval.LastTaxPeriod = taxPeriods.LastOrDefault() ?? new TaxPeriod();
            retval.StartMatchesTaxYear = false;
            // The first period is matched only against the first tax year; with no years, this
            // stays false.
            if (retval.TaxYears.Count > 0 && retval.FirstTaxPeriod.StartDate == retval.TaxYears[0].StartDate)
            {
                retval.StartMatchesTaxYear = true;
            }

            foreach (var taxYear in retval.TaxYears)
            {
                // A tax year with no period in the range yields a null lastTP, which throws on the
                // next line.
                var lastTP = taxPeriods.Where(tp => tp.TaxYearID == taxYear.TaxYearID).OrderByDescending(tp => tp.EndDate).FirstOrDefault();
                retval.LastTaxPeriods[taxYear.TaxYearID] = lastTP;

                var cbc = db.SelectCBCByTaxPeriod(lastTP.TaxPeriodID);
                retval.CBCs[taxYear.TaxYearID] = cbc;
            }
            // Key 0 maps to an empty period, so a lookup by 0 finds an entry rather than failing.
            retval.LastTaxPeriods[0] = new TaxPeriod();

            retval.PreviousTaxPeriod = db.SelectTaxPeriodPreviousByTaxPeriod(retval.FirstTaxPeriod);
            retval.PreviousCBC = db.SelectCBCByTaxPeriod(retval.PreviousTaxPeriod.TaxPeriodID);

            retval.MostRecentCBC = db.SelectCBCByTaxPeriod(retval.LastTaxPeriod.TaxPeriodID);
            retval.MostRecentCBCNote = db.SelectCBCNoteByTaxYear(retval.LastTaxPeriod.TaxYearID);

            retval.MostRecentCalculation = await db.SelectCalcHeaderByTaxPeriod(retval.LastTaxPeriod.TaxPeriodID);

            return retval;
        }
#endif
    }
}
