/*
 * Builds the editing grid for one tax return year of a company. A company that counts as a
 * division for that year must have at least one group returned for it. If the year's stored record
 * is new, start and end dates are defaulted from the latest tax year or from the latest
 * provisional tax return year. The grid has four columns and five rows, with editable date and
 * description cells tagged by the year's ID, and it is returned with the global styles.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        private static async Task<GridResult> CreateTRYearXML(IRenveFenDbContext db, int companyID, TRYear trYear, bool ForcePreviousDate)
        {
            var company = await db.SelectCompany(companyID);
            // When the company is a division for this year, an empty group list stops creation
            // with a ValidationException before any dates or grid are touched.
            if (company.IsCompanyDivision(trYear))
            {
                var dbGroups = await FetchHelper.SelectGroupsWithOnlyDivisionsByCompany(db, companyID, trYear);
                if (dbGroups.Count == 0)
                    throw new ValidationException("There must be at least one group which this company belongs to that is marked as a tax payer, before you can create tax return years for it.");
            }
            // A CreatedByUserID of zero on the stored record marks it as new, and only then are
            // dates defaulted, so an existing year keeps its saved dates.
            if (((RenveFen.Framework.Model.Entities.ModifiedFieldsBaseObject)db.SelectTRYear(trYear.TRYearID)).CreatedByUserID == 0) // New record
            {
                var taxYear = db.SelectTaxYearsByCompany(companyID).OrderByDescending(ty => ty.EndDate).FirstOrDefault();
                // A StartDate of DateTime.MaxValue means no start was given, and only then is the
                // latest tax year's period copied in.
                if (taxYear != null && trYear.StartDate == DateTime.MaxValue)
                {
                    trYear.StartDate = taxYear.StartDate;
                    trYear.EndDate = taxYear.EndDate;
                }
                var year = db.SelectTRYearsByCompany(companyID).OrderByDescending(py => py.EndDate).Where(py => py.IsProvisional).FirstOrDefault();
                // With ForcePreviousDate set, the new year follows on from the latest provisional
                // year and overrides the dates set above. For example, a year ending on 31 March
                // gives a start of 1 April and an end of 31 March in the following year.
                if (year != null && ForcePreviousDate)
                {
                    trYear.StartDate = year.EndDate.AddDays(1); //Move forward a day
                    trYear.EndDate = trYear.StartDate.AddYears(1).AddDays(-1); //Move forward a year less a day
                }
                // Resets an end date that does not fall after the start to one year after the
                // start, less a day. This is skipped while the start is still MaxValue, because
                // AddYears would throw there.
                if (trYear.StartDate != DateTime.MaxValue && trYear.StartDate >= trYear.EndDate)
                {
                    trYear.EndDate = trYear.StartDate.AddYears(1).AddDays(-1);
                }
            }

            var calcStates = db.SelectAllCalculationStates();

            var columnList = new ColumnList();

            // columnIndex increases as each column is added, giving positions 0 to 3 in order.
            // Cells below find their position by column name through ColumnIndex.
            int columnIndex = 0;
            columnList.AddColumn<string>(columnIndex++, "Item", 300, Column.ColumnTypes.Text, 50, 10, null, null, null, null, true, true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columnList.AddColumn<decimal>(columnIndex++, "Start", 120, Column.ColumnTypes.Text, 150, 120, readOnly: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columnList.AddColumn<decimal>(columnIndex++, "End", 120, Column.ColumnTypes.Text, 150, 120, readOnly: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columnList.AddColumn<string>(columnIndex++, "Spacer", 25, Column.ColumnTypes.Text, 50, 10, readOnly: true, sortMode: DataGridViewColumnSortMode.NotSortable);

            var rowList = new RowList();
            int rowIndex = 0;
            var cellList = new CellList();
            // Row 0 stays empty, row 1 holds the headers, row 2 the dates, row 3 the description,
            // and row 4 is empty again.
            rowList.AddRow(rowIndex++);

            cellList = new CellList();
            cellList.AddCell<string>(index: columnList.ColumnIndex("Start"), value: "Start", style: StyleName.ColumnHeader);
            cellList.AddCell<string>(index: columnList.ColumnIndex("End"), value: "End", style: StyleName.ColumnHeader);
            rowList.AddRow(rowIndex++, readOnly: true, cells: cellList);

            cellList = new CellList();
            cellList.AddCell<string>(index: columnList.ColumnIndex("Item"), value: "Tax return year");
            // The tag pairs CellType.Date with the TRYearID so that an edit to this cell can be
            // linked back to this year. The date is shown in "dd MMM yyyy" form.
            cellList.AddCell<DateTime>(index: columnList.ColumnIndex("Start"), tagType: CellType.Date, tagValue: trYear.TRYearID, style: StyleName.SmallNumberNormal, value: trYear.StartDate.ToString("dd MMM yyyy"), readOnly: false);
            cellList.AddCell<DateTime>(index: columnList.ColumnIndex("End"), tagType: CellType.Date, tagValue: trYear.TRYearID, style: StyleName.SmallNumberNormal, value: trYear.EndDate.ToString("dd MMM yyyy"), readOnly: false);
            rowList.AddRow(rowIndex++, cells: cellList);

            cellList = new CellList();
            cellList.AddCell<string>(index: columnList.ColumnIndex("Item"), value: "Description");
            // The description cell starts in the Start column and spans two columns, so it also
            // covers End.
            cellList.AddCell<string>(index: columnList.ColumnIndex("Start"), spanColumns: 2, tagType: CellType.Text, tagValue: trYear.TRYearID, style: StyleName.TextWithoutEditButton, value: trYear.Description, readOnly: false);
            rowList.AddRow(rowIndex++, cells: cellList);

            rowList.AddRow(rowIndex++);

            var printData = new PrintData();

            var styleList = await GlobalLogic.GetGlobalStyleList(db);

            var grid = new Grid
            {
                PrintData = printData,
                Styles = styleList,
                Columns = columnList,
                Rows = rowList
            };
            // The result pairs the built grid with a new XmlList, and no XML content is added to
            // it here.
            return new GridResult(new XmlList("d"), grid);
        }
    }
}
