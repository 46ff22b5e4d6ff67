/*
 * Deletes a company's calculation headers, the state history tied to them, its tax journal headers
 * and tax periods, and removes all-zero tax journal items, as extension methods on the context.
 * Each company method filters through the owning header, provisional header, tax year or TR year
 * to reach the company id, then hands the query and its target set to RemoveRange.
 */
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        [Trace(1)]
        public static void DeleteCalcHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            // History rows are matched by joining on CalcHeaderID and removed before the headers,
            // so no history row is left pointing at a removed header.
            db.RemoveRange(db.CalculationStateHistory.Join(db.CalcHeader, history => history.CalcHeaderID, calcheader => calcheader.Id, (history, calcheader) => new { history, calcheader }).Where( h => h.calcheader.CompanyId == companyId ).Select(h => h.history), db.CalculationStateHistory);
            db.RemoveRange(db.CalcHeader.Where(tch => tch.CompanyId == companyId), db.CalcHeader);
        }

        [Trace(1)]
        public static void DeleteCalcStatusHistoryByCompany(this IRenveFenDbContext db, int companyId)
        {
            // History can hang off a calc header, a provisional header or a TR year, so each path
            // to the company is cleared separately.
            db.RemoveRange(db.CalculationStateHistory.Where(x => x.CalcHeader.CompanyId == companyId), db.CalculationStateHistory);
            db.RemoveRange(db.CalculationStateHistory.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.CalculationStateHistory);
            db.RemoveRange(db.CalculationStateHistory.Where(x => x.TRYear.CompanyID == companyId), db.CalculationStateHistory);
        }

        [Trace(1)]
        public static void DeleteTaxJournalHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            db.RemoveRange(db.TaxJournalHeader.Join(db.CalcHeader, tjh => tjh.CalcHeaderID, tch => tch.Id, (tjh, tch) => new { tjh, tch }).Where(x => x.tch.CompanyId == companyId).Select(x => x.tjh), db.TaxJournalHeader);
        }

        [Trace(1)]
        public static int DeleteTaxJournalItemsWhichAreZero(this IRenveFenDbContext db)
        {
            // Not limited to a company; an item is kept if any of the eight amounts is non-zero,
            // for example FCDRValue 5 with all others 0.
            var TaxJournalItems = db.TaxJournalItem
                .Where(t =>
                    t.DRValue == 0 &&
                    t.CRValue == 0 &&
                    t.YearToDateDRValue == 0 &&
                    t.YearToDateCRValue == 0 &&
                    t.FCDRValue == 0 &&
                    t.FCCRValue == 0 &&
                    t.FCYearToDateDRValue == 0 &&
                    t.FCYearToDateCRValue == 0)
                .ToList();
            foreach (var TaxJournalItem in TaxJournalItems)
            {
                db.TaxJournalItem.Remove(TaxJournalItem);
            }

            // The list was materialised before removal, so this counts exactly the items passed to
            // Remove.
            return TaxJournalItems.Count;
        }

        [Trace(1)]
        public static void DeleteTaxPeriodsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Periods carry no company id, so ownership comes from the joined TaxYear's CompanyID.
            var periods = db.TaxPeriod.Join(db.TaxYear, c => c.TaxYearID, y => y.TaxYearID, (c, y) => new { c, y }).Where(x => x.y.CompanyID == companyId).Select(x => x.c);
            db.RemoveRange(periods, db.TaxPeriod);
        }
    }
}
