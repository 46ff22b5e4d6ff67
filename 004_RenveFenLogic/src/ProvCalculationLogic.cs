#region

using DevExpress.Spreadsheet;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using Company = RenveFen.Framework.Model.Entities.Company;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

#endregion

namespace RenveFen.Logic
{
    public static partial class ProvCalculationLogic
    {
        /// <summary>
        /// Compares exact decimal values with no tolerance. Returns true when either the accrual or
        /// the provisional value differs from what is stored, so even a difference in the last
        /// decimal place triggers a logged write.
        /// </summary>
        private static bool provRTCItemChange(ProvRTCItem rtcItem, decimal newValue, decimal newProvValue)
        {
            var isDirty = false;
            if (newValue != rtcItem.CalculationValue)
            {
                isDirty = true;
            }
            if (newProvValue != rtcItem.ProvCalculationValue)
            {
                isDirty = true;
            }
            return isDirty;
        }

#if NOT_YET_COMPILING // written for another model, about 25 names exist nowhere: RoyaltyTypeEnum, ProvRTCCol, GrantCalcData, ViewProvRTCCalc, CalculationGroupTypeEnum, LicenseLogic, LicenceSection, SARSConfigLogic, YearEndAdjustmentLogic, SystemConstants, RTCIncomeType.Actual/Adjusted/Final, RoyaltyCalculation.GlobalValuesFromProvHeader, ProvRTCGlobalValue.ProvDescriptionData, ProvEstimationType.ListSequence/ProvTypeIsPercent, CalculationGroup.CalculationGroupTypeID/IsIncomeResult, Company.IsArchived, ProvTaxPeriod.EndDate, db.DisableValidation; the copy that fits the model is ProvCalculationLogic.CalculateProvRTC.cs (listed out: waits on CalculateProvisional)
        public static async Task CalculateProvRTC(IRenveFenDbContext db, int provHeaderID, LockInfo lockInfo,
            bool skipDesignatedEntityCalc = false)
        {
            var provHeader = db.ProvHeader.Single(x => x.ProvHeaderID == provHeaderID);
            var provHeaderCols = db.ProvHeaderCol.OfType<ProvRTCCol>().Where(x => x.ProvHeaderID == provHeaderID)
                .ToList();
            db.DisableValidation = true;

            var taxYear = provHeader.ProvTaxPeriod.ProvTaxYear;

            //disable validation to speed up transaction
            var softwareEditions = LicenseLogic.SoftwareEditionsFromLicense(LicenceSection.Product).ToList();
            // Sets the refined flag to 1 or 0 from the tax-year configuration, recording the
            // change through LogChange. Later passes overwrite this field with the calculated
            // percentage.
            var gotoProvRTCGlobalValueSetCalcOnRefined = new Action<ProvRTCGlobalValue>(x =>
            {
                //set all entities applicable to this htc year to calculate on refined royalties
                x.RoyaltyPctExclMinRefined =
                    SARSConfigLogic.GetProvTCConfigSection().GetProvSAConfigElementByTaxYear(taxYear)
                        .CalculateActualRoyaltyOnRefined
                        ? 1
                        : 0;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // The inner query does not depend on the column. Every RTC column therefore repeats
            // the same update over all global values of the header, and a header with no RTC
            // columns gets no update here.
            provHeaderCols.Where(x => x.GetType() == typeof(ProvRTCCol)).ToList().ForEach(item =>
            {
                db.ProvRTCGlobalValue.Where(
                        x =>
                            x.ProvHeaderID == provHeaderID)
                    .ToList().ForEach(x =>
                    {
                        LogLogic.LogChange(db.TransactionID, x.ProvRTCGlobalValueID, lockInfo.UserID, x,
                            gotoProvRTCGlobalValueSetCalcOnRefined);
                    });
            });

            // Only the first match is kept. When several global values carry a breakfast marker,
            // the lowest-order row returned by the database is the one passed on to
            // setHKItemAmount.
            var breakfastGlobalValueId = db.ProvRTCGlobalValue
                .Where(x => x.ProvHeaderID == provHeaderID && x.ProvDescriptionData != null &&
                            (x.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO) ||
                             x.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO_CAP)))
                .Select(x => x.ProvRTCGlobalValueID)
                .FirstOrDefault();

            Func<ViewProvRTCCalc, decimal> getFinalTaxableIncome = x => x.ChargableAmount;
            // The royalty set depends on whether a breakfast scenario row exists. Without one,
            // refinement and mineral royalties are both included. With one, an extra (false,
            // Mineral) entry is added, so the mineral royalty is also built in its second form.
            var globalValues = CalculationLogic.RoyaltyCalculation<string>
                .GlobalValuesFromProvHeader(db, provHeader, includeBreakfast:
#pragma warning disable
                    breakfastGlobalValueId ==
#pragma warning restore
                    default
                        ? new ValueTuple<bool, RoyaltyTypeEnum>[]
                        {
                            new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Refinement),
                            new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Mineral)
                        }
                        : new ValueTuple<bool, RoyaltyTypeEnum>[]
                        {
                            new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Refinement),
                            new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Mineral),
                            new ValueTuple<bool, RoyaltyTypeEnum>(false, RoyaltyTypeEnum.Mineral)
                        });
            var royaltyCalculation =
                new CalculationLogic.RoyaltyCalculation<string>(globalValues);

            var gt = new GrantCalcData(db, skipDesignatedEntityCalc);



            var estimationTypes =
                db.ProvEstimationType.Where(x =>
                        x.ListSequence.HasValue && x.ListSequence > 0 && !x.ProvTypeIsPercent && x.UseAccrual)
                    .ToList();
            var calculationGroups = db.CalculationGroup.Where(x =>
                    x.CalculationGroupTypeID == (int)CalculationGroupTypeEnum.ProvisionalRTC && x.IsIncomeResult &&
                    x.Sequence.HasValue && x.Sequence.Value > 0)
                .ToList();

            var coList = db.Company.Where(x => !x.IsArchived).ToList();


            // load all the capex calc data once to prevent time-outs
            var capexCalcData =
                new Dictionary<ProvEstimationType, Dictionary<RTCLogic.RTCIncomeType, List<CalculationLogic.CapexCalcData>>>();
            // Capex data is built once for each estimation type, each of the three income stages
            // and each non-archived company before the main loops run. The loops can then reuse it
            // instead of querying per item.
            estimationTypes.ForEach(provEstimationType =>
            {
                capexCalcData[provEstimationType] = new Dictionary<RTCLogic.RTCIncomeType, List<CalculationLogic.CapexCalcData>>();
                new List<RTCLogic.RTCIncomeType>
                    { RTCLogic.RTCIncomeType.Actual, RTCLogic.RTCIncomeType.Adjusted, RTCLogic.RTCIncomeType.Final }.ForEach(
                    it =>
                    {
                        capexCalcData[provEstimationType][it] = new List<CalculationLogic.CapexCalcData>();
                        coList.ForEach(co =>
                        {
                            capexCalcData[provEstimationType][it].Add(RTCLogic.GetCapexCalcData(db, co, provEstimationType,
                                provHeader.ProvTaxPeriod.ProvTaxYear,
                                provHeader.ProvTaxPeriod.StartDate, provHeader.ProvTaxPeriod.EndDate, it));
                        });
                    });
            });
            // ************************************************************************

            var RTC_K = calculationGroups.Single(x => x.Code == "RTC_K");
            // The dirty test compares the raw incoming values, but what is stored depends on the
            // estimation type. CalculationValue is written only for accrual types and
            // ProvCalculationValue only for estimate types; otherwise 0 is stored. Every type in
            // estimationTypes has UseAccrual set, so CalculationValue always takes the new value
            // in these loops.
            Func<ProvRTCItem, ProvEstimationType, decimal, decimal, bool> SetRtcItem = (item, estimationType, value,
                provValue) =>
            {
                var isDirty = false;
                if (provRTCItemChange(item, value, provValue))
                {
                    isDirty = true;
                    // The write goes through LogLogic.LogChange, so the change is recorded against
                    // db.TransactionID and the user in the same step. Assigning the properties
                    // directly would skip that record.
                    LogLogic.LogChange(db.TransactionID, item.ProvRTCItemID, lockInfo.UserID, item, x =>
                    {
                        x.CalculationValue = estimationType.UseAccrual ? value : 0;
                        x.ProvCalculationValue = estimationType.UseEstimate ? provValue : 0;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                return isDirty;
            };



            foreach (var provEstimationType in estimationTypes) //Final, Estimate, etc.
            {
                foreach (RTCLogic.RTCIncomeType incomeType in new List<RTCLogic.RTCIncomeType>
                         //Actual, Adjusted, Final
                         { RTCLogic.RTCIncomeType.Actual, RTCLogic.RTCIncomeType.Adjusted, RTCLogic.RTCIncomeType.Final })
                {
                    var ebitTotals = new Dictionary<int, decimal>(); //cic.CompanyIncomeCategoryID, Ebit
#pragma warning disable
                    var provEBITTotals = new Dictionary<int, decimal>(); //cic.CompanyIncomeCategoryID, Ebit
#pragma warning restore
                    // Seeds a zero total for every category that has an RTC_K item for this
                    // estimation type. The += below and the lookups when writing global values
                    // rely on these keys existing.
                    db.ProvRTCItem.Where(
                            x =>
                                x.ProvHeaderID == provHeaderID && x.CompanyIncomeCategoryID.HasValue &&
                                x.CalculationGroupID == RTC_K.CalculationGroupID
                                && x.ProvEstimationTypeID == provEstimationType.ProvEstimationTypeID)
                        .ToList().ForEach(ii =>
                        {
                            ebitTotals[ii.CompanyIncomeCategoryID.Value] = 0;
                        });
                    // Same query as above. It seeds the provisional-only totals so both
                    // dictionaries always hold the same keys.
                    db.ProvRTCItem.Where(
                            x =>
                                x.ProvHeaderID == provHeaderID && x.CompanyIncomeCategoryID.HasValue &&
                                x.CalculationGroupID == RTC_K.CalculationGroupID
                                && x.ProvEstimationTypeID == provEstimationType.ProvEstimationTypeID)
                        .ToList().ForEach(ii =>
                        {
                            provEBITTotals[ii.CompanyIncomeCategoryID.Value] = 0;
                        });


                    provHeaderCols.Where(x => x.GetType() == typeof(ProvRTCCol)).ToList().ForEach(x =>
                    {

                        x.CompanyRTCItem.ToList().ForEach(z =>
                        {

                            var cic = z.CompanyIncomeCategory;
                            var company = cic.Company;

                            var cltns = cic.CompanyIncomeCategoryLossTypes.Select(i => i.LossType).ToList();
                            var isLossOrShearingBack = LossCalcLogic.IsLossOrShearingBack(cltns, company);

                            var rtcEntries = CalculationLogic.CalculationLogicSetManager.
                                getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence > 4)
                                .ToList();
                            // Grant entries (sequence 5) are evaluated only in the Actual stage.
                            // Entries with sequence 6 and 7 are appended to rtcEntries only in
                            // that stage as well.
                            if (incomeType == RTCLogic.RTCIncomeType.Actual)
                            {
                                var rtcEntriesGrant = CalculationLogic.CalculationLogicSetManager.
                                                     getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 5)
                                .ToList();
                                var additionalCalcItems = CalculationLogic.CalculationLogicSetManager.
                                    getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 6)
                                .ToList();
                                rtcEntries.AddRange(additionalCalcItems);
                                additionalCalcItems = CalculationLogic.CalculationLogicSetManager.
                                    getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 7)
                                .ToList();
                                rtcEntries.AddRange(additionalCalcItems);
                                var royaltyGrant0 = royaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(incomeType);

                                rtcEntriesGrant.ForEach(ci =>
                                {
                                    RTCGroups.RTCGroupItem item;
                                    // When the column has VAT return items, the same list is
                                    // passed both to the group-item builder and to getVal.
                                    // Otherwise null is passed to both.
                                    if (x.ProvVATReturnItems != null)
                                    {
                                        item = RTCLogicGroups.RTCCalculationGroupItems.getItemByTypeForProvEst(
                                                new RTCGroups.getRTCGroupItemsForProvisional(db, company.CompanyID, taxYear, null,
                                                    getFinalTaxableIncome, royaltyGrant0, 0, false, incomeType, x.ProvVATReturnItems.ToList()), ci)
                                            .getVal(db, lockInfo.DatabaseName, gt, x.ProvHeaderColID, provEstimationType.ProvEstimationTypeID,
                                                x.ProvVATReturnItems.ToList(), cic.IsArrears ?? false);

                                    }
                                    else
                                    {
                                        item = RTCLogicGroups.RTCCalculationGroupItems.getItemByTypeForProvEst(
                                                new RTCGroups.getRTCGroupItemsForProvisional(db, company.CompanyID, taxYear, null,
                                                    getFinalTaxableIncome, royaltyGrant0, 0, false, incomeType, null), ci)
                                            .getVal(db, lockInfo.DatabaseName, gt,
                                                x.ProvHeaderColID, provEstimationType.ProvEstimationTypeID, null, cic.IsArrears ?? false);
                                    }
                                    // Only the Actual stage reaches here, and the grant result is
                                    // written onto the column's own item z.
                                    SetRtcItem(z, provEstimationType, item.Item1, item.Item2);
                                });
                            }
                            ProvCalculationLogic.SetProvizionalRtcGold(db, taxYear, cic, incomeType, isLossOrShearingBack, getFinalTaxableIncome,
                                x.ProvHeaderColID,
                                z.ProvRTCItemID, lockInfo, skipDesignatedEntityCalc);

                            var rtcEntriesIncremental = CalculationLogic.CalculationLogicSetManager.
                                                         getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 1);
                            // Last throws InvalidOperationException when the company has no
                            // sequence 1 entries for the tax year, so such a category stops the
                            // whole calculation.
                            var rtcEntriesTotalIncome =
                                rtcEntriesIncremental.OrderBy(ri => ri.Sequence).Last();

                            var abc = rtcEntriesIncremental.Where(ci => ci.Sequence == 1).ToList();
                            if (!defaultEBITROI.ContainsKey(default) ||
                                !abc.Contains(rtcEntriesTotalIncome))
                            {
                                // ebitTotals accumulates accrual plus provisional, and
                                // provEBITTotals accumulates provisional only. Example: an item
                                // holding CalculationValue 200 and ProvCalculationValue 50 adds
                                // 250 to ebitTotals and 50 to provEBITTotals. The key must have
                                // been seeded above, otherwise the += throws KeyNotFoundException.
                                ebitTotals[cic.CompanyIncomeCategoryID] +=
                                    (z.CalculationValue + z.ProvCalculationValue);
                                provEBITTotals[cic.CompanyIncomeCategoryID] += z.ProvCalculationValue;
                            }
                        });
                    });


                    var coIDs = db.ProvRTCItem
                        .Where(y => y.ProvHeaderID == provHeader.ProvHeaderID && y.Company.CompanyID > 0).Select(x => x.Company.CompanyID)
                        .Distinct()
                        .ToList();
                    var MKroyaltyCalcList = new List<CalculationLogic.RoyaltyCalculation<Tuple<int, string>>>();
                    // Builds one royalty calculation per company that has RTC items on this
                    // header, including refinement and mineral royalties only.
                    foreach (var coID in coIDs)
                    {
                        var globalValuesMk =
                            CalculationLogic.RoyaltyCalculation<Tuple<int, string>>.GlobalValuesFromProvHeader(db,
                                provHeader, coID, null, new[]
                                {
                                    new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Refinement),
                                    new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Mineral)
                                }, true);

                        var tempMKroyaltyCalculation =
                            new CalculationLogic.RoyaltyCalculation<Tuple<int, string>>(globalValuesMk);
                        MKroyaltyCalcList.Add(tempMKroyaltyCalculation);
                    }

                    // The empty royalty calculation is used for MK housekeeping. The per-company
                    // list built above is passed only to the represented-item step.
                    var MKroyaltyCalc = new CalculationLogic.RoyaltyCalculation<Tuple<int, string>>();

                    // Housekeeping items are applied only when this check returns true for the
                    // header's period end and tax year. Otherwise the totals come from the item
                    // values alone.
                    if (YearEndAdjustmentLogic.GotoProvHKPaymentDisallowedRefined(db, provHeader.ProvTaxPeriod.EndDate,
                            provHeader.ProvTaxPeriod.ProvTaxYear, provHeader.ProvHeaderID))
                    {
                        provHeaderCols.Where(x => x.GetType() == typeof(ProvRTCCol)).ToList().ForEach(x =>
                        {
                            x.CompanyRTCItem.ToList().ForEach(z =>
                            {
                                var cic = z.CompanyIncomeCategory;
                                // For the partnership correction entity, each housekeeping item is
                                // booked against a different category. That category belongs to
                                // the header's company and matches the item's income category
                                // group and the mine type, so exactly one such category must exist
                                // or Single throws.
                                if (cic.Company.CompanyID ==
                                    SystemConstants.COMPANYID_PARTNERSHIP_CORRECTION_ENTITY_M_K)
                                {
                                    // Items marked OnlyExportImport are taken only when the tax
                                    // year has variable housekeeping enabled.
                                    cic.HousekeepingItems.Where(y =>
                                        y.ProvisionalTax && (!y.OnlyExportImport ||
                                                             TaxYearConfigLogic.GetTaxYearConfigBoolValueByTaxYear(
                                                                 db,
                                                                 provHeader.ProvTaxPeriod.ProvTaxYear,
                                                                 TaxYearConfigLogic.TaxYearConfigBoolValues
                                                                     .IsVariableHousekeeping))).ToList().ForEach(y =>
                                    {
                                        var tempCCic = db.CompanyIncomeCategory.Where(r =>
                                            x.ProvHeader.Company.CompanyID == r.CompanyID &&
                                            r.IncomeCategoryGroupID == y.HousekeepingItem.IncomeCategoryGroupID
                                            && r.IsHousekeepingExclusionGroup == null &&
                                            r.IncomeCategory.IsActive && r.MineTypeID == cic.MineTypeID).Single();
                                    setHKItemAmount(db, lockInfo: lockInfo, provHeaderID: provHeaderID, y: y,
                                        rtcItem: z,
                                        differentCCic: tempCCic,
                                        RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem, estimationType: provEstimationType,
                                        incomeType: incomeType, provEBITTotals: provEBITTotals,
                                        royaltyCalculation:
                                        MKroyaltyCalc, breakfastGlobalValueId: breakfastGlobalValueId,
                                        balancingReturnLinkIndex: default);
                                    });
                                }
                                else
                                {
                                    cic.HousekeepingItems.Where(y =>
                                        y.ProvisionalTax && y.IsMK && (!y.OnlyExportImport ||
                                                                       TaxYearConfigLogic
                                                                           .GetTaxYearConfigBoolValueByTaxYear(
                                                                               db,
                                                                               provHeader.ProvTaxPeriod
                                                                                   .ProvTaxYear,
                                                                               TaxYearConfigLogic.TaxYearConfigBoolValues
                                                                                   .IsVariableHousekeeping)))
                                                               .ToList()
                                                               .ForEach(y =>
                                                               {
                                                                   setHKItemAmount(db, lockInfo: lockInfo,
                                                                       provHeaderID: provHeaderID, y: y,
                                                                       rtcItem: z,
                                                                       differentCCic: null,
                                                                       RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                                       estimationType: provEstimationType,
                                                                       incomeType: incomeType,
                                                                       provEBITTotals: provEBITTotals,
                                                                       royaltyCalculation:
                                                                       MKroyaltyCalc,
                                                                       breakfastGlobalValueId:
                                                                       breakfastGlobalValueId
                                                                   );
                                                               });
                                }

                                // BROW-only housekeeping requires variable housekeeping for the
                                // tax year, whether or not OnlyExportImport is set.
                                cic.HousekeepingItems.Where(y =>
                                    y.ProvisionalTax &&
                                    (y.OnlyBrowHousekeeping ?? false) &&
                                    TaxYearConfigLogic.GetTaxYearConfigBoolValueByTaxYear(db,
                                        provHeader.ProvTaxPeriod.ProvTaxYear,
                                        TaxYearConfigLogic.TaxYearConfigBoolValues.IsVariableHousekeeping)).ToList()
                                    .ForEach(
                                        y =>
                                        {
                                            setHKItemAmount(db, lockInfo: lockInfo,
                                                provHeaderID: provHeaderID, y: y,
                                                rtcItem: z,
                                                differentCCic: null,
                                                RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                estimationType: provEstimationType,
                                                incomeType: incomeType, provEBITTotals: provEBITTotals,
                                                royaltyCalculation: royaltyCalculation,
                                                balancingReturnLinkIndex: default,
                                                breakfastGlobalValueId: breakfastGlobalValueId);
                                        });

                                //set HK and BROW for the comany cic.CompanyID only
                                cic.CompanyIncomeCategoryBalancingReturnLinks.ToList().ForEach(r =>
                                {
                                    // Only MK items for gold mines on the linked balancing return,
                                    // using the MK royalty calculation.
                                    r.BalancingReturn.HousekeepingItems.Where(y =>
                                            y.ProvisionalTax && y.IsMK && y.MineTypeID == (int)MineTypeEnum.Gold &&
                                            (!y.OnlyExportImport || TaxYearConfigLogic.GetTaxYearConfigBoolValueByTaxYear(
                                                 db,
                                                 provHeader.ProvTaxPeriod.ProvTaxYear,
                                                 TaxYearConfigLogic.TaxYearConfigBoolValues.IsVariableHousekeeping)))
                                        .ToList()
                                        .ForEach(y =>
                                                              {
                                                                  setHKItemAmount(db, lockInfo: lockInfo,
                                                                      provHeaderID: provHeaderID, y: y,
                                                                      rtcItem: z,
                                                                      differentCCic: null,
                                                                      RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                                      estimationType: provEstimationType,
                                                                      incomeType: incomeType,
                                                                      provEBITTotals: provEBITTotals,
                                                                      royaltyCalculation:
                                                                      MKroyaltyCalc,
                                                                      balancingReturnLinkIndex: default,
                                                                      breakfastGlobalValueId:
                                                                      breakfastGlobalValueId
                                                                      );
                                                              });
                                    r.BalancingReturn.HousekeepingItems.Where(y =>
                                            y.ProvisionalTax &&
                                            (y.OnlyBrowHousekeeping ?? false) &&
                                            TaxYearConfigLogic.GetTaxYearConfigBoolValueByTaxYear(db,
                                                provHeader.ProvTaxPeriod.ProvTaxYear,
                                                TaxYearConfigLogic.TaxYearConfigBoolValues.IsVariableHousekeeping))
                                        .ToList().ForEach(y =>
                                        {
                                            setHKItemAmount(db, lockInfo: lockInfo,
                                                provHeaderID: provHeaderID, y: y,
                                                rtcItem: z,
                                                differentCCic: null,
                                                RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                estimationType: provEstimationType,
                                                incomeType: incomeType, provEBITTotals: provEBITTotals,
                                                royaltyCalculation: royaltyCalculation,
                                                balancingReturnLinkIndex: default,
                                                breakfastGlobalValueId: breakfastGlobalValueId);
                                        });
                                    //set HK only for balancing return items where cic.CompanyID != r.BalancingReturn.Company.CompanyID so no BROW
                                    r.BalancingReturn.HousekeepingItems.Where(y =>
                                        y.ProvisionalTax &&
                                        ((cic.Company.CompanyID !=
                                          r.BalancingReturn.Company.CompanyID && y.IsBalancingReturn) ||
                                         (r.BalancingReturn.Company.CompanyID ==
                                          SystemConstants.COMPANYID_PARTNERSHIP_CORRECTION_ENTITY_M_K &&
                                          y.IncomeCategoryGroupID == (int)IncomeCategoryGroupEnum.MKAllocationCapital)
                                        ) && (!y.OnlyExportImport ||
                                              TaxYearConfigLogic.GetTaxYearConfigBoolValueByTaxYear(
                                                  db,
                                                  provHeader.ProvTaxPeriod.ProvTaxYear,
                                                  TaxYearConfigLogic.TaxYearConfigBoolValues
                                                      .IsVariableHousekeeping))).ToList().ToList()
                                        .ForEach(y =>
                                                              {
                                                                  // The column must hold exactly one item for the
                                                                  // housekeeping item's category, or Single throws.
                                                                  var z2 = x.CompanyRTCItem.Single(v =>
                                                                      v.CompanyIncomeCategory.CompanyIncomeCategoryID ==
                                                                      y.CompanyIncomeCategoryID);

                                                                  setHKItemAmount(db, lockInfo: lockInfo,
                                                                      provHeaderID: provHeaderID, y: y,
                                                                      rtcItem: z2,
                                                                      differentCCic: null,
                                                                      RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                                      estimationType: provEstimationType,
                                                                      incomeType: incomeType,
                                                                      provEBITTotals: provEBITTotals,
                                                                      royaltyCalculation:
                                                                      royaltyCalculation,
                                                                      balancingReturnLinkIndex: default,
                                                                      //BROW sets RBP undesignated rate on EBIT etc specific to entity, not grp of operations
                                                                      balancingReturnId:
                                                                      r.BalancingReturn.Company.CompanyID,
                                                                      balancingReturnLinkIndexForBalHK: r.SortOrder,
                                                                      breakfastGlobalValueId:
                                                                      breakfastGlobalValueId);
                                                              });
                                    // MK allocation capital is excluded here because the branch
                                    // above already handles it for the partnership correction
                                    // entity.
                                    r.BalancingReturn.HousekeepingItems.Where(y =>
                                        y.ProvisionalTax &&
                                        y.IsMK &&
                                        y.MineTypeID == (int)MineTypeEnum.Gold &&
                                        y.IncomeCategoryGroupID != (int)IncomeCategoryGroupEnum.MKAllocationCapital &&
                                        (!y.OnlyExportImport ||
                                         TaxYearConfigLogic.GetTaxYearConfigBoolValueByTaxYear(db,
                                             provHeader.ProvTaxPeriod.ProvTaxYear,
                                             TaxYearConfigLogic.TaxYearConfigBoolValues.IsVariableHousekeeping))).ToList().ToList()
                                        .ForEach(y =>
                                                              {
                                                                  var z2 = x.CompanyRTCItem.Single(v =>
                                                                      v.CompanyIncomeCategory.CompanyIncomeCategoryID ==
                                                                      y.CompanyIncomeCategoryID);

                                                                  setHKItemAmount(db, lockInfo: lockInfo,
                                                                      provHeaderID: provHeaderID, y: y,
                                                                      rtcItem: z2,
                                                                      differentCCic: null,
                                                                      RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                                      estimationType: provEstimationType,
                                                                      incomeType: incomeType,
                                                                      provEBITTotals: provEBITTotals,
                                                                      royaltyCalculation:
                                                                      MKroyaltyCalc,
                                                                      balancingReturnLinkIndex: default,
                                                                      //BROW sets RBP undesignated rate on EBIT etc specific to entity, not grp of operations
                                                                      balancingReturnId:
                                                                      r.BalancingReturn.Company.CompanyID,
                                                                      balancingReturnLinkIndexForBalHK: r.SortOrder,
                                                                      breakfastGlobalValueId:
                                                                      breakfastGlobalValueId);
                                                              });



                                    // BROW-only items from another company's balancing return are
                                    // posted to that category's item in this column. The balancing
                                    // return's company and link sort order are passed so the rate
                                    // is specific to that entity.
                                    r.BalancingReturn.HousekeepingItems.Where(y =>
                                        y.ProvisionalTax &&
                                        (y.OnlyBrowHousekeeping ?? false) &&
                                        cic.Company.CompanyID !=
                                        r.BalancingReturn.Company.CompanyID).ToList().ForEach(y =>
                                        {
                                            var z2 = x.CompanyRTCItem.Single(v =>
                                                v.CompanyIncomeCategory.CompanyIncomeCategoryID ==
                                                y.CompanyIncomeCategoryID);
                                            setHKItemAmount(db, lockInfo: lockInfo,
                                                provHeaderID: provHeaderID, y: y,
                                                rtcItem: z2,
                                                differentCCic: null,
                                                RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                estimationType: provEstimationType,
                                                incomeType: incomeType,
                                                provEBITTotals: provEBITTotals,
                                                royaltyCalculation: royaltyCalculation,
                                                balancingReturnLinkIndex: default,
                                                //BROW sets RBP undesignated rate on EBIT etc specific to entity, not grp of operations
                                                balancingReturnId: r.BalancingReturn.Company.CompanyID,
                                                balancingReturnLinkIndexForBalHK: r.SortOrder,
                                                breakfastGlobalValueId: breakfastGlobalValueId);
                                        });

                                    // BROW-only items from the same company are posted to z, but
                                    // only when the income category and IsMine also match the
                                    // balancing return.
                                    r.BalancingReturn.HousekeepingItems.Where(y =>
                                        y.ProvisionalTax &&
                                        (y.OnlyBrowHousekeeping ?? false) &&
                                        cic.Company.CompanyID ==
                                        r.BalancingReturn.Company.CompanyID &&
                                        cic.IncomeCategoryID == r.BalancingReturn.IncomeCategoryID &&
                                        cic.IsMine == r.BalancingReturn.IsMine).ToList().ForEach(y =>
                                        {
                                            setHKItemAmount(db, lockInfo: lockInfo,
                                                provHeaderID: provHeaderID, y: y,
                                                rtcItem: z,
                                                differentCCic: null,
                                                RTC_K: RTC_K, x: x, SetRtcItem: SetRtcItem,
                                                estimationType: provEstimationType,
                                                incomeType: incomeType,
                                                provEBITTotals: provEBITTotals,
                                                royaltyCalculation: royaltyCalculation,
                                                balancingReturnLinkIndex: default,
                                                //BROW sets RBP undesignated rate on EBIT etc specific to entity, not grp of operations
                                                balancingReturnId: r.BalancingReturn.Company.CompanyID,
                                                balancingReturnLinkIndexForBalHK: r.SortOrder,
                                                breakfastGlobalValueId: breakfastGlobalValueId);
                                        });
                                });

                                // Runs once for every RTC item in the column, after all
                                // housekeeping for that item, using the provisional totals
                                // accumulated so far.
                                CalculateRepresentedItemUnAppliedHKByIncomeCategoryGroup(db, provHeader, lockInfo,
                                    cic, provEBITTotals,
                                    royaltyCalculationList: MKroyaltyCalcList);
                            });
                        });

                    }

                    // Global values are overwritten on every estimation-type and income-type pass,
                    // and once more for each RTC column. The values left afterwards come from the
                    // last estimation type in the list and the Final income stage.
                    provHeaderCols.Where(x => x.GetType() == typeof(ProvRTCCol)).ToList().ForEach(x =>
                    {
                        db.ProvRTCGlobalValue.Where(
                                y =>
                                    y.ProvHeaderID == provHeaderID)
                            .ToList().ForEach(y =>
                            {
                                // Each global value's company must have exactly one income
                                // category with IsRefined unset, otherwise Single throws. That
                                // category must also have an RTC_K item for the current estimation
                                // type, or the dictionary lookup throws.
                                y.AdjustedEBIT = ebitTotals[
                                    db.CompanyIncomeCategory.Single(z => z.CompanyID == y.CompanyID
                                                                         && !z.IsRefined.HasValue).CompanyIncomeCategoryID];
                                y.AdjustedProvisonalEBIT = provEBITTotals[
                                    db.CompanyIncomeCategory.Single(z => z.CompanyID == y.CompanyID
                                                                         && !z.IsRefined.HasValue).CompanyIncomeCategoryID];
                                // The RTC pass stores the percentage for the current income stage.
                                // It replaces the 1/0 flag that was set at the start of the
                                // method.
                                y.RoyaltyPctExclMinRefined = royaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(incomeType);

                                // The breakfast percentage is applied only when the record is new
                                // or being recalculated, and only while the value is unset or
                                // still 1. Any other value already present is kept.
                                if ((lockInfo.IsNewRecord || lockInfo.IsRecalculating) && (y.PercentageChangeInFinalCTax == null || y.PercentageChangeInFinalCTax == 1) && y.ProvDescriptionData != null)
                                {
                                    // BREAKFAST_SCENARIO is tested first, so a description
                                    // containing both markers gets 0.75 rather than 0.8125.
                                    if (y.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO))
                                    {
                                        y.PercentageChangeInFinalCTax = 0.75M;
                                    }
                                    else if (y.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO_CAP))
                                    {
                                        y.PercentageChangeInFinalCTax = 0.8125M;
                                    }

                                }
                            });
                    });
                }
            }
