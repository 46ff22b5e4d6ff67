/*
 * Builds a read-only, printable grid of all reference types, one row per type showing its code and
 * description. Unlike the reference code grid, nothing is filtered out, and each row's XML payload
 * is a ReferenceType data object built field by field rather than copied. Each payload also holds
 * add and delete flags set to true, and the grid is returned with an empty top-level XML list.
 */
using System;
using System.Collections.Generic;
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
        /// Create Reference Type xml
        /// </summary>
        /// <param name="db">data context</param>
        /// <returns>GridResult</returns>
        public static async Task<GridResult> CreateReferenceTypeXML(IRenveFenDbContext db)
        {
            // Every type returned is listed, and an empty list yields a grid with two columns and
            // no rows.
            List<Framework.Model.Entities.ReferenceType> RefTypes = await DatabaseSelector.SelectAllReferenceTypes(db);

            ColumnList columns = new ColumnList();
            // The columns get indexes 0 and 1 in the order they are added, and both are
            // fixed-width string columns that cannot be sorted.
            int index = 0;
            columns.AddColumn<string>(index++, "Code", 100, Column.ColumnTypes.String, baseWidth: 100, headerText: "Code", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Description", 100, Column.ColumnTypes.String, baseWidth: 100, headerText: "Description", sortMode: DataGridViewColumnSortMode.NotSortable);

            RowList rows = new RowList();
            CellList rowCells;

            int rowIndex = 0;
            foreach (var RefType in RefTypes)
            {
                rowCells = new CellList();
                rowCells.AddCell(columns.ColumnIndex("Code"), RefType.Code);
                rowCells.AddCell(columns.ColumnIndex("Description"), RefType.Description);

                // The payload ID carries the entity's ReferenceTypeID, alongside the same Code and
                // Description that appear in the row's cells.
                RenveFen.Data.ReferenceType tpRefType = new RenveFen.Data.ReferenceType()
                {
                    ID = RefType.ReferenceTypeID,
                    Code = RefType.Code,
                    Description = RefType.Description
                };

                RenveFen.Data.AddDelete addDelete = new RenveFen.Data.AddDelete()
                {
                    Add = true,
                    Delete = true
                };

                XmlList xml = new XmlList("d")
                {
                    tpRefType,
                    addDelete
                };

                // rowIndex++ numbers the rows from 0 in the order the selector returned the types,
                // and readOnly marks each row as not editable in the grid.
                rows.AddRow(
                    rowIndex++,
                    readOnly: true,
                    cells: rowCells,
                    children: xml);
            }

            PrintData printData = new PrintData();

            RenveFenStyleList printStyles = new RenveFenStyleList();    // Add default styles for the report
            // The top-level XmlList is named "d" like the row payloads and stays empty.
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
