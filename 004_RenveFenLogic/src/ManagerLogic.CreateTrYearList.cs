/*
 * Builds the year picker for a user as an XML tree: a root "d" holding one "col" list of the
 * companies the user can access, each holding a "tryl" list of its fiscal years. Companies marked
 * for consolidation are left out. The XML is returned with a grid whose columns, rows, styles and
 * print data are all empty.
 */
using DevExpress.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using d = RenveFen.Data;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        public async static Task<GridResult> CreateTRYearListXML(IRenveFenDbContext db, int currentUserID)
        {
            var accessibleCompanies = await db.SelectCompaniesAccessibleByUser(currentUserID);
            // All fiscal years are read once here and then filtered per company inside the loop.
            var trYears = db.SelectAllTRYears();
            var companiesChildren = new XmlList("col");
            foreach (var c in accessibleCompanies)
            {
                if (!c.IsForConsolidation)
                {
                    var trYearsChildren = new XmlList("tryl");
                    // Sorted by EndDate descending, so the most recent year comes first in each
                    // company's list.
                    foreach (var ty in trYears.FilterByCompany(c.CompanyID).OrderByDescending(ty => ty.EndDate))
                    {
                        // Each year and company is copied into a new data object before it is
                        // added to the tree.
                        var tyd = new d.TRYear().CopyFrom(ty);
                        trYearsChildren.Add(tyd);
                    }
                    var cd = new d.Company().CopyFrom(c);
                    cd.Children.Add(trYearsChildren);
                    companiesChildren.Add(cd);
                }
            }
            var cols = new d.Grid.ColumnList();
            var rows = new d.Grid.RowList();
            var pd = new d.Grid.PrintData();
            var styles = new d.Grid.RenveFenStyleList();
            var xmlList = new XmlList("d") { companiesChildren };
            // The grid carries no data; the result's content is in the XML list.
            var grid = new d.Grid.Grid { PrintData = pd, Styles = styles, Columns = cols, Rows = rows };
            var xmlGridResult = new GridResult(xmlList, grid);
            return xmlGridResult;
        }
    }
}
