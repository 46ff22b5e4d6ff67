/*
 * Recalculates the CTC grid of one tax return year. Each section rebuilds per-category row cells,
 * group totals and, for some groups, total-column cells from the loaded TRCTCItem list, and passes
 * the new local and FC values through trCTCItemChange, logging through LogLogic.LogChange when it
 * reports a change. Later sections read earlier sections' cells back out of the same itemsCTC
 * list, so the section order (A, T, U, B, D, E, C, F, G, H, I, O, W, J/S, V, K, L, M, N, then P, Q
 * and R) carries the data flow. Flags computed up front pick the branch in several sections. One
 * save, a comment value check and, when isRefined is set, a TRRTC recalculation close the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CICRate = RenveFen.Framework.Model.Entities.CICRate;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {

        /// <summary>
        /// Needs a TR year that has a TRRTC header and the CTC groups looked up below. lockInfo
        /// supplies the UserID for every change log and is passed on to CalculateTRRTC at the end.
        /// </summary>
        public static async Task CalculateSpecialTRCTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            // Both precisions are read once per run. decimalPlaces rounds money cells such as the
            // CTC_S allocation total, the per-category tax in CTC_K and the capex cells.
            // percentageDecimalPlaces only rounds the effective rate written to the CTC_V total
            // cell.
            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

            // The TR year supplies the CompanyID, the EndDate used for the LC, FC and accrual
            // header lookups, and the TaxRate used by the non-CIC rate rules in CTC_V and CTC_K.
            TRYear thisTRYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company thisCompany = await DatabaseSelector.SelectCompany(db, thisTRYear.CompanyID);

            // The designated-entity flag switches gold categories to a zero rate in CTC_V. It also
            // chooses the adjusted CTC_K formula for divisions and the I + recognised rule in
            // CTC_L. Together with the limitation row, it decides whether CTC_I goes to the
            // limitation calculator.
            bool isDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, thisCompany.CompanyID);
            // Both flags compare the TR year against a version number. The 142 result gates the
            // division rules in the J/S split, in CTC_K and in CTC_L. The 180 result only decides
            // which version argument CalculateCapex receives.
            bool wasCreatedAfter2023 = VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, trYearID, 142);
            bool calculateTaxToBePaidua = VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, trYearID, 180);

            // True when any group the company belongs to has a DesignatedEntityCompanyID. CTC_L
            // uses it so that division rows of a company that is not a designated entity itself
            // still keep their CTC_I value.
            var specialUser = db.CompanyGroup
                .Join(db.Group, companyGroup => companyGroup.GroupID, group => group.GroupID, (cg, g) => new { CompanyGroup = cg, Group = g })
                .Any(x => x.CompanyGroup.CompanyID == thisCompany.CompanyID && x.Group.DesignatedEntityCompanyID != null);

            // These categories are the basis for FilterItem lookups on row cells, the gold and
            // isolated flags, the V and capex inputs, and the capex result loops.
            List<CompanyIncomeCategory> incomeCategories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);

            // A category counts as mining only when HasMiningIncome is set and its MineNumber is
            // above zero. This flag chooses between recomputing and zeroing CTC_O. It also chooses
            // between the capex run and zeroing CTC_P, CTC_Q and CTC_R.
            bool miningCompany = incomeCategories.Any(ic => (ic.HasMiningIncome) && ic.MineNumber > 0);

            var thisLC = FetchHelper.SelectLC(db, thisCompany.CompanyID, thisTRYear.EndDate);
            var thisFC = FetchHelper.SelectFC(db, thisCompany.CompanyID, thisTRYear.EndDate);
            // When no approved accrual calculation is found, a new CalcHeader is used. The
            // TaxPeriodId and DateCreated read below then come from that new instance.
            CalcHeader thisCalcHeader = (await CalculationLogic.GetClosestApprovedAccrualCalculation(db, thisCompany.CompanyID, thisTRYear.EndDate)) ?? new CalcHeader();

            // The rate is fetched for the header's tax period and the LC and FC currencies, and
            // every AtAverageRate call below uses it. FC cells that are sums of other groups (U,
            // C, F, W and the plain J rows) are not reconverted; they add up the FC values of the
            // cells they combine.
            ExchangeRate exchangeRate = await GlobalLogic.FetchExchangeRate(db, thisCalcHeader.TaxPeriodId, thisLC.CurrencyID, thisFC.CurrencyID);
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, thisCalcHeader.TaxPeriodId);

            // When isCICValid is false, containsIsolatedIncomeCategories is false as well. It also
            // skips the CICRate lookup in CTC_V and sends CTC_K to the flat TR year rate formula.
            bool isCICValid = await ManagerLogic.IsCICRateValid(db, thisCalcHeader.DateCreated);
            List<CICRate> allCICRates = DatabaseSelector.SelectCICRatesByTaxPeriod(db, thisCalcHeader.TaxPeriodId);
            bool containsIsolatedIncomeCategories = isCICValid && incomeCategories.Any(ic => ic.IsIsolated);

            // Royalty validity is checked against the header's DateCreated, and CTC_T is only
            // computed when it holds and the company has UseRoyalty set.
            bool isRoyaltyValid = await ManagerLogic.IsRoyaltyValid(db, thisCalcHeader.DateCreated);

            // The TRRTC header, its items, groups and calculation items are used only by the
            // royalty branch of CTC_T, which reads the RTC_J "Royalty net expense" cells.
            TRRTCHeader thisTRRTCHeader = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);
            List<TRRTCItem> detailsTRRTC = DatabaseSelector.SelectTRRTCItems(db, thisTRRTCHeader.TRRTCHeaderID);

            List<CalculationGroup> calculationGroupTRRTC = FetchHelper.SelectCalculationGroupsTRRTCByHeader(db, thisTRRTCHeader.TRRTCHeaderID);
            List<CalculationItem> calculationItemTRRTC = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, thisTRRTCHeader.TRRTCHeaderID);

            // itemsCTC is the working set for the whole run: every itemsCTC.Filter call below
            // searches this one list. Later sections read values that earlier sections set on its
            // cells, so a new section must come after every group it reads.
            List<TRCTCItem> itemsCTC = DatabaseSelector.TrackTRCTCItems(db, trYearID);
            List<CalculationGroup> groupsCTC = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);
            // calcItems gives the Sequence of each CTC calculation item, which the T sequence-1
            // check, the S and V sequence lookups and the fixed rebate match rely on.
            List<CalculationItem> calcItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);

            // True when the CTC groups and items contain the assessable loss limitation row. For a
            // company that is not a designated entity, this moves CTC_I to
            // AssessableLossLimitationCalculator.
            bool containsLimitationRow = AssessableLossGeneralUtils.ContainsLimitationRow(groupsCTC, calcItems);
            AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);
            // Only the first fixed rebate row of the year is used, or a new TRFixedRebate when
            // there is none. CTC_M matches its CalculationItemID against each M total-column cell
            // and applies its Percentage.
            var thisTRFixedRebate = DatabaseSelector.SelectTRFixedRebatesByYear(db, trYearID).FirstOrDefault() ?? new TRFixedRebate();
            // Set when specific cells change: any CTC_A row, a sequence-1 CTC_T column cell, any
            // CTC_B column cell or any CTC_C row. When it is set at the end, CalculateTRRTC runs
            // after the save.
            bool isRefined = false;

            // Gold categories switch the J/S split to loss allocation and CTC_K to the (J + S)
            // formula, where those sections reach their gold branches. They also switch the CTC_V
            // effective rate to K over W instead of K over J.
            bool containsGoldMiningCics = incomeCategories.Any(cic => cic.MineTypeID == MineTypeEnum.Gold);

            decimal value;
            decimal CTC_A_Total;

            decimal fcValue;
            decimal FC_CTC_A_Total;

            // In CTC_A each row keeps its local value, and only its FC side is reconverted at the
            // average rate. Both totals are the row sums; for example, rows of 100 and 250 give a
            // CTC_A_Total of 350.
            CalculationGroup groupCTCa = groupsCTC.FilterByCode("CTC_A");
            TRCTCItem totalItemCTCa = itemsCTC.FilterGroupLevelTotalItem(groupCTCa.CalculationGroupID);

            CTC_A_Total = 0.00M;
            FC_CTC_A_Total = 0.00M;
            // The rows are found through the total cell's group ID, which is groupCTCa's group.
            // With no rows, both totals stay zero and the total cell is set to zero.
            List<TRCTCItem> rowItemsCTCa = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCa.CalculationGroupID);

            foreach (TRCTCItem itemCTCa in rowItemsCTCa)
            {
                value = itemCTCa.NewCalculationValue;
                CTC_A_Total += value;

                // The FC value is always derived from the local value, so an FC value entered
                // directly on an A row is replaced on each run.
                fcValue = exchangeRate.AtAverageRate(itemCTCa.NewCalculationValue);
                FC_CTC_A_Total += fcValue;

                bool changed = trCTCItemChange(itemCTCa, value, fcValue);

                if (changed)
                {
                    // A changed A row marks isRefined, so the TRRTC is recalculated after the
                    // save.
                    isRefined = true;
                    // Each log call gets the transaction ID, the line ID, the locking user and a
                    // loader for the year's lines of the changed line's income category.
                    LogLogic.LogChange(db.TransactionID, itemCTCa.TRCTCItemID, lockInfo.UserID, itemCTCa, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            // The total cell is written after the loop so that it holds the sum of the values just
            // passed through trCTCItemChange.
            if (trCTCItemChange(totalItemCTCa, CTC_A_Total, FC_CTC_A_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCa.TRCTCItemID, lockInfo.UserID, totalItemCTCa, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
            }

            CalculationGroup groupCTCt = groupsCTC.FilterByCode("CTC_T");
            decimal CTC_T_Total;
            decimal FC_CTC_T_Total;

            TRCTCItem totalItemCTCt = itemsCTC.FilterGroupLevelTotalItem(groupCTCt.CalculationGroupID);
            List<TRCTCItem> rowItems;

            CTC_T_Total = 0.00M;
            FC_CTC_T_Total = 0.00M;

            // CTC_T is computed only when the company uses royalty and royalty is valid for the
            // header date. Otherwise every T column cell, row and total-column cell is set to
            // zero, and the T totals stay zero.
            if (thisCompany.UseRoyalty && isRoyaltyValid)
            {
                decimal total;
                decimal fcTotal;

                // Sequence 2 of the T group is the cell filled from the RTC side. The RTC_J item
                // is matched by its display text, so this lookup depends on the exact text
                // "Royalty net expense".
                CalculationItem itemCalcItem = calcItems.FilterByGroup(groupCTCt.CalculationGroupID).FilterBySequence(2);

                CalculationGroup groupTRRTC = calculationGroupTRRTC.FilterByCode("RTC_J");
                CalculationItem itemCalcItemTRRTC = calculationItemTRRTC.FilterByGroup(groupTRRTC.CalculationGroupID).FilterByDisplayText("Royalty net expense");

                total = 0.00M;
                fcTotal = 0.00M;
                List<TRCTCItem> rowItemsCTCt = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCt.CalculationGroupID);

                foreach (TRCTCItem itemCTCt in rowItemsCTCt)
                {
                    CompanyIncomeCategory incomeCategory = incomeCategories.FilterItem(itemCTCt.CompanyIncomeCategoryID);
                    // CompanyIncomeCategoryID.Value requires every T row to have a category; a
                    // null ID throws InvalidOperationException.
                    TRRTCItem itemRTC = detailsTRRTC.FilterDetailItem(groupTRRTC.CalculationGroupID, itemCalcItemTRRTC.CalculationItemID, itemCTCt.CompanyIncomeCategoryID.Value);
                    TRCTCItem itemByAccount = itemsCTC.FilterDetailItem(groupCTCt.CalculationGroupID, itemCalcItem.CalculationItemID, itemCTCt.CompanyIncomeCategoryID.Value);

                    // Categories with a non-null IsRefined get the negated RTC value. For example,
                    // an RTC cell of 1,200 becomes -1,200, and its FC is converted from -1,200. A
                    // null IsRefined gives zero on both sides.
                    if (incomeCategory.IsRefined != null)
                    {
                        value = decimal.MinusOne * itemRTC.NewCalculationValue;
                        fcValue = exchangeRate.AtAverageRate(value);
                    }
                    else
                    {
                        value = 0.00M;
                        fcValue = 0.00M;
                    }

                    total += value;
                    fcTotal += fcValue;

                    bool changed = trCTCItemChange(itemByAccount, value, fcValue);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, itemByAccount.TRCTCItemID, lockInfo.UserID, itemByAccount, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                // The sequence-2 item-level total is the sum of the per-category values from the
                // loop above, written once after it.
                TRCTCItem totalItem = itemsCTC.FilterItemLevelTotalItem(groupCTCt.CalculationGroupID, itemCalcItem.CalculationItemID);
                bool changedTotal = trCTCItemChange(totalItem, total, fcTotal);
                if (changedTotal)
                {
                    LogLogic.LogChange(db.TransactionID, totalItem.TRCTCItemID, lockInfo.UserID, totalItem, i => TrackTRCTCLine(db, trYearID));
                }

                // This second pass over the same rows must follow the first, because the column
                // cells it sums include the sequence-2 cells just written. Each row becomes the
                // sum of its column cells, or zero for a category whose IsRefined is null.
                foreach (TRCTCItem item in rowItemsCTCt)
                {
                    decimal incSubTotal = 0.00M;
                    decimal incFCSubTotal = 0.00M;

                    CompanyIncomeCategory incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    List<TRCTCItem> columnItems = itemsCTC.FilterIncomeCategoryColumnItems(groupCTCt.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (TRCTCItem colItem in columnItems)
                    {
                        bool sequenceOne = false;
                        // calcItems.FilterItem needs the column cell's CalculationItemID; .Value
                        // throws when it is null.
                        if (calcItems.FilterItem(colItem.CalculationItemID.Value).Sequence == 1)
                        {
                            sequenceOne = true;
                        }

                        if (incomeCategory.IsRefined != null)
                        {
                            value = colItem.NewCalculationValue;
                        }
                        else
                        {
                            value = 0.00M;
                        }

                        incSubTotal += value;

                        CTC_T_Total += value;

                        fcValue = exchangeRate.AtAverageRate(value);
                        incFCSubTotal += fcValue;

                        FC_CTC_T_Total += fcValue;

                        if (trCTCItemChange(colItem, value, fcValue))
                        {
                            // Only a change to the sequence-1 column cell marks isRefined; changes
                            // to the other T columns do not.
                            if (sequenceOne)
                            {
                                isRefined = true;
                            }
                            LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }

                    if (trCTCItemChange(item, incSubTotal, incFCSubTotal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                // Each total-column cell takes its calculation item's total across rows from
                // FilterItemLevelTotal and FilterItemLevelFCTotal, which read the column cells as
                // they now stand.
                foreach (TRCTCItem colItem in itemsCTC.FilterTotalColumnItems(totalItemCTCt.CalculationGroupID))
                {
                    decimal val = itemsCTC.FilterItemLevelTotal(groupCTCt.CalculationGroupID, colItem.CalculationItemID);
                    decimal fcVal = itemsCTC.FilterItemLevelFCTotal(groupCTCt.CalculationGroupID, colItem.CalculationItemID);

                    bool changed = trCTCItemChange(colItem, val, fcVal);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID));
                    }
                }
            }
            else
            {
                // Without royalty, every T column cell and row is set to zero. A sequence-1 column
                // cell that changed to zero still marks isRefined.
                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(groupCTCt.CalculationGroupID);
                foreach (TRCTCItem item in rowItems)
                {
                    List<TRCTCItem> columnItems = itemsCTC.FilterIncomeCategoryColumnItems(groupCTCt.CalculationGroupID, item.CompanyIncomeCategoryID);
                    foreach (TRCTCItem colItem in columnItems)
                    {
                        bool sequenceOne = false;
                        if (calcItems.FilterItem(colItem.CalculationItemID.Value).Sequence == 1)
                        {
                            sequenceOne = true;
                        }

                        bool changed = trCTCItemChange(colItem, decimal.Zero, decimal.Zero);
                        if (changed)
                        {
                            if (sequenceOne)
                            {
                                isRefined = true;
                            }
                            LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }

                    bool changedItem = trCTCItemChange(item, decimal.Zero, decimal.Zero);
                    if (changedItem)
                    {
                        LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                foreach (TRCTCItem colItem in itemsCTC.FilterTotalColumnItems(totalItemCTCt.CalculationGroupID))
                {
                    bool changed = trCTCItemChange(colItem, decimal.Zero, decimal.Zero);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID));
                    }
                }
            }

            // The T total is written after both branches; in the zeroing branch, CTC_T_Total is
            // still zero.
            if (trCTCItemChange(totalItemCTCt, CTC_T_Total, FC_CTC_T_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCt.TRCTCItemID, lockInfo.UserID, totalItemCTCt, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_U_Total;
            decimal FC_CTC_U_Total;

            CalculationGroup groupCTCu = groupsCTC.FilterByCode("CTC_U");
            // CTC_U is A + T on both the local and FC sides. Each U row adds the CTC_A and CTC_T
            // row cells of its category; for example, an A row of 350 and a T row of -1,200 give a
            // U row of -850.
            CTC_U_Total = CTC_A_Total + CTC_T_Total;
            FC_CTC_U_Total = FC_CTC_A_Total + FC_CTC_T_Total;
            TRCTCItem totalItemCTCu = itemsCTC.FilterGroupLevelTotalItem(groupCTCu.CalculationGroupID);

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCu.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                decimal val = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCa.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue +
                            itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCt.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue;
                // The FC row is the sum of the A and T FC values, not a fresh conversion, so U's
                // FC stays consistent with the A and T FC cells.
                decimal fcVal = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCa.CalculationGroupID, item.CompanyIncomeCategoryID).NewFCCalculationValue +
                                itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCt.CalculationGroupID, item.CompanyIncomeCategoryID).NewFCCalculationValue;

                bool changed = trCTCItemChange(item, val, fcVal);
                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            bool changedTotalItem = trCTCItemChange(totalItemCTCu, CTC_U_Total, FC_CTC_U_Total);
            if (changedTotalItem)
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCu.TRCTCItemID, lockInfo.UserID, totalItemCTCu, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_B_Total;
            decimal FC_CTC_B_Total;

            // CTC_B reconverts the FC side of each column cell from its unchanged local value.
            // Rows are the sums of their column cells, and the total is the sum of all of them.
            // Any changed B column cell marks isRefined.
            CalculationGroup groupCTCb = groupsCTC.FilterByCode("CTC_B");
            TRCTCItem totalItemCTCb = itemsCTC.FilterGroupLevelTotalItem(groupCTCb.CalculationGroupID);

            CTC_B_Total = 0.00M;
            FC_CTC_B_Total = 0.00M;

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCb.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                decimal incSubTotal = 0.00M;
                decimal incFCSubTotal = 0.00M;

                List<TRCTCItem> columnItems = itemsCTC.FilterIncomeCategoryColumnItems(groupCTCb.CalculationGroupID, item.CompanyIncomeCategoryID);
                foreach (TRCTCItem colItem in columnItems)
                {
                    value = colItem.NewCalculationValue;

                    incSubTotal += value;
                    CTC_B_Total += value;

                    fcValue = exchangeRate.AtAverageRate(value);
                    incFCSubTotal += fcValue;
                    FC_CTC_B_Total += fcValue;

                    if (trCTCItemChange(colItem, value, fcValue))
                    {
                        isRefined = true;
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                bool changed = trCTCItemChange(item, incSubTotal, incFCSubTotal);
                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            // Total-column cells are maintained only for groups flagged AllowSpecialIncome;
            // otherwise they are left as loaded.
            if (groupCTCb.AllowSpecialIncome)
            {
                List<TRCTCItem> totalColumnItems = itemsCTC.FilterTotalColumnItems(totalItemCTCb.CalculationGroupID);
                foreach (TRCTCItem colItem in totalColumnItems)
                {
                    decimal val = itemsCTC.FilterItemLevelTotal(groupCTCb.CalculationGroupID, colItem.CalculationItemID);
                    decimal fcVal = itemsCTC.FilterItemLevelFCTotal(groupCTCb.CalculationGroupID, colItem.CalculationItemID);

                    bool changed = trCTCItemChange(colItem, val, fcVal);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }
            }


            if (trCTCItemChange(totalItemCTCb, CTC_B_Total, FC_CTC_B_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCb.TRCTCItemID, lockInfo.UserID, totalItemCTCb, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_D_Total;
            decimal FC_CTC_D_Total;

            // CTC_D follows the CTC_B pattern, but its changes do not mark isRefined.
            CalculationGroup groupCTCd = groupsCTC.FilterByCode("CTC_D");
            TRCTCItem totalItemCTCd = itemsCTC.FilterGroupLevelTotalItem(groupCTCd.CalculationGroupID);

            CTC_D_Total = 0.00M;
            FC_CTC_D_Total = 0.00M;

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCd.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                decimal incSubTotal = 0.00M;
                decimal incFCSubTotal = 0.00M;
                List<TRCTCItem> columnItems = itemsCTC.FilterIncomeCategoryColumnItems(groupCTCd.CalculationGroupID, item.CompanyIncomeCategoryID);
                foreach (TRCTCItem colItem in columnItems)
                {
                    value = colItem.NewCalculationValue;

                    incSubTotal += value;
                    CTC_D_Total += value;

                    fcValue = exchangeRate.AtAverageRate(value);
                    incFCSubTotal += fcValue;
                    FC_CTC_D_Total += fcValue;

                    if (trCTCItemChange(colItem, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                bool changed = trCTCItemChange(item, incSubTotal, incFCSubTotal);
                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            if (groupCTCd.AllowSpecialIncome)
            {
                List<TRCTCItem> columnItems = itemsCTC.FilterTotalColumnItems(totalItemCTCd.CalculationGroupID);
                foreach (TRCTCItem colItem in columnItems)
                {
                    decimal val = itemsCTC.FilterItemLevelTotal(groupCTCd.CalculationGroupID, colItem.CalculationItemID);
                    decimal fcVal = itemsCTC.FilterItemLevelFCTotal(groupCTCd.CalculationGroupID, colItem.CalculationItemID);

                    bool changed = trCTCItemChange(colItem, val, fcVal);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }
            }

            if (trCTCItemChange(totalItemCTCd, CTC_D_Total, FC_CTC_D_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCd.TRCTCItemID, lockInfo.UserID, totalItemCTCd, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_E_Total;
            decimal FC_CTC_E_Total;

            // CTC_E follows the same pattern as CTC_D, again without touching isRefined.
            CalculationGroup groupCTCe = groupsCTC.FilterByCode("CTC_E");
            TRCTCItem totalItemCTCe = itemsCTC.FilterGroupLevelTotalItem(groupCTCe.CalculationGroupID);

            CTC_E_Total = 0.00M;
            FC_CTC_E_Total = 0.00M;

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCe.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                decimal incSubTotal = 0.00M;
                decimal incFCSubTotal = 0.00M;
                List<TRCTCItem> columnItems = itemsCTC.FilterIncomeCategoryColumnItems(groupCTCe.CalculationGroupID, item.CompanyIncomeCategoryID);
                foreach (TRCTCItem colItem in columnItems)
                {
                    value = colItem.NewCalculationValue;

                    incSubTotal += value;
                    CTC_E_Total += value;

                    fcValue = exchangeRate.AtAverageRate(value);
                    incFCSubTotal += fcValue;
                    FC_CTC_E_Total += fcValue;

                    if (trCTCItemChange(colItem, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                bool changed = trCTCItemChange(item, incSubTotal, incFCSubTotal);
                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            if (groupCTCe.AllowSpecialIncome)
            {
                List<TRCTCItem> columnItems = itemsCTC.FilterTotalColumnItems(totalItemCTCe.CalculationGroupID);
                foreach (TRCTCItem colItem in columnItems)
                {
                    decimal val = itemsCTC.FilterItemLevelTotal(groupCTCe.CalculationGroupID, colItem.CalculationItemID);
                    decimal fcVal = itemsCTC.FilterItemLevelFCTotal(groupCTCe.CalculationGroupID, colItem.CalculationItemID);

                    bool changed = trCTCItemChange(colItem, val, fcVal);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }
            }

            if (trCTCItemChange(totalItemCTCe, CTC_E_Total, FC_CTC_E_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCe.TRCTCItemID, lockInfo.UserID, totalItemCTCe, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_C_Total;
            decimal FC_CTC_C_Total;

            // CTC_C is D + E. Each C row adds the D and E row cells of its category. A changed C
            // row marks isRefined, although changes in D or E themselves do not.
            CalculationGroup groupCTCc = groupsCTC.FilterByCode("CTC_C");
            TRCTCItem totalItemCTCc = itemsCTC.FilterGroupLevelTotalItem(groupCTCc.CalculationGroupID);
            CTC_C_Total = CTC_D_Total + CTC_E_Total;
            FC_CTC_C_Total = FC_CTC_D_Total + FC_CTC_E_Total;

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCc.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                decimal val = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCd.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue +
                            itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCe.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue;
                decimal fcVal = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCd.CalculationGroupID, item.CompanyIncomeCategoryID).NewFCCalculationValue +
                                itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCe.CalculationGroupID, item.CompanyIncomeCategoryID).NewFCCalculationValue;

                if (trCTCItemChange(item, val, fcVal))
                {
                    isRefined = true;
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            if (trCTCItemChange(totalItemCTCc, CTC_C_Total, FC_CTC_C_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCc.TRCTCItemID, lockInfo.UserID, totalItemCTCc, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_F_Total;
            decimal FC_CTC_F_Total;

            CalculationGroup groupCTCf = groupsCTC.FilterByCode("CTC_F");
            TRCTCItem totalItemCTCf = itemsCTC.FilterGroupLevelTotalItem(groupCTCf.CalculationGroupID);

            CTC_F_Total = 0.00M;
            FC_CTC_F_Total = 0.00M;

            // CTC_F is skipped when the group has no total cell: its totals stay zero, its rows
            // are not touched, and CTC_W adds zero for F.
            if (totalItemCTCf != null)
            {
                // The F total is U + B + C on both sides; for example, U -850, B 200 and C -50
                // give 700.
                CTC_F_Total = CTC_U_Total + CTC_B_Total + CTC_C_Total;
                FC_CTC_F_Total = FC_CTC_U_Total + FC_CTC_B_Total + FC_CTC_C_Total;

                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCf.CalculationGroupID);
                foreach (TRCTCItem item in rowItems)
                {
                    decimal val;
                    decimal fcVal;

                    decimal mrc = 0.00M;
                    decimal mrl = 0.00M;

                    // When groupCTCu's CreatedByUserID is 0, the mrc and mrl parts come from the
                    // CTC_A row of the category. Otherwise they come from the CTC_U row, which
                    // already includes T.
                    if (groupCTCu.CreatedByUserID == 0)
                    {
                        mrc = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCa.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue;
                        mrl = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCa.CalculationGroupID, item.CompanyIncomeCategoryID).NewFCCalculationValue;
                    }
                    else
                    {
                        mrc = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCu.CalculationGroupID, item.CompanyIncomeCategoryID).NewCalculationValue;
                        mrl = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCu.CalculationGroupID, item.CompanyIncomeCategoryID).NewFCCalculationValue;
                    }

                    decimal msg = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCb.CalculationGroupID,
                                                                                item.CompanyIncomeCategoryID).NewCalculationValue;
                    decimal nci = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCd.CalculationGroupID,
                        item.CompanyIncomeCategoryID).NewCalculationValue;
                    decimal ncv = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCe.CalculationGroupID,
                        item.CompanyIncomeCategoryID).NewCalculationValue;

                    // The row adds B, D and E to the mrc part. For example, on the CTC_U path, a U
                    // row of -850, a B row of 200, a D row of 30 and an E row of -80 give an F row
                    // of -700.
                    val = mrc + msg + nci + ncv;

                    decimal fcMsg = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCb.CalculationGroupID,
                        item.CompanyIncomeCategoryID).NewFCCalculationValue;

                    decimal fcNci = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCd.CalculationGroupID,
                        item.CompanyIncomeCategoryID).NewFCCalculationValue;
                    decimal fcNcv = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCe.CalculationGroupID,
                        item.CompanyIncomeCategoryID).NewFCCalculationValue;

                    // The FC row is built the same way from FC values, using mrl in place of mrc.
                    fcVal = mrl + fcMsg + fcNci + fcNcv;

                    bool changed = trCTCItemChange(item, val, fcVal);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                if (trCTCItemChange(totalItemCTCf, CTC_F_Total, FC_CTC_F_Total))
                {
                    LogLogic.LogChange(db.TransactionID, totalItemCTCf.TRCTCItemID, lockInfo.UserID, totalItemCTCf, i => TrackTRCTCLine(db, trYearID));
                }
            }

            decimal CTC_G_Total;
            decimal FC_CTC_G_Total;

            CalculationGroup groupCTCg = groupsCTC.FilterByCode("CTC_G");
            TRCTCItem totalItemCTCg = itemsCTC.FilterGroupLevelTotalItem(groupCTCg.CalculationGroupID);

            CTC_G_Total = 0.00M;
            FC_CTC_G_Total = 0.00M;

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCg.CalculationGroupID);
            // When CTC_G has rows, each row keeps its local value, is reconverted, and the total
            // is their sum. When it has no rows, the total cell's own local and FC values are
            // carried forward unchanged into W and J.
            if (rowItems.Count > 0)
            {
                foreach (TRCTCItem item in rowItems)
                {
                    value = item.NewCalculationValue;
                    CTC_G_Total += value;

                    fcValue = exchangeRate.AtAverageRate(value);
                    FC_CTC_G_Total += fcValue;

                    bool changed = trCTCItemChange(item, value, fcValue);
                    if (changed)
                    {
                        LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }
            }
            else
            {
                CTC_G_Total = totalItemCTCg.NewCalculationValue;
                FC_CTC_G_Total = totalItemCTCg.NewFCCalculationValue;
            }

            if (trCTCItemChange(totalItemCTCg, CTC_G_Total, FC_CTC_G_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCg.TRCTCItemID, lockInfo.UserID, totalItemCTCg, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_H_Total;
            decimal FC_CTC_H_Total;

            CalculationGroup groupCTCh = groupsCTC.FilterByCode("CTC_H");
            TRCTCItem totalItemCTCh = itemsCTC.FilterGroupLevelTotalItem(groupCTCh.CalculationGroupID);

            CTC_H_Total = 0.00M;
            FC_CTC_H_Total = 0.00M;

            // CTC_H has no fallback: with no rows, both totals stay zero and the total cell is set
            // to zero.
            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCh.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                value = item.NewCalculationValue;
                CTC_H_Total += value;

                fcValue = exchangeRate.AtAverageRate(value);
                FC_CTC_H_Total += fcValue;

                bool changed = trCTCItemChange(item, value, fcValue);
                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            if (trCTCItemChange(totalItemCTCh, CTC_H_Total, FC_CTC_H_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCh.TRCTCItemID, lockInfo.UserID, totalItemCTCh, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_K_Total;
            decimal FC_CTC_K_Total;

            decimal CTC_O_Total;
            decimal FC_CTC_O_Total;

            decimal CTC_J_Total;
            decimal FC_CTC_J_Total;

            decimal CTC_S_Total;
            decimal FC_CTC_S_Total;

            CalculationGroup groupCTCi = groupsCTC.FilterByCode("CTC_I");
            decimal CTC_I_Total = 0.00M;
            decimal FC_CTC_I_Total = 0.00M;

            if (containsLimitationRow && !isDesignatedEntity)
            {
                AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData assessableLossLimitationCompanyData = GetAssessableLossLimitationDataForTaxReturnCtc(db, trYearID, thisCompany);

                AssessableLossLimitationCalculator.WriteValuesToTaxReturnCtc(db, trYearID, assessableLossLimitationCompanyData);

                CTC_I_Total = assessableLossLimitationCompanyData.AssessableLossAllowed;
                FC_CTC_I_Total = assessableLossLimitationCompanyData.AssessableLossAllowed;
            }
            else
            {
                TRCTCItem totalItem = itemsCTC.FilterGroupLevelTotalItem(groupCTCi.CalculationGroupID);
                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItem.CalculationGroupID);
                if (rowItems.Count > 0)
                {
                    foreach (TRCTCItem item in rowItems)
                    {
                        value = item.NewCalculationValue;
                        CTC_I_Total += value;

                        fcValue = exchangeRate.AtAverageRate(value);
                        FC_CTC_I_Total += fcValue;

                        bool changed = trCTCItemChange(item, value, fcValue);
                        if (changed)
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID));
                        }
                    }
                }
                else
                {
                    CTC_I_Total = totalItem.NewCalculationValue;
                    FC_CTC_I_Total = totalItem.NewFCCalculationValue;
                }
            }

            CTC_O_Total = 0.00M;
            FC_CTC_O_Total = 0.00M;
            CalculationGroup groupCTCo = groupsCTC.FilterByCode("CTC_O");

            // Mining companies get CTC_O in the CTC_G pattern, including the total cell write.
            // Other companies have every O row and the O total cell set to zero, so O adds nothing
            // to W and J.
            if (miningCompany)
            {
                TRCTCItem totalItemCTCo = itemsCTC.FilterGroupLevelTotalItem(groupCTCo.CalculationGroupID);

                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCo.CalculationGroupID);
                if (rowItems.Count > 0)
                {
                    foreach (TRCTCItem item in rowItems)
                    {
                        value = item.NewCalculationValue;
                        CTC_O_Total += value;

                        fcValue = exchangeRate.AtAverageRate(value);
                        FC_CTC_O_Total += fcValue;

                        bool changed = trCTCItemChange(item, value, fcValue);
                        if (changed)
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }
                }
                else
                {
                    CTC_O_Total = totalItemCTCo.NewCalculationValue;
                    FC_CTC_O_Total = totalItemCTCo.NewFCCalculationValue;
                }

                if (trCTCItemChange(totalItemCTCo, CTC_O_Total, FC_CTC_O_Total))
                {
                    LogLogic.LogChange(db.TransactionID, totalItemCTCo.TRCTCItemID, lockInfo.UserID, totalItemCTCo, i => TrackTRCTCLine(db, trYearID));
                }
            }
            else
            {
                TRCTCItem totalItemCTCo = itemsCTC.FilterGroupLevelTotalItem(groupCTCo.CalculationGroupID);
                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCo.CalculationGroupID);
                if (rowItems.Count > 0)
                {
                    foreach (TRCTCItem item in rowItems)
                    {
                        bool changed = trCTCItemChange(item, decimal.Zero, decimal.Zero);
                        if (changed)
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }
                }

                bool changedItem = trCTCItemChange(totalItemCTCo, decimal.Zero, decimal.Zero);
                if (changedItem)
                {
                    LogLogic.LogChange(db.TransactionID, totalItemCTCo.TRCTCItemID, lockInfo.UserID, totalItemCTCo, i => TrackTRCTCLine(db, trYearID));
                }
            }

            decimal CTC_W_Total;
            decimal FC_CTC_W_Total;

            CalculationGroup groupCTCw = groupsCTC.FilterByCode("CTC_W");
            TRCTCItem totalItemCTCw = itemsCTC.FilterGroupLevelTotalItem(groupCTCw.CalculationGroupID);

            // CTC_W is F + G + H + I + O on both sides, and each W row adds the same five groups'
            // row cells of its category. For example, F 1,000, G 0, H -100, I -300 and O 0 give
            // 600.
            CTC_W_Total = CTC_F_Total + CTC_G_Total + CTC_H_Total + CTC_I_Total + CTC_O_Total;
            FC_CTC_W_Total = FC_CTC_F_Total + FC_CTC_G_Total + FC_CTC_H_Total + FC_CTC_I_Total + FC_CTC_O_Total;

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCw.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                decimal val = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCf.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCg.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCh.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCi.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCo.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewCalculationValue;

                decimal fcVal = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCf.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewFCCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCg.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewFCCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCh.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewFCCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCi.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewFCCalculationValue +
                    itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCo.CalculationGroupID,
                    item.CompanyIncomeCategoryID).NewFCCalculationValue;

                bool changed = trCTCItemChange(item, val, fcVal);
                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            if (trCTCItemChange(totalItemCTCw, CTC_W_Total, FC_CTC_W_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCw.TRCTCItemID, lockInfo.UserID, totalItemCTCw, i => TrackTRCTCLine(db, trYearID));
            }

            // The reallocated, group capex adjustment and recognised groups are added only in the
            // plain J branch. The recognised group is also used in the division rows of CTC_L.
            CalculationGroup groupCTCReallocated = groupsCTC.FilterByCode("CTC_AssessableLossReallocated");
            TRCTCItem totalItemCTCReallocated = itemsCTC.FilterGroupLevelTotalItem(groupCTCReallocated.CalculationGroupID);
            CalculationGroup groupCTCCapexAdjustment = groupsCTC.FilterByCode("CTC_GroupCapexAdjustment");
            TRCTCItem totalItemCTCCapexAdjustment = itemsCTC.FilterGroupLevelTotalItem(groupCTCCapexAdjustment.CalculationGroupID);
            CalculationGroup groupCTCRecognised = groupsCTC.FilterByCode("CTC_AssessableLossRecognised");
            TRCTCItem totalItemCTCRecognised = itemsCTC.FilterGroupLevelTotalItem(groupCTCRecognised.CalculationGroupID);

            CTC_J_Total = 0.00M;
            FC_CTC_J_Total = 0.00M;

            CalculationGroup groupCTCj = groupsCTC.FilterByCode("CTC_J");
            TRCTCItem totalItemCTCj = itemsCTC.FilterGroupLevelTotalItem(groupCTCj.CalculationGroupID);

            CTC_S_Total = 0.0M;
            FC_CTC_S_Total = 0.0M;

            CalculationGroup groupCTCs = groupsCTC.FilterByCode("CTC_S");
            TRCTCItem totalItemCTCs = itemsCTC.FilterGroupLevelTotalItem(groupCTCs.CalculationGroupID);
            // newValues and newFCValues map category ID to the J amount before any J/S split. Both
            // J branches fill them, and the isolated branches and the non-gold CTC_K branch read
            // them back. A category missing from the J rows makes those lookups throw
            // KeyNotFoundException.
            Dictionary<int, decimal> newValues = new Dictionary<int, decimal>();
            Dictionary<int, decimal> newFCValues = new Dictionary<int, decimal>();
            // The isolated path runs when CIC rates are valid and isolated categories exist. The
            // company must also either not be a division, or be a division whose TR year fails the
            // 142 check and that is not a designated entity. Every other case takes the plain
            // branch below, where S stays zero.
            if (isCICValid && containsIsolatedIncomeCategories
                && (!thisCompany.IsCompanyDivision(taxPeriod) || (thisCompany.IsCompanyDivision(taxPeriod) && !wasCreatedAfter2023 && !isDesignatedEntity)))
            {
                List<TRCTCItem> rowItemsCTCs = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCs.CalculationGroupID);
                List<TRCTCItem> rowItemsCTCj = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCj.CalculationGroupID);
                foreach (TRCTCItem item in rowItemsCTCj)
                {
                    decimal val, fcVal;

                    CompanyIncomeCategory sic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    TRCTCItem itemCTCf = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCf.CalculationGroupID, sic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCg = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCg.CalculationGroupID, sic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCh = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCh.CalculationGroupID, sic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCi = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCi.CalculationGroupID, sic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCo = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCo.CalculationGroupID, sic.CompanyIncomeCategoryID);

                    // The per-category amount is F + G + H + I + O, without the three extra groups
                    // the plain branch adds. For example, F 1,000, H -100 and I -300 give 600.
                    val = itemCTCf.NewCalculationValue + itemCTCg.NewCalculationValue + itemCTCh.NewCalculationValue + itemCTCi.NewCalculationValue + itemCTCo.NewCalculationValue;
                    fcVal = itemCTCf.NewFCCalculationValue + itemCTCg.NewFCCalculationValue + itemCTCh.NewFCCalculationValue + itemCTCi.NewFCCalculationValue + itemCTCo.NewFCCalculationValue;

                    newValues[sic.CompanyIncomeCategoryID] = val;
                    newFCValues[sic.CompanyIncomeCategoryID] = fcVal;
                }

                CTC_J_Total = 0.00M;
                FC_CTC_J_Total = 0.00M;
                CTC_S_Total = 0.00M;
                FC_CTC_S_Total = 0.00M;

                // With gold categories, a first pass puts a category's value on its J row (with
                // the S row at zero) when the value is non-negative, or when it is a gold category
                // of a division. Otherwise the value goes on its S row, with the J row at zero.
                if (containsGoldMiningCics)
                {
                    foreach (TRCTCItem item in rowItemsCTCs)
                    {
                        CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        if (newValues[ic.CompanyIncomeCategoryID] >= decimal.Zero || (thisCompany.IsCompanyDivision(taxPeriod) && ic.MineTypeID == MineTypeEnum.Gold))
                        {
                            decimal val = newValues[ic.CompanyIncomeCategoryID];
                            decimal fcVal = newFCValues[ic.CompanyIncomeCategoryID];

                            // The J row is matched by category in rowItemsCTCj, so the loop
                            // expects a J row for every S row's category.
                            TRCTCItem itemCTCj = rowItemsCTCj.Find(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID);
                            bool changed = trCTCItemChange(itemCTCj, val, fcVal);

                            if (changed)
                            {
                                LogLogic.LogChange(db.TransactionID, itemCTCj.TRCTCItemID, lockInfo.UserID, itemCTCj, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }

                            bool changedItem = trCTCItemChange(item, decimal.Zero, decimal.Zero);
                            if (changedItem)
                            {
                                LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }
                        }
                        else
                        {
                            TRCTCItem itemCTCj = rowItemsCTCj.Find(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID);

                            if (trCTCItemChange(itemCTCj, decimal.Zero, decimal.Zero))
                            {
                                LogLogic.LogChange(db.TransactionID, itemCTCj.TRCTCItemID, lockInfo.UserID, itemCTCj, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }

                            decimal val = newValues[ic.CompanyIncomeCategoryID];
                            decimal fcVal = newFCValues[ic.CompanyIncomeCategoryID];

                            bool changed = trCTCItemChange(item, val, fcVal);
                            if (changed)
                            {
                                LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }
                        }
                    }

                    // Sequence 1 of CTC_S is the loss allocation cell per category. Its item-level
                    // total receives the rounded CTC_S_PU_Total further down.
                    CalculationItem calcItemTotalTCTC = calcItems.FilterByGroup(groupCTCs.CalculationGroupID).FilterBySequence(1);

                    // Two independent allocation inputs keyed by category ID are built: dataTCTC
                    // for local values and data for FC. Both have a column for every income
                    // category, not only the ones with S rows.
                    var dataTCTC = new CalculationLogic.GoldMiningLossAllocationData<int>();
                    dataTCTC.SetColumns(incomeCategories.Select(cic => cic.CompanyIncomeCategoryID));

                    var data = new CalculationLogic.GoldMiningLossAllocationData<int>();
                    data.SetColumns(incomeCategories.Select(cic => cic.CompanyIncomeCategoryID));

                    // The FC AssessableLoss input reads each S row's FC value as the first pass
                    // left it. That pass must stay before this loop even though its local results
                    // are overwritten afterwards.
                    foreach (TRCTCItem item in rowItemsCTCs)
                    {
                        CompanyIncomeCategory lCompanyIncomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        TRCTCItem itemW = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCw.CalculationGroupID, lCompanyIncomeCategory.CompanyIncomeCategoryID);
                        TRCTCItem itemCTCwb = itemsCTC.FilterDetailItem(groupCTCs.CalculationGroupID, calcItemTotalTCTC.CalculationItemID, lCompanyIncomeCategory.CompanyIncomeCategoryID);

                        // The local inputs split the W row by sign: W -400 gives AssessableLoss
                        // -400 and Income 0, while W 250 gives AssessableLoss 0 and Income 250.
                        // LossAllocation is the sequence-1 cell's current value.
                        dataTCTC.AssessableLoss[lCompanyIncomeCategory.CompanyIncomeCategoryID] = itemW.NewCalculationValue < decimal.Zero ? itemW.NewCalculationValue : decimal.Zero;
                        dataTCTC.LossAllocation[lCompanyIncomeCategory.CompanyIncomeCategoryID] = itemCTCwb.NewCalculationValue;
                        dataTCTC.Income[lCompanyIncomeCategory.CompanyIncomeCategoryID] = itemW.NewCalculationValue >= decimal.Zero ? itemW.NewCalculationValue : decimal.Zero;

                        // The foreign-currency input is built from different cells than the local
                        // one: the CTC_S row's FC value, the allocation cell's FC value, and
                        // the unsplit FC value of CTC_W. The two
                        // allocation runs are therefore independent, and their FC results are not
                        // derived from the local results.
                        data.AssessableLoss[lCompanyIncomeCategory.CompanyIncomeCategoryID] = item.NewFCCalculationValue;
                        data.LossAllocation[lCompanyIncomeCategory.CompanyIncomeCategoryID] = itemCTCwb.NewFCCalculationValue;
                        data.Income[lCompanyIncomeCategory.CompanyIncomeCategoryID] = itemW.NewFCCalculationValue;
                    }

                    // Each run returns per-category AssessableLoss, LossAllocation and Income.
                    // These are written to the S row, the S sequence-1 cell and the J row,
                    // replacing the first pass's row values.
                    var dataTCTCResult = CalculationLogic.CalculateGoldMiningLossAllocation(dataTCTC);
                    var dataResult = CalculationLogic.CalculateGoldMiningLossAllocation(data);

                    decimal CTC_S_PU_Total = 0.00M;
                    decimal FC_CTC_S_PU_Total = 0.00M;

                    foreach (TRCTCItem item in rowItemsCTCs)
                    {
                        CompanyIncomeCategory lCompanyIncomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        TRCTCItem itemCTCwa = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCj.CalculationGroupID, lCompanyIncomeCategory.CompanyIncomeCategoryID);
                        TRCTCItem itemCTCwb = itemsCTC.FilterDetailItem(groupCTCs.CalculationGroupID, calcItemTotalTCTC.CalculationItemID, lCompanyIncomeCategory.CompanyIncomeCategoryID);

                        value = dataTCTCResult.AssessableLoss[lCompanyIncomeCategory.CompanyIncomeCategoryID];
                        fcValue = dataResult.AssessableLoss[lCompanyIncomeCategory.CompanyIncomeCategoryID];

                        // The S, sequence-1 and J totals are rebuilt here from the allocation
                        // results only. The first pass added nothing to them, because all were
                        // reset to zero before it.
                        CTC_S_Total += value;
                        FC_CTC_S_Total += fcValue;

                        bool changed = trCTCItemChange(item, value, fcValue);
                        if (changed)
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }

                        value = dataTCTCResult.LossAllocation[lCompanyIncomeCategory.CompanyIncomeCategoryID];
                        fcValue = dataResult.LossAllocation[lCompanyIncomeCategory.CompanyIncomeCategoryID];

                        CTC_S_PU_Total += value;
                        FC_CTC_S_PU_Total += fcValue;

                        if (trCTCItemChange(itemCTCwb, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, itemCTCwb.TRCTCItemID, lockInfo.UserID, itemCTCwb, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }

                        value = dataTCTCResult.Income[lCompanyIncomeCategory.CompanyIncomeCategoryID];
                        fcValue = dataResult.Income[lCompanyIncomeCategory.CompanyIncomeCategoryID];

                        CTC_J_Total += value;
                        FC_CTC_J_Total += fcValue;

                        if (trCTCItemChange(itemCTCwa, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, itemCTCwa.TRCTCItemID, lockInfo.UserID, itemCTCwa, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }

                    TRCTCItem item100CTCs = itemsCTC.FilterItemLevelTotalItem(groupCTCs.CalculationGroupID, calcItemTotalTCTC.CalculationItemID);

                    // Only this sequence-1 item-level total is rounded to decimalPlaces; the
                    // per-category allocation values are written as returned.
                    CTC_S_PU_Total = Math.Round(CTC_S_PU_Total, decimalPlaces);
                    FC_CTC_S_PU_Total = Math.Round(FC_CTC_S_PU_Total, decimalPlaces);
                    if (trCTCItemChange(item100CTCs, CTC_S_PU_Total, FC_CTC_S_PU_Total))
                    {
                        LogLogic.LogChange(db.TransactionID, item100CTCs.TRCTCItemID, lockInfo.UserID, item100CTCs, i => TrackTRCTCLine(db, trYearID));
                    }
                }
                else
                {
                    // Without gold, each isolated category is placed on its own. A negative value
                    // goes to the S row with the J row at zero; any other value goes to the J row
                    // with the S row at zero. Non-isolated categories are first added to the J
                    // total, and their net in nonIsolatedJTotal decides where they go as a block.
                    decimal nonIsolatedJTotal = 0.00M;
                    decimal fcNonIsolatedJTotal = 0.00M;
                    foreach (TRCTCItem item in rowItemsCTCs)
                    {
                        CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        if (ic.IsIsolated)
                        {
                            if (newValues[ic.CompanyIncomeCategoryID] < decimal.Zero)
                            {
                                TRCTCItem itemCTCj = rowItemsCTCj.Where(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID).FirstOrDefault();
                                bool changed = trCTCItemChange(itemCTCj, decimal.Zero, decimal.Zero);

                                if (changed)
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCj.TRCTCItemID, lockInfo.UserID, itemCTCj, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }

                                decimal val = newValues[ic.CompanyIncomeCategoryID];
                                decimal fcVal = newFCValues[ic.CompanyIncomeCategoryID];

                                CTC_S_Total += val;
                                FC_CTC_S_Total += fcVal;

                                if (trCTCItemChange(item, val, fcVal))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }
                            }
                            else
                            {
                                decimal val = newValues[ic.CompanyIncomeCategoryID];
                                decimal fcVal = newFCValues[ic.CompanyIncomeCategoryID];

                                CTC_J_Total += val;
                                FC_CTC_J_Total += fcVal;

                                TRCTCItem itemCTCj = rowItemsCTCj.Where(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID).FirstOrDefault();
                                bool changed = trCTCItemChange(itemCTCj, val, fcVal);
                                if (changed)
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCj.TRCTCItemID, lockInfo.UserID, itemCTCj, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }

                                bool changedItem = trCTCItemChange(item, decimal.Zero, decimal.Zero);
                                if (changedItem)
                                {
                                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }
                            }
                        }
                        else
                        {
                            CTC_J_Total += newValues[ic.CompanyIncomeCategoryID];
                            FC_CTC_J_Total += newFCValues[ic.CompanyIncomeCategoryID];
                            nonIsolatedJTotal += newValues[ic.CompanyIncomeCategoryID];
                            fcNonIsolatedJTotal += newFCValues[ic.CompanyIncomeCategoryID];
                        }
                    }

                    // A negative non-isolated net is taken back out of the J total, and every
                    // non-isolated category moves to its S row with its J row at zero, positive
                    // ones included. For example, +300 and -500 net -200: the J total loses the
                    // -200, the J rows become 0, and the S rows get 300 and -500.
                    if (nonIsolatedJTotal < decimal.Zero)
                    {
                        CTC_J_Total -= nonIsolatedJTotal;
                        FC_CTC_J_Total -= fcNonIsolatedJTotal;
                        foreach (TRCTCItem item in rowItemsCTCj)
                        {
                            CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                            if (!ic.IsIsolated)
                            {
                                if (trCTCItemChange(item, decimal.Zero, decimal.Zero))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }

                                decimal val = newValues[ic.CompanyIncomeCategoryID];
                                decimal fcVal = newFCValues[ic.CompanyIncomeCategoryID];

                                CTC_S_Total += val;
                                FC_CTC_S_Total += fcVal;

                                TRCTCItem itemCTCs = rowItemsCTCs.Where(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID).FirstOrDefault();
                                bool changed = trCTCItemChange(itemCTCs, val, fcVal);
                                if (changed)
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCs.TRCTCItemID, lockInfo.UserID, itemCTCs, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }
                            }
                        }
                    }
                    else
                    {
                        // A net of zero or more leaves the J total as it is, writes each
                        // non-isolated value to its J row and zeroes its S row.
                        foreach (TRCTCItem item in rowItemsCTCj)
                        {
                            CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                            if (!ic.IsIsolated)
                            {
                                decimal val = newValues[ic.CompanyIncomeCategoryID];
                                decimal fcVal = newFCValues[ic.CompanyIncomeCategoryID];
                                if (trCTCItemChange(item, val, fcVal))
                                {
                                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }

                                TRCTCItem itemCTCs = rowItemsCTCs.Where(x => x.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID).FirstOrDefault();
                                if (trCTCItemChange(itemCTCs, decimal.Zero, decimal.Zero))
                                {
                                    LogLogic.LogChange(db.TransactionID, itemCTCs.TRCTCItemID, lockInfo.UserID, itemCTCs, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // On the plain path, each J row is F + G + H + I + O plus the reallocated, capex
                // adjustment and recognised rows of its category, and is also stored in newValues.
                // S rows are not touched here, and the S total cell is set to zero below.
                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItemCTCj.CalculationGroupID);
                foreach (TRCTCItem item in rowItems)
                {
                    CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    TRCTCItem itemCTCf = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCf.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCg = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCg.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCh = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCh.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCi = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCi.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCo = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCo.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCReallocated = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCReallocated.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCCapexAdjustment = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCCapexAdjustment.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCRecognised = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCRecognised.CalculationGroupID, ic.CompanyIncomeCategoryID);

                    decimal val = itemCTCf.NewCalculationValue + itemCTCg.NewCalculationValue + itemCTCh.NewCalculationValue + itemCTCi.NewCalculationValue +
                        itemCTCo.NewCalculationValue + itemCTCReallocated.NewCalculationValue + itemCTCCapexAdjustment.NewCalculationValue + itemCTCRecognised.NewCalculationValue;
                    decimal fcVal = itemCTCf.NewFCCalculationValue + itemCTCg.NewFCCalculationValue + itemCTCh.NewFCCalculationValue + itemCTCi.NewFCCalculationValue +
                        itemCTCo.NewFCCalculationValue + itemCTCReallocated.NewFCCalculationValue + itemCTCCapexAdjustment.NewFCCalculationValue + itemCTCRecognised.NewFCCalculationValue;

                    newValues[ic.CompanyIncomeCategoryID] = val;
                    newFCValues[ic.CompanyIncomeCategoryID] = fcVal;

                    if (trCTCItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                // The J total adds the section totals to the three extra groups' total cells as
                // loaded. Those three totals are not recomputed in this method.
                CTC_J_Total = CTC_F_Total + CTC_G_Total + CTC_H_Total + CTC_I_Total + CTC_O_Total + totalItemCTCReallocated.NewCalculationValue + totalItemCTCRecognised.NewCalculationValue + totalItemCTCCapexAdjustment.NewCalculationValue;
                FC_CTC_J_Total = FC_CTC_F_Total + FC_CTC_G_Total + FC_CTC_H_Total + FC_CTC_I_Total + FC_CTC_O_Total + totalItemCTCReallocated.NewFCCalculationValue + totalItemCTCRecognised.NewFCCalculationValue + totalItemCTCCapexAdjustment.NewFCCalculationValue;
            }

            // The J and S totals are written after either path, from whichever branch set them.
            if (trCTCItemChange(totalItemCTCj, CTC_J_Total, FC_CTC_J_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCj.TRCTCItemID, lockInfo.UserID, totalItemCTCj, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
            }

            if (trCTCItemChange(totalItemCTCs, CTC_S_Total, FC_CTC_S_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCs.TRCTCItemID, lockInfo.UserID, totalItemCTCs, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
            }

            CalculationGroup groupCTCv = groupsCTC.FilterByCode("CTC_V");
            TRCTCItem itemCTCv = itemsCTC.FilterGroupLevelTotalItem(groupCTCv.CalculationGroupID);
            List<CalculationItem> calculationItems = calcItems.FilterByGroup(groupCTCv.CalculationGroupID);

            CalculationItem calculationItem = calculationItems.FilterBySequence(1);

            // CTC_V feeds CalculateGoldMiningInfo with per-category profit (the W row), revenue
            // (the sequence-1 cell) and the CICRate GoldMiningTaxRate, in separate local and FC
            // runs. The results give the gold ratios and rates written below.
            var thisResult = new CalculationLogic.GoldMiningCalcData();
            var thisFCResult = new CalculationLogic.GoldMiningCalcData();

            thisResult.SetIncomeCategories(incomeCategories);
            thisFCResult.SetIncomeCategories(incomeCategories);

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(itemCTCv.CalculationGroupID);

            foreach (TRCTCItem item in rowItems)
            {
                var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                TRCTCItem revenueItem = itemsCTC.FilterDetailItem(groupCTCv.CalculationGroupID, calculationItem.CalculationItemID, item.CompanyIncomeCategoryID.Value);
                // A zero revenue cell is raised to 0.01 before it is used, so no zero revenue from
                // a V row reaches CalculateGoldMiningInfo. The FC revenue is converted from that
                // local value.
                if (revenueItem.NewCalculationValue == decimal.Zero)
                {
                    revenueItem.NewCalculationValue = 0.01M;
                }

                decimal revenueValue = revenueItem.NewCalculationValue;
                decimal fcRevenueValue = exchangeRate.AtAverageRate(revenueValue);

                if (trCTCItemChange(revenueItem, revenueValue, fcRevenueValue))
                {
                    LogLogic.LogChange(db.TransactionID, revenueItem.TRCTCItemID, lockInfo.UserID, revenueItem, i => TrackTRCTCLine(db, trYearID));
                }

                // Profit is read from the W row, so CTC_W must already be computed at this point.
                TRCTCItem profitItem = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCw.CalculationGroupID, item.CompanyIncomeCategoryID.Value);

                thisResult.Profit[incomeCategory.CompanyIncomeCategoryID] = profitItem.NewCalculationValue;
                thisFCResult.Profit[incomeCategory.CompanyIncomeCategoryID] = profitItem.NewFCCalculationValue;

                thisResult.Revenue[incomeCategory.CompanyIncomeCategoryID] = revenueItem.NewCalculationValue;
                thisFCResult.Revenue[incomeCategory.CompanyIncomeCategoryID] = revenueItem.NewFCCalculationValue;

                // SingleOrDefault gives 0 when a category has no rate, and throws
                // InvalidOperationException when it has more than one. The FC run gets the same
                // local rate.
                thisResult.GoldMiningTaxrate[incomeCategory.CompanyIncomeCategoryID] = allCICRates.SingleOrDefault(cic => cic.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID)?.GoldMiningTaxRate ?? decimal.Zero;
                thisFCResult.GoldMiningTaxrate[incomeCategory.CompanyIncomeCategoryID] = allCICRates.SingleOrDefault(cic => cic.CompanyIncomeCategoryID == incomeCategory.CompanyIncomeCategoryID)?.GoldMiningTaxRate ?? decimal.Zero;
            }

            CalculationLogic.GoldMiningResultInfo result = CalculationLogic.CalculateGoldMiningInfo(thisResult, true);
            CalculationLogic.GoldMiningResultInfo fcResult = CalculationLogic.CalculateGoldMiningInfo(thisFCResult, true);

            CalculationItem calculationItem100 = calculationItems.FilterBySequence(2);

            rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(itemCTCv.CalculationGroupID);
            foreach (TRCTCItem item in rowItems)
            {
                var incomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                // Sequence 2 of CTC_V holds the ratio per category. The V row itself holds the
                // category's tax rate, which CTC_K reads back as the rate to apply.
                TRCTCItem itemCTCq = itemsCTC.FilterDetailItem(groupCTCv.CalculationGroupID, calculationItem100.CalculationItemID, item.CompanyIncomeCategoryID.Value);

                // The rate is chosen per row. Gold categories of a designated entity get rate 0
                // and ratio 0, and other gold categories take both from the gold results. Non-gold
                // rows take the TR year rate, or the CICRate TaxRate when CIC rates are valid,
                // with ratio 0.
                decimal taxRate = thisTRYear.TaxRate;
                decimal fcTaxRate = taxRate;
                decimal ratio = decimal.Zero;
                decimal fcRatio = decimal.Zero;

                if (isDesignatedEntity && incomeCategory.MineTypeID == MineTypeEnum.Gold)
                {
                    taxRate = decimal.Zero;
                    fcTaxRate = decimal.Zero;
                }
                else if (incomeCategory.MineTypeID == MineTypeEnum.Gold)
                {
                    ratio = result.RatioPerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                    taxRate = result.TaxRatePerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                    fcRatio = fcResult.RatioPerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                    fcTaxRate = fcResult.TaxRatePerIncomeCategory[incomeCategory.CompanyIncomeCategoryID];
                }
                else
                {
                    var cic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    if (isCICValid)
                    {
                        // FilterByCompanyIncomeCategory takes the category's rate from the rates
                        // of the header's tax period, which were loaded at the start.
                        CICRate cicRate = allCICRates.FilterByCompanyIncomeCategory(cic.CompanyIncomeCategoryID);

                        taxRate = cicRate.TaxRate;
                        fcTaxRate = taxRate;
                    }
                }

                if (trCTCItemChange(itemCTCq, ratio, fcRatio))
                {
                    LogLogic.LogChange(db.TransactionID, itemCTCq.TRCTCItemID, lockInfo.UserID, itemCTCq, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }

                if (trCTCItemChange(item, taxRate, fcTaxRate))
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                }
            }

            // The V sequence-1 item-level total is taken from the run's TotalRevenue rather than
            // summed from the V cells here.
            TRCTCItem item100 = itemsCTC.FilterItemLevelTotalItem(groupCTCv.CalculationGroupID, calculationItem.CalculationItemID);
            decimal Revenue_Total = result.TotalRevenue;
            decimal FC_Revenue_Total = fcResult.TotalRevenue;

            if (trCTCItemChange(item100, Revenue_Total, FC_Revenue_Total))
            {
                LogLogic.LogChange(db.TransactionID, item100.TRCTCItemID, lockInfo.UserID, item100, i => TrackTRCTCLine(db, trYearID));
            }

            CalculationGroup groupCTCk = groupsCTC.FilterByCode("CTC_K");
            var item100CTCk = itemsCTC.FilterGroupLevelTotalItem(groupCTCk.CalculationGroupID);

            CTC_K_Total = 0.00M;
            FC_CTC_K_Total = 0.00M;

            // This branch is for designated-entity divisions whose TR year passes the 142 check.
            // Each pre-adjustment amount is J × V rate / 100, rounded, and the K row adds the
            // IncomeTaxAdjustment row to it. For example, J 1,000, V 27 and an adjustment of -20
            // give a pre-adjustment of 270 and a K row of 250.
            if ((wasCreatedAfter2023 && thisCompany.IsCompanyDivision(taxPeriod)) && isDesignatedEntity)
            {
                decimal val = 0.00M;
                decimal fcVal = 0.00M;

                CalculationGroup groupCTCq = groupsCTC.FilterByCode("CTC_IncomeTaxPreAdjustment");
                CalculationGroup groupCTCr = groupsCTC.FilterByCode("CTC_IncomeTaxAdjustment");
                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(item100CTCk.CalculationGroupID);

                foreach (TRCTCItem item in rowItems)
                {
                    CompanyIncomeCategory lCompanyIncomeCategory = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                    TRCTCItem itemV = itemsCTC.FilterGroupLevelIncomeCategoryItem(itemCTCv.CalculationGroupID, lCompanyIncomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemJ = itemsCTC.FilterGroupLevelIncomeCategoryItem(totalItemCTCj.CalculationGroupID, lCompanyIncomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCq = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCq.CalculationGroupID, lCompanyIncomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCr = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCr.CalculationGroupID, lCompanyIncomeCategory.CompanyIncomeCategoryID);

                    decimal preAdjustmentTaxToBePaid = Math.Round((itemJ.NewCalculationValue * itemV.NewCalculationValue) / 100, decimalPlaces);
                    decimal fcPreAdjustmentTaxToBePaid = Math.Round((itemJ.NewFCCalculationValue * itemV.NewFCCalculationValue) / 100, decimalPlaces);

                    // These rows and the pre-adjustment total are assigned directly rather than
                    // through trCTCItemChange, so LogLogic.LogChange is not called for them.
                    itemCTCq.NewCalculationValue = preAdjustmentTaxToBePaid;
                    itemCTCq.NewFCCalculationValue = fcPreAdjustmentTaxToBePaid;

                    val += preAdjustmentTaxToBePaid;
                    fcVal += fcPreAdjustmentTaxToBePaid;

                    preAdjustmentTaxToBePaid += itemCTCr.NewCalculationValue;
                    fcPreAdjustmentTaxToBePaid += itemCTCr.NewFCCalculationValue;

                    item.NewCalculationValue = preAdjustmentTaxToBePaid;
                    item.NewFCCalculationValue = fcPreAdjustmentTaxToBePaid;

                    CTC_K_Total += preAdjustmentTaxToBePaid;
                    FC_CTC_K_Total += fcPreAdjustmentTaxToBePaid;
                }

                TRCTCItem totalCTCq = itemsCTC.FilterGroupLevelTotalItem(groupCTCq.CalculationGroupID);
                totalCTCq.NewCalculationValue = val;
                totalCTCq.NewFCCalculationValue = fcVal;
            }
            else if (!isCICValid)
            {
                // Without valid CIC rates, K is the J total times the TR year rate / 100, with no
                // rounding, and no K rows are written. For example, J 1,000,000 at 27 gives
                // 270,000.
                CTC_K_Total = CTC_J_Total * thisTRYear.TaxRate / 100;

                FC_CTC_K_Total = FC_CTC_J_Total * thisTRYear.TaxRate / 100;

                // Negative tax is clamped to zero unless the company is for consolidation or is a
                // division; the local and FC values are clamped separately.
                if (!(thisCompany.IsForConsolidation) && !thisCompany.IsCompanyDivision(taxPeriod))
                {
                    if (CTC_K_Total < decimal.Zero)
                    {
                        CTC_K_Total = decimal.Zero;
                    }

                    if (FC_CTC_K_Total < decimal.Zero)
                    {
                        FC_CTC_K_Total = decimal.Zero;
                    }
                }
            }
            else
            {
                if (containsGoldMiningCics)
                {
                    // With gold categories, each K row is (J row + S row) × V row rate / 100,
                    // rounded to decimalPlaces. The FC side uses the same local V rate; for
                    // example, J 600, S -100 and rate 20 give 100.
                    rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(item100CTCk.CalculationGroupID);

                    foreach (TRCTCItem item in rowItems)
                    {
                        decimal val = 0.00M;
                        decimal fcVal = 0.00M;

                        CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        TRCTCItem itemV = itemsCTC.FilterGroupLevelIncomeCategoryItem(itemCTCv.CalculationGroupID, ic.CompanyIncomeCategoryID);
                        TRCTCItem itemS = itemsCTC.FilterGroupLevelIncomeCategoryItem(totalItemCTCs.CalculationGroupID, ic.CompanyIncomeCategoryID);
                        TRCTCItem itemJ = itemsCTC.FilterGroupLevelIncomeCategoryItem(totalItemCTCj.CalculationGroupID, ic.CompanyIncomeCategoryID);

                        decimal taxRate = itemV.NewCalculationValue;
                        val = Math.Round((itemJ.NewCalculationValue + itemS.NewCalculationValue) * taxRate / 100, decimalPlaces);
                        fcVal = Math.Round((itemJ.NewFCCalculationValue + itemS.NewFCCalculationValue) * taxRate / 100, decimalPlaces);

                        CTC_K_Total += val;
                        FC_CTC_K_Total += fcVal;

                        if (trCTCItemChange(item, val, fcVal))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }
                }
                else
                {
                    // Without gold, newValues is first summed over non-isolated rows. Isolated
                    // rows are then taxed only when their own value is zero or more. Non-isolated
                    // rows are taxed when that net is zero or more, or the company is for
                    // consolidation or a division; otherwise the row's K is 0.
                    decimal nonIsolatedTotal = 0.00M;

                    rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(item100CTCk.CalculationGroupID);
                    foreach (TRCTCItem item in rowItems)
                    {
                        if (!incomeCategories.FilterItem(item.CompanyIncomeCategoryID).IsIsolated)
                        {
                            // CompanyIncomeCategoryID.Value and the newValues lookup require every
                            // K row to have a category that also had a J row.
                            nonIsolatedTotal += newValues[item.CompanyIncomeCategoryID.Value];
                        }
                    }

                    rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(item100CTCk.CalculationGroupID);
                    foreach (TRCTCItem item in rowItems)
                    {
                        decimal val = 0.00M;
                        decimal fcVal = 0.00M;

                        CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);

                        if (ic.IsIsolated)
                        {
                            // For example, non-isolated rows of 300 and -500 net -200, so for a
                            // company that is neither for consolidation nor a division, both get K
                            // 0. An isolated row of -50 also gets 0.
                            if (newValues[ic.CompanyIncomeCategoryID] >= decimal.Zero)
                            {
                                decimal taxRate = itemsCTC.FilterGroupLevelIncomeCategoryItem(itemCTCv.CalculationGroupID, ic.CompanyIncomeCategoryID).NewCalculationValue;
                                val = Math.Round(newValues[ic.CompanyIncomeCategoryID] * taxRate / 100, decimalPlaces);
                                fcVal = Math.Round(newFCValues[ic.CompanyIncomeCategoryID] * taxRate / 100, decimalPlaces);
                            }
                        }
                        else if (nonIsolatedTotal >= decimal.Zero || thisCompany.IsForConsolidation || thisCompany.IsCompanyDivision(taxPeriod))
                        {
                            decimal taxRate = itemsCTC.FilterGroupLevelIncomeCategoryItem(itemCTCv.CalculationGroupID, ic.CompanyIncomeCategoryID).NewCalculationValue;
                            val = Math.Round(newValues[ic.CompanyIncomeCategoryID] * taxRate / 100, decimalPlaces);
                            fcVal = Math.Round(newFCValues[ic.CompanyIncomeCategoryID] * taxRate / 100, decimalPlaces);
                        }

                        CTC_K_Total += val;
                        FC_CTC_K_Total += fcVal;

                        if (trCTCItemChange(item, val, fcVal))
                        {
                            LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }
                }
            }

            // The K total is written after all three branches. In the first branch, it is the sum
            // of the post-adjustment rows.
            if (trCTCItemChange(item100CTCk, CTC_K_Total, FC_CTC_K_Total))
            {
                LogLogic.LogChange(db.TransactionID, item100CTCk.TRCTCItemID, lockInfo.UserID, item100CTCk, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_V_Rate = 0.00M;
            decimal FC_CTC_V_Rate = 0.00M;

            // The V total cell holds the effective rate K / base × 100, rounded to
            // percentageDecimalPlaces, with W as the base when gold categories exist and J
            // otherwise. A zero base leaves the rate at 0; for example, K 270 over J 1,000 gives
            // 27.
            if (containsGoldMiningCics)
            {
                if (CTC_W_Total != decimal.Zero)
                {
                    CTC_V_Rate = Math.Round(CTC_K_Total / CTC_W_Total * 100, percentageDecimalPlaces);
                }

                if (FC_CTC_W_Total != decimal.Zero)
                {
                    FC_CTC_V_Rate = Math.Round(FC_CTC_K_Total / FC_CTC_W_Total * 100, percentageDecimalPlaces);
                }
            }
            else
            {
                if (CTC_J_Total != decimal.Zero)
                {
                    CTC_V_Rate = Math.Round(CTC_K_Total / CTC_J_Total * 100, percentageDecimalPlaces);
                }

                if (FC_CTC_J_Total != decimal.Zero)
                {
                    FC_CTC_V_Rate = Math.Round(FC_CTC_K_Total / FC_CTC_J_Total * 100, percentageDecimalPlaces);
                }
            }

            if (trCTCItemChange(itemCTCv, CTC_V_Rate, FC_CTC_V_Rate))
            {
                LogLogic.LogChange(db.TransactionID, itemCTCv.TRCTCItemID, lockInfo.UserID, itemCTCv, i => TrackTRCTCLine(db, trYearID));
            }

            // The V sequence-2 item-level total takes the run's TotalRatio.
            TRCTCItem itemTotalRatio = itemsCTC.FilterItemLevelTotalItem(groupCTCv.CalculationGroupID, calculationItem100.CalculationItemID);
            decimal totalRatio = result.TotalRatio;
            decimal fcTotalRatio = fcResult.TotalRatio;

            if (trCTCItemChange(itemTotalRatio, totalRatio, fcTotalRatio))
            {
                LogLogic.LogChange(db.TransactionID, itemTotalRatio.TRCTCItemID, lockInfo.UserID, itemTotalRatio, i => TrackTRCTCLine(db, trYearID));
            }

            CalculationGroup groupCTCl = groupsCTC.FilterByCode("CTC_L");
            TRCTCItem totalItemCTCl = itemsCTC.FilterGroupLevelTotalItem(groupCTCl.CalculationGroupID);

            decimal lossTotal = 0.00M;
            decimal fcLossTotal = 0.00M;
            decimal newTotal = 0.00M;
            decimal newFCTotal = 0.00M;

            if (wasCreatedAfter2023 && thisCompany.IsCompanyDivision(taxPeriod))
            {
                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(groupCTCl.CalculationGroupID);
                foreach (TRCTCItem item in rowItems)
                {
                    decimal val = 0.00M;
                    decimal fcVal = 0.00M;

                    CompanyIncomeCategory ic = incomeCategories.FilterItem(item.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCi = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCi.CalculationGroupID, ic.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCRecognised = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCRecognised.CalculationGroupID, ic.CompanyIncomeCategoryID);

                    if (isDesignatedEntity)
                    {
                        val = itemCTCi.NewCalculationValue + itemCTCRecognised.NewCalculationValue;
                        fcVal = itemCTCi.NewFCCalculationValue + itemCTCRecognised.NewFCCalculationValue;
                        newTotal += val;
                        newFCTotal += fcVal;
                    }
                    else if (specialUser)
                    {
                        val = itemCTCi.NewCalculationValue;
                        fcVal = itemCTCi.NewFCCalculationValue;
                        newTotal += val;
                        newFCTotal += fcVal;
                    }
                    else
                    {
                        item.NewCalculationValue = item.NewFCCalculationValue = 0.00M;
                    }

                    if (trCTCItemChange(item, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                totalItemCTCl.NewCalculationValue = newTotal;
                totalItemCTCl.NewFCCalculationValue = newFCTotal;
            }
            else if (containsGoldMiningCics || containsIsolatedIncomeCategories)
            {
                // With gold or isolated categories, L is I − S. For example, I -300 and S -700
                // give 400.
                lossTotal = CTC_I_Total - CTC_S_Total;
                fcLossTotal = FC_CTC_I_Total - FC_CTC_S_Total;
                newTotal = lossTotal;
                newFCTotal = fcLossTotal;
            }
            else
            {
                lossTotal = CTC_I_Total - CTC_J_Total;
                fcLossTotal = FC_CTC_I_Total - FC_CTC_J_Total;

                if (CTC_J_Total < decimal.Zero)
                {
                    newTotal = lossTotal;
                }
                else
                {
                    newTotal = CTC_I_Total;
                }

                if (FC_CTC_J_Total < decimal.Zero)
                {
                    newFCTotal = fcLossTotal;
                }
                else
                {
                    newFCTotal = FC_CTC_I_Total;
                }
            }

            if (trCTCItemChange(totalItemCTCl, newTotal, newFCTotal))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCl.TRCTCItemID, lockInfo.UserID, totalItemCTCl, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_M_Total;
            decimal FC_CTC_M_Total;

            CalculationGroup groupCTCm = groupsCTC.FilterByCode("CTC_M");
            TRCTCItem totalItemCTCm = itemsCTC.FilterGroupLevelTotalItem(groupCTCm.CalculationGroupID);

            CTC_M_Total = 0.00M;
            FC_CTC_M_Total = 0.00M;

            // Each M total-column cell counts toward the M total. When its calculation item
            // matches the fixed rebate, it is first set to the K total cell × Percentage / 100;
            // for example, K 270,000 and 10 give 27,000.
            List<TRCTCItem> totalColumns = itemsCTC.FilterTotalColumnItems(groupCTCm.CalculationGroupID);
            foreach (TRCTCItem colItem in totalColumns)
            {
                // CalculationItemID.Value requires every M total-column cell to have a calculation
                // item. The K total cell is read as the K section left it.
                if (thisTRFixedRebate.CalculationItemID == colItem.CalculationItemID.Value)
                {
                    colItem.NewCalculationValue = item100CTCk.NewCalculationValue * thisTRFixedRebate.Percentage / 100;
                }

                value = colItem.NewCalculationValue;
                CTC_M_Total += value;

                // The FC value of every M cell is reconverted from its local value, including the
                // fixed rebate cell just set.
                fcValue = exchangeRate.AtAverageRate(value);
                FC_CTC_M_Total += fcValue;

                bool changed = trCTCItemChange(colItem, value, fcValue);

                if (changed)
                {
                    LogLogic.LogChange(db.TransactionID, colItem.TRCTCItemID, lockInfo.UserID, colItem, i => TrackTRCTCLine(db, trYearID));
                }
            }

            if (trCTCItemChange(totalItemCTCm, CTC_M_Total, FC_CTC_M_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCm.TRCTCItemID, lockInfo.UserID, totalItemCTCm, i => TrackTRCTCLine(db, trYearID));
            }

            decimal CTC_N_Total;
            decimal FC_CTC_N_Total;

            CalculationGroup groupCTCn = groupsCTC.FilterByCode("CTC_N");
            TRCTCItem totalItemCTCn100 = itemsCTC.FilterGroupLevelTotalItem(groupCTCn.CalculationGroupID);

            // CTC_N is K + M on both sides; only its total cell is written.
            CTC_N_Total = CTC_K_Total + CTC_M_Total;
            FC_CTC_N_Total = FC_CTC_K_Total + FC_CTC_M_Total;
            if (trCTCItemChange(totalItemCTCn100, CTC_N_Total, FC_CTC_N_Total))
            {
                LogLogic.LogChange(db.TransactionID, totalItemCTCn100.TRCTCItemID, lockInfo.UserID, totalItemCTCn100, i => TrackTRCTCLine(db, trYearID));
            }

            // For mining companies, CTC_P's input cells are reconverted and summed, and its
            // sequence-5 cells receive those sums. CalculateCapex then fills CTC_Q, CTC_R and the
            // sequence-6 and sequence-7 P cells, after which the P, Q and R totals are rebuilt.
            if (miningCompany)
            {
                List<CalculationItem> allCalculationItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);

                CalculationGroup calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC = groupsCTC.FilterByCode("CTC_P");
                TRCTCItem totalItem = itemsCTC.FilterGroupLevelTotalItem(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID);
                decimal CTC_P_Total = 0M;
                decimal FC_CTC_P_Total = 0M;

                rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItem.CalculationGroupID);

                foreach (TRCTCItem taxToBePaidColumnItem in rowItems)
                {
                    decimal incSubTotal;
                    decimal incFCSubTotal;

                    incSubTotal = 0M;
                    incFCSubTotal = 0M;

                    List<TRCTCItem> taxToBePaidColumnItems = itemsCTC.FilterIncomeCategoryColumnItems(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID,
                        taxToBePaidColumnItem.CompanyIncomeCategoryID);

                    foreach (TRCTCItem taxToBePaidCell in taxToBePaidColumnItems)
                    {
                        CalculationItem target = allCalculationItems.FilterItem(taxToBePaidCell.CalculationItemID);

                        // A cell counts when its calculation item has CreatedByUserID 0 or a
                        // Sequence of 4 or less. Other cells are neither summed nor rewritten in
                        // this loop.
                        if (target.CreatedByUserID == 0 || target.Sequence <= 4)
                        {
                            value = taxToBePaidCell.NewCalculationValue;

                            incSubTotal += value;
                            CTC_P_Total += value;

                            fcValue = exchangeRate.AtAverageRate(value);
                            incFCSubTotal += fcValue;

                            FC_CTC_P_Total += fcValue;

                            bool changed = trCTCItemChange(taxToBePaidCell, value, fcValue);

                            if (changed)
                            {
                                LogLogic.LogChange(db.TransactionID, taxToBePaidCell.TRCTCItemID,
                                                    lockInfo.UserID, taxToBePaidCell,
                                                    i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }
                        }
                    }

                    bool hasChanged = trCTCItemChange(taxToBePaidColumnItem, incSubTotal, incFCSubTotal);

                    if (hasChanged)
                    {
                        LogLogic.LogChange(db.TransactionID, taxToBePaidColumnItem.TRCTCItemID, lockInfo.UserID,
                            taxToBePaidColumnItem, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                if (trCTCItemChange(totalItem, CTC_P_Total, FC_CTC_P_Total))
                {
                    LogLogic.LogChange(db.TransactionID, totalItem.TRCTCItemID,
                                        lockInfo.UserID,
                                        totalItem,
                                        i => TrackTRCTCLine(db, trYearID));
                }

                // Sequence 5 of CTC_P receives each row's subtotal, rounded to decimalPlaces.
                // SingleOrDefault throws if the group has more than one sequence-5 item, and a
                // missing one leaves target100Cell null.
                var target100Cell = allCalculationItems.FilterByGroup(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 5);

                foreach (TRCTCItem taxToBePaidColumnItem in rowItems)
                {
                    TRCTCItem targetInputCell = itemsCTC.FilterDetailItem(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID,
                        target100Cell.CalculationItemID, taxToBePaidColumnItem.CompanyIncomeCategoryID);

                    value = Math.Round(taxToBePaidColumnItem.NewCalculationValue, decimalPlaces);
                    fcValue = Math.Round(taxToBePaidColumnItem.NewFCCalculationValue, decimalPlaces);

                    if (trCTCItemChange(targetInputCell, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, targetInputCell.TRCTCItemID,
                            lockInfo.UserID,
                            targetInputCell,
                            i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                    }
                }

                // The sequence-5 item-level total takes the P total cell's values as they stand
                // after the P total write above.
                TRCTCItem target100CTCp = itemsCTC.FilterItemLevelTotalItem(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID,
                                                                    target100Cell.CalculationItemID);

                value = Math.Round(totalItem.NewCalculationValue, decimalPlaces);
                fcValue = Math.Round(totalItem.NewFCCalculationValue, decimalPlaces);

                if (trCTCItemChange(target100CTCp, totalItem.NewCalculationValue, totalItem.NewFCCalculationValue))
                {
                    LogLogic.LogChange(db.TransactionID, target100CTCp.TRCTCItemID,
                        lockInfo.UserID,
                        target100CTCp,
                        i => TrackTRCTCLine(db, trYearID));
                }

                var capexCalcData = new CalculationLogic.CapexCalcData
                {
                    Company = thisCompany,
                    CalculationID = thisTRYear.TRYearID,
                    IncomeCategories = incomeCategories
                };

                foreach (CompanyIncomeCategory incomeCategory in incomeCategories)
                {
                    TRCTCItem itemCTCu = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCu.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCb = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCb.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCc = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCc.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCh = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCh.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    TRCTCItem itemCTCi = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCi.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);

                    capexCalcData.MiningIncome[incomeCategory.CompanyIncomeCategoryID] = itemCTCu.NewCalculationValue + itemCTCb.NewCalculationValue + itemCTCc.NewCalculationValue + itemCTCh.NewCalculationValue + itemCTCi.NewCalculationValue;
                    capexCalcData.FCMiningIncome[incomeCategory.CompanyIncomeCategoryID] = itemCTCu.NewFCCalculationValue + itemCTCb.NewFCCalculationValue + itemCTCc.NewFCCalculationValue + itemCTCh.NewFCCalculationValue + itemCTCi.NewFCCalculationValue;

                    TRCTCItem itemCTCp = itemsCTC.FilterGroupLevelIncomeCategoryItem(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                    capexCalcData.AvailableCapex[incomeCategory.CompanyIncomeCategoryID] = itemCTCp.NewCalculationValue;
                    capexCalcData.FCAvailableCapex[incomeCategory.CompanyIncomeCategoryID] = itemCTCp.NewFCCalculationValue;
                }

                // CalculateCapex receives the version argument 180 when the TR year passes the 180
                // check, and null otherwise.
                CalculationLogic.CapexData capexResult = CalculationLogic.CalculateCapex(
                    new List<CalculationLogic.CapexCalcData> { capexCalcData },
                    calculateTaxToBePaidua ? 180 : (int?)null);

                CalculationGroup groupCTCq = groupsCTC.FilterByCode("CTC_Q");
                CalculationGroup groupCTCr = groupsCTC.FilterByCode("CTC_R");

                foreach (CompanyIncomeCategory incomeCategory in incomeCategories)
                {
                    if (incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                    {
                        // Capex results are keyed by company name, a newline and the category
                        // description. Two mining categories with the same description therefore
                        // read the same result entry.
                        string capexKey = string.Format("{0}\n{1}", thisCompany.CompanyName, incomeCategory.CategoryDescription);

                        // Q's row gets the Section367E group value and its sequence-1 cell gets
                        // the Section367E item value. R's row and sequence-1 cell get the
                        // Section367F values the same way, all rounded to decimalPlaces.
                        TRCTCItem groupItemCTCq = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCq.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                        decimal capexVal = capexResult.Section367EGroupValue[capexKey];
                        decimal fcCapexVal = capexResult.FCSection367EGroupValue[capexKey];
                        capexVal = Math.Round(capexVal, decimalPlaces);
                        fcCapexVal = Math.Round(fcCapexVal, decimalPlaces);

                        if (trCTCItemChange(groupItemCTCq, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, groupItemCTCq.TRCTCItemID, lockInfo.UserID, groupItemCTCq, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }

                        CalculationItem calcItemCTCq = allCalculationItems.FilterByGroup(groupCTCq.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 1);
                        TRCTCItem detailItemCTCq = itemsCTC.FilterDetailItem(groupCTCq.CalculationGroupID, calcItemCTCq.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                        capexVal = Math.Round(capexResult.Section367EItemValue[capexKey], decimalPlaces);
                        fcCapexVal = Math.Round(capexResult.FCSection367EItemValue[capexKey], decimalPlaces);

                        if (trCTCItemChange(detailItemCTCq, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, detailItemCTCq.TRCTCItemID, lockInfo.UserID, detailItemCTCq, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }

                        TRCTCItem groupItemCTCr = itemsCTC.FilterGroupLevelIncomeCategoryItem(groupCTCr.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                        capexVal = Math.Round(capexResult.Section367FGroupValue[capexKey], decimalPlaces);
                        fcCapexVal = Math.Round(capexResult.FCSection367FGroupValue[capexKey], decimalPlaces);

                        if (trCTCItemChange(groupItemCTCr, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, groupItemCTCr.TRCTCItemID, lockInfo.UserID, groupItemCTCr, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }

                        CalculationItem calcItemCTCr = allCalculationItems.FilterByGroup(groupCTCr.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 1);
                        TRCTCItem detailItemCTCr = itemsCTC.FilterDetailItem(groupCTCr.CalculationGroupID, calcItemCTCr.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                        capexVal = Math.Round(capexResult.Section367FItemValue[capexKey], decimalPlaces);
                        fcCapexVal = Math.Round(capexResult.FCSection367FItemValue[capexKey], decimalPlaces);

                        if (trCTCItemChange(detailItemCTCr, capexVal, fcCapexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, detailItemCTCr.TRCTCItemID, lockInfo.UserID, detailItemCTCr, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }
                }

                // Sequences 6 and 7 of CTC_P take capex utilised and closing capex from the same
                // capex result, rounded to decimalPlaces.
                CalculationItem capexUtilisedItem = allCalculationItems.FilterByGroup(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 6);
                CalculationItem closingCapexItem = allCalculationItems.FilterByGroup(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 7);

                foreach (CompanyIncomeCategory incomeCategory in incomeCategories)
                {
                    if (incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                    {
                        string capexKey = string.Format("{0}\n{1}", thisCompany.CompanyName, incomeCategory.CategoryDescription);

                        TRCTCItem capexUtilisedCell = itemsCTC.FilterDetailItem(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID, capexUtilisedItem.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                        value = Math.Round(capexResult.CapexUtilised[capexKey], decimalPlaces);
                        fcValue = Math.Round(capexResult.FCCapexUtilised[capexKey], decimalPlaces);

                        if (trCTCItemChange(capexUtilisedCell, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, capexUtilisedCell.TRCTCItemID, lockInfo.UserID, capexUtilisedCell, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }

                        TRCTCItem closingCapexCell = itemsCTC.FilterDetailItem(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID, closingCapexItem.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                        value = Math.Round(capexResult.ClosingCapex[capexKey], decimalPlaces);
                        fcValue = Math.Round(capexResult.FCClosingCapex[capexKey], decimalPlaces);

                        if (trCTCItemChange(closingCapexCell, value, fcValue))
                        {
                            LogLogic.LogChange(db.TransactionID, closingCapexCell.TRCTCItemID, lockInfo.UserID, closingCapexCell, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }
                }

                // After the capex writes, the P total columns (when AllowSpecialIncome is set) and
                // the Q and R total columns are rebuilt from the item totals. These steps read the
                // cells just written, so they must stay after the capex loops.
                if (calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.AllowSpecialIncome)
                {
                    foreach (TRCTCItem totalCell in itemsCTC.FilterTotalColumnItems(totalItem.CalculationGroupID))
                    {
                        decimal val = itemsCTC.FilterItemLevelTotal(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID, totalCell.CalculationItemID);
                        decimal fcVal = itemsCTC.FilterItemLevelFCTotal(calculationGroupToFindTaxToBePaidOnRefinedGoldMiningIncomeInCTC.CalculationGroupID, totalCell.CalculationItemID);

                        if (trCTCItemChange(totalCell, val, fcVal))
                        {
                            LogLogic.LogChange(db.TransactionID, totalCell.TRCTCItemID, lockInfo.UserID, totalCell, i => TrackTRCTCLine(db, trYearID));
                        }
                    }
                }

                TRCTCItem totalItemCTCq = itemsCTC.FilterGroupLevelTotalItem(groupCTCq.CalculationGroupID);
                foreach (TRCTCItem totalCell in itemsCTC.FilterTotalColumnItems(totalItemCTCq.CalculationGroupID))
                {
                    decimal val = itemsCTC.FilterItemLevelTotal(groupCTCq.CalculationGroupID, totalCell.CalculationItemID);
                    decimal fcVal = itemsCTC.FilterItemLevelFCTotal(groupCTCq.CalculationGroupID, totalCell.CalculationItemID);

                    if (trCTCItemChange(totalCell, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, totalCell.TRCTCItemID, lockInfo.UserID, totalCell, i => TrackTRCTCLine(db, trYearID));
                    }
                }

                // The Q total comes from FilterGroupLevelTotal over the Q cells, not from a
                // running sum; R's total is built the same way below.
                decimal CTC_Q_Total = itemsCTC.FilterGroupLevelTotal(groupCTCq.CalculationGroupID);
                decimal FC_CTC_Q_Total = itemsCTC.FilterGroupLevelFCTotal(groupCTCq.CalculationGroupID);

                if (trCTCItemChange(totalItemCTCq, CTC_Q_Total, FC_CTC_Q_Total))
                {
                    LogLogic.LogChange(db.TransactionID, totalItemCTCq.TRCTCItemID, lockInfo.UserID, totalItemCTCq, i => TrackTRCTCLine(db, trYearID));
                }

                TRCTCItem totalItemCTCr = itemsCTC.FilterGroupLevelTotalItem(groupCTCr.CalculationGroupID);
                foreach (TRCTCItem totalCell in itemsCTC.FilterTotalColumnItems(totalItemCTCr.CalculationGroupID))
                {
                    decimal val = itemsCTC.FilterItemLevelTotal(groupCTCr.CalculationGroupID, totalCell.CalculationItemID);
                    decimal fcVal = itemsCTC.FilterItemLevelFCTotal(groupCTCr.CalculationGroupID, totalCell.CalculationItemID);

                    if (trCTCItemChange(totalCell, val, fcVal))
                    {
                        LogLogic.LogChange(db.TransactionID, totalCell.TRCTCItemID, lockInfo.UserID, totalCell, i => TrackTRCTCLine(db, trYearID));
                    }
                }

                decimal CTC_R_Total = itemsCTC.FilterGroupLevelTotal(groupCTCr.CalculationGroupID);
                decimal FC_CTC_R_Total = itemsCTC.FilterGroupLevelFCTotal(groupCTCr.CalculationGroupID);

                if (trCTCItemChange(totalItemCTCr, CTC_R_Total, FC_CTC_R_Total))
                {
                    LogLogic.LogChange(db.TransactionID, totalItemCTCr.TRCTCItemID, lockInfo.UserID, totalItemCTCr, i => TrackTRCTCLine(db, trYearID));
                }
            }
            else
            {
                // Non-mining companies have every column cell, row, allowed total-column cell and
                // total of CTC_P, CTC_Q and CTC_R set to zero.
                foreach (string groupCode in new[] { "CTC_P", "CTC_Q", "CTC_R" })
                {
                    CalculationGroup calculationGroupToFindTaxToBePaid = groupsCTC.FilterByCode(groupCode);
                    TRCTCItem totalItem = itemsCTC.FilterGroupLevelTotalItem(calculationGroupToFindTaxToBePaid.CalculationGroupID);
                    rowItems = itemsCTC.FilterGroupLevelIncomeCategoryRowItems(totalItem.CalculationGroupID);

                    foreach (TRCTCItem taxToBePaidColumnItem in rowItems)
                    {
                        List<TRCTCItem> taxToBePaidColumnItems = itemsCTC.FilterIncomeCategoryColumnItems(calculationGroupToFindTaxToBePaid.CalculationGroupID,
                            taxToBePaidColumnItem.CompanyIncomeCategoryID);

                        foreach (TRCTCItem taxToBePaidCell in taxToBePaidColumnItems)
                        {
                            if (trCTCItemChange(taxToBePaidCell, decimal.Zero, decimal.Zero))
                            {
                                LogLogic.LogChange(db.TransactionID, taxToBePaidCell.TRCTCItemID, lockInfo.UserID,
                                    taxToBePaidCell, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }
                        }

                        if (trCTCItemChange(taxToBePaidColumnItem, decimal.Zero, decimal.Zero))
                        {
                            LogLogic.LogChange(db.TransactionID, taxToBePaidColumnItem.TRCTCItemID,
                                lockInfo.UserID,
                                taxToBePaidColumnItem,
                                i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                        }
                    }

                    if (calculationGroupToFindTaxToBePaid.AllowSpecialIncome)
                    {
                        List<TRCTCItem> totalColumnCells = itemsCTC.FilterTotalColumnItems(totalItem.CalculationGroupID);
                        foreach (TRCTCItem totalCell in totalColumnCells)
                        {
                            if (trCTCItemChange(totalCell, decimal.Zero, decimal.Zero))
                            {
                                LogLogic.LogChange(db.TransactionID, totalCell.TRCTCItemID, lockInfo.UserID,
                                    totalCell, i => TrackTRCTCLine(db, trYearID, i.CompanyIncomeCategoryID));
                            }
                        }
                    }

                    if (trCTCItemChange(totalItem, decimal.Zero, decimal.Zero))
                    {
                        LogLogic.LogChange(db.TransactionID, totalItem.TRCTCItemID,
                           lockInfo.UserID,
                           totalItem,
                           i => TrackTRCTCLine(db, trYearID));
                    }
                }
            }

            // The cell changes of all sections are saved in this single call, after every section
            // has run.
            await db.SaveChangesAsync();

            // The TRCTC comment check runs only after the save.
            await CommentsLogic.CheckValueChange(db, thisTRYear.TRYearID, "TRCTC");

            // A refined change recalculates the TRRTC for the year after the CTC is saved. The
            // royalty branch of CTC_T read the RTC_J cells at the start, so this run used the
            // TRRTC as it stood before that recalculation.
            if (isRefined)
            {
                await CalculateTRRTC(db, trYearID, lockInfo);
            }
        }

        /// <summary>
        /// Loads (tracks) the year's CTC lines of one income category into the context, so the line
        /// whose change is being logged is saved with the rest of the calculation.
        /// </summary>
        private static List<TRCTCItem> TrackTRCTCLine(IRenveFenDbContext db, int trYearID, int? companyIncomeCategoryID)
        {
            // The filter runs against the context's TRCTCItem set, and ToList loads every matching
            // line on each call.
            return db.TRCTCItem.Where(x => x.TRYearID == trYearID && x.CompanyIncomeCategoryID == companyIncomeCategoryID).ToList();
        }

        /// <summary>Loads (tracks) all CTC lines of the year into the context.</summary>
        private static List<TRCTCItem> TrackTRCTCLine(IRenveFenDbContext db, int trYearID)
        {
            // The log calls for total cells use this overload; their lambdas ignore the line
            // passed in and load the whole year.
            return db.TRCTCItem.Where(x => x.TRYearID == trYearID).ToList();
        }
    }
}
