using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RenveFen.Helpers.Undo
{
    /// <summary>
    /// Attaches the same comment text to every cell in the range; undo relies on ActiveCell and
    /// Comments state capture.
    /// </summary>
    public class AddCommentCommand : CommandRange
    {
        /// <summary>
        /// Fixed at construction so a redo applies the same text again.
        /// </summary>
        private readonly string _comment;

        public AddCommentCommand(IRange range, string comment)
            : base(range)
        {
            _comment = comment;
        }

        #region Overrides

        protected override bool Execute()
        {
            // Adds to each cell of the range in one call.
            Range.AddComment(_comment);
            return true;
        }

        #endregion

        #region Overrides

        public override string DisplayText => "Add Comment";

        public override CommandUndoSupport UndoSupport => CommandUndoSupport.FullySupported;

        protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.ActiveCell | CommandRangeUndoFlags.Comments;

        #endregion
    }
}