#pragma warning disable
            db.DisableValidation = false;
#pragma warning restore
        }
#endif

        /// <summary>
        /// Each argument left null is ignored, so a caller can test only the values it is about to
        /// set. Comparing against default means any nonzero absolute difference counts. For
        /// example, a stored 10.00 against a new 10.001 is dirty, and 10.00 against 10.0 is not,
        /// because decimal equality ignores trailing zeros.
        /// </summary>
        public static bool provCTCItemChange(ProvCTCItem provCTCItem, decimal? calcValue = null,
            decimal? fcCalcValue = null, decimal? provCalcValue = null,
            decimal? provFCCalcValue = null)
        {
            var isDirty = false;
            if (calcValue != null && Math.Abs(provCTCItem.CalculationValue - calcValue.Value) > default(decimal))
            {
                isDirty = true;
            }
            if (provCalcValue != null && Math.Abs(provCTCItem.ProvCalculationValue - provCalcValue.Value) > default(decimal))
            {
                isDirty = true;
            }
            if (fcCalcValue != null && Math.Abs(provCTCItem.FCCalculationValue - fcCalcValue.Value) > default(decimal))
            {
                isDirty = true;
            }
            if (provFCCalcValue != null && Math.Abs(provCTCItem.ProvFCCalculationValue - provFCCalcValue.Value) > default(decimal))
            {
                isDirty = true;
            }
            return isDirty;
        }

        /// <summary>
        /// Calculates the Assessable Loss Limitation calculations for a provisional.
        /// This will return the same data structure as the assessment – IReadOnlyList<AssessableLossLimitationCompanyData>(), but all data is reflected as per the provisional with relevant provisional characteristics such as:
        ///•	ED = refined value
        ///•	Percentage use as relevant to the estimation type,
        ///•	Taxable income per incomecategory is relevant to the provisional values.
        /// </summary>
        /// <param name="db">Transaction context</param>
        /// <param name="provHeaderId">Provisional Header ID</param>
        /// <returns>IReadOnlyList<AssessableLossLimitationCompanyData>()</returns>
        public static IReadOnlyList<AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData>
            GetAssessableLossLimitationDataForProvCtc(IRenveFenDbContext db, int provHeaderId, Company thisCompany,
                int provisionalEstimationTypeId)
        {
            // The tonnage threshold is 1,000,000 only for a South African jurisdiction company
            // that is not a division in the header's tax year, or that is a designated entity. In
            // every other case it stays 0.
            var isSouthAfricanJurisdiction =
                AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);
            var isDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, thisCompany.CompanyID);

            var provHeader = db.ProvHeader.Include(x => x.ProvTaxPeriod.ProvTaxYear)
                .Single(x => x.ProvHeaderID == provHeaderId);

            // -1 is passed unchanged to CalculateProvisional as the default minerals percentage.
            const decimal percentageDefaultMinerals = -1;
            decimal tonnageThreshold = 0;

            if (isSouthAfricanJurisdiction == true &&
                (thisCompany.IsCompanyDivision(provHeader.ProvTaxPeriod.ProvTaxYear) == false || isDesignatedEntity))
            {
                tonnageThreshold = 1000000;
            }

            // Only the flags derived above shape the call. thisCompany is not passed on.
            return AssessableLossLimitationCalculator.CalculateProvisional(db, provHeaderId, provisionalEstimationTypeId,
                percentageDefaultMinerals, tonnageThreshold);
        }

