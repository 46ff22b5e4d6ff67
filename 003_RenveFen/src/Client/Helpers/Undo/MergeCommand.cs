/*
 * Toggles cell merging as an undoable command: Execute flips the merge state and centers newly
 * merged cells, and the undo flags name font and column width as the saved state.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using System;
using System.Drawing;

namespace RenveFen.Client.Helpers.Undo
{
    public class MergeCommand : CommandRange
    {
        public MergeCommand(IRange range)
            : base(range)
        {
        }
        protected override bool Execute()
        {
            this.Range.MergeCells = !this.Range.MergeCells;
            // Checked after the flip, so only merging centers the text; unmerging leaves alignment
            // as it was.
            if (this.Range.MergeCells)
                this.Range.HorizontalAlignment = HAlign.Center;
            return true;
        }
        public override string DisplayText
        {
            get
            {
                return "Merge Cells";
            }
        }
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.FullSupport;
            }
        }
        protected override CommandRangeUndoFlags UndoFlags
        {
            get
            {
                return CommandRangeUndoFlags.Font | CommandRangeUndoFlags.ColumnWidth;
            }
        }
    }
}
