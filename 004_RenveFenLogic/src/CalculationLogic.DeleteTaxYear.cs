/*
 * Deletes a tax year together with the calculation, note, opening-balance, CTL and RTL rows
 * filtered by its ID, unless a tax period still references it.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task<bool> DeleteTaxYear(IRenveFenDbContext db, int taxYearId)
        {
            // If any tax period uses this year, nothing is deleted and false is returned.
            if (await db.TaxPeriod.AnyAsync(x => x.TaxYearID == taxYearId))
                return false;
            await db.CalculationItem.Where(x => x.TaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.CBCNote.Where(x => x.TaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.DTCOpeningBalance.Where(x => x.TaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.CTLItem.Where(x => x.TaxYearID == taxYearId).DeleteFromQueryAsync();
            // Opening-balance items are matched through their header, so they must go before the
            // headers on the next line; the RTL pair repeats this order.
            await db.CTLOBItem.Where(x => x.CTLOBHeader.LastAcceptedTaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.CTLOBHeader.Where(x => x.LastAcceptedTaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.RTLItem.Where(x => x.TaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.RTLOBItem.Where(x => x.RTLOBHeader.LastAcceptedTaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.RTLOBHeader.Where(x => x.LastAcceptedTaxYearID == taxYearId).DeleteFromQueryAsync();
            await db.TaxYear.Where(x => x.TaxYearID == taxYearId).DeleteFromQueryAsync();
            try
            {
                // Any exception from saving is caught and reported as false.
                await db.SaveChangesAsync();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