#if NOT_YET_COMPILING // only copy of CalculateProvisional (every provisional write route and CalculateProvRTC wait on it), written for another model, about 30 names exist nowhere: ProvCTCCol, ProvRTCCol, GrantCalcData, ViewProvRTCCalc, RoyaltyTypeEnum, CalculationGroupTypeEnum, LicenseLogic, LicenceSection, SystemConstants, RTCIncomeType.Actual/Adjusted/Final, RoyaltyCalculation.GlobalValuesFromProvHeader, ProvRTCGlobalValue.AdjustedEBIT/AdjustedProvisonalEBIT/CompanyID/PercentageChangeInFinalCTax/ProvDescriptionData, ProvEstimationType.ListSequence/ProvTypeIsPercent, ProvHeaderCol.CompanyID, CalculationGroup.CalculationGroupTypeID/IsIncomeResult, Company.IsArchived, LockInfo.IsNewRecord/IsRecalculating, db.DisableValidation, Workbook.Worksheets on the 005 entity
        public static async Task CalculateProvisional(IRenveFenDbContext db, int provHeaderID, LockInfo lockInfo,
            bool skipDesignatedEntityCalc = false)
        {
            var provHeader = db.ProvHeader.Single(x => x.ProvHeaderID == provHeaderID);
            var provHeaderCols = db.ProvHeaderCol.OfType<ProvCTCCol>().Where(x => x.ProvHeaderID == provHeaderID)
                .ToList();
            db.DisableValidation = true;
            //disable validation to speed up transaction
            var softwareEditions = LicenseLogic.SoftwareEditionsFromLicense(LicenceSection.Product).ToList();

            var taxYear = provHeader.ProvTaxPeriod.ProvTaxYear;

            provHeaderCols.Where(x => x.GetType() == typeof(ProvCTCCol)).ToList().ForEach(x =>
            {

                // The fallback below runs only when the header has no RTC global values at all.
                if (db.ProvRTCGlobalValue.Where(
                    y =>
                        y.ProvHeaderID == provHeaderID).ToList().Count == default)
                {
#pragma warning disable
                    ProvRTCCol provRTCCol = null;
#pragma warning restore
                    // Each CTC column must have exactly one group column among its variable items.
                    var ext =
                        ((ProvCTCCol.ProvGroupCol)((ProvCTCCol)x).VariableItems.Where(v =>
                            v.GetType() == typeof(ProvCTCCol.ProvGroupCol)).Single());
                    // Links with a default column id are skipped.
                    if (ext.CalculatedFrom.Where(cf => cf.ProvHeaderColID != default).Select(cf =>
                        db.ProvHeaderCol.Single(phc => phc.ProvHeaderColID == cf.ProvHeaderColID)).Any(dbCol =>
                        typeof(ProvRTCCol).IsAssignableFrom(dbCol.GetType())))
                    {
                        // Exactly one of the linked columns may be an RTC column, or Single
                        // throws.
                        provRTCCol = ext.CalculatedFrom.Where(cf => cf.ProvHeaderColID != default).Select(cf => db.ProvHeaderCol.Single(
                                phc => phc.ProvHeaderColID == cf.ProvHeaderColID))
                            .Single(dbCol =>
                                typeof(ProvRTCCol).IsAssignableFrom(dbCol.GetType()));

                    }
                    // A column linked to no RTC column has no EBIT to carry, so it is skipped.
                    if (provRTCCol == null)
                        return;

                    // The nullable cast makes Sum return null on no rows, and the ?? turns that
                    // into 0 instead of throwing.
                    var ebit =
                        db.CompanyIncomeCategory.Where(
                                y => y.CompanyID == provRTCCol.ProvHeader.Company.CompanyID && !y.IsRefined.HasValue)
                            .SelectMany(y => y.RTCCompanyItems)
                            .Where(y => y.ProvRTCCol.ProvHeaderColID == provRTCCol.ProvHeaderColID).Sum(y =>
                                (decimal?)(y.CalculationValue + y.ProvCalculationValue)) ?? 0;

                    var provEBIT =
                        db.CompanyIncomeCategory.Where(
                                y => y.CompanyID == provRTCCol.ProvHeader.Company.CompanyID && !y.IsRefined.HasValue)
                            .SelectMany(y => y.RTCCompanyItems)
                            .Where(y => y.ProvRTCCol.ProvHeaderColID == provRTCCol.ProvHeaderColID).Sum(y =>
                                (decimal?)y.ProvCalculationValue) ?? 0;

                    // Built from the column's header. The Final stage is used for the percentage.
                    var colRoyaltyCalculation = new CalculationLogic.RoyaltyCalculation<string>(x.ProvHeader);

                    db.ProvRTCGlobalValue.Where(
                            y =>
                                y.ProvHeaderID == provHeaderID)
                        .ToList().ForEach(y =>
                        {
                            y.AdjustedEBIT = ebit;
                            y.AdjustedProvisonalEBIT = provEBIT;
                            y.RoyaltyPctExclMinRefined =
                                colRoyaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(RTCLogic.RTCIncomeType
                                    .Final);

                            if ((lockInfo.IsNewRecord || lockInfo.IsRecalculating) && (y.PercentageChangeInFinalCTax == null || y.PercentageChangeInFinalCTax == 1) && y.ProvDescriptionData != null)
                            {
                                if (y.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO))
                                {
                                    y.PercentageChangeInFinalCTax = 0.75M;
                                }
                                else if (y.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO_CAP))
                                {
                                    y.PercentageChangeInFinalCTax = 0.8125M;
                                }

                            }
                        });
                }
            });

            Func<ViewProvRTCCalc, decimal> getFinalTaxableIncome = x => x.ChargableAmount;
            var globalValues = CalculationLogic.RoyaltyCalculation<string>
                .GlobalValuesFromProvHeader(db, provHeader, new ValueTuple<bool, RoyaltyTypeEnum>(true,
                    RoyaltyTypeEnum.Refinement), new ValueTuple<bool, RoyaltyTypeEnum>(true, RoyaltyTypeEnum.Mineral));
            var royaltyCalculation =
                new CalculationLogic.RoyaltyCalculation<string>(globalValues);
            var gt = new GrantCalcData(db, skipDesignatedEntityCalc);


            var estimationTypes =
                db.ProvEstimationType.Where(x =>
                        x.ListSequence.HasValue && x.ListSequence > 0 && !x.ProvTypeIsPercent && x.UseAccrual)
                    .ToList();
            var calculationGroups = db.CalculationGroup.Where(x =>
                    x.CalculationGroupTypeID == (int)CalculationGroupTypeEnum.ProvisionalRTC && x.IsIncomeResult &&
                    x.Sequence.HasValue && x.Sequence.Value > 0)
                .ToList();

            var coList = db.Company.Where(x => !x.IsArchived).ToList();

            // load all the capex calc data once to prevent time-outs
            var capexCalcData =
                new Dictionary<ProvEstimationType, Dictionary<RTCLogic.RTCIncomeType, List<CalculationLogic.CapexCalcData>>>();
            estimationTypes.ForEach(provEstimationType =>
            {
                capexCalcData[provEstimationType] = new Dictionary<RTCLogic.RTCIncomeType, List<CalculationLogic.CapexCalcData>>();
                new List<RTCLogic.RTCIncomeType>
                    { RTCLogic.RTCIncomeType.Actual, RTCLogic.RTCIncomeType.Adjusted, RTCLogic.RTCIncomeType.Final }.ForEach(
                    it =>
                    {
                        capexCalcData[provEstimationType][it] = new List<CalculationLogic.CapexCalcData>();
                        coList.ForEach(co =>
                        {
                            capexCalcData[provEstimationType][it].Add(RTCLogic.GetCapexCalcData(db, co, provEstimationType,
                                provHeader.ProvTaxPeriod.ProvTaxYear,
                                provHeader.ProvTaxPeriod.StartDate, provHeader.ProvTaxPeriod.EndDate, it));
                        });
                    });
            });
            // ************************************************************************

            var RTC_K = calculationGroups.Single(x => x.Code == "RTC_K");
            // This is the same rule as the RTC pass. The stored provisional value is zeroed unless
            // the estimation type uses estimates, and a write happens only when provRTCItemChange
            // reports a difference.
            Func<ProvRTCItem, ProvEstimationType, decimal, decimal, bool> SetRtcItem = (item, estimationType, value,
                provValue) =>
            {
                var isDirty = false;
                if (provRTCItemChange(item, value, provValue))
                {
                    isDirty = true;
                    LogLogic.LogChange(db.TransactionID, item.ProvRTCItemID, lockInfo.UserID, item, x =>
                    {
                        x.CalculationValue = estimationType.UseAccrual ? value : 0;
                        x.ProvCalculationValue = estimationType.UseEstimate ? provValue : 0;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                return isDirty;
            };


            // Exactly one RTC_K item with no category and a default estimation type must exist on
            // the header. It is reset to zero before any totals are built.
            var provRTCItem_NONE = db.ProvRTCItem.Where(
                    x =>
                        x.ProvHeaderID == provHeaderID && x.CompanyIncomeCategoryID == null &&
                        x.CalculationGroupID == RTC_K.CalculationGroupID && x.ProvEstimationTypeID == default)
                .Single();
            LogLogic.LogChange(db.TransactionID, provRTCItem_NONE.ProvRTCItemID, lockInfo.UserID, provRTCItem_NONE,
                x =>
                {
                    x.CalculationValue = 0;
                    x.ProvCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });


            foreach (var provEstimationType in estimationTypes) //Final, Estimate, etc.
            {
                foreach (RTCLogic.RTCIncomeType incomeType in new List<RTCLogic.RTCIncomeType>
                             //Actual, Adjusted, Final
                             { RTCLogic.RTCIncomeType.Actual, RTCLogic.RTCIncomeType.Adjusted, RTCLogic.RTCIncomeType.Final })
                {
                    var ebitTotals = new Dictionary<int, decimal>(); //cic.CompanyIncomeCategoryID, Ebit
#pragma warning disable
                    var provEBITTotals = new Dictionary<int, decimal>(); //cic.CompanyIncomeCategoryID, Ebit
#pragma warning restore
                    db.ProvRTCItem.Where(
                            x =>
                                x.ProvHeaderID == provHeaderID && x.CompanyIncomeCategoryID.HasValue &&
                                x.CalculationGroupID == RTC_K.CalculationGroupID
                                && x.ProvEstimationTypeID == provEstimationType.ProvEstimationTypeID)
                        .ToList().ForEach(ii =>
                        {
                            ebitTotals[ii.CompanyIncomeCategoryID.Value] = 0;
                        });
                    db.ProvRTCItem.Where(
                            x =>
                                x.ProvHeaderID == provHeaderID && x.CompanyIncomeCategoryID.HasValue &&
                                x.CalculationGroupID == RTC_K.CalculationGroupID
                                && x.ProvEstimationTypeID == provEstimationType.ProvEstimationTypeID)
                        .ToList().ForEach(ii =>
                        {
                            provEBITTotals[ii.CompanyIncomeCategoryID.Value] = 0;
                        });

                    // The CTC pass walks CompanyCTCItem instead of CompanyRTCItem, but the totals
                    // are keyed and seeded the same way as in the RTC pass.
                    provHeaderCols.Where(x => x.GetType() == typeof(ProvCTCCol)).ToList().ForEach(x =>
                    {
                        x.CompanyCTCItem.ToList().ForEach(z =>
                        {
                            var cic = z.CompanyIncomeCategory;
                            var company = cic.Company;
                            var cltns = cic.CompanyIncomeCategoryLossTypes.Select(i => i.LossType).ToList();
                            var isLossOrShearingBack = LossCalcLogic.IsLossOrShearingBack(cltns, company);
                            var rtcEntries = CalculationLogic.CalculationLogicSetManager.
                                getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence > 4)
                                .ToList();
                            if (incomeType == RTCLogic.RTCIncomeType.Actual)
                            {
                                var rtcEntriesGrant = CalculationLogic.CalculationLogicSetManager.
                                                       getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 5)
                                .ToList();
                                var additionalCalcItems = CalculationLogic.CalculationLogicSetManager.
                                    getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 6)
                                .ToList();
                                rtcEntries.AddRange(additionalCalcItems);
                                additionalCalcItems = CalculationLogic.CalculationLogicSetManager.
                                    getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                .Where(ci => ci.Sequence == 7)
                                .ToList();
                                rtcEntries.AddRange(additionalCalcItems);
                                // The grant percentage follows the current income stage, while the
                                // global value written below always uses Final.
                                var royaltyGrant = royaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(incomeType);

                                rtcEntriesGrant.ForEach(ci =>
                                {
                                    RTCGroups.RTCGroupItem item;
                                    if (x.ProvVATReturnItems != null)
                                    {
                                        item = RTCLogicGroups.RTCCalculationGroupItems.getItemByTypeForProvEst(
                                                new RTCGroups.getRTCGroupItemsForProvisional(db, company.CompanyID, taxYear, null,
                                                    getFinalTaxableIncome, royaltyGrant, 0, false, incomeType, x.ProvVATReturnItems.ToList()), ci)
                                            .getVal(db, lockInfo.DatabaseName, gt, x.ProvHeaderColID, provEstimationType.ProvEstimationTypeID,
                                                x.ProvVATReturnItems.ToList(), cic.IsArrears ?? false);

                                    }
                                    else
                                    {
                                        item = RTCLogicGroups.RTCCalculationGroupItems.getItemByTypeForProvEst(
                                                new RTCGroups.getRTCGroupItemsForProvisional(db, company.CompanyID, taxYear, null,
                                                    getFinalTaxableIncome, royaltyGrant, 0, false, incomeType, null), ci)
                                            .getVal(db, lockInfo.DatabaseName, gt,
                                                x.ProvHeaderColID, provEstimationType.ProvEstimationTypeID, null, cic.IsArrears ?? false);
                                    }
                                    SetRtcItem(z, provEstimationType, item.Item1, item.Item2);
                                });
                            }

                            ProvCalculationLogic.SetProvizionalRtcGold(db, taxYear, cic, incomeType, isLossOrShearingBack, getFinalTaxableIncome,
                                x.ProvHeaderColID,
                                z.ProvRTCItemID, lockInfo, skipDesignatedEntityCalc);


                            var rtcEntriesIncremental =
                                CalculationLogic.CalculationLogicSetManager.
                                    getRtcEntriesByGroup(db, cic.CompanyID, taxYear, calculationGroups)
                                    .Where(ci => ci.Sequence == 1);
                            var rtcEntriesTotalIncome =
                                rtcEntriesIncremental.OrderBy(ri => ri.Sequence).Last();
                            var abc = rtcEntriesIncremental.Where(ci => ci.Sequence == 1).ToList();
                            if (!
                                defaultEBITROI.ContainsKey(default) ||
                                !abc.Contains(rtcEntriesTotalIncome)
                                )
                            {
                                ebitTotals[cic.CompanyIncomeCategoryID] +=
                                    (z.CalculationValue + z.ProvCalculationValue);
                                provEBITTotals[cic.CompanyIncomeCategoryID] += z.ProvCalculationValue;
                            }
                        });
                    });


                    db.ProvRTCGlobalValue.Where(
                            y =>
                                y.ProvHeaderID == provHeaderID)
                        .ToList().ForEach(y =>
                        {
                            y.AdjustedEBIT = ebitTotals[
                                db.CompanyIncomeCategory.Single(z => z.CompanyID == y.CompanyID
                                                                     && !z.IsRefined.HasValue).CompanyIncomeCategoryID];
                            y.AdjustedProvisonalEBIT = provEBITTotals[
                                db.CompanyIncomeCategory.Single(z => z.CompanyID == y.CompanyID
                                                                     && !z.IsRefined.HasValue).CompanyIncomeCategoryID];
                            // Unlike the RTC pass, this always stores the Final-stage percentage,
                            // whatever the current income stage.
                            y.RoyaltyPctExclMinRefined =
                                royaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(
                                    RTCLogic.RTCIncomeType.Final);

                            if ((lockInfo.IsNewRecord || lockInfo.IsRecalculating) && (y.PercentageChangeInFinalCTax == null || y.PercentageChangeInFinalCTax == 1) && y.ProvDescriptionData != null)
                            {
                                if (y.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO))
                                {
                                    y.PercentageChangeInFinalCTax = 0.75M;
                                }
                                else if (y.ProvDescriptionData.Contains(SystemConstants.BREAKFAST_SCENARIO_CAP))
                                {
                                    y.PercentageChangeInFinalCTax = 0.8125M;
                                }

                            }
                        });
                }
            }
