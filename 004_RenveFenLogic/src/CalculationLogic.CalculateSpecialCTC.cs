/*
 * Recalculates every section of one calculation header's CTC table and saves it, then triggers the
 * dependent DTC, RTC and CTL recalculations. Values are kept in local currency and also in a
 * second currency, converted at the tax period's average exchange rate. CalculateSpecialCTC works
 * through the sections in a fixed order, because later sections add up category rows and running
 * totals that earlier ones produced. Each new value goes through CtcItemChange, and when that call
 * returns true the same call is passed to LogLogic.LogChange with the current transaction and
 * user. Changes to certain rows add an RTC recalculation, and the result reports whether the
 * mining capex check found a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Tracer;

namespace RenveFen.Logic
{
    /// <summary>
    /// Logic associated with special calculations that occur outside of DataTables
    /// </summary>
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Calculate the "CTC" table for a given rtc.
        /// </summary>
        /// <param name="db">The database to query</param>
        /// <param name="calcHeaderID">The ID of the CalcHeader that's currently being edited</param>
        /// <param name="lockInfo">The information of the context and user that is calling this logic</param>
        /// <returns>False if the capex values changed during the calculation, otherwise true</returns>
        public static async Task<bool> CalculateSpecialCTC(this IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            // Progress goes out through the shared wait-operation channel. Each section sends an
            // UpdateTask with a caption and step number before it starts, and ClearTaskAsync
            // removes the task only when the method reaches its end.
            var waitOperation = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            var waitOperationTask = WaitOperationUpdateChannel.CreateMeasuredTask("Recalculating CTC...", 10);
            // The first update is sent before any data is loaded, so the caption appears while the
            // header, company, categories and rate tables are being read.
            await waitOperation.SendUpdateAsync(waitOperationTask);

            await GlobalLogic.GetDecimalPlaces(db);
            await GlobalLogic.GetPercentageDecimalPlaces(db);

            // get the calc header
            var thisCalc = await db.SelectCalcHeader(calcHeaderID);

            var thisCompany = await db.SelectCompany(thisCalc.CompanyId);

            // isDesignatedEntity changes several later choices. It keeps the assessable-loss
            // limitation path from running and gives a prospecting category a tax rate of 0. It
            // narrows the isolation path for divisions and is one of the conditions for the
            // divisional income tax branch. It also picks the recognised-loss-plus-limitation
            // values in the divisional mappable loss step.
            var isDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, thisCompany.CompanyID);
            // The flag from VersionHelper with the argument 142 controls several things: the
            // limitation flag below, whether a division may take the isolation path, the
            // divisional income tax branch and the divisional mappable assessable loss branch.
            var wasCreatedAfterPoint = VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, calcHeaderID, 142);
            // The check with 180 is used only once, in the capex step. It decides whether
            // CalculateCapexDataForCTC receives 180 or null.
            var wasCreatedAfterPoint180 = VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, calcHeaderID, 180);

            // check if this company belongs to a group with a designated entity
            var companyGroups = db.CompanyGroup
                .Join(
                    db.Group,
                    companyGroup => companyGroup.GroupID,
                    group => group.GroupID,
                    (cg, g) => new { CompanyGroup = cg, Group = g })
                .Any(x => x.CompanyGroup.CompanyID == thisCompany.CompanyID && x.Group.DesignatedEntityCompanyID != null);

            AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);

            // go to database to grab income category's for this calc
            var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);

            // get the items that belong to this calc
            var ctcItems = db.TrackCTCItems(calcHeaderID);

            // setup the fake income category if there isnt actually an income category for this company
            CalculationLogic.SetupFakeIncomeCategoryIfRequired(incomeCategories, ctcItems);

            // Determine if company has a Mine associated to it (refer JIRA, Bug #9079)
            var incomeCategoryHasMine = incomeCategories.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0);

            // cicRateValid is judged against the header's creation date. When it is false,
            // isolatedIC is forced to false, so the isolation path cannot run. Income tax then
            // falls back to the flat tax-period rate, unless the divisional branch applies first.
            var cicRateValid = await ManagerLogic.IsCICRateValid(db, thisCalc.DateCreated);
            // The CIC rates for the tax period are loaded whether or not they are valid. They
            // supply the gold mining tax rate per category and, when valid, the ordinary tax rate
            // per category in the tax rate step.
            var cicRate = db.SelectCICRatesByTaxPeriod(thisCalc.TaxPeriodId);
            var isolatedIC = cicRateValid == true ? incomeCategories.Any(ic => ic.IsIsolated) : false;

            // royaltyValid is also judged by the header's creation date. The royalty section
            // computes values only when this is true and the company's UseRoyalty is set;
            // otherwise every CTC_T cell is set to 0.
            var royaltyValid = await ManagerLogic.IsRoyaltyValid(db, thisCalc.DateCreated);

            // grab rtc items referenced to this calc header
            var thisRTC = db.SelectRTCHeaderByCalcHeader(thisCalc.Id);
            // The RTC items of the linked RTC header are read only by the royalty section, which
            // finds each category's royalty net expense among them.
            var rtcItems = db.SelectRTCItems(thisRTC.RTCHeaderID);

            // The RTC groups and items are used only to locate the RTC_J item whose display text
            // is "Royalty net expense". The CTC groups and items loaded further down describe this
            // table's own layout.
            var calcGroupsRTC = FetchHelper.SelectCalculationGroupsRTCByHeader(db, thisRTC.RTCHeaderID);
            var calcItemsRTC = FetchHelper.SelectCalculationItemsRTCByHeader(db, thisRTC.RTCHeaderID);

            // The tax period supplies the end date for the currency lookup and the default
            // TaxRate. Its ID is passed to the comment check and to the RTC and CTL recalculations
            // at the end.
            var taxPeriod = await db.SelectTaxPeriod(thisCalc.TaxPeriodId);

            // The company's local and foreign currencies are looked up as at the tax period's end
            // date. The average rate between them then converts every local value through
            // AtAverageRate.
            var thisCompanyLC = FetchHelper.SelectLC(db, thisCompany.CompanyID, taxPeriod.EndDate);
            var thisCompanyFC = FetchHelper.SelectFC(db, thisCompany.CompanyID, taxPeriod.EndDate);

            // Avg - calc rate
            var averageRate = await GlobalLogic.FetchExchangeRate(
                    db,
                    taxPeriod.TaxPeriodID,
                    thisCompanyLC.CurrencyID,
                    thisCompanyFC.CurrencyID);

            // These are the group and item definitions for this header. Groups are found by code
            // (such as CTC_A), and items are found by group, sequence or display text. Each
            // section below looks up its own group first and fails at the first property access if
            // that code is absent.
            var calcGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderID);
            var calcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);

            // isAssessableLossLimitationRow works together with isDesignatedEntity. It decides
            // whether the assessable loss brought forward comes from the limitation calculator. It
            // also decides whether the divisional mappable loss step looks for a limitation value
            // in the CTC_I sequence-2 item.
            var isAssessableLossLimitationRow = calcGroups.ContainsLimitationRow(calcItems);

            // Only the first fixed rebate of the header is used. When there is none, a new
            // FixedRebate takes its place, so the rebate loop can compare CalculationItemID
            // without a null check.
            var fixedRebate = db.SelectFixedRebatesByCalculation(calcHeaderID).FirstOrDefault();

            if (fixedRebate == null)
            {
                fixedRebate = new FixedRebate();
            }

            // refreshCalc is raised when any of these changes: a CTC_A category row, a sequence-1
            // CTC_T detail, a CTC_B category subtotal or a CTC_C category row. It adds a
            // CalculateRTC run for the tax period after saving.
            var refreshCalc = false;

            // isProspecting is true when any category's MineTypeID is Prospecting. It selects the
            // gold mining loss allocation within the isolation path, the per-category prospecting
            // income tax, the CTC_W-based overall tax rate and the CTC_S-based mappable loss.
            var isProspecting = incomeCategories.Any(cic => cic.MineTypeID == MineTypeEnum.Prospecting);

            // Before the version point this is always true. After it, it is true only for a
            // company that is not a division in this tax period and has an isolated category. In
            // the tax rate step it decides whether a category's profit comes from its CTC_W row or
            // from its CTC_J row.
            var calcAssessableLossForLimitation = wasCreatedAfterPoint
                ? !thisCompany.IsCompanyDivision(taxPeriod) && incomeCategories.Any(x => x.IsIsolated)
                : true;

            // value and fcValue are scratch variables reused by many loops. The lambdas passed to
            // LogLogic.LogChange capture these variables themselves, not their current numbers. A
            // lambda that runs after a later reassignment would therefore see the newer values.
            decimal value = 0;
            decimal fcValue = 0;

            // The step numbers sent to the wait operation are not read anywhere in the
            // calculation; they only label progress.
            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Profit before tax...", 1));

            // profit before tax
            var groupCTCA = calcGroups.FilterByCode("CTC_A");
            // Most sections share one layout. A group-level total row sits above one row per
            // income category, with optional detail cells per category and calculation item, and
            // one total-column cell per item. CTC_A has only category rows.
            var itemCTCA = ctcItems.FilterGroupLevelTotalItem(groupCTCA.CalculationGroupID);
            var totalCTCA = 0m;
            var totalFCCTCA = 0m;

            var itemsCTCA = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCA.CalculationGroupID);
            foreach (var item in itemsCTCA)
            {
                // The stored local value is kept as entered, and only its FC value is recomputed.
                // A change in the average rate alone can therefore alter the FC value, and through
                // refreshCalc trigger an RTC recalculation.
                value = item.CalculationValue;
                totalCTCA += value;

                // Each row is converted on its own and the conversions are summed. The FC total is
                // therefore the sum of the per-row conversions, not one conversion of the local
                // total.
                fcValue = averageRate.AtAverageRate(item.CalculationValue);
                totalFCCTCA += fcValue;

                if (CtcItemChange(item, value, fcValue))
                {
                    refreshCalc = true;
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, value, fcValue));
                }
            }

            // The group total is compared after all category rows have been processed. Unlike a
            // category row, a change to it does not raise refreshCalc.
            if (CtcItemChange(itemCTCA, totalCTCA, totalFCCTCA))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCA.CTCItemID, lockInfo.UserID, itemCTCA, i => CtcItemChange(i, totalCTCA, totalFCCTCA));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Royalty adjustment...", 2));

            // royalty
            var groupCTCT = calcGroups.FilterByCode("CTC_T");
            var totalCTCT = 0m;
            var totalFCCTCT = 0m;
            var itemCTCT = ctcItems.FilterGroupLevelTotalItem(groupCTCT.CalculationGroupID);
            // The royalty computation needs both the company's UseRoyalty setting and a royalty
            // validity judged by creation date; failing either, the else branch zeroes the whole
            // section.
            if (thisCompany.UseRoyalty && royaltyValid)
            {
                // In this branch the CTC_T item with sequence 2 is the royalty item. Its cell for
                // each category receives that category's RTC royalty net expense with the sign
                // flipped.
                var itemCTCCTCJ = calcItems
                    .FilterByGroup(groupCTCT.CalculationGroupID)
                    .FilterBySequence(2);
                var groupRTCRTCJ = calcGroupsRTC.FilterByCode("RTC_J");
                var itemRTCRoyaltyExpense = calcItemsRTC
                    .FilterByGroup(groupRTCRTCJ.CalculationGroupID)
                    .FilterByDisplayText("Royalty net expense");
                var royaltyExpenseTotal = 0m;
                var royaltyExpenseTotalFC = 0m;

                var itemsCTCT = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCT.CalculationGroupID);
                foreach (var item in itemsCTCT)
                {
                    var ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    // CompanyIncomeCategoryID.Value requires every CTC_T category row to carry a
                    // category ID. A null ID throws InvalidOperationException here.
                    var rtcRoyaltyExpense = rtcItems.FilterDetailItem(groupRTCRTCJ.CalculationGroupID, itemRTCRoyaltyExpense.CalculationItemID, item.CompanyIncomeCategoryID.Value);
                    var ctcRoyaltyExpense = ctcItems.FilterDetailItem(groupCTCT.CalculationGroupID, itemCTCCTCJ.CalculationItemID, item.CompanyIncomeCategoryID.Value);

                    // Only categories whose IsRefined is not null take the RTC expense, with the
                    // sign flipped. For example, an RTC royalty net expense of 200 becomes -200 in
                    // CTC_T. Other categories get 0 in both currencies.
                    if (ic.IsRefined != null)
                    {
                        value = -1 * rtcRoyaltyExpense.CalculationValue;
                        fcValue = averageRate.AtAverageRate(value);
                    }
                    else
                    {
                        value = 0;
                        fcValue = 0;
                    }
                    // These sums feed only the royalty item's total-column cell. The section total
                    // is built by the second pass.
                    royaltyExpenseTotal += value;
                    royaltyExpenseTotalFC += fcValue;

                    if (CtcItemChange(ctcRoyaltyExpense, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, ctcRoyaltyExpense.CTCItemID, lockInfo.UserID, ctcRoyaltyExpense, i => CtcItemChange(i, value, fcValue));
                    }
                }

                // The royalty item's total-column cell is compared with the two sums just built,
                // local and FC.
                var tmpItem = ctcItems.FilterItemLevelTotalItem(groupCTCT.CalculationGroupID, itemCTCCTCJ.CalculationItemID);
                if (CtcItemChange(tmpItem, royaltyExpenseTotal, royaltyExpenseTotalFC))
                {
                    LogLogic.LogChange(db.TransactionID, tmpItem.CTCItemID, lockInfo.UserID, tmpItem, i => CtcItemChange(i, royaltyExpenseTotal, royaltyExpenseTotalFC));
                }

                // This second pass goes over the same category rows and re-reads every CTC_T
                // detail, including the royalty cells handled by the first pass. The two loops
                // must therefore stay in this order.
                foreach (var item in itemsCTCT)
                {
                    decimal incSubTotal = 0;
                    decimal incFCSubTotal = 0;

                    var ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                    var tmpCTCItemDetail1 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCT.CalculationGroupID, item.CompanyIncomeCategoryID);

                    foreach (var item2 in tmpCTCItemDetail1)
                    {
                        var flagIsFCFirstRow = false;
                        // Check if it's 1st row
                        var relatedCalculationItem = calcItems.FilterItem(item2.CalculationItemID);
                        // In CTC_T only a change to a sequence-1 detail raises refreshCalc. Other
                        // details, including the royalty cells, are just logged.
                        if (relatedCalculationItem.Sequence == 1)
                        {
                            flagIsFCFirstRow = true;
                        }

                        // Check if refined
                        if (ic.IsRefined != null)
                        {
                            // A category whose IsRefined is null contributes 0 for every detail,
                            // and 0 is what CtcItemChange receives for those cells.
                            value = item2.CalculationValue;
                        }
                        else
                        {
                            value = 0;
                        }
                        incSubTotal += value;
                        totalCTCT += value;

                        // The FC value is converted from the local value of each cell, so any FC
                        // value stored on a CTC_T detail is not used.
                        fcValue = averageRate.AtAverageRate(value);
                        incFCSubTotal += fcValue;
                        totalFCCTCT += fcValue;

                        // refreshItems
                        if (CtcItemChange(item2, value, fcValue))
                        {
                            if (flagIsFCFirstRow)
                            {
                                refreshCalc = true;
                            }

                            LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, value, fcValue));
                        }
                    }

                    // The category subtotal is the sum of that category's detail values in each
                    // currency, compared after all its details.
                    if (CtcItemChange(item, incSubTotal, incFCSubTotal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, incSubTotal, incFCSubTotal));
                    }
                }
                // Total-column cells are rebuilt for each calculation item from its cells across
                // all categories, local and FC separately, through FilterItemLevelTotal and
                // FilterItemLevelFCTotal.
                var totalItems = ctcItems.FilterTotalColumnItems(itemCTCT.CalculationGroupID);

                // Subtotal
                foreach (var item in totalItems)
                {
                    var val = ctcItems.FilterItemLevelTotal(groupCTCT.CalculationGroupID, item.CalculationItemID);
                    var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCT.CalculationGroupID, item.CalculationItemID);

                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }

            }
            else
            {
                // Without royalties, every CTC_T detail, category row and total-column cell is set
                // to 0. A sequence-1 detail that changes still raises refreshCalc, and totalCTCT
                // stays 0.
                var tmpCTCItemDetail1 = ctcItems.FilterGroupLevelIncomeCategoryRowItems(groupCTCT.CalculationGroupID);
                foreach (var item in tmpCTCItemDetail1)
                {
                    var tmpCTCItemDetail2 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCT.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (var item2 in tmpCTCItemDetail2)
                    {
                        var flagIsFCFirstRow = false;
                        // Check if it's 1st row
                        var relatedCalculationItem = calcItems.FilterItem(item2.CalculationItemID);
                        if (relatedCalculationItem.Sequence == 1)
                        {
                            flagIsFCFirstRow = true;
                        }

                        if (CtcItemChange(item2, 0, 0))
                        {
                            if (flagIsFCFirstRow)
                            {
                                refreshCalc = true;
                            }

                            LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, 0, 0));
                        }
                    }

                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }
                var totalItems = ctcItems.FilterTotalColumnItems(groupCTCT.CalculationGroupID);

                // Subtotal
                foreach (var item in totalItems)
                {
                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }
            }

            // The CTC_T group total is compared after either branch. In the non-royalty branch it
            // becomes 0.
            if (CtcItemChange(itemCTCT, totalCTCT, totalFCCTCT))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCT.CTCItemID, lockInfo.UserID, itemCTCT, i => CtcItemChange(i, totalCTCT, totalFCCTCT));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Profit / loss after adjustments...", 3));

            // profit / loss after adjustments
            var groupCTCU = calcGroups.FilterByCode("CTC_U");
            var itemCTCU = ctcItems.FilterGroupLevelTotalItem(groupCTCU.CalculationGroupID);

            // Profit or loss after adjustments adds the two previous section totals. For example,
            // CTC_A at 1,000 and CTC_T at -200 give 800, and the FC totals add the same way.
            var totalCTCU = totalCTCA + totalCTCT;
            var totalFCCTCU = totalFCCTCA + totalFCCTCT;

            var itemsCTCU = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCU.CalculationGroupID);
            foreach (var item in itemsCTCU)
            {
                // For each category, the CTC_A and CTC_T category rows are read as they stand
                // after their own sections ran. CTC_U must therefore come after both.
                var tmpItem1 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCA.CalculationGroupID, item.CompanyIncomeCategoryID);
                var tmpItem2 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCT.CalculationGroupID, item.CompanyIncomeCategoryID);
                var val = tmpItem1.CalculationValue + tmpItem2.CalculationValue;
                var fcVal = tmpItem1.FCCalculationValue + tmpItem2.FCCalculationValue;

                if (CtcItemChange(item, val, fcVal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            if (CtcItemChange(itemCTCU, totalCTCU, totalFCCTCU))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCU.CTCItemID, lockInfo.UserID, itemCTCU, i => CtcItemChange(i, totalCTCU, totalFCCTCU));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Tax adjustments not giving rise to deferred tax", 4));

            // taxable adjustments not giving rise to deferred tax
            var groupCTCB = calcGroups.FilterByCode("CTC_B");
            var itemCTCB = ctcItems.FilterGroupLevelTotalItem(groupCTCB.CalculationGroupID);
            var totalCTCB = 0m;
            var totalFCCTCB = 0m;

            // CTC_B, CTC_D and CTC_E share one shape. For each category, detail cells are taken as
            // stored in local currency, converted to FC again, and summed into a category subtotal
            // and the section total. Then the total-column cells and the group total are rebuilt.
            var itemsCTCB = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCB.CalculationGroupID);
            foreach (var item in itemsCTCB)
            {
                decimal incSubTotal = 0;
                decimal incFCSubTotal = 0;

                var tmpCTCItemDetail1 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCB.CalculationGroupID, item.CompanyIncomeCategoryID);
                foreach (var item2 in tmpCTCItemDetail1)
                {
                    value = item2.CalculationValue;
                    incSubTotal += value;
                    totalCTCB += value;

                    fcValue = averageRate.AtAverageRate(value);
                    incFCSubTotal += fcValue;
                    totalFCCTCB += fcValue;

                    if (CtcItemChange(item2, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, value, fcValue));
                    }
                }

                // In CTC_B only a change to a category subtotal raises refreshCalc. Changes to
                // details and totals are logged only.
                if (CtcItemChange(item, incSubTotal, incFCSubTotal))
                {
                    refreshCalc = true;
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, incSubTotal, incFCSubTotal));
                }
            }

            var totalItemsCTCB = ctcItems.FilterTotalColumnItems(itemCTCB.CalculationGroupID);

            // Subtotal
            foreach (var item in totalItemsCTCB)
            {
                var val = ctcItems.FilterItemLevelTotal(groupCTCB.CalculationGroupID, item.CalculationItemID);
                var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCB.CalculationGroupID, item.CalculationItemID);

                // refreshItems
                if (CtcItemChange(item, val, fcVal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            if (CtcItemChange(itemCTCB, totalCTCB, totalFCCTCB))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCB.CTCItemID, lockInfo.UserID, itemCTCB, i => CtcItemChange(i, totalCTCB, totalFCCTCB));
            }

            // taxable adjustments with deferred tax implications
            var groupCTCD = calcGroups.FilterByCode("CTC_D");
            // CTC_D and CTC_E have no progress step of their own. Their totals reach the rest of
            // the table through CTC_C, and their category rows through CTC_F.
            var itemCTCD = ctcItems.FilterGroupLevelTotalItem(groupCTCD.CalculationGroupID);
            var totalCTCD = 0m;
            var totalFCCTCD = 0m;

            var itemsCTCD = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCD.CalculationGroupID);
            foreach (var item in itemsCTCD)
            {
                decimal incSubTotal = 0;
                decimal incFCSubTotal = 0;

                var tmpCTCItemDetail2 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCD.CalculationGroupID, item.CompanyIncomeCategoryID);
                foreach (var item2 in tmpCTCItemDetail2)
                {
                    value = item2.CalculationValue;
                    incSubTotal += value;
                    totalCTCD += value;

                    fcValue = averageRate.AtAverageRate(value);
                    incFCSubTotal += fcValue;
                    totalFCCTCD += fcValue;

                    if (CtcItemChange(item2, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, value, fcValue));
                    }
                }
                if (CtcItemChange(item, incSubTotal, incFCSubTotal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, incSubTotal, incFCSubTotal));
                }
            }

            var totalItemsCTCD = ctcItems.FilterTotalColumnItems(itemCTCD.CalculationGroupID);

            // Subtotal
            foreach (var item in totalItemsCTCD)
            {
                var val = ctcItems.FilterItemLevelTotal(groupCTCD.CalculationGroupID, item.CalculationItemID);
                var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCD.CalculationGroupID, item.CalculationItemID);

                // refreshItems
                if (CtcItemChange(item, val, fcVal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            if (CtcItemChange(itemCTCD, totalCTCD, totalFCCTCD))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCD.CTCItemID, lockInfo.UserID, itemCTCD, i => CtcItemChange(i, totalCTCD, totalFCCTCD));
            }

            // CTC_E is computed in the same way as CTC_D. Its section total is combined with
            // CTC_D's into CTC_C.
            var groupCTCE = calcGroups.FilterByCode("CTC_E");
            var itemCTCE = ctcItems.FilterGroupLevelTotalItem(groupCTCE.CalculationGroupID);
            var totalCTCE = 0m;
            var totalFCCTCE = 0m;

            var itemsCTCE = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCE.CalculationGroupID);
            foreach (var item in itemsCTCE)
            {
                decimal incSubTotal = 0;
                decimal incFCSubTotal = 0;

                var tmpCTCItemDetail3 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCE.CalculationGroupID, item.CompanyIncomeCategoryID);
                foreach (var item2 in tmpCTCItemDetail3)
                {
                    value = item2.CalculationValue;
                    incSubTotal += value;
                    totalCTCE += value;

                    fcValue = averageRate.AtAverageRate(value);
                    incFCSubTotal += fcValue;
                    totalFCCTCE += fcValue;

                    if (CtcItemChange(item2, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, value, fcValue));
                    }
                }
                if (CtcItemChange(item, incSubTotal, incFCSubTotal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, incSubTotal, incFCSubTotal));
                }
            }

            var totalItemsCTCE = ctcItems.FilterTotalColumnItems(itemCTCE.CalculationGroupID);

            // Subtotal
            foreach (var item in totalItemsCTCE)
            {
                var val = ctcItems.FilterItemLevelTotal(groupCTCE.CalculationGroupID, item.CalculationItemID);
                var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCE.CalculationGroupID, item.CalculationItemID);

                // refreshItems
                if (CtcItemChange(item, val, fcVal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            if (CtcItemChange(itemCTCE, totalCTCE, totalFCCTCE))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCE.CTCItemID, lockInfo.UserID, itemCTCE, i => CtcItemChange(i, totalCTCE, totalFCCTCE));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Tax adjustments giving rise to deferred tax...", 5));

            // taxable adjustments giving rise to deferred tax
            var groupCTCC = calcGroups.FilterByCode("CTC_C");
            var itemCTCC = ctcItems.FilterGroupLevelTotalItem(groupCTCC.CalculationGroupID);

            // CTC_C is not summed from its own cells; it is CTC_D plus CTC_E. For example, 300 and
            // -100 give 200.
            var totalCTCC = totalCTCD + totalCTCE;
            var totalFCCTCC = totalFCCTCD + totalFCCTCE;

            var itemsCTCC = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCC.CalculationGroupID);
            foreach (var item in itemsCTCC)
            {
                var tmpItem1 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCD.CalculationGroupID, item.CompanyIncomeCategoryID);
                var tmpItem2 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCE.CalculationGroupID, item.CompanyIncomeCategoryID);
                var val = tmpItem1.CalculationValue + tmpItem2.CalculationValue;
                var fcVal = tmpItem1.FCCalculationValue + tmpItem2.FCCalculationValue;

                // refreshItems
                if (CtcItemChange(item, val, fcVal))
                {
                    // For each category, CTC_C is the sum of the D and E category rows. A change
                    // to it raises refreshCalc.
                    refreshCalc = true;
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            // Subtotal
            if (CtcItemChange(itemCTCC, totalCTCC, totalFCCTCC))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCC.CTCItemID, lockInfo.UserID, itemCTCC, i => CtcItemChange(i, totalCTCC, totalFCCTCC));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Sub-total...", 6));

            // subtotal
            var groupCTCF = calcGroups.FilterByCode("CTC_F");
            var itemCTCF = ctcItems.FilterGroupLevelTotalItem(groupCTCF.CalculationGroupID);
            // totalCTCF stays 0 when the CTC_F total row is missing, and no CTC_F cell is written.
            // That 0 is what CTC_W and the plain taxable income total then add.
            var totalCTCF = 0m;
            var totalFCCTCF = 0m;

            // Only update if Group Sub-Total not null
            if (itemCTCF != null)
            {
                // CTC_F adds the section totals U, B and C. For example, U at 800, B at 50 and C
                // at 200 give 1,050.
                totalCTCF = totalCTCU + totalCTCB + totalCTCC;
                totalFCCTCF = totalFCCTCU + totalFCCTCB + totalFCCTCC;

                var itemsCTCF = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCF.CalculationGroupID);
                foreach (var item in itemsCTCF)
                {
                    // For each category, the D and E rows are added directly rather than the CTC_C
                    // category row. Together with U and B they give the category's CTC_F value.
                    var tmpItem1 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCU.CalculationGroupID, item.CompanyIncomeCategoryID);
                    var tmpItem2 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCB.CalculationGroupID, item.CompanyIncomeCategoryID);
                    var tmpItem3 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCD.CalculationGroupID, item.CompanyIncomeCategoryID);
                    var tmpItem4 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCE.CalculationGroupID, item.CompanyIncomeCategoryID);
                    var val = tmpItem1.CalculationValue + tmpItem2.CalculationValue + tmpItem3.CalculationValue + tmpItem4.CalculationValue;
                    var fcVal = tmpItem1.FCCalculationValue + tmpItem2.FCCalculationValue + tmpItem3.FCCalculationValue + tmpItem4.FCCalculationValue;

                    // refreshItems
                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }

                // Subtotal
                if (CtcItemChange(itemCTCF, totalCTCF, totalFCCTCF))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCF.CTCItemID, lockInfo.UserID, itemCTCF, i => CtcItemChange(i, totalCTCF, totalFCCTCF));
                }
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("CFC net income...", 7));

            // CFC net income
            var groupCTCG = calcGroups.FilterByCode("CTC_G");
            // CTC_G holds CFC net income. Its cells are mostly kept as stored, except the
            // calculated CFC income cell.
            var itemCTCG = ctcItems.FilterGroupLevelTotalItem(groupCTCG.CalculationGroupID);

            // Calculate CFC Total Income plus the CFC Total 6quat for this specific CTC
            var cfcIncomeRebateCalculation = CfcCalculation.CalculateCfcTotalForCtcCalc(db, calcHeaderID, CfcParent.TaxParentLocalCompany, thisCompany.CompanyID);

            // cfcIncomeRebateCalculation is a pair. Item1 fills the "Calculated CFC Income" cell
            // here, and Item2 fills the "Calculated CFC 6quat rebate" cell in the rebates section.
            var totalCTCG = 0m;
            var totalFCCTCG = 0m;

            var itemsCTCG = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCG.CalculationGroupID);
            foreach (var item in itemsCTCG)
            {
                decimal incSubTotal = 0;
                decimal incFCSubTotal = 0;

                var cfcItems = ctcItems.FilterIncomeCategoryColumnItems(groupCTCG.CalculationGroupID, item.CompanyIncomeCategoryID);
                // A category with no CTC_G detail cells keeps its stored local value and only gets
                // a new FC value. It still counts toward the section totals.
                if (!cfcItems.Any())
                {
                    incSubTotal = item.CalculationValue;
                    incFCSubTotal = averageRate.AtAverageRate(item.CalculationValue);

                    totalCTCG += incSubTotal;
                    totalFCCTCG += incFCSubTotal;
                }
                else
                {
                    foreach (var cfcItem in cfcItems)
                    {
                        // The calculated CFC income goes only into the cell of the first category
                        // in incomeCategories, and that row is forced to 0 for every other
                        // category. All other rows keep their stored values. This step assumes at
                        // least one income category, since First() throws on an empty list.
                        if (cfcItem.CompanyIncomeCategoryID == incomeCategories.First().CompanyIncomeCategoryID)
                        {
                            value = cfcItem.CalculationItem.DisplayText == "Calculated CFC Income" ? cfcIncomeRebateCalculation.Item1 : cfcItem.CalculationValue;
                        }
                        else
                        {
                            value = cfcItem.CalculationItem.DisplayText == "Calculated CFC Income" ? 0m : cfcItem.CalculationValue;
                        }

                        fcValue = averageRate.AtAverageRate(value);
                        incSubTotal += value;
                        totalCTCG += value;
                        incFCSubTotal += fcValue;
                        totalFCCTCG += fcValue;

                        if (CtcItemChange(cfcItem, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, cfcItem.CTCItemID, lockInfo.UserID, cfcItem, i => CtcItemChange(i, value, fcValue));
                        }
                    }
                }

                if (CtcItemChange(item, incSubTotal, incFCSubTotal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, incSubTotal, incFCSubTotal));
                }
            }

            // The CTC_G total-column cells are summed from its cells after all categories are
            // done, so they include the calculated CFC income.
            var totalItemsCTCG = ctcItems.FilterTotalColumnItems(itemCTCG.CalculationGroupID);

            // Subtotal
            foreach (var item in totalItemsCTCG)
            {
                var val = ctcItems.FilterItemLevelTotal(groupCTCG.CalculationGroupID, item.CalculationItemID);
                var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCG.CalculationGroupID, item.CalculationItemID);

                // refreshItems
                if (CtcItemChange(item, val, fcVal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            // Subtotal
            if (CtcItemChange(itemCTCG, totalCTCG, totalFCCTCG))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCG.CTCItemID, lockInfo.UserID, itemCTCG, i => CtcItemChange(i, totalCTCG, totalFCCTCG));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Taxable capital gain...", 8));

            // taxable capital gain
            var groupCTCH = calcGroups.FilterByCode("CTC_H");
            // CTC_H, taxable capital gain, works like CTC_A. Category rows are kept as stored, and
            // their FC values are derived again and summed.
            var itemCTCH = ctcItems.FilterGroupLevelTotalItem(groupCTCH.CalculationGroupID);
            var totalCTCH = 0m;
            var totalFCCTCH = 0m;

            var itemsCTCH = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCH.CalculationGroupID);
            foreach (var item in itemsCTCH)
            {
                value = item.CalculationValue;
                totalCTCH += value;

                fcValue = averageRate.AtAverageRate(value);
                totalFCCTCH += fcValue;

                if (CtcItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, value, fcValue));
                }
            }

            if (CtcItemChange(itemCTCH, totalCTCH, totalFCCTCH))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCH.CTCItemID, lockInfo.UserID, itemCTCH, i => CtcItemChange(i, totalCTCH, totalFCCTCH));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Assessable loss brought forward...", 9));

            // assessable loss brought forward
            var groupCTCI = calcGroups.FilterByCode("CTC_I");
            var itemCTCI = ctcItems.FilterGroupLevelTotalItem(groupCTCI.CalculationGroupID);

            var itemsCTCI = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCI.CalculationGroupID);

            decimal assessableLossValue;
            decimal assessableLossFCValue;

            // With a limitation row and a company that is not a designated entity, the loss
            // brought forward comes from the limitation data. WriteValuesToCtc also writes that
            // data into the CTC. The local value is AssessableLossAllowed and the FC value is its
            // conversion. The CTC_I total row itself is not set in this branch.
            if (isAssessableLossLimitationRow && !isDesignatedEntity)
            {
                var data = CTCLogic.GetAssessableLossLimitationDataForCtc(
                    db,
                    calcHeaderID,
                    thisCompany,
                    taxPeriod);

                AssessableLossLimitationCalculator.WriteValuesToCtc(db, calcHeaderID, data);

                assessableLossValue = data.AssessableLossAllowed;
                assessableLossFCValue = averageRate.AtAverageRate(data.AssessableLossAllowed);
            }
            else
            {
                // Otherwise the CTC_I total is the plain sum of its category rows in each
                // currency. It is assigned directly rather than through CtcItemChange and
                // LogLogic.
                var summedValue = 0m;
                var summedFCValue = 0m;
                foreach (var item in itemsCTCI)
                {
                    summedValue += item.CalculationValue;
                    summedFCValue += item.FCCalculationValue;
                }

                itemCTCI.CalculationValue = summedValue;
                itemCTCI.FCCalculationValue = summedFCValue;

                assessableLossValue = itemCTCI.CalculationValue;
                assessableLossFCValue = itemCTCI.FCCalculationValue;
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Mining capital redemption allowance...", 10));

            // mining capital redemption allowance
            var totalCTCO = 0m;
            var totalFCCTCO = 0m;

            var groupCTCO = calcGroups.FilterByCode("CTC_O");

            // CTC_O, the mining capital redemption allowance, is computed only when some category
            // has mining income and a mine number above 0. Otherwise all its rows are set to 0.
            if (incomeCategoryHasMine)
            {
                var itemCTCO = ctcItems.FilterGroupLevelTotalItem(groupCTCO.CalculationGroupID);
                var itemsCTCO = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCO.CalculationGroupID);

                if (itemsCTCO.Count > 0)
                {
                    foreach (var item in itemsCTCO)
                    {
                        value = item.CalculationValue;
                        totalCTCO += value;

                        fcValue = averageRate.AtAverageRate(value);
                        totalFCCTCO += fcValue;

                        if (CtcItemChange(item, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, value, fcValue));
                        }
                    }
                }
                else
                {
                    // When CTC_O has no category rows, its total row keeps its stored values, and
                    // those values feed CTC_W and the taxable income totals.
                    totalCTCO = itemCTCO.CalculationValue;
                    totalFCCTCO = itemCTCO.FCCalculationValue;
                }

                if (CtcItemChange(itemCTCO, totalCTCO, totalFCCTCO))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCO.CTCItemID, lockInfo.UserID, itemCTCO, i => CtcItemChange(i, totalCTCO, totalFCCTCO));
                }
            }
            else
            {
                // Without a mine, every CTC_O category row and the total row are set to 0, so
                // totalCTCO stays 0.
                var itemCTCO = ctcItems.FilterGroupLevelTotalItem(groupCTCO.CalculationGroupID);
                var itemsCTCO = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCO.CalculationGroupID);
                if (itemsCTCO.Count > 0)
                {
                    foreach (var item in itemsCTCO)
                    {
                        if (CtcItemChange(item, 0, 0))
                        {
                            LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                        }
                    }
                }

                if (CtcItemChange(itemCTCO, 0, 0))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCO.CTCItemID, lockInfo.UserID, itemCTCO, i => CtcItemChange(i, 0, 0));
                }
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Sub-total taxable income / assessable loss...", 11));

            // subtotal taxable income / assessable loss
            var groupCTCW = calcGroups.FilterByCode("CTC_W");
            var itemCTCW = ctcItems.FilterGroupLevelTotalItem(groupCTCW.CalculationGroupID);
            // CTC_W adds F, G, H, the assessable loss brought forward and O. For example, F at
            // 1,050, G at 100, H at 20, a loss of -400 and O at 0 give 770. The FC side uses the
            // FC totals and the FC loss.
            var totalCTCW = totalCTCF + totalCTCG + totalCTCH + assessableLossValue + totalCTCO;
            var totalFCCTCW = totalFCCTCF + totalFCCTCG + totalFCCTCH + assessableLossFCValue + totalFCCTCO;

            var itemsCTCW = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCW.CalculationGroupID);
            foreach (var item in itemsCTCW)
            {
                var tmpItem1 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCF.CalculationGroupID, item.CompanyIncomeCategoryID);
                var tmpItem2 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCG.CalculationGroupID, item.CompanyIncomeCategoryID);
                var tmpItem3 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCH.CalculationGroupID, item.CompanyIncomeCategoryID);
                var tmpItem4 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCI.CalculationGroupID, item.CompanyIncomeCategoryID);
                var tmpItem5 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCO.CalculationGroupID, item.CompanyIncomeCategoryID);
                var val = tmpItem1.CalculationValue + tmpItem2.CalculationValue + tmpItem3.CalculationValue + tmpItem4.CalculationValue + tmpItem5.CalculationValue;
                var fcVal = tmpItem1.FCCalculationValue + tmpItem2.FCCalculationValue + tmpItem3.FCCalculationValue + tmpItem4.FCCalculationValue + tmpItem5.FCCalculationValue;

                // refreshItems
                if (CtcItemChange(item, val, fcVal))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                }
            }

            if (CtcItemChange(itemCTCW, totalCTCW, totalFCCTCW))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCW.CTCItemID, lockInfo.UserID, itemCTCW, i => CtcItemChange(i, totalCTCW, totalFCCTCW));
            }

            // These three groups are read only in the plain branch of taxable income. There their
            // category rows and total rows are added into CTC_J.
            var groupAssessableLossReallocated = calcGroups.FilterByCode("CTC_AssessableLossReallocated");
            var itemAssessableLossReallocated = ctcItems.FilterGroupLevelTotalItem(groupAssessableLossReallocated.CalculationGroupID);
            var groupGroupCapexAdjustment = calcGroups.FilterByCode("CTC_GroupCapexAdjustment");
            var itemGroupCapexAdjustment = ctcItems.FilterGroupLevelTotalItem(groupGroupCapexAdjustment.CalculationGroupID);
            var groupAssessableLossRecognised = calcGroups.FilterByCode("CTC_AssessableLossRecognised");
            var itemAssessableLossRecognised = ctcItems.FilterGroupLevelTotalItem(groupAssessableLossRecognised.CalculationGroupID);

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Taxable income / assessable loss...", 12));

            // taxable income / assessable loss
            var totalCTCJ = 0m;
            var totalFCCTCJ = 0m;
            // CTC_J holds taxable income per category and CTC_S the mappable assessable loss.
            // Whichever branch runs accumulates totalCTCJ and totalCTCS, and both group totals are
            // compared after it.
            var groupCTCJ = calcGroups.FilterByCode("CTC_J");
            var itemCTCJ = ctcItems.FilterGroupLevelTotalItem(groupCTCJ.CalculationGroupID);

            var totalCTCS = 0m;
            var totalFCCTCS = 0m;
            var groupCTCS = calcGroups.FilterByCode("CTC_S");
            var itemCTCS = ctcItems.FilterGroupLevelTotalItem(groupCTCS.CalculationGroupID);

            // Both dictionaries map a company income category ID to that category's value before
            // it is split between CTC_J and CTC_S. Either branch fills them, and the income tax
            // step reads them by key, so every CTC_K category needs an entry.
            var mappableAssessableLossPerIC = new Dictionary<int, decimal>();
            var mappableAssessableLossFCPerIC = new Dictionary<int, decimal>();

            // The isolation path needs valid CIC rates and an isolated category. Within that, it
            // runs for companies that are not divisions, or for divisions that are not designated
            // entities and whose calculation predates the version point. Every other case uses the
            // plain path in the else branch.
            if (cicRateValid && isolatedIC &&
                (!thisCompany.IsCompanyDivision(taxPeriod) || (thisCompany.IsCompanyDivision(taxPeriod) && !wasCreatedAfterPoint && !isDesignatedEntity)))
            {
                var itemsCTCS = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCS.CalculationGroupID);
                var itemsCTCJ = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCJ.CalculationGroupID);

                // In this path a category's value is F+G+H+I+O from its category rows. The
                // reallocated loss, group capex adjustment and recognised loss groups are left
                // out.
                foreach (var item in itemsCTCJ)
                {
                    var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    var tmpItem1 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCF.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem2 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCG.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem3 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCH.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem4 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCI.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem5 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCO.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                    mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] = tmpItem1.CalculationValue + tmpItem2.CalculationValue + tmpItem3.CalculationValue + tmpItem4.CalculationValue + tmpItem5.CalculationValue;
                    mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID] = tmpItem1.FCCalculationValue + tmpItem2.FCCalculationValue + tmpItem3.FCCalculationValue + tmpItem4.FCCalculationValue + tmpItem5.FCCalculationValue;
                }

                // Prospecting companies first split each category between CTC_J (income) and CTC_S
                // (loss). They then run the split through the gold mining loss allocation, whose
                // results overwrite both.
                if (isProspecting)
                {
                    foreach (var item in itemsCTCS)
                    {
                        var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        // A non-negative category, or any prospecting category of a division, goes
                        // wholly to CTC_J with 0 in CTC_S. A negative one goes wholly to CTC_S
                        // with 0 in CTC_J. For example, IC1 at 500 and IC2 at -300 give J rows of
                        // 500 and 0 and S rows of 0 and -300.
                        if (mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] >= 0 ||
                            (thisCompany.IsCompanyDivision(taxPeriod) && incomeCategory.MineTypeID == MineTypeEnum.Prospecting))
                        {
                            var val = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                            var fcVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];

                            var itemCTCJIncomeCategory = itemsCTCJ.Find(p => p.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID);
                            if (CtcItemChange(itemCTCJIncomeCategory, val, fcVal))
                            {
                                LogLogic.LogChange(db.TransactionID, itemCTCJIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCJIncomeCategory, i => CtcItemChange(i, val, fcVal));
                            }

                            if (CtcItemChange(item, 0, 0))
                            {
                                LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                            }
                        }
                        else
                        {
                            var itemCTCJIncomeCategory = itemsCTCJ.Find(p => p.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID);
                            if (CtcItemChange(itemCTCJIncomeCategory, 0, 0))
                            {
                                LogLogic.LogChange(db.TransactionID, itemCTCJIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCJIncomeCategory, i => CtcItemChange(i, 0, 0));
                            }

                            var val = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                            var fcVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];
                            if (CtcItemChange(item, val, fcVal))
                            {
                                LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                            }
                        }
                    }

                    // For each category, the sequence-1 item of CTC_S holds the loss allocation
                    // cell. That cell is both an input to and an output of the gold mining
                    // allocation.
                    var itemCTCSDetail = calcItems.FilterByGroup(groupCTCS.CalculationGroupID).FilterBySequence(1);

                    // Two allocation inputs are built, one per currency, each with a column for
                    // every income category, and each is calculated separately.
                    var data = new GoldMiningLossAllocationData<int>();
                    data.SetColumns(incomeCategories.Select(cic => cic.CompanyIncomeCategoryID));

                    var dataFC = new GoldMiningLossAllocationData<int>();
                    dataFC.SetColumns(incomeCategories.Select(cic => cic.CompanyIncomeCategoryID));

                    foreach (var item in itemsCTCS)
                    {
                        var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                        var itemCTCWIncomeCategory = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCW.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                        var detailCTCS = ctcItems.FilterDetailItem(groupCTCS.CalculationGroupID, itemCTCSDetail.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                        // The local input splits each category's CTC_W value by sign. For example,
                        // -300 gives an assessable loss of -300 and income 0, while 500 gives
                        // income 500 and loss 0.
                        data.AssessableLoss[incomeCategory.CompanyIncomeCategoryID] = (itemCTCWIncomeCategory.CalculationValue < 0) ? itemCTCWIncomeCategory.CalculationValue : 0;
                        data.LossAllocation[incomeCategory.CompanyIncomeCategoryID] = detailCTCS.CalculationValue;
                        data.Income[incomeCategory.CompanyIncomeCategoryID] = (itemCTCWIncomeCategory.CalculationValue >= 0) ? itemCTCWIncomeCategory.CalculationValue : 0;

                        // The FC input takes the loss from the CTC_S category row's FC value and
                        // the allocation from the converted local allocation cell. Its income is
                        // the CTC_W FC value without a split by sign.
                        dataFC.AssessableLoss[incomeCategory.CompanyIncomeCategoryID] = item.FCCalculationValue;
                        dataFC.LossAllocation[incomeCategory.CompanyIncomeCategoryID] = averageRate.AtAverageRate(detailCTCS.CalculationValue);
                        dataFC.Income[incomeCategory.CompanyIncomeCategoryID] = itemCTCWIncomeCategory.FCCalculationValue;
                    }
                    var result = CalculateGoldMiningLossAllocation(data);
                    var resultFC = CalculateGoldMiningLossAllocation(dataFC);

                    var totalCTCSPU = 0m;
                    var totalFCCTCSPU = 0m;

                    foreach (var item in itemsCTCS)
                    {
                        var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                        var itemCTCJIncomeCategory = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCJ.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                        var detailCTCS = ctcItems.FilterDetailItem(groupCTCS.CalculationGroupID, itemCTCSDetail.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);

                        // The results replace the earlier split. Each category's CTC_S row gets
                        // the allocated loss, its sequence-1 cell the allocation, and its CTC_J
                        // row the income. The CTC_S and CTC_J totals are summed from these results
                        // only.
                        var lossVal = result.AssessableLoss[incomeCategory.CompanyIncomeCategoryID];
                        var lossFCVal = resultFC.AssessableLoss[incomeCategory.CompanyIncomeCategoryID];
                        totalCTCS += lossVal;
                        totalFCCTCS += lossFCVal;
                        if (CtcItemChange(item, lossVal, lossFCVal))
                        {
                            LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, lossVal, lossFCVal));
                        }

                        var allocationVal = result.LossAllocation[incomeCategory.CompanyIncomeCategoryID];
                        var allocationFCVal = resultFC.LossAllocation[incomeCategory.CompanyIncomeCategoryID];
                        totalCTCSPU += allocationVal;
                        totalFCCTCSPU += allocationFCVal;
                        if (CtcItemChange(detailCTCS, allocationVal, allocationFCVal))
                        {
                            LogLogic.LogChange(db.TransactionID, detailCTCS.CTCItemID, lockInfo.UserID, detailCTCS, i => CtcItemChange(i, allocationVal, allocationFCVal));
                        }

                        var incomeVal = result.Income[incomeCategory.CompanyIncomeCategoryID];
                        var incomeFCVal = resultFC.Income[incomeCategory.CompanyIncomeCategoryID];
                        totalCTCJ += incomeVal;
                        totalFCCTCJ += incomeFCVal;
                        if (CtcItemChange(itemCTCJIncomeCategory, incomeVal, incomeFCVal))
                        {
                            LogLogic.LogChange(db.TransactionID, itemCTCJIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCJIncomeCategory, i => CtcItemChange(i, incomeVal, incomeFCVal));
                        }
                    }

                    // The allocation item's total-column cell gets the sum of allocations. The
                    // CTC_S and CTC_J group totals are compared after the whole branch.
                    var totalTemp = ctcItems.FilterItemLevelTotalItem(groupCTCS.CalculationGroupID, itemCTCSDetail.CalculationItemID);
                    if (CtcItemChange(totalTemp, totalCTCSPU, totalFCCTCSPU))
                    {
                        LogLogic.LogChange(db.TransactionID, totalTemp.CTCItemID, lockInfo.UserID, totalTemp, i => CtcItemChange(i, totalCTCSPU, totalFCCTCSPU));
                    }
                }
                else
                {
                    // In the isolation path without prospecting, isolated categories are settled
                    // one at a time, while non-isolated categories are pooled.
                    foreach (var item in itemsCTCS)
                    {
                        var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        // An isolated category with a negative value goes to CTC_S, with 0 in
                        // CTC_J, and is added to totalCTCS. One with 0 or more goes to CTC_J, with
                        // 0 in CTC_S, and is added to totalCTCJ.
                        if (incomeCategory.IsIsolated)
                        {
                            if (mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] < 0)
                            {
                                var itemCTCJIncomeCategory = itemsCTCJ.Find(p => p.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID);
                                if (CtcItemChange(itemCTCJIncomeCategory, 0, 0))
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCJIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCJIncomeCategory, i => CtcItemChange(i, 0, 0));
                                }

                                var val = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                                var fcVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];
                                totalCTCS += val;
                                totalFCCTCS += fcVal;

                                if (CtcItemChange(item, val, fcVal))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                                }
                            }
                            else
                            {
                                var val = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                                var fcVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];
                                totalCTCJ += val;
                                totalFCCTCJ += fcVal;

                                var itemCTCJIncomeCategory = itemsCTCJ.Find(p => p.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID);
                                if (CtcItemChange(itemCTCJIncomeCategory, val, fcVal))
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCJIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCJIncomeCategory, i => CtcItemChange(i, val, fcVal));
                                }

                                // Income category has no assessable loss
                                if (CtcItemChange(item, 0, 0))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                                }
                            }
                        }
                        else
                        {
                            // A non-isolated category is only added to totalCTCJ here. Its rows
                            // are written after the sign of the running total is known.
                            totalCTCJ += mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                            totalFCCTCJ += mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];
                        }
                    }

                    // Reset equal to 0 if sum of Mappable Assessable Loss is negative
                    if (totalCTCJ < 0)
                    {
                        // totalCTCJ holds the isolated non-negative values plus all non-isolated
                        // ones. When it is negative, it is reset to 0 and every non-isolated
                        // category moves to CTC_S. For example, with no isolated income, B at -300
                        // and C at +100 sum to -200. Both CTC_J rows then become 0, the CTC_S rows
                        // take -300 and +100, and -200 is added to totalCTCS.
                        totalCTCJ = 0;
                        totalFCCTCJ = 0;

                        foreach (var item in itemsCTCJ)
                        {
                            var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                            if (!incomeCategory.IsIsolated)
                            {
                                if (CtcItemChange(item, 0, 0))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                                }

                                var val = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                                var fcVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];
                                totalCTCS += val;
                                totalFCCTCS += fcVal;

                                var itemCTCSIncomeCategory = itemsCTCS.Find(p => p.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID);
                                if (CtcItemChange(itemCTCSIncomeCategory, val, fcVal))
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCSIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCSIncomeCategory, i => CtcItemChange(i, val, fcVal));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Otherwise non-isolated categories keep their values in CTC_J and their
                        // CTC_S rows are set to 0. totalCTCJ already includes their sum.
                        foreach (var item in itemsCTCJ)
                        {
                            var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                            if (!incomeCategory.IsIsolated)
                            {
                                var val = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID];
                                var fcVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID];

                                if (CtcItemChange(item, val, fcVal))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                                }

                                var itemCTCSIncomeCategory = itemsCTCS.Find(p => p.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID);
                                if (CtcItemChange(itemCTCSIncomeCategory, 0, 0))
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCSIncomeCategory.CTCItemID, lockInfo.UserID, itemCTCSIncomeCategory, i => CtcItemChange(i, 0, 0));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In the plain path, each category's CTC_J row is the sum of eight category rows:
                // F, G, H, I, O and the reallocated loss, group capex adjustment and recognised
                // loss groups. Nothing goes to CTC_S, so totalCTCS stays 0.
                var itemsCTCJ = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCJ.CalculationGroupID);
                foreach (var item in itemsCTCJ)
                {
                    var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    var tmpItem1 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCF.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem2 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCG.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem3 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCH.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem4 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCI.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem5 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCO.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem6 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupAssessableLossReallocated.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem7 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupGroupCapexAdjustment.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var tmpItem8 = ctcItems.FilterGroupLevelIncomeCategoryItem(groupAssessableLossRecognised.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                    var val = tmpItem1.CalculationValue + tmpItem2.CalculationValue + tmpItem3.CalculationValue + tmpItem4.CalculationValue + tmpItem5.CalculationValue + tmpItem6.CalculationValue + tmpItem7.CalculationValue + tmpItem8.CalculationValue;
                    var fcVal = tmpItem1.FCCalculationValue + tmpItem2.FCCalculationValue + tmpItem3.FCCalculationValue + tmpItem4.FCCalculationValue + tmpItem5.FCCalculationValue + tmpItem6.FCCalculationValue + tmpItem7.FCCalculationValue + tmpItem8.FCCalculationValue;

                    mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] = val;
                    mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID] = fcVal;

                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }

                // The total adds F, G, H, the assessable loss brought forward and O, plus the
                // stored total rows of the three extra groups, in each currency.
                totalCTCJ = totalCTCF + totalCTCG + totalCTCH + assessableLossValue + totalCTCO + itemAssessableLossReallocated.CalculationValue + itemAssessableLossRecognised.CalculationValue + itemGroupCapexAdjustment.CalculationValue;
                totalFCCTCJ = totalFCCTCF + totalFCCTCG + totalFCCTCH + assessableLossFCValue + totalFCCTCO + itemAssessableLossReallocated.FCCalculationValue + itemAssessableLossRecognised.FCCalculationValue + itemGroupCapexAdjustment.FCCalculationValue;
            }

            // Both group totals are compared here, once, after whichever taxable income branch
            // ran.
            if (CtcItemChange(itemCTCJ, totalCTCJ, totalFCCTCJ))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCJ.CTCItemID, lockInfo.UserID, itemCTCJ, i => CtcItemChange(i, totalCTCJ, totalFCCTCJ));
            }

            if (CtcItemChange(itemCTCS, totalCTCS, totalFCCTCS))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCS.CTCItemID, lockInfo.UserID, itemCTCS, i => CtcItemChange(i, totalCTCS, totalFCCTCS));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Tax rate...", 13));
            // Calculate tax (step 1)
            var groupCTCV = calcGroups.FilterByCode("CTC_V");
            // CTC_V holds each category's tax rate in its category rows, revenue in the sequence-1
            // cells and a ratio in the sequence-2 cells. Its group total row gets the overall
            // effective rate.
            var itemCTCV = ctcItems.FilterGroupLevelTotalItem(groupCTCV.CalculationGroupID);
            var itemsRTCV = calcItems.FilterByGroup(groupCTCV.CalculationGroupID);
            var itemRTCV = itemsRTCV.FilterBySequence(1);

            // Two GoldMiningCalcData inputs, local and FC, each get profit, revenue and gold
            // mining tax rate per category. CalculateGoldMiningInfo turns them into ratios, tax
            // rates and totals.
            GoldMiningCalcData calcInfo = new GoldMiningCalcData();
            GoldMiningCalcData calcFCInfo = new GoldMiningCalcData();
            calcInfo.SetIncomeCategories(incomeCategories);
            calcFCInfo.SetIncomeCategories(incomeCategories);

            var itemsCTCV = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCV.CalculationGroupID);
            foreach (var item in itemsCTCV)
            {
                var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                var revenueItem = ctcItems.FilterDetailItem(groupCTCV.CalculationGroupID, itemRTCV.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);

                // A zero revenue cell is written as 0.01 before use, so no category reaches the
                // gold mining calculation with a revenue of zero.
                if (revenueItem.CalculationValue == 0)
                {
                    revenueItem.CalculationValue = 0.01m;
                }

                var revenueValue = revenueItem.CalculationValue;
                decimal fcRevenueValue = averageRate.AtAverageRate(revenueValue);

                if (CtcItemChange(revenueItem, revenueValue, fcRevenueValue))
                {
                    LogLogic.LogChange(db.TransactionID, revenueItem.CTCItemID, lockInfo.UserID, revenueItem, i => CtcItemChange(i, revenueValue, fcRevenueValue));
                }

                var profitItem = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCW.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                var beforeTaxItem = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCJ.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                // Profit comes from the category's CTC_W row when calcAssessableLossForLimitation
                // holds and that row's CreatedByUserID is not 0. Otherwise it comes from the CTC_J
                // row calculated above.
                calcInfo.Profit[incomeCategory.CompanyIncomeCategoryID] = calcAssessableLossForLimitation && profitItem.CreatedByUserID != 0 ?
                    profitItem.CalculationValue :
                    beforeTaxItem.CalculationValue;

                calcFCInfo.Profit[incomeCategory.CompanyIncomeCategoryID] = calcAssessableLossForLimitation && profitItem.CreatedByUserID != 0 ?
                    profitItem.FCCalculationValue :
                    beforeTaxItem.FCCalculationValue;

                calcInfo.Revenue[incomeCategory.CompanyIncomeCategoryID] = revenueItem.CalculationValue;
                calcFCInfo.Revenue[incomeCategory.CompanyIncomeCategoryID] = revenueItem.FCCalculationValue;

                // The gold mining rate is that of the one CIC rate whose range covers the
                // category, or 0 when none does. SingleOrDefault throws if two rates match.
                calcInfo.GoldMiningTaxrate[incomeCategory.CompanyIncomeCategoryID] = cicRate.SingleOrDefault(r => r.IsWithinRange(incomeCategory))?.GoldMiningTaxRate ?? 0m;
                calcFCInfo.GoldMiningTaxrate[incomeCategory.CompanyIncomeCategoryID] = cicRate.SingleOrDefault(r => r.IsWithinRange(incomeCategory))?.GoldMiningTaxRate ?? 0m;
            }

            // Both outputs are computed once, with true as the second argument, before the second
            // pass writes the CTC_V rows.
            var outputInfo = CalculateGoldMiningInfo(calcInfo, true);
            var outputFCInfo = CalculateGoldMiningInfo(calcFCInfo, true);

            // Second calculation for the headers

            var itemRTCVSeq2 = itemsRTCV.FilterBySequence(2);

            // The second pass sets, for each category, the sequence-2 ratio cell and the
            // category's tax rate row.
            foreach (var item in itemsCTCV)
            {
                var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                var detailCTCV = ctcItems.FilterDetailItem(groupCTCV.CalculationGroupID, itemRTCVSeq2.CalculationItemID,
                                                           item.CompanyIncomeCategoryID.Value);

                decimal ratio = 0;
                decimal fcRatio = 0;

                // The default rate in both currencies is the tax period's TaxRate, and the ratio
                // defaults to 0.
                decimal taxRate = taxPeriod.TaxRate;
                decimal fcTaxRate = taxRate;

                // A designated entity's prospecting category gets rate 0 and ratio 0. Any other
                // prospecting category takes its ratio and rate from the gold mining outputs,
                // local and FC separately. Every other category takes its CIC rate when CIC rates
                // are valid and no fake income category is present; otherwise it keeps the period
                // rate.
                if (isDesignatedEntity && (incomeCategory.MineTypeID == MineTypeEnum.Prospecting))
                {
                    taxRate = 0;
                    fcTaxRate = 0;
                }
                else if (incomeCategory.MineTypeID == MineTypeEnum.Prospecting)
                {
                    ratio = outputInfo.RatioPerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                    taxRate = outputInfo.TaxRatePerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];

                    fcRatio = outputFCInfo.RatioPerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                    fcTaxRate = outputFCInfo.TaxRatePerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                }
                else
                {
                    var detailCTCJ = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    if (cicRateValid == true)
                    {
                        var cicRatesPerIc = cicRate.FilterByCompanyIncomeCategory(detailCTCJ.CompanyIncomeCategoryID);
                        taxRate = ctcItems.ContainsFakeIncomeCategory() ? taxRate : cicRatesPerIc.TaxRate;
                        fcTaxRate = taxRate;
                    }
                }

                // Categories that are not prospecting write a ratio of 0 here.
                if (CtcItemChange(detailCTCV, ratio, fcRatio))
                {
                    LogLogic.LogChange(db.TransactionID, detailCTCV.CTCItemID, lockInfo.UserID, detailCTCV, i => CtcItemChange(i, ratio, fcRatio));
                }

                if (CtcItemChange(item, taxRate, fcTaxRate))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, taxRate, fcTaxRate));
                }
            }

            // Calculate tax (step 2)
            var itemCTCVtotal = ctcItems.FilterItemLevelTotalItem(groupCTCV.CalculationGroupID, itemRTCV.CalculationItemID);

            // The revenue item's total-column cell is the gold mining output's TotalRevenue, not a
            // sum of the cells.
            var totalRevenue = outputInfo.TotalRevenue;
            var fcTotalRevenue = outputFCInfo.TotalRevenue;

            if (CtcItemChange(itemCTCVtotal, totalRevenue, fcTotalRevenue))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCVtotal.CTCItemID, lockInfo.UserID, itemCTCVtotal, i => CtcItemChange(i, totalRevenue, fcTotalRevenue));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Income tax...", 14));

            // income tax
            var groupCTCK = calcGroups.FilterByCode("CTC_K");
            var itemCTCK = ctcItems.FilterGroupLevelTotalItem(groupCTCK.CalculationGroupID);

            // Bug 11443 fix - New logic for Divisions' Income Tax calculation
            var totalCTCK = 0m;
            var totalFCCTCK = 0m;
            // This divisional branch needs all four conditions: the version point, a division, a
            // designated entity and prospecting. Tax per category is CTC_J times the CTC_V rate
            // over 100, stored as the pre-adjustment value, plus the stored adjustment row. For
            // example, CTC_J at 1,000, a rate of 28 and an adjustment of -30 give 280 before
            // adjustment and 250 in CTC_K.
            if (wasCreatedAfterPoint && thisCompany.IsCompanyDivision(taxPeriod) && isDesignatedEntity && isProspecting)
            {
                var totalIncomeTaxPreAdjustment = 0m;
                var totalFCIncomeTaxPreAdjustment = 0m;

                var ctcIncomeTaxPreAdjustmentGroup = calcGroups.FilterByCode("CTC_IncomeTaxPreAdjustment");
                var ctcIncomeTaxAdjustmentGroup = calcGroups.FilterByCode("CTC_IncomeTaxAdjustment");

                var itemsCTCK = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCK.CalculationGroupID);
                foreach (var item in itemsCTCK)
                {
                    var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    var ctcItemPercentage = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCV.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var ctcItemTaxableIncome = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCJ.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var ctcItemIncomeTaxPreAdjustment = ctcItems.FilterGroupLevelIncomeCategoryItem(ctcIncomeTaxPreAdjustmentGroup.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var ctcItemIncomeTaxAdjustment = ctcItems.FilterGroupLevelIncomeCategoryItem(ctcIncomeTaxAdjustmentGroup.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                    decimal incomeTaxAfterRatio = ctcItemTaxableIncome.CalculationValue * ctcItemPercentage.CalculationValue / 100;
                    // The FC value uses the local CTC_V percentage, so one rate applies to both
                    // currencies.
                    decimal fcIncomeTaxAfterRatio = ctcItemTaxableIncome.FCCalculationValue * ctcItemPercentage.CalculationValue / 100;

                    // In this branch the pre-adjustment rows and the CTC_K category rows are
                    // assigned directly rather than through CtcItemChange.
                    ctcItemIncomeTaxPreAdjustment.CalculationValue = incomeTaxAfterRatio;
                    ctcItemIncomeTaxPreAdjustment.FCCalculationValue = fcIncomeTaxAfterRatio;

                    totalIncomeTaxPreAdjustment += incomeTaxAfterRatio;
                    totalFCIncomeTaxPreAdjustment += fcIncomeTaxAfterRatio;

                    incomeTaxAfterRatio += ctcItemIncomeTaxAdjustment.CalculationValue;
                    fcIncomeTaxAfterRatio += ctcItemIncomeTaxAdjustment.FCCalculationValue;

                    item.CalculationValue = incomeTaxAfterRatio;
                    item.FCCalculationValue = fcIncomeTaxAfterRatio;

                    totalCTCK += incomeTaxAfterRatio;
                    totalFCCTCK += fcIncomeTaxAfterRatio;
                }

                // The pre-adjustment group total row gets the sums of the category values,
                // assigned directly as well.
                var ctcIncomeTaxPreAdjustmentItem = ctcItems.FilterGroupLevelTotalItem(ctcIncomeTaxPreAdjustmentGroup.CalculationGroupID);

                ctcIncomeTaxPreAdjustmentItem.CalculationValue = totalIncomeTaxPreAdjustment;
                ctcIncomeTaxPreAdjustmentItem.FCCalculationValue = totalFCIncomeTaxPreAdjustment;

            }
            else if (!cicRateValid)
            {
                // Without valid CIC rates, tax is the flat tax-period rate on total taxable
                // income. For example, 1,000 at 28 gives 280. Only the totals are set, and the
                // CTC_K category rows are not touched.
                var incomeTax = taxPeriod.TaxRate;
                totalCTCK = totalCTCJ * incomeTax / 100;
                totalFCCTCK = totalFCCTCJ * incomeTax / 100;

                // A negative tax is raised to 0 unless the company is for consolidation or is a
                // division in this period; in those cases a negative tax is kept.
                if (!thisCompany.IsForConsolidation && !thisCompany.IsCompanyDivision(taxPeriod))
                {
                    if (totalCTCK < 0)
                    {
                        totalCTCK = 0;
                    }

                    if (totalFCCTCK < 0)
                    {
                        totalFCCTCK = 0;
                    }
                }
            }
            else if (isProspecting)
            {
                // For prospecting with valid rates, each category's CTC_V rate applies to CTC_J
                // plus CTC_S, so income and allocated loss are taxed together. For example, 500
                // income and -100 loss at 30 give 120.
                var itemsCTCK = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCK.CalculationGroupID);
                foreach (var item in itemsCTCK)
                {
                    decimal icVal = 0;
                    decimal icFCVal = 0;

                    var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                    var ctcItemPercentage = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCV.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var ctcItemMappableLoss = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCS.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var ctcItemTaxableIncome = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCJ.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                    var incomeTax = ctcItemPercentage.CalculationValue;
                    icVal = (ctcItemTaxableIncome.CalculationValue + ctcItemMappableLoss.CalculationValue) * incomeTax / 100;
                    icFCVal = (ctcItemTaxableIncome.FCCalculationValue + ctcItemMappableLoss.FCCalculationValue) * incomeTax / 100;

                    // For an ordinary company, a tax of zero or less is set to 0, checked
                    // separately in each currency.
                    if (!thisCompany.IsForConsolidation && !thisCompany.IsCompanyDivision(taxPeriod))
                    {
                        if (icVal <= 0)
                        {
                            icVal = 0;
                        }
                        if (icFCVal <= 0)
                        {
                            icFCVal = 0;
                        }
                    }

                    totalCTCK += icVal;
                    totalFCCTCK += icFCVal;

                    if (CtcItemChange(item, icVal, icFCVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, icVal, icFCVal));
                    }
                }
            }
            else
            {
                // In the remaining case, taxableIncome first sums the values of the non-isolated
                // categories. That sum decides whether they are taxed at all.
                decimal taxableIncome = 0;

                var itemsCTCK = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCK.CalculationGroupID);
                foreach (var item in itemsCTCK)
                {
                    if (!incomeCategories.FilterItem(item.CompanyIncomeCategoryID).IsIsolated)
                    {
                        // Both .Value and the dictionary lookup need the row's category ID to be
                        // among the keys filled in the taxable income step.
                        taxableIncome += mappableAssessableLossPerIC[item.CompanyIncomeCategoryID.Value];
                    }
                }

                foreach (var item in itemsCTCK)
                {
                    decimal icVal = 0;
                    decimal icFCVal = 0;

                    var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                    // An isolated category is taxed at its own CTC_V rate only when its value is 0
                    // or more; a negative value leaves its tax at 0.
                    if (incomeCategory.IsIsolated)
                    {
                        if (mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] >= 0)
                        {
                            var incomeTax = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCV.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID).CalculationValue;
                            icVal = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] * incomeTax / 100;
                            icFCVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID] * incomeTax / 100;
                        }
                    }
                    else if (taxableIncome >= 0 || thisCompany.IsForConsolidation || thisCompany.IsCompanyDivision(taxPeriod))
                    {
                        // A non-isolated category is taxed when the pooled value is 0 or more, or
                        // the company is for consolidation or a division. Each such category is
                        // taxed on its own value. For example, A at 500 with a rate of 28 gives
                        // 140.
                        var incomeTax = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCV.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID).CalculationValue;
                        icVal = mappableAssessableLossPerIC[incomeCategory.CompanyIncomeCategoryID] * incomeTax / 100;
                        icFCVal = mappableAssessableLossFCPerIC[incomeCategory.CompanyIncomeCategoryID] * incomeTax / 100;
                    }

                    totalCTCK += icVal;
                    totalFCCTCK += icFCVal;

                    if (CtcItemChange(item, icVal, icFCVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, icVal, icFCVal));
                    }
                }
            }


            // The CTC_K total is the sum of the category taxes, or the flat-rate result when CIC
            // rates are not valid.
            if (CtcItemChange(itemCTCK, totalCTCK, totalFCCTCK))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCK.CTCItemID, lockInfo.UserID, itemCTCK, i => CtcItemChange(i, totalCTCK, totalFCCTCK));
            }

            // Track total tax rate
            var totalTaxRate = 0m;
            var fcTotalTaxRate = 0m;
            // For prospecting, the overall rate is tax divided by CTC_W. With a fake category it
            // is the period rate, and otherwise it is tax divided by CTC_J. Each division is
            // guarded, so a zero base leaves the rate at 0. For example, tax of 280 on CTC_J of
            // 1,000 gives 28.
            if (isProspecting)
            {
                if (totalCTCW != 0)
                {
                    totalTaxRate = totalCTCK / totalCTCW * 100;
                }
                if (totalFCCTCW != 0)
                {
                    fcTotalTaxRate = totalFCCTCK / totalFCCTCW * 100;
                }
            }
            else if (ctcItems.ContainsFakeIncomeCategory())
            {
                totalTaxRate = taxPeriod.TaxRate;
                fcTotalTaxRate = taxPeriod.TaxRate;
            }
            else
            {
                if (totalCTCJ != 0)
                {
                    totalTaxRate = totalCTCK / totalCTCJ * 100;
                }

                if (totalFCCTCJ != 0)
                {
                    fcTotalTaxRate = totalFCCTCK / totalFCCTCJ * 100;
                }
            }

            if (CtcItemChange(itemCTCV, totalTaxRate, fcTotalTaxRate))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCV.CTCItemID, lockInfo.UserID, itemCTCV, i => CtcItemChange(i, totalTaxRate, fcTotalTaxRate));
            }

            // Calculate total ratio (step 3)
            var itemCTCVtotal2 = ctcItems.FilterItemLevelTotalItem(groupCTCV.CalculationGroupID, itemRTCVSeq2.CalculationItemID);

            // The ratio item's total-column cell is the gold mining outputs' TotalRatio, local and
            // FC.
            var totalRatio = outputInfo.TotalRatio;
            var fcTotalRatio = outputFCInfo.TotalRatio;

            if (CtcItemChange(itemCTCVtotal2, totalRatio, fcTotalRatio))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCVtotal2.CTCItemID, lockInfo.UserID, itemCTCVtotal2, i => CtcItemChange(i, totalRatio, fcTotalRatio));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Mappable assessable loss...", 15));

            // Mappable assessable loss
            var groupCTCL = calcGroups.FilterByCode("CTC_L");
            // CTC_L, the mappable assessable loss, has three methods. All of them end by comparing
            // the group total row with newTotal and newFCTotal.
            var itemCTCL = ctcItems.FilterGroupLevelTotalItem(groupCTCL.CalculationGroupID);
            var mappableAssessableLoss = 0m;
            var fcMappableAssessableLoss = 0m;
            var newTotal = 0m;
            var newFCTotal = 0m;

            // Divisions after the version point are worked out one category row at a time. The
            // result does not depend on CTC_J or CTC_S.
            if (wasCreatedAfterPoint && thisCompany.IsCompanyDivision(taxPeriod))
            {
                // The CTC_I item with sequence 2 is looked up only when a limitation row exists.
                // Single throws unless exactly one such item exists.
                var calculationItem =
                    isAssessableLossLimitationRow
                        ? calcItems.Single(ci => ci.Sequence == 2 && ci.CalcGroupRTCID == groupCTCI.CalculationGroupID)
                        : null;

                var itemsCTCL = ctcItems.FilterGroupLevelIncomeCategoryRowItems(groupCTCL.CalculationGroupID);
                foreach (var item in itemsCTCL)
                {
                    decimal val = 0;
                    decimal fcVal = 0;

                    var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    decimal limitationValue = 0;
                    // Bug fix 7930
                    if (isAssessableLossLimitationRow)
                    {
                        // limitationValue is the category's cell in that CTC_I sequence-2 item. It
                        // stays 0 when there is no limitation row.
                        limitationValue = ctcItems.FilterItemLevelIncomeCategoryRowItems(groupCTCI.CalculationGroupID, calculationItem.CalculationItemID).Single(x => x.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID).CalculationValue;
                    }

                    var itemCTCIIncomeCategory = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCI.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    var itemRecognisedIncomeCategory = ctcItems.FilterGroupLevelIncomeCategoryItem(groupAssessableLossRecognised.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                    // A designated entity takes its recognised loss row plus the limitation value.
                    // A company in a group with a designated entity takes its CTC_I category row.
                    // Any other company gets 0.
                    if (isDesignatedEntity)
                    {
                        val = itemRecognisedIncomeCategory.CalculationValue + limitationValue;
                        fcVal = itemRecognisedIncomeCategory.FCCalculationValue + limitationValue;
                        newTotal += val;
                        newFCTotal += fcVal;
                    }
                    else if (companyGroups)
                    {
                        val = itemCTCIIncomeCategory.CalculationValue;
                        fcVal = itemCTCIIncomeCategory.FCCalculationValue;
                        newTotal += val;
                        newFCTotal += fcVal;
                    }
                    else
                    {
                        // For a company in neither case, the row is zeroed directly, and val and
                        // fcVal stay 0 for the comparison that follows.
                        item.FCCalculationValue = 0;
                        item.CalculationValue = 0;
                    }

                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }

                // The total row is first assigned the sums directly. The comparison after the
                // branches then receives the same numbers.
                itemCTCL.CalculationValue = newTotal;
                itemCTCL.FCCalculationValue = newFCTotal;
            }
            else if (isProspecting || isolatedIC)
            {
                // For prospecting or isolated companies, the mappable loss is the assessable loss
                // minus CTC_S. For example, -500 minus -300 gives -200.
                mappableAssessableLoss = assessableLossValue - totalCTCS;
                fcMappableAssessableLoss = assessableLossFCValue - totalFCCTCS;

                newTotal = mappableAssessableLoss;
                newFCTotal = fcMappableAssessableLoss;
            }
            else
            {
                // Otherwise taxable income is subtracted only when it is negative. With a loss of
                // -500 and CTC_J at -200 the result is -300; with CTC_J at 400 it stays -500. Each
                // currency is checked separately.
                mappableAssessableLoss = assessableLossValue - totalCTCJ;
                fcMappableAssessableLoss = assessableLossFCValue - totalFCCTCJ;

                if (totalCTCJ < 0)
                {
                    newTotal = mappableAssessableLoss;
                }
                else
                {
                    newTotal = assessableLossValue;
                }

                if (totalFCCTCJ < 0)
                {
                    newFCTotal = fcMappableAssessableLoss;
                }
                else
                {
                    newFCTotal = assessableLossFCValue;
                }
            }

            if (CtcItemChange(itemCTCL, newTotal, newFCTotal))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCL.CTCItemID, lockInfo.UserID, itemCTCL, i => CtcItemChange(i, newTotal, newFCTotal));
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Rebates...", 16));

            // rebates
            var groupCTCM = calcGroups.FilterByCode("CTC_M");
            var itemCTCM = ctcItems.FilterGroupLevelTotalItem(groupCTCM.CalculationGroupID);
            var totalCTCM = 0m;
            var totalFCCTCM = 0m;
            // Rebates are read from the CTC_M total-column cells, one per calculation item, and
            // their sum forms the CTC_M total.
            var itemsCTCM = ctcItems.FilterTotalColumnItems(groupCTCM.CalculationGroupID);
            foreach (var item in itemsCTCM)
            {
                if (fixedRebate.CalculationItemID == item.CalculationItemID)
                {
                    // The fixed rebate cell is the CTC_K total times the rebate percentage over
                    // 100, assigned before it is read. For example, a tax of 280 at 10 percent
                    // gives 28. It reads the value stored on itemCTCK, so it must come after the
                    // income tax step.
                    item.CalculationValue = itemCTCK.CalculationValue * fixedRebate.Percentage / 100;
                }

                // The "Calculated CFC 6quat rebate" cell takes Item2 of the CFC calculation. Every
                // other cell keeps its value, and all of them are converted to FC again.
                value = item.CalculationItem.DisplayText == "Calculated CFC 6quat rebate" ? cfcIncomeRebateCalculation.Item2 : item.CalculationValue;
                totalCTCM += value;

                fcValue = averageRate.AtAverageRate(value);
                totalFCCTCM += fcValue;

                if (CtcItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, value, fcValue));
                }
            }
            if (CtcItemChange(itemCTCM, totalCTCM, totalFCCTCM))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCM.CTCItemID, lockInfo.UserID, itemCTCM, i => CtcItemChange(i, totalCTCM, totalFCCTCM));
            }

            // IncomeRecognisedCalculations receives true and the current groups, items, CTC items
            // and categories after the rebates and before income tax payable.
            CalculationLogic.IncomeRecognisedCalculations(true, calcGroups, calcItems, ctcItems, incomeCategories);

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Income tax payable...", 17));

            // income tax payable
            var groupCTCN = calcGroups.FilterByCode("CTC_N");
            var itemCTCN = ctcItems.FilterGroupLevelTotalItem(groupCTCN.CalculationGroupID);
            // Income tax payable adds income tax and rebates. For example, 280 and -28 give 252.
            var totalCTCN = totalCTCK + totalCTCM;
            var totalFCCTCN = totalFCCTCK + totalFCCTCM;

            if (CtcItemChange(itemCTCN, totalCTCN, totalFCCTCN))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCN.CTCItemID, lockInfo.UserID, itemCTCN, i => CtcItemChange(i, totalCTCN, totalFCCTCN));
            }

            // hasCapexChanged stays false unless the mining branch sets it, and the method returns
            // its negation.
            var hasCapexChanged = false;

            // Mining companies recompute CTC_P and derive CTC_Q and CTC_R from capex data. All
            // other companies get 0 in all three sections.
            if (incomeCategoryHasMine)
            {
                #region Prospecting other than Prospecting assets

                var groupCTCP = calcGroups.FilterByCode("CTC_P");
                var itemCTCP = ctcItems.FilterGroupLevelTotalItem(groupCTCP.CalculationGroupID);

                var totalCTCP = 0m;
                var totalFCCTCP = 0m;

                var itemsCTCP = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCP.CalculationGroupID);
                foreach (var item in itemsCTCP)
                {
                    decimal incSubTotal = 0;
                    decimal incFCSubTotal = 0;

                    var tmpItem004 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCP.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (var item2 in tmpItem004)
                    {
                        var relatedItem = calcItems.FilterItem(item2.CalculationItemID);

                        // user added rows after the fourth row are skipped
                        if (relatedItem.CreatedByUserID != 0 && relatedItem.Sequence > 4)
                        {
                            // A detail row with a non-zero CreatedByUserID and a sequence above 4
                            // is skipped. It counts toward neither the subtotal nor the total, and
                            // its stored value is left alone.
                            continue;
                        }

                        value = item2.CalculationValue;
                        incSubTotal += value;
                        totalCTCP += value;

                        fcValue = averageRate.AtAverageRate(value);
                        incFCSubTotal += fcValue;
                        totalFCCTCP += fcValue;

                        if (CtcItemChange(item2, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, value, fcValue));
                        }
                    }
                    if (CtcItemChange(item, incSubTotal, incFCSubTotal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, incSubTotal, incFCSubTotal));
                    }
                }

                if (CtcItemChange(itemCTCP, totalCTCP, totalFCCTCP))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCP.CTCItemID, lockInfo.UserID, itemCTCP, i => CtcItemChange(i, totalCTCP, totalFCCTCP));
                }

                await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Capex...", 18));

                // The CTC_P item with sequence 5 receives each category's subtotal, copied from
                // the category row computed just above.
                var prospectingOtherItem = calcItems.FilterByGroup(groupCTCP.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 5);

                foreach (var item in itemsCTCP)
                {
                    var detailCTCP = ctcItems.FilterDetailItem(groupCTCP.CalculationGroupID, prospectingOtherItem.CalculationItemID, item.CompanyIncomeCategoryID);

                    value = item.CalculationValue;
                    fcValue = item.FCCalculationValue;

                    if (CtcItemChange(detailCTCP, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, detailCTCP.CTCItemID, lockInfo.UserID, detailCTCP, i => CtcItemChange(i, value, fcValue));
                    }
                }

                // That item's total-column cell is compared with the CTC_P group total, in both
                // currencies.
                var itemRTCVSeq3 = ctcItems.FilterItemLevelTotalItem(groupCTCP.CalculationGroupID, prospectingOtherItem.CalculationItemID);
                value = itemCTCP.CalculationValue;
                fcValue = itemCTCP.FCCalculationValue;
                if (CtcItemChange(itemRTCVSeq3, itemCTCP.CalculationValue, itemCTCP.FCCalculationValue))
                {
                    LogLogic.LogChange(db.TransactionID, itemRTCVSeq3.CTCItemID, lockInfo.UserID, itemRTCVSeq3, i => CtcItemChange(i, value, fcValue));
                }

                // CTC_Q - Closing Capex
                var capexData = CalculateCapexDataForCTC(
                    thisCompany,
                    thisCalc,
                    incomeCategories,
                    calcGroups,
                    ctcItems,
                    wasCreatedAfterPoint180 ? 180 : (int?)null);

                // The capex data is built once, from the current CTC items, with 180 or null
                // depending on the version check. It is then read for each mining category.
                var groupCTCQ = calcGroups.FilterByCode("CTC_Q");
                var groupCTCR = calcGroups.FilterByCode("CTC_R");

                foreach (var ic in incomeCategories)
                {
                    if (ic.HasMiningIncome && ic.MineNumber > 0)
                    {
                        // Capex results are keyed by the company name and the category description
                        // joined by a newline. The dictionary lookups throw if no entry exists for
                        // a mining category.
                        var fcstring = String.Format("{0}\n{1}", thisCompany.CompanyName, ic.CategoryDescription);
                        var CTCItemCTCQHeader = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCQ.CalculationGroupID, ic.CompanyIncomeCategoryID);
                        decimal capexVal = capexData.Section367EGroupValue[fcstring];
                        decimal fcCapexVal = capexData.FCSection367EGroupValue[fcstring];
                        if (CtcItemChange(CTCItemCTCQHeader, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, CTCItemCTCQHeader.CTCItemID, lockInfo.UserID, CTCItemCTCQHeader, i => CtcItemChange(i, capexVal, fcCapexVal));
                        }

                        // For each mining category, the category row of CTC_Q or CTC_R gets the
                        // matching group value from the capex data, and its sequence-1 cell gets
                        // the matching item value.
                        var itemCTCQSeq1 = calcItems.FilterByGroup(groupCTCQ.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 1);

                        var CTCItemCTCQ = ctcItems.FilterDetailItem(groupCTCQ.CalculationGroupID, itemCTCQSeq1.CalculationItemID, ic.CompanyIncomeCategoryID);
                        capexVal = capexData.Section367EItemValue[fcstring];
                        fcCapexVal = capexData.FCSection367EItemValue[fcstring];
                        if (CtcItemChange(CTCItemCTCQ, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, CTCItemCTCQ.CTCItemID, lockInfo.UserID, CTCItemCTCQ, i => CtcItemChange(i, capexVal, fcCapexVal));
                        }

                        var CTCItemCTCRHeader = ctcItems.FilterGroupLevelIncomeCategoryItem(groupCTCR.CalculationGroupID, ic.CompanyIncomeCategoryID);
                        capexVal = capexData.Section367FGroupValue[fcstring];
                        fcCapexVal = capexData.FCSection367FGroupValue[fcstring];
                        if (CtcItemChange(CTCItemCTCRHeader, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, CTCItemCTCRHeader.CTCItemID, lockInfo.UserID, CTCItemCTCRHeader, i => CtcItemChange(i, capexVal, fcCapexVal));
                        }

                        var itemCTCRSeq1 = calcItems.FilterByGroup(groupCTCR.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 1);
                        var CTCItemCTCR = ctcItems.FilterDetailItem(groupCTCR.CalculationGroupID, itemCTCRSeq1.CalculationItemID, ic.CompanyIncomeCategoryID);
                        capexVal = capexData.Section367FItemValue[fcstring];
                        fcCapexVal = capexData.FCSection367FItemValue[fcstring];
                        if (CtcItemChange(CTCItemCTCR, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, CTCItemCTCR.CTCItemID, lockInfo.UserID, CTCItemCTCR, i => CtcItemChange(i, capexVal, fcCapexVal));
                        }
                    }
                }

                // For each mining category, the CTC_P item with sequence 6 gets capex utilised and
                // the item with sequence 7 gets closing capex.
                var itemCTCPSeq6 = calcItems.FilterByGroup(groupCTCP.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 6);
                var itemCTCPSeq7 = calcItems.FilterByGroup(groupCTCP.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 7);

                foreach (var ic in incomeCategories)
                {
                    if (ic.HasMiningIncome && ic.MineNumber > 0)
                    {
                        var fcstring = String.Format("{0}\n{1}", thisCompany.CompanyName, ic.CategoryDescription);

                        var CTCItemCTCPBSCapex = ctcItems.FilterDetailItem(groupCTCP.CalculationGroupID, itemCTCPSeq6.CalculationItemID, ic.CompanyIncomeCategoryID);
                        value = capexData.CapexUtilised[fcstring];
                        fcValue = capexData.FCCapexUtilised[fcstring];
                        if (CtcItemChange(CTCItemCTCPBSCapex, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, CTCItemCTCPBSCapex.CTCItemID, lockInfo.UserID, CTCItemCTCPBSCapex, i => CtcItemChange(i, value, fcValue));
                        }

                        var CTCItemCTCPCapex = ctcItems.FilterDetailItem(groupCTCP.CalculationGroupID, itemCTCPSeq7.CalculationItemID, ic.CompanyIncomeCategoryID);
                        value = capexData.ClosingCapex[fcstring];
                        fcValue = capexData.FCClosingCapex[fcstring];
                        if (CtcItemChange(CTCItemCTCPCapex, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, CTCItemCTCPCapex.CTCItemID, lockInfo.UserID, CTCItemCTCPCapex, i => CtcItemChange(i, value, fcValue));
                        }
                    }
                }

                // The CTC_P total-column cells are rebuilt only after sequences 5 to 7 have been
                // filled, so they include those items.
                foreach (var item in ctcItems.FilterTotalColumnItems(itemCTCP.CalculationGroupID))
                {
                    var val = ctcItems.FilterItemLevelTotal(groupCTCP.CalculationGroupID, item.CalculationItemID);
                    var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCP.CalculationGroupID, item.CalculationItemID);

                    // refreshItems
                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }

                await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Section 36(7e/f/g)...", 19));

                // CTC_Q / CTC_R - Section36(7e/f/g)
                var itemCTCQ = ctcItems.FilterGroupLevelTotalItem(groupCTCQ.CalculationGroupID);
                foreach (var item in ctcItems.FilterTotalColumnItems(itemCTCQ.CalculationGroupID))
                {
                    var val = ctcItems.FilterItemLevelTotal(groupCTCQ.CalculationGroupID, item.CalculationItemID);
                    var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCQ.CalculationGroupID, item.CalculationItemID);

                    // refreshItems
                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }
                // The CTC_Q and CTC_R group totals come from FilterGroupLevelTotal and
                // FilterGroupLevelFCTotal rather than from running sums.
                var totalCTCQ = ctcItems.FilterGroupLevelTotal(groupCTCQ.CalculationGroupID);
                var totalFCCTCQ = ctcItems.FilterGroupLevelFCTotal(groupCTCQ.CalculationGroupID);

                if (CtcItemChange(itemCTCQ, totalCTCQ, totalFCCTCQ))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCQ.CTCItemID, lockInfo.UserID, itemCTCQ, i => CtcItemChange(i, totalCTCQ, totalFCCTCQ));
                }

                var itemCTCR = ctcItems.FilterGroupLevelTotalItem(groupCTCR.CalculationGroupID);
                foreach (var item in ctcItems.FilterTotalColumnItems(itemCTCR.CalculationGroupID))
                {
                    var val = ctcItems.FilterItemLevelTotal(groupCTCR.CalculationGroupID, item.CalculationItemID);
                    var fcVal = ctcItems.FilterItemLevelFCTotal(groupCTCR.CalculationGroupID, item.CalculationItemID);

                    // refreshItems
                    if (CtcItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, val, fcVal));
                    }
                }
                var totalCTCR = ctcItems.FilterGroupLevelTotal(groupCTCR.CalculationGroupID);
                var totalFCCTCR = ctcItems.FilterGroupLevelFCTotal(groupCTCR.CalculationGroupID);

                if (CtcItemChange(itemCTCR, totalCTCR, totalFCCTCR))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCR.CTCItemID, lockInfo.UserID, itemCTCR, i => CtcItemChange(i, totalCTCR, totalFCCTCR));
                }

                // The capex check compares the CTC_O total with whichever of CTC_Q and CTC_R is
                // smaller in absolute size. For example, with Q at -300 and R at -200 it compares
                // O with R. Any difference makes the method return false.
                hasCapexChanged = Math.Abs(totalCTCR) < Math.Abs(totalCTCQ)
                    ? (totalCTCO != totalCTCR)
                    : (totalCTCO != totalCTCQ);

                #endregion

            }
            else
            {
                // Without a mine, every detail, category row, total-column cell and group total of
                // CTC_P, CTC_Q and CTC_R is set to 0, and the capex check stays false.
                await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Zero capex...", 18));

                var groupCTCP = calcGroups.FilterByCode("CTC_P");
                var itemCTCP = ctcItems.FilterGroupLevelTotalItem(groupCTCP.CalculationGroupID);

                var itemsCTCP = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCP.CalculationGroupID);
                foreach (var item in itemsCTCP)
                {
                    var tmpItem2 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCP.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (var item2 in tmpItem2)
                    {
                        if (CtcItemChange(item2, 0, 0))
                        {
                            LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, 0, 0));
                        }
                    }
                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }

                var itemsCTCP_TOTAL = ctcItems.FilterTotalColumnItems(itemCTCP.CalculationGroupID);

                foreach (var item in itemsCTCP_TOTAL)
                {
                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }

                if (CtcItemChange(itemCTCP, 0, 0))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCP.CTCItemID, lockInfo.UserID, itemCTCP, i => CtcItemChange(i, 0, 0));
                }

                // CTC_Q is cleared in the same order as CTC_P: details, category rows,
                // total-column cells, then the group total.
                var groupCTCQ = calcGroups.FilterByCode("CTC_Q");
                var itemCTCQ = ctcItems.FilterGroupLevelTotalItem(groupCTCQ.CalculationGroupID);

                var itemsCTCQ = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCQ.CalculationGroupID);
                foreach (var item in itemsCTCQ)
                {
                    var tmpItem2 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCQ.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (var item2 in tmpItem2)
                    {
                        if (CtcItemChange(item2, 0, 0))
                        {
                            LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, 0, 0));
                        }
                    }
                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }

                var itemsCTCQ_TOTAL = ctcItems.FilterTotalColumnItems(itemCTCQ.CalculationGroupID);

                foreach (var item in itemsCTCQ_TOTAL)
                {
                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }

                if (CtcItemChange(itemCTCQ, 0, 0))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCQ.CTCItemID, lockInfo.UserID, itemCTCQ, i => CtcItemChange(i, 0, 0));
                }

                // CTC_R is cleared in that same order.
                var groupCTCR = calcGroups.FilterByCode("CTC_R");
                var itemCTCR = ctcItems.FilterGroupLevelTotalItem(groupCTCR.CalculationGroupID);

                var itemsCTCR = ctcItems.FilterGroupLevelIncomeCategoryRowItems(itemCTCR.CalculationGroupID);
                foreach (var item in itemsCTCR)
                {
                    var tmpItem2 = ctcItems.FilterIncomeCategoryColumnItems(groupCTCR.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (var item2 in tmpItem2)
                    {
                        if (CtcItemChange(item2, 0, 0))
                        {
                            LogLogic.LogChange(db.TransactionID, item2.CTCItemID, lockInfo.UserID, item2, i => CtcItemChange(i, 0, 0));
                        }
                    }

                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }

                var itemsCTCR_TOTAL = ctcItems.FilterTotalColumnItems(itemCTCR.CalculationGroupID);

                foreach (var item in itemsCTCR_TOTAL)
                {
                    if (CtcItemChange(item, 0, 0))
                    {
                        LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, i => CtcItemChange(i, 0, 0));
                    }
                }
                if (CtcItemChange(itemCTCR, 0, 0))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCR.CTCItemID, lockInfo.UserID, itemCTCR, i => CtcItemChange(i, 0, 0));
                }
            }

            // Clean-up the fake income category
            CalculationLogic.CleanupFakeIncomeCategory(incomeCategories, ctcItems);

            // Changes are saved once, after the fake income category cleanup. This happens before
            // the comment check and the DTC, RTC and CTL recalculations.
            await db.SaveChangesAsync();

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Check comments value changes...", 20));

            // Comment value changes are checked for the whole tax period under the "CTC" key.
            await CommentsLogic.CheckValueChange(db, taxPeriod.TaxPeriodID, "CTC");

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Calculate DTC...", 21));

            // Finally, make sure the DTC is correct off of the back of this CTC
            await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);

            // RTC is recalculated for the whole tax period only when refreshCalc was raised. DTC
            // always runs for this header, and CTL always runs for the period.
            if (refreshCalc)
            {
                await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Calculate RTC...", 22));

                // update all RTC totals related to this calc
                await CalculationLogic.CalculateRTC(db, taxPeriod.TaxPeriodID, lockInfo);
            }

            await waitOperation.SendUpdateAsync(waitOperationTask.UpdateTask("Calculate CTL...", 23));

            // Update the CTLs
            await CalculationLogic.CalculateCTL(db, taxPeriod.TaxPeriodID, lockInfo);

            await waitOperation.ClearTaskAsync(waitOperationTask);

            // The result is true when the capex totals matched or no mine exists, and false when
            // the capex check found a difference.
            return !hasCapexChanged;
        }
    }
}
