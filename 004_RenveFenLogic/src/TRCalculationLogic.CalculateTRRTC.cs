/*
 * Recalculates the TRRTC item rows and header royalty fields for one tax return year, running the
 * same pipeline once for each RTCLogic.RTCIncomeType. Each row is worked out twice side by side: a
 * new figure from NewCalculationValue inputs and a current figure from CalculationValue inputs.
 * Both figures go to trRTCItemChange, and when it returns true LogLogic.LogChange receives a
 * setter for the row's CalculationValue. Early sections build per-category sums from TRRTC rows
 * and from TRCTC rows of the same year; these feed two RoyaltyCalculation objects and two
 * CalculationLogic.CalculateCapex passes. All edits end in one SaveChangesAsync, then a comment
 * check, then CalculateTRCTC when royalty expense figures moved.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using Group = RenveFen.Framework.Model.Entities.Group;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Calculates the TRRTC data for a specified tax return year.
        /// </summary>
        /// <remarks>The calculation only runs when the TRRTC header exists, income categories are classified as refined
        /// or unrefined, at least one category has mining income and the company uses royalties. If royalty values
        /// change, the TRCTC data is recalculated as well.</remarks>
        /// <param name="db">The database context.</param>
        /// <param name="trYearID">The identifier of the tax return year for which to perform the TRRTC calculation.</param>
        /// <param name="lockInfo">Information about the lock held by the user performing the calculation.</param>
        /// <returns>A task that represents the asynchronous TRRTC calculation operation.</returns>
        /// <exception cref="ValidationException">Thrown if the net royalty expense is less than zero and the company is not the designated entity.</exception>
        public static async Task CalculateTRRTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            // The header is loaded before anything else because every later section reads its ID,
            // its transitional credits or its royalty fields. A CreatedByUserID of 0 is treated as
            // a header that has not been set up, and the method returns without reading
            // categories, writing rows or saving.
            TRRTCHeader thisTRRTCHeader = DatabaseSelector.TrackTRRTCHeaderByTRYear(db, trYearID);
            if (((ModifiedFieldsBaseObject)thisTRRTCHeader).CreatedByUserID == 0)
                return;

            // The categories of this return drive everything that follows: their IDs are split by
            // income type, and their HasMiningIncome and MineNumber flags decide which rows are
            // summed and which capex rows are written.
            List<CompanyIncomeCategory> thisCategories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);
            // An empty category list also returns here, because All is true for an empty sequence.
            // Otherwise the method continues once at least one category has IsRefined set to
            // either true or false.
            if (thisCategories.All(cic => !cic.IsRefined.HasValue))
                return;

            // Requires at least one category that both has mining income and has a MineNumber
            // above 0; a mining category with MineNumber 0 does not count. The capex write-back
            // near the end applies the same two-part test to each category.
            if (!thisCategories.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0))
                return;

            // The year is loaded to reach its CompanyID here and its TRYearID for the comment
            // check at the end.
            TRYear thisTRYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company thisCompany = await DatabaseSelector.SelectCompany(db, thisTRYear.CompanyID);

            // When the company does not use royalties nothing is written or saved, CommentsLogic
            // is not called and CalculateTRCTC is not triggered, even though the header and
            // categories have already been read.
            if (thisCompany.UseRoyalty)
            {
                // Does the company have a designated entity and if yes then is this the one?
                Group thisGroup = db.CompanyGroup.Where(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer).Select(g=> g.Group).SingleOrDefault();

                // Only the designated entity may end up with a negative net royalty expense
                // further down. If the company has no tax-payer group, thisGroup is null, the
                // lifted comparison yields false and the company counts as not designated.
                // SingleOrDefault throws if the company belongs to more than one tax-payer group.
                bool isDesignatedEntity = thisGroup?.DesignatedEntityCompanyID == thisCompany.CompanyID;

                //Globals
                int thisDecimalPlace = await GlobalLogic.GetDecimalPlaces(db);
                int thisPercentageDecimalPlace = await GlobalLogic.GetPercentageDecimalPlaces(db);
                // The limit may be null; GetValueOrDefault turns a null limit into 0 when it is
                // passed to both RoyaltyCalculation objects. Every Math.Round on amounts in this
                // method uses thisDecimalPlace instead.
                var percentageDecimalPlacesLimit = await GlobalLogic.GetPercentageDecimalPlaceLimitForRoyalties(db);

                // hasBug179 holds the result of
                // VersionHelper.WasTRYearCreatedAfterSpecifiedVersion for version 180; both
                // CalculateCapex calls later receive 180 when it is true and null otherwise.
                var hasBug179 = VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, trYearID, 180);
                // TRCTC rows of the same year are inputs only: RTC_D copies CTC_A, and the RTC_E
                // rows draw on CTC_T, CTC_B and CTC_C. None of them is passed to LogChange in this
                // method.
                List<TRCTCItem> thisTRCTCItemList = DatabaseSelector.SelectTRCTCItems(db,
                    trYearID); //source data - base
                // These TRRTC rows are both inputs and targets; every LogChange call below passes
                // either one of them or the header.
                List<TRRTCItem> thisTRRTCItemList =
                    DatabaseSelector.TrackTRRTCItems(db, thisTRRTCHeader.TRRTCHeaderID); //source data - target

                //CalculationGroups
                var thisCTCCalcGroups = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db,
                    trYearID); //source data calc group - base
                // Groups are resolved by code (RTC_A to RTC_M, RTC_Group_Capex_Adjustment, and CTC
                // codes on the TRCTC side), so the codes stored in data are part of this method's
                // contract.
                var thisTRRTCCalcGroups =
                    FetchHelper.SelectCalculationGroupsTRRTCByHeader(db,
                        thisTRRTCHeader.TRRTCHeaderID); //source data calc group - target

                //CalculationItems
                var thisCTCCalcItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db,
                    trYearID); //source data calc item - base
                // Calculation items are the row definitions inside a group; they are picked by
                // group plus sequence or exact display text, and detail rows are then found by
                // group, item and income category ID.
                var thisTRRTCCalcItems =
                    FetchHelper.SelectCalculationItemsTRRTCByHeader(db,
                        thisTRRTCHeader.TRRTCHeaderID); //source data calc item - target

                // Filled per income type by the first capex pass, which is fed NewCalculationValue
                // figures; its results supply the new side of every capex write-back comparison.
                var thisTransitionalCapexInitialValues =
                    new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexData>();

                // Filled per income type by the second capex pass, which is fed CalculationValue
                // figures; its results supply the current side, the value that is stored.
                var thisTransitionalCapexValues =
                    new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexData>();

                // Category IDs per income type, and the TRRTC rows that belong to those
                // categories.
                var cicList = new Dictionary<RTCLogic.RTCIncomeType, List<int>>();
                var thisTRRTCItemSubLists = new Dictionary<RTCLogic.RTCIncomeType, List<TRRTCItem>>();

                //Initial capex data for this year - payments only
                //Pre-royalty capex pricing and closing capex pricing are used from logic as is.
                //Notable changes are the targetted income categories for the two-tiered calculation and their inclusion
                //Also large diffs are that instead of company mining income, this uses CalculationGroup RTC_F and RTC_G

                foreach (var itt in MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>())
                {
                    // Giving each income type an empty list first means thisTRRTCItemSubLists has
                    // a key for every enum value even when a type has no categories, so indexing
                    // it later does not throw.
                    cicList[itt] = new List<int>();
                    thisTRRTCItemSubLists[itt] = new List<TRRTCItem>();
                }


                // Every later loop indexes cicList for each enum value, so the split returned by
                // RTCLogic.GetRoyaltyCICIDSplit must contain a key for every RTCIncomeType.
                cicList = RTCLogic.GetRoyaltyCICIDSplit(thisCategories);

                foreach (var incomeType in MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>())
                {
                    // Rows are grouped by their category's income type. A category ID listed under
                    // both types would put its rows into both sub-lists; each section still
                    // narrows rows by CompanyRefinedStatus afterwards.
                    foreach (var cicID in cicList[incomeType])
                    {
                        // The Where is deferred, but AddRange enumerates it at once, so each
                        // sub-list holds the matching rows as they are at this point.
                        var  filteredThisTrrtcItems = thisTRRTCItemList.Where(x =>
                            x.CompanyIncomeCategoryID == cicID);
                        thisTRRTCItemSubLists[incomeType].AddRange(filteredThisTrrtcItems);
                    }
                }

                // changeMade becomes true only when an RTC_J sequence 3, "Royalty expense" or
                // "Royalty net expense" row, or a header net royalty field, would change. It alone
                // decides whether CalculateTRCTC runs at the end; changes anywhere else in the
                // TRRTC do not set it.
                bool changeMade = false;

                // newValue and value are scratch variables shared by many sections below, holding
                // the new and the current figure of the row being handled.
                decimal newValue = 0;
                decimal newRoyaltyRefined = 0;
                decimal newRoyaltyUnrefined = 0;

                decimal value = 0;

                //Source Data Calculation Groups
                var thisRTCTIncomeCalcGroup = thisTRRTCCalcGroups.FilterByCode("RTC_F");
                var thisRTCTExpensesCalcGroup = thisTRRTCCalcGroups.FilterByCode("RTC_G");
                var thisRTCTNetRoyaltyExpCalGroup = thisTRRTCCalcGroups.FilterByCode("RTC_K");

                // Sections run top to bottom and later ones read rows that earlier ones handle:
                // RTC_C reads RTC_A and RTC_B, RTC_F reads RTC_D and the RTC_E figures, RTC_I
                // reads RTC_F, RTC_G, RTC_H and the group capex adjustment, and RTC_J uses RTC_C
                // and RTC_I. Every row set is narrowed by CompanyRefinedStatus == (int)incomeType,
                // so the enum's integer values must match the stored status codes.
                foreach (var incomeType in MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>())
                {
                    //A.1.1
                    CalculationGroup thisRTCTA11CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_A");

                    // The RTC_A rows are only summed, never written. Each row is rounded before it
                    // is added, then the total is rounded again: with 2 decimal places, rows 1.005
                    // and 2.004 round (half to even) to 1.00 and 2.00, giving 3.00 rather than the
                    // 3.01 that the raw sum 3.009 would round to.
                    decimal A11RowSumValueTotal = 0;
                    decimal A11RowSumValueTotalPrior = 0;

                    // Only group-level RTC_A rows are taken, and the extra Where keeps those whose
                    // CompanyRefinedStatus matches the current income type.
                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryRowItems(thisRTCTA11CalcGroup.CalculationGroupID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        newValue = Math.Round(item.NewCalculationValue, thisDecimalPlace);
                        // A null CalculationValue counts as 0 before rounding, so a row with no
                        // current figure still adds to the new total but not to the current one.
                        value = Math.Round(item.CalculationValue ?? 0, thisDecimalPlace);

                        A11RowSumValueTotal += newValue;
                        A11RowSumValueTotalPrior += value;
                    }

                    A11RowSumValueTotal = Math.Round(A11RowSumValueTotal, thisDecimalPlace);
                    A11RowSumValueTotalPrior = Math.Round(A11RowSumValueTotalPrior, thisDecimalPlace);

                    //A.1.b Value
                    var thisRTCTA12CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_B");

                    // For each RTC_B group row, the detail rows in that category's column are
                    // summed unrounded into a subtotal, which is rounded once, compared and
                    // stored. Details 10.004 and 5.003 give 15.007, which becomes 15.01 with 2
                    // decimal places.
                    decimal A12RowSumValueTotal = 0;
                    decimal A12RowSumValueTotalPrior = 0;

                    var thisRTCTA12ValueColumnItems = thisTRRTCItemSubLists[incomeType]
                        .FilterGroupLevelIncomeCategoryRowItems(thisRTCTA12CalcGroup.CalculationGroupID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType)
                        .ToList();

                    foreach (var item in thisRTCTA12ValueColumnItems)
                    {
                        // Reset for every group row so each category's subtotal covers only its
                        // own column, while the A12 totals keep running across all categories.
                        decimal newIncSubTotal = 0;
                        decimal incSubTotal = 0;

                        //Income type applies to subset of items
                        var filteredThisSubList =
                            thisTRRTCItemSubLists[incomeType].FilterIncomeCategoryColumnItems(
                                thisRTCTA12CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        // FilterIncomeCategoryColumnItems is given the RTC_B group and this row's
                        // category, so only details of the same category are added.
                        foreach (var detItem in filteredThisSubList)
                        {
                            newValue = detItem.NewCalculationValue;
                            value = detItem.CalculationValue ?? 0;

                            newIncSubTotal += newValue;
                            incSubTotal += value;

                            A12RowSumValueTotal += newValue;
                            A12RowSumValueTotalPrior += value;
                        }

                        newIncSubTotal = Math.Round(newIncSubTotal, thisDecimalPlace);
                        incSubTotal = Math.Round(incSubTotal, thisDecimalPlace);

                        // When trRTCItemChange returns true for the row and the two subtotals,
                        // LogChange receives a setter that stores incSubTotal, the
                        // CalculationValue-based figure. Sections below follow the same pattern
                        // and store the current figure.
                        if (trRTCItemChange(item, newIncSubTotal, incSubTotal))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = incSubTotal;
                                });
                        }
                    }

                    A12RowSumValueTotal = Math.Round(A12RowSumValueTotal, thisDecimalPlace);
                    A12RowSumValueTotalPrior = Math.Round(A12RowSumValueTotalPrior, thisDecimalPlace);

                    //A1.c & A.1.d
                    var thisRTCTA12CalcGroupA =
                        thisTRRTCCalcGroups.FilterByCode("RTC_C");

                    // RTC_C adds, per category, the RTC_A group row (marked as numerator) and the
                    // RTC_B group row, both taken from this income type's sub-list, rounding the
                    // sum once: RTC_A 120.00 and RTC_B 30.50 give 150.50.
                    decimal A13RowSumValueTotal = 0;
                    decimal A13RowSumValueTotalPrior = 0;

                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryRowItems(thisRTCTA12CalcGroupA.CalculationGroupID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        //A.1.c
                        var thisRTCTA13CItemRow =
                            thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                                thisRTCTA11CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID); //Numerator
                        //A.1.d
                        var thisRTCTA13DItemRow =
                            thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                                thisRTCTA12CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        newValue = Math.Round(
                            thisRTCTA13CItemRow.NewCalculationValue + thisRTCTA13DItemRow.NewCalculationValue,
                            thisDecimalPlace);
                        // A null CalculationValue on either side counts as 0, so a category
                        // without a current RTC_B figure gets an RTC_C equal to its RTC_A figure.
                        value = Math.Round((thisRTCTA13CItemRow.CalculationValue ?? 0) + (thisRTCTA13DItemRow.CalculationValue ?? 0),
                            thisDecimalPlace);

                        A13RowSumValueTotal += newValue;
                        A13RowSumValueTotalPrior += value;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    A13RowSumValueTotal = Math.Round(A13RowSumValueTotal, thisDecimalPlace);
                    A13RowSumValueTotalPrior = Math.Round(A13RowSumValueTotalPrior, thisDecimalPlace);

                    //A.1.e
                    var thisRTCTA13CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_D");

                    // RTC_D mirrors the TRCTC side: each row takes the CTC_A group-level item of
                    // the same category, rounded to thisDecimalPlace.
                    decimal A14RowSumValueTotal = 0;
                    decimal A14RowSumValueTotalPrior = 0;

                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryRowItems(thisRTCTA13CalcGroup.CalculationGroupID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        // The CTC_A group is looked up again for every RTC_D row; only its
                        // CalculationGroupID is used, to find the TRCTC item twice, once for each
                        // figure.
                        var thisCTCA11CalcGroupRow =
                            thisCTCCalcGroups.FilterByCode("CTC_A"); // CTC Mining Capex (365 R Applicable)

                        newValue = Math.Round(thisTRCTCItemList.FilterGroupLevelIncomeCategoryItem(thisCTCA11CalcGroupRow.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue, thisDecimalPlace);
                        value = Math.Round(thisTRCTCItemList.FilterGroupLevelIncomeCategoryItem(
                                thisCTCA11CalcGroupRow.CalculationGroupID, item.CompanyIncomeCategoryID).CalculationValue ?? 0,
                            thisDecimalPlace);

                        A14RowSumValueTotal += newValue;
                        A14RowSumValueTotalPrior += value;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    A14RowSumValueTotal = Math.Round(A14RowSumValueTotal, thisDecimalPlace);
                    A14RowSumValueTotalPrior = Math.Round(A14RowSumValueTotalPrior, thisDecimalPlace);

                    // royIncomeDirDiff (new figures) and royIncomeDirEBITAll (current figures)
                    // accumulate per category ID the four RTC_E contributions that RTC_F later
                    // adds to RTC_D. Both are created afresh for each income type.
                    var royIncomeDirDiff = new Dictionary<int, decimal>();
                    var royIncomeDirEBITAll = new Dictionary<int, decimal>();

                    var thisTRRTCE1CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_E");

                    // RTC_E rows are chosen by item sequence: 1 copies RTC_B, 2 takes the CTC_T
                    // sequence 1 detail, 3 adds CTC_B and CTC_C, 4 is the EBIT row, and every item
                    // with a sequence above 4 is an EBIT component.
                    var bCalcItemList = thisTRRTCCalcItems.FilterByGroup(thisTRRTCE1CalcGroup.CalculationGroupID);
                    var b11RowValue = bCalcItemList.FilterBySequence(1);

                    decimal RowSumValueTotal = 0;
                    decimal RowSumValueTotalPrior = 0;

                    //start
                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterItemLevelIncomeCategoryRowItems(thisTRRTCE1CalcGroup.CalculationGroupID,
                                 b11RowValue.CalculationItemID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        var filteredThisItem =
                            thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(thisRTCTA12CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        newValue = filteredThisItem.NewCalculationValue;
                        value = filteredThisItem.CalculationValue ?? 0;

                        RowSumValueTotal += newValue;
                        RowSumValueTotalPrior += value;

                        // The sequence 1 rows seed both dictionaries by plain assignment; the
                        // sequence 2, 3 and EBIT steps add with +=, which throws
                        // KeyNotFoundException for any category that has a later row but no
                        // sequence 1 row. A null CompanyIncomeCategoryID makes .Value throw. The
                        // copied RTC_B figure is not rounded again.
                        royIncomeDirDiff[item.CompanyIncomeCategoryID.Value] = newValue;
                        royIncomeDirEBITAll[item.CompanyIncomeCategoryID.Value] = value;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    RowSumValueTotal = Math.Round(RowSumValueTotal, thisDecimalPlace);
                    RowSumValueTotalPrior = Math.Round(RowSumValueTotalPrior, thisDecimalPlace);

                    var thisCTCT1CalcGroup =
                        thisCTCCalcGroups.FilterByCode("CTC_T"); // CTC Calculation of Current Year Closing Capex Pool

                    var thisCTCT1CalcItemRow = thisCTCCalcItems.FilterByGroup(thisCTCT1CalcGroup.CalculationGroupID)
                        .FilterBySequence(1);

                    var b12RowValue = bCalcItemList.FilterBySequence(2);

                    decimal RowSumE12ValueTotal = 0;
                    decimal RowSumE12ValueTotalPrior = 0;

                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterItemLevelIncomeCategoryRowItems(thisTRRTCE1CalcGroup.CalculationGroupID,
                                 b12RowValue.CalculationItemID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        // The CTC_T detail is found by group, its sequence 1 item and this
                        // category; its figures are used unrounded for the row, the dictionaries
                        // and the totals.
                        var thisCTCT1DetItem = thisTRCTCItemList.FilterDetailItem(
                            thisCTCT1CalcGroup.CalculationGroupID,
                            thisCTCT1CalcItemRow.CalculationItemID,
                            item.CompanyIncomeCategoryID);

                        newValue = thisCTCT1DetItem.NewCalculationValue;
                        value = thisCTCT1DetItem.CalculationValue ?? 0;

                        royIncomeDirDiff[item.CompanyIncomeCategoryID.Value] += newValue;
                        royIncomeDirEBITAll[item.CompanyIncomeCategoryID.Value] += value;

                        RowSumE12ValueTotal += newValue;
                        RowSumE12ValueTotalPrior += value;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    RowSumE12ValueTotal = Math.Round(RowSumE12ValueTotal, thisDecimalPlace);
                    RowSumE12ValueTotalPrior = Math.Round(RowSumE12ValueTotalPrior, thisDecimalPlace);

                    var thisCTCB1CalcGroup = thisCTCCalcGroups.FilterByCode("CTC_B");
                    var thisCTCC1CalcGroup =
                        thisCTCCalcGroups.FilterByCode("CTC_C"); // CTC Calculation of Current year Opening Capex Pool

                    var b13RowValue = bCalcItemList.FilterBySequence(3);

                    decimal RowSumE13ValueTotal = 0;
                    decimal RowSumE13ValueTotalPrior = 0;

                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterItemLevelIncomeCategoryRowItems(thisTRRTCE1CalcGroup.CalculationGroupID,
                                 b13RowValue.CalculationItemID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        var thisCTCB1ItemRow = thisTRCTCItemList.FilterGroupLevelIncomeCategoryItem(
                            thisCTCB1CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID);
                        var thisCTCC1ItemRow = thisTRCTCItemList.FilterGroupLevelIncomeCategoryItem(
                            thisCTCC1CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        // The CTC_B and CTC_C group rows for the category are added and rounded
                        // once, so 40.25 plus 9.75 gives 50.00 for the row, the dictionaries and
                        // the totals alike.
                        newValue = Math.Round(
                            thisCTCB1ItemRow.NewCalculationValue + thisCTCC1ItemRow.NewCalculationValue,
                            thisDecimalPlace);
                        value = Math.Round((thisCTCB1ItemRow.CalculationValue ?? 0) + (thisCTCC1ItemRow.CalculationValue ?? 0),
                            thisDecimalPlace);

                        royIncomeDirDiff[item.CompanyIncomeCategoryID.Value] += newValue;
                        royIncomeDirEBITAll[item.CompanyIncomeCategoryID.Value] += value;

                        RowSumE13ValueTotal += newValue;
                        RowSumE13ValueTotalPrior += value;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    RowSumE13ValueTotal = Math.Round(RowSumE13ValueTotal, thisDecimalPlace);
                    RowSumE13ValueTotalPrior = Math.Round(RowSumE13ValueTotalPrior, thisDecimalPlace);

                    //EBIT
                    var newEBITTotals = new Dictionary<int, decimal>();
                    var ebitTotals = new Dictionary<int, decimal>();

                    // Items with a sequence greater than 4 are the EBIT components; the sequence 4
                    // item is the row that receives their per-category total.
                    var ebitCalcItems = bCalcItemList.Where(ci => ci.Sequence > 4).ToList();
                    var b14RowValue = bCalcItemList.FilterBySequence(4);

                    decimal RowSumEBITValueTotal = 0;
                    decimal RowSumEBITValueTotalPrior = 0;

                    var ebitRowItems = thisTRRTCItemSubLists[incomeType]
                        .FilterItemLevelIncomeCategoryRowItems(thisTRRTCE1CalcGroup.CalculationGroupID,
                            b14RowValue.CalculationItemID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType).ToList();

                    // Both dictionaries start at 0 for each EBIT row's category, so the += inside
                    // the component loop has a key to add to for every category in ebitRowItems.
                    ebitRowItems.ForEach(x => newEBITTotals[x.CompanyIncomeCategoryID.Value] = 0);
                    ebitRowItems.ForEach(x => ebitTotals[x.CompanyIncomeCategoryID.Value] = 0);

                    // The outer loop runs over components and the inner over categories. For
                    // categories 7 and 9 and components A and B with 7A=10, 7B=5, 9A=2, 9B=3,
                    // category 7 totals 15 and category 9 totals 5, while the component subtotals
                    // are 12 and 8. Component subtotals are rounded and added to the EBIT row
                    // total; per-category totals are rounded only when they are written.
                    foreach (var ebitCalcItem in ebitCalcItems)
                    {
                        decimal ebitSubTotal = 0;
                        decimal ebitSubTotalPrior = 0;

                        foreach (var item in ebitRowItems)
                        {
                            var detItem = thisTRRTCItemSubLists[incomeType].FilterDetailItem(
                                thisTRRTCE1CalcGroup.CalculationGroupID,
                                ebitCalcItem.CalculationItemID,
                                item.CompanyIncomeCategoryID);

                            newValue = detItem.NewCalculationValue;
                            value = detItem.CalculationValue ?? 0;

                            ebitSubTotal += newValue;
                            ebitSubTotalPrior += value;

                            newEBITTotals[item.CompanyIncomeCategoryID.Value] += newValue;
                            ebitTotals[item.CompanyIncomeCategoryID.Value] += value;
                        }

                        ebitSubTotal = Math.Round(ebitSubTotal, thisDecimalPlace);
                        ebitSubTotalPrior = Math.Round(ebitSubTotalPrior, thisDecimalPlace);

                        RowSumEBITValueTotal += ebitSubTotal;
                        RowSumEBITValueTotalPrior += ebitSubTotalPrior;
                    }

                    // Each category's EBIT total is rounded here, added to the RTC_F accumulators
                    // and then compared against the EBIT row itself.
                    foreach (var item in ebitRowItems)
                    {
                        var newEBITValue = Math.Round(newEBITTotals[item.CompanyIncomeCategoryID.Value], thisDecimalPlace);
                        var ebitValue = Math.Round(ebitTotals[item.CompanyIncomeCategoryID.Value], thisDecimalPlace);

                        royIncomeDirDiff[item.CompanyIncomeCategoryID.Value] += newEBITValue;
                        royIncomeDirEBITAll[item.CompanyIncomeCategoryID.Value] += ebitValue;

                        if (trRTCItemChange(item, newEBITValue, ebitValue))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = ebitValue;
                                });
                        }
                    }

                    RowSumEBITValueTotal = Math.Round(RowSumEBITValueTotal, thisDecimalPlace);
                    RowSumEBITValueTotalPrior = Math.Round(RowSumEBITValueTotalPrior, thisDecimalPlace);

                    //Income Direct
                    decimal aCalcGroupRowSumValueTotal = 0;
                    decimal aCalcGroupRowSumValueTotalPrior = 0;

                    // RTC_F per category is the accumulated RTC_E figure plus the RTC_D group row.
                    // Example: RTC_B 100, CTC_T 20, CTC_B plus CTC_C 30 and EBIT 15 accumulate
                    // 165; with RTC_D 5 the row becomes 170. The dictionaries are indexed
                    // directly, so every RTC_F category needs a sequence 1 RTC_E row. This sum is
                    // not rounded before it is compared and stored.
                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryRowItems(
                                 thisRTCTIncomeCalcGroup.CalculationGroupID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        var thisRTCTE2CalcGroupItemRow = thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                            thisRTCTA13CalcGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        newValue = royIncomeDirDiff[item.CompanyIncomeCategoryID.Value] + thisRTCTE2CalcGroupItemRow.NewCalculationValue;
                        value = royIncomeDirEBITAll[item.CompanyIncomeCategoryID.Value] + (thisRTCTE2CalcGroupItemRow.CalculationValue ?? 0);

                        aCalcGroupRowSumValueTotal += newValue;
                        aCalcGroupRowSumValueTotalPrior += value;

                        if (trRTCItemChange(item, newValue, value))
                        {

                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    aCalcGroupRowSumValueTotal = Math.Round(aCalcGroupRowSumValueTotal, thisDecimalPlace);
                    aCalcGroupRowSumValueTotalPrior = Math.Round(aCalcGroupRowSumValueTotalPrior, thisDecimalPlace);

                    //Income Indirect
                    decimal aCalcGroupRowSumValueTotalIndrect = 0;
                    // RTC_G group rows are only summed, each rounded before adding; nothing is
                    // written in this step, and RTC_I below reads the rows themselves.
                    decimal aCalcGroupRowSumValueTotalIndrectPrior = 0;

                    var thisRTCTE3CalcGroupItemRows = thisTRRTCItemSubLists[incomeType]
                        .FilterGroupLevelIncomeCategoryRowItems(thisRTCTExpensesCalcGroup.CalculationGroupID)
                        .Where(a => a.CompanyRefinedStatus == (int)incomeType).ToList();

                    foreach (var item in thisRTCTE3CalcGroupItemRows)
                    {
                        newValue = Math.Round(item.NewCalculationValue, thisDecimalPlace);
                        value = Math.Round(item.CalculationValue ?? 0, thisDecimalPlace);

                        aCalcGroupRowSumValueTotalIndrect += newValue;
                        aCalcGroupRowSumValueTotalIndrectPrior += value;
                    }

                    aCalcGroupRowSumValueTotalIndrect = Math.Round(aCalcGroupRowSumValueTotalIndrect, thisDecimalPlace);
                    aCalcGroupRowSumValueTotalIndrectPrior = Math.Round(aCalcGroupRowSumValueTotalIndrectPrior, thisDecimalPlace);

                    //Royalty Payable (A+B+C)
                    var thisTRRTCE4CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_H");

                    // RTC_H rows are summed with any category that lacks mining income counted as
                    // 0; the rows are not altered here. FilterItem finds the category in
                    // thisCategories by its ID.
                    var thisRTCTE4RowItems1 = thisTRRTCItemSubLists[incomeType]
                        .FilterGroupLevelIncomeCategoryRowItems(thisTRRTCE4CalcGroup.CalculationGroupID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType).ToList();

                    decimal RowSumE4ValueTotal = 0;
                    decimal RowSumE4ValueTotalPrior = 0;

                    foreach (var item in thisRTCTE4RowItems1)
                    {
                        if (thisCategories.FilterItem(item.CompanyIncomeCategoryID.Value).HasMiningIncome)
                        {
                            newValue = Math.Round(item.NewCalculationValue, thisDecimalPlace);
                            value = Math.Round(item.CalculationValue ?? 0, thisDecimalPlace);
                        }
                        else
                        {
                            newValue = 0;
                            value = 0;
                        }

                        RowSumE4ValueTotal += newValue;
                        RowSumE4ValueTotalPrior += value;
                    }

                    RowSumE4ValueTotal = Math.Round(RowSumE4ValueTotal, thisDecimalPlace);
                    RowSumE4ValueTotalPrior = Math.Round(RowSumE4ValueTotalPrior, thisDecimalPlace);

                    //Royalty capex including group capex adjustment
                    var thisRTCTGroupCapexAdjCalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_Group_Capex_Adjustment");

                    // RTC_I per category is the sum of the RTC_F, RTC_G, RTC_H and
                    // RTC_Group_Capex_Adjustment group rows, rounded once. Example: 170, -40, 10
                    // and 0 give 140.
                    var thisRTCTE2CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_I");

                    decimal RowSumH3ValueTotal = 0;
                    decimal RowSumH3ValueTotalPrior = 0;

                    foreach (var item in thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryRowItems(thisRTCTE2CalcGroup.CalculationGroupID).Where(a =>
                                 a.CompanyRefinedStatus == (int)incomeType))
                    {
                        var thisRTC3CalcGroupItemRow =
                            thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                                thisRTCTIncomeCalcGroup.CalculationGroupID,
                                item.CompanyIncomeCategoryID);
                        var thisRTC4CalcGroupItemRow = thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                            thisRTCTExpensesCalcGroup.CalculationGroupID,
                            item.CompanyIncomeCategoryID);
                        var thisRTC5CalcGroupItemRow = thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                            thisTRRTCE4CalcGroup.CalculationGroupID,
                            item.CompanyIncomeCategoryID);
                        var thisRTC6CalcGroupItemRow =
                            thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                                thisRTCTGroupCapexAdjCalcGroup.CalculationGroupID,
                                item.CompanyIncomeCategoryID);

                        // Each of the four new figures is used as stored; the current side treats
                        // any null CalculationValue as 0.
                        newValue = Math.Round(
                            thisRTC3CalcGroupItemRow.NewCalculationValue +
                            thisRTC4CalcGroupItemRow.NewCalculationValue +
                            thisRTC5CalcGroupItemRow.NewCalculationValue +
                            thisRTC6CalcGroupItemRow.NewCalculationValue, thisDecimalPlace);
                        value = Math.Round((thisRTC3CalcGroupItemRow.CalculationValue ?? 0) +
                                           (thisRTC4CalcGroupItemRow.CalculationValue ?? 0) +
                                           (thisRTC5CalcGroupItemRow.CalculationValue ?? 0) +
                                           (thisRTC6CalcGroupItemRow.CalculationValue ?? 0), thisDecimalPlace);

                        RowSumH3ValueTotal += newValue;
                        RowSumH3ValueTotalPrior += value;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID,
                                item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    // The RTC_I totals are clamped at zero: a total of -50 becomes 0, while a
                    // positive total is rounded. The per-category rows written above are not
                    // clamped.
                    if (RowSumH3ValueTotal < 0)
                    {
                        RowSumH3ValueTotal = 0;
                    }
                    else
                    {
                        RowSumH3ValueTotal = Math.Round(RowSumH3ValueTotal, thisDecimalPlace);
                    }

                    if (RowSumH3ValueTotalPrior < 0)
                    {
                        RowSumH3ValueTotalPrior = 0;
                    }
                    else
                    {
                        RowSumH3ValueTotalPrior = Math.Round(RowSumH3ValueTotalPrior, thisDecimalPlace);
                    }

                    //Royalty Deductions from Income Received or Accrued

                    //needed decs for section 6 and 7 rows

                    var thisRTCTE5CalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_J");

                    // RTC_J items are found both by sequence (1 to 3) and by exact display text,
                    // so changing either in the data stops the lookups below from matching.
                    var thisRTCTE5CalcItems = thisTRRTCCalcItems.FilterByGroup(thisRTCTE5CalcGroup.CalculationGroupID);

                    //7.1 Royalty Ceiling or Floor
                    var c11RowValue = thisRTCTE5CalcItems.FilterByDisplayText("Less royalty expense recouped");
                    var c12RowValue = thisRTCTE5CalcItems.FilterByDisplayText("Add company royalty adjustment");

                    // Two royalty calculations run in parallel: the accrual one uses the header's
                    // TransitionalCredit field for the income type and CalculationValue inputs,
                    // the tax return one the NewTransitionalCredit field and NewCalculationValue
                    // inputs. A null percentage limit is passed to both as 0.
                    var accrualRoyaltyCalculation =
                        new CalculationLogic.RoyaltyCalculation<int>(incomeType == RTCLogic.RTCIncomeType.Refined
                            ? thisTRRTCHeader.TransitionalCreditRefined
                            : thisTRRTCHeader.TransitionalCreditUnrefined, percentageDecimalPlacesLimit.GetValueOrDefault());

                    var taxReturnRoyaltyCalculation =
                        new CalculationLogic.RoyaltyCalculation<int>(incomeType == RTCLogic.RTCIncomeType.Refined
                            ? thisTRRTCHeader.NewTransitionalCreditRefined
                            : thisTRRTCHeader.NewTransitionalCreditUnrefined, percentageDecimalPlacesLimit.GetValueOrDefault());

                    // Items are added for every category ID of this income type, without the
                    // CompanyRefinedStatus filter used elsewhere. Inputs per category are the
                    // RTC_C group row, the RTC_I group row, the company adjustment detail and the
                    // recouped expense detail of RTC_J.
                    foreach (var incomeCategoryID in cicList[incomeType])
                    {
                        var thisRTCTE4RowValPriorItem = thisTRRTCItemSubLists[incomeType]
                            .FilterGroupLevelIncomeCategoryItem(
                                thisRTCTA12CalcGroupA.CalculationGroupID,
                                incomeCategoryID);

                        //NULL values are treated as 0
                        var thisRTCTE5CalcItem1Val =
                            thisTRRTCItemSubLists[incomeType].FilterDetailItem(
                                thisRTCTE5CalcGroup.CalculationGroupID,
                                c12RowValue.CalculationItemID,
                                incomeCategoryID).CalculationValue ?? 0;

                        var thisRTCTE5CalcItem1Values =
                            thisTRRTCItemSubLists[incomeType].FilterDetailItem(
                                thisRTCTE5CalcGroup.CalculationGroupID,
                                c12RowValue.CalculationItemID,
                                incomeCategoryID).NewCalculationValue;

                        var thisRTCTE5CalcItemRow2 =
                            thisTRRTCItemSubLists[incomeType].FilterGroupLevelIncomeCategoryItem(
                                thisRTCTE2CalcGroup.CalculationGroupID,
                                incomeCategoryID);

                        var thisRTCTE5CalcItemRow3 = thisTRRTCItemSubLists[incomeType].FilterDetailItem(
                            thisRTCTE5CalcGroup.CalculationGroupID,
                            c11RowValue.CalculationItemID,
                            incomeCategoryID);

                        accrualRoyaltyCalculation.AddItem(
                            incomeCategoryID,
                            thisRTCTE4RowValPriorItem.CalculationValue ?? 0,
                            thisRTCTE5CalcItemRow2.CalculationValue ?? 0,
                            thisRTCTE5CalcItem1Val,
                            thisRTCTE5CalcItemRow3.CalculationValue ?? 0,
                            incomeType);

                        taxReturnRoyaltyCalculation.AddItem(
                            incomeCategoryID,
                            thisRTCTE4RowValPriorItem.NewCalculationValue,
                            thisRTCTE5CalcItemRow2.NewCalculationValue,
                            thisRTCTE5CalcItem1Values,
                            thisRTCTE5CalcItemRow3.NewCalculationValue,
                            incomeType
                        );
                    }

                    // Only the tax return calculation's net expense for this income type is
                    // checked. A negative total throws ValidationException unless the company is
                    // the designated entity, and the throw leaves the method before
                    // SaveChangesAsync, CommentsLogic and CalculateTRCTC are reached.
                    if (taxReturnRoyaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType) < 0)
                    {
                        // allow negative royalty value for design entity/parent
                        if (!isDesignatedEntity)
                            throw new ValidationException("Royalty expense cannot be less than zero");
                    }

                    //7.2 Royalty Ceiling or Floor Percentage
                    var d11Row = thisRTCTE5CalcItems.FilterBySequence(1);

                    // Sequence 1 rows of RTC_J receive each category's
                    // RoyaltyPercentageExcludingMinimum, the accrual figure as current and the tax
                    // return figure as new.
                    var royaltyOneRowItems = thisTRRTCItemSubLists[incomeType]
                        .FilterItemLevelIncomeCategoryRowItems(
                            thisRTCTE5CalcGroup.CalculationGroupID,
                            d11Row.CalculationItemID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType).ToList();

                    foreach (var item in royaltyOneRowItems)
                    {
                        // GetItem is called with the income type and the category ID that was
                        // passed to AddItem above, so every row here must belong to a category in
                        // cicList for this type.
                        value = accrualRoyaltyCalculation.GetItem(incomeType, item.CompanyIncomeCategoryID.Value).RoyaltyPercentageExcludingMinimum;
                        newValue = taxReturnRoyaltyCalculation.GetItem(incomeType, item.CompanyIncomeCategoryID.Value).RoyaltyPercentageExcludingMinimum;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    //Royalty percentage for design entity/parent was save to header
                    if (incomeType == RTCLogic.RTCIncomeType.Refined)
                    {
                        // The header field for this income type receives
                        // EntityRoyaltyPercentageByIncomeType here; the sequence 2 step below
                        // passes the same field again with OverallRoyaltyPercentageByIncomeType.
                        // Refined and unrefined use separate fields, so the two passes of the loop
                        // do not touch each other's value. No trRTCItemChange test guards these
                        // header calls.
                        LogLogic.LogChange(db.TransactionID, thisTRRTCHeader.TRRTCHeaderID, lockInfo.UserID,
                            thisTRRTCHeader,
                            a =>
                            {
                                a.NewRoyaltyPctRefined = taxReturnRoyaltyCalculation.EntityRoyaltyPercentageByIncomeType(incomeType);
                            });
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, thisTRRTCHeader.TRRTCHeaderID, lockInfo.UserID,
                            thisTRRTCHeader,
                            a =>
                            {
                                a.NewRoyaltyPctUnrefined = taxReturnRoyaltyCalculation.EntityRoyaltyPercentageByIncomeType(incomeType);
                            });
                    }

                    //7.3 Royalty ceiling or increase (I11, I12)
                    var e11Row = thisRTCTE5CalcItems.FilterBySequence(2);

                    // Sequence 2 rows of RTC_J take RoyaltyPercentage from each calculation's item
                    // for the category.
                    var royaltyTwoRowItems = thisTRRTCItemSubLists[incomeType]
                        .FilterItemLevelIncomeCategoryRowItems(
                            thisRTCTE5CalcGroup.CalculationGroupID,
                            e11Row.CalculationItemID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType).ToList();

                    foreach (var item in royaltyTwoRowItems)
                    {
                        var detItem = thisTRRTCItemSubLists[incomeType].FilterDetailItem(
                            thisRTCTE5CalcGroup.CalculationGroupID, d11Row.CalculationItemID,
                            item.CompanyIncomeCategoryID);

                        value = accrualRoyaltyCalculation.GetItem(incomeType, item.CompanyIncomeCategoryID.Value).RoyaltyPercentage;
                        newValue = taxReturnRoyaltyCalculation.GetItem(incomeType, item.CompanyIncomeCategoryID.Value).RoyaltyPercentage;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });

                        }
                    }

                    //Royalty percentage for design entity/parent was save to header
                    if (incomeType == RTCLogic.RTCIncomeType.Refined)
                    {
                        // This second setter for the same header field carries the overall
                        // percentage for the income type, after the entity percentage set above.
                        LogLogic.LogChange(db.TransactionID, thisTRRTCHeader.TRRTCHeaderID, lockInfo.UserID,
                            thisTRRTCHeader,
                            a =>
                            {
                                a.NewRoyaltyPctRefined = taxReturnRoyaltyCalculation.OverallRoyaltyPercentageByIncomeType(incomeType);
                            });
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, thisTRRTCHeader.TRRTCHeaderID, lockInfo.UserID,
                            thisTRRTCHeader,
                            a =>
                            {
                                a.NewRoyaltyPctUnrefined = taxReturnRoyaltyCalculation.OverallRoyaltyPercentageByIncomeType(incomeType);
                            });
                    }

                    // Sequence 3 rows take GrossRoyaltyExpenseWithAdjustment; from this step on, a
                    // row change also sets changeMade.
                    var f11Row = thisRTCTE5CalcItems.FilterBySequence(3);

                    var royaltyThreeRowItems = thisTRRTCItemSubLists[incomeType]
                        .FilterItemLevelIncomeCategoryRowItems(
                            thisRTCTE5CalcGroup.CalculationGroupID,
                            f11Row.CalculationItemID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType).ToList();

                    //7.3 Royalty expense
                    foreach (var item in royaltyThreeRowItems)
                    {
                        value = accrualRoyaltyCalculation.GetItem(incomeType,
                            item.CompanyIncomeCategoryID.Value).GrossRoyaltyExpenseWithAdjustment;
                        newValue = taxReturnRoyaltyCalculation.GetItem(incomeType,
                            item.CompanyIncomeCategoryID.Value).GrossRoyaltyExpenseWithAdjustment;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            changeMade = true;

                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }


                    // Short names for the RTC_J group ID and this income type's sub-list, used by
                    // the two display-text lookups that follow.
                    var calcItemByGroup = thisRTCTE5CalcGroup.CalculationGroupID;
                    var jItem = thisTRRTCItemSubLists[incomeType];

                    //Royalty payable
                    var royaltyPayableItem = thisRTCTE5CalcItems.FilterByDisplayText("Royalty expense");

                    // Rows of the "Royalty expense" item take the gross expense allocated after
                    // transitional credit with company adjustment; a change sets changeMade.
                    var royaltyPayableItems = jItem.FilterItemLevelIncomeCategoryRowItems(calcItemByGroup,
                        royaltyPayableItem.CalculationItemID).Where(a =>
                        a.CompanyRefinedStatus == (int)incomeType).ToList();

                    foreach (var item in royaltyPayableItems)
                    {
                        value = accrualRoyaltyCalculation.GetItem(incomeType,
                            item.CompanyIncomeCategoryID.Value).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;
                        newValue = taxReturnRoyaltyCalculation.GetItem(incomeType,
                            item.CompanyIncomeCategoryID.Value).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            changeMade = true;

                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }

                    }

                    //Royalty payable indicative per income category
                    var royaltyIndicativeItem = thisRTCTE5CalcItems.FilterByDisplayText("Royalty net expense");

                    // Rows of the "Royalty net expense" item take each category's
                    // NetRoyaltyExpense; a change also sets changeMade.
                    var indicativeRoyaltyPayableItems = jItem.FilterItemLevelIncomeCategoryRowItems(calcItemByGroup,
                        royaltyIndicativeItem.CalculationItemID).Where(a =>
                        a.CompanyRefinedStatus == (int)incomeType).ToList();

                    foreach (var item in indicativeRoyaltyPayableItems)
                    {
                        value = accrualRoyaltyCalculation.GetItem(incomeType,
                            item.CompanyIncomeCategoryID.Value).NetRoyaltyExpense;
                        newValue = taxReturnRoyaltyCalculation.GetItem(incomeType,
                            item.CompanyIncomeCategoryID.Value).NetRoyaltyExpense;

                        if (trRTCItemChange(item, newValue, value))
                        {
                            changeMade = true;

                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }

                    // The header's net royalty for the income type is compared with the tax return
                    // calculation's total by exact decimal equality, so any difference is logged
                    // and sets changeMade. Each pass captures its own variable, so the refined and
                    // unrefined figures stay apart.
                    if (incomeType == RTCLogic.RTCIncomeType.Refined)
                    {
                        newRoyaltyRefined =
                            taxReturnRoyaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType);

                        if (newRoyaltyRefined !=
                            thisTRRTCHeader.NewRoyaltyRefined)
                        {
                            changeMade = true;

                            LogLogic.LogChange(db.TransactionID, thisTRRTCHeader.TRRTCHeaderID,
                                lockInfo.UserID, thisTRRTCHeader,
                                a => { a.NewRoyaltyRefined = newRoyaltyRefined; });
                        }
                    }
                    else
                    {
                        newRoyaltyUnrefined =
                            taxReturnRoyaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType);

                        if (newRoyaltyUnrefined !=
                            thisTRRTCHeader.NewRoyaltyUnrefined)
                        {
                            changeMade = true;

                            LogLogic.LogChange(db.TransactionID, thisTRRTCHeader.TRRTCHeaderID,
                                lockInfo.UserID, thisTRRTCHeader,
                                a => { a.NewRoyaltyUnrefined = newRoyaltyUnrefined; });
                        }
                    }

                    // RTC_K calculation items are needed to read the sequence and CreatedByUserID
                    // of the item behind each detail row.
                    var thisRTCtoCTCF1CalcItems = thisTRRTCCalcItems.FilterByGroup(thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID);

                    decimal RowSumF1ValueTotal = 0;
                    decimal RowSumF1ValueTotalPrior = 0;

                    // Each RTC_K group row becomes the sum of its category's detail column,
                    // keeping only details whose item has sequence 4 or lower or a CreatedByUserID
                    // of 0. Sequences 5 to 7, which this method fills from the group row and from
                    // capex results, stay out of the sum; a category without mining income sums to
                    // 0.
                    var thisRTCTKRowItems = thisTRRTCItemSubLists[incomeType]
                        .FilterGroupLevelIncomeCategoryRowItems(thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID).Where(a =>
                            a.CompanyRefinedStatus == (int)incomeType).ToList();

                    foreach (var item in thisRTCTKRowItems)
                    {
                        var thisRTC1CalcGroupItemRow =
                            thisCategories.FilterItem(item.CompanyIncomeCategoryID.Value);

                        var filteredRTCSubListF1ValWithIDs = thisTRRTCItemSubLists[incomeType].FilterIncomeCategoryColumnItems(
                            thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        decimal RowSumF1ValueSubTotal = 0;
                        decimal RowSumF1ValueSubTotalPrior = 0;

                        foreach (var detItem in filteredRTCSubListF1ValWithIDs)
                        {
                            var thisCTCF1CalcItemRow =
                                thisRTCtoCTCF1CalcItems.FilterItem(detItem.CalculationItemID);

                            // Either condition lets the detail count. Example: details with item
                            // sequences 1, 2 and 5 holding 10, 20 and 99 give a subtotal of 30.
                            if (((ModifiedFieldsBaseObject)thisCTCF1CalcItemRow).CreatedByUserID == 0 ||
                                thisCTCF1CalcItemRow.Sequence <= 4)
                            {
                                if (thisRTC1CalcGroupItemRow.HasMiningIncome)
                                {
                                    newValue = detItem.NewCalculationValue;
                                    value = detItem.CalculationValue ?? 0;
                                }
                                else
                                {
                                    newValue = 0;
                                    value = 0;
                                }

                                RowSumF1ValueSubTotal += newValue;
                                RowSumF1ValueSubTotalPrior += value;

                                RowSumF1ValueTotal += newValue;
                                RowSumF1ValueTotalPrior += value;
                            }
                        }

                        // The subtotals are not rounded before the comparison, and the stored
                        // value is the CalculationValue-based subtotal.
                        if (trRTCItemChange(item, RowSumF1ValueSubTotal,
                                RowSumF1ValueSubTotalPrior))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRRTCItemID, lockInfo.UserID,
                                item,
                                a =>
                                {
                                    a.CalculationValue = RowSumF1ValueSubTotalPrior;
                                });
                        }
                    }

                    RowSumF1ValueTotal = Math.Round(RowSumF1ValueTotal, thisDecimalPlace);
                    RowSumF1ValueTotalPrior = Math.Round(RowSumF1ValueTotalPrior, thisDecimalPlace);

                    // The sequence 5 item is looked up once per income type and reused for every
                    // category.
                    var thisRTCTK5CalcItem = thisRTCtoCTCF1CalcItems
                        .FilterByGroup(thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID)
                        .SingleOrDefault(ci => ci.Sequence == 5);

                    // Runs after every RTC_K group row has been handled; each category's sequence
                    // 5 detail receives its group row's own NewCalculationValue and
                    // CalculationValue, rounded.
                    foreach (var item in thisRTCTKRowItems)
                    {
                        var thisRTCTK5DetItem = thisTRRTCItemSubLists[incomeType].FilterDetailItem(
                            thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID,
                            thisRTCTK5CalcItem.CalculationItemID,
                            item.CompanyIncomeCategoryID);

                        newValue = Math.Round(item.NewCalculationValue, thisDecimalPlace);
                        value = Math.Round(item.CalculationValue ?? 0, thisDecimalPlace);

                        if (trRTCItemChange(thisRTCTK5DetItem, newValue, value))
                        {
                            LogLogic.LogChange(db.TransactionID, thisRTCTK5DetItem.TRRTCItemID, lockInfo.UserID,
                                thisRTCTK5DetItem,
                                a =>
                                {
                                    a.CalculationValue = value;
                                });
                        }
                    }
                }

                // Capex pass A builds one CapexCalcData per income type from NewCalculationValue
                // figures; its results become the new side of the capex write-back.
                var thisTransitionalCapexNewCalcData =
                    new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexCalcData>();

                foreach (var incomeTypeTCA in MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>())
                {
                    thisTransitionalCapexNewCalcData[incomeTypeTCA] = new CalculationLogic.CapexCalcData
                    {
                        Company = thisCompany,
                        CalculationID = trYearID
                    };

                    //Copy from thisCategories to thisTransitionalCapexNewCalcData

                    foreach (var cicID in cicList[incomeTypeTCA])
                    {
                        // Each category is copied into a new CompanyIncomeCategory rather than
                        // used as loaded, so overriding MineNumber leaves the category in
                        // thisCategories unchanged.
                        var thisIncItemTCA1 = thisCategories.FilterItem(cicID);
                        CompanyIncomeCategory tempCompanyIncomeCategoryItemTCA1 = new CompanyIncomeCategory
                        {
                            Company = thisIncItemTCA1.Company
                        };

                        ((ModifiedFieldsWithActiveBaseObject)tempCompanyIncomeCategoryItemTCA1).Active = ((ModifiedFieldsWithActiveBaseObject)thisIncItemTCA1).Active;
                        tempCompanyIncomeCategoryItemTCA1.CategoryCode = thisIncItemTCA1.CategoryCode;
                        tempCompanyIncomeCategoryItemTCA1.Sequence = thisIncItemTCA1.Sequence;
                        tempCompanyIncomeCategoryItemTCA1.CategoryDescription = thisIncItemTCA1.CategoryDescription;
                        tempCompanyIncomeCategoryItemTCA1.CompanyID = thisIncItemTCA1.CompanyID;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCA1).DateModified = ((ModifiedFieldsBaseObject)thisIncItemTCA1).DateModified;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCA1).DateCreated = ((ModifiedFieldsBaseObject)thisIncItemTCA1).DateCreated;
                        tempCompanyIncomeCategoryItemTCA1.IsIsolated = thisIncItemTCA1.IsIsolated;
                        tempCompanyIncomeCategoryItemTCA1.IsRefined = thisIncItemTCA1.IsRefined;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCA1).ModifiedByUserID = ((ModifiedFieldsBaseObject)thisIncItemTCA1).ModifiedByUserID;
                        // Under the Parent ring-fencing method every copied category gets
                        // MineNumber 1, so all of them share one mine number in the capex
                        // calculation; otherwise each keeps its own.
                        tempCompanyIncomeCategoryItemTCA1.MineNumber =
                            thisCompany.RoyaltyCapexRingFencingMethod ==
                                RoyaltyCapexRingFencingMethod.Parent
                                ? 1
                                : thisIncItemTCA1.MineNumber;
                        tempCompanyIncomeCategoryItemTCA1.CompanyIncomeCategoryID =
                            thisIncItemTCA1.CompanyIncomeCategoryID;
                        tempCompanyIncomeCategoryItemTCA1.IsNewMine = thisIncItemTCA1.IsNewMine;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCA1).CreatedByUserID = ((ModifiedFieldsBaseObject)thisIncItemTCA1).CreatedByUserID;
                        tempCompanyIncomeCategoryItemTCA1.MineTypeID = thisIncItemTCA1.MineTypeID;

                        var newIncomeCategoryItemRefined =
                            tempCompanyIncomeCategoryItemTCA1;

                        //Mining income from income (RTC_F) and expenses (RTC_G)
                        var matchingF1SubItem =
                            thisTRRTCItemList.FilterGroupLevelIncomeCategoryItem(
                                thisRTCTIncomeCalcGroup
                                    .CalculationGroupID,
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID);

                        // The copy is added before its figures are filled, and each category gets
                        // entries in the income and capex dictionaries keyed by its
                        // CompanyIncomeCategoryID.
                        thisTransitionalCapexNewCalcData[incomeTypeTCA].IncomeCategories
                            .Add(newIncomeCategoryItemRefined);

                        var matchingF2SubItem =
                            thisTRRTCItemList.FilterGroupLevelIncomeCategoryItem(
                                thisRTCTExpensesCalcGroup
                                    .CalculationGroupID,
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID);

                        // MiningIncome is the RTC_F plus RTC_G new figures, read from the full
                        // TRRTC list rather than the income type sub-list; FCMiningIncome gets the
                        // same figure. Example: RTC_F 170 and RTC_G -40 give 130.
                        thisTransitionalCapexNewCalcData[incomeTypeTCA].MiningIncome[
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID] =
                            matchingF1SubItem.NewCalculationValue +
                            matchingF2SubItem
                                .NewCalculationValue;

                        thisTransitionalCapexNewCalcData[incomeTypeTCA].FCMiningIncome[
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID] =
                            thisTransitionalCapexNewCalcData[incomeTypeTCA].MiningIncome[
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID];

                        var thisRTCICTCLCalcGroupItems = thisTRRTCItemList.FilterGroupLevelIncomeCategoryItem(
                            thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID,
                            newIncomeCategoryItemRefined.CompanyIncomeCategoryID);

                        // AvailableCapex, and FCAvailableCapex after it, take the RTC_K group
                        // row's NewCalculationValue for the category.
                        thisTransitionalCapexNewCalcData[incomeTypeTCA].AvailableCapex[
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID] =
                            thisRTCICTCLCalcGroupItems.NewCalculationValue;

                        thisTransitionalCapexNewCalcData[incomeTypeTCA].FCAvailableCapex[
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID] =
                            thisTransitionalCapexNewCalcData[incomeTypeTCA].AvailableCapex[
                                newIncomeCategoryItemRefined
                                    .CompanyIncomeCategoryID];
                    }

                    //Now calc transitional letter A capex

                    thisTransitionalCapexInitialValues[incomeTypeTCA] =
                        CalculationLogic.CalculateCapex(new List<CalculationLogic.CapexCalcData>
                            {
                                thisTransitionalCapexNewCalcData[incomeTypeTCA],
                            },
                            hasBug179 ? 180 : (int?)null);
                }

                // Capex pass B mirrors pass A but reads CalculationValue, with null counted as 0,
                // and stores its results in thisTransitionalCapexValues.
                var thisTransitionalCapexCalcData =
                    new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexCalcData>();

                foreach (var incomeTypeTCB in MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>())
                {
                    thisTransitionalCapexCalcData[incomeTypeTCB] = new CalculationLogic.CapexCalcData
                    {
                        Company = thisCompany,
                        CalculationID = trYearID
                    };

                    //Copy from thisCategories to thisTransitionalCapexCalcData

                    foreach (var cicID in cicList[incomeTypeTCB])
                    {
                        var thisIncItemTCB1 = thisCategories.FilterItem(cicID);
                        CompanyIncomeCategory tempCompanyIncomeCategoryItemTCB1 = new CompanyIncomeCategory
                        {
                            Company = thisIncItemTCB1.Company
                        };

                        ((ModifiedFieldsWithActiveBaseObject)tempCompanyIncomeCategoryItemTCB1).Active = ((ModifiedFieldsWithActiveBaseObject)thisIncItemTCB1).Active;
                        tempCompanyIncomeCategoryItemTCB1.CategoryCode = thisIncItemTCB1.CategoryCode;
                        tempCompanyIncomeCategoryItemTCB1.Sequence = thisIncItemTCB1.Sequence;
                        tempCompanyIncomeCategoryItemTCB1.CategoryDescription = thisIncItemTCB1.CategoryDescription;
                        tempCompanyIncomeCategoryItemTCB1.CompanyID = thisIncItemTCB1.CompanyID;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCB1).DateModified = ((ModifiedFieldsBaseObject)thisIncItemTCB1).DateModified;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCB1).DateCreated = ((ModifiedFieldsBaseObject)thisIncItemTCB1).DateCreated;
                        tempCompanyIncomeCategoryItemTCB1.IsIsolated = thisIncItemTCB1.IsIsolated;
                        tempCompanyIncomeCategoryItemTCB1.IsRefined = thisIncItemTCB1.IsRefined;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCB1).ModifiedByUserID = ((ModifiedFieldsBaseObject)thisIncItemTCB1).ModifiedByUserID;
                        tempCompanyIncomeCategoryItemTCB1.MineNumber =
                            thisCompany.RoyaltyCapexRingFencingMethod ==
                                RoyaltyCapexRingFencingMethod.Parent
                                ? 1
                                : thisIncItemTCB1.MineNumber;
                        tempCompanyIncomeCategoryItemTCB1.CompanyIncomeCategoryID =
                            thisIncItemTCB1.CompanyIncomeCategoryID;
                        tempCompanyIncomeCategoryItemTCB1.IsNewMine = thisIncItemTCB1.IsNewMine;
                        ((ModifiedFieldsBaseObject)tempCompanyIncomeCategoryItemTCB1).CreatedByUserID = ((ModifiedFieldsBaseObject)thisIncItemTCB1).CreatedByUserID;
                        tempCompanyIncomeCategoryItemTCB1.MineTypeID = thisIncItemTCB1.MineTypeID;

                        var incomeCategoryItem =
                            tempCompanyIncomeCategoryItemTCB1;

                        thisTransitionalCapexCalcData[incomeTypeTCB].IncomeCategories
                            .Add(incomeCategoryItem);

                        //Mining income from income (RTC_F) and expenses (RTC_G)
                        var matchingF1SubItem =
                            thisTRRTCItemList.FilterGroupLevelIncomeCategoryItem(
                                thisRTCTIncomeCalcGroup
                                    .CalculationGroupID,
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID);

                        var matchingF2SubItem =
                            thisTRRTCItemList.FilterGroupLevelIncomeCategoryItem(
                                thisRTCTExpensesCalcGroup
                                    .CalculationGroupID,
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID);

                        // Same sum as pass A on the current side: RTC_F 165 and a null RTC_G give
                        // 165.
                        thisTransitionalCapexCalcData[incomeTypeTCB].MiningIncome[
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID] =
                            (matchingF1SubItem.CalculationValue ?? 0) +
                            (matchingF2SubItem
                                .CalculationValue ?? 0);

                        thisTransitionalCapexCalcData[incomeTypeTCB].FCMiningIncome[
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID] =
                            thisTransitionalCapexCalcData[incomeTypeTCB].MiningIncome[
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID];

                        var thisRTCKCalcGroupItem = thisTRRTCItemList.FilterGroupLevelIncomeCategoryItem(
                            thisRTCTNetRoyaltyExpCalGroup.CalculationGroupID,
                            incomeCategoryItem.CompanyIncomeCategoryID);

                        thisTransitionalCapexCalcData[incomeTypeTCB].AvailableCapex[
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID] =
                            thisRTCKCalcGroupItem.CalculationValue ?? 0;

                        thisTransitionalCapexCalcData[incomeTypeTCB].FCAvailableCapex[
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID] =
                            thisTransitionalCapexCalcData[incomeTypeTCB].AvailableCapex[
                                incomeCategoryItem
                                    .CompanyIncomeCategoryID];
                    }

                    // CalculateCapex receives a list with a single CapexCalcData, so categories of
                    // different income types are never pooled in one call; the second argument is
                    // 180 when hasBug179 is true and null otherwise.
                    thisTransitionalCapexValues[incomeTypeTCB] =
                        CalculationLogic.CalculateCapex(new List<CalculationLogic.CapexCalcData>
                            {
                                thisTransitionalCapexCalcData[incomeTypeTCB],
                            },
                            hasBug179 ? 180 : (int?)null);
                }


                // For each mining category with MineNumber above 0, the RTC_L and RTC_M group rows
                // with their sequence 1 details, and the RTC_K sequence 6 and 7 details, receive
                // capex results: pass A's figure as new and pass B's as current.
                foreach (var incomeTypeTC in MiscUtils.GetEnumEnumerable<RTCLogic.RTCIncomeType>())
                {
                    //Copy from thisTransitionalCapexValues to the TRRTC items
                    var thisRTCLCalcGroup =
                            thisTRRTCCalcGroups.FilterByCode("RTC_L"); //CTC_F 367 R Applicable

                    var thisRTCMCalcGroup =
                            thisTRRTCCalcGroups.FilterByCode("RTC_M"); //CTC_G 367 R Not Applicable

                    foreach (var cicID in cicList[incomeTypeTC])
                    {
                        var thisIncItemR2 = thisCategories.FilterItem(cicID);

                        // Categories failing this test get no capex rows written, even though pass
                        // A and B included them.
                        if (thisIncItemR2.HasMiningIncome &&
                            thisIncItemR2.MineNumber > 0)
                        {
                            // Capex results are looked up by company name, a newline and the
                            // category description; for company name X and category Y the key is
                            // "X\nY". A missing key throws KeyNotFoundException, and two
                            // categories with the same description share one key.
                            var section367GroupCompName =
                                $"{thisCompany.CompanyName}\n{thisIncItemR2.CategoryDescription}";

                            var thisRTCLCalcItemRow =
                                thisTRRTCItemSubLists[incomeTypeTC]
                                    .FilterGroupLevelIncomeCategoryItem(thisRTCLCalcGroup
                                        .CalculationGroupID, thisIncItemR2.CompanyIncomeCategoryID);

                            // The RTC_L group row takes Section367EGroupValue, rounded to
                            // thisDecimalPlace after the lookup.
                            var newVal = thisTransitionalCapexInitialValues[incomeTypeTC].Section367EGroupValue[section367GroupCompName];
                            var val = thisTransitionalCapexValues[incomeTypeTC].Section367EGroupValue[section367GroupCompName];

                            newVal = Math.Round(newVal, thisDecimalPlace);
                            val = Math.Round(val, thisDecimalPlace);

                            if (trRTCItemChange(thisRTCLCalcItemRow, newVal, val))
                            {
                                LogLogic.LogChange(db.TransactionID, thisRTCLCalcItemRow.TRRTCItemID,
                                    lockInfo.UserID, thisRTCLCalcItemRow,
                                    a =>
                                    {
                                        a.CalculationValue = val;
                                    });
                            }

                            //row1
                            var thisRTCLCalcItemRowSub =
                                thisTRRTCCalcItems.FilterByGroup(thisRTCLCalcGroup.CalculationGroupID);

                            // The RTC_L sequence 1 detail takes Section367EItemValue for the same
                            // key.
                            var thisRTCLCalcItemRowItem = thisRTCLCalcItemRowSub.FilterBySequence(1);

                            var thisRTCAgCalcItemRowRateVal = thisTRRTCItemSubLists[incomeTypeTC]
                                .FilterDetailItem(
                                    thisRTCLCalcGroup.CalculationGroupID,
                                    thisRTCLCalcItemRowItem.CalculationItemID,
                                    thisIncItemR2.CompanyIncomeCategoryID);

                            newVal = Math.Round(
                                thisTransitionalCapexInitialValues[incomeTypeTC].Section367EItemValue[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            val = Math.Round(
                                thisTransitionalCapexValues[incomeTypeTC].Section367EItemValue[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            if (trRTCItemChange(thisRTCAgCalcItemRowRateVal, newVal, val))
                            {
                                LogLogic.LogChange(db.TransactionID, thisRTCAgCalcItemRowRateVal.TRRTCItemID,
                                    lockInfo.UserID, thisRTCAgCalcItemRowRateVal,
                                    a =>
                                    {
                                        a.CalculationValue = val;
                                    });
                            }

                            //row2

                            var thisRTCMCalcItemRow =
                                thisTRRTCItemSubLists[incomeTypeTC]
                                    .FilterGroupLevelIncomeCategoryItem(thisRTCMCalcGroup
                                        .CalculationGroupID, thisIncItemR2.CompanyIncomeCategoryID);

                            // The RTC_M group row takes Section367FGroupValue and its sequence 1
                            // detail Section367FItemValue, in the same way as RTC_L.
                            newVal = Math.Round(
                                thisTransitionalCapexInitialValues[incomeTypeTC].Section367FGroupValue[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            val = Math.Round(
                                thisTransitionalCapexValues[incomeTypeTC].Section367FGroupValue[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            if (trRTCItemChange(thisRTCMCalcItemRow, newVal, val))
                            {
                                LogLogic.LogChange(db.TransactionID, thisRTCMCalcItemRow.TRRTCItemID,
                                    lockInfo.UserID, thisRTCMCalcItemRow,
                                    a =>
                                    {
                                        a.CalculationValue = val;
                                    });
                            }

                            //row1

                            var thisRTCMCalcItemRowSub =
                                thisTRRTCCalcItems.FilterByGroup(thisRTCMCalcGroup.CalculationGroupID);

                            var thisRTCMCalcItemRowItem = thisRTCMCalcItemRowSub.FilterBySequence(1);

                            var thisRTCM11CalcItemRowRateVal = thisTRRTCItemSubLists[incomeTypeTC]
                                .FilterDetailItem(
                                    thisRTCMCalcGroup.CalculationGroupID,
                                    thisRTCMCalcItemRowItem.CalculationItemID,
                                    thisIncItemR2.CompanyIncomeCategoryID);

                            newVal = Math.Round(thisTransitionalCapexInitialValues[incomeTypeTC]
                                .Section367FItemValue[section367GroupCompName], thisDecimalPlace);
                            val = Math.Round(
                                thisTransitionalCapexValues[incomeTypeTC].Section367FItemValue[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            if (trRTCItemChange(thisRTCM11CalcItemRowRateVal, newVal, val))
                            {
                                LogLogic.LogChange(db.TransactionID, thisRTCM11CalcItemRowRateVal.TRRTCItemID,
                                    lockInfo.UserID, thisRTCM11CalcItemRowRateVal,
                                    a =>
                                    {
                                        a.CalculationValue = val;
                                    });
                            }
                        }
                    }

                    // RTC_K is resolved by code again; sequence 6 details take CapexUtilised and
                    // sequence 7 details ClosingCapex. These sequences are above 4, so the RTC_K
                    // group sum leaves them out unless their item has CreatedByUserID 0.
                    var thisRTCTCalcGroup =
                        thisTRRTCCalcGroups.FilterByCode("RTC_K");

                    var thisRTCTCalcItemRow3 = thisTRRTCCalcItems.FilterByGroup(thisRTCTCalcGroup.CalculationGroupID)
                        .FilterBySequence(6);

                    var thisRTCTCalcItemRow4 = thisTRRTCCalcItems.FilterByGroup(thisRTCTCalcGroup.CalculationGroupID)
                        .FilterBySequence(7);

                    foreach (var cicID in cicList[incomeTypeTC])
                    {

                        var thisIncItemR10 = thisCategories.FilterItem(cicID);

                        if (thisIncItemR10.HasMiningIncome &&
                            thisIncItemR10.MineNumber > 0)
                        {
                            var section367GroupCompName =
                                $"{thisCompany.CompanyName}\n{thisIncItemR10.CategoryDescription}";

                            var thisRTCTCalcItemRowFilter =
                                thisTRRTCItemSubLists[incomeTypeTC].FilterDetailItem(
                                    thisRTCTCalcGroup.CalculationGroupID,
                                    thisRTCTCalcItemRow3.CalculationItemID,
                                    thisIncItemR10.CompanyIncomeCategoryID);

                            // Both figures are rounded to thisDecimalPlace before the comparison,
                            // as with the RTC_L and RTC_M rows.
                            newValue = Math.Round(thisTransitionalCapexInitialValues[incomeTypeTC]
                                .CapexUtilised[section367GroupCompName], thisDecimalPlace);
                            value = Math.Round(
                                thisTransitionalCapexValues[incomeTypeTC].CapexUtilised[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            if (trRTCItemChange(thisRTCTCalcItemRowFilter, newValue, value))
                            {
                                LogLogic.LogChange(db.TransactionID, thisRTCTCalcItemRowFilter.TRRTCItemID,
                                    lockInfo.UserID, thisRTCTCalcItemRowFilter,
                                    a =>
                                    {
                                        a.CalculationValue = value;
                                    });
                            }

                            var thisRTCTCalcItemRowFilter1 =
                                thisTRRTCItemSubLists[incomeTypeTC].FilterDetailItem(
                                    thisRTCTCalcGroup.CalculationGroupID,
                                    thisRTCTCalcItemRow4.CalculationItemID,
                                    thisIncItemR10.CompanyIncomeCategoryID);

                            newValue = Math.Round(thisTransitionalCapexInitialValues[incomeTypeTC]
                                .ClosingCapex[section367GroupCompName], thisDecimalPlace);
                            value = Math.Round(
                                thisTransitionalCapexValues[incomeTypeTC].ClosingCapex[
                                    section367GroupCompName],
                                thisDecimalPlace);

                            if (trRTCItemChange(thisRTCTCalcItemRowFilter1, newValue, value))
                            {
                                LogLogic.LogChange(db.TransactionID, thisRTCTCalcItemRowFilter1.TRRTCItemID,
                                    lockInfo.UserID, thisRTCTCalcItemRowFilter1,
                                    a =>
                                    {
                                        a.CalculationValue = value;
                                    });
                            }
                        }
                    }


                }

                // This is the only save in the method; it runs after both income types and both
                // capex passes are finished.
                await db.SaveChangesAsync();

                // The comment check for the "TRRTC" section runs after the save and before any
                // TRCTC recalculation.
                await CommentsLogic.CheckValueChange(db, thisTRYear.TRYearID, "TRRTC");

                // changeMade is set only by royalty expense rows and header net royalty fields;
                // when it is true the TRCTC calculation runs for the same year and lock info,
                // awaited after the save.
                if (changeMade)
                {
                    //Select entire dataset again
                    await CalculateTRCTC(db, trYearID, lockInfo);
                }
            }
        }

    }
}
