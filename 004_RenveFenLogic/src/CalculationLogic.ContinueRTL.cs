using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Logic;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region Private Fields

        private static Tracer.Serilog.Adapters.LoggerAdapter _log = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationLogic));

        #endregion


        /// <summary>
        /// Starts a new Royalty Tax Liability header for the tax period and fills it with one item
        /// per group, calculation item and tax year. The values come from the previous header when
        /// previousRTLHeaderID is not zero, otherwise from the company's opening balances. The
        /// returned dictionary maps each copied item's RTLItemID in the previous header to the item
        /// created for it. It is only filled on the previous-header path, so it is always empty
        /// when starting from opening balances.
        /// </summary>
        public static async Task<Tuple<RTLHeader, Dictionary<long, RTLItem>>> ContinueRTL(IRenveFenDbContext db, int taxPeriodID, int previousRTLHeaderID, LockInfo lockInfo)
        {
            // The company comes from the calculation header of the tax period, so both the new
            // header and the opening-balance lookup are tied to that header's company.
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var prereqDict = new Dictionary<long, RTLItem>();
            var rtlHeader = CreateHelper.CreateRTLHeader(db, calcHeader.CompanyId, taxPeriodID, lockInfo, true);
            // Every carried value is rounded to this many places with Math.Round's default
            // banker's rounding. With 2 places, 1.005 becomes 1.00 and 1.015 becomes 1.02, so
            // carried figures can differ from the source by half a unit in the last place.
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            // Zero means there is no previous liability record to continue from.
            if (previousRTLHeaderID != 0)
            {
                var items = DatabaseSelector.SelectRTLItems(db, previousRTLHeaderID);
                var groups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, previousRTLHeaderID);
                var calcItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, previousRTLHeaderID);
                // The years come from the previous items' own history range. Each group then gets
                // exactly one item per year, whether or not a source item was stored for that
                // year.
                var years = items.FilterHistoryRange();
                foreach (var group in groups)
                {
                    // Items are created in Sequence order, so the new header lists calculation
                    // items in the same order as the template.
                    var groupItems = calcItems.FilterByGroup(group.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    foreach (var year in years)
                    {
                        var item = items.FilterByGroupAndTaxYear(group.CalculationGroupID, year);
                        // A source item with CreatedByUserID of zero is carried as 0 rather than
                        // as its stored value, and it gets no entry in the returned dictionary.
                        var value = 0.0M;
                        if (item.CreatedByUserID != 0)
                        {
                            value = Math.Round(item.Value, decimalPlaces);
                        }
                        // The group-level total for the year; a null calculation item ID marks it
                        // apart from the per-item rows created below.
                        var niItem = CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, group.CalculationGroupID, null, year, value, lockInfo);
                        if (item.CreatedByUserID != 0)
                        {
                            // Dictionary.Add throws if the same previous RTLItemID is reached
                            // twice, for example when the filter returns one item for several
                            // group and year pairs.
                            prereqDict.Add(item.RTLItemID, niItem);
                        }
                    }

                    // Groups with no calculation items only get their group-level rows.
                    if (groupItems.Any())
                    {
                        foreach (var calcItem in groupItems)
                        {
                            foreach (var year in years)
                            {
                                // Looks up the previous value for this group, year and calculation
                                // item. The zero-user rule and the dictionary entry work the same
                                // way as for the group-level rows above.
                                var item = items.FilterByGroupTaxYearAndCalculationItem(group.CalculationGroupID, year, calcItem.CalculationItemID);
                                var value = 0.0M;
                                if (item.CreatedByUserID != 0)
                                {
                                    value = Math.Round(item.Value, decimalPlaces);
                                }
                                var niItem = CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, group.CalculationGroupID, calcItem.CalculationItemID, year, value, lockInfo);
                                if (item.CreatedByUserID != 0)
                                {
                                    prereqDict.Add(item.RTLItemID, niItem);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Royalty Tax Liability
                var rtlobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
                // Opening balances are read from the company's opening-balance header. Its items
                // supply both the values and the year range used below.
                var rtlobItems = DatabaseSelector.SelectRTLOBItems(db, rtlobHeader.RTLOBHeaderID);
                // The groups come from the company's template found by this exact name, not from a
                // previous header. Renaming the template breaks this lookup.
                var calcTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Royalty Tax Liability");
                var calcGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calcTemplate.CalculationTemplateID);
                var calculationItems = FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeader(db, rtlobHeader.RTLOBHeaderID);
                // The years span the opening-balance history, so the new header covers the same
                // years the balances were entered for.
                var comprehensiveYears = rtlobItems.FilterHistoryRange();

                foreach (var group in calcGroups)
                {
                    var groupItems = calculationItems.FilterByGroup(group.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    foreach (var year in comprehensiveYears)
                    {
                        var item = rtlobItems.FilterByGroupAndTaxYear(group.CalculationGroupID, year);
                        var value = 0.0M;
                        // As on the previous-header path, items not created by a user start at
                        // zero. No entries are added to the returned dictionary here, because
                        // there are no earlier RTL items to map from.
                        if (item.CreatedByUserID != 0)
                        {
                            value = Math.Round(item.Value, decimalPlaces);
                        }
                        // This row is the group-level total. Rows for each calculation item in the
                        // group follow below, in Sequence order.
                        var niItem = CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, group.CalculationGroupID, null, year, value, lockInfo);
                    }

                    if (groupItems.Any())
                    {
                        foreach (var calcItem in groupItems)
                        {
                            foreach (var year in comprehensiveYears)
                            {
                                var item = rtlobItems.FilterByGroupTaxYearAndCalculationItem(group.CalculationGroupID, year, calcItem.CalculationItemID);
                                var value = 0.0M;
                                if (item.CreatedByUserID != 0)
                                {
                                    value = Math.Round(item.Value, decimalPlaces);
                                }
                                var niItem = CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, group.CalculationGroupID, calcItem.CalculationItemID, year, value, lockInfo);
                            }
                        }
                    }
                }
            }

            // All headers and items are saved in a single call at the end. A failure here leaves
            // none of the new rows stored through this context.
            await db.SaveChangesAsync();

            return new Tuple<RTLHeader, Dictionary<long, RTLItem>>(rtlHeader, prereqDict);
        }

