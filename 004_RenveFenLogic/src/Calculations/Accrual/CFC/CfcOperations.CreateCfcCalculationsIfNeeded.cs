/*
 * Carries controlled foreign company calculations forward, either into a tax return year or into a
 * new CT Corp calculation header. The tax-return path loads the given header's CFC calculations
 * and passes each one, with its currency, to the tax-return roll-forward. The header path reads
 * the previous tax period's header and its CFC calculations. When the tax year changes, it keeps
 * only CFCs whose latest history marks them as qualifying. Each item is awaited in turn, using the
 * same lock info.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.Calculations.Accrual.CFC;

public static partial class CfcOperations
{
    /// <summary>
    /// Creates or rolls forward the CFC calculations of a tax return year for all CFCs of the specified CT Corp calculation.
    /// </summary>
    public static async Task CreateCfcCalculationsForTaxReturnYearIfNeeded(IRenveFenDbContext db, int parentCtcCalcHeaderId, int taxReturnYearId, LockInfo lockInfo)
    {
        // Single throws if no header has this id, so the id must exist.
        var approvedCtcCalcHeader = db.CalcHeader
            .Include(x => x.TaxPeriod)
            .Single(x => x.Id == parentCtcCalcHeaderId);

        var controlledForeignCompanyCalculations = db.ControlledForeignCompanyCalculation
            .Include(x => x.CtcCalcHeader)
            .Include(x => x.CalculationCalcHeader)
            .Where(x => x.CtcCalcHeaderId == approvedCtcCalcHeader.Id)
            .ToList();

        foreach (var col in controlledForeignCompanyCalculations)
        {
            // Each existing calculation is passed as the source, so the roll-forward takes its
            // data from the CT Corp calculation.
            await CreateOrRollForwardCfcCalculation(db, col.ControlledForeignCompanyId, taxReturnYearId, CfcParent.TaxReturn, col, col.CurrencyId, lockInfo, CalculationAction.CreateIfNeededAndRollForwardIfExists);
        }
    }

    /// <summary>
    /// Creates CFC calculations for all CFCs within a tax period based on the CFC's membership status and ownership during that tax period
    /// </summary>
    public static async Task CreateCfcCalculationsForCtcCalcHeaderIfNeeded(IRenveFenDbContext db, int parentCalcHeaderId, LockInfo lockInfo)
    {
        var currentCtcCalcHeader = db.CalcHeader
            .Include(x =>  x.TaxPeriod)
            .Single(x => x.Id == parentCalcHeaderId);
                        
        // The previous tax period is found from the current header's period, so the CFC set comes
        // from that period and not the current one.
        var previousTaxPeriod = db.SelectTaxPeriodPreviousByTaxPeriod(currentCtcCalcHeader.TaxPeriod);

        // No need to create CFCs if this is the first period
        if (previousTaxPeriod.TaxPeriodID == 0)
        {
            return;
        }

        // Single throws unless exactly one header of type 1 exists for the previous period.
        var previousCtcCalcHeader = db.CalcHeader
            .Include(x => x.TaxPeriod)
            .Single(x => x.TaxPeriodId == previousTaxPeriod.TaxPeriodID && x.CalculationTypeId == 1);

        // This is true only when the two periods fall in different tax years; within one year
        // every CFC is carried forward unchecked.
        var hasDateChanges = previousCtcCalcHeader.TaxPeriod.TaxYearID != currentCtcCalcHeader.TaxPeriod.TaxYearID;


        var controlledForeignCompanyCalculations = db.ControlledForeignCompanyCalculation
            .Where(x => x.CtcCalcHeaderId == previousCtcCalcHeader.Id)
            .ToList();

        // Each CFC keeps only its latest history entry on or before the previous period's end
        // date; later entries are ignored.
        var controlledForeignCompanyHistory = db.ControlledForeignCompanyHistory
            .Where(x => x.ActionDate <= previousCtcCalcHeader.TaxPeriod.EndDate)
            .GroupBy(x => x.ControlledForeignCompanyId,
                (key, historyItems) =>
                    historyItems.OrderByDescending(x => x.ActionDate)
                        .FirstOrDefault())
            .ToList();

        foreach (var controlledForeignCompanyCalculation in controlledForeignCompanyCalculations)
        {
            var qualifyingCfc = true;

            // Only check membership and tax period changes for an actual tax year change
            if (hasDateChanges)
            {
                // Single throws if a CFC has no history entry by the previous period's end.
                qualifyingCfc = controlledForeignCompanyHistory
                    .Single(x => x.ControlledForeignCompanyId
                                 == controlledForeignCompanyCalculation.ControlledForeignCompanyId)
                    .CfcQualification;
            }

            if (!qualifyingCfc)
            {
                continue;
            }

            // The current period's start date and the previous calculation's currency are passed
            // to the CT Corp roll-forward.
            await CreateOrRollForwardCfcCalculationForCtc(db,
                controlledForeignCompanyCalculation.ControlledForeignCompanyId,
                parentCalcHeaderId, currentCtcCalcHeader.TaxPeriod.StartDate,
                controlledForeignCompanyCalculation.CurrencyId, lockInfo, CalculationAction.CreateIfNeededAndRollForwardIfExists);
        }
    }
}
