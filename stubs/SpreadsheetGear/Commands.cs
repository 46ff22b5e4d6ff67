// Stand-in for SpreadsheetGear: undoable commands run through a command manager.
// Only the members RenveFen calls (003 Client Helpers/Undo commands and the base WorkbookControl), written from those callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpreadsheetGear
{
    internal sealed partial class Range
    {
        internal Worksheet Sheet => sheet;
    }
}

namespace SpreadsheetGear.Commands
{
    /// <summary>How a command takes part in undo. Several names stand for the same level.</summary>
    public enum CommandUndoSupport
    {
        /// <summary>The command is not recorded: it neither can be undone nor clears the undo history.</summary>
        Ignore = 0,
        /// <summary>The command is recorded and can be undone.</summary>
        Full = 1,
        Yes = Full,
        Supported = Full,
        FullSupport = Full,
        FullySupported = Full,
    }

    /// <summary>Which parts of the cells a range command records for undo.</summary>
    [Flags]
    public enum CommandRangeUndoFlags
    {
        None = 0,
        ValuesOrFormulas = 1,
        Font = 2,
        ColumnWidth = 4,
        Formatting = 8 | Font,
        Basic = ValuesOrFormulas | Formatting,
        Cells = Basic,
    }

    /// <summary>A workbook command: Execute makes the change; the manager records it for undo.</summary>
    public abstract class Command
    {
        protected Command(IWorkbook workbook)
        {
            Workbook = workbook ?? throw new ArgumentNullException(nameof(workbook));
        }

        public IWorkbook Workbook { get; }
        public abstract string DisplayText { get; }
        public abstract CommandUndoSupport UndoSupport { get; }
        protected abstract bool Execute();

        internal bool Run() => Execute();
        internal virtual Action CaptureUndo() => null;
    }

    /// <summary>A command acting on one range; the cells of the range are recorded before it runs so it can be undone.</summary>
    public abstract class CommandRange : Command
    {
        protected CommandRange(IRange range)
            : base((range ?? throw new ArgumentNullException(nameof(range))).Worksheet.Workbook)
        {
            Range = range;
        }

        public IRange Range { get; }
        protected abstract CommandRangeUndoFlags UndoFlags { get; }

        internal override Action CaptureUndo()
        {
            if (!(Range is SpreadsheetGear.Range range)) return null;
            var store = range.Sheet.CellStore;
            var flags = UndoFlags;
            bool InRange((int Row, int Column) key) =>
                key.Row >= range.Row && key.Row < range.Row + range.RowCount && key.Column >= range.Column && key.Column < range.Column + range.ColumnCount;
            // The store is sparse: only the cells that exist in the range are recorded; cells added by the command are
            // cleared again on undo.
            var saved = new Dictionary<(int, int), CellData>();
            foreach (var cell in store)
                if (InRange(cell.Key))
                    saved[cell.Key] = new CellData { Value = cell.Value.Value, Formula = cell.Value.Formula, Format = Copy(cell.Value.Format) };
            return () =>
            {
                foreach (var key in store.Keys.Where(InRange).ToList())
                {
                    var current = store[key];
                    saved.TryGetValue(key, out var before);
                    if ((flags & CommandRangeUndoFlags.ValuesOrFormulas) != 0 || flags == CommandRangeUndoFlags.None)
                    {
                        current.Value = before?.Value;
                        current.Formula = before?.Formula;
                    }
                    current.Format = Copy(before?.Format);
                }
                foreach (var cell in saved)
                    if (!store.ContainsKey(cell.Key)) store[cell.Key] = cell.Value;
            };
        }

        private static CellFormat Copy(CellFormat format)
        {
            return format?.Clone();
        }
    }

    /// <summary>Runs commands and keeps the undo and redo histories.</summary>
    public partial class CommandManager
    {
        private sealed class Entry
        {
            public Command Command;
            public Action Undo;
        }

        private readonly LinkedList<Entry> undo = new LinkedList<Entry>();
        private readonly Stack<Entry> redo = new Stack<Entry>();

        public int UndoLimit { get; set; } = 100;
        public bool CanUndo => undo.Count > 0;
        public bool CanRedo => redo.Count > 0;

        public bool Execute(Command command)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            var entry = Run(command);
            if (entry == null) return false;
            redo.Clear();
            return true;
        }

        private Entry Run(Command command)
        {
            Action restore = command.UndoSupport == CommandUndoSupport.Ignore ? null : command.CaptureUndo();
            if (!command.Run()) return null;
            var entry = new Entry { Command = command, Undo = restore };
            if (command.UndoSupport != CommandUndoSupport.Ignore)
            {
                undo.AddLast(entry);
                while (undo.Count > Math.Max(0, UndoLimit)) undo.RemoveFirst();
            }
            return entry;
        }

        public void Undo()
        {
            if (!CanUndo) return;
            var entry = undo.Last.Value;
            undo.RemoveLast();
            entry.Undo?.Invoke();
            redo.Push(entry);
        }

        public void Redo()
        {
            if (!CanRedo) return;
            var entry = redo.Pop();
            Run(entry.Command);
        }
    }
}
