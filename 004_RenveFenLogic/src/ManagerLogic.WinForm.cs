/*
 * Builds browse results from database records, pairing an XmlList with a Data.Grid.Grid in a
 * GridResult. The first method returns an XML tree of the companies the user can access, each
 * holding its ProvTaxYear records, beside a grid with no columns or rows. The second fills a
 * two-column editable grid with income categories. Those are the global ones when the company ID
 * is zero and that company's own otherwise, and each row carries its copied record and add/delete
 * flags.
 */
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        /// <returns>Grid for browsing</returns>
        public static async Task<GridResult> CreateProvTaxYearListXML(IRenveFenDbContext db, int currentUserID)
        {
            var decimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

            var companiesList = await db.SelectCompaniesAccessibleByUser(currentUserID);
            // Fetched once before the loop, and each company's subset is taken from it with
            // FilterByCompany.
            var provTaxYears = db.SelectAllProvTaxYears();
            var tyList = new XmlList("col");

            foreach (var company in companiesList)
            {
                // Consolidation companies are skipped, so they and their tax years never reach the
                // tree.
                if (!company.IsForConsolidation)
                {

                    var taxYearList = new XmlList("ptyl");
                    // Newest EndDate first, so the latest tax year heads each company's list.
                    foreach (var taxYear in provTaxYears.FilterByCompany(company.CompanyID).OrderByDescending(ty => ty.EndDate))
                    {
                        var pty = new Data.ProvTaxYear().CopyFrom(taxYear);
                        taxYearList.Add(pty);
                    }
                    // The company node takes its "ptyl" list as a child, giving the nesting col >
                    // company > ptyl > tax years.
                    var cData = new Data.Company().CopyFrom(company);
                    cData.Children.Add(taxYearList);
                    tyList.Add(cData);
                }
            }

            // These grid parts stay empty here; the browse data travels in the XML tree under "d".
            var columns = new Data.Grid.ColumnList();
            var rows = new Data.Grid.RowList();
            var print = new Data.Grid.PrintData();
            var styles = new Data.Grid.RenveFenStyleList();
            XmlList result = new XmlList("d")
                {
                    tyList
                };

            Data.Grid.Grid grid = new Data.Grid.Grid
            {
                PrintData = print,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            return new GridResult(result, grid);
        }

        /// <returns>Grid for browsing</returns>
        public static async Task<GridResult> CreateIncomeCategoryXML(IRenveFenDbContext db, int companyID)
        {
            var incomeCategories = await db.SelectAllIncomeCategories();
            // Both lists are loaded whatever the ID, but only one is used by the branch below.
            var companyIncomeCategories = db.SelectCompanyIncomeCategoriesByCompany(companyID);

            // columns
            var columns = new Data.Grid.ColumnList();
            // The post-increments give Description index 0 and Sequence index 1. Cells find their
            // column by name through ColumnIndex.
            var colIndex = 0;
            columns.AddColumn<string>(colIndex++, "Description", width: 100, type: Data.Grid.Column.ColumnTypes.Common, baseWidth: 100, minWidth: 100);
            columns.AddColumn<string>(colIndex++, "Sequence", width: 100, type: Data.Grid.Column.ColumnTypes.Common, baseWidth: 100, minWidth: 100);

            //child list
            var rows = new Data.Grid.RowList();
            var rowIndex = 0;
            
            // Let's edit IncomeCategories always because the user
            // can edit the categories order (Sequence) anytime
            if (companyID == 0)
            {
                // A company ID of zero selects the global categories, copied as
                // Data.IncomeCategory.
                foreach (var incomeCat in incomeCategories)
                {
                    var cellList = new Data.Grid.CellList();

                    cellList.AddCell(columns.ColumnIndex("Description"), incomeCat.CategoryDescription);
                    cellList.AddCell(columns.ColumnIndex("Sequence"), incomeCat.Sequence);

                    var incomeCatData = new Data.IncomeCategory().CopyFrom(incomeCat);

                    // Every row is flagged as allowing both add and delete.
                    var recordState = new Data.AddDelete() {Add = true, Delete = true };

                    // A row's children hold the copied record followed by its add/delete flags,
                    // wrapped in a "d" list.
                    var incomeCatList = new XmlList("d")
                {
                    incomeCatData,
                    recordState
                };
                    // Rows are numbered 0, 1, 2… in enumeration order and are left editable.
                    rows.AddRow(rowIndex++, readOnly: false, children: incomeCatList, cells: cellList);
                }
            }
            else
            {
                // A non-zero ID uses that company's own categories, copied as
                // Data.CompanyIncomeCategory.
                foreach (var incomeCat in companyIncomeCategories)
                {
                    var cellList = new Data.Grid.CellList();

                    cellList.AddCell(columns.ColumnIndex("Description"), incomeCat.CategoryDescription);
                    cellList.AddCell(columns.ColumnIndex("Sequence"), incomeCat.Sequence);

                    var incomeCatData = new Data.CompanyIncomeCategory().CopyFrom(incomeCat);

                    var recordState = new Data.AddDelete() {Add = true, Delete = true };

                    var incomeCatList = new XmlList("d")
                {
                    incomeCatData,
                    recordState
                };
                    rows.AddRow(rowIndex++, readOnly: false, children: incomeCatList, cells: cellList);
                }
            }

            var print = new Data.Grid.PrintData();
            var styles = new Data.Grid.RenveFenStyleList();
            // The result list is empty here; the category data is carried only by the grid rows.
            XmlList result = new XmlList("d");

            Data.Grid.Grid grid = new Data.Grid.Grid
            {
                PrintData = print,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            return new GridResult(result, grid);
        }
    }
}
