/*
 * Scans the visible worksheets of a DevExpress workbook for cells whose values are errors and for
 * formula cells that show up in their own chain of dependents, and keeps both lists for callers.
 * checkBookForCircularReferences clears the three lists, then, for every formula cell, walks each
 * of its direct dependents through the recursive CheckDependantsForRange. The other public methods
 * add, remove or replace list contents, and each real change raises CellsCheckedChanged. Replacing
 * the circular list also raises NewCircularReferenceDetected when the new list holds an entry the
 * old one lacked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Utilities;

namespace RenveFen.Client.Helpers.NewWorkbookUtils;

public class DevXCircularReferenceChecker
{
    private IWorkbook myWorkbook;

    /// <summary>
    /// Visited set shared by every recursive call in one scan, so a range explored while searching
    /// from one start cell is skipped when searching from a later one.
    /// </summary>
    private List<CellRange> CellsChecked = new();

    public List<CellRange> CircularCells = new();

    public List<CellRange> ErrorCells = new();

    public event EventHandler? CellsCheckedChanged;

    public event EventHandler? NewCircularReferenceDetected;

    public DevXCircularReferenceChecker(IWorkbook workbook)
    {
        myWorkbook = workbook;
    }

    /// <summary>
    /// Rebuilds every list from scratch, so entries added earlier through AddBrokenCellSingle or
    /// SetCircularCellList are dropped; CellsCheckedChanged fires once, at the end.
    /// </summary>
    public void checkBookForCircularReferences()
    {
        CellsChecked = new List<CellRange>();
        CircularCells = new List<CellRange>();
        ErrorCells = new List<CellRange>();
        foreach (var s in myWorkbook.Worksheets.Where(w => w.Visible))
        {
            foreach (var e in s.GetDataRange().Where(c => c.Value.IsError))
            {
                ErrorCells.Add(e);
            }
            foreach (var cell in s.GetDataRange().ExistingCells.Where(c => c.HasFormula))
            {
                cell.GetRangeWithRelativeReference();
                foreach (var range in cell.DirectDependents)
                {
                    CheckDependantsForRange(cell, range);
                }
            }
        }
        CellsCheckedChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Depth-first walk where searchForRange is the starting formula cell and searchInRange is a
    /// dependent under exploration; reaching the start cell again, or a dependent whose first
    /// existing cell is the start cell, records the cell being visited as circular.
    /// </summary>
    public void CheckDependantsForRange(Cell searchForRange, CellRange searchInRange)
    {
        if (!searchInRange.HasFormula)
        {
            return;
        }
        if (CellsChecked.Contains(searchInRange))
        {
            return;
        }
        CellsChecked.Add(searchInRange);
        foreach (var cell in searchInRange.ExistingCells)
        {
            if (cell == searchForRange)
            {
                if (!CircularCells.Contains(cell))
                {
                    CircularCells.Add(cell);
                }
                CellsChecked.Add(cell);
                break;
            }
            foreach (var range in cell.DirectDependents)
            {
                var firstRange = range.ExistingCells.First();
                if (firstRange is not null)
                {
                    if (firstRange == searchForRange)
                    {
                        if (!CircularCells.Contains(cell))
                        {
                            CircularCells.Add(cell);
                        }
                        CellsChecked.Add(cell);
                        return;
                    }
                    else
                    {
                        CheckDependantsForRange(searchForRange, range);
                    }
                }
            }
            CellsChecked.Add(searchInRange);
        }
    }

    public void AddBrokenCellSingle(Cell cell)
    {
        if (!CircularCells.Contains(cell))
        {
            CircularCells.Add(cell);
            CellsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void RemoveSingleCell(Cell cell)
    {
        if (CircularCells.Contains(cell))
        {
            CircularCells.Remove(cell);
            CellsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public int TotalIssues()
    {
        // For example, 2 circular cells and 3 error cells give 5.
        var retVal = CircularCells.Count + ErrorCells.Count;
        return retVal;
    }

    public string GetCircularReferenceString()
    {
        var retVal = "";
        foreach (var cell in CircularCells)
        {
            // Each address ends in a newline, so an empty list yields an empty string.
            retVal += WorkbookUtils.RelativeAddressWithSheetDevX(cell) + "\n";
        }
        return retVal;
    }

    public void SetCircularCellList(List<CellRange> list)
    {
        // Checked before the list is replaced, since afterwards every item would match; a list
        // that only shrinks reports a change but nothing new.
        var isNew = false;
        foreach (var item in list)
        {
            if (!CircularCells.Contains(item))
            {
                isNew = true;
                break;
            }
        }
        CircularCells.Clear();
        CircularCells.AddRange(list);
        CellsCheckedChanged?.Invoke(this, EventArgs.Empty);
        if (isNew)
        {
            NewCircularReferenceDetected?.Invoke(this, EventArgs.Empty);
        }
    }

    public void SetErrorCellList(List<Cell> list)
    {
        // Unlike SetCircularCellList, this never raises NewCircularReferenceDetected.
        ErrorCells.Clear();
        ErrorCells.AddRange(list);
        CellsCheckedChanged?.Invoke(this, EventArgs.Empty);
    }
}
