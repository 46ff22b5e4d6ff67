/*
 * Defines three undoable spreadsheet commands that set the horizontal alignment of a given range
 * to centre, right or left. Each wraps an IRange passed to its constructor. When the
 * SpreadsheetGear command framework runs one, Execute changes only the alignment and reports
 * success. The base CommandRange then uses the undo support and flags each class declares to put
 * the range back as it was on undo.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Undo
{
    public class CentreJustifyCommand : CommandRange
    {
        static private LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CentreJustifyCommand));
        public CentreJustifyCommand(IRange range) : base(range) { }
        /// <summary>
        /// Returning true reports success to the framework, so the change can be recorded for undo;
        /// the new alignment overwrites whatever each cell in the range had before.
        /// </summary>
        override protected bool Execute()
        {
            this.Range.HorizontalAlignment = HAlign.Center;
            return (true);
        }
        override public string DisplayText
        {
            get
            {
                return "Centre Justify";
            }
        }
        /// <summary>
        /// Full support lets this command be both undone and redone.
        /// </summary>
        override public CommandUndoSupport UndoSupport
        {
            get
            {
                return (CommandUndoSupport.Full);
            }
        }
        /// <summary>
        /// Selects which cell state the base class saves before Execute and restores on undo.
        /// </summary>
        override protected CommandRangeUndoFlags UndoFlags
        {
            get
            {
                return (CommandRangeUndoFlags.Basic);
            }
        }
    }

    public class RightJustifyCommand : CommandRange
    {
        static private LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RightJustifyCommand));
        public RightJustifyCommand(IRange range) : base(range) { }
        /// <summary>
        /// Follows the centre command's pattern, differing only in the alignment value and label.
        /// </summary>
        override protected bool Execute()
        {
            this.Range.HorizontalAlignment = HAlign.Right;
            return (true);
        }
        override public string DisplayText
        {
            get
            {
                return "Right Justify";
            }
        }
        override public CommandUndoSupport UndoSupport
        {
            get
            {
                return (CommandUndoSupport.Full);
            }
        }
        override protected CommandRangeUndoFlags UndoFlags
        {
            get
            {
                return (CommandRangeUndoFlags.Basic);
            }
        }
    }

    public class LeftJustifyCommand : CommandRange
    {
        static private LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(LeftJustifyCommand));
        public LeftJustifyCommand(IRange range) : base(range) { }
        /// <summary>
        /// Follows the centre command's pattern with left alignment.
        /// </summary>
        override protected bool Execute()
        {
            this.Range.HorizontalAlignment = HAlign.Left;
            return (true);
        }
        override public string DisplayText
        {
            get
            {
                return "Left Justify";
            }
        }
        override public CommandUndoSupport UndoSupport
        {
            get
            {
                return (CommandUndoSupport.Full);
            }
        }
        override protected CommandRangeUndoFlags UndoFlags
        {
            get
            {
                return (CommandRangeUndoFlags.Basic);
            }
        }
    }
}
