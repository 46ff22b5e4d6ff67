/*
 * Builds the data for one fiscal-year snapshot report of a company and returns it as a GridResult
 * that pairs the snapshot XML with a grid of columns, rows and styles. Inside a logging scope it
 * loads reference tables, the company's groups and scenarios, and passes them to two SCISnapshot
 * instances: the first runs CreateSnapshotIfDoesNotExist, then the second produces the XML and
 * fills the column, row and style lists. Block coefficients are then hydrated, the row count is
 * checked against a limit, and the view is logged before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using d = RenveFen.Data;
using g = RenveFen.Data.Grid;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        /// <summary>
        /// Static logger shared by every ManagerLogic member that uses it; it writes the audit line
        /// recorded when the report is shown.
        /// </summary>
        static LoggerAdapter loggerC2 = LogManagerAdapter.GetLogger(typeof(ManagerLogic));
        public async static Task<GridResult> CreateTRYearSnapshotXML(d.TRYear trYear
            , IRenveFenDbContext db
            , int companyID
            ,bool ForcePreviousDate)
        {
            // These start empty and are replaced through the out parameters of CreateSCISnapshot;
            // only the print data keeps its new, empty instance.
            var cols = new g.ColumnList();
            var rows = new g.RowList();
            var pd = new g.PrintData();

            var style = await db.ListByConditionAsync<RenveFenStyle>(s => true);
            var styles = new g.RenveFenStyleList();
            var company = await db.GetByIDAsync<Company>(companyID);

            g.Grid grid;
            List<Group> groups;

            using (var log = db.BeginLogging("reportTrYear"))
            {
                // Reference tables are read with an always-true condition, so all of their records
                // are loaded; only scenarios and groups are limited to the given company.
                var defGrade = await db.ListByConditionAsync<DefGrade>(x => true);
                var gradeLettersGroups = await db.ListByConditionAsync<GradeLetterGroup>(x => true);
                var activities = await db.ListByConditionAsync<DistributionActivity>(x => true);
                var countries = await db.ListByConditionAsync<Country>(x => true);
                var arguments = await db.ListByConditionAsync<ActivityArgument>(x => true);
                var operands = await db.ListByConditionAsync<ActivityArgument>(x => true);
                var operators = await db.ListByConditionAsync<ActivityOperator>(x => true);
                var trYearSnapshotJson = await db.GetAsync<TransferPricingDataSnapshot>(trYear.SnapshotGuid);
                var scenarios = await db.ListByConditionAsync<Scenario>(x => x.CompanyID == companyID);

                groups = await db.GetGroupsnByCompanyIDAsync(companyID);

                // This call runs before the second instance builds the grid, so the grid is
                // produced after CreateSnapshotIfDoesNotExist has finished.
                var PA = new SCISnapshot(trYear, db, defGrade, gradeLettersGroups, activities, arguments, operands, operators, countries, groups, style, scenarios, ForcePreviousDate).CreateSnapshotIfDoesNotExist();

                // The returned XML becomes the first part of the GridResult, and cols, rows and
                // styles receive the grid contents.
                var gridXml = new SCISnapshot(trYear, db, defGrade, gradeLettersGroups, activities, arguments, operands, operators, countries, groups, style, scenarios, ForcePreviousDate).CreateSCISnapshot(
                    out cols,
                    out rows,
                    out styles);

                // Hydration happens only when at least one coefficient's style has IsBasedOnStyle
                // equal to 2; in that case every coefficient is processed, not just the matching
                // ones.
                if (trYear.BlockCoefficient != null && trYear.BlockCoefficient.FirstOrDefault(s => s.RenveFenStyle.IsBasedOnStyle == 2) != null)
                {
                    foreach (var item in trYear.BlockCoefficient)
                    {
                        if (item.GradeLetterGroupID != null)
                        {
                            // The grade letter group is reloaded by ID and its grades are sorted
                            // by Order, so later readers see them in that order.
                            item.GradeLetterGroup = await db.GetByIDAsync<GradeLetterGroup>(item.GradeLetterGroupID);
                            if (item.GradeLetterGroup.Grades != null)
                                item.GradeLetterGroup.Grades = item.GradeLetterGroup.Grades.OrderBy(x => x.Order).ToList();
                        }
                        if (item.BlockDefGrades != null)
                            item.BlockDefGrades = item.BlockDefGrades.OrderBy(x => x.Order).ToList();

                        // The style is fetched again by StyleID, and the back-reference to the
                        // year is set on each coefficient.
                        item.RenveFenStyle = await db.GetOneByConditionAsync<RenveFenStyle>(s => s.ID == item.StyleID);

                        item.TRYear = trYear;
                    }
                }
                //validatore di protezione alla mole di dati di gestre nel gesw
                if (rows.Count > 100000)
                {
                    // The exception leaves the using block, so the logging scope is closed and no
                    // result is returned; for example, 100000 rows pass and 100001 rows throw.
                    throw new Exception($"Il report ha superato il numero massimo di righe: [{rows.Count}]");
                    
                }
                else
                {
                    grid = new g.Grid { Columns = cols, Rows = rows, Styles = styles, PrintData = pd };

                    // Logged only on success, with the user, year description, begin and end dates
                    // formatted as yyyy/MM/dd, company name, country and row count.
                    loggerC2.Info($"Utente=[{db.GetFullUserName()}] ha visualzzato il Calcolo prezzi intercompany di Trasparenza/" +
                        $"Anno Fiscale:[{trYear.Description}({trYear.BeginDate.ToString("yyyy/MM/dd")}" +
                        "-" + $"{trYear.EndDate.ToString("yyyy/MM/dd")})]/" +
                        $"Societa':[{company.CompanyName}]/" +
                        $"Paese:[{company.Country.DescriptionOfTheCountry}]/ Numero righe=[{rows.Count}]");
                    var xmlGridResult = new GridResult(gridXml, grid);
                    var res = xmlGridResult;
                    return res;
                }
            }
        }
    }
}
