/*
 * Recalculates the CTC totals of one calculation header, group by group, and then runs further
 * calculations. It loads the header, company, tax period and two currencies, and uses empty
 * entities when a lookup finds nothing. It fetches one exchange rate, then walks the codes in
 * _ctcDependencyList in order. For each code it runs the registered calculation method, stores the
 * totals in _values and writes them to the group-level total item. After saving, it checks value
 * changes, then runs CalculateDTC and CalculateCTL.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Calculations.Accrual.Calculation;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using static RenveFen.Framework.Model.EnumerableFilter;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Calculate the normal CTC calculations on all the criterias and flow the results
        /// through to other calculations.
        /// </summary>
        public static async Task CalculateNormalCTC(IRenveFenDbContext db, int calcHeaderId,
            LockInfo lockInfo)
        {
            // The static _cfcSummary is shared across calls, so it is emptied here and refilled
            // below for this header only.
            _cfcSummary.Clear();

            var calculation =
                db.CalcHeader.SingleOrDefault(x => x.Id == calcHeaderId) ??
                new CalcHeader();
            var thisCompany =
                db.Company.FirstOrDefault(x => x.CompanyID == calculation.CompanyId) ??
                new Company();
            var taxPeriod =
                db.TaxPeriod
                    .Include(x => x.TaxYear)
                    .SingleOrDefault(x => x.TaxPeriodID == calculation.TaxPeriodId) ??
                new TaxPeriod();

            // End dates earlier than _minDate are raised to _minDate before they are used as the
            // currency cutoff.
            var taxPeriodDate = taxPeriod.EndDate < _minDate ? _minDate : taxPeriod.EndDate;

            // Picks the ChangeLC row with the highest Sequence that has started by the cutoff
            // date; a null StartDate counts as already started.
            var functionalCurrency =
                db.CompanyCurrency
                    .Where(x => x.CompanyID == thisCompany.CompanyID && x.ChangeLC &&
                                (x.StartDate == null || x.StartDate <= taxPeriodDate))
                    .OrderByDescending(x => x.Sequence)
                    .FirstOrDefault() ??
                new CompanyCurrency();
            // Same selection as above, but for the ChangeFC row.
            var reportingCurrency =
                db.CompanyCurrency
                    .Where(x => x.CompanyID == thisCompany.CompanyID && x.ChangeFC &&
                                (x.StartDate == null || x.StartDate <= taxPeriodDate))
                    .OrderByDescending(x => x.Sequence)
                    .FirstOrDefault() ??
                new CompanyCurrency();

            var exchangeRate =
                await GlobalLogic.FetchExchangeRate(db, taxPeriod, functionalCurrency.CurrencyID,
                    reportingCurrency.CurrencyID);

            var allCTCItems = db.CTCItem
                .Where(x => x.CalcHeaderID == calcHeaderId)
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .ToList();

            var groupsInCTCItems = allCTCItems.Select(x => x.CalculationGroup).Distinct().ToList();
            _cfcSummary.AddRange(CfcData.GetCfcSummary(db, calcHeaderId, CfcParent.TaxPlanning));

            // Groups are handled in dependency-list order; First throws if a listed code has no
            // group among this header's items.
            foreach (var groupCode in _ctcDependencyList)
            {
                var calcTotals = new Totals(decimal.Zero, decimal.Zero);

                //Get the group level total view, from here we can now access the cal-method of the group aswell.
                var groupId = groupsInCTCItems.First(x => x.CalculationGroupCode == groupCode)
                    .CalculationGroupID;
                //The grouplevel-corresponding total CTCItem
                var groupLevelTotalItem =
                    allCTCItems.FilterGroupLevelTotalItem(groupId);

                // A group without a group-level total item is skipped, so its _values entry and
                // stored totals stay unchanged.
                if (groupLevelTotalItem == null)
                {
                    continue;
                }

                // Codes with no registered method still get zero totals written to _values and the
                // total item.
                if (_ctcCalculationLogic.TryGetValue(groupCode, out var calculationMethod))
                {
                    calcTotals = calculationMethod(new CTCCalculation(db, lockInfo,
                        calcHeaderId, groupId, taxPeriod, exchangeRate, groupLevelTotalItem,
                        thisCompany, allCTCItems));
                }

                _values[groupCode] = calcTotals;
                Update(groupLevelTotalItem, calcTotals.Ctc, calcTotals.Fc, lockInfo);
            }

            // Persists the updates made through Update before the value-change check and the
            // downstream DTC and CTL calculations run.
            await db.SaveChangesAsync();

            //Value change saving
            await CommentsLogic.CheckValueChange(db, taxPeriod.TaxPeriodID, "CTC");

            await CalculateDTC(db, calcHeaderId, lockInfo);

            // CTL is keyed by tax period, not by calculation header.
            await CalculateCTL(db, taxPeriod.TaxPeriodID, lockInfo);
        }
    }
}
