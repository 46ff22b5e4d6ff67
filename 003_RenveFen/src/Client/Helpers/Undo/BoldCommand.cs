/*
 * Wraps a SpreadsheetGear range in an undoable command that flips bold on and off, with font
 * formatting marked as the state that undo restores.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using RenveFen.Tracer.Serilog.Extensions;

namespace RenveFen.Client.Helpers.Undo
{
    public class BoldCommand : CommandRange
    {
		public BoldCommand(IRange range)
			: base(range)
		{
		}

		protected override bool Execute()
		{
			// Toggles rather than sets, so running the command twice puts the range back as it
			// was.
			Range.Font.Bold = !Range.Font.Bold;
			return true;
		}

		public override string DisplayText => "Bold";

		public override CommandUndoSupport UndoSupport => CommandUndoSupport.Yes;

		protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.Font;
	}
}
