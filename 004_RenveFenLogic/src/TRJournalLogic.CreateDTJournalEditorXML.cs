/*
 * Builds the grid and the companion XML data list for an editor showing the journals of one
 * calculation item within a tax-return year. It loads the year, company, groups, local and
 * functional currencies, the calculation item, and that item's company journals and journal items.
 * Only when an approved accrual calculation exists for the company near the year end does it go
 * on. In that case it resolves the lock and editability and lays out a three-column grid: a title
 * row, a Dr/Cr header row, then rows for each journal item that is not zero. Both parts are
 * returned together in a GridResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Lock = RenveFen.Data.Lock;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class TRJournalLogic
    {
        /// <summary>
        /// Returns a GridResult whose data list and grid are both null when no approved accrual
        /// calculation is found; otherwise both are filled. lockInfo decides whether the caller
        /// holds the lock, and roles are passed to the tax-return editability check.
        /// </summary>
        public static async Task<GridResult> CreateDTJournalEditorXML(
            IRenveFenDbContext db, int trYearID, long itemID, LockInfo lockInfo, params string[] roles)
        {
            // Stays as the null/null result unless the approved-calculation branch replaces it at
            // the end.
            GridResult result = new GridResult(null, null);
            // Used only to round values when deciding whether a journal item is all zero and
            // should be left out of the grid.
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            var trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            var company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
            var calculationStatesAll = DatabaseSelector.SelectAllCalculationStates(db);
            // Picks the year's calculation state from the full list; its StateName is shown in
            // CurrentCalculation.
            var currentCalculationStateID = calculationStatesAll.FilterItem(trYear.CalculationStateID);
            var group = await FetchHelper.SelectGroupsByCompany(db, trYear.CompanyID);
            var item = DatabaseSelector.SelectTRDTCItem(db, itemID);
            var calculationItem = DatabaseSelector.SelectCalculationItem(db, item.CalculationItemID);

            // Both journal queries use the same year and calculation item, so each journal item
            // can be matched below to its company journal through CompanyJournalID.
            var companyJournals = FetchHelper.SelectCompanyJournalsByTaxReturnAndCalculationItem(
                db, trYearID, calculationItem.CalculationItemID);
            var trJournalItems = DatabaseSelector.SelectTRJournalItemsByTaxReturnAndCalculationItem(
                db, trYearID, calculationItem.CalculationItemID);

            // Local and functional currencies are resolved as at the year's end date, not its
            // start.
            var localCurrency = FetchHelper.SelectLC(db, company.CompanyID, trYear.EndDate);
            var localCurrencyDetails = DatabaseSelector.SelectCurrency(db, localCurrency.CurrencyID);

            var functionalCurrency = FetchHelper.SelectFC(db, company.CompanyID, trYear.EndDate);
            var functionalCurrencyDetails = DatabaseSelector.SelectCurrency(db, functionalCurrency.CurrencyID);

            // The whole grid depends on this lookup; with no approved accrual calculation at or
            // near EndDate the method returns the empty result.
            var approvedCalculation = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, trYear.CompanyID, trYear.EndDate);
            if (approvedCalculation != null)
            {
                var editable = false;
                // lockDetails is read even when the caller does not hold the lock, because the
                // lock creator's name and expiry are shown either way.
                var (isUserLock, lockDetails) = await AccessLogic.TryGetLock(db, lockInfo);
                var user = await DatabaseSelector.SelectUser(db, lockDetails.CreatedByUserID);
                // The grid is editable only when the caller holds the lock and the tax return for
                // this year is editable for the given roles.
                if (isUserLock)
                {
                    editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
                }

                var objCalcType = new CalcType()
                {
                    Value = "TR_Journal_DTC_Item",
                    NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                    PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                    ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
                };

                var lockData = new Lock()
                {
                    UserName = string.Format("{0} {1}", user.FirstName, user.LastName),
                    LockInfo = isUserLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockDetails),
                    LockExpiry = LockLogic.GetLockExpiry(lockDetails)
                };

                var objLock = lockData.CopyFrom(lockDetails);

                var currentCalculation = new CurrentCalculation
                {
                    StateName = currentCalculationStateID.StateName,
                    Editable = editable,
                };

                var objTRYear = new Data.TRYear().CopyFrom(trYear);
                var objCompany = new Data.Company().CopyFrom(company);

                var objGroup = new XmlList("gl");
                foreach (var g in group)
                {
                    Data.Group gXml = new Data.Group().CopyFrom(g);
                    objGroup.Add(gXml);
                }

                var objLocalCurrency = new LocalCurrency().CopyFrom(localCurrencyDetails);
                var objFunctionalCurrency = new FunctionalCurrency().CopyFrom(functionalCurrencyDetails);

                var objCalculationItem = new Data.CalculationItem().CopyFrom(calculationItem);

                // A single lookup group named "DTC"; the credit-row cells below refer to it by
                // that name to offer the contra journal choices.
                var cvGroups = new CellValueGroupList
                {
                    new CellValueGroup
                    {
                        Name = "DTC",
                    },
                };

                // Each contra journal value becomes a lookup entry, and its position in the list
                // becomes its Index.
                IList<string> values = CompanyJournal.GetContraJournalValues();
                for (int i = 0; i < values.Count; i++)
                {
                    CellValue value = new CellValue
                    {
                        Index = i,
                        DisplayValue = values[i],
                    };
                    cvGroups[0].Children.Add(value);
                }

                // Columns
                var cols = new ColumnList();
                // Incremented as columns are added, so Item is 0, DR is 1 and CR is 2.
                int column = 0;

                cols
                    .AddColumn<string>(column++, "Item", 500, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, true)
                    .AddColumn<decimal>(column++, "DR", 100)
                    .AddColumn<decimal>(column++, "CR", 100);

                // Rows
                var rows = new RowList();
                var cells = new CellList();
                int row = 0;

                // The title cell spans cols.Count columns, which is all three here.
                cells
                    .AddCell<string>(cols.ColumnIndex("Item"), $"Journal Details - [{company.CompanyName} - {trYear.Description}]  ({calculationItem.DisplayText})", StyleName.grdBoldPersistentLabel, cols.Count);
                rows
                    .AddRow(row++, null, true, true, true, null, null, null, null, null, cells);

                cells = new CellList();

                // The header cells get the fixed negative IDs -1000 and -1001, which keeps them
                // apart from journal item IDs.
                cells
                    .AddCell<string>(cols.ColumnIndex("DR"), "Dr",
                        StyleName.grdHeadingSpaceHide, null, null, CellType.AccessCalcByFormula, -1000)
                    .AddCell<string>(cols.ColumnIndex("CR"), "Cr",
                        StyleName.grdHeadingSpaceHide, null, null, CellType.AccessCalcByFormula, -1001);

                rows.
                    AddRow(
                        row++,
                        null,
                        true,
                        true,
                        true,
                        null,
                        null,
                        null,
                        null,
                        null,
                        cells);

                // Each journal item that is not all zero uses four row indices: an empty row, a
                // debit row, a credit row and a description row. For example, the first such item
                // takes rows 2 to 5.
                foreach (TRJournalItem i in trJournalItems)
                {
                    // The company journal is found by the item's CompanyJournalID; its code,
                    // display texts and description fill the four rows.
                    CompanyJournal j = companyJournals.FilterItem(i.CompanyJournalID);

                    decimal ytdDRValue = i.YearToDateDRValue;
                    decimal ytdCRValue = i.YearToDateCRValue;

                    // When the journal code matches REGEX_NEWJN, the period DR/CR values are shown
                    // instead of year-to-date ones.
                    if (TRCalculationLogic.REGEX_NEWJN.IsMatch(j.Code))
                    {
                        ytdDRValue = i.DRValue;
                        ytdCRValue = i.CRValue;
                    }

                    // The item is skipped only when all four values round to zero. For example,
                    // with 2 decimal places a DRValue of 0.004 counts as zero.
                    if ((Math.Round(i.DRValue, decimalPlaces) == 0m) && (Math.Round(i.CRValue, decimalPlaces) == 0m) &&
                        (Math.Round(ytdDRValue, decimalPlaces) == 0m) && (Math.Round(ytdCRValue, decimalPlaces) == 0m))
                    {
                    }
                    else
                    {
                        // Adds an empty spacer row before the item's rows.
                        rows.AddRow(row++);
                        cells = new CellList();

                        // Contra DR journal left cell:
                        cells.AddCell(cols.ColumnIndex("Item"), j.DRDisplayText, null, null, null, CellType.LockedRef, i.TRJournalItemID);

                        // A non-negative debit amount goes in the DR column. A negative one moves
                        // to the CR column as its absolute value, so -150 is shown as 150 under
                        // CR.
                        if (ytdDRValue >= 0m)
                        {
                            // Year to Date DR journal details:
                            StyleName resultDRStyleName = StyleName.grdNegativeCellEntry;

                            // A zero amount is shown with the zero style instead of the
                            // negative-entry style.
                            if (ytdDRValue == 0m)
                            {
                                resultDRStyleName = StyleName.grdAccessCalcEditableZero;
                            }
                            cells.AddCell(cols.ColumnIndex("DR"), ytdDRValue, resultDRStyleName);
                        }
                        else
                        {
                            StyleName resultCRStyleName = StyleName.grdAccessCalcEditable;

                            if (ytdDRValue == 0m)
                            {
                                resultCRStyleName = StyleName.grdAccessCalcEditableZero;
                            }
                            cells.AddCell(cols.ColumnIndex("CR"), Math.Abs(ytdDRValue), resultCRStyleName);
                        }

                        rows.AddRow(row++, null, true, null, true, null, null, null, null, null, cells);

                        // Now the CRRow
                        cells = new CellList();
                        // The credit-side label is a lookup against the "DTC" group and is
                        // read-only when the grid is not editable.
                        cells
                             // CR ROW
                             .AddCell(cols.ColumnIndex("Item"), j.CRDisplayText, null, null, "DTC", CellType.LookupRef, i.TRJournalItemID, !editable);

                        // Mirror of the debit row: a non-negative credit goes under CR, and a
                        // negative one is shown as its absolute value under DR.
                        if (ytdCRValue >= 0m)
                        {
                            cells.AddCell(cols.ColumnIndex("CR"), ytdCRValue, StyleName.grdAccessCalcEditableZero);
                        }
                        else
                        {
                            cells.AddCell(cols.ColumnIndex("DR"), Math.Abs(ytdCRValue), StyleName.grdAccessCalcEditableZero);
                        }

                        rows.AddRow(
                            row++,
                            null,
                            true,
                            null,
                            true,
                            null,
                            null,
                            null,
                            null,
                            null,
                            cells);


                        cells = new CellList();
                        // The journal description is free text tied to the journal item ID and is
                        // locked when the grid is not editable.
                        cells
                            .AddCell(cols.ColumnIndex("Item"), j.Description, StyleName.grdLabelMultilineHeader, null, null, CellType.EditableText, i.TRJournalItemID, !editable);
                        rows.AddRow(
                           row++,
                           null,
                           true,
                           null,
                           true,
                           null,
                           null,
                           null,
                           null,
                           null,
                           cells);
                    }
                }

                // Columns and rows are sorted before they are placed in the grid object.
                cols.Sort();
                rows.Sort();


                // For printing, the Item column and the first two rows (title and Dr/Cr header)
                // are marked as headings.
                var printData = new Data.Grid.PrintData
                {
                    HeadingColumns = 1,
                    HeadingRows = 2
                };

                var globalStyles = await GlobalLogic.GetGlobalStyleList(db);

                // Root "d" list carrying the context the editor needs along with the grid: format
                // settings, lock, calculation state, year, company, groups, item and both
                // currencies.
                var resultList = new XmlList("d")
                {
                    objCalcType,
                    objLock,
                    currentCalculation,

                    objTRYear,
                    objCompany,
                    objGroup,
                    objCalculationItem,
                    objLocalCurrency,
                    objFunctionalCurrency,
                };

                var gridObj = new Data.Grid.Grid
                {
                    PrintData = printData,
                    Styles = globalStyles,
                    CellValueGroups = cvGroups,
                    Columns = cols,
                    Rows = rows
                };

                // Replaces the empty default, so callers get a filled result only on this path.
                result = new GridResult(resultList, gridObj);
            }

            return result;
        }
    }
}
