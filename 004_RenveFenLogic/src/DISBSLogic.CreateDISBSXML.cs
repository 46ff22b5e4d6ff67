/*
 * Assembles a tax period's disclosure balance-sheet screen as two parts returned together: a
 * metadata list for the client and a value grid. It first loads the period, company, years and
 * DISBS header, picks the view to show and counts its mapping gaps. It then reads calculation
 * states, the screen lock and the caller's roles, which decide what can be edited. From these it
 * fills the metadata list and finally lays out the grid, one section per calculation group of the
 * chosen view.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        /// <summary>
        /// Builds the disclosure balance-sheet screen of a tax period: the metadata list the client
        /// DISBSControl reads (lock, DISBS options with the current view, currencies, views and their
        /// group mappings, workbook cells and mappings) and a grid with one section per calculation
        /// group of the view, in group sequence: a spacer row, the group row carrying the plain sums
        /// of its items, then one row per DISBS item in item sequence. Value cells are tagged with the
        /// DISBS item ID as SheetCell, the cells whose edits DISBS/UpdateCellValue stores: ThisYear
        /// in CurrentYearValue, LastYear in PreviousYearValue and OCLastYear (posted with FC set and
        /// PreviousYear clear) in FCCurrentYearValue.
        /// </summary>
        internal static async Task<GridResult> CreateDISBSXML(
            IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService,
            int taxPeriodID,
            int viewId,
            bool split,
            CurrencyType curType,
            int? reportingCurrencyID,
            DISBSType disbsType,
            LockInfo lockInfo,
            string[] roles)
        {
            // The values shown are the stored ones (CalculationLogic.CalculateDisbs writes them): the
            // repo holds no percentage form (disbsType) and no reporting-currency rate choice.
            var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, "DISBS");
            // The calculation header supplies the company ID used for every company-level lookup
            // below, and its state and creation date feed the options.
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxPeriod.TaxYearID);
            // When the previous year has no last period, a new TaxPeriod with default fields is
            // used instead. Its CreatedByUserID is then 0, so the prior-year checks below treat
            // prior-year data as absent.
            TaxPeriod previousYearLastTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID) ?? new TaxPeriod();
            var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            // As CalculateDisbs: a prior-year DISBS supplies the prior-year values, which are then not
            // entered here.
            var hasPreviousYearLastDisbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, previousYearLastTaxPeriod.TaxPeriodID).CreatedByUserID != 0;

            // Views are ordered by ID, so the fallback First() picks the lowest-ID view of the
            // header. First() throws when the header has no views at all.
            var views = db.DISBSView.Where(x => x.DISBSHeaderID == disbsHeader.DISBSHeaderID).OrderBy(x => x.DISBSViewID).ToList();
            // The client asks with view 0 until it knows one; then, as for a group with no mapped view,
            // the header's first view is shown.
            var view = views.SingleOrDefault(x => x.DISBSViewID == viewId) ?? views.First();
            // The IDs of all the header's views are collected, not just the shown view's, so the
            // client receives the group mappings of every view.
            var viewIds = views.Select(x => x.DISBSViewID).ToList();
            var viewGroupMappings = db.DISBSViewGroupMapping.Where(x => viewIds.Contains(x.DISBSViewId)).ToList();
            // Group and item are loaded with each DISBS item because the grid reads their
            // sequences, display texts and group codes for every row.
            var disbsItems = db.DISBSItem
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .Where(x => x.DISBSViewID == view.DISBSViewID).ToList();
            // Split items are ordered by Sequence, and that order becomes their row order under
            // the split parent.
            var splitItems = db.DISBSSplitMappingItem.Where(x => x.DISBSViewID == view.DISBSViewID).OrderBy(x => x.Sequence).ToList();

            // The mapping gaps of the view, counted as CalculationLogic.GetUnmappedViews counts them:
            // the period's CTC items to map that no mapping of the view claims, this year through
            // CTCItemID and the prior year through PreviousCTCItemID.
            var mappings = db.DISBSMapping.Where(x => x.DISBSViewID == view.DISBSViewID).ToList();
            // Each mapping removes at most one item with its CTCItemID, and a mapping with no
            // match removes nothing. For example, 5 items to map and 3 mappings on 3 distinct
            // items leave 2, so CurrentYearMappingRequired becomes true.
            var currentItemsToMap = FetchHelper.FetchCTDISBSItemsToMap(db, taxPeriodID);
            foreach (var mapping in mappings)
                currentItemsToMap.Remove(currentItemsToMap.FirstOrDefault(x => x.CTCItemID == mapping.CTCItemID));
            // Prior-year mapping counts only when a real last period of the previous year exists.
            // Otherwise the list starts empty, and PreviousYearMappingRequired stays false.
            var previousYearMappingAvailable = previousYearLastTaxPeriod.CreatedByUserID != 0;
            var previousItemsToMap = previousYearMappingAvailable ? FetchHelper.FetchCTDISBSItemsToMap(db, previousYearLastTaxPeriod.TaxPeriodID) : new List<CTCItem>();
            foreach (var mapping in mappings)
                previousItemsToMap.Remove(previousItemsToMap.FirstOrDefault(x => x.CTCItemID == mapping.PreviousCTCItemID));

            // All states are loaded once and then filtered twice: for this calculation's state
            // name and for the next period's state.
            var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
            var thisState = calcStates.FilterItem(calcHeader.CalculationStateId);
            var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, taxPeriod);
            var nextCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
            // As the sibling screens: a locked next calculation rolls this one back.
            var nextCalcLocked = calcStates.FilterItem(nextCalcHeader.CalculationStateId).StateName == "Locked";
            // The number of review comments is passed to AreReviewCommentsAllowed below, together
            // with the roles and the current state.
            var calcReviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calcType.CalculationTypeID);

            // Groups and these headers are used only to fill the metadata list and the
            // availability flags. The options test their ID or CreatedByUserID against 0 to tell
            // whether each one exists.
            var groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
            var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
            var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
            var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, company.CompanyID);
            var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            var cbc = DatabaseSelector.SelectCBCByTaxPeriod(db, taxPeriodID);
            var groupForCBC = DatabaseSelector.SelectGroupForCBC(db);
            var trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodID);

            // Local and functional currencies are taken as at the period end date. The two are
            // compared below to decide AllowFC.
            var companyLC = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            var localCurrency = DatabaseSelector.SelectCurrency(db, companyLC.CurrencyID);
            var companyFC = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.EndDate);
            var functionalCurrency = DatabaseSelector.SelectCurrency(db, companyFC.CurrencyID);

            // The rendered workbook is fetched for the caller's user. The used rows of its hidden
            // mapping worksheet become the workbook cell list sent to the client.
            var workbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodID, lockInfo.UserID);
            var usedRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(workbookContainer.RenderedWorkbook));
            var worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodID);

            // Item1 of the lock check decides editing. Only when it is true are editable and
            // allowReviewComments evaluated; otherwise both stay false.
            var lockCheck = await AccessLogic.TryGetLock(db, lockInfo);
            var isLocked = lockCheck.Item1;
            Lock lockObj = lockCheck.Item2;
            // The user who created the lock is the one named in the lock's UserName.
            User user = await db.SelectUser(lockObj.CreatedByUserID);
            var editable = false;
            var allowReviewComments = false;
            if (isLocked)
            {
                editable = IsCalculationEditable(db, taxPeriodID, roles);
                allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, calcHeader.CalculationStateId, calcStates, calcReviewComments.Count);
            }
            // A capture-only preparer enters values but does not rename items.
            var captureOnly = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");
            // The non-short-circuit OR makes the label read-only if any one condition holds. For
            // example, an editable screen with an unlocked next period is still read-only for a
            // user whose only role is capture-only.
            var labelReadOnly = !editable | nextCalcLocked | captureOnly;
            // As the section helper of DISBSLogic.GenerateDisclosureIncomeStatementSection.cs: this year's values are read-only, prior-year
            // values are entered only where no prior-year DISBS supplies them.
            var priorYearReadOnly = !(editable & !hasPreviousYearLastDisbs);
            // Only the functional currency type adds the OCLastYear column and its header cells.
            // AllowFC is computed separately and does not change the layout.
            var showFC = curType == CurrencyType.Functional;

            #region Local data

            // The number, percentage and exchange-rate formats come from global settings, so the
            // client formats values the same way as the other screens.
            var xmlCalcType = new CalcType
            {
                Value = "DISBS",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
            };
            // The lock text is sent only when Item1 was false. CopyFrom then copies the lock
            // entity's fields onto the built object.
            var xmlLock = new RenveFen.Data.Lock
            {
                UserName = String.Format("{0} {1}", user.FirstName, user.LastName),
                LockInfo = isLocked ? string.Empty : await LockLogic.GetLockInfo(db, lockObj),
                LockExpiry = LockLogic.GetLockExpiry(lockObj),
            };
            xmlLock = InitHelper.CopyFrom(xmlLock, lockObj);

            // CurrentViewId tells the client which view was actually shown, which is the fallback
            // view when the requested ID was 0 or unknown.
            var options = new DISBSCalcOptions
            {
                CurrentViewId = view.DISBSViewID,
                Editable = editable,
                Title = "DISBS - [" + company.CompanyName + " - " + taxPeriod.Description + "]",
                State = thisState.StateName,
                RolledBack = nextCalcLocked,
                NewFCValid = await ManagerLogic.IsFCValid(db, taxPeriod.StartDate),
                AllowReviewComments = allowReviewComments,
                GLRAvailable = glrHeader.GLRHeaderID != 0,
                CBCAvailable = await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated) & company.UseCBC,
                TBAvailable = trialBalance.CreatedByUserID != 0,
                RoyaltyAvailable = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated) & company.UseRoyalty,
                GroupsAvailable = groups.Count > 0,
                GroupCBCAvailable = groupForCBC.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage,
                CurrentYearMappingRequired = currentItemsToMap.Count > 0,
                PreviousYearMappingAvailable = previousYearMappingAvailable,
                PreviousYearMappingRequired = previousItemsToMap.Count > 0,
                // The TB versions of a period that would need a view mapped are given nowhere.
                IsViewRequireMapping = false,
            };
            // AllowFC needs two distinct currencies and a valid FC date. For example, LC and FC
            // both in the same currency give false even when NewFCValid is true.
            options.AllowFC = localCurrency.CurrencyID != functionalCurrency.CurrencyID & options.NewFCValid;
            // Mapping is required when either year still has unmapped items.
            options.MappingRequired = options.CurrentYearMappingRequired | options.PreviousYearMappingRequired;

            // Each company group is copied into the list tagged "gl".
            var xmlGroups = new XmlList("gl");
            foreach (var group in groups)
                xmlGroups.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), group));

            // Every view of the header is listed with its journal flag, so the client can offer
            // switching views and changing the journal view.
            var xmlViews = new XmlList("Views");
            foreach (var v in views)
                xmlViews.Add(new MultiViewItem { ViewId = v.DISBSViewID, Name = v.Name, UseForJournals = v.UseForJournals });
            var xmlViewGroupMappings = new XmlList("ViewGroupMappings");
            foreach (var m in viewGroupMappings)
                xmlViewGroupMappings.Add(new ViewGroupMapping { ViewId = m.DISBSViewId, GroupId = m.GroupId });

            // Each kept row yields an ID from its top row index, a sheet location and a location
            // name. A formula such as "=Sheet1!B4" becomes "Sheet1!B4".
            var xmlCells = new XmlList("wcl");
            foreach (var row in usedRows)
            {
                // Rows that IsSpecialRowEmpty reports as empty are skipped, so they produce no
                // cell entry.
                if (WorkbookUtils.IsSpecialRowEmpty(row)) continue;
                // The first cell holds "=Sheet!Cell"; the leading "=" is dropped.
                xmlCells.Add(new WorksheetCell { ID = row.TopRowIndex, SheetLocation = Convert.ToString(row[0, 0].Formula).Remove(0, 1), LocationName = Convert.ToString(row[0, 1].Value) });
            }
            // The stored worksheet mappings of the period are sent alongside the workbook cells.
            var xmlMappings = new XmlList("wml");
            foreach (var mapping in worksheetMappings)
                xmlMappings.Add(InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), mapping));

            // The CBC object carries the CBC group as its child.
            var xmlCBC = InitHelper.CopyFrom(new RenveFen.Data.CBC(), cbc);
            xmlCBC.Children.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), groupForCBC));

            // The list order matches the order the items are added, with currencies, workbook,
            // cells, mappings, views and CBC after the headers.
            var data = new XmlList("d")
            {
                xmlCalcType,
                xmlLock,
                options,
                InitHelper.CopyFrom(new CurrentCalculation { StateName = thisState.StateName, Editable = editable }, calcHeader),
                InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod),
                InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear),
                InitHelper.CopyFrom(new RenveFen.Data.Company(), company),
                InitHelper.CopyFrom(new RenveFen.Data.Journal(), journalHeader),
                xmlGroups,
                InitHelper.CopyFrom(new RenveFen.Data.CTL(), ctlHeader, ctlobHeader),
                InitHelper.CopyFrom(new RenveFen.Data.DDT(), ddtHeader),
                InitHelper.CopyFrom(new RenveFen.Data.DISBS(), disbsHeader),
                InitHelper.CopyFrom(new RenveFen.Data.GLR(), glrHeader),
                InitHelper.CopyFrom((RenveFen.Data.Currency)new LocalCurrency(), localCurrency),
                InitHelper.CopyFrom((RenveFen.Data.Currency)new FunctionalCurrency(), functionalCurrency),
                new RenveFen.Data.Workbook { ID = workbookContainer.WorkbookId },
                xmlCells,
                xmlMappings,
                xmlViews,
                xmlViewGroupMappings,
                xmlCBC,
            };

            #endregion

            #region Grid

            // The counter c assigns column indexes as columns are added, so Item is 0, ThisYear 1,
            // LastYear 2 and OCLastYear 3 only when showFC is set.
            var columns = new ColumnList();
            var c = 0;
            columns.AddColumn<string>(c++, "Item", 300, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, true);
            columns.AddColumn<decimal>(c++, "ThisYear", 100, Column.ColumnTypes.String, 50, 10);
            columns.AddColumn<decimal>(c++, "LastYear", 100, Column.ColumnTypes.String, 50, 10);
            if (showFC)
                columns.AddColumn<decimal>(c++, "OCLastYear", 100, Column.ColumnTypes.String, 50, 10);

            var rows = new RowList();
            var r = 0;
            var cells = new CellList();
            // The title cell spans all columns: 3 normally, 4 when showFC is set.
            cells.AddCell<string>(columns.ColumnIndex("Item"), options.Title, StyleName.Title, columns.Count);
            rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);

            cells = new CellList();
            // OCLastYear is headed with the current year's description because it shows a
            // current-year functional-currency value despite its name.
            cells.AddCell<string>(columns.ColumnIndex("ThisYear"), taxYear.Description, StyleName.HeaderText, null, null, CellType.Header);
            cells.AddCell<string>(columns.ColumnIndex("LastYear"), previousTaxYear.Description, StyleName.HeaderText, null, null, CellType.Header);
            if (showFC)
                cells.AddCell<string>(columns.ColumnIndex("OCLastYear"), taxYear.Description, StyleName.HeaderText, null, null, CellType.Header);
            rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);

            cells = new CellList();
            // Both value columns use the local currency code; only OCLastYear shows the functional
            // currency code.
            cells.AddCell<string>(columns.ColumnIndex("ThisYear"), localCurrency.CurrencyCode, StyleName.CurrencyHeader);
            cells.AddCell<string>(columns.ColumnIndex("LastYear"), localCurrency.CurrencyCode, StyleName.CurrencyHeader);
            if (showFC)
                cells.AddCell<string>(columns.ColumnIndex("OCLastYear"), functionalCurrency.CurrencyCode, StyleName.CurrencyHeader);
            rows.AddRow(r++, null, true, true, true, null, null, null, null, null, cells);

            // Any of these three roles counts for the Add and Delete flags on the split rows.
            var isPreparer = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");
            // All items in a section share one calculation group, so the first item's group gives
            // the section's sequence, label and code.
            foreach (var section in disbsItems.GroupBy(x => x.CalculationGroupID).OrderBy(x => x.First().CalculationGroup.Sequence))
            {
                CalculationGroup calcGroup = section.First().CalculationGroup;
                var items = section.OrderBy(x => x.CalculationItem.Sequence).ToList();

                // The row with no cells is the spacer that opens each section.
                rows.AddRow(r++, null, true, null, null, null, null, null, null, null, null);

                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.HeaderCenterBold14px, null, null, CellType.Label);
                // Group totals are plain sums of the items, with a missing prior-year value
                // counted as 0. For example, items with previous values 100 and null give a
                // LastYear total of 100.
                cells.AddCell(columns.ColumnIndex("ThisYear"), items.Sum(x => x.CurrentYearValue), StyleName.ThisYearMine, null, null, CellType.Decimal);
                cells.AddCell(columns.ColumnIndex("LastYear"), items.Sum(x => x.PreviousYearValue ?? 0m), StyleName.ThisYearMine, null, null, CellType.Decimal);
                if (showFC)
                    cells.AddCell(columns.ColumnIndex("OCLastYear"), items.Sum(x => x.FCCurrentYearValue), StyleName.ThisYearMine, null, null, CellType.Decimal);
                // The group row carries the group ID and code, which the client uses to tie item
                // rows to their section.
                rows.AddRow(r++, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, null, null, null, cells);

                foreach (var disbsItem in items)
                {
                    CalculationItem calcItem = disbsItem.CalculationItem;
                    cells = new CellList();
                    // The label cell is tagged with the DISBS item ID and follows labelReadOnly
                    // for renaming.
                    cells.AddCell(columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.AddRow, disbsItem.DISBSItemID, labelReadOnly);
                    cells.AddCell(columns.ColumnIndex("ThisYear"), disbsItem.CurrentYearValue, StyleName.Css223, null, null, CellType.SheetCell, disbsItem.DISBSItemID);
                    // The LastYear style and read-only flag both follow priorYearReadOnly, so a
                    // prior-year DISBS makes the column read-only.
                    cells.AddCell(columns.ColumnIndex("LastYear"), disbsItem.PreviousYearValue ?? 0m, priorYearReadOnly ? StyleName.ReadOnly : StyleName.PriorYear, null, null, CellType.SheetCell, disbsItem.DISBSItemID, priorYearReadOnly);
                    // A current-year value, read-only as ThisYear is: CalculateDisbs rewrites FCCurrentYearValue.
                    if (showFC)
                        cells.AddCell(columns.ColumnIndex("OCLastYear"), disbsItem.FCCurrentYearValue, StyleName.Css223, null, null, CellType.SheetCell, disbsItem.DISBSItemID);
                    // The split parent (first DISBS_A item) carries the Add the client's first split item is added by.
                    bool splitParent = split && calcGroup.GroupCode == "DISBS_A" && disbsItem == items[0];
                    // Only the split parent row gets child data, holding its Add flag and copies
                    // of its group and item.
                    rows.AddRow(r++, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, calcItem.CalculationItemID, calcItem.Sequence, null, cells, null,
                        children: splitParent ? new IXmlGenerator[] { new XmlList("d") { new AddDelete { Add = !nextCalcLocked & isPreparer }, InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup), InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem) } } : null);

                    // The view's split items go under the first item of DISBS_A, where the client
                    // adds and deletes split items: their label is the RowRowLabel the client renames
                    // through DISBS/UpdateSplitItem, their value cells the IncomeSplit cells it
                    // deletes through DISBS/DeleteSplitItem. No per-year amount of a split item is
                    // stored, so the rows carry no values.
                    if (splitParent)
                    {
                        foreach (var splitItem in splitItems)
                        {
                            cells = new CellList();
                            // Split labels are prefixed with "- " and become read-only when the
                            // next period is locked or the screen is not editable.
                            cells.AddCell(columns.ColumnIndex("Item"), "- " + splitItem.Description, null, null, null, CellType.RowRowLabel, splitItem.DISBSSplitMappingItemID, nextCalcLocked | !editable);
                            cells.AddCell(columns.ColumnIndex("ThisYear"), null, StyleName.ReadOnly, null, null, CellType.IncomeSplit, splitItem.DISBSSplitMappingItemID);
                            cells.AddCell(columns.ColumnIndex("LastYear"), null, StyleName.ReadOnly, null, null, CellType.IncomeSplit, splitItem.DISBSSplitMappingItemID);
                            var rowData = new XmlList("d")
                            {
                                new AddDelete { Add = !nextCalcLocked & isPreparer, Delete = splitItem.Sequence != -1 & !nextCalcLocked & isPreparer },
                                InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup),
                                InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem),
                            };
                            rows.AddRow(r++, null, true, null, true, calcGroup.CalculationGroupID, calcGroup.GroupCode, calcItem.CalculationItemID, calcItem.Sequence, null, cells, null, children: rowData);
                        }
                    }
                }
            }

            // Columns and rows are sorted by their indexes after everything is added.
            columns.Sort();
            rows.Sort();

            // Print headings repeat the label column and the first three rows, which are the
            // title, year and currency rows.
            var grid = new Grid
            {
                PrintData = new PrintData { HeadingColumns = 1, HeadingRows = 3 },
                Styles = await GlobalLogic.GetGlobalStyleList(db),
                Columns = columns,
                Rows = rows,
            };

            #endregion

            // The metadata list and grid are returned together as one result.
            return new GridResult(data, grid);
        }
    }
}
