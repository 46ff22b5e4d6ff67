using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data.DTO.CFC;
using RenveFen.Data.DTO;
using RenveFen.Data;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Data.Entity;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcData
    {
        /// <summary>
        /// Builds one status row per CFC calculation under a CTC calc header or a tax return year.
        /// For any other parent type no filter is applied, so every calculation is returned and the
        /// threshold stays 75.
        /// </summary>
        public static IEnumerable<ControlledForeignCompanyCalculationStatus> GetCfcSummary(IRenveFenDbContext db, int parentId, CfcParent parentType)
        {

            List<ControlledForeignCompanyCalculationStatus> results = new List<ControlledForeignCompanyCalculationStatus>();

            var controlledForeignCompanyCalculations = db.ControlledForeignCompanyCalculation.Include(x => x.CtcCalcHeader.Company).Include(x => x.Currency).Include(x => x.ControlledForeignCompany).Include(x => x.ControlledForeignCompany.LinkedForeignCompany).Include(x => x.ControlledForeignCompany.ControlledForeignCompanyHistory).Include(x => x.CalculationCalcHeader).Include(x => x.CalculationCalcHeader.TaxPeriod);

            // Starts at MinValue so that, unless a parent sets it, the date check below keeps the
            // default threshold.
            DateTime periodEndDate = DateTime.MinValue;
            // Date used to pick the current ownership share. For a CTC parent this is the tax
            // period end, which can differ from the tax year end used for the threshold.
            DateTime periodEndDateFromParent = DateTime.Now;
            if (parentType == CfcParent.CTC)
            {

                // Filters are composed on the query before ToList, so only the matching rows are
                // loaded.
                controlledForeignCompanyCalculations = controlledForeignCompanyCalculations.Where(x => x.CtcCalcHeaderId == parentId);

                //get period end date
                var ctcCalcHeader = db.CalcHeader.Include(x => x.TaxPeriod.TaxYear).Single(x => x.Id == parentId);
                periodEndDate = ctcCalcHeader.TaxPeriod.TaxYear.EndDate;
                periodEndDateFromParent = ctcCalcHeader.TaxPeriod.EndDate;
            }
            else if (parentType == CfcParent.TaxReturn)
            {
                controlledForeignCompanyCalculations = controlledForeignCompanyCalculations.Where(x => x.TaxReturnYearId == parentId);
                // Single throws when no tax return year has this id.
                var trYear = db.TRYear.Single(x => x.TRYearID == parentId);
                periodEndDate = trYear.EndDate;
                periodEndDateFromParent = periodEndDate;
            }
            // The threshold depends on the year end. A year ending 31 Dec 2019 uses 75, while one
            // ending 1 Jan 2020 or later uses 67.5.
            const decimal defaultHteThreshold = 75;
            var hteThreshold = defaultHteThreshold;
            if (periodEndDate >= new DateTime(2020, 1, 1))
            {
                hteThreshold = 67.5m;
            }
            // ToList runs the query once so that the lookups inside the loop do not run against an
            // open reader.
            foreach (var controlledForeignCompanyCalculation in controlledForeignCompanyCalculations.ToList())
            {
                // CurrentOwnershipPercentage takes the latest history entry dated on or before the
                // parent period end. It is left at the default value when there is no such entry.
                ControlledForeignCompanyCalculationStatus result = new ControlledForeignCompanyCalculationStatus
                {
                    Id = controlledForeignCompanyCalculation.Id,
                    CfcName = controlledForeignCompanyCalculation.ControlledForeignCompany.GetName(),
                    CfcId = controlledForeignCompanyCalculation.ControlledForeignCompanyId,
                    CurrencyId = controlledForeignCompanyCalculation.GetCurrency(db).CurrencyID,
                    ParentCtcCalcHeaderId = controlledForeignCompanyCalculation.CtcCalcHeaderId,
                    TaxReturnYearId = controlledForeignCompanyCalculation.TaxReturnYearId,
                    CfcCalcHeaderId = controlledForeignCompanyCalculation.CalculationCalcHeaderId,
                    CompanyId = controlledForeignCompanyCalculation.CalculationCalcHeader.CompanyId,
                    LinkedToForeignCompany = controlledForeignCompanyCalculation.ControlledForeignCompany.LinkedForeignCompanyId != null,
                    UseLinkedCompanyValues = controlledForeignCompanyCalculation.UseLinkedCompanyValues,
                    FbeExemption1 = controlledForeignCompanyCalculation.FBEExemption1,
                    FbeExemption2 = controlledForeignCompanyCalculation.FBEExemption2,
                    FbeExemption3 = controlledForeignCompanyCalculation.FBEExemption3,
                    History = controlledForeignCompanyCalculation.ControlledForeignCompany.ControlledForeignCompanyHistory.OrderBy(x => x.ActionDate).Select(x => new ControlledForeignCompanyHistoryEntry
                    {
                        ActionDate = x.ActionDate,
                        Action = x.Action,
                        OwnershipPercentage = x.OwnershipPercentage,
                        CfcQualification = x.CfcQualification
                    }),
                    CurrentOwnershipPercentage = controlledForeignCompanyCalculation.ControlledForeignCompany.ControlledForeignCompanyHistory.Where(x => x.ActionDate <= periodEndDateFromParent).OrderByDescending(x => x.ActionDate).Select(x => x.OwnershipPercentage).FirstOrDefault()
                };

                // Reads the HTE result from the CFC's own calculation. GetCTCItem is called for
                // each row, so it adds database work per calculation.
                var hteCalcStatusCtcItem = GetCTCItem(db, controlledForeignCompanyCalculation.ControlledForeignCompanyId, "CFC_HTE_F", controlledForeignCompanyCalculation.CalculationCalcHeaderId);

                result.HteCalcStatus = hteCalcStatusCtcItem.CalculationValue;

                //if no high tax full FBE exemption and HTE Calc Status is Fail/Provisional add imputation and rebate amounts.
                if (controlledForeignCompanyCalculation.IsFullFBEExemption)
                {
                    result.ImputationAmount = 0;
                    result.RebateAmount = 0;
                }
                else if (hteCalcStatusCtcItem.CalculationValue >= hteThreshold)
                {
                    //HTE Calc Status is pass - no imputation credits will be imported
                    result.ImputationAmount = 0;
                    result.RebateAmount = 0;
                }
                else
                {
                    // Only a failed HTE test reaches this branch. The imputation and rebate
                    // amounts then come straight from the CFC_V and CFC_W items.
                    var CftIctCtcItem = GetCTCItem(db, controlledForeignCompanyCalculation.ControlledForeignCompanyId,"CFC_V", controlledForeignCompanyCalculation.CalculationCalcHeaderId);
                    var CftRebctCtcItem = GetCTCItem(db, controlledForeignCompanyCalculation.ControlledForeignCompanyId, "CFC_W", controlledForeignCompanyCalculation.CalculationCalcHeaderId);
                    result.ImputationAmount = CftIctCtcItem.CalculationValue;
                    result.RebateAmount = CftRebctCtcItem.CalculationValue;
                }

                // The threshold is stored on each row so consumers can show which limit was
                // applied.
                result.HteThreshold = hteThreshold;

                results.Add(result);
            }

            return results;
        }

        internal static CalcHeader GetForeignCompanyCalcHeaderForImport(IRenveFenDbContext db, int linkedForeignCompanyId, DateTime taxPeriodEndDate)
        {
            // Only an approved calculation whose period ends on exactly this date matches. The
            // result is null when none exists, and SingleOrDefault throws when more than one does.
            var calc = db.CalcHeader.Include(x => x.TaxPeriod).SingleOrDefault(x => x.CompanyId == linkedForeignCompanyId && x.TaxPeriod.EndDate == taxPeriodEndDate && x.CalculationState.StateName == "Approved");
            return calc;
        }

#if OTHER_VERSION // the copy built is CfcData.GetCfcGridResult.cs (this one calls GetCtcRows/GetTrRows and GridResult.Left/Right, which exist nowhere)
        public static async Task<GridResult> GetCfcGridResult(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo, string[] roles, bool includeLeft, bool includeRight)
        {
            // The id, lock info, role and include flags are not used here. Both sides are always
            // filled.
            var result = new GridResult();

            result.Left = GetCtcRows(db);
            result.Right = GetTrRows(db);

            return result;
        }
#endif

#if OTHER_VERSION // the copy built is CfcData.GetCfcXmlOld.cs (this one calls GetXml, which exists nowhere)
        public static async Task<string> GetCfcXml_Old(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo, string[] roles)
        {
            var result = GetXml();

            return result;
        }
#endif
    }
}
