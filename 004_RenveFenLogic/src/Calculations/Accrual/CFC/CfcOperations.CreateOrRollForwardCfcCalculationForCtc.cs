/*
 * Finds the company's latest earlier controlled foreign company calculation and hands it, with a
 * CTC parent marker, to the shared create-or-roll-forward routine.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    { 
        /// <summary>
        /// The previous calculation is chosen by the tax period's end date, so the caller only
        /// needs to supply the new period's start date rather than a prior header id.
        /// </summary>
        public static async Task CreateOrRollForwardCfcCalculationForCtc(
            IRenveFenDbContext db,
            int controlledForeignCompanyId,
            int parentCtcCalcHeaderId,
            DateTime taxPeriodStartDate,
            int? newCurrencyId,
            LockInfo lockInfo,
            CalculationAction action)
        {
            // Headers join to their tax periods and then to this company's calculations, keeping
            // only periods that end strictly before the new start; descending order with Take(1)
            // keeps at most one row, so the result is null when no earlier period exists.
            var calculationPreviousCalcHeader = await db.CalcHeader.Join(
                    db.TaxPeriod,
                    header => header.TaxPeriodId,
                    period => period.TaxPeriodID,
                    (header, period) => new { header, period })
                .Join(db.ControlledForeignCompanyCalculation,
                    calcHeaderInfo => calcHeaderInfo.header.Id,
                    calculation => calculation.CalculationCalcHeaderId,
                    (calcHeaderInfo, calculation) => new { calcHeaderInfo, calculation })
                .Where(x => x.calcHeaderInfo.period.EndDate < taxPeriodStartDate
                            && x.calculation.ControlledForeignCompanyId == controlledForeignCompanyId
                )
                .OrderByDescending(x => x.calcHeaderInfo.period.EndDate)
                .Take(1)
                .Select(x => x.calculation)
                .Include(x => x.CalculationCalcHeader.TaxPeriod)
                .SingleOrDefaultAsync();

            // The found calculation, or null, is passed unchanged along with the currency, lock
            // and action.
            await CreateOrRollForwardCfcCalculation(
                db,
                controlledForeignCompanyId,
                parentCtcCalcHeaderId,
                CfcParent.Ctc,
                calculationPreviousCalcHeader,
                newCurrencyId,
                lockInfo,
                action
            );
        }
    }
}
