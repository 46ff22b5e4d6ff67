/*
 * Removes comments from a range as an undoable SpreadsheetGear command. Execute clears them, and
 * the base class captures state for undo according to the flags below.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RenveFen.Helpers.Undo
{
    public class DeleteCommentCommand : CommandRange
    {
        public DeleteCommentCommand(IRange range)
            : base(range) { }

        #region Overrides

        protected override bool Execute()
        {
            // Comments are cleared from every cell in the range, not just the active cell.
            Range.ClearComments();
            return true;
        }

        #endregion

        #region Overrides

        public override string DisplayText => "Delete Comment";

        public override CommandUndoSupport UndoSupport => CommandUndoSupport.FullySupported;

        protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.ActiveCell;

        #endregion
    }
}
