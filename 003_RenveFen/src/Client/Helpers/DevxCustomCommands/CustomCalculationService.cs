/*
 * Collects the cells that a spreadsheet calculation pass leaves circular or in an error state, and
 * passes both lists to the workbook control's circularReferenceChecker when the pass ends.
 * OnBeginCalculation replaces the three lists. During the pass, OnEndCircularReferencesCalculation
 * and OnEndCellCalculation fill them. OnEndCalculation then turns the stored circular cell keys
 * into absolute ranges and publishes both lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.Utils.Extensions;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using RenveFen.Client.UserControls.Base;


namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    class CustomCalculationService : ICustomCalculationService
    {
        public List<CellRange> cellsWithCircularReferences = new List<CellRange>();

        public List<Cell> cellsWithErrorReferences = new List<Cell>();

        public List<CellKey> circularRefCellKeys = new List<CellKey>();

        public WorkbookControl workbookControl;


        public CustomCalculationService(WorkbookControl linkedToWB)
        {
            this.workbookControl = linkedToWB;
        }

        bool ICustomCalculationService.OnBeginCalculation()
        {
            // Each pass starts from empty lists, so results never pile up across recalculations.
            // Returning true lets the calculation go ahead.
            circularRefCellKeys = new List<CellKey>();
            cellsWithCircularReferences = new List<CellRange>();
            cellsWithErrorReferences = new List<Cell>();
            return true;
        }

        void ICustomCalculationService.OnBeginCellCalculation(CellCalculationArgs args)
        {

        }

        bool ICustomCalculationService.OnBeginCircularReferencesCalculation()
        {
            return true;
        }

        void ICustomCalculationService.OnEndCalculation()
        {
            foreach (var cellKey in circularRefCellKeys)
            {
                // A cell key holds only a sheet id. A key whose id matches no current worksheet is
                // skipped instead of failing the lookup.
                var ws = workbookControl.wbMain.Document.Worksheets.FirstOrDefault(z => z.Id == cellKey.SheetId);
                if (ws == null)
                    continue;
                var cell = ws.Rows[cellKey.RowIndex][cellKey.ColumnIndex].GetRangeWithAbsoluteReference();
                cellsWithCircularReferences.Add(cell);
            }

            // This runs after every pass, even when both lists are empty, so the checker receives
            // empty lists when a pass finds nothing.
            workbookControl.circularReferenceChecker.SetCircularCellList(cellsWithCircularReferences);
            workbookControl.circularReferenceChecker.SetErrorCellList(cellsWithErrorReferences);
        }
        void ICustomCalculationService.OnEndCellCalculation(CellKey cellKey, CellValue startValue, CellValue endValue)
        {
            // Only cells whose final value is an error are recorded. The start value is not
            // consulted.
            if (endValue.IsError)
            {
                var ws = workbookControl.wbMain.Document.Worksheets.FirstOrDefault(z => z.Id == cellKey.SheetId);
                if (ws == null)
                    return;
                var cell = ws.Rows[cellKey.RowIndex][cellKey.ColumnIndex];
                cellsWithErrorReferences.Add(cell);
            }
        }

        void ICustomCalculationService.OnEndCircularReferencesCalculation(IList<CellKey> cellKeys)
        {
            // Keys are only stored here. OnEndCalculation turns them into ranges once the whole
            // calculation has finished.
            circularRefCellKeys.AddRange(cellKeys);
        }

        bool ICustomCalculationService.ShouldMarkupCalculateAlwaysCells()
        {
            return true;
        }
    }
}
