/*
 * Builds the data the income tax liability screen loads for one tax period: a nested XML list of
 * headers, options, lock, journal and workbook-mapping data, plus a grid of columns and rows.
 * Every record is read from the database and from the period's stored workbook before anything is
 * built. An attempt to take the edit lock, together with the user's roles, then decides whether
 * the grid is editable. There is one column per tax year in the ITL history, and the rows walk
 * calculation groups and their journal items. Each tax year's stored LC values are summed into a
 * shared totals dictionary, which feeds the closing totals row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Data;
using RenveFen.Data.Grid;
using SpreadsheetGear;
using RenveFen.Data.CalcOptions;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Data.Helpers;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// showFC adds the four exchange-rate columns and the OER, AER and CER rate cells. lockInfo
        /// goes only to the lock attempt, and roles feed the editability, review-comment and
        /// capture-only checks. Fields of every looked-up record are read directly without null
        /// checks, so the method relies on each selector returning an object for this period and
        /// company.
        /// </summary>
        internal static GridResult CreateITLXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            //
            // Prepare Data
            //
            
            var thisCalculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "ITL");

            // Fetch headers and settings
            var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            // The opening-balance header is looked up by company rather than by tax period, so
            // every period of a company shares it. The ITL header on the next line is specific to
            // the period.
            var ITLOBHeader = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);
            var ITLHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);
            // The company comes from the ITL header's CompanyID, while other lookups use
            // calcHeader.CompanyID, so both headers are expected to belong to the same company.
            var thisCompany = DatabaseSelector.SelectCompany(db, ITLHeader.CompanyID);
            var thisTaxPeriod = DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            var thisTaxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);
            var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, thisCompany.CompanyID);
            var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.CalcHeaderID);
            // Only the non-FC tax journal items are loaded. The same list feeds both the gl XML
            // list and the item rows of the grid.
            var journalItems = DatabaseSelector.SelectTaxJournalItemsNonFC(db, taxJournalHeader.TaxJournalHeaderID);
            var calcGroupList = FetchHelper.SelectCalculationGroupsITLByHeader(db, ITLHeader.ITLHeaderID);
            var calcItemList = FetchHelper.SelectCalculationItemsITLByITLHeader(db, ITLHeader.ITLHeaderID);
            var DDTHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, calcHeader.CompanyID, taxPeriodID);
            var DISBSHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, calcHeader.CompanyID, taxPeriodID);
            var GLRHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);
            var groupList = FetchHelper.SelectGroupsByCompany(db, thisCompany.CompanyID);
            var allStates = DatabaseSelector.SelectAllCalculationStates(db);
            var currentCalcState = allStates.FilterItem(calcHeader.CalculationStateID);
            var itlItems = DatabaseSelector.SelectITLItems(db, ITLHeader.ITLHeaderID);
            // The Excel metas for the "TP" calculation of this period are narrowed to ITL items.
            // They supply every per-year value placed in the grid.
            var itlMetaList = DatabaseSelector.SelectExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodID).FilterByItemType("ITL");
            var reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, thisCalculationType.CalculationTypeID);
            // The order of this list sets the order of the tax-year columns and the keys of the
            // totals dictionaries. Its last entry is taken as the year that holds the opening
            // balance.
            var taxYearList = FetchHelper.SelectTaxYearsForITLHistoryByITLHeader(db, ITLHeader.ITLHeaderID);
            var prevTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
            var prevITLHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, prevTaxPeriod.TaxPeriodID);
            var prevITLItems = new List<ITLItem>();
            var prevCalcItemList = new List<CalculationItem>();
            var prevCalcGroupList = new List<CalculationGroup>();
            // The previous-period lists stay empty when the previous period resolves to the same
            // ITL header as this period. That keeps this period's own items from being loaded as
            // prior-period data.
            if (prevITLHeader.ITLHeaderID != ITLHeader.ITLHeaderID)
            {
                prevITLItems = DatabaseSelector.SelectITLItems(db, prevITLHeader.ITLHeaderID);
                prevCalcItemList = FetchHelper.SelectCalculationItemsITLByITLHeader(db, prevITLHeader.ITLHeaderID);
                prevCalcGroupList = FetchHelper.SelectCalculationGroupsITLByHeader(db, prevITLHeader.ITLHeaderID);
            }
            var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);
            var nextCalcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
            // The next period's calculation state is checked later: a "Locked" next calculation
            // marks this one as rolled back in the options.
            var nextCalcState = allStates.FilterItem(nextCalcHeader.CalculationStateID);
            // lastTaxYear.TaxYearID is read two lines down without a check, so the ITL history
            // must contain at least one tax year.
            var lastTaxYear = taxYearList.LastOrDefault();
            var groupA = calcGroupList.FilterByCode("ITL_A");
            // This is the ITL_A group's item for the last tax year. Its Value and FCValue become
            // the LC and FC opening balances of the ITL element.
            var cbaItem = itlItems.FilterByGroupAndTaxYear(groupA.CalculationGroupID, lastTaxYear.TaxYearID);
            // Both the local and the functional currency are resolved as of the period's end date,
            // then expanded to full currency records for their codes.
            var obLC = FetchHelper.SelectLC(db, calcHeader.CompanyID, thisTaxPeriod.EndDate);
            var lc = DatabaseSelector.SelectCurrency(db, obLC.CurrencyID);
            var obFC = FetchHelper.SelectFC(db, calcHeader.CompanyID, thisTaxPeriod.EndDate);
            var fc = DatabaseSelector.SelectCurrency(db, obFC.CurrencyID);
            var today = GlobalLogic.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, obLC.CurrencyID, obFC.CurrencyID);
            // With LC code AAA and FC code BBB and no swap, the pre-swap label is "AAA / BBB" and
            // the post-swap label is "BBB / AAA". When SwapRate is set, both labels reverse. Each
            // rate row later chooses between the two by its own swap flag.
            string exchangeRateStringPreSwap = $"{lc.CurrencyCode} / {fc.CurrencyCode}";
            string exchangeRateStringPostSwap = $"{fc.CurrencyCode} / {lc.CurrencyCode}";
            if (today.SwapRate)
            {
                exchangeRateStringPreSwap = $"{fc.CurrencyCode} / {lc.CurrencyCode}";
                exchangeRateStringPostSwap = $"{lc.CurrencyCode} / {fc.CurrencyCode}";
            }
            var fcValidDate = ManagerLogic.GetFCValidDate(db);
            // The flag is true only when the period starts on or after the configured FC valid
            // date. It drives NewFCValid and gates AllowFC.
            var backwardsFCValid = thisTaxPeriod.StartDate >= fcValidDate;
            var workbook = WorkbookHelper.GetOrAddWorkbookByCompanyCalculationTypeAndID(db, thisCompany.CompanyID, "TP", thisTaxPeriod.TaxPeriodID);
            List<IRange> mappingRows = new List<IRange>();
            // The workbook record's OriginalFile is opened in memory. The used rows of its mapping
            // worksheet become the wcl XML list further down.
            IWorkbook wb = WorkbookUtils.OpenWorkbook(workbook.OriginalFile);
            IWorksheet mappingWorksheet = WorkbookUtils.GetMappingWorksheet(wb);
            mappingRows = WorkbookUtils.GetUsedRows(mappingWorksheet);
            var wmList = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodID);
            // CBC is enabled only when the manager check passes for the calculation's creation
            // date and the company also has UseCBC set.
            var enableCBC = ManagerLogic.IsCBCValid(db, calcHeader.DateCreated) && thisCompany.UseCBC;
            var groupCBC = DatabaseSelector.SelectGroupForCBC(db);
            // This is true when any income category of the calculation has IsRefined set to any
            // value, false included. Only an unset value counts as absent.
            var includesRefinedIncome = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.CalcHeaderID).Any((cic) => { return cic.IsRefined != null; });
            var showRoyalty = ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated) && thisCompany.UseRoyalty;
            // Royalty data is marked available only when royalty is shown and refined income is
            // present.
            var royaltyAvailable = showRoyalty && includesRefinedIncome;
            var trialBalance = DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodID);
            //
            // Lock Status
            //
            bool editable = false;
            // Is the next calculation locked?
            bool nextCalcLocked = (nextCalcState.StateName == "Locked");
            // Try to acquire lock
            var lockResult = AccessLogic.TryGetLock(db, lockInfo);
            // Item1 tells whether this call holds the lock, and Item2 is the lock record. The user
            // shown as holder is always the creator of that record, whether or not this call
            // acquired it.
            bool acquiredLock = lockResult.Item1;
            var thisLock = lockResult.Item2;
            var lockedByUser = DatabaseSelector.SelectUser(db, thisLock.CreatedByUserID);
            if (acquiredLock)
            {
                // Without the lock the grid stays read-only whatever the roles are. With it,
                // IsCalculationEditable makes the final decision.
                editable = IsCalculationEditable(db, taxPeriodID, roles);
            }
            var allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, calcHeader.CalculationStateID, allStates, reviewComments.Count);
            var captureOnly = false;
            // Capture-only applies only when that role is the user's sole role. The same role
            // combined with any other role leaves captureOnly false.
            if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
            {
                captureOnly = true;
            }

            var percentageFormat = GlobalLogic.CreatePercentageFormat(db);

            var calcType = new CalcType()
            {
                Value = thisCalculationType.Code,
                NumberFormat = GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = percentageFormat,
                ExchangeRateFormat = GlobalLogic.CreateExchangeRateFormat(db)
            };

            // When this call holds the lock, LockInfo is an empty string. Otherwise LockLogic
            // describes the existing lock. CopyFrom then fills the remaining fields from the lock
            // record.
            var lockXml = new Data.Lock
            {
                UserName = $"{lockedByUser.FirstName} {lockedByUser.LastName}",
                LockInfo = (acquiredLock ? string.Empty : LockLogic.GetLockInfo(db, thisLock)),
                LockExpiry = LockLogic.GetLockExpiry(thisLock)
            }.CopyFrom(thisLock);

            // Several availability flags treat an ID of 0 as "record not found": GLR header, trial
            // balance creator and CBC group. AllowFC additionally requires that local and
            // functional currency differ.
            var calculationOptions = new GeneralCalcOptions
            {
                Editable = editable,
                Title = $"ITL - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]",
                State = currentCalcState.StateName,
                RolledBack = nextCalcLocked,
                NewFCValid = backwardsFCValid,
                AllowFC = (lc.CurrencyID != fc.CurrencyID) && backwardsFCValid,
                AllowReviewComments = allowReviewComments,
                GLRAvailable = GLRHeader.GLRHeaderID != 0,
                CBCAvailable = enableCBC,
                TBAvailable = trialBalance.CreatedByUserID != 0,
                AllowRoyalty = showRoyalty,
                RoyaltyAvailable = royaltyAvailable,
                GroupsAvailable = groupList.Count > 0,
                GroupCBCAvailable = groupCBC.GroupID != 0,
                IncludeReviewStage = thisCompany.IncludeReviewStage,
            };

            var calculation = new CurrentCalculation().CopyFrom(calcHeader);

            // StateName is filled from the next calculation's state. CopyFrom then copies the next
            // header's fields on top.
            var nextCalculation = new NextCalculation() { StateName = nextCalcState.StateName }.CopyFrom(nextCalcHeader);

            var taxPeriod = new Data.TaxPeriod().CopyFrom(thisTaxPeriod);

            var currentTaxYear = new Data.TaxYear().CopyFrom(thisTaxYear);

            var company = new Data.Company().CopyFrom(thisCompany);

            var tax = new Journal().CopyFrom(taxJournalHeader);

            // One Data.Group is added per tax journal group, holding that group's non-FC items
            // sorted by AccountNo. Each row carries id, account, description, rounded LC and
            // rounded FC in that order. For example, group 7 gets the code "jg7".
            var gl = new XmlList("gl");
            groupList.ForEach((group) =>
            {
                var list = journalItems.FilterByGroup(group.TaxJournalGroupID).OrderBy(item => item.AccountNo).ToList();
                var tb = new Data.Group();
                tb.GroupID = group.TaxJournalGroupID;
                tb.Linked = group.Linked;
                tb.Code = $"jg{tb.GroupID}";
                tb.GroupDescription = group.Description;
                list.ForEach((item) =>
                {
                    var content = new List<string>()
                    {
                        item.TaxJournalItemID.ToString(),
                        item.AccountNo,
                        item.Description,
                        item.LC.ToRounded(),
                        item.FC.ToRounded()
                    };
                    tb.AddRow("gll", content);
                });
                gl.Add(tb);
            });

            // Closing balances are derived from the full item list, while the opening balances
            // come from the single ITL_A item of the last tax year. CopyFrom then merges the ITL
            // header and the opening-balance header.
            var closingBalance = itlItems.FilterClosingBalance();
            var fcClosingBalance = itlItems.FilterFCClosingBalance();
            var itl = new Data.ITL
            {
                OpeningBalance = cbaItem.Value,
                ClosingBalance = closingBalance,
                FCOpeningBalance = cbaItem.FCValue,
                FCClosingBalance = fcClosingBalance
            }.CopyFrom(ITLHeader, ITLOBHeader);

            // When no last accepted tax year is recorded, ITLYear is built from an empty TaxYear.
            // Otherwise that year is looked up in the ITL history list, not in the database.
            var taxYearITL = new Framework.Model.Entities.TaxYear();
            if (ITLOBHeader.LastAcceptedTaxYearID != null)
            {
                taxYearITL = taxYearList.FilterItem((int)ITLOBHeader.LastAcceptedTaxYearID);
            }
            var ITLYear = new Data.TaxYear().CopyFrom(taxYearITL);

            var DDT = new Data.DDT().CopyFrom(DDTHeader);

            var DISBS = new Data.DISBS().CopyFrom(DISBSHeader);

            var GLR = new Data.GLR().CopyFrom(GLRHeader);

            var functionalCurrency = new FunctionalCurrency().CopyFrom(fc);

            var localCurrency = new LocalCurrency().CopyFrom(lc);

            // Only the workbook's ID is placed in the XML. The file contents are used solely to
            // build wcl.
            var workbookXml = new Data.Workbook { ID = workbook.WorkbookID };

            var wcl = new XmlList("wcl");
            mappingRows.ForEach((row) =>
            {
                // Column 0 of each used mapping row carries the list group ID. The four ranges
                // below are read from the same mapping row, columns 6 to 13, taken
                // as start and end pairs. They are prefixed
                // with the sheet name.
                var listGroupID = row.Cells[0, 0].Value.ToString();
                var content = new List<string>
                {
                    listGroupID,
                    $"{row.Worksheet.Name}!{row.Cells[0, 6].Value}:{row.Cells[0, 7].Value}",
                    $"{row.Worksheet.Name}!{row.Cells[0, 8].Value}:{row.Cells[0, 9].Value}",
                    $"{row.Worksheet.Name}!{row.Cells[0, 10].Value}:{row.Cells[0, 11].Value}",
                    $"{row.Worksheet.Name}!{row.Cells[0, 12].Value}:{row.Cells[0, 13].Value}"
                };
                // Each mapping row yields one "wc" row of five strings. For example, sheet Map
                // with "A1" in column 6 and "C5" in column 7 gives "Map!A1:C5" as the first range.
                wcl.AddRow("wc", content);
            });

            var wml = new XmlList("wml");
            // Each worksheet mapping becomes a "wm" row with its values in a fixed order: list
            // group, TB column, previous-year column, current-year column and difference.
            wmList.ForEach((wm) =>
            {
                var content = new List<string>
                {
                    wm.ListGroupID.ToString(),
                    wm.TBColumn.ToString(),
                    wm.PrevYearColumn.ToString(),
                    wm.CurrYearColumn.ToString(),
                    wm.Difference.ToString()
                };
                wml.AddRow("wm", content);
            });

            //
            // Prepare Grid Data
            //
            var cl = new ColumnList();

            bool addColumn = false;
            bool deleteColumn = false;

            string[] roleNames = roles;
            int colIndex = 0;
            // Column indexes come from incrementing colIndex, so the call order sets the layout.
            // Item is column 0, the two spacers are 1 and 2, Totals is 3, and tax years start at
            // 4. With three tax years, the years occupy 4 to 6 and the FC columns 7 to 10.
            cl.AddColumn<string>(colIndex++, "Item", 200, Column.ColumnTypes.date, 50, 10, locked: true, remainsInGrid: true);

            cl.AddColumn<string>(colIndex++, "SpacerReviewComment", 25, Column.ColumnTypes.spacer, 25, 25, null, "blank", locked: true);

            cl.AddColumn<string>(colIndex++, "SpacerJournalDetails", 25, Column.ColumnTypes.spacer, 25, 25, null, "blank", locked: true);

            cl.AddColumn<decimal>(colIndex++, "Totals", 70, Column.ColumnTypes.date, 50, 10, locked: true);

            F.DoTimes(0, taxYearList.Count, (index) =>
            {
                var taxYear = taxYearList[index];
                // A tax-year column can be added or deleted only when the grid is editable, the
                // matching addColumn or deleteColumn switch is on, and the year is not blocked by
                // a read-only archive.
                cl.AddColumn(colIndex++, taxYear.Caption, 20, Column.ColumnTypes.date, 20, 25, true, editable, 
                    (editable && !(ManagerLogic.IsReadOnlyArchive(db) && taxYear.ReadOnlyArchive)) && addColumn, 
                    (editable && !(ManagerLogic.IsReadOnlyArchive(db) && taxYear.ReadOnlyArchive)) && deleteColumn);
            });

            // The FC columns come after every tax-year column, so their indexes shift with the
            // length of the history.
            if (showFC)
            {
                cl.AddColumn<string>(colIndex++, "FCSpacerRates", 40, Column.ColumnTypes.date, 40, 40, locked: true);
                cl.AddColumn<string>(colIndex++, "FCRateLabel", 50, Column.ColumnTypes.date, 50, 50, locked: true);
                cl.AddColumn<string>(colIndex++, "FCCurLabel", 70, Column.ColumnTypes.date, 70, 70, locked: true);
                cl.AddColumn<decimal>(colIndex++, "FCRate", 80, Column.ColumnTypes.date, 80, 80, locked: true);
            }

            //
            // Prepare Grid Elements
            //
            // Totals
            Dictionary<int, decimal> totals = new Dictionary<int, decimal>();
            // Every tax year starts at zero. Dictionary.Add throws on a repeated key, so TaxYearID
            // must be unique within taxYearList.
            Dictionary<int, decimal> ppTotals = new Dictionary<int, decimal>();
            taxYearList.ForEach((taxYear) =>
            {
                decimal total = 0.00M;
                decimal ppTotal = 0.00M;
                totals.Add(taxYear.TaxYearID, total);
                ppTotals.Add(taxYear.TaxYearID, ppTotal);
            });

            //get specific role for permission checks
            bool addDeleteAllowed = false;
            if (roleNames.Contains("Preparer") || roleNames.Contains("Reviewer") || roleNames.Contains("Approver"))
            {
                addDeleteAllowed = true;
            }
            //rows and cell list
            var rl = new RowList();
            CellList cellList = new CellList();
            // Both branches build the same title, label, group, item, comment and total rows. The
            // FC branch differs in two ways: it merges the rate cells into the first item rows,
            // and its grand total cell is named "CrossTotal".
            if (showFC)
            {
                int currentRow = 0;

                //title row
                cellList = new CellList();//new data
                // The title names the company and period, and cl.Count is passed with it.
                cellList.AddCell<string>(cl.ColumnIndex("Item"), $"Income Tax Liability - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]", StyleName.Editable, cl.Count);
                rl.AddRow(currentRow++, isHeader: true, isLocked: true, cellList: cellList);

                // label row
                cellList = new CellList();//new data
                cellList.AddCell<string>(cl.ColumnIndex("Totals"), "Totals", StyleName.Date);
                taxYearList.ForEach((taxYear) =>
                {
                    var total = new XmlList<RenveFen.Utilities.XmlElement>("total");
                    var addPrompt = total.AddRow("totalItem", new List<string> { $"it{taxYear.TaxYearID}", "Total" });
                    // The totals dictionary is still all zeros when this row is built, because
                    // item values are added later. Each cell also carries a "total" element naming
                    // its year, for example it12 for TaxYearID 12.
                    cellList.AddCell(cl.ColumnIndex(taxYear.Caption), totals[taxYear.TaxYearID], StyleName.Integer, xmlgens: total);
                });
                rl.AddRow(currentRow++, isHeader: true, isLocked: true, cellList: cellList);

                //OER
                int erIndex = 0;
                // Three prepared rate cell lists are held here, opening then average then closing.
                // Each is rounded to the configured exchange-rate decimal places and labelled by
                // the rate's own swap flag.
                List<CellList> erTable = new List<CellList>();
                cellList = new CellList();//new data
                cellList.AddCell(cl.ColumnIndex("FCRateLabel"), "OER", StyleName.Date);
                cellList.AddCell(cl.ColumnIndex("FCCurLabel"), (today.ERItem.SwapOpening ? exchangeRateStringPostSwap : exchangeRateStringPreSwap));
                cellList.AddCell(cl.ColumnIndex("FCRate"), Math.Round(today.ERItem.OpeningRate, GlobalLogic.GetExchangeRateDecimalPlaces(db)), StyleName.Float);
                erTable.Add(cellList);

                //AER
                cellList = new CellList();//new data
                cellList.AddCell(cl.ColumnIndex("FCRateLabel"), "AER", StyleName.Date);
                cellList.AddCell(cl.ColumnIndex("FCCurLabel"), (today.ERItem.SwapAverage ? exchangeRateStringPostSwap : exchangeRateStringPreSwap));
                cellList.AddCell(cl.ColumnIndex("FCRate"), Math.Round(today.ERItem.AverageRate, GlobalLogic.GetExchangeRateDecimalPlaces(db)), StyleName.Float);
                erTable.Add(cellList);

                //CER
                cellList = new CellList();//new data
                cellList.AddCell(cl.ColumnIndex("FCRateLabel"), "CER", StyleName.Date);
                cellList.AddCell(cl.ColumnIndex("FCCurLabel"), (today.ERItem.SwapClosing ? exchangeRateStringPostSwap : exchangeRateStringPreSwap));
                cellList.AddCell(cl.ColumnIndex("FCRate"), Math.Round(today.ERItem.ClosingRate, GlobalLogic.GetExchangeRateDecimalPlaces(db)), StyleName.Float);
                erTable.Add(cellList);

                //group rows
                bool wroteCurrencies = false;
                calcGroupList.ForEach((group) =>
                {
                    // add the group heading row
                    rl.AddRow(currentRow++, isGroup: true, isLocked: true, groupID: group.CalculationGroupID);

                    // add the item rows
                    var groupItemList = journalItems.FilterByGroup(group.CalculationGroupID).ToList();
                    groupItemList.ForEach((item) =>
                    {
                        // now we add the items
                        cellList = new CellList();//new data
                        cellList.AddCell(cl.ColumnIndex("Item"), item.AccountNo, cellType: CellType.Text);

                        // erIndex counts item rows across all groups, so the first item row in the
                        // grid gets the OER cells, the second AER and the third CER, and later
                        // items get none. If there are fewer than three items, the remaining rates
                        // do not appear.
                        if (erIndex < erTable.Count)
                        {
                            foreach (var erCell in erTable[erIndex])
                            {
                                cellList.Add(erCell);
                            }
                        }
                        erIndex++;

                        taxYearList.ForEach((taxYear) =>
                        {
                            // Each cell takes the first meta for this journal item whose Type is
                            // "LC", whose Year is not "PY" and whose tax year matches. A missing
                            // meta gives 0.00, and the same value is added to that year's running
                            // total.
                            var frItem = itlMetaList.Where(w => w.ItemID == item.TaxJournalItemID && w.Type == "LC" && w.Year != "PY" && w.TaxYearID == taxYear.TaxYearID).FirstOrDefault();
                            cellList.AddCell(cl.ColumnIndex(taxYear.Caption), (frItem != null ? frItem.Value.Decimal() : 0.00M), StyleName.Integer);
                            totals[taxYear.TaxYearID] += (frItem != null ? frItem.Value.Decimal() : 0.00M);
                        });
                        rl.AddRow(currentRow++, isLocked: true, cellList: cellList);

                        // also add comments if we need them
                        if (allowReviewComments)
                        {
                            // With review comments allowed, a comment row follows every item row,
                            // so currentRow advances by two per item.
                            rl.AddRow(currentRow++, isComment: true, isLocked: true);
                        }
                    });
                });

                // add the totals row at the very end
                rl.AddRow(currentRow++);
                // A bare row was added just above, so the totals row sits one row below the last
                // item or comment row.
                cellList = new CellList();//new data
                cellList.AddCell(cl.ColumnIndex("Item"), "Total", StyleName.CrossTotal, cellType: CellType.Text);
                // The grand total is the sum of the per-year totals. For example, year totals of
                // 100 and 250 give 350 in the Totals column.
                decimal grandTotal = 0;
                taxYearList.ForEach((taxYear) =>
                {
                    cellList.AddCell(cl.ColumnIndex(taxYear.Caption), totals[taxYear.TaxYearID], StyleName.DateHighlighted, footerTotal: true);

                    grandTotal += totals[taxYear.TaxYearID];
                });
                // add the grand cross total
                cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, StyleName.GrandCrossTotal, cellType: CellType.CrossTotal, name: "CrossTotal");
                // The totals row is identified by the "ITL_TOTAL" code.
                rl.AddRow(currentRow++, null, true, null, true, null, "ITL_TOTAL", cellList: cellList);
            }
            else
            {
                int currentRow = 0;

                // title row
                cellList = new CellList();//new data
                cellList.AddCell<string>(cl.ColumnIndex("Item"), $"Income Tax Liability - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]", StyleName.Editable, cl.Count);
                rl.AddRow(currentRow++, isHeader: true, isLocked: true, cellList: cellList);

                // label row
                cellList = new CellList();//new data
                // Unlike the FC branch, the Totals label is added with an explicit CellType.Label
                // and the extra -102 argument.
                cellList.AddCell<string>(cl.ColumnIndex("Totals"), $"Totals", StyleName.Date, null, null, CellType.Label, -102);
                taxYearList.ForEach((taxYear) =>
                {
                    var total = new XmlList<RenveFen.Utilities.XmlElement>("total");
                    var addPrompt = total.AddRow("totalItem", new List<string> { $"it{taxYear.TaxYearID}", "Total" });
                    cellList.AddCell(cl.ColumnIndex(taxYear.Caption), totals[taxYear.TaxYearID], StyleName.Integer, xmlgens: total);
                });
                rl.AddRow(currentRow++, isHeader: true, isLocked: true, cellList: cellList);

                //group rows
                bool wroteCurrencies = false;

                calcGroupList.ForEach((group) =>
                {
                    // add the group heading row
                    rl.AddRow(currentRow++, isGroup: true, isLocked: true, groupID: group.CalculationGroupID);

                    // add the item rows
                    var groupItemList = journalItems.FilterByGroup(group.CalculationGroupID).ToList();
                    groupItemList.ForEach((item) =>
                    {
                        // now we add the items
                        cellList = new CellList();//new data
                        cellList.AddCell(cl.ColumnIndex("Item"), item.AccountNo, cellType: CellType.Text);

                        taxYearList.ForEach((taxYear) =>
                        {
                            // The lookup and accumulation here match the FC branch exactly, so the
                            // year totals agree whether or not showFC is set.
                            var frItem = itlMetaList.Where(w => w.ItemID == item.TaxJournalItemID && w.Type == "LC" && w.Year != "PY" && w.TaxYearID == taxYear.TaxYearID).FirstOrDefault();
                            cellList.AddCell(cl.ColumnIndex(taxYear.Caption), (frItem != null ? frItem.Value.Decimal() : 0.00M), StyleName.Integer);
                            totals[taxYear.TaxYearID] += (frItem != null ? frItem.Value.Decimal() : 0.00M);
                        });
                        rl.AddRow(currentRow++, isLocked: true, cellList: cellList);

                        // also add comments if we need them
                        if (allowReviewComments)
                        {
                            rl.AddRow(currentRow++, isComment: true, isLocked: true);
                        }
                    });
                });

                // add the totals row at the very end
                rl.AddRow(currentRow++);
                cellList = new CellList();//new data
                cellList.AddCell(cl.ColumnIndex("Item"), "Total", StyleName.CrossTotal, cellType: CellType.Text);
                decimal grandTotal = 0;
                taxYearList.ForEach((taxYear) =>
                {
                    cellList.AddCell(cl.ColumnIndex(taxYear.Caption), totals[taxYear.TaxYearID], StyleName.DateHighlighted, footerTotal: true);

                    grandTotal += totals[taxYear.TaxYearID];
                });
                // add the grand cross total
                cellList.AddCell(cl.ColumnIndex("Totals"), grandTotal, StyleName.GrandCrossTotal, cellType: CellType.CrossTotal, name: "GrandCrossTotal");
                rl.AddRow(currentRow++, null, true, null, true, null, "ITL_TOTAL", cellList: cellList);
            }

            // perform a quick sort
            cl.Sort();
            // Columns and rows are sorted before they are placed in the grid.
            rl.Sort();

            // fetch the PrintData
            var printdata = new PrintData
            {
                HeadingColumns = 1,
                HeadingRows = 2,
                Landscape = true
            };

            // fetch the default stylelist
            var styles = GlobalLogic.GlobalStyleList;

            // construct the XML.
            XmlList xml = new XmlList("d");
            // Children are added in a fixed order, so the "d" list always begins with the
            // calculation type and ends with the worksheet mappings.
            xml.Add(calcType);
            xml.Add(lockXml);
            xml.Add(calculationOptions);
            xml.Add(calculation);
            xml.Add(nextCalculation);
            xml.Add(taxPeriod);
            xml.Add(currentTaxYear);
            xml.Add(company);
            xml.Add(tax);
            xml.Add(gl);
            xml.Add(itl);
            xml.Add(ITLYear);
            xml.Add(DDT);
            xml.Add(DISBS);
            xml.Add(GLR);
            xml.Add(localCurrency);
            xml.Add(functionalCurrency);
            xml.Add(workbookXml);
            xml.Add(wcl);
            xml.Add(wml);

            // Print settings repeat one heading column and two heading rows. Those rows are the
            // title and label rows that both branches build first.
            var gridNormal = new Data.Grid.Grid
            {
                PrintData = printdata,
                Styles = styles,
                Columns = cl,
                Rows = rl
            };

            // The XML and the grid are returned together. Neither is used elsewhere in this method
            // once built.
            return new GridResult(xml, gridNormal);
        }
    }
}
