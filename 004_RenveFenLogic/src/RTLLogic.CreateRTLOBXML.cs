/*
 * Builds the grid and XML datasets for the Royalty Tax Liability opening-balance screen of one tax
 * period. The method first stops with a NoDataException unless at least one RTCIncomeType has
 * income categories. It then loads the headers, groups, items and history years it needs and works
 * out lock, edit and add/delete rights from the lock result, roles, roll-forward and next-period
 * state. Next it lays out columns (Item, Totals, one per history year) and rows: a title, a year
 * header, then a separator, group row and item rows for each calculation group, and finally a
 * grand total. Per-year totals are accumulated while cells are created. The sorted columns and
 * rows go into a Grid, and the descriptive records go into an XmlList, which are returned
 * together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Data;
using static RenveFen.Logic.RTCLogic;
using core = RenveFen.Data;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        public static async Task<GridResult> CreateRTLOBXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            CalcHeader cah = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            // Income categories of the period's calculation are grouped by RTCIncomeType; this
            // dictionary is used only for the empty check below.
            Dictionary<RTCIncomeType, List<CompanyIncomeCategory>> income = GetRoyaltyCICSplit(FetchHelper.SelectIncomeCategoriesByCalculation(db, cah.Id));
            List<RTCIncomeType> enums = MiscUtils.GetEnumEnumerable<RTCIncomeType>().ToList();
            // The loop runs over a copy from ToList() because removing from enums while
            // enumerating enums itself would throw InvalidOperationException.
            foreach (RTCIncomeType enu in enums.ToList())
            {
                if (income[enu].Count == 0)
                {
                    enums.Remove(enu);
                }
            }

            // If every income type had an empty category list, nothing is marked refined or
            // unrefined and the grid is not built.
            if (enums.Count == 0)
            {
                throw new NoDataException("There are no income categories marked as refined or unrefined");
            }

            DatabaseSelector.SelectCalculationTypeByCode(db, "RTL");
            Company company = await DatabaseSelector.SelectCompany(db, cah.CompanyId);
            TaxPeriod currentTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, currentTaxPeriod.TaxYearID);

            // returns the first RTL header of the company record to check if calc has been rolled forward
            RTLHeader rtlFirst = DatabaseSelector.SelectFirstRTLHeaderByCompany(db, cah.CompanyId);
            // A first RTL header with creator id 0 counts as rolled forward. This flag gives the
            // year columns their Add flag, and without it no column or RTL_H row can be deleted or
            // added.
            bool rtledOver = rtlFirst.CreatedByUserID == 0;

            RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);
            RTLOBHeader rtlObHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, cah.CompanyId);
            // These items hold every stored opening-balance value for the company, across all
            // groups, items and history years; the later filters pick from this list.
            List<RTLOBItem> rtlObItems = DatabaseSelector.SelectRTLOBItems(db, rtlObHeader.RTLOBHeaderID);

            CalculationTemplate templateRTL = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, cah.CompanyId, "Royalty Tax Liability");
            List<CalculationGroup> calcGroupsRTL = DatabaseSelector.SelectCalculationGroupsByTemplate(db, templateRTL.CalculationTemplateID);
            // Only items belonging to this opening-balance header are loaded, and they drive the
            // item rows under each group.
            List<CalculationItem> calcItemsRTL = FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeader(db, rtlObHeader.RTLOBHeaderID);

            TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, cah.Id);
            DDTHeader ddt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, cah.CompanyId, taxPeriodID);
            DISBSHeader disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, cah.CompanyId, taxPeriodID);
            GLRHeader glr = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, cah.CompanyId, currentTaxPeriod.TaxPeriodID);
            List<RenveFen.Framework.Model.Entities.Group> groups = await FetchHelper.SelectGroupsByCompany(db, cah.CompanyId);
            List<CalculationState> calcStatesAll = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState csState = calcStatesAll.FilterItem(cah.CalculationStateId);

            // The order of these history years sets the order of the year columns. The last entry
            // is the one year RTL_A shows and the only column whose delete flag can be set.
            var rtlObYears = FetchHelper.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(db, rtlObHeader.RTLOBHeaderID);
            var nextPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, currentTaxPeriod);
            CalcHeader nextCah = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextPeriod.TaxPeriodID);
            // The next period's state sets rolledBack: when its name is "Locked", description
            // cells and RTL_H add/delete stay off even for an editing user.
            CalculationState nextState = calcStatesAll.FilterItem(nextCah.CalculationStateId);
            // lastObYear is null when there are no history years, so year id 0 is used for the
            // lookup then.
            TaxYear lastObYear = rtlObYears.LastOrDefault();

            var group = calcGroupsRTL.FilterByCode("RTL_A");
            // The first item for group RTL_A in the last history year supplies the opening balance
            // written to the RTL dataset below.
            var rtlItemsForFirstGroup = rtlObItems.FilterByGroupAndTaxYear(group.CalculationGroupID, lastObYear?.TaxYearID ?? 0);

            // Only the workbook id of the rendered "TP" workbook is used, for the Workbook
            // dataset.
            RenderedWorkbookContainer rwc = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", currentTaxPeriod.TaxPeriodID, lockInfo.UserID);
            // CBC is offered only when it is valid for the calculation's creation date and the
            // company has it switched on.
            bool useCBC = await ManagerLogic.IsCBCValid(db, cah.DateCreated) && company.UseCBC;
            var groupForCBC = DatabaseSelector.SelectGroupForCBC(db);
            MergedReport tbReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodID);
            var editable = false;
            var rolledBack = nextState.StateName == "Locked";

            // Item1 says whether this caller holds the editing lock. Item2 is the lock record,
            // whose creator's name is shown and whose details are sent when the caller does not
            // hold it.
            var kvp = await AccessLogic.TryGetLock(db, lockInfo);
            var editingLock = kvp.Item1;
            var testLock = kvp.Item2;
            var user = await DatabaseSelector.SelectUser(db, testLock.CreatedByUserID);
            if (editingLock)
            {
                // Editability is checked only for the lock holder; without the lock editable stays
                // false whatever the roles.
                editable = await CTLLogic.IsCalculationEditable(db, taxPeriodID, roles);
            }
            // True only when the caller's sole role is "Preparer (Capture Only)". Through
            // capOnlyEdit it makes group and item description cells read-only.
            var lockView = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");
            var capOnlyEdit = lockView;

            string perfFormat = await GlobalLogic.CreatePercentageFormat(db);
            core.CalcType ct = new core.CalcType()
            {
                Value = "RTL",
                PercentageFormat = perfFormat,
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            core.Lock lck = new core.Lock()
            {
                UserName = $"{user.FirstName} {user.LastName}",
                LockInfo = editingLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, testLock),
                LockExpiry = LockLogic.GetLockExpiry(testLock)
            };
            // The dataset added to the XML is the one returned by CopyFrom, with the lock record's
            // fields applied to lck.
            var workbookLock = lck.CopyFrom(testLock);

            var title = "RTL O/B";
            // An opening balance that has not been accepted yet is shown as a capture screen.
            if (!rtlObHeader.IsAccepted)
            {
                title = "RTL - Capture O/B";
            }

            // Availability flags are derived from loaded records: a nonzero GLR header id, a
            // nonzero CBC group id, a trial balance with a nonzero creator and a non-empty group
            // list each turn on their feature.
            GeneralCalcOptions cal = new GeneralCalcOptions
            {
                Editable = editable,
                Title = $"{title} - [{company.CompanyName} - {currentTaxPeriod.Description}]",
                State = csState.StateName,
                RolledBack = rolledBack,
                NewFCValid = true, //enables the New Capital Allowances button
                AllowFC = false, //No capital allowances
                AllowReviewComments = false, //No review comments
                GLRAvailable = glr.GLRHeaderID != 0,
                CBCAvailable = useCBC,
                TBAvailable = tbReport.CreatedByUserID != 0,
                AllowRoyalty = true,
                RoyaltyAvailable = true,
                GroupsAvailable = groups.Count > 0, //uses groups from General group dropdown and if populated, should enable button
                GroupCBCAvailable = groupForCBC.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage
            };

            core.CurrentCalculation cc = new core.CurrentCalculation().CopyFrom(cah);

            //  Dirty hack to copy calc state fields into state
            core.NextCalculation nr = new core.NextCalculation();
            nr.StateName = nextState.StateName;
            // The object returned from CopyFrom, not nr itself, is what is added to the XML
            // output.
            var ns = nr.CopyFrom(nextCah);

            core.TaxPeriod tp = new core.TaxPeriod().CopyFrom(currentTaxPeriod);
            core.TaxYear yr = new core.TaxYear().CopyFrom(taxYear);
            core.Company cmp = new core.Company().CopyFrom(company);
            core.Journal cj = new core.Journal().CopyFrom(taxJournalHeader);

            // Each company group becomes an entry of the "gl" list dataset.
            XmlList gl = new XmlList("gl");
            foreach (RenveFen.Framework.Model.Entities.Group g in groups)
            {
                var xmlGroup = new core.Group().CopyFrom(g);
                gl.Add(xmlGroup);
            }

            // The closing balance is derived from all opening-balance items, while the opening
            // balance comes from the RTL_A value found above.
            decimal closingBalance = rtlObItems.FilterClosingBalance();
            core.RTL rtl = new core.RTL
            {
                OpeningBalance = rtlItemsForFirstGroup.Value,
                ClosingBalance = closingBalance
            };
            var rtl1 = rtl.CopyFrom(rtlHeader, rtlObHeader);
            // With no last accepted year id, an empty TaxYear is copied into the output instead of
            // a looked-up one.
            RenveFen.Framework.Model.Entities.TaxYear lastAcceptedTaxYear = new RenveFen.Framework.Model.Entities.TaxYear();

            if (rtlObHeader.LastAcceptedTaxYearID != null)
            {
                // The accepted year is searched only among the history years of this
                // opening-balance header.
                lastAcceptedTaxYear = rtlObYears.FilterItem(rtlObHeader.LastAcceptedTaxYearID.Value);
            }
            core.TaxYear ty1 = new core.TaxYear().CopyFrom(lastAcceptedTaxYear);
            core.DDT ddtXML = new core.DDT().CopyFrom(ddt);
            core.DISBS disbsXML = new core.DISBS().CopyFrom(disbs);
            core.GLR glrXML = new core.GLR().CopyFrom(glr);
            core.Workbook wb = new core.Workbook
            {
                ID = rwc.WorkbookId
            };

            var wcl = new XmlList("wcl");
            var wml = new XmlList("wml");

            ColumnList columns = new ColumnList();
            // seq gives each column its position in creation order, so Item is 0, Totals is 1 and
            // the history years follow in list order.
            var seq = 0;
            // ====== Top Banner Columns Start Here ======

            // Item Column
            columns.AddColumn<string>(seq++, "Item", 200, Column.ColumnTypes.Text, 50, 10, null, null, null, null, true, true);

            //Totals Column
            columns.AddColumn<decimal>(seq++, "Totals", 70);

            // ====== Top Banner Columns End Here ======

            var add = rtledOver;
            // A year column can be deleted only when there are at least two history years, the
            // calculation was rolled forward and the user is Approver or Reviewer. For example,
            // three years, rolled forward and roles {"Reviewer"} give true; a single year gives
            // false whatever the roles.
            var delete = true;

            if (rtlObYears.Count <= 1)
            {
                delete = false;
            }
            else if (!rtledOver || (!roles.Contains("Approver") && !roles.Contains("Reviewer")))
            {
                delete = false;
            }

            // Royalty OB Column
            foreach (RenveFen.Framework.Model.Entities.TaxYear rtlObYear in rtlObYears)
            {
                var ocYrDescription = rtlObYear.Description;
                var add_deleteColumn = new core.AddDeleteColumn() { Add = add, Delete = false };

                // Only the last history year column receives the delete flag; every year column
                // gets Add from rolledOver.
                if (rtlObYears.IndexOf(rtlObYear) == rtlObYears.Count - 1)
                {
                    add_deleteColumn.Delete = delete;
                }

                core.TaxYear taxYearSelected = new core.TaxYear().CopyFrom(rtlObYear);

                // Each year column carries its add/delete flags and a copy of its tax year as
                // local data for the client.
                columns.AddColumn<decimal>(seq++, ocYrDescription, 70, Column.ColumnTypes.Text, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable, new LocalData(add_deleteColumn, taxYearSelected));

            }

            // Editability is narrowed here to the four editing roles. The column flags above were
            // already set and do not depend on it.
            editable = editable && (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)") || roles.Contains("Reviewer") || roles.Contains("Approver"));

            // ====== Rows of data from OB ======

            Dictionary<int, decimal> totalsByYear = new Dictionary<int, decimal>();
            // This one collects only RTL_H item values, shown on the RTL_H group row.
            Dictionary<int, decimal> rtlHTotalsByYear = new Dictionary<int, decimal>();

            foreach (RenveFen.Framework.Model.Entities.TaxYear ty in rtlObYears)
            {
                totalsByYear[ty.TaxYearID] = 0;
                rtlHTotalsByYear[ty.TaxYearID] = 0;
            }

            // RTL_H add/delete needs a Preparer, Reviewer or Approver role and a rolled-forward
            // calculation; the check below clears it when not rolled forward.
            bool AddDelete2 = false;

            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
            {
                AddDelete2 = true;
            }

            if (!rtledOver)
            {
                AddDelete2 = false;
            }

            RowList rows = new RowList();

            var rowIndex = 0;

            // Column number 1
            CellList cells = new CellList();

            string titleRTLObOB = "Royalty Tax Liability - Opening Balance";

            // The title cell spans all columns, so it is created after every year column has been
            // added.
            cells.AddCell<string>(columns.ColumnIndex("Item"), $"{titleRTLObOB} - [{company.CompanyName} - {currentTaxPeriod.Description}]", StyleName.HeadingLabelControl, columns.Count);
            rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            cells = new CellList();

            // Each header cell carries a numeric value: -1000 for Totals and twice the TaxYearID
            // for each year.
            cells.AddCell<string>(columns.ColumnIndex("Totals"), "Totals", StyleName.TextCentred, null, null, core.CellType.DecimalBold, -1000);

            foreach (RenveFen.Framework.Model.Entities.TaxYear ty in rtlObYears)
            {
                var tyDescription = ty.Description;
                cells.AddCell<string>(columns.ColumnIndex(tyDescription), $"{tyDescription}\nDr / (Cr)", StyleName.TextCentred, null, null, core.CellType.DecimalBold, (ty.TaxYearID * 2));
            }

            rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            // ======  Rows of data from Royalty Tax Liability Group and Items ======

            foreach (CalculationGroup grp in calcGroupsRTL)
            {
                // An empty separator row comes before every group.
                rows.AddRow(rowIndex++, null, true);

                //Group OB creation of the cells start here

                var split = false;

                // RTL_H gets no group cells here; its group row is built after its items, once
                // their per-year totals are known.
                if (grp.GroupCode != "RTL_H")
                {
                    cells = new CellList();
                    // The group description is read-only unless the user may edit, the next period
                    // is not locked and the user is not capture-only.
                    cells.AddCell(columns.ColumnIndex("Item"), grp.DisplayText, StyleName.EditControlNonEdit, null, null, core.CellType.Description, grp.CalculationGroupID, !(editable && !rolledBack && !capOnlyEdit));
                }

                var bold = 0;

                //Inline Query to find if group contains items
                var filteredItems = calcItemsRTL.FilterByGroup(grp.CalculationGroupID).OrderBy(ci => ci.Sequence);

                // Three layouts follow. A group with items is split into a header row plus item
                // rows. RTL_C is split even with no items. Any other group without items shows its
                // values directly on the group row.
                if (filteredItems.Any())
                {
                    split = true;

                    if (grp.GroupCode == "RTL_H")
                    {
                        // For RTL_H the current index is reserved for its group row, so after
                        // sorting that row sits above its items although it is added later.
                        bold = rowIndex++;
                    }
                }
                else if (grp.GroupCode == "RTL_C")
                {
                    split = true;
                }
                else
                {
                    // A null item id gives the group-level total, placed in the Totals column and
                    // marked for cross-totalling.
                    var total = rtlObItems.FilterRTLOBItemTotal(grp.CalculationGroupID, null);
                    cells.AddCell(columns.ColumnIndex("Totals"), total, StyleName.TextDecimal, null, null, core.CellType.Decimal, null, true, null, null, null, null, IndicatorAlignment.Right, "CrossTotal");
                    //Inline query to iterate though RTLOBItem list and select only items with set group and tax year

                    //foreach for history years
                    var ctyr = 0;
                    foreach (RTLOBItem rtlItem in rtlObItems.FilterHistoryByGroup(rtlObYears, grp.CalculationGroupID))
                    {
                        string ocYearDescription = rtlObYears.FirstOrDefault(fty => fty.TaxYearID == rtlItem.TaxYearID).Description;

                        var rtlInfo = new core.RTLInfo().CopyFrom(rtlItem);
                        var ld = new LocalData(rtlInfo);

                        // RTL_A shows and totals only the value of the last history year; items
                        // for earlier years get no cell and add nothing to the totals.
                        if (grp.GroupCode == "RTL_A")
                        {
                            if (rtlItem.TaxYearID == lastObYear.TaxYearID)
                            {
                                // Once the opening balance is accepted the value is fixed; before
                                // that it stays editable.
                                if (rtlObHeader.IsAccepted)
                                {
                                    cells.AddCell(columns.ColumnIndex(ocYearDescription), rtlItem.Value, StyleName.TextCurrNonEdit, null, null, core.CellType.Value, rtlItem.RTLOBItemID, true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                                }
                                else
                                {
                                    // Style choice: not editable gives TextDecimalNoFormat,
                                    // editable with value 0 gives TextCurr, and editable with,
                                    // say, 1500 gives TextCurrDelete so a nonzero value can be
                                    // cleared.
                                    var style = (editable ? StyleName.TextCurr : StyleName.TextDecimalNoFormat);
                                    if (editable && rtlItem.Value != 0)
                                    {
                                        style = StyleName.TextCurrDelete;
                                    }

                                    cells.AddCell(columns.ColumnIndex(ocYearDescription), rtlItem.Value, style, null, null, core.CellType.Value, rtlItem.RTLOBItemID, !editable, null, null, null, null, IndicatorAlignment.Right, null, ld);
                                }
                                // adding the revenue value to totals object here helps to combine some processes that we have to do
                                // Combining things here helps us not to have to completely reprocess the whole dataset again
                                totalsByYear[rtlItem.TaxYearID] += rtlItem.Value;
                            }
                        }
                        else if (grp.GroupCode == "RTL_B")
                        {
                            // RTL_B shows every history year, using the same accepted and editable
                            // rules as RTL_A.
                            if (rtlObHeader.IsAccepted)
                            {
                                cells.AddCell(columns.ColumnIndex(ocYearDescription), rtlItem.Value, StyleName.TextCurrNonEdit, null, null, core.CellType.Value, rtlItem.RTLOBItemID, true, null, null, null, null, IndicatorAlignment.Right, null, ld);
                            }
                            else
                            {
                                var style = (editable ? StyleName.TextCurr : StyleName.TextDecimalNoFormat);
                                if (editable && rtlItem.Value != 0)
                                {
                                    style = StyleName.TextCurrDelete;
                                }

                                cells.AddCell(columns.ColumnIndex(ocYearDescription), rtlItem.Value, style, null, null, core.CellType.Value, rtlItem.RTLOBItemID, !editable, null, null, null, null, IndicatorAlignment.Right, null, ld);
                            }

                            // adding the revenue value to totals object here helps to combine some processes that we have to do
                            // Combining things here helps us not to have to completely reprocess the whole dataset again
                            totalsByYear[rtlItem.TaxYearID] += rtlItem.Value;
                        }
                        else
                        {
                            // Other groups without items ignore IsAccepted and depend only on
                            // editability.
                            var style = (editable ? StyleName.TextCurr : StyleName.TextDecimalNoFormat);
                            if (editable && rtlItem.Value != 0)
                            {
                                style = StyleName.TextCurrDelete;
                            }

                            cells.AddCell(columns.ColumnIndex(ocYearDescription), rtlItem.Value, style, null, null, core.CellType.Value, rtlItem.RTLOBItemID, !editable, null, null, null, null, IndicatorAlignment.Right, null, ld);
                            // adding the revenue value to totals object here helps to combine some processes that we have to do
                            // Combining things here helps us not to have to completely reprocess the whole dataset again
                            totalsByYear[rtlItem.TaxYearID] += rtlItem.Value;
                        }
                        ctyr++;
                    }
                }

                //Creation of Group OB row
                if (grp.GroupCode != "RTL_H")
                {
                    // The group row carries its group and validation settings as local data for
                    // the client.
                    var calcGroup = new core.CalculationGroup().CopyFrom(grp);

                    var skipCalcXXXRTL = false;
                    // Validation is skipped for RTL_A, RTL_B and RTL_C; other groups pass on their
                    // sign rules.
                    if (grp.GroupCode == "RTL_A" || grp.GroupCode == "RTL_B" || grp.GroupCode == "RTL_C")
                    {
                        skipCalcXXXRTL = true;
                    }

                    core.Validate validate = new core.Validate
                    {
                        Skip = skipCalcXXXRTL,
                        EnforceSign = grp.EnforceSign,
                        NegativeNumbers = grp.NegativeNumbers
                    };

                    var groupLd = new LocalData(calcGroup, validate);
                    // When the group has items, cells still holds only the description cell,
                    // because the value branch above did not run.
                    rows.AddRow(rowIndex++, null, split, null, true, grp.CalculationGroupID, grp.GroupCode, null, null, null, cells, null, groupLd);
                }

                //Items
                if (filteredItems.Any())
                {
                    // cnt numbers items from 1 in Sequence order and decides which RTL_H items can
                    // be deleted.
                    var cnt = 0;
                    var ld = new LocalData();
                    //Creation of cells values for OBItems
                    foreach (CalculationItem ci in filteredItems)
                    {
                        cnt++;
                        cells = new CellList();

                        // RTL_C item descriptions get no read-only argument, unlike other groups,
                        // whose descriptions follow the same rule as group descriptions.
                        if (grp.GroupCode == "RTL_C")
                        {
                            cells.AddCell(columns.ColumnIndex("Item"), ci.DisplayText, null, null, null, core.CellType.Comment, ci.CalculationItemID);
                        }
                        else
                        {
                            cells.AddCell(columns.ColumnIndex("Item"), ci.DisplayText, null, null, null, core.CellType.Comment, ci.CalculationItemID, !(editable && !rolledBack && !capOnlyEdit));
                        }

                        // Each item's Totals cell is its total over all years for this group and
                        // item.
                        var oVal = rtlObItems.FilterRTLOBItemTotal(grp.CalculationGroupID, ci.CalculationItemID);
                        var style = StyleName.TextDecimal;
                        cells.AddCell(columns.ColumnIndex("Totals"), oVal, style, null, null, core.CellType.Decimal, null, true, null, null, null, null, IndicatorAlignment.Right, "CrossTotal");

                        //Creation of cells values for RTLOBItem
                        var ctyr = 0;
                        foreach (RTLOBItem rtlItem in rtlObItems.FilterHistoryByGroupAndItem(rtlObYears, grp.CalculationGroupID, ci.CalculationItemID))
                        {
                            string ocYearDescription = rtlObYears.FirstOrDefault(fty => fty.TaxYearID == rtlItem.TaxYearID).Description;

                            var rtlInfo = new core.RTLInfo().CopyFrom(rtlItem);
                            ld = new LocalData(rtlInfo);

                            // Same style rule as for group values: nonzero values get the delete
                            // style when editable.
                            var styleColor = (editable ? StyleName.TextCurr : StyleName.TextDecimalNoFormat);
                            if (editable && rtlItem.Value != 0)
                            {
                                styleColor = StyleName.TextCurrDelete;
                            }

                            var cyEnableAndSet = false;

                            // For RTL_C both the item text and the year description are parsed as
                            // integers, and int.Parse throws FormatException if either is not
                            // numeric. The cell is hidden when item minus 1 is less than the year.
                            // For example, item "2020" hides column "2021" (2019 < 2021) but shows
                            // column "2019".
                            if (grp.GroupCode == "RTL_C")
                            {
                                var ctyr2 = int.Parse(ocYearDescription);
                                if ((int.Parse(ci.DisplayText) - 1) < ctyr2)
                                {
                                    cyEnableAndSet = true;
                                }
                            }

                            if (!cyEnableAndSet)
                            {
                                cells.AddCell(columns.ColumnIndex(ocYearDescription), rtlItem.Value, styleColor, null, null, core.CellType.Value, rtlItem.RTLOBItemID, !editable, null, null, null, null, IndicatorAlignment.Right, null, ld);
                            }

                            // adding the revenue value to totals object here helps to combine some processes that we have to do
                            // Combining things here helps us not to have to completely reprocess the whole dataset again
                            totalsByYear[rtlItem.TaxYearID] += rtlItem.Value;
                            // RTL_H values also build the per-year totals shown on the RTL_H group
                            // row added after the loop.
                            if (grp.GroupCode == "RTL_H")
                            {
                                // totals shown on the RTL_H group row
                                rtlHTotalsByYear[rtlItem.TaxYearID] += rtlItem.Value;
                            }

                            ctyr++;
                        }

                        //Type calculationGroupXXXRTLOB
                        var calculationGroup = new core.CalculationGroup().CopyFrom(grp);
                        var calculationItem = new core.CalculationItem().CopyFrom(ci);

                        var addAndDelete = false;

                        // As for the group row, validation is skipped for items in RTL_A, RTL_B
                        // and RTL_C.
                        if (grp.GroupCode == "RTL_A" || grp.GroupCode == "RTL_B" || grp.GroupCode == "RTL_C")
                        {
                            addAndDelete = true;
                        }

                        core.Validate validate = new core.Validate
                        {
                            Skip = addAndDelete,
                            EnforceSign = grp.EnforceSign,
                            NegativeNumbers = grp.NegativeNumbers
                        };

                        // Items outside RTL_H keep a default AddDelete.
                        core.AddDelete addAndDeleteTwo = new core.AddDelete();

                        if (grp.GroupCode == "RTL_H")
                        {
                            // The first four RTL_H items can never be deleted. For example, item 5
                            // can be deleted when editable and not rolled back, but only if
                            // AddDelete2 also holds.
                            var del = cnt > 4 && (editable && !rolledBack);

                            addAndDeleteTwo = new core.AddDelete() { Add = ((editable && !rolledBack) && AddDelete2), Delete = (del && AddDelete2) };
                        }

                        LocalData localData = new LocalData(calculationGroup, calculationItem, validate, addAndDeleteTwo);
                        rows.AddRow(rowIndex++, null, true, null, true, grp.CalculationGroupID, grp.GroupCode, ci.CalculationItemID, ci.Sequence, null, cells, null, localData);
                    }
                }

                // The RTL_H group row is built now because rtlHTotalsByYear has been filled by its
                // items.
                if (grp.GroupCode == "RTL_H")
                {
                    cells = new CellList();
                    cells.AddCell(columns.ColumnIndex("Item"), grp.DisplayText, StyleName.EditControlNonEdit, null, null, core.CellType.Description, grp.CalculationGroupID, !(editable && !rolledBack && !capOnlyEdit));

                    decimal sum = 0;

                    // The Totals cell is the sum of the RTL_H totals across all history years.
                    foreach (var t in rtlHTotalsByYear)
                    {
                        sum += t.Value;
                    }

                    cells.AddCell(columns.ColumnIndex("Totals"), sum, StyleName.TextDecimal, null, null, core.CellType.Decimal, null, true, null, null, null, null, IndicatorAlignment.Right, "CrossTotal");

                    foreach (var t in rtlHTotalsByYear)
                    {
                        // Each year's total goes to the column keyed by that year's Description.
                        var key = rtlObYears.FilterItem(t.Key).Description;
                        var loc = columns.ColumnIndex(key);

                        cells.AddCell(loc, t.Value, StyleName.TextDecimal, null, null, core.CellType.Decimal, null, true);
                    }

                    var calcGroup = new core.CalculationGroup().CopyFrom(grp);
                    var val1 = new core.Validate { Skip = true };
                    // The RTL_H group row offers Add under the same conditions as its items, but
                    // never Delete.
                    var aan = new core.AddDelete() { Add = ((editable && !rolledBack) && AddDelete2) };
                    var localData = new LocalData(calcGroup, val1, aan);

                    // The row uses the index reserved before its items were added, not the current
                    // rowIndex.
                    rows.AddRow(bold, null, true, null, true, grp.CalculationGroupID, grp.GroupCode, null, null, null, cells, null, localData);
                }
            }

            // A separator row comes before the grand total.
            rows.AddRow(rowIndex++, null, true);

            // ====== All Total row ======
            cells = new CellList();

            cells.AddCell(columns.ColumnIndex("Item"), "Total", StyleName.EditControlNonEdit, null, null, core.CellType.String);

            // The grand total adds up every year's accumulated total. For example, year totals 100
            // and -40 give 60 in the Totals column.
            decimal tHist = 0;

            if (rtlObYears.Count > 0)
            {
                for (var i = 0; i < rtlObYears.Count; i++)
                {
                    var ty = rtlObYears[i].Description;
                    cells.AddCell(columns.ColumnIndex(ty), totalsByYear[rtlObYears[i].TaxYearID], StyleName.Balances, null, null, core.CellType.Decimal);
                    tHist = tHist + totalsByYear[rtlObYears[i].TaxYearID];
                }
            }

            cells.AddCell(columns.ColumnIndex("Totals"), tHist, StyleName.Balances, null, null, core.CellType.Decimal, null, true, null, null, null, null, IndicatorAlignment.Right, "CrossTotal");

            rows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            // The RTL_H group row is added after its items under an earlier reserved index, so
            // columns and rows are sorted before they are packed.
            columns.Sort();
            rows.Sort();

            // Two heading rows match the title row and the year header row; the single heading
            // column is Item.
            var printData = new PrintData { HeadingColumns = 1, HeadingRows = 2, Landscape = true };

            var styles = await GlobalLogic.GetGlobalStyleList(db);

            // The "d" list collects every supporting dataset; wcl and wml are added as empty
            // lists.
            var xml = new XmlList("d");

            //Other Datasets
            xml.Add(ct);
            xml.Add(workbookLock);
            xml.Add(cal);
            xml.Add(cc);
            xml.Add(ns);
            xml.Add(tp);
            xml.Add(yr);
            xml.Add(cmp);
            xml.Add(cj);
            xml.Add(gl);
            xml.Add(rtl1);
            xml.Add(ty1);
            xml.Add(ddtXML);
            xml.Add(disbsXML);
            xml.Add(glrXML);
            xml.Add(wb);
            xml.Add(wcl);
            xml.Add(wml);

            var grid = new Grid
            {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            // The result pairs the XML datasets with the grid of styles, columns and rows.
            GridResult result = new GridResult(xml, grid);

            return result;
        }
    }
}