#pragma warning disable
            db.DisableValidation = false;
#pragma warning restore
        }



        /// <summary>
        /// Cancels the smaller of two opposite-signed amounts against the other. If both are
        /// positive, or both are zero or negative, the result is (0, 0). Otherwise the first item
        /// is the negated amount with the smaller magnitude and the second item is its opposite, so
        /// the two items always sum to zero. Examples: (100, -30) gives (-30, 30); (20, -50) gives
        /// (-20, 20); (-40, 10) gives (10, -10); (0, 5) gives (0, 0).
        /// </summary>
        private static Tuple<decimal, decimal> GetHolderValues(decimal Value, decimal ValueP)
        {
            var value = Value;
            var valueP = ValueP;
            if (value > 0 && valueP > 0)
            {
                return new Tuple<decimal, decimal>(0, 0);
            }

            if (value > 0 && valueP <= 0)
            {
                // A value of exactly zero on one side lands in the else branch and returns (-0,
                // 0), which compares equal to (0, 0).
                return Math.Abs(value) > Math.Abs(valueP) ? new Tuple<decimal, decimal>(valueP, -valueP) : new Tuple<decimal, decimal>(-value, value);
            }

            if (value <= 0 && valueP > 0)
            {
                return Math.Abs(value) > Math.Abs(valueP) ? new Tuple<decimal, decimal>(valueP, -valueP) : new Tuple<decimal, decimal>(-value, value);
            }

            return new Tuple<decimal, decimal>(0, 0);
        }

        /// <summary>
        /// Get the result summary
        /// </summary>
        /// <param name="db">The <see cref="IRenveFenDbContext"/></param>
        /// <param name="provHeaderId"></param>
        /// <param name="lockInfo">The <see cref="LockInfo"/></param>
        /// <returns>The <see cref="Task{Workbook}"/></returns>
        public static async Task<Workbook> GetAssessableLossLimitationBreakdown(IRenveFenDbContext db, int provHeaderId,
            LockInfo lockInfo)
        {
            var workbook = new Workbook();

            // One sheet holds all entities, one block after another.
            var ws = workbook.Worksheets.Add("Assessable Loss Limitation Br");

            int ws_cnt = default;
            var ws_row = ws_cnt;

            var colsCount = 10;
            // Column 0 holds labels at width 40. Columns 1 to 10 hold values at width 50.
            ws.Columns[default].ColumnWidth = 40.0;
            for (var i = 0; i < colsCount; i++)
            {
                ws.Columns[1 + i].ColumnWidth = 50.0;
            }
            ws.Visible = true;

            // Lists the company of every header column that has a company set. A company with
            // several columns appears once for each column.
            var listOfCompanies =
                db.ProvHeaderCol.Where(x => x.ProvHeaderID == provHeaderId && x.CompanyID.HasValue)
                    .Select(x => x.Company).ToList();

            // ws_row is captured by the lambda, so each company continues from the row where the
            // previous one ended.
            listOfCompanies.ForEach(c =>
                {
                    ws.Cells[ws_row, default].Value = "Entity";
                    ws.Cells[ws_row, 1].Value = c.Name;

                    ws.Cells[ws_row + 1, default].Value = "Resource Mineral Group";
                    // Each company must have exactly one global value on this header that is not
                    // undeclared income, or Single throws. A null percentage counts as 0.
                    decimal royaltyForEntity = db.ProvRTCGlobalValue
                        .Where(x => x.CompanyID == c.CompanyID && x.ProvHeaderID == provHeaderId &&
                                    x.IsUndeclaredIncome != true)
                        .Select(x => x.RoyaltyPctExclMinRefined ?? 0).Single();
                    // A zero royalty percentage labels the entity as ordinary minerals. Any other
                    // value labels it as royalty minerals.
                    ws.Cells[ws_row + 1, 1].Value = royaltyForEntity == default ? "Ordinary Minerals" :
                        "Royalty Minerals";

                    ws_row += 2;
                    var provCalcDataTotal = new AssessableLossLimitationCalculator.AssessableLossLimitationValues();

                    // Only categories carrying the assessable loss type are reported.
                    var iccMiscCategories = c.CompanyIncomeCategories.Where(x =>
                        x.CompanyIncomeCategoryLossTypes.Any(z => z.LossTypeID == (int)LossTypeEnum.AssessableLoss));

                    iccMiscCategories.ToList().ForEach(cic =>
                    {
                        ws.Cells[ws_row, default].Value = cic.Description_Categories;

                        // db must be an RenveFenDb or this throws ArgumentNullException. The long
                        // database name is used when LocalName is null.
                        var provCalcData = new AssessableLossLimitationCalculator(lockInfo,
                            ((db as RenveFenDb ?? throw new ArgumentNullException(nameof(db))).LocalName ??
                             db.GetLongDatabaseName()));
                        var calcData = provCalcData.GetAssessableLossLimitationProvCalculation(db, provHeaderId, cic, default);

                        ws.Cells[ws_row, 1].Value = "Amount (Final)";
                        // Amount (Final) is unutilised loss plus loss of other minerals sold plus
                        // set-off. For example, 100 + 20 + (-30) gives 90.
                        ws.Cells[ws_row, 2].Value =
                            calcData.UnutilisedAssessableLossProvisional +
                            calcData.AssessableLossOfOtherMineralsSold +
                            calcData.AssessableLossSetOff;
                        ws.Cells[ws_row, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row + 1, 1].Value = "Ordinary Mining Income (Final)";
                        ws.Cells[ws_row + 1, 2].Value = calcData.OrdinaryMiningIncome;
                        ws.Cells[ws_row + 1, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row + 1, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row + 2, 1].Value = "Royalty Mining_Income (Final)";
                        ws.Cells[ws_row + 2, 2].Value = calcData.MineralsIncome;
                        ws.Cells[ws_row + 2, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row + 2, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row + 3, 1].Value = "Ordinary Mining Expenditure (Final)";
                        ws.Cells[ws_row + 3, 2].Value = calcData.OrdinaryMiningExpenditure;
                        ws.Cells[ws_row + 3, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row + 3, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row + 4, 1].Value = "Ordinary Assessable Loss (Final)";
                        ws.Cells[ws_row + 4, 2].Value = calcData.OrdinaryAssessableLoss;
                        ws.Cells[ws_row + 4, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row + 4, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row + 5, 1].Value = "Royalty Mining Expenditure (Final)";
                        ws.Cells[ws_row + 5, 2].Value = calcData.MineralsExpenditure;
                        ws.Cells[ws_row + 5, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row + 5, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row + 6, 1].Value = "Royalty Assessable Loss (Final)";
                        ws.Cells[ws_row + 6, 2].Value = calcData.MineralsAssessableLoss;
                        ws.Cells[ws_row + 6, 2].NumberFormat = "### ### ### ### ### ##0.00";
                        ws.Cells[ws_row + 6, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                        ws.Cells[ws_row, 4].Value = "NOTE: The values below are under the Amount (Final) i.e take all normal taxes and min refined / min taxes";
                        // The seven value rows above use offsets 0 to 6. Adding 8 leaves a blank
                        // row before the table header written here.
                        ws_row += 8;
                        ws.Cells[ws_row, 3].Value = "Description";
                        ws.Cells[ws_row, 4].Value = "Source";
                        ws.Cells[ws_row, 5].Value = "Value Provisional (CTC/Actuals)";
                        ws.Cells[ws_row, 6].Value = "Value (RTC)";
                        ws.Cells[ws_row, 7].Value = "Percentage";
                        ws.Cells[ws_row, 8].Value = "Total";

                        // Moves past the header row so the next category starts below it.
                        ws_row++;

                        // Sums the company's categories field by field for the Sum block.
                        provCalcDataTotal.UnutilisedAssessableLossProvisional +=
                            calcData.UnutilisedAssessableLossProvisional;
                        provCalcDataTotal.AssessableLossOfOtherMineralsSold +=
                            calcData.AssessableLossOfOtherMineralsSold;
                        provCalcDataTotal.AssessableLossSetOff += calcData.AssessableLossSetOff;
                        provCalcDataTotal.OrdinaryMiningIncome += calcData.OrdinaryMiningIncome;
                        provCalcDataTotal.MineralsIncome += calcData.MineralsIncome;
                        provCalcDataTotal.OrdinaryMiningExpenditure += calcData.OrdinaryMiningExpenditure;
                        provCalcDataTotal.MineralsExpenditure += calcData.MineralsExpenditure;
                        provCalcDataTotal.OrdinaryAssessableLoss += calcData.OrdinaryAssessableLoss;
                        provCalcDataTotal.MineralsAssessableLoss += calcData.MineralsAssessableLoss;
                    });

                    // In the Sum block the labels are in column 0, while in the category blocks
                    // they are in column 1. The values stay in column 2.
                    ws.Cells[ws_row, default].Value = "Sum";

                    ws.Cells[ws_row, 1].Value = "Amount (Final)";
                    ws.Cells[ws_row, 2].Value = provCalcDataTotal.UnutilisedAssessableLossProvisional +
                                                provCalcDataTotal.AssessableLossOfOtherMineralsSold +
                                                provCalcDataTotal.AssessableLossSetOff;
                    ws.Cells[ws_row, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                    ws.Cells[ws_row + 1, default].Value = "Ordinary Mining Income (Final)";
                    ws.Cells[ws_row + 1, 2].Value = provCalcDataTotal.OrdinaryMiningIncome;
                    ws.Cells[ws_row + 1, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row + 1, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                    ws.Cells[ws_row + 2, default].Value = "Royalty Mining_Income (Final)";
                    ws.Cells[ws_row + 2, 2].Value = provCalcDataTotal.MineralsIncome;
                    ws.Cells[ws_row + 2, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row + 2, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                    ws.Cells[ws_row + 3, default].Value = "Ordinary Mining Expenditure (Final)";
                    ws.Cells[ws_row + 3, 2].Value = provCalcDataTotal.OrdinaryMiningExpenditure;
                    ws.Cells[ws_row + 3, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row + 3, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                    ws.Cells[ws_row + 4, default].Value = "Ordinary Assessable Loss (Final)";
                    ws.Cells[ws_row + 4, 2].Value = provCalcDataTotal.OrdinaryAssessableLoss;
                    ws.Cells[ws_row + 4, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row + 4, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                    ws.Cells[ws_row + 5, default].Value = "Royalty Mining Expenditure (Final)";
                    ws.Cells[ws_row + 5, 2].Value = provCalcDataTotal.MineralsExpenditure;
                    ws.Cells[ws_row + 5, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row + 5, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                    ws.Cells[ws_row + 6, default].Value = "Royalty Assessable Loss (Final)";
                    ws.Cells[ws_row + 6, 2].Value = provCalcDataTotal.MineralsAssessableLoss;
                    ws.Cells[ws_row + 6, 2].NumberFormat = "### ### ### ### ### ##0.00";
                    ws.Cells[ws_row + 6, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                    // Leaves one blank row before the next entity's block starts.
                    ws_row += 8;
                });
            return workbook;
        }
#endif

        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ProvCalculationLogic));
    }
}
