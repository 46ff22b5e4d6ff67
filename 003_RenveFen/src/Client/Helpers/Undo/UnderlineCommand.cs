/*
 * Toggles single underline on a range as an undoable command, with font state saved for undo
 * before Execute runs.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using System;
using System.Drawing;

namespace RenveFen.Client.Helpers.Undo
{
    public class UnderlineCommand : CommandRange
    {
        public UnderlineCommand(IRange range)
            : base(range)
        {
        }
        protected override bool Execute()
        {
            // Any underline style other than None, such as Double, is cleared to None, while None
            // becomes Single, so a double-underlined range needs two runs to reach Single.
            this.Range.Font.Underline = (this.Range.Font.Underline == UnderlineStyle.None) ? UnderlineStyle.Single : UnderlineStyle.None;
            return true;
        }
        public override string DisplayText
        {
            get
            {
                return "Underline";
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
