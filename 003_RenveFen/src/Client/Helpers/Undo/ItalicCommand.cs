/*
 * Toggles italic on a SpreadsheetGear range as an undoable command, whose undo properties have the
 * framework save font state before Execute flips the flag.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using System;
using System.Drawing;

namespace RenveFen.Client.Helpers.Undo
{
    public class ItalicCommand : CommandRange
    {
        public ItalicCommand(IRange range)
            : base(range)
        {
        }
        protected override bool Execute()
        {
            // Reading then writing the same flag makes each run a toggle, so executing twice
            // restores the original style.
            this.Range.Font.Italic = !this.Range.Font.Italic;
            return true;
        }
        public override string DisplayText
        {
            get
            {
                return "Italics";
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
                return CommandRangeUndoFlags.Font;
            }
        }
    }
}
