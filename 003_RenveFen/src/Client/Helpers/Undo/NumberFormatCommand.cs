/*
 * Applies a number format string chosen by the caller to a range as an undoable command. The
 * constants give ready-made formats to pass in, and Execute assigns the stored string unchanged.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using System;

namespace RenveFen.Client.Helpers.Undo
{
    public class NumberFormatCommand : CommandRange
    {
        /// <summary>
        /// Matches the string CurrencyFormatCommand builds for "R" with two decimal places.
        /// </summary>
        public const string RANDS = "_(R* #,##0.00_);_(R* (#,##0.00);_(R* \"-\"??_);_(@_)";
        public const string DOLLARS = "_($* #,##0.00_);_($* (#,##0.00);_($* \"-\"??_);_(@_)";
        public const string DECIMAL = "#,##0.00_);(#,##0.00)";
        public const string PERCENTAGE = "0%";

        private readonly string _format;

        public NumberFormatCommand(IRange range, string format) : base(range)
        {
            this._format = format;
        }

        protected override bool Execute()
        {
            // The string is not checked here, so it reaches the range exactly as supplied.
            base.Range.NumberFormat = _format;
            return true;
        }

        public override string DisplayText => "Number Format";
        public override CommandUndoSupport UndoSupport => CommandUndoSupport.Supported;
        protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.Cells;
    }
}
