using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class CalculationEngineTests
    {
        // New calculation: the header joins type, company, period and state, stamped with the user, and its
        // state history starts with a row that has no previous state.
        [Fact]
        public void CreateCalcHeaderAddsTheHeaderAndItsFirstStateHistoryRow()
        {
            var db = new FakeRenveFenDbContext();

            // CreateHelper is internal to the logic; its callers (company set-up, new calculations) reach it so.
            var create = typeof(CalculationLogic).Assembly.GetType("RenveFen.Logic.CreateHelper").GetMethods()
                .Single(m => m.Name == "CreateCalcHeader" && m.GetParameters()[0].ParameterType == typeof(IRenveFenDbContext));
            create.Invoke(null, new object[] { db, 1, 5, 7, 2, false, new LockInfo { UserID = 9 }, false });

            var header = db.CalcHeader.Single();
            Assert.Equal((1, 5, 7, 2), (header.CalculationTypeId, header.CompanyId, header.TaxPeriodId, header.CalculationStateId));
            Assert.Equal((9, 9), (header.CreatedByUserID, header.ModifiedByUserID));
            var history = db.CalculationStateHistory.Single();
            Assert.Same(header, history.CalcHeader);
            Assert.Null(history.PreviousState);
            Assert.Equal((2, 9), (history.NewStateID, history.ChangedUserID));
        }

        // Gold-mining tax (CTC): the assumed-profit fraction is profit over revenue in percent; the rate is
        // y - y * 5 / x, never below zero, a loss gives rate zero, and no revenue gives zeros.
        [Fact]
        public void GoldMiningRateFollowsTheProfitFraction()
        {
            var rate = CalculationLogic.GetGoldMiningRatioAndRate(20m, 100m, 10m);
            Assert.Equal((20m, 7.5m), (rate.Ratio, rate.Rate));
            Assert.Equal(0m, CalculationLogic.GetGoldMiningRatioAndRate(2m, 100m, 10m).Rate);
            rate = CalculationLogic.GetGoldMiningRatioAndRate(-10m, 50m, 34m);
            Assert.Equal((-20m, 0m), (rate.Ratio, rate.Rate));
            rate = CalculationLogic.GetGoldMiningRatioAndRate(20m, 0m, 10m);
            Assert.Equal((0m, 0m), (rate.Ratio, rate.Rate));
        }

        // Tax-return journals: a line is rewritten only when a value handed in differs; values not handed in
        // are not compared.
        [Fact]
        public void TRJournalLineChangesOnlyWhenAGivenValueDiffers()
        {
            var item = new TRJournalItem { DRValue = 5m, YearToDateCRValue = 3m };

            Assert.False(TRCalculationLogic.TRJournalItemChange(item, drValue: 5m, ytdCRValue: 3m));
            Assert.True(TRCalculationLogic.TRJournalItemChange(item, ytdCRValue: 4m));
            Assert.False(TRCalculationLogic.TRJournalItemChange(item));
        }

        // The exchange rate of a currency pair is found whichever way its header is stored, and says when it
        // is reversed; one currency needs no rate.
        [Fact]
        public void ExchangeRateIsFoundForEitherDirectionOfThePair()
        {
            var db = new FakeRenveFenDbContext();
            db.TaxYear.Add(new TaxYear { TaxYearID = 1, StartDate = new System.DateTime(2024, 1, 1) });
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 3, TaxYearID = 1, EndDate = new System.DateTime(2024, 12, 31) });
            db.ERHeader.Add(new ERHeader { ERHeaderID = 4, OriginCurrencyID = 2, DestinationCurrencyID = 1 });

            FetchHelper.FetchExchangeRate(db, 3, 2, 1, out bool reversed);
            Assert.False(reversed);
            FetchHelper.FetchExchangeRate(db, 3, 1, 2, out reversed);
            Assert.True(reversed);
            FetchHelper.FetchExchangeRate(db, 3, 1, 1, out reversed);
            Assert.False(reversed);
        }

        // Royalty accrual journal (JN_20, refined): the year to date is the sum of this period's refined
        // categories (100 + 50) and the period value takes off the sum of last period's (60 + 30).
        [Fact]
        public void RoyaltyJournalSumsEveryIncomeCategoryOfEachPeriod()
        {
            var db = new FakeRenveFenDbContext();
            var group = new CalculationGroup { CalculationGroupID = 1, GroupCode = "RTC_J" };
            var item = new CalculationItem { CalculationItemID = 2, Sequence = 3 };
            db.CompanyJournal.Add(new CompanyJournal { CompanyJournalID = 20, CompanyID = 5, Code = "JN_20" });
            var journalHeader = new TaxJournalHeader { TaxJournalHeaderID = 40, TaxJournalItem = new System.Collections.Generic.List<TaxJournalItem>() };
            foreach (var (periodID, values) in new[] { (1, new[] { 60m, 30m }), (2, new[] { 100m, 50m }) })
            {
                var period = new TaxPeriod { TaxPeriodID = periodID, TaxYearID = 1, StartDate = new System.DateTime(2024, periodID, 1) };
                var calc = new CalcHeader { Id = 10 + periodID, CompanyId = 5, TaxPeriodId = periodID, TaxPeriod = period };
                var rtcHeader = new RTCHeader { RTCHeaderID = 20 + periodID, CalcHeaderID = calc.Id, CalcHeader = calc };
                db.TaxPeriod.Add(period);
                db.CalcHeader.Add(calc);
                db.RTCHeader.Add(rtcHeader);
                foreach (var value in values)
                    db.RTCItem.Add(new RTCItem { RTCItemID = db.RTCItem.Count() + 1, RTCHeaderID = rtcHeader.RTCHeaderID, RTCHeader = rtcHeader, CalculationGroup = group, CalculationItem = item,
                        CompanyIncomeCategory = new CompanyIncomeCategory { IsRefined = true }, CalculationValue = value });
                if (periodID == 2)
                    journalHeader.CalcHeader = calc;
            }
            db.TaxJournalHeader.Add(journalHeader);

            CalculationLogic.CalculateRoyaltyTaxJournals(db, 2, new LockInfo { UserID = 9 });

            var line = journalHeader.TaxJournalItem.Single();
            Assert.Equal((20L, 150m, 60m), (line.CompanyJournalID, line.YearToDateDRValue, line.DRValue));
        }

        // DISBS (CalculateDisbs) takes the rebate apportionment of the income-recognised split's P/L line: with a
        // positive CTC_B amount of 100 the whole amount is shared out over the P/L line, so the category's P/L
        // item carries 100 and its equity item nothing.
        [Fact]
        public void IncomeRecognisedSplitPutsThePLShareOnTheProfitOrLossItem()
        {
            CalculationGroup Group(int id, string code) => new CalculationGroup { CalculationGroupID = id, GroupCode = code };
            CTCItem Ctc(int group, long? item, int? category, decimal value) =>
                new CTCItem { CalculationGroupID = group, CalculationItemID = item, CompanyIncomeCategoryID = category, CalculationValue = value, ItemLevel = 1 };
            var groups = new List<CalculationGroup> { Group(1, "CTC_Income_Recognised"), Group(2, "CTC_B"), Group(3, "CTC_V"), Group(4, "CTC_M"), Group(5, "CTC_K") };
            var items = new List<CalculationItem> { new CalculationItem { CalculationItemID = 10, DisplayText = "Profit or (loss)" },
                new CalculationItem { CalculationItemID = 11, DisplayText = "Other comprehensive income" }, new CalculationItem { CalculationItemID = 12, DisplayText = "Equity" } };
            var ctcItems = new List<CTCItem> { Ctc(2, null, null, 100m), Ctc(2, null, 7, 50m), Ctc(5, null, 7, 100m), Ctc(1, 10, 7, 40m), Ctc(1, 11, 7, 0m), Ctc(1, 12, 7, 0m) };
            var split = Ctc(2, 20, 7, 50m);
            split.Destination = RenveFen.Data.DTO.IncomeStatementDestination.ProfitOrLoss;
            ctcItems.Add(split);

            var result = (CalculationLogic.IncomeRecognisedSplitInformation)typeof(CalculationLogic)
                .GetMethod("IncomeRecognisedCalculations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { false, groups, items, ctcItems, new List<CompanyIncomeCategory> { new CompanyIncomeCategory { CompanyIncomeCategoryID = 7 } } });

            decimal Rebate(RenveFen.Data.DTO.IncomeStatementDestination destination) => result.Lines.Single(x => x.IncomeStatementDestination == destination).RebateApportionment;
            Assert.Equal((100m, 0m), (Rebate(RenveFen.Data.DTO.IncomeStatementDestination.ProfitOrLoss), Rebate(RenveFen.Data.DTO.IncomeStatementDestination.Equity)));
        }

        // Clone calculations (Calculation/CloneCalculations): the template check compares the DDT and DISBS
        // items group by group. A DISBS_E item above Sequence 9 missing in the destination is allowed; a DDT
        // item that sits under another group in the destination is a mismatch.
        [Fact]
        public void TemplateCheckComparesDdtAndDisbsItemsWithinTheirGroup()
        {
            var db = new FakeRenveFenDbContext();
            var source = new CalcHeader { Id = 1, CompanyId = 1, TaxPeriodId = 10 };
            var destination = new CalcHeader { Id = 2, CompanyId = 2, TaxPeriodId = 20 };
            CalculationGroup Group(string code, int index) => new CalculationGroup { GroupCode = code, OriginalIndex = index };
            CalculationItem Item(string code, int sequence) => new CalculationItem { TemplateItemCode = code, Sequence = sequence };
            DISBSItem Disbs(CalculationGroup g, CalculationItem i) => new DISBSItem { CalculationGroup = g, CalculationItem = i };
            DDTItem Ddt(CalculationGroup g, CalculationItem i) => new DDTItem { CalculationGroup = g, CalculationItem = i };

            db.DISBSHeader.Add(new DISBSHeader { DISBSHeaderID = 1, CompanyID = 1, TaxPeriodID = 10 });
            db.DISBSHeader.Add(new DISBSHeader { DISBSHeaderID = 2, CompanyID = 2, TaxPeriodID = 20 });
            CalculationGroup sourceE = Group("DISBS_E", 5), sourceF = Group("DISBS_F", 6), destinationE = Group("DISBS_E", 5), destinationF = Group("DISBS_F", 6);
            db.DISBSView.Add(new DISBSView { DISBSViewID = 1, DISBSHeaderID = 1, DISBSItem = new List<DISBSItem> { Disbs(sourceE, Item("E1", 1)), Disbs(sourceE, Item("E10", 10)), Disbs(sourceF, Item("F1", 1)) } });
            db.DISBSView.Add(new DISBSView { DISBSViewID = 2, DISBSHeaderID = 2, DISBSItem = new List<DISBSItem> { Disbs(destinationE, Item("E1", 1)), Disbs(destinationF, Item("F1", 1)) } });

            Assert.True(CalculationLogic.CheckTemplateMismatch(db, source, destination));

            db.DDTHeader.Add(new DDTHeader { DDTHeaderID = 1, CompanyID = 1, TaxPeriodID = 10 });
            db.DDTHeader.Add(new DDTHeader { DDTHeaderID = 2, CompanyID = 2, TaxPeriodID = 20 });
            CalculationGroup sourceA = Group("DDT_A", 1), sourceB = Group("DDT_B", 2), destinationA = Group("DDT_A", 1), destinationB = Group("DDT_B", 2);
            db.DDTView.Add(new DDTView { DDTViewID = 1, DDTHeaderID = 1, DDTItem = new List<DDTItem> { Ddt(sourceA, Item("A1", 1)), Ddt(sourceB, Item("B1", 1)) } });
            db.DDTView.Add(new DDTView { DDTViewID = 2, DDTHeaderID = 2, DDTItem = new List<DDTItem> { Ddt(destinationA, Item("B1", 1)), Ddt(destinationB, Item("A1", 1)) } });

            Assert.False(CalculationLogic.CheckTemplateMismatch(db, source, destination));
        }

        // Tax-return DTC: the calculation item IDs of a group are those of its item rows; the group's header row,
        // which has no calculation item, adds none.
        [Fact]
        public void TRDTCGroupCalculationItemIDsLeaveOutTheHeaderRow()
        {
            var items = new[]
            {
                new TRDTCItem { TRDTCItemID = 1, CalculationGroupID = 7 },
                new TRDTCItem { TRDTCItemID = 2, CalculationGroupID = 7, CalculationItemID = 30 },
                new TRDTCItem { TRDTCItemID = 3, CalculationGroupID = 7, CalculationItemID = 31 },
                new TRDTCItem { TRDTCItemID = 4, CalculationGroupID = 8, CalculationItemID = 40 },
            };

            Assert.Equal(new long[] { 30, 31 }, items.FilterCalculationIDsByGroup(7));
        }

        // RTC: a group's total adds its item and income category rows (100 + 40 + 60); its Totals row (200),
        // which already holds that sum, is not added again.
        [Fact]
        public void RTCGroupTotalDoesNotAddTheTotalsRow()
        {
            var items = new[]
            {
                new RTCItem { CalculationGroupID = 5, CalculationItemID = 1, RowType = RTCRowType.Row, CalculationValue = 100m },
                new RTCItem { CalculationGroupID = 5, CalculationItemID = 2, CompanyIncomeCategoryID = 3, RowType = RTCRowType.RowIncomeCategory, CalculationValue = 40m },
                new RTCItem { CalculationGroupID = 5, CalculationItemID = 2, CompanyIncomeCategoryID = 4, RowType = RTCRowType.RowIncomeCategory, CalculationValue = 60m },
                new RTCItem { CalculationGroupID = 5, RowType = RTCRowType.Totals, CalculationValue = 200m },
            };

            Assert.Equal(200m, items.FilterGroupLevelTotal(5));
        }

        // RTC: the item-null filter gives a group's group-level row, the one with no calculation item; item rows
        // and other groups' rows are not in it.
        [Fact]
        public void RTCItemNullFilterKeepsTheGroupLevelRow()
        {
            var items = new[]
            {
                new RTCItem { RTCItemID = 1, CalculationGroupID = 5 },
                new RTCItem { RTCItemID = 2, CalculationGroupID = 5, CalculationItemID = 8 },
                new RTCItem { RTCItemID = 3, CalculationGroupID = 6 },
            };

            Assert.Equal(new long[] { 1 }, items.FilterByCalculationGroupIDAndItemNull(5).Select(i => i.RTCItemID));
        }

        // DISBS roll-forward: a previous view's mapping whose DISBS_F item has no counterpart in the new view is
        // not carried over, and the roll-forward goes on.
        [Fact]
        public async System.Threading.Tasks.Task DisbsRollForwardSkipsAMappingWhoseItemHasNoCounterpart()
        {
            var db = new FakeRenveFenDbContext();
            var template = new CalculationTemplate { CalculationTemplateID = 1, TemplateName = "Disclosure on Income Statement and Balance Sheet" };
            var groupF = new CalculationGroup { CalculationGroupID = 6, CalculationTemplateID = 1, GroupCode = "DISBS_F" };
            var previous = new DISBSHeader { DISBSHeaderID = 1, CompanyID = 1, TaxPeriodID = 10, CreatedByUserID = 9 };
            var view = new DISBSView { DISBSViewID = 3, DISBSHeaderID = 1, DISBSHeader = previous, Name = "Main" };
            db.DISBSHeader.Add(previous);
            db.DISBSView.Add(view);
            db.DISBSItem.Add(new DISBSItem { DISBSItemID = 30, DISBSViewID = 3, DISBSView = view, CalculationGroupID = 6, CalculationGroup = groupF,
                CalculationItemID = 70, CalculationItem = new CalculationItem { CalculationItemID = 70, CalculationGroupID = 6, TemplateItemCode = "F_OLD" } });
            db.DISBSMapping.Add(new DISBSMapping { DISBSMappingID = 1, DISBSViewID = 3, DISBSItemID = 30, PreviousCTCItemID = 5 });
            // The new view as its save stores it (the fake adds no graph and gives no IDs), found again by the reload.
            db.DISBSView.Add(new DISBSView { Name = "Main" });

            await CalculationLogic.CreateDISBSCalculation(db, RenveFen.Utilities.WaitOperations.WaitOperationUpdateChannel.GetWaitOperationUpdateChannel(),
                new RenveFen.Utilities.WaitOperations.MeasuredWaitOperationTask("Create", null, 100), 1, 2,
                new TaxPeriod { TaxPeriodID = 10 }, new TaxPeriod { TaxPeriodID = 20 }, new List<CalculationGroup> { groupF },
                new List<CalculationItem>(), new List<CalculationTemplate> { template }, 0, new Dictionary<long, long>(),
                new Dictionary<long, long?>(), false, new List<CTCItem>(), null, new LockInfo { UserID = 9 });

            Assert.Equal(1, db.DISBSMapping.Count());
        }
    }
}
