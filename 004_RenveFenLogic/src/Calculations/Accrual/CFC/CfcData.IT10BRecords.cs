/*
 * Builds the IT10B report rows for the controlled foreign companies under a CT calculation or a
 * tax-return year, and stores user edits to those rows as history entries. GetIT10BData loads the
 * matching ControlledForeignCompanyCalculation rows with their related company and period data,
 * and sets the high-tax threshold from the parent's year end. It turns each calculation into an
 * IT10BRecord by copying company details and reading calculation items through CfcData.GetCTCItem
 * and GetCTCItems. A full FBE exemption or a high-tax figure at or above the threshold zeroes the
 * income fields; otherwise imputed income, foreign tax credit and section flags come from the
 * items. UpdateIT10BRecords takes edited records back and appends one
 * ControlledForeignCompanyHistory row for each record.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcData
    {
        /// <summary>
        /// Reads the constant named "ApplicabilityLimitCFC" and returns its stored text value
        /// unchanged.
        /// </summary>
        public static async Task<string> GetApplicabilityConstetForCFCS(IRenveFenDbContext db)
        {
            // SingleOrDefaultAsync throws if more than one row has this name.
            string value =
                await db.ApplicabilityConstant.Where(x => x.Name == "ApplicabilityLimitCFC")
                    .Select(x => x.Value)
                    .SingleOrDefaultAsync();

            // A missing row and a null Value both give "0.00", so callers get a string in either
            // case.
            return value ?? "0.00";
        }

        /// <summary>
        /// Returns one IT10BRecord per calculation under the parent, numbered from 1, together with
        /// the company name and parent type. parentId is read as a CalcHeader Id for CtCalc and as
        /// a TRYearID for TaxReturn.
        /// </summary>
        public static async Task<IT10BReportData> GetIT10BData(IRenveFenDbContext db, int parentId, CfcParent parentType)
        {
            List<IT10BRecord> records = new List<IT10BRecord>();

            // The Includes pull the company, currency, CFC and calculation header with its tax
            // period into the same query, because the loop reads these navigations for every row.
            IQueryable<ControlledForeignCompanyCalculation> query = db.ControlledForeignCompanyCalculation.Include(x => x.CtcCalcHeader.Company).Include(x => x.TRYear.Company)
                .Include(x => x.Currency)
                .Include(x => x.ControlledForeignCompany)
                .Include(x => x.ControlledForeignCompany.LinkedForeignCompany)
                .Include(x => x.ControlledForeignCompany.ControlledForeignCompanyHistory)
                .Include(x => x.CalculationCalcHeader)
                .Include(x => x.CalculationCalcHeader.TaxPeriod);

            // For any other parent type no filter is added and tced stays at MinValue, so the
            // threshold below stays 75.
            DateTime tced = DateTime.MinValue;
            if (parentType == CfcParent.CtCalc)
            {
                query = query.Where(x => x.CtcCalcHeaderId == parentId);
                // Single throws if no CalcHeader has this Id; the threshold uses this header's tax
                // year end, not the CFC's own period end.
                tced = db.CalcHeader.Include(x => x.TaxPeriod.TaxYear).Single(x => x.Id == parentId).TaxPeriod.TaxYear.EndDate;
            }
            else if (parentType == CfcParent.TaxReturn)
            {
                query = query.Where(x => x.TaxReturnYearId == parentId);
                // Single throws here too if the TRYear is not found.
                tced = db.TRYear.Single(x => x.TRYearID == parentId).EndDate;
            }

            decimal thresholdLimit = 75; //2019 onwards
            // Example: a year ending 2019-12-31 keeps 75, while one ending 2020-02-29 uses 67.5.
            if (tced >= new DateTime(2020, 1, 1))
            {
                thresholdLimit = 67.5M; //2020 onwards
            }

            // The query runs once here and has no OrderBy, so CfcNo follows whatever row order the
            // database returns.
            List<ControlledForeignCompanyCalculation> calculations = await query.ToListAsync();
            int cfcNumber = 1;
            foreach (ControlledForeignCompanyCalculation it10B in calculations)
            {
                // CfcNo is the row's position in this result, not a stored identifier of the
                // company.
                IT10BRecord it10BRecord = new IT10BRecord(it10B.ControlledForeignCompanyId)
                {
                    CfcNo = cfcNumber
                };

                //first get some basic stuff
                it10BRecord.RegisteredName = string.IsNullOrWhiteSpace(it10B.ControlledForeignCompany.RegisteredName) ? it10B.ControlledForeignCompany.GetName() : it10B.ControlledForeignCompany.RegisteredName;
                // Null text fields become empty strings and null counts or flags become 0 or
                // false, so these report fields get no nulls from the company record.
                it10BRecord.RegisteredAddress = it10B.ControlledForeignCompany.RegisteredAddress ?? string.Empty;
                it10BRecord.PhysicalAddress = it10B.ControlledForeignCompany.PhysicalAddress ?? string.Empty;
                it10BRecord.ContactEmail = it10B.ControlledForeignCompany.ContactEmail ?? string.Empty;
                it10BRecord.ContactPhoneNumber = it10B.ControlledForeignCompany.ContactPhoneNumber ?? string.Empty;
                it10BRecord.ForeignTaxReference = it10B.ControlledForeignCompany.ForeignTaxReference ?? string.Empty;
                // The financial year end comes from the CFC calculation's own tax period, separate
                // from tced used for the threshold.
                it10BRecord.CFCFinancialYearEnd = it10B.CalculationCalcHeader.TaxPeriod.EndDate;
                it10BRecord.CountryOfEffectiveManagement = it10B.ControlledForeignCompany.CountryOfEffectiveManagement ?? string.Empty;
                it10BRecord.CountryOfIncorporation = it10B.ControlledForeignCompany.CountryOfIncorporation ?? string.Empty;
                it10BRecord.PrimaryActivity = it10B.ControlledForeignCompany.PrimaryActivity ?? string.Empty;
                it10BRecord.NumberOfEmployees = it10B.ControlledForeignCompany.NumberOfEmployees ?? 0;
                it10BRecord.ProtectedCellCompany = it10B.ControlledForeignCompany.ProtectedCellCompany ?? false;
                it10BRecord.TaxableAsPartOfAGroupTaxation = it10B.ControlledForeignCompany.TaxableAsPartOfAGroupTaxation ?? false;
                // These two start at zero and only the final else branch below can change them;
                // HighTaxExemption is likewise set true only by the high-tax branch.
                it10BRecord.ForeignTaxCreditClaimed = 0;
                it10BRecord.PortionOfNetIncomeAttributableToFBE = 0;
                it10BRecord.ParticipationRightsExcluded = it10B.ControlledForeignCompany.ParticipationRightsExcluded ?? false;
                // FBEExemption is true for either a partial or a full FBE exemption.
                it10BRecord.FBEExemption = it10B.IsPartialFBEExemption || it10B.IsFullFBEExemption;
                it10BRecord.HighTaxExemption = false;

                //calcs below
                CTCItem net_tax_payable = CfcData.GetCTCItem(db, it10B.ControlledForeignCompanyId, "CFC_A", it10B.CalculationCalcHeaderId); //attempt to get the Net Tax Payable
                CTCItem net_income = CfcData.GetCTCItem(db, it10B.ControlledForeignCompanyId, "CFC_K", it10B.CalculationCalcHeaderId); //attempt to get the Net Income Calcuated
                CTCItem ext_cons = CfcData.GetCTCItem(db, it10B.ControlledForeignCompanyId, "CFC_U", it10B.CalculationCalcHeaderId); //attempt to get the External Consolidation attribution

                Company linked_company = it10B.ControlledForeignCompany.LinkedForeignCompany;

                // Example: a CFC_A value of 1,000 and a CFC_U value of 0.4 give a NetProfit of
                // 400.
                decimal net_profit = net_tax_payable.CalculationValue * ext_cons.CalculationValue;
                it10BRecord.NetProfit = net_profit;

                // This item's value is compared against thresholdLimit to decide the high-tax
                // exemption.
                CTCItem highTaxThreshold = CfcData.GetCTCItem(db, it10B.ControlledForeignCompanyId, "CFC_HTE_F", it10B.CalculationCalcHeaderId);

                // Full FBE is tested first, so it takes precedence even when the high-tax figure
                // also meets the threshold; the section flags are left as IT10BRecord sets them.
                if (it10B.IsFullFBEExemption)
                {
                    //exmept from CFC rules - 9A(D)(9)(aa)(ii), refer to 266-44
                    it10BRecord.ImputedNetIncome = 0;
                    it10BRecord.PortionOfNetIncomeAttributableToFBE = 0;
                    it10BRecord.ForeignTaxCreditClaimed = 0;
                }
                else if (highTaxThreshold.CalculationValue >= thresholdLimit)
                {
                    //exempt from CFC rules - 9A(D)(9)(f), refer to 266-43
                    it10BRecord.ImputedNetIncome = 0;
                    it10BRecord.ForeignTaxCreditClaimed = 0;
                    it10BRecord.PortionOfNetIncomeAttributableToFBE = 0;
                    it10BRecord.HighTaxExemption = true;
                }
                else
                {
                    //get the required calcs
                    CTCItem ImputedNetIncome = CfcData.GetCTCItem(db, it10B.ControlledForeignCompanyId, "CFC_V", it10B.CalculationCalcHeaderId);
                    CTCItem ForeignTaxCreditClaims = CfcData.GetCTCItem(db, it10B.ControlledForeignCompanyId, "CFC_W", it10B.CalculationCalcHeaderId);

                    it10BRecord.ImputedNetIncome = ImputedNetIncome.CalculationValue;
                    it10BRecord.ForeignTaxCreditClaimed = ForeignTaxCreditClaims.CalculationValue;

                    // With a partial FBE exemption, the whole imputed net income is reported as
                    // attributable to the FBE; otherwise the portion is 0.
                    it10BRecord.PortionOfNetIncomeAttributableToFBE = it10B.IsPartialFBEExemption ? ImputedNetIncome.CalculationValue : 0;
                    if (it10B.IsPartialFBEExemption)
                    {
                        // Items without a CalculationItem are dropped first, so the lambdas below
                        // can read DisplayText without failing.
                        List<CTCItem> ltieHTExemption = CfcData.GetCTCItems(db, it10B.ControlledForeignCompanyId, "CFC_G", it10B.CalculationCalcHeaderId);
                        ltieHTExemption = ltieHTExemption.Where(x => x.CalculationItem != null).ToList();

                        // Each flag is false only when exactly one item's text contains the marker
                        // and that item's value is zero. If no item matches, the flag is true, and
                        // if several match, SingleOrDefault throws. The closing parenthesis keeps
                        // "(i)" from matching a text that holds only "(ii)" or "(iii)".
                        it10BRecord.Section9D9AaiIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(i)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(i)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AaiAIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(iA)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(iA)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AaiiIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(ii)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(ii)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AaiiiIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(iii)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(iii)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AaivIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(iv)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(iv)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AavIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(v)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(v)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AaviIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(vi)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(vi)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9AaviiIncome = ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(vii)")) == null || ltieHTExemption.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(vii)")).CalculationValue != 0 ? true : false;
                    }
                    else
                    {
                        // The 9D(9) items are used when there is no FBE exemption at all, and they
                        // get the same null filtering.
                        List<CTCItem> exempt_9D9 = CfcData.GetCTCItems(db, it10B.ControlledForeignCompanyId, "CFC_F", it10B.CalculationCalcHeaderId); //get the 9D(9) exemption calcs
                        exempt_9D9 = exempt_9D9.Where(x => x.CalculationItem != null).ToList();

                        // Same rule as in the partial branch: a flag is true when no item matches
                        // or when the single matching item is nonzero.
                        it10BRecord.Section9D9cExemption = exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9c)")) == null || exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9c)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9eExemption = exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9e)")) == null || exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9e)")).CalculationValue != 0 ? true : false;
                        it10BRecord.Section9D9fExemption = exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9f)")) == null || exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9f)")).CalculationValue != 0 ? true : false;
                        // Unlike the other four flags, 9fA is true only when at least one matching
                        // item is nonzero: no match gives false, and several matches do not throw.
                        // The "(9f)" test above does not match "(9fA)" or "(9fB)", because those
                        // have no ")" right after the f.
                        it10BRecord.Section9D9fAExemption = exempt_9D9.Where(x => x.CalculationItem.DisplayText.Contains("(9fA)")).Any(x => x.CalculationValue != 0);
                        it10BRecord.Section9D9fBExemption = exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9fB)")) == null || exempt_9D9.SingleOrDefault(x => x.CalculationItem.DisplayText.Contains("(9fB)")).CalculationValue != 0 ? true : false;
                    }
                }

                // Records are added in loop order, so the list order matches the CfcNo values.
                records.Add(it10BRecord);
                cfcNumber++;
            }

            // The company name comes from the first calculation, or from the parent when there are
            // none. A parent type other than CtCalc reads TRYear.Company, which is only filtered for the
            // TaxReturn type.
            string companyName = calculations.Count > 0
                ? (parentType == CfcParent.CtCalc ? calculations[0].CtcCalcHeader.Company.CompanyName : calculations[0].TRYear.Company.CompanyName)
                : parentType == CfcParent.CtCalc
                    ? await db.CalcHeader.Where(x => x.Id == parentId).Select(x => x.Company.CompanyName).SingleOrDefaultAsync()
                    : await db.TRYear.Where(x => x.TRYearID == parentId).Select(x => x.Company.CompanyName).SingleOrDefaultAsync();
            // The record list is handed on as built, with no further sorting or filtering.
            IT10BReportData data = new IT10BReportData(companyName, parentType, records);
            return (data);
        }

        /// <summary>
        /// For each edited record, appends a new history row to its CFC that copies the
        /// participation-rights flag and every error flag. The company row and its earlier history
        /// rows are not changed.
        /// </summary>
        public static async Task UpdateIT10BRecords(List<IT10BRecord> updatedRecords, IRenveFenDbContext db)
        {
            foreach (IT10BRecord updatedRecord in updatedRecords)
            {
                // SingleAsync throws when no CFC has this id; records processed before that point
                // are already saved.
                ControlledForeignCompany controlledForeignCompany = await db.ControlledForeignCompany.Where(x => x.Id == updatedRecord.ControlledForeignCompanyId).SingleAsync();
                controlledForeignCompany.ControlledForeignCompanyHistory.Add(new ControlledForeignCompanyHistory
                {
                    ControlledForeignCompanyId = controlledForeignCompany.Id,
                    ParticipationRightsExcluded = updatedRecord.ParticipationRightsExcluded,
                    ErrorNotExcludedCFC = updatedRecord.ErrorNotExcludedCFC,
                    ErrorHideIncomeScheduled = updatedRecord.ErrorHideIncomeScheduled,
                    ErrorIncorrectTaxCalculated = updatedRecord.ErrorIncorrectTaxCalculated,
                    ErrorIncorrectResidenceOfCFC = updatedRecord.ErrorIncorrectResidenceOfCFC,
                    ErrorIncorrectExemptionClaim = updatedRecord.ErrorIncorrectExemptionClaim,
                    ErrorNotIdentifiedHighRiskJurisdiction = updatedRecord.ErrorNotIdentifiedHighRiskJurisdiction,
                    ErrorIdentifiedResidenceOfCFC = updatedRecord.ErrorIdentifiedResidenceOfCFC,
                    ErrorIdentifiedUndisclosedCFCs = updatedRecord.ErrorIdentifiedUndisclosedCFCs,
                    ErrorOtherReason = updatedRecord.ErrorOtherReason,
                    ErrorInterestOnTerms = updatedRecord.ErrorInterestOnTerms,
                    ErrorExemptFrom317 = updatedRecord.ErrorExemptFrom317,
                    ErrorRecalculationOfControl = updatedRecord.ErrorRecalculationOfControl,
                    ErrorChangeOfInputValue = updatedRecord.ErrorChangeOfInputValue,
                    ErrorChangeOfFormula = updatedRecord.ErrorChangeOfFormula,
                    ErrorChangeOfCalculation = updatedRecord.ErrorChangeOfCalculation,
                    ErrorChangeOfSystemValue = updatedRecord.ErrorChangeOfSystemValue,
                    ErrorOther = updatedRecord.ErrorOther,
                    ErrorDoubleDiscounting = updatedRecord.ErrorDoubleDiscounting,
                    ErrorInputValueVarianceNegative = updatedRecord.ErrorInputValueVarianceNegative,
                    ErrorInputValueVariancePositive = updatedRecord.ErrorInputValueVariancePositive,
                    ErrorReviewInformationDoesNotMeetSection99 = updatedRecord.ErrorReviewInformationDoesNotMeetSection99,
                    ErrorRelatedPartySourceProof = updatedRecord.ErrorRelatedPartySourceProof,
                    ErrorRelatedPartyOverstated = updatedRecord.ErrorRelatedPartyOverstated,
                    ErrorRelatedPartyUnderstated = updatedRecord.ErrorRelatedPartyUnderstated,
                    ErrorIncorrectDocuments = updatedRecord.ErrorIncorrectDocuments,
                    ErrorMethodChange = updatedRecord.ErrorMethodChange,
                    ErrorBusinessException = updatedRecord.ErrorBusinessException,
                    ErrorDoubleApplied = updatedRecord.ErrorDoubleApplied,
                    ErrorSystemIssue = updatedRecord.ErrorSystemIssue,
                    ErrorQuestionedProof = updatedRecord.ErrorQuestionedProof,
                    ErrorSeeComment = updatedRecord.ErrorSeeComment
                });
                // Saving inside the loop commits each record's history row on its own, so a later
                // failure leaves earlier rows stored; this costs one save round trip per record.
                await db.SaveChangesAsync();
            }
        }
    }
}
