/*
 * Builds a read-only, printable grid of every reference code that is not hidden, one row per code
 * showing its reference type's code, its own code, description and value. The codes are loaded
 * once, asynchronously, and each code's reference type is then fetched with a separate synchronous
 * call inside the loop. Each row carries an XML payload holding a copy of the code, with the
 * type's description in place of the type, plus add and delete flags set to true. The columns and
 * rows go into a Grid with new print data and default styles, which is returned with an empty
 * top-level XML list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    /// <summary>
    ///  Manager Logic
    /// </summary>
    public static partial class ManagerLogic
    {
        /// <summary>
        /// Create Reference Code xml
        /// </summary>
        /// <param name="db">data context</param>
        /// <returns>GridResult</returns>
        public static async Task<GridResult> CreateReferenceCodeXML(IRenveFenDbContext db)
        {
            // Hidden codes are dropped here, so row numbers count only visible codes: with three
            // codes of which the second is hidden, the rows get indexes 0 and 1.
            List<Framework.Model.Entities.ReferenceCode> RefCodes = (await DatabaseSelector.SelectAllReferenceCodes(db)).Where(rc => !rc.IsHidden).ToList();

            ColumnList columns = new ColumnList();
            // index++ numbers the four columns 0 to 3 in the order they are added, and each is a
            // 100-wide string column that cannot be sorted.
            int index = 0;
            columns.AddColumn<string>(index++, "Type", 100, Column.ColumnTypes.String, baseWidth: 100, headerText: "Type", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Code", 100, Column.ColumnTypes.String, baseWidth: 100, headerText: "Code", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Description", 100, Column.ColumnTypes.String, baseWidth: 100, headerText: "Description", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Value", 100, Column.ColumnTypes.String, baseWidth: 100, headerText: "Value", sortMode: DataGridViewColumnSortMode.NotSortable);

            RowList rows = new RowList();
            CellList rowCells = new CellList();

            int rowIndex = 0;
            foreach (var RefCode in RefCodes)
            {
                // The type is looked up by the code's ReferenceTypeID for each row; its Code fills
                // the Type column and its Description goes into the XML copy below.
                Framework.Model.Entities.ReferenceType rt = DatabaseSelector.SelectReferenceType(db, RefCode.ReferenceTypeID);

                // A fresh CellList is created for each row, and each cell is placed by looking up
                // its column by name rather than by position.
                rowCells = new CellList();
                rowCells.AddCell(columns.ColumnIndex("Type"), rt.Code);
                rowCells.AddCell(columns.ColumnIndex("Code"), RefCode.Code);
                rowCells.AddCell(columns.ColumnIndex("Description"), RefCode.Description);
                rowCells.AddCell(columns.ColumnIndex("Value"), RefCode.Value);

                // CopyFrom fills the new data object from the entity and returns it; the next line
                // then sets ReferenceType to the type's description text.
                RenveFen.Data.ReferenceCode tpRefCode = InitHelper.CopyFrom(new RenveFen.Data.ReferenceCode(), RefCode);
                tpRefCode.ReferenceType = rt.Description;

                RenveFen.Data.AddDelete addDelete = new RenveFen.Data.AddDelete()
                {
                    Add = true,
                    Delete = true
                };

                // The code copy and its add/delete flags are wrapped in an XmlList named "d" and
                // attached as the row's children, not as visible cells.
                XmlList xml = new XmlList("d")
                {
                    tpRefCode,
                    addDelete
                };

                rows.AddRow(
                    rowIndex++,
                    readOnly: true,
                    cells: rowCells,
                    children: xml);
            }

            PrintData printData = new PrintData();

            RenveFenStyleList printStyles = new RenveFenStyleList();    // Add default styles for the report
            // The top-level XML list stays empty, so each record's data travels only inside the
            // rows.
            XmlList xmlData = new XmlList("d");
            RenveFen.Data.Grid.Grid reportGrid = new RenveFen.Data.Grid.Grid()
            {
                PrintData = printData,
                Styles = printStyles,
                Columns = columns,
                Rows = rows
            };

            var result = new GridResult(xmlData, reportGrid);

            return result;
        }
    }
}
