/*
 * Works out how much assessable loss brought forward a company may set off against profit. It
 * splits that allowance down through trades, mines and income categories, and writes the results
 * back to calculation items or lays them out in a spreadsheet breakdown. Data flows from a
 * database cache through GatherCalculationData into flat category records, which Calculate
 * arranges into a tree of company, trade, mine and category nodes. Each node computes its figures
 * on every read from its parent's figures, so the company allowance cascades downward lazily. The
 * write and reallocate methods then push chosen figures into CTC, tax-return or provisional items;
 * provisional runs keep an actual pass and a combined pass side by side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Spreadsheet;
using MoreLinq;
using Serilog;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Logic;
using static RenveFen.Logic.CalculationLogic;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic.Helpers
{
    /// <summary>
    /// Static entry points for calculating, writing back and laying out a breakdown. The nested
    /// data classes form the tree that carries every figure.
    /// </summary>
    public class AssessableLossLimitationCalculator
    {
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(AssessableLossLimitationCalculator));

        /// <summary>
        /// Default limitation percentage and minimum allowance. The Calculate and entry-point
        /// methods take the same 80 and 1,000,000 as literal defaults of their own, so changing
        /// these fields does not change those defaults.
        /// </summary>
        public static readonly decimal DEFAULT_ASSESSABLE_LOSS_LIMITATION_PERCENTAGE = 80m;
        public static readonly decimal DEFAULT_ASSESSABLE_LOSS_LIMITATION_ALLOWED_PROFIT = 1000000m;

        /// <summary>
        /// Trade keys. Records under MINING_TRADE_IDENTIFIER are grouped into mines inside a single
        /// mining trade. Every non-mining category built by GatherCalculationData gets
        /// GENERAL_TRADE_IDENTIFIER.
        /// </summary>
        public const string MINING_TRADE_IDENTIFIER = "Mining";
        public const string GOLD_MINING_TRADE_IDENTIFIER = "GoldMining";
        public const string GENERAL_TRADE_IDENTIFIER = "General";

        /// <summary>
        /// Trade key reported by the company node, which sits above every trade.
        /// </summary>
        public const string ALL_TRADE_IDENTIFIER = "All";

        /// <summary>
        /// Lets parent constructors set a child's private ParentData from outside
        /// AssessableLossLimitationItem. It is assigned in that class's static constructor, which
        /// has run once any child exists, so it is always set by the time a parent constructor
        /// calls it.
        /// </summary>
        private static Action<AssessableLossLimitationParentItem, AssessableLossLimitationItem> _setParentData;
        
        /// <summary>
        /// Splits the company's total assessable loss brought forward over income categories,
        /// writes each share into the category's CTC_I row of sequence 1, and saves once at the
        /// end. The total is split first over trades, then within each trade over its categories.
        /// When any trade is profitable, both splits are weighted by positive profit; otherwise
        /// each split is even. For provisional items and for designated entities, the portion
        /// already held elsewhere is subtracted before the share is written.
        /// </summary>
        public static void ReallocateEntityAssessableLossBroughtForward<TCalcItemType>(IRenveFenDbContext db, AssessableLossLimitationCompanyData assessableLossLimitationCompanyData, List<CalculationItem> calculationItems, List<TCalcItemType> ctCalculationItems, CalculationGroup CTC_I_Group, CTCDesignatedEntityData ctcDesignatedEntityData = null)
            where TCalcItemType : class, ICalcItemWithIncomeCategory
        {
            var logger = Log.ForContext<AssessableLossLimitationCalculator>();
            logger.Debug("Reallocating assessable loss brought forward... - CalcType is {calcType}", typeof(TCalcItemType));

            // Picks the setter for the concrete item type, so the same loop can write CTC,
            // tax-return or provisional values.
            var writeValue = GetWriteValueForCalculationType<TCalcItemType>();

            // Single throws unless the group has exactly one item of sequence 1. That item's id
            // selects the brought-forward rows among the typed items.
            var assessableLossBroughtForwardCalculationItem = calculationItems.FilterByGroup(CTC_I_Group.CalculationGroupID).Single(x => x.Sequence == 1);

            // All typed rows for that item: one per income category, plus the one without a
            // category.
            var ctcItems = ctCalculationItems.Where(x => x.CalculationGroupID == CTC_I_Group.CalculationGroupID && x.CalculationItemID == assessableLossBroughtForwardCalculationItem.CalculationItemID).Distinct().ToList();
            // Used only for logging the estimation type; First throws if no rows matched.
            var firstProvCTCItem = ctcItems.First() as ProvCTCItem;
            if (firstProvCTCItem != null)
            {
                logger.Debug("Provisional Calc Estimation Type: {ProvisionalCalcEstimationType}", firstProvCTCItem.ProvEstimationTypeID);
            }

            logger.Debug("Assessable loss brought forward items:");
            ctcItems.ForEach(x =>
                             {
                                 logger.Debug("Id: {id} IncomeCategoryId: {incomeCategoryId} Value: {calculationValue} ProvValue: {provCalculationValue}", x.CalculationIdentifierId, x.CompanyIncomeCategoryID, x.CalculationValue, (x as ProvCTCItem)?.ProvCalculationValue);
                             });

            // Select assessable loss written to the non apportionated calc item
            var nonApportionatedItem = ctcItems.Single(x => x.CompanyIncomeCategoryID == null);
            // A normal calc reads the total from the uncategorised row, using ProvCalculationValue
            // for provisional items and CalculationValue otherwise. A designated entity instead
            // takes the total already carried on the company data.
            var assessableLossBroughtForward =
                ctcDesignatedEntityData == null ?
                    /* Normal calc */
                    (nonApportionatedItem is ProvCTCItem ?
                         (nonApportionatedItem as ProvCTCItem).ProvCalculationValue :
                         nonApportionatedItem.CalculationValue)
                    /* Designated entity calc */
                    : assessableLossLimitationCompanyData.AssessableLossBroughtForward;
            logger.Debug("Total assessable loss brought forward: {assessableLossBroughtForward}", assessableLossBroughtForward);

            // Sum of positive trade profits only; it is the denominator of the trade split. Trades
            // at a loss add nothing.
            var totalProfit = assessableLossLimitationCompanyData.ConstituentTrades.Where(x => x.ProfitBeforeAssessableLossAndMiningCapitalRedemption > 0).Sum(x => x.ProfitBeforeAssessableLossAndMiningCapitalRedemption);
            logger.Debug("Total profit: {totalProfit}", totalProfit);

            // Chooses between the profit-weighted split and the even split. When this is true,
            // totalProfit is above zero, so the division on the next lines is defined.
            var oneTradeProfitable = assessableLossLimitationCompanyData.ConstituentTrades.Any(x => x.ProfitBeforeAssessableLossAndMiningCapitalRedemption > 0);
            logger.Debug("At least one trade profitable: {oneTradeProfitable}", oneTradeProfitable);
            foreach (var tradeData in assessableLossLimitationCompanyData.ConstituentTrades)
            {
                // A loss-making trade counts as zero profit, so it gets no share under the
                // weighted split.
                var tradeProfit = tradeData.ProfitBeforeAssessableLossAndMiningCapitalRedemption > 0 ? tradeData.ProfitBeforeAssessableLossAndMiningCapitalRedemption : 0;
                // Example: trades with profit 300 and 100 sharing a total of -1000 get -750 and
                // -250, and a trade at a loss gets 0. With no trade profitable, -1000 over two
                // trades gives -500 each. The trade count is at least one because the parent
                // constructor rejects an empty list.
                var tradeAssessableLoss = oneTradeProfitable ? tradeProfit > 0 ? tradeProfit / totalProfit * assessableLossBroughtForward : 0 : assessableLossBroughtForward / assessableLossLimitationCompanyData.ConstituentTrades.Count;

                IReadOnlyCollection<AssessableLossLimitationIncomeCategoryData> incomeCategoryDatas;
                // The mining trade holds mines, so its categories are the union of each mine's
                // categories. Other trades hold their categories directly.
                if (tradeData.TradeIdentifier == MINING_TRADE_IDENTIFIER)
                {
                    incomeCategoryDatas = tradeData.ConstituentItems.Cast<AssessableLossLimitationMineData>().SelectMany(x => x.ConstituentMiningIncomeCategories.Cast<AssessableLossLimitationIncomeCategoryData>()).ToList();
                }
                else
                {
                    incomeCategoryDatas = tradeData.ConstituentItems.Cast<AssessableLossLimitationIncomeCategoryData>().ToList();
                }

                // Positive category profit within this trade, the denominator of the category
                // split.
                var totalTradeProfitableIncomeCategories = incomeCategoryDatas.Where(x => x.ProfitBeforeAssessableLossAndMiningCapitalRedemption > 0).Sum(x => x.ProfitBeforeAssessableLossAndMiningCapitalRedemption);

                logger.Debug("Trade: {tradeIdentifier} Trade Profit: {tradeProfit} Trade Assessable Loss: {tradeAssessableLoss} Total Trade Profitable Income Categories: {totalTradeProfitableIncomeCategories}", tradeData.TradeIdentifier, tradeProfit, tradeAssessableLoss, totalTradeProfitableIncomeCategories);

                foreach (var incomeCategoryData in incomeCategoryDatas)
                {
                    var assessableLossBroughtForwardPerIncomeCategory = default(decimal);

                    // 3 step methodology

                    // Step 3b
                    if (oneTradeProfitable)
                    {
                        // This branch only runs for a positive profit, so the denominator is then
                        // above zero. Example: categories with profit 200 and 100 in a trade given
                        // -750 get -500 and -250. If the trade's own share is 0, every category
                        // share is 0 too.
                        if (incomeCategoryData.ProfitBeforeAssessableLossAndMiningCapitalRedemption > 0)
                        {
                            assessableLossBroughtForwardPerIncomeCategory = incomeCategoryData.ProfitBeforeAssessableLossAndMiningCapitalRedemption / totalTradeProfitableIncomeCategories * tradeAssessableLoss;
                            logger.Debug("Income category: {incomeCategoryName} Id: {incomeCategoryId} Assessable Loss Brought Forward (ProfitBeforeAssessableLossAndMiningCapitalRedemption / totalTradeProfitableIncomeCategories) * tradeAssessableLoss): ({ProfitBeforeAssessableLossAndMiningCapitalRedemption} / {totalTradeProfitableIncomeCategories}) * {tradeAssessableLoss} = {assessableLossBroughtForwardPerIncomeCategory}", incomeCategoryData.IncomeCategoryName, incomeCategoryData.IncomeCategoryId, incomeCategoryData.ProfitBeforeAssessableLossAndMiningCapitalRedemption, totalTradeProfitableIncomeCategories, tradeAssessableLoss, assessableLossBroughtForwardPerIncomeCategory);
                        }
                        else
                        {
                            assessableLossBroughtForwardPerIncomeCategory = default;
                            logger.Debug("Income category: {incomeCategoryName} Id: {incomeCategoryId} Assessable Loss Brought Forward (ProfitBeforeAssessableLossAndMiningCapitalRedemption <= 0): {assessableLossBroughtForwardPerIncomeCategory}", incomeCategoryData.IncomeCategoryName, incomeCategoryData.IncomeCategoryId, assessableLossBroughtForwardPerIncomeCategory);
                        }
                    }
                    else // Step 3b
                    {
                        // Even split inside the trade when no trade has a profit; e.g. -500 over
                        // four categories gives -125 each. The count is at least one because
                        // trades and mines reject empty child lists.
                        assessableLossBroughtForwardPerIncomeCategory = tradeAssessableLoss / incomeCategoryDatas.Count;
                        logger.Debug("Income category: {incomeCategoryName} Id: {incomeCategoryId} Assessable Loss Brought Forward (no trades profitable) (tradeAssessableLoss / incomeCategoryDatas.Count): {tradeAssessableLoss} / {incomeCatagoryDatasCount} = {assessableLossBroughtForwardPerIncomeCategory}", incomeCategoryData.IncomeCategoryName, incomeCategoryData.IncomeCategoryId, tradeAssessableLoss, incomeCategoryDatas.Count, assessableLossBroughtForwardPerIncomeCategory);
                    }

                    // Id -1 marks the placeholder category and maps to the uncategorised row, so a
                    // company without categories writes back to that row. Single throws if the
                    // category has no row or more than one.
                    var target = ctcItems.Single(x => x.CompanyIncomeCategoryID == (incomeCategoryData.IncomeCategoryId == -1 ? null : (int?) incomeCategoryData.IncomeCategoryId));
                    // On a provisional item, CalculationValue holds the actual portion. The
                    // provisional value written is therefore the share minus that portion.
                    if (target is ProvCTCItem)
                    {
                        assessableLossBroughtForwardPerIncomeCategory -= target.CalculationValue;
                        logger.Debug("Assessable Loss Brought Forward For ProvCalculationValue: {assessableLossBroughtForwardPerIncomeCategory}", assessableLossBroughtForwardPerIncomeCategory);
                    }
                    else if (ctcDesignatedEntityData != null)
                    {
                        // A designated entity maps each target category to a source category. It
                        // subtracts the brought-forward value that the combined CTC data holds for
                        // that source category, when there is one. Single throws if the mapping is
                        // missing or repeated.
                        var assessableLossIncomeCategoryData = ctcDesignatedEntityData.AssessableLossIncomeCategoryData.Single(x => x.TargetIncomeCategoryId == incomeCategoryData.IncomeCategoryId);

                        var assessableLossCompanyValue = CalculationLogic.GetValueFromCombinedCtcData(ctcDesignatedEntityData.CombinedCtcData.Item1, "CTC_I", 1, assessableLossIncomeCategoryData.SourceIncomeCategoryId);
                        if (assessableLossCompanyValue != null)
                        {
                            assessableLossBroughtForwardPerIncomeCategory -= assessableLossCompanyValue.Value;
                            logger.Debug("Assessable loss brought forward for designated entity income category: {assessableLossBroughtFowardPerIncomeCategory}", assessableLossBroughtForwardPerIncomeCategory);
                        }
                    }

                    // The setter writes the value to both the plain and FC field of the item type.
                    writeValue(target, assessableLossBroughtForwardPerIncomeCategory);
                }
            }

            // All rows are saved in one call after the loop, so an exception part way through
            // leaves nothing saved by this method.
            db.SaveChanges();

            logger.Debug("Completed Reallocation");
        }

        /// <summary>
        /// Builds the company tree from flat category records. Non-mining categories become one
        /// trade per trade key. All mining categories become a single mining trade with one mine
        /// node per mine number. Percentage, minimum allowance and label are stored on the company
        /// node, whose properties compute the figures when read. An empty input throws from the
        /// parent constructor, since a company needs at least one trade.
        /// </summary>
        public static AssessableLossLimitationCompanyData Calculate(IEnumerable<AssessableLossLimitationIncomeCategoryData> assessableLossLimitationIncomeCategoryDatas, decimal assessableLossLimitationPercentage = 80, decimal assessableLossLimitationMinimumAllowance = 1000000, string label = null, AssessableLossBroughtForwardInputMethod assessableLossBroughtForwardInputMethod = AssessableLossBroughtForwardInputMethod.Manual)
        {
            // The input may be a lazy iterator that re-reads the cache and builds new records on
            // each pass. Materialising it keeps one set of record objects across the filters
            // below, so the tree and the mining check agree.
            assessableLossLimitationIncomeCategoryDatas = assessableLossLimitationIncomeCategoryDatas.ToList();

            // Mining records are excluded here so they are not grouped as a plain trade.
            var tradeDatas = assessableLossLimitationIncomeCategoryDatas.Where(x => !(x is AssessableLossLimitationMiningIncomeCategoryData)).GroupBy(x => x.TradeIdentifier).Select(x => new AssessableLossLimitationTradeData(x)).ToList();

            // Only mining records carry the mining key, because their constructor always passes it
            // to the base.
            if (assessableLossLimitationIncomeCategoryDatas.Any(x => x.TradeIdentifier == MINING_TRADE_IDENTIFIER))
            {
                tradeDatas.Add(new AssessableLossLimitationTradeData(
                                   assessableLossLimitationIncomeCategoryDatas.Where(x => x is AssessableLossLimitationMiningIncomeCategoryData).Cast<AssessableLossLimitationMiningIncomeCategoryData>().GroupBy(x => x.MineNo).Select(x => new AssessableLossLimitationMineData(x))));
            }
            
            return new AssessableLossLimitationCompanyData(tradeDatas, assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance, label);
        }
        
        /// <summary>
        /// Wraps the single company in a list to reuse the multi-company layout.
        /// </summary>
        public static DevExpress.Spreadsheet.Workbook GetBreakdown(AssessableLossLimitationCompanyData companyData)
        {
            var workbook = GetBreakdown(new List<AssessableLossLimitationCompanyData> { companyData });

            return workbook;
        }

        /// <summary>
        /// Writes one worksheet per company: a title row, a header block, then three step sections.
        /// The header block holds trade, mine and category headings plus each category's inputs;
        /// the step sections cover trades, mines and categories. Trades run left to right from
        /// column C, each spanning one column per income category, and column B holds row totals.
        /// Rows are fixed offsets from B2, so this method, WriteIncomeCategories and
        /// WriteCalculationSection must keep matching offsets.
        /// </summary>
        public static DevExpress.Spreadsheet.Workbook GetBreakdown(IReadOnlyList<AssessableLossLimitationCompanyData> fullData)
        {
            var workbook = new DevExpress.Spreadsheet.Workbook();

            foreach (var data in fullData)
            {
                // The first company uses the default sheet while it is still empty, detected as a
                // used range of one cell. Later companies add a new sheet.
                var r = workbook.Worksheets[0].GetUsedRange();
                var worksheet = r.ColumnCount == 1 && r.RowCount == 1 ? workbook.Worksheets[0] : workbook.Worksheets.Add();

                var title = "Assessable Loss Limitation Breakdown";
                // A label is appended to the title and also names the sheet. Provisional results
                // carry labels such as Actual, so each result gets a distinct tab.
                if (!string.IsNullOrEmpty(data.Label))
                {
                    title += " - " + data.Label;
                    worksheet.Name = data.Label;
                }

                worksheet.Cells["A1"].Value = title;
                worksheet.Cells["A1"].Style = workbook.Styles[BuiltInStyleId.Heading1];
                
                var cell = worksheet.Cells["B2"];
                cell.Value = "Total";

                // With B2 as the anchor, zero-based rows are: trade headings on 1, mine headings
                // on 2, category headings on 3, and inputs on 4, 6 and 7. The step sections start
                // on 9, 20 and 31. Data columns start at index 2, column C.
                var trades = cell.ColumnIndex + 1;
                var totalRow = cell.RowIndex;
                var dataRow = totalRow + 1;
                var calcRow = dataRow + 1;
                var calcItemRow = calcRow + 6;
                
                // Changes the workbook's built-in Comma style so figures using it, such as
                // DoTotal's totals, show negatives in brackets.
                workbook.Styles[BuiltInStyleId.Comma].NumberFormat = "# ### ### ### ##0.00;(# ### ### ### ##0.00)";

                // Labels for the input rows; WriteIncomeCategories fills these with each
                // category's profit, allowed loss and brought-forward loss.
                worksheet.Columns["A"][calcRow + 1].Value = "Profit before assessable loss and mining capital redemption";
                worksheet.Columns["A"][calcRow + 1].Style = workbook.Styles[BuiltInStyleId.Heading4];
                
                worksheet.Columns["A"][calcRow + 3].Value = "Assessable loss allowed";
                worksheet.Columns["A"][calcRow + 3].Style = workbook.Styles[BuiltInStyleId.Heading4];

                worksheet.Columns["A"][calcRow + 4].Value = "Assessable loss brought forward";
                worksheet.Columns["A"][calcRow + 4].Style = workbook.Styles[BuiltInStyleId.Heading4];
                
                foreach (var tradeData in data.ConstituentTrades)
                {
                    var incomeCategoriesRow = calcItemRow;
                    // Columns the trade spans. For a plain trade, the first term counts its
                    // categories and the second counts nothing. For the mining trade, whose
                    // children are mines keyed as mining, the first term counts nothing and the
                    // second counts the categories of all its mines.
                    var incomeCategoriesCount = tradeData.ConstituentItems.Count(x => x.TradeIdentifier != MINING_TRADE_IDENTIFIER) + tradeData.ConstituentItems.Where(x => x.TradeIdentifier == MINING_TRADE_IDENTIFIER).Cast<AssessableLossLimitationMineData>().SelectMany(x => x.ConstituentItems).Count();
                    
                    // The trade heading is merged over the trade's columns on the trade row.
                    var tradeRange = worksheet.Range.FromLTRB(trades, totalRow, trades + incomeCategoriesCount - 1, totalRow);
                    tradeRange.Merge();

                    tradeRange.Style = worksheet.Workbook.Styles[BuiltInStyleId.Accent1];
                    tradeRange.Value = tradeData.TradeIdentifier;

                    // Step 1 figures are merged across the trade's columns. They sit at offsets 1,
                    // 2 and 4 to 9 from the section start, matching the labels from
                    // WriteCalculationSection.
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 1, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 1), tradeData.ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 2, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 2), tradeData.AssessableLossBroughtForward);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 4, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 4), tradeData.AssessableLossAllowedBasedOnItemProfit);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 5, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 5), tradeData.AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 6, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 6), tradeData.AssessableLossBroughtForwardRemaining);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 7, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 7), tradeData.RemainingAssessableLossAllowedToBeClaimed);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 8, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 8), tradeData.AssessableLossAllowed);
                    SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(trades, incomeCategoriesRow + 9, trades + incomeCategoriesCount - 1, incomeCategoriesRow + 9), tradeData.AssessableLossLimitation);

                    // The next trade starts in the column right after this one, with no gap
                    // column; e.g. a three-category trade in C to E puts the next trade at F.
                    trades += incomeCategoriesCount + 1 - 1;

                    // Moves from step 1 to step 2. Step 2 starts eleven rows later, and the extra
                    // one skips its heading, so offset 0 is now the 2a row and the mine offsets
                    // sit one lower than the trade ones.
                    incomeCategoriesRow += 11 + 1;

                    if (tradeData.TradeIdentifier == MINING_TRADE_IDENTIFIER)
                    {
                        // Mines are laid out left to right inside the mining trade's columns, each
                        // spanning its own categories.
                        var firstMineColumn = tradeRange.LeftColumnIndex;

                        foreach (AssessableLossLimitationMineData mineData in tradeData.ConstituentItems)
                        {
                            var count = mineData.ConstituentMiningIncomeCategories.Count;

                            // The mine heading goes on the row below the trade heading.
                            var mineRange = worksheet.Range.FromLTRB(firstMineColumn, dataRow, firstMineColumn + count - 1, dataRow);
                            mineRange.Merge();

                            mineRange.Style = workbook.Styles[BuiltInStyleId.Accent1_60percent];
                            mineRange.Value = $"Mine {mineData.MineNo}";
                            
                            // Step 2 figures for this mine, merged across the mine's columns.
                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow, firstMineColumn + count - 1, incomeCategoriesRow), mineData.ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses);

                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 1, firstMineColumn + count - 1, incomeCategoriesRow + 1), mineData.AssessableLossBroughtForward);

                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 3, firstMineColumn + count - 1, incomeCategoriesRow + 3), mineData.AssessableLossAllowedBasedOnItemProfit);
                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 4, firstMineColumn + count - 1, incomeCategoriesRow + 4), mineData.AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward);
                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 5, firstMineColumn + count - 1, incomeCategoriesRow + 5), mineData.AssessableLossBroughtForwardRemaining);
                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 6, firstMineColumn + count - 1, incomeCategoriesRow + 6), mineData.RemainingAssessableLossAllowedToBeClaimed);
                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 7, firstMineColumn + count - 1, incomeCategoriesRow + 7), mineData.AssessableLossAllowed);
                            SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(firstMineColumn, incomeCategoriesRow + 8, firstMineColumn + count - 1, incomeCategoriesRow + 8), mineData.AssessableLossLimitation);

                            firstMineColumn += count + 1 - 1;

                            // Writes this mine's category headings and step 3 figures.
                            // incomeCategoriesRow + 11 lands on the 3a row.
                            WriteIncomeCategories(mineData.ConstituentMiningIncomeCategories, calcRow, worksheet, incomeCategoriesRow + 11, mineRange.LeftColumnIndex);
                        }
                    }
                    else
                    {
                        // A plain trade has no mines, so the step 2 rows show N/A across its
                        // columns.
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow), "N/A");
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 1, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 1), "N/A");

                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 3, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 3), "N/A");
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 4, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 4), "N/A");
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 5, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 5), "N/A");
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 6, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 6), "N/A");
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 7, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 7), "N/A");
                        SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(tradeRange.LeftColumnIndex, incomeCategoriesRow + 8, tradeRange.LeftColumnIndex + incomeCategoriesCount - 1, incomeCategoriesRow + 8), "N/A");
                        
                        // The categories of a plain trade start at the trade's first column.
                        WriteIncomeCategories(tradeData.ConstituentItems.Cast<AssessableLossLimitationIncomeCategoryData>(), calcRow, worksheet, incomeCategoriesRow + 11, tradeRange.LeftColumnIndex);
                    }
                }

                // The title is merged across the full width only after every column is written,
                // since the width is read from the data range.
                var dataRange = worksheet.Range.FromLTRB(0, 0, worksheet.GetDataRange().RightColumnIndex, 0);
                dataRange.Merge();

                // Totals for the three input rows go into column B.
                DoTotal(calcRow + 1, worksheet);
                DoTotal(calcRow + 3, worksheet);
                DoTotal(calcRow + 4, worksheet);

                // Section labels and totals are written last so the sums cover every trade column.
                WriteCalculationSection(1, "trade", calcItemRow, worksheet);
                WriteCalculationSection(2, "mine", calcItemRow + 11, worksheet);
                WriteCalculationSection(3, "income category", calcItemRow + 22, worksheet);

                // Auto-fit runs after all content so widths and heights reflect the wrapped
                // headings.
                worksheet.Columns.AutoFit(worksheet.GetDataRange().LeftColumnIndex, worksheet.GetDataRange().RightColumnIndex);
                worksheet.Rows.AutoFit(worksheet.GetDataRange().TopRowIndex, worksheet.GetDataRange().BottomRowIndex);
            }

            return workbook;
        }

        /// <summary>
        /// Splits a heading into two lines at the first space at or after its middle, keeping
        /// wrapped category headings narrow. Example: "Assessable loss income" has length 22, so
        /// the search starts at index 11 and breaks at the space at 15, giving "Assessable loss"
        /// and "income". With no space from the middle onward, including for an empty string, the
        /// text is returned unchanged.
        /// </summary>
        private static string FindLineBreak(string text)
        {
            var half = text.Length / 2;

            var spaceIndex = text.IndexOf(" ", half, StringComparison.Ordinal);
            if (spaceIndex == -1)
            {
                return text;
            }

            return text.Substring(0, spaceIndex) + Environment.NewLine + text.Substring(spaceIndex + 1);
        }

        /// <summary>
        /// Puts the sum of the row, from column C to the right edge of the used data, into column
        /// B, formatted bold on a green fill with the Comma style. The right edge is read when this
        /// is called, so it must run after every column of the row is written.
        /// </summary>
        private static void DoTotal(int row, Worksheet worksheet)
        {
            var totalRange = worksheet.Range.FromLTRB(2, row, worksheet.GetDataRange().RightColumnIndex, row);

            var totalCell = worksheet.Rows[row][totalRange.LeftColumnIndex - 1];
            totalCell.Value = DevExpress.Spreadsheet.RangeExtensions.Sum(totalRange);
                
            totalCell.Style = worksheet.Workbook.Styles[BuiltInStyleId.Comma];

            var totalFormatting = totalCell.BeginUpdateFormatting();
            totalFormatting.Font.Bold = true;
            totalFormatting.Fill.BackgroundColor = Color.LawnGreen;
            totalCell.EndUpdateFormatting(totalFormatting);
        }

        /// <summary>
        /// Writes one column per category, starting at the given column. Each gets a wrapped
        /// heading on incomeCategoryRow, the inputs on the rows labelled in column A, and the step
        /// 3 figures from dataStartRow at the same offsets as the trade and mine sections. Callers
        /// pass calcRow as incomeCategoryRow, so the inputs land on calcRow + 1, + 3 and + 4.
        /// </summary>
        private static void WriteIncomeCategories(IEnumerable<AssessableLossLimitationIncomeCategoryData> incomeCategories, int incomeCategoryRow, Worksheet worksheet, int dataStartRow, int incomeCategoriesStartColumn)
        {
            var trade = 0;
            foreach (var incomeCategory in incomeCategories)
            {
                // trade counts columns from the start column, one per category.
                var incomeCategoryRange = worksheet.Range.FromLTRB(incomeCategoriesStartColumn + trade, incomeCategoryRow, incomeCategoriesStartColumn + trade, incomeCategoryRow);

                incomeCategoryRange.Style = worksheet.Workbook.Styles[BuiltInStyleId.Accent1_40percent];

                var incomeCategoryFormatting = incomeCategoryRange.BeginUpdateFormatting();
                incomeCategoryFormatting.Alignment.WrapText = true;
                incomeCategoryRange.EndUpdateFormatting(incomeCategoryFormatting);

                incomeCategoryRange.Value = FindLineBreak(incomeCategory.IncomeCategoryName);

                SpreadsheetExtensions.ValueWithFormat(worksheet.Rows[incomeCategoryRow + 1][incomeCategoryRange.LeftColumnIndex], incomeCategory.ProfitBeforeAssessableLossAndMiningCapitalRedemption);
                // The row labelled Assessable loss allowed gets the category's final allowance,
                // the same figure as step 3g.
                SpreadsheetExtensions.ValueWithFormat(worksheet.Rows[incomeCategoryRow + 3][incomeCategoryRange.LeftColumnIndex], incomeCategory.AssessableLossAllowed);
                SpreadsheetExtensions.ValueWithFormat(worksheet.Rows[incomeCategoryRow + 4][incomeCategoryRange.LeftColumnIndex], incomeCategory.AssessableLossBroughtForward);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow, incomeCategoryRange.LeftColumnIndex, dataStartRow), incomeCategory.ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 1, incomeCategoryRange.LeftColumnIndex, dataStartRow + 1), incomeCategory.AssessableLossBroughtForward);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 3, incomeCategoryRange.LeftColumnIndex, dataStartRow + 3), incomeCategory.AssessableLossAllowedBasedOnItemProfit);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 4, incomeCategoryRange.LeftColumnIndex, dataStartRow + 4), incomeCategory.AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 5, incomeCategoryRange.LeftColumnIndex, dataStartRow + 5), incomeCategory.AssessableLossBroughtForwardRemaining);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 6, incomeCategoryRange.LeftColumnIndex, dataStartRow + 6), incomeCategory.RemainingAssessableLossAllowedToBeClaimed);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 7, incomeCategoryRange.LeftColumnIndex, dataStartRow + 7), incomeCategory.AssessableLossAllowed);

                SpreadsheetExtensions.ValueWithFormatAndMerge(worksheet.Range.FromLTRB(incomeCategoryRange.LeftColumnIndex, dataStartRow + 8, incomeCategoryRange.LeftColumnIndex, dataStartRow + 8), incomeCategory.AssessableLossLimitation);

                trade++;
            }
        }

        /// <summary>
        /// Writes the labels for one step section: rows a to h at offsets 1, 2 and 4 to 9, with
        /// offset 3 left blank. It then totals every labelled row except f. The offsets match where
        /// GetBreakdown and WriteIncomeCategories place values, so all three must change together.
        /// </summary>
        private static void WriteCalculationSection(int stepNo, string itemName, int startRow, Worksheet worksheet)
        {
            worksheet.Columns["A"][startRow].Value 
                = $"Step {stepNo} - allocate based on {itemName} profit";
            worksheet.Columns["A"][startRow].Style 
                = worksheet.Workbook.Styles[BuiltInStyleId.Heading4];

            worksheet.Columns["A"][startRow + 1].Value 
                = $"Step {stepNo}a - determine the profit per {itemName} (excl loss making)";
            worksheet.Columns["A"][startRow + 2].Value 
                = $"Step {stepNo}b - determine the assessable loss available per {itemName}";
            
            worksheet.Columns["A"][startRow + 4].Value 
                = $"Step {stepNo}c - allocate the 'allowed loss' based on {itemName}";
            worksheet.Columns["A"][startRow + 5].Value 
                = $"Step {stepNo}d - allocate the minimum of {stepNo}b and {stepNo}c";
            worksheet.Columns["A"][startRow + 6].Value 
                = $"Step {stepNo}e - remaining loss";
            worksheet.Columns["A"][startRow + 7].Value 
                = $"Step {stepNo}f - determine and apportion the remaining assessable loss to be claimed";
            worksheet.Columns["A"][startRow + 8].Value 
                = $"Step {stepNo}g - the assessable loss allowed per {itemName}";
            worksheet.Columns["A"][startRow + 9].Value 
                = $"Step {stepNo}h - the assessable loss limited per {itemName}";
            
            DoTotal(startRow + 1, worksheet);
            DoTotal(startRow + 2, worksheet);
            DoTotal(startRow + 4, worksheet);
            DoTotal(startRow + 5, worksheet);
            DoTotal(startRow + 6, worksheet);
            DoTotal(startRow + 8, worksheet);
            DoTotal(startRow + 9, worksheet);
        }

        /// <summary>
        /// CTC and tax-return runs produce a single company result, taken with First.
        /// </summary>
        public static AssessableLossLimitationCompanyData CalculateCtc(IRenveFenDbContext db, int calcHeaderId,
            decimal assessableLossLimitationPercentage = 80,
            decimal assessableLossLimitationMinimumAllowance = 1000000) =>
            Calculate<CTCItem>(db, calcHeaderId, assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance).First();

        public static AssessableLossLimitationCompanyData CalculateTaxReturnCtc(IRenveFenDbContext db, int trYearId,
            decimal assessableLossLimitationPercentage = 80,
            decimal assessableLossLimitationMinimumAllowance = 1000000) => 
            Calculate<TRCTCItem>(db, trYearId, assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance).First();

        /// <summary>
        /// Returns two results: the actual figures first, then actual plus provisional figures,
        /// labelled by estimation type.
        /// </summary>
        public static IReadOnlyList<AssessableLossLimitationCompanyData> CalculateProvisional(IRenveFenDbContext db, int provHeaderId, int provisionalEstimationType,
            decimal assessableLossLimitationPercentage = 80,
            decimal assessableLossLimitationMinimumAllowance = 1000000) => Calculate<ProvCTCItem>(db, provHeaderId,
            assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance, provisionalEstimationType);

        /// <summary>
        /// Fetches the income categories for the identifier and a value reader matched to the item
        /// type: CalculationValue for CTC, NewCalculationValue for tax returns. A null item reads
        /// as zero. Provisional leaves the reader null because Calculate&lt;TCalcItemType&gt; sets
        /// its own for each pass, but it throws if no estimation type is given.
        /// </summary>
        private static Tuple<IReadOnlyList<CompanyIncomeCategory>, Func<ICalcItemWithIncomeCategory, decimal>> GetCalculationTypeSpecificItems<TCalcItemType>(IRenveFenDbContext db, int calculationIdentifierId, int? provisionalEstimationType)
            where TCalcItemType : ICalcItemWithIncomeCategory
        {
            var companyIncomeCategories = new List<CompanyIncomeCategory>();
            Func<ICalcItemWithIncomeCategory, decimal> getValue = null;

            if (typeof(TCalcItemType) == typeof(CTCItem))
            {
                companyIncomeCategories = db.SelectIncomeCategoriesByCalculation(calculationIdentifierId) ?? new List<CompanyIncomeCategory>();

                getValue = ctcItem => ctcItem?.CalculationValue ?? 0m;
            }
            else if (typeof(TCalcItemType) == typeof(ProvCTCItem))
            {
                companyIncomeCategories = db.SelectIncomeCategoriesByProvHeader(calculationIdentifierId) ?? new List<CompanyIncomeCategory>();

                if (!provisionalEstimationType.HasValue)
                {
                    throw new ArgumentNullException(nameof(provisionalEstimationType));
                }
            }
            else if (typeof(TCalcItemType) == typeof(TRCTCItem))
            {
                companyIncomeCategories = db.SelectIncomeCategoriesByTaxReturn(calculationIdentifierId) ?? new List<CompanyIncomeCategory>();

                getValue = ctcItem => (ctcItem as TRCTCItem)?.NewCalculationValue ?? 0m;
            }

            // With no categories, a single placeholder with id -1 stands for the whole company.
            // Downstream code maps -1 to a null category id, so lookups hit the uncategorised
            // items.
            if (!companyIncomeCategories.Any())
            {
                companyIncomeCategories = new List<CompanyIncomeCategory>
                {
                    new CompanyIncomeCategory
                    {
                        Active = true,
                        CompanyIncomeCategoryID = -1,
                        CategoryDescription = "Default"
                    }
                };
            }

            return new Tuple<IReadOnlyList<CompanyIncomeCategory>, Func<ICalcItemWithIncomeCategory, decimal>>(companyIncomeCategories, getValue);
        }

        /// <summary>
        /// Returns a setter that writes one value into both the plain and FC field of the type's
        /// own value pair. Any other type gets null.
        /// </summary>
        private static Action<ICalcItem, decimal> GetWriteValueForCalculationType<TCalcItemType>()
            where TCalcItemType : ICalcItem
        {
            Action<ICalcItem, decimal> writeValue = null;

            if (typeof(TCalcItemType) == typeof(CTCItem))
            {
                writeValue = (item, value) =>
                {
                    (item as CTCItem).CalculationValue =
                    (item as CTCItem).FCCalculationValue = value;
                };
            }
            else if (typeof(TCalcItemType) == typeof(ProvCTCItem))
            {
                writeValue = (item, value) =>
                {
                    (item as ProvCTCItem).ProvCalculationValue =
                    (item as ProvCTCItem).ProvFCCalculationValue = value;
                };
            }
            else if (typeof(TCalcItemType) == typeof(TRCTCItem))
            {
                writeValue = (item, value) =>
                {
                    (item as TRCTCItem).NewCalculationValue =
                    (item as TRCTCItem).NewFCCalculationValue = value;
                };
            }

            return writeValue;
        }

        /// <summary>
        /// Builds company trees from the cached items. CTC and tax-return runs give one result.
        /// Provisional runs give two: the first reads only CalculationValue and is labelled Actual;
        /// the second adds ProvCalculationValue to it. Example: a stored actual of 400 and a
        /// provisional 600 read as 400 in the first pass and 1000 in the second. Other item types
        /// give null.
        /// </summary>
        private static IReadOnlyList<AssessableLossLimitationCompanyData> Calculate<TCalcItemType>(IRenveFenDbContext db, int calculationIdentifierId, decimal assessableLossLimitationPercentage, decimal assessableLossLimitationMinimumAllowance, int? provisionalEstimationType = null)
            where TCalcItemType : ICalcItemWithIncomeCategory
        {
            var (companyIncomeCategories, getValue) = GetCalculationTypeSpecificItems<TCalcItemType>(db, calculationIdentifierId, provisionalEstimationType);

            IReadOnlyList<AssessableLossLimitationCompanyData> companyDatas;

            if (typeof(TCalcItemType) == typeof(CTCItem)
                || typeof(TCalcItemType) == typeof(TRCTCItem))
            {
                // One cache instance serves every lookup in this run.
                var incomeCategoryDatas = GatherCalculationData<TCalcItemType>(companyIncomeCategories, calculationIdentifierId, getValue, db.GetCacheForItem<TCalcItemType>());

                companyDatas = new List<AssessableLossLimitationCompanyData>
                {
                    Calculate(incomeCategoryDatas, assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance)
                }.AsReadOnly();
            }
            else if (typeof(TCalcItemType) == typeof(ProvCTCItem))
            {
                getValue = item => (item as ProvCTCItem)?.CalculationValue ?? 0m;

                var result = new List<AssessableLossLimitationCompanyData>();

                // The cache is scoped to the estimation type and shared by both passes.
                var cache = db.GetCacheForItem<TCalcItemType>(provisionalEstimationType);
                var actualAssessableLossLimitationCompanyData = Calculate(GatherCalculationData<TCalcItemType>(companyIncomeCategories, calculationIdentifierId, getValue, cache),
                    assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance, "Actual");

                result.Add(actualAssessableLossLimitationCompanyData);

                cache.Find(calculationIdentifierId, "CTC_I", "Assessable loss brought forward");

                getValue = item => ((item as ProvCTCItem)?.CalculationValue ?? 0m) + ((item as ProvCTCItem)?.ProvCalculationValue ?? 0m);

                var incomeCategoryDatas = GatherCalculationData<TCalcItemType>(companyIncomeCategories, calculationIdentifierId, getValue, cache);

                // Estimation type 1 labels the second pass Adjusted, 2 labels it Budget and or
                // Forecast, and any other value labels it Budget.
                var provValuesLabel = provisionalEstimationType == 1 ? "Adjusted" : provisionalEstimationType == 2 ? "Budget and or Forecast" : "Budget";

                var budgetAssessableLossLimitationCompanyData = Calculate(incomeCategoryDatas,
                    assessableLossLimitationPercentage, assessableLossLimitationMinimumAllowance, provValuesLabel);

                result.Add(budgetAssessableLossLimitationCompanyData);

                companyDatas = result.AsReadOnly();
            }
            else
            {
                companyDatas = null;
            }

            return companyDatas;
        }

        /// <summary>
        /// Lazily yields one record per company income category. Profit is the sum of the CTC_F,
        /// CTC_G and CTC_H items for the category, and brought-forward loss is the CTC_I item with
        /// that description. A category whose mine type is not non-mining and whose mine number is
        /// positive becomes a mining record for that mine; every other category falls under the
        /// General trade. Each enumeration repeats the cache lookups, which is why Calculate
        /// materialises the sequence.
        /// </summary>
        private static IEnumerable<AssessableLossLimitationIncomeCategoryData> GatherCalculationData<TCalcItemType>(IEnumerable<CompanyIncomeCategory> companyIncomeCategories, int calculationIdentifierId, Func<ICalcItemWithIncomeCategory, decimal> getValue, ICalcItemCache<TCalcItemType> calcItemCache)
            where TCalcItemType : ICalcItemWithIncomeCategory
        {
            foreach (var x in companyIncomeCategories)
            {
                // -1 marks the placeholder category and means the uncategorised items, looked up
                // with a null id.
                int? incomeCategoryId = x.CompanyIncomeCategoryID == -1 ? null : (int?) x.CompanyIncomeCategoryID;

                var profitBeforeAssessableLossAndMiningCapitalRedemption
                    = getValue(calcItemCache.Find(calculationIdentifierId, "CTC_F", null, incomeCategoryId))
                    + getValue(calcItemCache.Find(calculationIdentifierId, "CTC_G", null, incomeCategoryId))
                    + getValue(calcItemCache.Find(calculationIdentifierId, "CTC_H", null, incomeCategoryId));

                var assessableLossBroughtForward = getValue(calcItemCache.Find(calculationIdentifierId, "CTC_I", "Assessable loss brought forward", incomeCategoryId));

                AssessableLossLimitationIncomeCategoryData data;

                if (x.MineTypeID != MineTypeEnum.NonMining && x.MineNumber > 0)
                {
                    data = new AssessableLossLimitationMiningIncomeCategoryData(x.CompanyIncomeCategoryID, x.CategoryDescription, x.MineNumber, profitBeforeAssessableLossAndMiningCapitalRedemption, assessableLossBroughtForward);
                }
                else
                {
                    data = new AssessableLossLimitationIncomeCategoryData(x.CompanyIncomeCategoryID, x.CategoryDescription, GENERAL_TRADE_IDENTIFIER, profitBeforeAssessableLossAndMiningCapitalRedemption, assessableLossBroughtForward);
                }

                yield return data;
            }
        }

        /// <summary>
        /// Writes a single CTC result back to the header's items.
        /// </summary>
        public static void WriteValuesToCtc(IRenveFenDbContext db, int calcHeaderId, AssessableLossLimitationCompanyData companyData)
        {
            WriteValuesToItems<CTCItem>(db, calcHeaderId, new [] {companyData});
        }
        
        public static void WriteValuesToTaxReturnCtc(IRenveFenDbContext db, int trYearId, AssessableLossLimitationCompanyData companyData)
        {
            WriteValuesToItems<TRCTCItem>(db, trYearId, new[] { companyData });
        }

        /// <summary>
        /// Expects the list from CalculateProvisional: actual first, combined last.
        /// </summary>
        public static void WriteValuesToProvisional(IRenveFenDbContext db, int provHeaderId, int provisionalEstimateType, IReadOnlyList<AssessableLossLimitationCompanyData> companyData,
            AssessableLossBroughtForwardInputMethod assessableLossBroughtForwardInputMethod)
        {
            WriteValuesToItems<ProvCTCItem>(db, provHeaderId, companyData, provisionalEstimateType, assessableLossBroughtForwardInputMethod);
        }

        /// <summary>
        /// Writes each category's allowed and limited figures into its CTC_I rows. When
        /// apportioning, it then writes company totals into the uncategorised CTC_I rows. For
        /// provisional items, the provisional fields get the combined figure minus the actual one,
        /// and CalculationValue and FCCalculationValue get the actual figure, so the two add up to
        /// the combined result. Example: actual allowed -400 and combined -1000 write -600 as
        /// provisional and -400 as actual.
        /// </summary>
        private static void WriteValuesToItems<TCalcItemType>(IRenveFenDbContext db, int calculationIdentifierId, IReadOnlyList<AssessableLossLimitationCompanyData> companyData, int? provisionalEstimationType = null,
            AssessableLossBroughtForwardInputMethod assessableLossBroughtForwardInputMethod = AssessableLossBroughtForwardInputMethod.Manual)
            where TCalcItemType : ICalcItemWithIncomeCategory
        {
            var writeValue = GetWriteValueForCalculationType<TCalcItemType>();

            ICalcItemCache<TCalcItemType> cache = null;
            AssessableLossLimitationCompanyData rootData = null;
            // Apportioning writes company totals to the uncategorised rows. It is turned off when
            // the only category is the -1 placeholder, because the loop below already writes that
            // category's values to those same rows.
            var apportionate = true;
            
            if (typeof(TCalcItemType) == typeof(CTCItem))
            {
                cache = db.GetCacheForItem<TCalcItemType>();
                rootData = companyData.First();

                if (rootData.AllIncomeCategories.Count == 1 && rootData.AllIncomeCategories.First().IncomeCategoryId == -1)
                {
                    apportionate = false;
                }
            }
            else if (typeof(TCalcItemType) == typeof(ProvCTCItem))
            {
                cache = db.GetCacheForItem<TCalcItemType>(provisionalEstimationType);
                // Provisional writes from the combined result, the last in the list.
                rootData = companyData.Last();

                // Provisional totals are apportioned only when brought-forward loss is entered
                // manually.
                apportionate = assessableLossBroughtForwardInputMethod == AssessableLossBroughtForwardInputMethod.Manual;

                if (rootData.AllIncomeCategories.Count == 1 && rootData.AllIncomeCategories.First().IncomeCategoryId == -1)
                {
                    apportionate = false;
                }
            }
            else if (typeof(TCalcItemType) == typeof(TRCTCItem))
            {
                cache = db.GetCacheForItem<TCalcItemType>();
                rootData = companyData.First();

                if (rootData.AllIncomeCategories.Count == 1 && rootData.AllIncomeCategories.First().IncomeCategoryId == -1)
                {
                    apportionate = false;
                }
            }

            foreach (var incomeCategoryData in rootData.AllIncomeCategories)
            {
                // The same category in the first result. For CTC and tax returns that is the root
                // data itself; for provisional it is the actual pass, whose figures are subtracted
                // and also written as the actual values.
                var calculationData = companyData.First().AllIncomeCategories.Single(x => x.IncomeCategoryId == incomeCategoryData.IncomeCategoryId);

                var assessableLossAllowed
                    = typeof(TCalcItemType) != typeof(ProvCTCItem)
                    ? incomeCategoryData.AssessableLossAllowed.Value
                    : incomeCategoryData.AssessableLossAllowed.Value - calculationData.AssessableLossAllowed.Value;

                var assessableLossLimitation
                    = typeof(TCalcItemType) != typeof(ProvCTCItem)
                    ? incomeCategoryData.AssessableLossLimitation.Value
                    : incomeCategoryData.AssessableLossLimitation.Value - calculationData.AssessableLossLimitation.Value;

                int? incomeCategoryId = incomeCategoryData.IncomeCategoryId == -1 ? null : (int?) incomeCategoryData.IncomeCategoryId;

                // A null description selects the allowed row and the next lookup's description
                // selects the limited row. A row that is not found is skipped.
                var assessableLossAllowedTarget = cache.Find(calculationIdentifierId, "CTC_I", null, incomeCategoryId);
                if (assessableLossAllowedTarget != null) writeValue(assessableLossAllowedTarget, assessableLossAllowed);

                var assessableLossLimitedTarget = cache.Find(calculationIdentifierId, "CTC_I", "Assessable loss limited", incomeCategoryId);
                if (assessableLossLimitedTarget != null) writeValue(assessableLossLimitedTarget, assessableLossLimitation);

                if (typeof(TCalcItemType) == typeof(ProvCTCItem))
                {
                    if (assessableLossAllowedTarget != null)
                    {
                        var provTarget = (assessableLossAllowedTarget as ProvCTCItem);

                        // The chained assignment puts the actual figure into both CalculationValue
                        // and FCCalculationValue.
                        assessableLossAllowedTarget.CalculationValue = provTarget.FCCalculationValue = calculationData.AssessableLossAllowed.Value;
                    }
                    
                    if (assessableLossLimitedTarget != null)
                    {
                        var provTarget = (assessableLossLimitedTarget as ProvCTCItem);

                        provTarget.CalculationValue = provTarget.FCCalculationValue = calculationData.AssessableLossLimitation.Value;
                    }
                }
            }

            if (apportionate)
            {
                // Company totals from the last result go through the same setter to the
                // uncategorised rows; a null limitation is written as zero.
                writeValue(cache.Find(calculationIdentifierId, "CTC_I", null), companyData.Last().AssessableLossAllowed);

                writeValue(cache.Find(calculationIdentifierId, "CTC_I", "Assessable loss brought forward"), companyData.Last().AssessableLossBroughtForward);

                writeValue(cache.Find(calculationIdentifierId, "CTC_I", "Assessable loss Limited"), companyData.Last().AssessableLossLimitation.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Leaf node: one income category whose profit and brought-forward loss are fixed in the
        /// constructor. Every other figure comes from the base class through the parent.
        /// </summary>
        public class AssessableLossLimitationIncomeCategoryData : AssessableLossLimitationItem
        {
            public int IncomeCategoryId { get; }

            public string IncomeCategoryName { get; }

            public override string TradeIdentifier { get; }

            public override decimal ProfitBeforeAssessableLossAndMiningCapitalRedemption { get; }

            private decimal _assessableLossBroughtForward;

            public override decimal AssessableLossBroughtForward => _assessableLossBroughtForward;

            public AssessableLossLimitationIncomeCategoryData(int incomeCategoryId, string incomeCategoryName, string tradeIdentifier, decimal profitBeforeAssessableLossAndMiningCapitalRedemption, decimal assessableLossBroughtForward)
            {
                if (string.IsNullOrWhiteSpace(tradeIdentifier))
                {
                    throw new ArgumentException(@"Value cannot be null or whitespace.", nameof(tradeIdentifier));
                }

                // Zero is rejected while -1 is allowed, since -1 is the placeholder for a company
                // with no categories.
                if (incomeCategoryId == 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(incomeCategoryId));
                }

                IncomeCategoryId = incomeCategoryId;
                IncomeCategoryName = incomeCategoryName;
                TradeIdentifier = tradeIdentifier;

                ProfitBeforeAssessableLossAndMiningCapitalRedemption = profitBeforeAssessableLossAndMiningCapitalRedemption;

                _assessableLossBroughtForward = assessableLossBroughtForward;
            }
        }

        /// <summary>
        /// A category that belongs to a mine. It always takes the mining trade key, which is how
        /// Calculate tells mining records apart.
        /// </summary>
        public class AssessableLossLimitationMiningIncomeCategoryData : AssessableLossLimitationIncomeCategoryData
        {
            public int MineNo { get; }

            public AssessableLossLimitationMiningIncomeCategoryData(int incomeCategoryId, string incomeCategoryName, int mineNo, decimal profitBeforeAssessableLossAndMiningCapitalRedemption, decimal assessableLossBroughtForward) 
                : base(incomeCategoryId, incomeCategoryName, MINING_TRADE_IDENTIFIER, profitBeforeAssessableLossAndMiningCapitalRedemption, assessableLossBroughtForward)
            {
                MineNo = mineNo;
            }
        }

        /// <summary>
        /// Inner node whose profit and brought-forward loss are the sums of its children. The
        /// constructor copies the children into a read-only list, rejects null or empty input, and
        /// points each child's ParentData at this node. That link lets each child read its parent's
        /// allowance when computing its own share.
        /// </summary>
        public abstract class AssessableLossLimitationParentItem : AssessableLossLimitationItem
        {
            public IReadOnlyCollection<AssessableLossLimitationItem> ConstituentItems { get; }

            public override decimal ProfitBeforeAssessableLossAndMiningCapitalRedemption
                => ConstituentItems.Sum(x => x.ProfitBeforeAssessableLossAndMiningCapitalRedemption);

            public override decimal AssessableLossBroughtForward
                => ConstituentItems.Sum(x => x.AssessableLossBroughtForward);

            public override decimal ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses
                => ProfitBeforeAssessableLossAndMiningCapitalRedemption < 0 ? 0 : ProfitBeforeAssessableLossAndMiningCapitalRedemption;

            /// <summary>
            /// The part of this node's allowance left after each child took its profit share capped
            /// by its own brought-forward loss; RemainingAssessableLossAllowedToBeClaimed hands it
            /// out in a second round. Example: an allowance of -1000 with capped shares -600 and
            /// -300 leaves -100.
            /// </summary>
            public decimal? AssessableLossAllowedRemaining =>
                AssessableLossAllowed - ConstituentItems.Sum(x =>
                    x.AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward);

            protected AssessableLossLimitationParentItem(IEnumerable<AssessableLossLimitationItem> constituentItems)
            {
                if (constituentItems == null)
                {
                    throw new ArgumentNullException(nameof(constituentItems));
                }

                ConstituentItems = constituentItems.ToList().AsReadOnly();

                if (ConstituentItems.Count < 1)
                {
                    throw new ArgumentException("Cannot have empty collection.");
                }

                foreach (var child in ConstituentItems)
                {
                    _setParentData(this, child);
                }
            }
        }

        /// <summary>
        /// One trade's categories, or for the mining trade its mines. All children must share one
        /// trade key, which becomes the trade's key.
        /// </summary>
        public class AssessableLossLimitationTradeData : AssessableLossLimitationParentItem
        {
            private AssessableLossLimitationCompanyData ParentCompanyData { get; set; }

            public override string TradeIdentifier => ConstituentItems.First().TradeIdentifier;

            public AssessableLossLimitationTradeData(IEnumerable<AssessableLossLimitationItem> constituentItems) : base(constituentItems)
            {
                if (ConstituentItems.GroupBy(x => x.TradeIdentifier).Count() > 1)
                {
                    throw new ArgumentException("Cannot mix trade designations.");
                }

                foreach (var child in ConstituentItems)
                {
                    _setParentData(this, child);
                }
            }
        }

        /// <summary>
        /// The mining categories of one mine number. The constructor rejects mixed numbers, and
        /// MineNo is read from the first category.
        /// </summary>
        public class AssessableLossLimitationMineData : AssessableLossLimitationParentItem
        {
            public AssessableLossLimitationMineData(IEnumerable<AssessableLossLimitationMiningIncomeCategoryData> constituentMiningIncomeCategories) : base(constituentMiningIncomeCategories)
            {
                if (ConstituentMiningIncomeCategories.GroupBy(x => x.MineNo).Count() > 1)
                {
                    throw new ArgumentException("Cannot mix mine no's.");
                }
            }

            /// <summary>
            /// Casts the children into a new list on each read.
            /// </summary>
            public IReadOnlyCollection<AssessableLossLimitationMiningIncomeCategoryData> ConstituentMiningIncomeCategories => ConstituentItems.Cast<AssessableLossLimitationMiningIncomeCategoryData>().ToList().AsReadOnly();

            public int MineNo => ConstituentMiningIncomeCategories.First().MineNo;

            public override string TradeIdentifier => MINING_TRADE_IDENTIFIER;
        }

        /// <summary>
        /// Root node: holds the trades plus the limitation percentage, minimum allowance and label.
        /// It has no parent, so its allowance is computed directly from its totals, and every lower
        /// figure derives from it.
        /// </summary>
        public class AssessableLossLimitationCompanyData : AssessableLossLimitationParentItem
        {
            public decimal AssessableLossLimitationPercentage { get; }

            public decimal AssessableLossLimitationMinimumAllowance { get; }

            public string Label { get; }

            public AssessableLossLimitationCompanyData(IEnumerable<AssessableLossLimitationTradeData> constituentItems, decimal assessableLossLimitationPercentage, decimal assessableLossLimitationMinimumAllowance, string label = null) : base(constituentItems)
            {
                AssessableLossLimitationPercentage = assessableLossLimitationPercentage;
                AssessableLossLimitationMinimumAllowance = assessableLossLimitationMinimumAllowance;
                Label = label;
            }

            /// <summary>
            /// Flattens the categories in trade order, expanding the mining trade through its
            /// mines. WriteValuesToItems walks this list.
            /// </summary>
            public IReadOnlyCollection<AssessableLossLimitationIncomeCategoryData> AllIncomeCategories
            {
                get
                {
                    var result = new List<AssessableLossLimitationIncomeCategoryData>();

                    foreach (AssessableLossLimitationTradeData constituentTrade in ConstituentTrades)
                    {
                        result.AddRange(constituentTrade.TradeIdentifier == MINING_TRADE_IDENTIFIER ? constituentTrade.ConstituentItems.Cast<AssessableLossLimitationMineData>().SelectMany(x => x.ConstituentMiningIncomeCategories) : constituentTrade.ConstituentItems.Cast<AssessableLossLimitationIncomeCategoryData>());
                    }

                    return result.AsReadOnly();
                }
            }

            public override string TradeIdentifier => ALL_TRADE_IDENTIFIER;

            /// <summary>
            /// Example: profit 3,000,000 at 80 gives 2,400,000.
            /// </summary>
            public decimal MaximumLossAllowedBasedOnLimitationPercentage => ProfitBeforeAssessableLossAndMiningCapitalRedemption * (AssessableLossLimitationPercentage / 100);

            public IReadOnlyCollection<AssessableLossLimitationTradeData> ConstituentTrades => ConstituentItems.Cast<AssessableLossLimitationTradeData>().ToList().AsReadOnly();
            
            /// <summary>
            /// Company allowance, returned as a negative amount. A negative percentage returns the
            /// full brought-forward loss, and an overall loss allows nothing. This member hides the
            /// base one, and the base forwards to it by type check, so reads through a base
            /// reference also land here.
            /// </summary>
            public decimal AssessableLossAllowed
            {
                get
                {
                    if (AssessableLossLimitationPercentage < 0)
                    {
                        return AssessableLossBroughtForward;
                    }

                    if (ProfitBeforeAssessableLossAndMiningCapitalRedemption < 0)
                    {
                        return 0;
                    }

                    var absoluteAssessableLossBroughtForward = Math.Abs(AssessableLossBroughtForward);

                    // A loss within the minimum allowance is allowed in full; a larger one up to
                    // the greater of the minimum and the percentage of profit, never above the
                    // loss or the profit. Example with 1,000,000 and 80%: a loss of 5,000,000 on
                    // profit 3,000,000 gives max(1,000,000, 2,400,000) = 2,400,000, which survives
                    // both caps, so -2,400,000. A loss of 800,000 gives -800,000 when profit is at
                    // least that.
                    var maximumAssessableLossAllowed
                        = absoluteAssessableLossBroughtForward > AssessableLossLimitationMinimumAllowance
                            ? Math.Max(AssessableLossLimitationMinimumAllowance, MaximumLossAllowedBasedOnLimitationPercentage)
                            : absoluteAssessableLossBroughtForward;

                    maximumAssessableLossAllowed = Math.Min(absoluteAssessableLossBroughtForward, maximumAssessableLossAllowed);

                    return Math.Min(maximumAssessableLossAllowed, ProfitBeforeAssessableLossAndMiningCapitalRedemption) * -1;
                }
            }
        }

        /// <summary>
        /// Base of every node. Its figures run the split: a share of the parent's allowance by
        /// positive profit, capped by the node's own brought-forward loss. To that is added a share
        /// of what the parent has left, in proportion to the node's remaining brought-forward loss.
        /// Every property is recomputed on each read by walking up to the parent; nothing is
        /// cached.
        /// </summary>
        public abstract class AssessableLossLimitationItem
        {
            public abstract string TradeIdentifier { get; }

            public abstract decimal ProfitBeforeAssessableLossAndMiningCapitalRedemption { get; }

            public abstract decimal AssessableLossBroughtForward { get; }

            public virtual decimal ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses => ProfitBeforeAssessableLossAndMiningCapitalRedemption < 0 ? 0 : ProfitBeforeAssessableLossAndMiningCapitalRedemption;

            private AssessableLossLimitationParentItem ParentData { get; set; }
            
            /// <summary>
            /// Example: a parent allowance of -1000 over children with profit 600 and 400 gives
            /// -600 and -400. A loss-making child counts as zero profit. When no child has profit
            /// the result is 0, and a node with no parent, the company, gets null.
            /// </summary>
            public decimal? AssessableLossAllowedBasedOnItemProfit
            {
                get
                {
                    if (ParentData == null)
                    {
                        return null;
                    }

                    var totalProfit = default(decimal);
                    foreach (var item in ParentData.ConstituentItems)
                    {
                        totalProfit += item.ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses;
                    }

                    if (totalProfit == 0)
                    {
                        return 0;
                    }

                    var profitRatio = ProfitBeforeAssessableLossAndMiningCapitalRedemptionExcludingLosses / totalProfit;

                    var parentAssessableLossAllowed = ParentData.AssessableLossAllowed;

                    return profitRatio * parentAssessableLossAllowed;
                }
            }
            
            /// <summary>
            /// With losses held as negative figures, taking the maximum keeps the amount nearer
            /// zero. A child offered -400 but with only -300 brought forward keeps -300.
            /// </summary>
            public decimal? AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward =>
                MathExtensions.Max(AssessableLossAllowedBasedOnItemProfit, AssessableLossBroughtForward);
            
            /// <summary>
            /// Example: -700 brought forward with -600 taken leaves -100.
            /// </summary>
            public decimal? AssessableLossBroughtForwardRemaining =>
                AssessableLossBroughtForward - AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward;
            
            /// <summary>
            /// Second round: the parent's unassigned allowance is split over its children by their
            /// remaining brought-forward loss. Example: -100 left and remainders of -100 and 0 give
            /// -100 and 0. When either total is zero it returns 0 instead of dividing.
            /// </summary>
            public decimal? RemainingAssessableLossAllowedToBeClaimed
            {
                get
                {
                    if (ParentData?.ConstituentItems == null)
                    {
                        return null;
                    }

                    var availableAssessableLoss = ParentData.AssessableLossAllowedRemaining;

                    if (availableAssessableLoss == 0)
                    {
                        return 0;
                    }

                    var assessableLossBroughtForwardTotal = ParentData.ConstituentItems.Sum(x => x.AssessableLossBroughtForwardRemaining);

                    if (assessableLossBroughtForwardTotal == 0)
                    {
                        return 0;
                    }

                    var assessableLossBroughtForwardRatio = AssessableLossBroughtForwardRemaining / assessableLossBroughtForwardTotal;

                    return assessableLossBroughtForwardRatio * ParentData.AssessableLossAllowedRemaining;
                }
            }
            
            /// <summary>
            /// A node's final allowance is its capped profit share plus its second-round share.
            /// Continuing the example, -600 + -100 = -700 and -300 + 0 = -300, together the
            /// parent's -1000. The type check routes the company node to its own formula, which
            /// hides this member.
            /// </summary>
            public virtual decimal? AssessableLossAllowed
            {
                get
                {
                    if (this is AssessableLossLimitationCompanyData data)
                    {
                        return data.AssessableLossAllowed;
                    }

                    return RemainingAssessableLossAllowedToBeClaimed + AssessableLossAllowedBasedOnItemProfitCappedByAssessableLossBroughtForward;
                }
            }
            
            /// <summary>
            /// The portion of brought-forward loss that is not allowed. Example: -5,000,000 brought
            /// forward and -2,400,000 allowed give 2,600,000.
            /// </summary>
            public decimal? AssessableLossLimitation => -AssessableLossBroughtForward + AssessableLossAllowed;

            protected AssessableLossLimitationItem()
            {
                
            }

            /// <summary>
            /// Runs before any node is created, so _setParentData is ready for every parent
            /// constructor.
            /// </summary>
            static AssessableLossLimitationItem()
            {
                _setParentData = (parent, item) => item.ParentData = parent;
            }

            private bool HasParentData => ParentData != null;
        }
    }
}