#if NOT_YET_COMPILING // GetCalculationTypesForLiabilities (no callers): written for another model (TaxPeriod.TaxType/State/Period, Company.State, TaxYear.Name, TaxTypes, CalcType.MonthlyPayroll..., GridResult.Rows)
        /// <summary>
        /// Get a grid result for all the Calculation Types
        /// </summary>
        public static async Task<GridResult> GetCalculationTypesForLiabilities(RenveFen.Framework.Model.IRenveFenDbContext db, int taxPeriodID)
        {
            var result = new List<CalculationType>();
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            // A state set on the tax period takes priority. Otherwise the state is derived from
            // the tax year's name, and that value decides every WY-only branch below.
            var state = taxPeriod.State ?? TaxTypes.GetState(taxYear.Name);
            // The branches are tested in order and only the first match adds rows. The
            // MonthlyPayroll, OccMedSurcharge and quarterly branches apply in any state, while
            // every later branch requires WY.
            if (taxPeriod.TaxType == (int)CalcType.MonthlyPayroll)
            {
                // The ID values are fixed numbers per calculation type and are reused across
                // branches. A type keeps the same ID whether it is returned alone or in the full
                // WY list.
                result.Add(new CalculationType { ID = 1, TaxTransactionID = (long)CalcType.MonthlyPayroll, Description = $"{company.State} Unemployment Tax" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.OccMedSurcharge)
            {
                result.Add(new CalculationType { ID = 2, TaxTransactionID = (long)CalcType.OccMedSurcharge, Description = $"{company.State} Second Injury Fund Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2022"))
            {
                // The description starts with the tax period's Period value, for example "1
                // Quarter Estimated Payment" when Period is 1.
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2023"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2024"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2025"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2026"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2027"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2028"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2029"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2030"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2031"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2032"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2033"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if ((taxPeriod.TaxType == (int)CalcType.QuarterlyEstimatedPayment || taxPeriod.TaxType == (int)CalcType.QuarterlyFilingAndPayment) && taxYear.Name.Contains("2034"))
            {
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated/Filing Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyNormalMonthlyRTL && state == "WY")
            {
                // Some single-type descriptions differ from the full WY list below. For example,
                // type 6 reads "Royalty Tax Liability" here but "Monthly Minerals Royalty Tax
                // Assessment" in the full list.
                result.Add(new CalculationType { ID = 6, TaxTransactionID = (long)CalcType.CompanyNormalMonthlyRTL, Description = "Royalty Tax Liability" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyMonthlyRoyaltyAudit && state == "WY")
            {
                result.Add(new CalculationType { ID = 7, TaxTransactionID = (long)CalcType.CompanyMonthlyRoyaltyAudit, Description = "Monthly Royalty Audit" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanySecondaryRTL && state == "WY")
            {
                result.Add(new CalculationType { ID = 8, TaxTransactionID = (long)CalcType.CompanySecondaryRTL, Description = "Secondary Recovery Royalty Tax Liability" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyUnconvAudit && state == "WY")
            {
                result.Add(new CalculationType { ID = 9, TaxTransactionID = (long)CalcType.CompanyUnconvAudit, Description = "Monthly Unconventional Audit" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyCO2RTL && state == "WY")
            {
                result.Add(new CalculationType { ID = 14, TaxTransactionID = (long)CalcType.CompanyCO2RTL, Description = "Tertiary Recovery Royalty Tax Liability" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyCO2Audit && state == "WY")
            {
                result.Add(new CalculationType { ID = 15, TaxTransactionID = (long)CalcType.CompanyCO2Audit, Description = "Monthly Tertiary Recovery Audit" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyCO2RTL2 && state == "WY")
            {
                result.Add(new CalculationType { ID = 18, TaxTransactionID = (long)CalcType.CompanyCO2RTL2, Description = "Natural CO2 Royalty Tax Liability" });
            }
            else if (taxPeriod.TaxType == (int)CalcType.CompanyCO2Audit2 && state == "WY")
            {
                result.Add(new CalculationType { ID = 19, TaxTransactionID = (long)CalcType.CompanyCO2Audit2, Description = "Monthly Natural CO2 Audit" });
            }
            else if (state == "WY")
            {

                result.Add(new CalculationType { ID = 1, TaxTransactionID = (long)CalcType.MonthlyPayroll, Description = $"{company.State} Unemployment Tax" });
                result.Add(new CalculationType { ID = 2, TaxTransactionID = (long)CalcType.OccMedSurcharge, Description = $"{company.State} Second Injury Fund Tax" });
                // Unlike the quarterly branches, this entry keeps the "Estimated Payment" wording
                // whatever the year.
                result.Add(new CalculationType { ID = 3, TaxTransactionID = (long)CalcType.QuarterlyEstimatedPayment, Description = taxPeriod.Period + " Quarter Estimated Payment" });
                result.Add(new CalculationType { ID = 4, TaxTransactionID = (long)CalcType.AnnualLimitedLiabilityPass, Description = "Annual Limited Liability Pass-Thru Entity State Tax" });
                result.Add(new CalculationType { ID = 5, TaxTransactionID = (long)CalcType.AnnualInsuranceTax, Description = "Annual Insurance (Occupation) Surcharge Tax" });
                result.Add(new CalculationType { ID = 6, TaxTransactionID = (long)CalcType.CompanyNormalMonthlyRTL, Description = "Monthly Minerals Royalty Tax Assessment" });
                result.Add(new CalculationType { ID = 7, TaxTransactionID = (long)CalcType.CompanyMonthlyRoyaltyAudit, Description = "Monthly Royalty Audit" });
                result.Add(new CalculationType { ID = 8, TaxTransactionID = (long)CalcType.CompanySecondaryRTL, Description = "Monthly Secondary Recovery Tax Assessment" });
                result.Add(new CalculationType { ID = 9, TaxTransactionID = (long)CalcType.CompanyUnconvAudit, Description = "Monthly Unconventional Audit" });
                // IDs 10 to 13, 16 and 17 appear only in this full list; no single-type branch
                // returns them.
                result.Add(new CalculationType { ID = 10, TaxTransactionID = (long)CalcType.CompanyQuarterlyAudit, Description = "Quarterly Audit" });
                result.Add(new CalculationType { ID = 11, TaxTransactionID = (long)CalcType.CompanyAnnualAudit, Description = "Annual Audit" });
                result.Add(new CalculationType { ID = 12, TaxTransactionID = (long)CalcType.CompanySLTB, Description = "Severance Limit Tax Base" });
                result.Add(new CalculationType { ID = 13, TaxTransactionID = (long)CalcType.CompanySLP, Description = "Severance Limit Production" });
                result.Add(new CalculationType { ID = 14, TaxTransactionID = (long)CalcType.CompanyCO2RTL, Description = "Monthly Tertiary Recovery Tax Assessment" });
                result.Add(new CalculationType { ID = 15, TaxTransactionID = (long)CalcType.CompanyCO2Audit, Description = "Monthly Tertiary Recovery Audit" });
                result.Add(new CalculationType { ID = 16, TaxTransactionID = (long)CalcType.CompanyCO2RTLAdjust, Description = "Quarterly Tertiary Recovery Audit/Tax Assessment Correction" });
                result.Add(new CalculationType { ID = 17, TaxTransactionID = (long)CalcType.Non_WindFall_Profit_Tax, Description = "Non-Windfall Profit Surcharge" });
                result.Add(new CalculationType { ID = 18, TaxTransactionID = (long)CalcType.CompanyCO2RTL2, Description = "Monthly Natural CO2 Tax Assessment" });
                result.Add(new CalculationType { ID = 19, TaxTransactionID = (long)CalcType.CompanyCO2Audit2, Description = "Monthly Natural CO2 Audit" });
            }

            // Rows are returned in the order they were added, which is ascending ID within each
            // branch.
            var outdata = new GridResult { Rows = result.ToArray() };
            return outdata;
        }
#endif
    }
}
