/*
 * Builds the CFC calculation list for one tax return year by pairing its tax-return summaries with
 * a flag telling whether the year's calculation state still allows edits.
 */
using EnumsNET;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcData
    {
        public static async Task<ControlledForeignCompanyCalculationList> GetCfcTaxReturnCalculationList(IRenveFenDbContext db, int taxReturnYearId)
        {
            var calcSummaries = GetCfcSummary(db, taxReturnYearId, CfcParent.TaxReturn).ToList();
            // SingleAsync throws unless exactly one year matches the ID; Include loads
            // CalculationState so StateName can be read below.
            var trYear = await db.TRYear.Include(x => x.CalculationState).SingleAsync(x => x.TRYearID == taxReturnYearId);
            // ChangesAllowed is true only for an exact, case-sensitive match on "New" or "Needs
            // Adjustments"; any other state name, such as "new", gives false.
            return new ControlledForeignCompanyCalculationList
            {
                ChangesAllowed = new[] { "New", "Needs Adjustments" }.Contains(trYear.CalculationState.StateName),
                Calculations = calcSummaries
            };
        }
    }
}
