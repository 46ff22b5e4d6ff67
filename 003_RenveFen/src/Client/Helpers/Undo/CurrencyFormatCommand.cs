/*
 * Applies an accounting-style number format, built from a currency symbol and a count of decimal
 * places, to a range as an undoable SpreadsheetGear command. The constructor stores both values,
 * and Execute composes the format string and assigns it to the range, with Cells as the undo state
 * the base class keeps.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RenveFen.Client.Helpers.Undo
{
    public class CurrencyFormatCommand : CommandRange
    {
        private readonly string _currency;
        private readonly int _decimalPlaces;

        public CurrencyFormatCommand(IRange range, string currency, int decimalPlaces) : base(range)
        {
            this._currency = currency;
            this._decimalPlaces = decimalPlaces;
        }

        protected override bool Execute()
        {
            string num = string.Empty;
            // A zero or negative count leaves num empty, so values show with no decimals; 2 gives
            // ".00".
            if (_decimalPlaces > 0)
            {
                num = "." + new string('0', _decimalPlaces);
            }
            // The four sections format positives, negatives in parentheses, zero as a dash, and
            // text; with "R" and 2 this equals NumberFormatCommand.RANDS.
            string str = string.Format("_({0}* #,##0{1}_);_({0}* (#,##0{1});_({0}* \"-\"??_);_(@_)", _currency, num);

            base.Range.NumberFormat = str;
            return true;
        }

        public override string DisplayText => "Currency Format";
        public override CommandUndoSupport UndoSupport => CommandUndoSupport.Supported;
        protected override CommandRangeUndoFlags UndoFlags => CommandRangeUndoFlags.Cells;
    }
}
