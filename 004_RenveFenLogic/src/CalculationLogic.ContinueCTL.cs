using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using MoreLinq;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Creates a new current-tax-liability worksheet for the tax period and saves it once at
        /// the end. A previousCTLHeaderID of 0 means there is no earlier worksheet, so values come
        /// from the company's opening balances. The returned map holds only old-to-new pairs from a
        /// previous worksheet, so it is empty on the opening-balance path.
        /// </summary>
        [Method]
        public static async Task<Tuple<CTLHeader, Dictionary<long, CTLItem>>> ContinueCTL(IRenveFenDbContext db, int taxPeriodID, int previousCTLHeaderID, LockInfo lockInfo) // parameters in the order every caller passes them (companyID was unused: the company comes from the header)
        {
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            Dictionary<long, CTLItem> cTLItems = new Dictionary<long, CTLItem>();
            CTLHeader cTLHeader = CreateHelper.CreateCTLHeader(db, calcHeader.CompanyId, taxPeriodID, lockInfo, true);
            await GlobalLogic.GetDecimalPlaces(db);
            if (previousCTLHeaderID != 0)
            {
                List<CTLItem> cTLItemsPrevious = DatabaseSelector.SelectCTLItems(db, previousCTLHeaderID);
                List<CalculationGroup> calculationGroupsCTL = FetchHelper.SelectCalculationGroupsCTLByHeader(db, previousCTLHeaderID);
                List<CalculationItem> calculationItemsCTL = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, previousCTLHeaderID);
                // Every group and item gets one row per year in this range, taken from the
                // previous entries.
                List<int> taxYears = cTLItemsPrevious.FilterHistoryRange();
                foreach (CalculationGroup calculationGroup in calculationGroupsCTL)
                {
                    // Items are ordered by Sequence so their rows are created in display order.
                    IEnumerable<CalculationItem> calculationItems = calculationItemsCTL.FilterByGroup(calculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                    foreach (int taxYear in taxYears)
                    {
                        // The filter result is dereferenced without a check, so every group and
                        // tax year in the range must have a previous entry here.
                        CTLItem cTLItemPrevious = cTLItemsPrevious.FilterByGroupAndTaxYear(calculationGroup.CalculationGroupID, taxYear);
                        decimal value = decimal.Zero, fcValue = decimal.Zero;
                        // An entry counts as carried forward only when CreatedByUserID is
                        // non-zero. Otherwise the new entry starts at zero in both currencies and
                        // is left out of the map.
                        if (cTLItemPrevious.CreatedByUserID != 0)
                        {
                            value = cTLItemPrevious.Value;
                            fcValue = cTLItemPrevious.FCValue;
                        }

                        // A null calculation item marks the group-level total row. The item rows
                        // for each tax year follow below.
                        CTLItem cTLItem = CreateHelper.CreateCTLItem(db, cTLHeader.CTLHeaderID, calculationGroup.CalculationGroupID, null, taxYear, value, fcValue, lockInfo, false);

                        // The map is keyed by the old CTLItemID. Dictionary.Add throws if the same
                        // previous entry is matched twice.
                        if (cTLItemPrevious.CreatedByUserID != 0)
                        {
                            cTLItems.Add(cTLItemPrevious.CTLItemID, cTLItem);
                        }
                    }

                    if (calculationItems.Any())
                    {
                        foreach (CalculationItem calculationItem in calculationItems)
                        {
                            foreach (int taxYear in taxYears)
                            {
                                CTLItem cTLItemPrevious = cTLItemsPrevious.FilterByGroupTaxYearAndCalculationItem(calculationGroup.CalculationGroupID,
                                    taxYear, calculationItem.CalculationItemID);
                                decimal value = decimal.Zero, fcValue = decimal.Zero;
                                if (cTLItemPrevious.CreatedByUserID != 0)
                                {
                                    value = cTLItemPrevious.Value;
                                    fcValue = cTLItemPrevious.FCValue;
                                }

                                CTLItem cTLItem = CreateHelper.CreateCTLItem(db, cTLHeader.CTLHeaderID, calculationGroup.CalculationGroupID, calculationItem.CalculationItemID, taxYear, value, fcValue, lockInfo, false);

                                if (cTLItemPrevious.CreatedByUserID != 0)
                                {
                                    cTLItems.Add(cTLItemPrevious.CTLItemID, cTLItem);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The opening-balance header, the template named "Current Tax Liability" and its
                // groups must all exist for the company, because each result is dereferenced
                // directly.
                CTLOBHeader cTLOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
                List<CTLOBItem> cTLOBItems = DatabaseSelector.SelectCTLOBItems(db, cTLOBHeader.CTLOBHeaderID);
                CalculationTemplate calculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Current Tax Liability");
                List<CalculationGroup> calculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calculationTemplate.CalculationTemplateID);
                List<CalculationItem> calculationItems2 = FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeader(db, cTLOBHeader.CTLOBHeaderID);
                List<int> taxYears2 = cTLOBItems.FilterHistoryRange();
                foreach (CalculationGroup calculationGroup in calculationGroups)
                {
                    IEnumerable<CalculationItem> calculationItems3 = calculationItems2.FilterByGroup(calculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    foreach (int taxYear in taxYears2)
                    {
                        // As with the previous worksheet, a matching opening-balance entry is
                        // required for each group and tax year.
                        CTLOBItem cTLOBItem = cTLOBItems.FilterByGroupAndTaxYear(calculationGroup.CalculationGroupID, taxYear);
                        decimal value = decimal.Zero, fcValue = decimal.Zero;
                        // Opening-balance entries with a CreatedByUserID of 0 become zero rows.
                        // None of these rows is added to the map.
                        if (cTLOBItem.CreatedByUserID != 0)
                        {
                            value = cTLOBItem.Value;
                            fcValue = cTLOBItem.FCValue;
                        }

                        CTLItem cTLItem = CreateHelper.CreateCTLItem(db, cTLHeader.CTLHeaderID, calculationGroup.CalculationGroupID, null, taxYear, value, fcValue, lockInfo, false);
                    }

                    if (calculationItems3.Any())
                    {
                        foreach (CalculationItem calculationItem in calculationItems3)
                        {
                            foreach (int taxYear in taxYears2)
                            {
                                CTLOBItem cTLOBItem = cTLOBItems.FilterByGroupTaxYearAndCalculationItem(calculationGroup.CalculationGroupID, taxYear, calculationItem.CalculationItemID);
                                decimal value = decimal.Zero, fcValue = decimal.Zero;
                                if (cTLOBItem.CreatedByUserID != 0)
                                {
                                    value = cTLOBItem.Value;
                                    fcValue = cTLOBItem.FCValue;
                                }

                                CTLItem cTLItem = CreateHelper.CreateCTLItem(db, cTLHeader.CTLHeaderID, calculationGroup.CalculationGroupID, calculationItem.CalculationItemID, taxYear, value, fcValue, lockInfo, false);
                            }
                        }
                    }
                }
            }

            // The header and every created row are written in this single save. A failure before
            // this point persists none of them.
            await db.SaveChangesAsync();

            return new Tuple<CTLHeader, Dictionary<long, CTLItem>>(cTLHeader, cTLItems);
        }

#if OTHER_VERSION // ContinueRTL: the copy built is CalculationLogic.ContinueRTL.cs (fits the callers' (db, taxPeriodID, previousRTLHeaderID, lockInfo) and the 005 RTLItem; this one reads RTLItem.Values/FCValues)
        /// <summary>
        /// Creates a new reportable-tax-loss worksheet. Rows are built from the previous
        /// worksheet's groups, items and years, or from the company's opening balances when there
        /// is no previous worksheet. Only the first part fills the returned map.
        /// </summary>
        [Method]
        public static async Task<Tuple<RTLHeader, Dictionary<long, RTLItem>>> ContinueRTL(IRenveFenDbContext db, int companyID, int taxPeriodID, LockInfo lockInfo, int previousRTLHeaderID)
        {
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            Dictionary<long, RTLItem> rTLItems = new Dictionary<long, RTLItem>();
            RTLHeader rTLHeader = CreateHelper.CreateRTLHeader(db, calcHeader.CompanyId, taxPeriodID, lockInfo, true);
            await GlobalLogic.GetDecimalPlaces(db);
            List<RTLItem> rtlItemsPrevious = DatabaseSelector.SelectRTLItems(db, previousRTLHeaderID);
            List<CalculationGroup> calculationGroupsRTL = FetchHelper.SelectCalculationGroupsRTLByHeader(db, previousRTLHeaderID);
            List<CalculationItem> calculationItemsRTL = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, previousRTLHeaderID);
            // Years come from FilterHistoryYear here, whereas the current-tax-liability path uses
            // FilterHistoryRange.
            List<int> taxYears = rtlItemsPrevious.FilterHistoryYear();
            foreach (CalculationGroup calculationGroup in calculationGroupsRTL)
            {
                IEnumerable<CalculationItem> calculationItems = calculationItemsRTL.FilterByGroup(calculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                foreach (int taxYear in taxYears)
                {
                    RTLItem rtlItemPrevious = rtlItemsPrevious.FilterByGroupAndTaxYear(calculationGroup.CalculationGroupID, taxYear);
                    // The zero arrays take the previous lengths, so an uncarried row still has as
                    // many values as its source.
                    decimal[] value = new decimal[rtlItemPrevious.Values.Length];
                    decimal[] fcValue = new decimal[rtlItemPrevious.FCValues.Length];

                    // When carried forward, the previous arrays themselves are passed on, and no
                    // copy is made in this method.
                    if (rtlItemPrevious.CreatedByUserID != 0)
                    {
                        value = rtlItemPrevious.Values;
                        fcValue = rtlItemPrevious.FCValues;
                    }

                    RTLItem rtlItem = CreateHelper.CreateRTLItem(db, rTLHeader.RTLHeaderID, calculationGroup.CalculationGroupID, null, taxYear, value, fcValue, lockInfo, false);

                    if (rtlItemPrevious.CreatedByUserID != 0)
                    {
                        // The map is keyed by the old RTLItemID. Dictionary.Add throws on a
                        // duplicate key.
                        rTLItems.Add(rtlItemPrevious.RTLItemID, rtlItem);
                    }
                }

                if (calculationItems.Any())
                {
                    foreach (CalculationItem calculationItem in calculationItems)
                    {
                        foreach (int taxYear in taxYears)
                        {
                            RTLItem rtlItemPrevious = rtlItemsPrevious.FilterByGroupTaxYearAndCalculationItem(
                                calculationGroup.CalculationGroupID, taxYear, calculationItem.CalculationItemID);
                            decimal[] value = new decimal[rtlItemPrevious.Values.Length];
                            decimal[] fcValue = new decimal[rtlItemPrevious.FCValues.Length];

                            if (rtlItemPrevious.CreatedByUserID != 0)
                            {
                                value = rtlItemPrevious.Values;
                                fcValue = rtlItemPrevious.FCValues;
                            }

                            RTLItem rtlItem = CreateHelper.CreateRTLItem(db, rTLHeader.RTLHeaderID, calculationGroup.CalculationGroupID, calculationItem.CalculationItemID, taxYear, value, fcValue, lockInfo, false);

                            if (rtlItemPrevious.CreatedByUserID != 0)
                            {
                                rTLItems.Add(rtlItemPrevious.RTLItemID, rtlItem);
                            }
                        }
                    }
                }
            }

            // This block runs only when previousRTLHeaderID is 0. It requires an opening-balance
            // header and a ReportableTaxLoss template for the company.
            if (previousRTLHeaderID == 0)
            {
                RTLOBHeader rTLOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
                List<RTLOBItem> rTLOBItems = DatabaseSelector.SelectRTLOBItems(db, rTLOBHeader.RTLOBHeaderID);
                CalculationTemplate calculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, TemplateType.ReportableTaxLoss);
                List<CalculationGroup> calculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calculationTemplate.CalculationTemplateID);
                List<CalculationItem> calculationItems2 = FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeader(db, rTLOBHeader.RTLOBHeaderID);
                List<int> taxYears2 = rTLOBItems.FilterHistoryYear();
                foreach (CalculationGroup calculationGroup in calculationGroups)
                {
                    IEnumerable<CalculationItem> calculationItems3 = calculationItems2.FilterByGroup(calculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    foreach (int taxYear in taxYears2)
                    {
                        RTLOBItem rtlobItem = rTLOBItems.FilterByGroupAndTaxYear(calculationGroup.CalculationGroupID, taxYear);
                        // The sizes follow the opening-balance arrays, so each zero row keeps the same
                        // number of values.
                        decimal[] value = new decimal[rtlobItem.Values.Length];
                        decimal[] fcValue = new decimal[rtlobItem.FCValues.Length];


                        if (rtlobItem.CreatedByUserID != 0)
                        {
                            value = rtlobItem.Values;
                            fcValue = rtlobItem.FCValues;
                        }

                        RTLItem rtlItem = CreateHelper.CreateRTLItem(db, rTLHeader.RTLHeaderID, calculationGroup.CalculationGroupID, null, taxYear, value, fcValue, lockInfo, false);
                    }

                    if (calculationItems3.Any())
                    {
                        foreach (CalculationItem calculationItem in calculationItems3)
                        {
                            foreach (int taxYear in taxYears2)
                            {
                                RTLOBItem rtlobItem = rTLOBItems.FilterByGroupTaxYearAndCalculationItem(calculationGroup.CalculationGroupID, taxYear, calculationItem.CalculationItemID);
                                decimal[] value = new decimal[rtlobItem.Values.Length];
                                decimal[] fcValue = new decimal[rtlobItem.FCValues.Length];

                                if (rtlobItem.CreatedByUserID != 0)
                                {
                                    value = rtlobItem.Values;
                                    fcValue = rtlobItem.FCValues;
                                }

                                RTLItem rtlItem = CreateHelper.CreateRTLItem(db, rTLHeader.RTLHeaderID, calculationGroup.CalculationGroupID, calculationItem.CalculationItemID, taxYear, value, fcValue, lockInfo, false);
                            }
                        }
                    }
                }
            }

            // Rows from the previous worksheet or the opening balances are saved together in
            // this one call.
            await db.SaveChangesAsync();

            return new Tuple<RTLHeader, Dictionary<long, RTLItem>>(rTLHeader, rTLItems);
        }
#endif
    }
}
