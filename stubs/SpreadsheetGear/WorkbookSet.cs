// Stand-in for SpreadsheetGear: a workbook set (shared lock, culture, open workbooks) and the window state of a worksheet.
// Only the members RenveFen calls (003 Client base WorkbookControl), written from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace SpreadsheetGear
{
    public partial interface IWorkbookSet
    {
        CultureInfo Culture { get; }
        IWorkbooks Workbooks { get; }
        bool HasLock { get; }
        void GetLock();
        void ReleaseLock();
        /// <summary>Raised when the cells of the set have been brought up to date after a change.</summary>
        event EndCalculateEventHandler EndCalculate;
    }

    public class EndCalculateEventArgs : EventArgs { }
    public delegate void EndCalculateEventHandler(object sender, EndCalculateEventArgs e);

    public interface IWorkbooks
    {
        int Count { get; }
        IWorkbook this[int index] { get; }
        IWorkbook Add();
        IWorkbook OpenFromMemory(byte[] data);
    }

    /// <summary>Scroll, split and frozen-pane state of the worksheet shown in a view.</summary>
    public interface IWorksheetWindowInfo
    {
        bool FreezePanes { get; set; }
        int SplitVertical { get; set; }
        int SplitRows { get; set; }
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
        IPane ActivePane { get; }
    }

    internal sealed class WorksheetWindowInfo : IWorksheetWindowInfo
    {
        public bool FreezePanes { get; set; }
        public int SplitVertical { get; set; }
        public int SplitRows { get; set; }
        public int ScrollRow { get; set; }
        public int ScrollColumn { get; set; }
        /// <summary>The pane that has the focus; its first visible row follows the window's scroll row.</summary>
        public IPane ActivePane => new Pane(this);
    }

    internal sealed partial class WorkbookSet : IWorkbookSet
    {
        // One re-entrant lock per set: the view and background work take it before reading or changing cells.
        private readonly object gate = new object();
        private readonly List<IWorkbook> workbooks = new List<IWorkbook>();

        public WorkbookSet(CultureInfo culture)
        {
            Culture = culture ?? CultureInfo.CurrentCulture;
            Workbooks = new WorkbookList(this);
        }

        public CultureInfo Culture { get; }
        public IWorkbooks Workbooks { get; }
        public bool HasLock => Monitor.IsEntered(gate);
        public void GetLock() => Monitor.Enter(gate);
        public void ReleaseLock() { if (Monitor.IsEntered(gate)) Monitor.Exit(gate); }
        public event EndCalculateEventHandler EndCalculate;
        internal void RaiseEndCalculate() => EndCalculate?.Invoke(this, new EndCalculateEventArgs());

        private sealed class WorkbookList : IWorkbooks
        {
            private readonly WorkbookSet set;
            public WorkbookList(WorkbookSet set) { this.set = set; }
            public int Count => set.workbooks.Count;
            public IWorkbook this[int index] => set.workbooks[index];

            public IWorkbook Add()
            {
                var workbook = new Workbook("Book" + (set.workbooks.Count + 1)) { Set = set };
                set.workbooks.Add(workbook);
                return workbook;
            }

            public IWorkbook OpenFromMemory(byte[] data)
            {
                var workbook = Factory.OpenFromMemory(data);
                ((Workbook)workbook).Set = set;
                set.workbooks.Add(workbook);
                return workbook;
            }
        }
    }

    public static partial class Factory
    {
        public static IWorkbookSet GetWorkbookSet() => new WorkbookSet(CultureInfo.CurrentCulture);
        public static IWorkbookSet GetWorkbookSet(CultureInfo culture) => new WorkbookSet(culture);
    }
}

namespace SpreadsheetGear
{
    public partial interface IWorkbook
    {
        /// <summary>True once a cell of the workbook has been changed since it was opened or last marked saved.</summary>
        bool IsModified { get; set; }
        IWorksheet ActiveWorksheet { get; }
    }

    internal sealed partial class Workbook
    {
        public bool IsModified { get; set; }
        internal IWorksheet activeWorksheet;
        /// <summary>The sheet last selected (the first sheet until one is selected or when the selected one was deleted).</summary>
        public IWorksheet ActiveWorksheet => activeWorksheet != null && ((Worksheets)Worksheets).Contains(activeWorksheet) ? activeWorksheet : Worksheets.Count > 0 ? Worksheets[0] : null;
    }
}
