/*
 * Sets the interior fill colour of a range as an undoable command, storing the colour at
 * construction and applying it in Execute.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RenveFen.Client.Helpers.Undo
{
    public class SetFillCommand : CommandRange
    {
        private readonly Color _colour;

        public SetFillCommand(IRange range, Color colour) : base(range)
        {
            this._colour = colour;
        }

        protected override bool Execute()
        {
            base.Range.Interior.Color = _colour;
            return true;
        }

        public override string DisplayText => "Set Interior Fill";
        public override CommandUndoSupport UndoSupport => CommandUndoSupport.Supported;
        /// <summary>
        /// Cells is the state the base class keeps for undo, which lets the fill change be
        /// reversed.
        /// </summary>
        protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.Cells;
    }
}
