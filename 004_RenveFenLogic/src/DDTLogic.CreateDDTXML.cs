/*
 * Builds the data behind two deferred-tax disclosure (DDT) screens: one that pairs a view's DDT
 * items with DTC items, and the disclosure grid itself. Both methods read the calculation, lock,
 * roles and period data through the database context. Both set editability the same way: the
 * caller must hold the lock, the calculation must be editable, and the caller must not have
 * capture-only as their single role. Each returns a GridResult holding an XmlList named "d" and a
 * Grid. The mapping screen's grid is empty. The disclosure screen's mapping flags use the same
 * match keys as the mapping screen: DTCItemID for this year and PreviousDTCItemID for the previous
 * year.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Entities = RenveFen.Framework.Model.Entities;
using Grid = RenveFen.Data.Grid;
using Lock = RenveFen.Data.Lock;
using TaxPeriod = RenveFen.Data.TaxPeriod;
using TaxYear = RenveFen.Data.TaxYear;
using Company = RenveFen.Data.Company;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        /// <summary>
        /// Returns the mapping screen's payload for one view. It lists the view's DDT items, each
        /// with the DTC items its mappings claim, and then the DTC items no mapping claimed. With
        /// mapFromPreviousDTC the DTC side comes from the last period of the previous tax year and
        /// is matched on PreviousDTCItemID. The period, year, company and DDT sent to the screen
        /// still describe the view's own header.
        /// </summary>
        public async static Task<GridResult> CreateDDTMappingXML(
            IRenveFenDbContext db,
            int viewId,
            bool mapFromPreviousDTC,
            LockInfo lockInfo,
            params string[] roles)
        {
            GridResult gridResult;

            // Single throws when no view has viewId. The includes load the mappings and header
            // navigations read below, so they need no further queries.
            DDTView view = db
                .DDTView
                .Include(x => x.DDTMapping)
                .Include(x => x.DDTHeader.Company)
                .Include(x => x.DDTHeader.TaxPeriod.TaxYear)
                .Single(x => x.DDTViewID == viewId);

            // header starts as the view's own header and changes only in the previous-year branch.
            // Every later read through header (calculation, state, DTC items) follows that choice.
            DDTHeader header = view.DDTHeader;

            // Get the previous year's DT calculation.
            if (mapFromPreviousDTC)
            {
                // Finds the tax year before the view's year, then below the last period of that
                // year.
                Entities.TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, view.DDTHeader.TaxPeriod.TaxYearID);
                Entities.TaxPeriod previousTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID);

                // A CreatedByUserID of 0 marks that no stored previous period exists, so the
                // method throws instead of mapping against nothing. Otherwise header becomes the
                // same company's DDT header for that period.
                if (previousTaxPeriod.CreatedByUserID != 0)
                    header = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, view.DDTHeader.CompanyID, previousTaxPeriod.TaxPeriodID);
                else
                    throw new ArgumentException("No previous year for DTC mapping items.");
            }

            // With the previous-year option, this is the previous period's calculation, so its
            // state and the editability check below come from that period too.
            CalcHeader currentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, header.TaxPeriodID);
            CalculationState calculationState = DatabaseSelector.SelectCalculationState(db, currentCalculation.CalculationStateId);
            // DTC items come from header's period, while DDT items always come from the requested
            // view, whichever option is set.
            List<DTCItem> dtcItems = FetchHelper.FetchDTDDTItemsToMap(db, header.TaxPeriodID);
            List<DDTItem> ddtItem = FetchHelper.FetchDDTItemsToMap(db, view.DDTViewID);
            // Stays false unless the caller holds the lock and the calculation is editable.
            bool editable = false;

            (bool hasLock, Entities.Lock l) = await AccessLogic.TryGetLock(db, lockInfo);
            // The lock's creator is read whether the caller or another user holds it, and that
            // name is shown on the screen.
            Entities.User lockInitiator = await DatabaseSelector.SelectUser(db, l.CreatedByUserID);

            // Without the lock the screen is read-only, and the editability query is skipped.
            if (hasLock)
                editable = CTCLogic.IsCalculationEditable(db, currentCalculation.Id, roles);

            // The preparer (capture only) is not authorized to make changes here.
            if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
                editable = false;

            // The Value string tells the client which screen this payload is for; the three
            // formats are read from the database.
            CalcType calcType = new()
            {
                Value = "Disclosure_DT_Mapping",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // LockInfo text is filled only when another user holds the lock; it is empty when the
            // caller holds it.
            Lock _lock = new()
            {
                UserName = $"{lockInitiator.FirstName} {lockInitiator.LastName}",
                LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, l),
                LockExpiry = LockLogic.GetLockExpiry(l)
            };
            _lock = _lock.CopyFrom(l);

            // Combines the state name and the editable flag with the fields copied from the
            // calculation header.
            CurrentCalculation currentCalc = new CurrentCalculation
            {
                StateName = calculationState.StateName,
                Editable = editable
            }.CopyFrom(currentCalculation);
            // These four are copied from view.DDTHeader, not header, so the screen labels the
            // current period even when mapping from the previous year.
            TaxPeriod taxPeriod = new TaxPeriod().CopyFrom(view.DDTHeader.TaxPeriod);
            TaxYear taxYear = new TaxYear().CopyFrom(view.DDTHeader.TaxPeriod.TaxYear);
            Company company = new Company().CopyFrom(view.DDTHeader.Company);
            DDT ddt = new DDT().CopyFrom(view.DDTHeader);

            // The default match compares the DTC item with the mapping's this-year DTCItemID.
            Func<DTCItem, DDTMapping, bool> MappingMatch = (DTCItem dtcItem, DDTMapping ddtMapping) =>
                dtcItem.DTCItemID == ddtMapping.DTCItemID;

            if (mapFromPreviousDTC)
            {
                // In previous-year mode the mapping's PreviousDTCItemID is compared instead,
                // because header now points at the previous period's DTC items.
                MappingMatch = (DTCItem dtcItem, DDTMapping ddtMapping) =>
                    dtcItem.DTCItemID == ddtMapping.PreviousDTCItemID;
            }

            // Copy the list so that mapped items can be removed from it.
            List<DTCItem> remainingDTCItems = new List<DTCItem>(dtcItems);

            // "ddtil" holds one entry per DDT item, each with a "mil" child list of the DTC items
            // mapped to it.
            XmlList mappedItems = new XmlList("ddtil");
            // DDT items are handled in the order FetchDDTItemsToMap returns them. Claimed DTC
            // items leave the remaining list, so an earlier item's mapping takes a DTC item before
            // a later item's mapping can.
            foreach (DDTItem item in ddtItem)
            {
                MapInfo mapInfo = new()
                {
                    ID = item.DDTItemID,
                    Name = DatabaseSelector.SelectCalculationItem(db, item.CalculationItemID).DisplayText
                };

                XmlList mappedDTCItems = new XmlList("mil");

                // Only this view's mappings for this DDT item are considered.
                List<DDTMapping> maps = EnumerableFilter.FilterByDDTItem(view.DDTMapping, item.DDTItemID);
                if (maps.Count > 0)
                {
                    foreach (DDTMapping map in maps)
                    {
                        // Each mapping claims at most one DTC item: the first remaining one that
                        // matches its key.
                        foreach (DTCItem dtc in remainingDTCItems)
                        {
                            if (MappingMatch(dtc, map))
                            {
                                // Removing the item means no other mapping can claim it. For
                                // example, if mappings M1 and M2 both point at DTC item 7, M1
                                // takes it and M2 adds no child.
                                remainingDTCItems.Remove(dtc);

                                string name = string.Empty;
                                // A DTC item is named after its calculation item when it has one,
                                // otherwise after its calculation group.
                                if (dtc.CalculationItemID != null)
                                    name = DatabaseSelector.SelectCalculationItem(db, (long)dtc.CalculationItemID).DisplayText;
                                else
                                    name = DatabaseSelector.SelectCalculationGroup(db, dtc.CalculationGroupID).DisplayText;

                                // The child's ID is the mapping's ID, not the DTC item's, so the
                                // client addresses the mapping. The unmapped list below carries
                                // DTC item IDs instead.
                                MapInfo dtcMapInfo = new()
                                {
                                    ID = map.DDTMappingID,
                                    Name = name
                                };
                                mappedDTCItems.Add(dtcMapInfo);
                                // Leaving the inner foreach right after the Remove is required,
                                // because continuing to enumerate a List<T> after changing it
                                // throws InvalidOperationException.
                                break;
                            }
                        }
                    }
                }

                // A DDT item with no matching mappings still gets an empty "mil" child.
                mapInfo.Children.Add(mappedDTCItems);
                mappedItems.Add(mapInfo);
            }

            // "dtil" lists the DTC items no mapping claimed, in the order FetchDTDDTItemsToMap
            // returned them.
            XmlList dtcItemsList = new XmlList("dtil");
            foreach (DTCItem dtcItem in remainingDTCItems)
            {
                // Uses the same naming rule as the mapped children, with the null test written the
                // other way round.
                string dtcName = dtcItem.CalculationItemID == null ?
                    DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID).DisplayText :
                    DatabaseSelector.SelectCalculationItem(db, (long)dtcItem.CalculationItemID).DisplayText;

                // Unmapped entries carry the DTC item's own ID, which is what a new mapping would
                // point at.
                DTCInfo dtci = new()
                {
                    ID = dtcItem.DTCItemID,
                    Name = dtcName
                };

                dtcItemsList.Add(dtci);
            }

            // This screen has no grid content. Columns, rows, print data and styles stay empty,
            // and everything the client needs travels in the XmlList.
            Grid.ColumnList columns = new Grid.ColumnList();
            Grid.RowList rows = new Grid.RowList();
            Grid.PrintData printData = new Grid.PrintData();
            Grid.RenveFenStyleList styles = new Grid.RenveFenStyleList();
            // Children are added in a fixed order: screen type, lock, calculation, period, year,
            // company, DDT, then the unmapped and mapped lists.
            XmlList dtego = new XmlList("d");
            dtego.Add(calcType);
            dtego.Add(_lock);
            dtego.Add(currentCalc);
            dtego.Add(taxPeriod);
            dtego.Add(taxYear);
            dtego.Add(company);
            dtego.Add(ddt);
            dtego.Add(dtcItemsList);
            dtego.Add(mappedItems);
            Grid.Grid grid = new Grid.Grid() { PrintData = printData, Styles = styles, Columns = columns, Rows = rows };

            gridResult = new GridResult(dtego, grid);

            return gridResult;
        }

        /// <summary>
        /// Builds the deferred-tax disclosure screen for one period and view: one row per DDT item
        /// of the view, grouped by its calculation group in group order and item order, with the
        /// stored values, and the lists the screen reads (options, currencies, views and their group
        /// mappings). View 0, or a view not of this period, falls back to the journal view.
        /// </summary>
        public async static Task<GridResult> CreateDDTXML(
            IRenveFenDbContext db,
            int taxPeriodId,
            int viewId,
            bool showValuationAllowance,
            CurrencyType curType,
            int? reportingCurrencyID,
            LockInfo lockInfo,
            params string[] roles)
        {
            // The calculation header supplies the company, and the DDT header is that company's
            // header for the requested period.
            CalcHeader currentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
            DDTHeader header = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, currentCalculation.CompanyId, taxPeriodId);
            Entities.Company company = await DatabaseSelector.SelectCompany(db, currentCalculation.CompanyId);
            Entities.TaxPeriod thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
            Entities.TaxYear thisTaxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);
            List<CalculationState> allStates = DatabaseSelector.SelectAllCalculationStates(db);
            // allStates is loaded once and reused for this period's state, the next period's state
            // and the review-comment rule.
            CalculationState calculationState = EnumerableFilter.FilterItem(allStates, currentCalculation.CalculationStateId);
            Entities.CalculationType calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "DDT");
            // Review comments for this period and the "DDT" calculation type; rows find their own
            // comment below by group and item.
            List<CalcReviewComment> reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodId, calculationType.CalculationTypeID);

            // Views are ordered by ID so the view list is stable and the final fallback is the
            // lowest ID. views.First() in the next line throws when the header has no views.
            List<DDTView> views = db.DDTView.Where(x => x.DDTHeaderID == header.DDTHeaderID).OrderBy(x => x.DDTViewID).ToList();
            // For example, viewId 0 matches no view and gives the view marked UseForJournals; with
            // no such view, the lowest-ID view is used.
            DDTView view = views.FirstOrDefault(x => x.DDTViewID == viewId) ?? views.FirstOrDefault(x => x.UseForJournals) ?? views.First();
            List<int> viewIds = views.Select(x => x.DDTViewID).ToList();
            // Group mappings are loaded for every view of the header, not only the shown one,
            // because the client receives all of them.
            List<DDTViewGroupMapping> viewGroupMappings = db.DDTViewGroupMapping.Where(x => viewIds.Contains(x.DDTViewId)).ToList();

            // The first ToList runs the query with its includes, and sorting happens in memory by
            // group sequence, then item sequence. GroupBy below keeps first-occurrence order, so
            // groups appear in sequence order with their items sorted inside.
            List<DDTItem> items = db.DDTItem
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .Where(x => x.DDTViewID == view.DDTViewID)
                .ToList()
                .OrderBy(x => x.CalculationGroup.Sequence)
                .ThenBy(x => x.CalculationItem.Sequence)
                .ToList();
            // The shown view's mappings, used only to work out the mapping-required flags.
            List<DDTMapping> viewMappings = db.DDTMapping.Where(x => x.DDTViewID == view.DDTViewID).ToList();

            // Currencies at the period end, as the DDT recalculation reads them.
            Entities.Currency lc = DatabaseSelector.SelectCurrency(db, FetchHelper.SelectLC(db, company.CompanyID, thisTaxPeriod.EndDate).CurrencyID);
            // Local and functional currencies are compared below to decide whether the
            // functional-currency option is offered.
            Entities.Currency fc = DatabaseSelector.SelectCurrency(db, FetchHelper.SelectFC(db, company.CompanyID, thisTaxPeriod.EndDate).CurrencyID);

            List<Entities.Group> groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodId);
            Entities.MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodId);
            Entities.Group groupCBC = DatabaseSelector.SelectGroupForCBC(db);
            // CBC is offered only when it is valid at the calculation's creation date and the
            // company uses it. Royalty is decided the same way, and FC validity is tested at the
            // period start.
            bool cbcAvailable = (await ManagerLogic.IsCBCValid(db, currentCalculation.DateCreated)) && company.UseCBC;
            // True when any income category of the calculation has IsRefined set, whichever value
            // it holds.
            bool hasRefinedCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, currentCalculation.Id).Any(cic => cic.IsRefined != null);
            bool useRoyaltyV2 = (await ManagerLogic.IsRoyaltyValid(db, currentCalculation.DateCreated)) && company.UseRoyalty;
            bool newFCValid = await ManagerLogic.IsFCValid(db, thisTaxPeriod.StartDate);

            Entities.TaxPeriod nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);
            CalcHeader nextCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
            CalculationState nextState = EnumerableFilter.FilterItem(allStates, nextCalculation.CalculationStateId);
            // When the next period's calculation is "Locked", this period counts as rolled back:
            // rows cannot be changed and value cells are read-only.
            bool rolledBack = nextState.StateName == "Locked";

            // Lock and editability as the DDT mapping screen takes them.
            bool editable = false;
            (bool hasLock, Entities.Lock l) = await AccessLogic.TryGetLock(db, lockInfo);
            Entities.User lockInitiator = await DatabaseSelector.SelectUser(db, l.CreatedByUserID);
            if (hasLock)
                editable = CTCLogic.IsCalculationEditable(db, currentCalculation.Id, roles);
            // Applies only when capture-only is the caller's single role. It also makes the item
            // text cells read-only below.
            bool captureOnly = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");
            if (captureOnly)
                editable = false;
            // Roles are matched exactly, so "Preparer (Capture Only)" does not count as
            // "Preparer". Adding, deleting and moving rows also needs editability and a period
            // that is not rolled back.
            bool canChangeRows = editable && !rolledBack && (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"));

            // Mapping flags follow the DDT mapping screen's match: a DTC item left unmatched by the
            // view's mappings (on DTCItemID for this year, PreviousDTCItemID for the previous year).
            List<DTCItem> dtcItemsToMap = FetchHelper.FetchDTDDTItemsToMap(db, taxPeriodId);
            // For example, with DTC items 5, 6 and 7 and view mappings on 5 and 7, item 6 is
            // unmatched and the flag is true. Unlike the mapping screen, one mapping here can
            // cover several DTC items.
            bool currentYearMappingRequired = dtcItemsToMap.Any(d => !viewMappings.Any(m => m.DTCItemID == d.DTCItemID));
            Entities.TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, thisTaxPeriod.TaxYearID);
            Entities.TaxPeriod previousTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID);
            // Uses the same test the mapping screen applies before it throws for a missing
            // previous year.
            bool previousYearMappingAvailable = previousTaxPeriod.CreatedByUserID != 0;
            // The previous-year check runs only when that period exists, and compares the previous
            // period's DTC items with the mappings' PreviousDTCItemID.
            bool previousYearMappingRequired = previousYearMappingAvailable
                && FetchHelper.FetchDTDDTItemsToMap(db, previousTaxPeriod.TaxPeriodID).Any(d => !viewMappings.Any(m => m.PreviousDTCItemID == d.DTCItemID));

            CalcType calcType = new()
            {
                Value = "Disclosure_DT",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            Lock _lock = new()
            {
                UserName = $"{lockInitiator.FirstName} {lockInitiator.LastName}",
                LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, l),
                LockExpiry = LockLogic.GetLockExpiry(l)
            };
            _lock = _lock.CopyFrom(l);

            // The options the client reads for this screen. AllowFC needs the local and functional
            // currencies to differ and the new FC rules to apply, and RoyaltyAvailable needs
            // royalty enabled plus refined categories. GLR, trial balance and group CBC count as
            // available when the lookup returns a stored record: a non-zero ID or creator.
            DDTCalcOptions calcOptions = new()
            {
                Editable = editable,
                Title = $"Discl. D/T - [{company.CompanyName} - {thisTaxPeriod.Description}]",
                State = calculationState.StateName,
                RolledBack = rolledBack,
                NewFCValid = newFCValid,
                AllowFC = lc.CurrencyID != fc.CurrencyID && newFCValid,
                AllowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, currentCalculation.CalculationStateId, allStates, reviewComments.Count),
                GLRAvailable = glrHeader.GLRHeaderID != 0,
                CBCAvailable = cbcAvailable,
                TBAvailable = trialBalance.CreatedByUserID != 0,
                AllowRoyalty = useRoyaltyV2,
                RoyaltyAvailable = useRoyaltyV2 & hasRefinedCategories,
                GroupsAvailable = groups.Count > 0,
                GroupCBCAvailable = groupCBC.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage,
                CurrentViewId = view.DDTViewID,
                CurrentYearMappingRequired = currentYearMappingRequired,
                PreviousYearMappingAvailable = previousYearMappingAvailable,
                PreviousYearMappingRequired = previousYearMappingRequired,
                // Nothing in the repo tells these two apart from the flags above: both say this view still needs mapping.
                MappingRequired = currentYearMappingRequired || previousYearMappingRequired,
                IsViewRequireMapping = currentYearMappingRequired || previousYearMappingRequired
            };

            // Every view of the header is listed, with its journal flag, so the client can switch
            // views.
            XmlList viewList = new XmlList("Views");
            foreach (DDTView v in views)
                viewList.Add(new MultiViewItem { ViewId = v.DDTViewID, Name = v.Name, UseForJournals = v.UseForJournals });

            XmlList viewGroupMappingList = new XmlList("ViewGroupMappings");
            foreach (DDTViewGroupMapping m in viewGroupMappings)
                viewGroupMappingList.Add(new ViewGroupMapping { ViewId = m.DDTViewId, GroupId = m.GroupId });

            // The company's groups are copied into the data model for the "gl" list.
            XmlList groupList = new XmlList("gl");
            foreach (Entities.Group g in groups)
                groupList.Add(new RenveFen.Data.Group().CopyFrom(g));

            // Children are added in a fixed order: screen type, lock, options, this and next
            // calculation, period, year, company, DDT, GLR, both currencies, then the group, view
            // and mapping lists.
            XmlList dtego = new XmlList("d");
            dtego.Add(calcType);
            dtego.Add(_lock);
            dtego.Add(calcOptions);
            dtego.Add(new CurrentCalculation { StateName = calculationState.StateName, Editable = editable }.CopyFrom(currentCalculation));
            // Carries the next period's state name, the same state that set rolledBack.
            dtego.Add(new NextCalculation { StateName = nextState.StateName }.CopyFrom(nextCalculation));
            dtego.Add(new TaxPeriod().CopyFrom(thisTaxPeriod));
            dtego.Add(new TaxYear().CopyFrom(thisTaxYear));
            dtego.Add(new Company().CopyFrom(company));
            dtego.Add(new DDT().CopyFrom(header));
            dtego.Add(new GLR().CopyFrom(glrHeader));
            dtego.Add(new LocalCurrency().CopyFrom(lc));
            dtego.Add(new FunctionalCurrency().CopyFrom(fc));
            dtego.Add(groupList);
            dtego.Add(viewList);
            dtego.Add(viewGroupMappingList);

            // Value columns by the currency the screen asks for: functional shows the FC values
            // (edits in OCLastYear are stored in FCCurrentYearValue), reporting shows the FC values
            // at the period's closing rate, previous-year ones at the previous period's as the group
            // DDT conversion does (read-only), any other currency the entity values
            // (edits in ThisYear are stored in CurrentYearValue). Previous-year columns are never
            // edited: DDT/UpdateCellValue stores current-year values only.
            bool showFC = curType == CurrencyType.Functional;
            // When neither flag is set, the local-currency entity values are shown.
            bool showRC = curType == CurrencyType.Reporting;
            // Conversions default to identity, so the functional and local views show stored
            // amounts unchanged.
            Func<decimal, decimal> toShown = value => value;
            Func<decimal, decimal> toShownPrevious = value => value;
            string shownCurrency = lc.CurrencyCode;
            if (showFC)
                shownCurrency = fc.CurrencyCode;
            if (showRC)
            {
                // reportingCurrencyID.Value throws when no reporting currency is passed with the
                // reporting type. The reversed flag from the lookup tells AtClosingRate which way
                // to apply the rate.
                Entities.ERItem rate = FetchHelper.FetchExchangeRate(db, taxPeriodId, fc.CurrencyID, reportingCurrencyID.Value, out bool reversed);
                toShown = value => rate.AtClosingRate(value, reversed);
                // Previous-year amounts use the closing rate of the last period of the previous
                // tax year.
                Entities.ERItem previousRate = FetchHelper.FetchExchangeRate(db, previousTaxPeriod.TaxPeriodID, fc.CurrencyID, reportingCurrencyID.Value, out bool previousReversed);
                toShownPrevious = value => previousRate.AtClosingRate(value, previousReversed);
                shownCurrency = DatabaseSelector.SelectCurrency(db, reportingCurrencyID.Value).CurrencyCode;
            }
            // For example, an FCCurrentYearValue of 1000 shows as 1000 under "OCLastYear" in the
            // functional view. In the reporting view it shows as AtClosingRate(1000, reversed)
            // under "ThisYear".
            Func<DDTItem, decimal> currentValue = x => showFC || showRC ? toShown(x.FCCurrentYearValue) : x.CurrentYearValue;
            // A missing previous-year amount stays null in every view, and the group totals count
            // it as 0.
            Func<DDTItem, decimal?> previousValue = x => showFC || showRC ? (x.FCPreviousYearValue.HasValue ? toShownPrevious(x.FCPreviousYearValue.Value) : (decimal?)null) : x.PreviousYearValue;
            string currentColumn = showFC ? "OCLastYear" : "ThisYear";
            string previousColumn = showFC ? "FCPrevYearAmount" : "LastYear";

            // Valuation allowance lines: the journal view's items mapped to a DTC item that another
            // DTC item links to, with the (opening, movement, closing) GetDDT_VA_Item gives.
            List<DDTItem> vaItems = new List<DDTItem>();
            // Null when no view is marked for journals, in which case no valuation allowance lines
            // are built.
            DDTView journalView = views.FirstOrDefault(x => x.UseForJournals);
            List<DTCItem> dtcItems = null;
            List<DDTMapping> journalMappings = null;
            // GetDDT_VA_Item gives local-currency amounts, so the lines are shown in the local-currency view only.
            if (showValuationAllowance && journalView != null && !showFC && !showRC)
            {
                // DTC items of the current calculation; the same list is passed to GetDDT_VA_Item
                // later.
                dtcItems = await DatabaseSelector.SelectDTCItems(db, currentCalculation.Id);
                journalMappings = db.DDTMapping.Where(x => x.DDTViewID == journalView.DDTViewID).ToList();
                List<DDTItem> journalItems = db.DDTItem.Include(x => x.CalculationItem).Where(x => x.DDTViewID == journalView.DDTViewID).ToList();
                // A DTC item that links to another one marks the linked item's journal mapping as
                // a valuation allowance line. Only the first such mapping is used, and a link with
                // no mapping adds nothing.
                foreach (DTCItem dtcItem in dtcItems.Where(x => x.LinkedDTCItemID != null))
                {
                    DDTMapping mapping = journalMappings.FirstOrDefault(x => x.DTCItemID == dtcItem.LinkedDTCItemID);
                    if (mapping != null)
                        vaItems.Add(journalItems.Single(x => x.DDTItemID == mapping.DDTItemID));
                }
                // Several DTC items may link to the same one. Single picks from the one
                // journalItems list, so repeats are the same instance and Distinct drops them.
                vaItems = vaItems.Distinct().ToList();
            }

            Grid.ColumnList columns = new Grid.ColumnList();
            // columnIndex grows with each added column, so the optional allowance columns follow
            // the two value columns.
            int columnIndex = 0;
            // The item text column comes first; its key "Item" is used below to place text cells.
            RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, columnIndex++, "Item", 300, default(Grid.Column.ColumnTypes), 50, 10, null, null, null, null, true, true, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            // A blank-headed narrow column that holds the review-comment icon.
            RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, columnIndex++, "SpacerReviewComment", 25, Grid.Column.ColumnTypes.HeaderBlank, 25, 25, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            // Value columns are keyed by the chosen column names, so cell placement below follows
            // the currency view.
            RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, columnIndex++, currentColumn, 130, default(Grid.Column.ColumnTypes), 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, columnIndex++, previousColumn, 130, default(Grid.Column.ColumnTypes), 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            // The allowance columns exist only when at least one allowance line will be built.
            if (vaItems.Count > 0)
            {
                RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, columnIndex++, "Opening", 130, default(Grid.Column.ColumnTypes), 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
                RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, columnIndex++, "Change", 130, default(Grid.Column.ColumnTypes), 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
                RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, columnIndex++, "Closing", 130, default(Grid.Column.ColumnTypes), 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            }

            Grid.RowList rows = new Grid.RowList();
            Grid.CellList cells = new Grid.CellList();
            int rowIndex = 0;

            // The title row's cell spans every column: four, or seven with the allowance columns.
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), $"Disclosure on Deferred Tax in {shownCurrency} - [{company.CompanyName} - {thisTaxPeriod.Description}]", Grid.StyleName.Empty, columns.Count);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells, null);

            // Header cells carry the column keys the comments read: -200 current year, -201 previous year.
            cells = new Grid.CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(currentColumn), $"Current Year\nDr / (Cr)", Grid.StyleName.Column, null, null, CellType.ColumnHeader, -200L);
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(previousColumn), $"Previous Year\nDr / (Cr)", Grid.StyleName.Column, null, null, CellType.ColumnHeader, -201L);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells, null);

            // Groups appear in the sorted item order. Each one gets a blank row, a title row, one
            // row per item and, outside DDT_A, a total row.
            foreach (IGrouping<int, DDTItem> groupItems in items.GroupBy(x => x.CalculationGroupID))
            {
                Entities.CalculationGroup calculationGroup = groupItems.First().CalculationGroup;
                // The lowest and highest item sequence in the group bound which rows can move up
                // or down.
                int topSequence = groupItems.Min(x => x.CalculationItem.Sequence);
                int bottomSequence = groupItems.Max(x => x.CalculationItem.Sequence);

                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, null, null);

                cells = new Grid.CellList();
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), calculationGroup.DisplayText, Grid.StyleName.NonBlankHeading, null, null, CellType.GroupTitle);
                // The title row carries the group's ID and code so the client can address the
                // group.
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, null, null, null, cells, calculationGroup.GroupCode);

                // Running sums of the shown values, used for the group's total row.
                decimal totalCurrent = 0m, totalPrevious = 0m;
                foreach (DDTItem item in groupItems)
                {
                    // DDT recalculation rewrites every DDT_B/DDT_C item from its mappings and DDT_A
                    // items 1 to 12 by position, so only the other DDT_A items keep a typed value.
                    bool fixedItem = calculationGroup.GroupCode == "DDT_A" && item.CalculationItem.Sequence >= 1 && item.CalculationItem.Sequence <= 12;
                    // For example, DDT_A sequence 5 is fixed and computed, DDT_A sequence 13 takes
                    // typed input, and any DDT_B item is computed.
                    bool computed = calculationGroup.GroupCode != "DDT_A" || fixedItem;
                    // The reporting view is read-only even for typed items, because its values are
                    // conversions.
                    bool valueReadOnly = !editable || rolledBack || computed || showRC;
                    Grid.StyleName valueStyle = valueReadOnly ? Grid.StyleName.DataFilledIn : Grid.StyleName.DataInput;

                    // A comment record counts only when it has a creator; the icon shows the
                    // closed or open state.
                    CalcReviewComment reviewComment = reviewComments.FirstOrDefault(x => x.CalculationGroupID == calculationGroup.CalculationGroupID && x.CalculationItemID == item.CalculationItemID);
                    bool hasReviewComment = reviewComment != null && reviewComment.CreatedByUserID != 0;

                    cells = new Grid.CellList();
                    // The item's text cell is read-only when editing is off, the period is rolled
                    // back or the caller is capture-only.
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), item.CalculationItem.DisplayText, null, null, null, CellType.StaticText, item.DDTItemID, !editable || rolledBack || captureOnly);
                    if (hasReviewComment)
                        RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("SpacerReviewComment"), reviewComment.IsClosed ? "comments_closed" : "comments", null, null, null, CellType.ReviewComments, item.DDTItemID);
                    var itemCurrent = currentValue(item);
                    var itemPrevious = previousValue(item);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex(currentColumn), itemCurrent, valueStyle, null, null, CellType.DataCell, item.DDTItemID, valueReadOnly);
                    // Previous-year cells are always read-only and styled as filled in.
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex(previousColumn), itemPrevious, Grid.StyleName.DataFilledIn, null, null, CellType.DataCell, item.DDTItemID, true);
                    totalCurrent += itemCurrent;
                    totalPrevious += itemPrevious ?? 0m;

                    // Per-row actions. For example, in a DDT_B group with sequences 1 to 3, row 1
                    // can move down only and row 3 can move up only. In DDT_A, row 13 cannot move
                    // up, fixed rows never move or delete, and only DDT_B and DDT_C rows can swap.
                    XmlList rowData = new XmlList("d")
                    {
                        new Annotation { ReviewComments = hasReviewComment, AddReviewComments = calcOptions.AllowReviewComments },
                        new AddDelete { Add = canChangeRows, Delete = canChangeRows && !fixedItem },
                        new Move
                        {
                            Up = canChangeRows && !fixedItem && item.CalculationItem.Sequence > (calculationGroup.GroupCode == "DDT_A" ? 13 : topSequence),
                            Down = canChangeRows && !fixedItem && item.CalculationItem.Sequence < bottomSequence,
                            Swap = canChangeRows && (calculationGroup.GroupCode == "DDT_B" || calculationGroup.GroupCode == "DDT_C")
                        },
                        new Validate { Skip = true }
                    };
                    // The row carries the group ID and code, item ID and sequence that row actions
                    // use.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, item.CalculationItemID, item.CalculationItem.Sequence, null, cells, calculationGroup.GroupCode, rowData);
                }

                // DDT_A holds its own sub-total item; the other groups get a plain sum of their lines.
                if (calculationGroup.GroupCode != "DDT_A")
                {
                    // The total row sums the shown values, so in the reporting view it totals
                    // converted amounts.
                    cells = new Grid.CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), "Total", Grid.StyleName.NonBlankHeading);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex(currentColumn), totalCurrent, Grid.StyleName.InputDecimalNumberTotal, null, null, CellType.Total, null, true);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex(previousColumn), totalPrevious, Grid.StyleName.InputDecimalNumberTotal, null, null, CellType.Total, null, true);
                    // The total row's key is the group code with "_T" appended.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, null, null, null, cells, calculationGroup.GroupCode + "_T");
                }
            }

            if (vaItems.Count > 0)
            {
                // The allowance section follows all the groups, after one blank spacer row.
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, null, null);

                cells = new Grid.CellList();
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), "Valuation allowance", Grid.StyleName.NonBlankHeading);
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Opening"), "Opening", Grid.StyleName.Column);
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Change"), "Change", Grid.StyleName.Column);
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Closing"), "Closing", Grid.StyleName.Column);
                // Its header row, keyed "DDT_VA", titles the Opening, Change and Closing columns.
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells, "DDT_VA");

                decimal totalOpening = 0m, totalChange = 0m, totalClosing = 0m;
                // GetDDT_VA_Item on the lists loaded above, once for all lines; as its own lookup of
                // the journal view does, the lines need exactly one (Single throws otherwise).
                views.Single(x => x.UseForJournals);
                // Opening balances for this tax year, loaded once and passed to every
                // GetDDT_VA_Item call.
                List<DTCOpeningBalance> openingBalances = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, thisTaxYear.TaxYearID);
                foreach (DDTItem vaItem in vaItems)
                {
                    // The tuple holds opening, movement and closing, in that order, and each is
                    // added to its column total.
                    Tuple<decimal, decimal, decimal> va = GetDDT_VA_Item(dtcItems, journalMappings, openingBalances, vaItem);
                    totalOpening += va.Item1;
                    totalChange += va.Item2;
                    totalClosing += va.Item3;

                    cells = new Grid.CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), vaItem.CalculationItem.DisplayText);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex("Opening"), va.Item1, Grid.StyleName.DataFilledIn, null, null, CellType.Decimal, vaItem.DDTItemID, true);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex("Change"), va.Item2, Grid.StyleName.DataFilledIn, null, null, CellType.Decimal, vaItem.DDTItemID, true);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex("Closing"), va.Item3, Grid.StyleName.DataFilledIn, null, null, CellType.Decimal, vaItem.DDTItemID, true);
                    // Allowance rows use the key "DDT_VA_I" and carry no group code. They have no
                    // values in the current- or previous-year columns.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, vaItem.CalculationGroupID, null, vaItem.CalculationItemID, vaItem.CalculationItem.Sequence, null, cells, "DDT_VA_I");
                }

                cells = new Grid.CellList();
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), "Total", Grid.StyleName.NonBlankHeading);
                RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex("Opening"), totalOpening, Grid.StyleName.InputDecimalNumberTotal, null, null, CellType.Total, null, true);
                RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex("Change"), totalChange, Grid.StyleName.InputDecimalNumberTotal, null, null, CellType.Total, null, true);
                RenveFen.Data.Helpers.CreateHelper.AddCell<decimal>(cells, columns.ColumnIndex("Closing"), totalClosing, Grid.StyleName.InputDecimalNumberTotal, null, null, CellType.Total, null, true);
                // The allowance total row is keyed "DDT_VA_T", and its cells are read-only.
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells, "DDT_VA_T");
            }

            // Print data and styles are new, empty objects; only columns and rows are filled.
            Grid.Grid grid = new Grid.Grid() { PrintData = new Grid.PrintData(), Styles = new Grid.RenveFenStyleList(), Columns = columns, Rows = rows };

            return new GridResult(dtego, grid);
        }
    }
}
