/*
 * Builds grid results for classifier templates from database reads: one method lists every
 * template as a row under a single Name column, each row carrying a copy of its template as XML
 * data. The other method tries to take a lock for one template and returns an XML-only result
 * holding a calculation type marker, the lock state and the template with its tree nodes.
 */
using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        /// <summary>
        /// Creates the XML for ClassifierTemplateManager.
        /// </summary>
        /// <param name="db">The database details.</param>
        /// <returns>An GridResult object.</returns>
        public static async Task<GridResult> CreateClassifierTemplateManagerXML(IRenveFenDbContext db)
        {
            var templates = await DatabaseSelector.SelectAllClassifierTemplates(db);

            // columns
            var cols = new ColumnList();
            // Column 0 is the only column and cannot be sorted, so each row needs exactly one cell
            // at index 0.
            cols.AddColumn<string>(0, "Name", 100, Column.ColumnTypes.String, 100, 100, "Name", null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            cols.Sort();

            // rows
            var rows = new RowList();
            // Each template gets the next row index, so three templates give rows 0, 1 and 2 in
            // the order the selector returned them.
            var index = 0;
            foreach (var template in templates)
            {
                var cells = new CellList();

                cells.AddCell(0, template.TemplateName);

                // The copied template rides on the row as its XML payload, so a selected row
                // carries its template's data.
                var classifierTemplate = InitHelper.CopyFrom(new RenveFen.Data.ClassifierTemplate(), template);
                var Ixml = new XmlList("d") { classifierTemplate };
                rows.AddRow(index++, null, true, null, true, null, null, null, null, null, cells, null, Ixml);
            }
            rows.Sort();

            // print data
            var printData = new PrintData();

            // styles
            var styles = await GlobalLogic.GetGlobalStyleList(db);

            // The grid-level XML list stays empty here; per-template data lives only on the rows.
            var Gxml = new XmlList("d");
            var grid = new Grid { PrintData = printData, Styles = styles, Columns = cols, Rows = rows };

            return new GridResult(Gxml, grid);
        }

        /// <summary>
        /// Creates the XML for ClassifierTemplateTreeXML.
        /// </summary>
        /// <param name="db">The database details.</param>
        /// <param name="classifierTemplateID">The classifierTemplate ID.</param>
        /// <param name="lockInfo">The lockInfo detail.</param>
        /// <returns>An GridResult object.</returns>
        public static async Task<GridResult> CreateClassifierTemplateTreeXML(IRenveFenDbContext db, int classifierTemplateID, LockInfo lockInfo)
        {
            var template = DatabaseSelector.SelectClassifierTemplate(db, classifierTemplateID);

            var classifierTemplateTrees = DatabaseSelector.SelectClassifierTreeByTemplate(db, classifierTemplateID);
            var classifiers = await DatabaseSelector.SelectAllClassifiers(db);

            // Item1 says whether the lock was obtained and Item2 is the lock record; its creator
            // is loaded to show a user name.
            var result = await AccessLogic.TryGetLock(db, lockInfo);
            var lockObtained = result.Item1;
            var lockObj = result.Item2;
            var user = await DatabaseSelector.SelectUser(db, lockObj.CreatedByUserID);
            // The template is editable only when the lock was obtained; otherwise LockInfo holds
            // text about the existing lock.
            var editable = lockObtained;
            var calctype = new CalcType { Value = "Classifier_Tree" };
            var lockdata = new RenveFen.Data.Lock
            {
                UserName = $"{user.FirstName} {user.LastName}",
                LockInfo = editable ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockObj),
                Editable = editable,
                LockExpiry = LockLogic.GetLockExpiry(lockObj)
            };
            // Copies the lock record's fields onto the lock data built above.
            var json = InitHelper.CopyFrom(lockdata, lockObj);

            var doc = InitHelper.CopyFrom(new RenveFen.Data.ClassifierTemplate(), template);
            foreach (var classifierTemplateTree in classifierTemplateTrees)
            {
                var classifier = EnumerableFilter.FilterItem(classifiers, classifierTemplateTree.ClassifierID);
                // Each tree node is labelled "Code: Name", for example code "A1" and name "Walls"
                // give "A1: Walls".
                var classifierTree = InitHelper.CopyFrom(
                    new RenveFen.Data.ClassifierTree
                    {
                        Classifier = $"{classifier.Code}: {classifier.ClassifierName}"
                    }, classifierTemplateTree);
                doc.Children.Add(classifierTree);
            }

            var Ixml = new XmlList("d")
            {
                calctype,
                json,
                doc
            };
            // The grid is null because this result carries only XML data.
            return new GridResult(Ixml, null);
        }
    }
}
