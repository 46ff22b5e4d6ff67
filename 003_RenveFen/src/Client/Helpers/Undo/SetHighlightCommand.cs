/*
 * Applies a stored font colour to every cell of a range as an undoable SpreadsheetGear command.
 * The Formatting undo flag tells the base class which cell state to capture so the change can be
 * undone.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RenveFen.Client.Helpers.Undo
{
    public class SetHighlightCommand : CommandRange
    {
        private readonly Color _colour;

        public SetHighlightCommand(IRange range, Color colour) : base(range)
        {
            _colour = colour;
        }

        #region Overrides

        protected override bool Execute()
        {
            // This changes the text colour, not the cell fill.
            Range.Font.Color = _colour;
            return true;
        }

        #endregion

        #region Overrides

        public override string DisplayText => "Set Highlight";

        public override CommandUndoSupport UndoSupport => CommandUndoSupport.FullySupported;

        protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.Formatting;

        #endregion
    }
}
