// Stand-in for the DevExpress WinForms library (DevExpress.XtraSpreadsheet control, commands, services, forms), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Utils.Commands;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Forms;

namespace DevExpress.Utils.Commands
{
    /// <summary>The state a command reports to the element that runs it.</summary>
    public interface ICommandUIState
    {
        bool Enabled { get; set; }
        bool Visible { get; set; }
        bool Checked { get; set; }
        object EditValue { get; set; }
    }

    public class DefaultCommandUIState : ICommandUIState
    {
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool Checked { get; set; }
        public object EditValue { get; set; }
    }
}


namespace DevExpress.XtraSpreadsheet.Services
{
    /// <summary>A cell identified by sheet and position.</summary>
    public struct CellKey
    {
        public CellKey(int sheetId, int columnIndex, int rowIndex) { SheetId = sheetId; ColumnIndex = columnIndex; RowIndex = rowIndex; }
        public int SheetId { get; }
        public int ColumnIndex { get; }
        public int RowIndex { get; }
    }

    public class CellCalculationArgs : EventArgs
    {
        public CellCalculationArgs(CellKey cellKey) { CellKey = cellKey; }
        public CellKey CellKey { get; }
    }

    /// <summary>Hooks into formula calculation, registered on the control with ReplaceService.</summary>
    public interface ICustomCalculationService
    {
        bool OnBeginCalculation();
        void OnBeginCellCalculation(CellCalculationArgs args);
        bool OnBeginCircularReferencesCalculation();
        void OnEndCalculation();
        void OnEndCellCalculation(CellKey cellKey, CellValue startValue, CellValue endValue);
        void OnEndCircularReferencesCalculation(IList<CellKey> cellKeys);
        bool ShouldMarkupCalculateAlwaysCells();
    }

    /// <summary>Makes the command for a command id (the control's commands go through it).</summary>
    public interface ISpreadsheetCommandFactoryService
    {
        SpreadsheetCommand CreateCommand(SpreadsheetCommandId id);
    }

    /// <summary>Wraps another factory; derived factories override CreateCommand for the ids they replace.</summary>
    public class SpreadsheetCommandFactoryServiceWrapper : ISpreadsheetCommandFactoryService
    {
        public SpreadsheetCommandFactoryServiceWrapper(ISpreadsheetCommandFactoryService service) { Service = service; }
        protected ISpreadsheetCommandFactoryService Service { get; }
        public virtual SpreadsheetCommand CreateCommand(SpreadsheetCommandId id) => Service?.CreateCommand(id);
    }
}

namespace DevExpress.XtraSpreadsheet.Commands
{
    public enum SpreadsheetCommandId
    {
        None, FileNew, FileOpen, FileSave, FileSaveAs, FileUndo, FileRedo, CopySelection, CutSelection, PasteSelection, PasteCopiedRange,
        FormatClearContents, FormatClearContentsContextMenuItem, FormatClearAll, ReviewProtectSheet, ReviewUnprotectSheet, ReviewProtectWorkbook, ReviewUnprotectWorkbook
    }

    /// <summary>An action of the spreadsheet control, run with Execute.</summary>
    public abstract class SpreadsheetCommand
    {
        protected SpreadsheetCommand(ISpreadsheetControl control) { Control = (SpreadsheetControl)control; }
        public SpreadsheetControl Control { get; }
        /// <summary>The control the command works on (its Document is the workbook).</summary>
        protected SpreadsheetControl InnerControl => Control;
        public virtual SpreadsheetCommandId Id => SpreadsheetCommandId.None;
        public virtual string MenuCaption => Id.ToString();
        public virtual string Description => MenuCaption;
        public ICommandUIState CreateDefaultCommandUIState() => new DefaultCommandUIState();
        public virtual void Execute() => ForceExecute(CreateDefaultCommandUIState());
        public virtual void ForceExecute(ICommandUIState state) => ExecuteCore(state);
        protected virtual bool ExecuteCore(ICommandUIState state) => true;
        /// <summary>
        /// Commands here are enabled whenever the control is not read-only, while DevExpress
        /// commands also weigh the behavior options, the selection and sheet protection.
        /// </summary>
        public virtual void UpdateUIState(ICommandUIState state) { state.Enabled = !Control.ReadOnly; }
        public bool CanExecute() { var s = CreateDefaultCommandUIState(); UpdateUIState(s); return s.Enabled; }
        /// <summary>The control's document model (updates from the UI, active sheet, undo history).</summary>
        protected DevExpress.XtraSpreadsheet.Model.DocumentModel DocumentModel => Control.DocumentModel;
        /// <summary>Shows the errors the model reports.</summary>
        protected DevExpress.XtraSpreadsheet.Model.ErrorHandler ErrorHandler => new DevExpress.XtraSpreadsheet.Model.ErrorHandler(Control);
    }

    public class UndoCommand : SpreadsheetCommand
    {
        public UndoCommand(ISpreadsheetControl control) : base(control) { }
        public override SpreadsheetCommandId Id => SpreadsheetCommandId.FileUndo;
        protected override bool ExecuteCore(ICommandUIState state) { Control.Undo(); return true; }
    }

    public class SaveDocumentAsCommand : SpreadsheetCommand
    {
        public SaveDocumentAsCommand(ISpreadsheetControl control) : base(control) { }
        public override SpreadsheetCommandId Id => SpreadsheetCommandId.FileSaveAs;
        /// <summary>
        /// The dialog offers only the xlsx format, while the DevExpress Save As command lists the
        /// other supported document formats too.
        /// </summary>
        protected override bool ExecuteCore(ICommandUIState state)
        {
            using (var dialog = new SaveFileDialog { Filter = "Excel workbook (*.xlsx)|*.xlsx", FileName = Control.Options.Save.CurrentFileName })
            {
                if (dialog.ShowDialog(Control.FindForm()) != DialogResult.OK) return false;
                Control.SaveDocument(dialog.FileName);
                Control.Options.Save.CurrentFileName = dialog.FileName;
                return true;
            }
        }
    }

    public class PasteSelectionClipboardCommand : SpreadsheetCommand
    {
        public PasteSelectionClipboardCommand(ISpreadsheetControl control) : base(control) { }
        public override SpreadsheetCommandId Id => SpreadsheetCommandId.PasteSelection;
        protected override bool ExecuteCore(ICommandUIState state) { Control.PasteText(); return true; }
    }

    /// <summary>Clears the contents of the selected cells; ModifyRange runs for each range.</summary>
    public class FormatClearContentsCommand : SpreadsheetCommand
    {
        public FormatClearContentsCommand(ISpreadsheetControl control) : base(control) { }
        public override SpreadsheetCommandId Id => SpreadsheetCommandId.FormatClearContents;
        /// <summary>
        /// Clearing pushes nothing onto the control's undo stack, so Ctrl+Z does not restore
        /// cleared cells, while DevExpress records the change in its history.
        /// </summary>
        protected override bool ExecuteCore(ICommandUIState state)
        {
            var selection = Control.Selection;
            if (selection == null) return false;
            Control.BeginUpdate();
            try { ModifyRange(new DevExpress.XtraSpreadsheet.Model.CellRange(selection)); }
            finally { Control.EndUpdate(); }
            return true;
        }
        /// <summary>Changes one range; clearing its contents by default.</summary>
        protected virtual void ModifyRange(DevExpress.XtraSpreadsheet.Model.CellRange range) => range.Range.ClearContents();
    }

    /// <summary>Protects the active sheet: asks for a password in the protect form and applies the permissions.</summary>
    /// The active sheet is visited: a worksheet and a chart sheet each get their own protect form.
    public class ProtectSheetCommand : SpreadsheetCommand, DevExpress.XtraSpreadsheet.Model.ISheetVisitor
    {
        public ProtectSheetCommand(ISpreadsheetControl control) : base(control) { }
        public override SpreadsheetCommandId Id => SpreadsheetCommandId.ReviewProtectSheet;
        protected override bool ExecuteCore(ICommandUIState state)
        {
            var sheet = DocumentModel.GetActiveSheetCore();
            if (sheet == null) return false;
            sheet.Visit(this);
            return true;
        }
        void DevExpress.XtraSpreadsheet.Model.ISheetVisitor.Visit(DevExpress.XtraSpreadsheet.Model.Worksheet worksheet) => Control.ShowProtectSheetForm(new ProtectSheetViewModel(Control));
        void DevExpress.XtraSpreadsheet.Model.ISheetVisitor.Visit(DevExpress.XtraSpreadsheet.Model.Chartsheet chartsheet) => Control.ShowProtectChartsheetForm(new ProtectChartsheetViewModel(Control));
    }

    /// <summary>Removes the active sheet's protection, asking for the password.</summary>
    public class UnprotectSheetCommand : SpreadsheetCommand
    {
        public UnprotectSheetCommand(ISpreadsheetControl control) : base(control) { }
        public override SpreadsheetCommandId Id => SpreadsheetCommandId.ReviewUnprotectSheet;
        protected override bool ExecuteCore(ICommandUIState state)
        {
            var password = PasswordPrompt.Ask(Control.FindForm(), "Unprotect Sheet", "Password:");
            if (password == null) return false;
            UnprotectSheet(password);
            return true;
        }
        public virtual void UnprotectSheet(string password)
        {
            if (!Control.ActiveWorksheet.Unprotect(password)) XtraEditors.XtraMessageBox.Show(Control.FindForm(), "The password you supplied is not correct.", "Unprotect Sheet", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    internal static class PasswordPrompt
    {
        public static string Ask(IWin32Window owner, string caption, string prompt)
        {
            var edit = new DevExpress.XtraEditors.TextEdit();
            edit.Properties.UseSystemPasswordChar = true;
            var result = DevExpress.XtraEditors.XtraInputBox.Show(new DevExpress.XtraEditors.XtraInputBoxArgs { Owner = owner, Caption = caption, Prompt = prompt, Editor = edit, DefaultResponse = string.Empty });
            return result == null ? null : Convert.ToString(result);
        }
    }
}

namespace DevExpress.XtraSpreadsheet.Forms
{
    /// <summary>The settings of the protect sheet form: password and whether it is applied.</summary>
    public class ProtectSheetViewModel : IDisposable
    {
        /// <summary>Forgets the password typed into the form.</summary>
        public void Dispose() => Password = null;
        public ProtectSheetViewModel(ISpreadsheetControl control) { Control = (SpreadsheetControl)control; }
        public SpreadsheetControl Control { get; }
        public string Password { get; set; }
        public WorksheetProtectionPermissions Permissions { get; set; } = WorksheetProtectionPermissions.SelectLockedCells | WorksheetProtectionPermissions.SelectUnlockedCells;
        /// <summary>Protects the active sheet with the password and permissions.</summary>
        protected virtual void ApplyPermissions() => Control.ActiveWorksheet.Protect(Password ?? string.Empty, Permissions);
        public void ApplyChanges() => ApplyPermissions();
    }

    public class ProtectChartsheetViewModel : ProtectSheetViewModel
    {
        public ProtectChartsheetViewModel(ISpreadsheetControl control) : base(control) { }
    }
}

namespace DevExpress.XtraSpreadsheet
{
    using DevExpress.XtraSpreadsheet.Services;

    public interface ISpreadsheetControl { }

    public enum DocumentCapability { Default, Disabled, Enabled, Hidden }
    public enum SpreadsheetMenuType { None, CellSelection, RowHeading, ColumnHeading, Worksheet, AutoFilter, Picture, Chart }

    public class SheetElementBehaviorOptions
    {
        public DocumentCapability AutoFit { get; set; }
        public DocumentCapability Delete { get; set; }
        public DocumentCapability Hide { get; set; }
        public DocumentCapability Insert { get; set; }
        public DocumentCapability Resize { get; set; }
        public DocumentCapability Unhide { get; set; }
    }

    public class CommentBehaviorOptions
    {
        public DocumentCapability Delete { get; set; }
        public DocumentCapability Edit { get; set; }
        public DocumentCapability Insert { get; set; }
        public DocumentCapability Move { get; set; }
        public DocumentCapability Resize { get; set; }
        public DocumentCapability ShowHide { get; set; }
    }

    public class WorksheetBehaviorOptions
    {
        public DocumentCapability Delete { get; set; }
        public DocumentCapability Hide { get; set; }
        public DocumentCapability Insert { get; set; }
        public DocumentCapability Rename { get; set; }
        public DocumentCapability TabColor { get; set; }
        public DocumentCapability Unhide { get; set; }
    }

    public class SelectionBehaviorOptions
    {
        public bool AllowExtendSelection { get; set; } = true;
        public bool AllowMultiSelection { get; set; } = true;
    }

    public class SpreadsheetBehaviorOptions
    {
        public SheetElementBehaviorOptions Column { get; } = new SheetElementBehaviorOptions();
        public SheetElementBehaviorOptions Row { get; } = new SheetElementBehaviorOptions();
        public CommentBehaviorOptions Comment { get; } = new CommentBehaviorOptions();
        public WorksheetBehaviorOptions Worksheet { get; } = new WorksheetBehaviorOptions();
        public SelectionBehaviorOptions Selection { get; } = new SelectionBehaviorOptions();
        public DocumentCapability CreateNew { get; set; }
        public DocumentCapability Cut { get; set; }
        public DocumentCapability Drop { get; set; }
        public DocumentCapability Paste { get; set; }
        public DocumentCapability ShowPopupMenu { get; set; }
    }

    public class SpreadsheetSaveOptions { public string CurrentFileName { get; set; } public DocumentFormat CurrentFormat { get; set; } }

    public class SpreadsheetControlOptions
    {
        public SpreadsheetBehaviorOptions Behavior { get; } = new SpreadsheetBehaviorOptions();
        public SpreadsheetSaveOptions Save { get; } = new SpreadsheetSaveOptions();
        public System.Globalization.CultureInfo Culture { get; set; } = System.Globalization.CultureInfo.CurrentCulture;
    }

    public class SpreadsheetPopupMenu : DevExpress.Utils.Menu.CommandPopupMenu<DevExpress.XtraSpreadsheet.Commands.SpreadsheetCommandId> { }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(SpreadsheetMenuType menuType, SpreadsheetPopupMenu menu) { MenuType = menuType; Menu = menu; }
        public SpreadsheetMenuType MenuType { get; }
        public SpreadsheetPopupMenu Menu { get; set; }
        public bool Cancel { get; set; }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class SpreadsheetCellEventArgs : EventArgs
    {
        public SpreadsheetCellEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
        public Worksheet Worksheet => Cell?.Worksheet;
        public int RowIndex => Cell?.RowIndex ?? -1;
        public int ColumnIndex => Cell?.ColumnIndex ?? -1;
        public object Value => Cell?.Value;
    }
    public class SpreadsheetCellCancelEventArgs : SpreadsheetCellEventArgs { public SpreadsheetCellCancelEventArgs(Cell cell) : base(cell) { } public bool Cancel { get; set; } }
    public delegate void SpreadsheetCellEventHandler(object sender, SpreadsheetCellEventArgs e);
    public delegate void SpreadsheetCellCancelEventHandler(object sender, SpreadsheetCellCancelEventArgs e);

    public class DefaultSpreadsheetCommandFactoryService : ISpreadsheetCommandFactoryService
    {
        private readonly SpreadsheetControl control;
        public DefaultSpreadsheetCommandFactoryService(SpreadsheetControl control) { this.control = control; }
        /// <summary>
        /// Only eight ids give a command in this stub, and every other id gives null, so Run does
        /// nothing for them, while the DevExpress factory makes a command for each id.
        /// </summary>
        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            switch (id)
            {
                case SpreadsheetCommandId.FileUndo: return new UndoCommand(control);
                case SpreadsheetCommandId.FileSaveAs: return new SaveDocumentAsCommand(control);
                // PasteCopiedRange pastes clipboard text just as PasteSelection does, while
                // DevExpress pastes the copied range with its formats and formulas.
                case SpreadsheetCommandId.PasteSelection: case SpreadsheetCommandId.PasteCopiedRange: return new PasteSelectionClipboardCommand(control);
                case SpreadsheetCommandId.FormatClearContents: case SpreadsheetCommandId.FormatClearContentsContextMenuItem: return new FormatClearContentsCommand(control);
                case SpreadsheetCommandId.ReviewProtectSheet: return new ProtectSheetCommand(control);
                case SpreadsheetCommandId.ReviewUnprotectSheet: return new UnprotectSheetCommand(control);
                default: return null;
            }
        }
    }

    /// <summary>
    /// Shows a workbook as one grid per sheet (tabs below). Cells show their display text and take typed text; Delete
    /// clears, Ctrl+V pastes, Ctrl+Z undoes — each through the command factory service, which callers may replace.
    /// </summary>
    public class SpreadsheetControl : UserControl, ISpreadsheetControl, ISupportInitialize
    {
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Bottom, Height = 24, Alignment = TabAlignment.Bottom };
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersWidth = 50, SelectionMode = DataGridViewSelectionMode.CellSelect, ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing };
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        private readonly Stack<(Cell cell, CellValue value, string formula)> undo = new Stack<(Cell, CellValue, string)>();
        private IWorkbook document;
        private int updateCount;
        private bool modified;

        public SpreadsheetControl()
        {
            Controls.Add(grid);
            Controls.Add(tabs);
            grid.CellValueNeeded += Grid_CellValueNeeded;
            grid.CellValuePushed += Grid_CellValuePushed;
            grid.CellBeginEdit += (s, e) =>
            {
                var cell = CellAt(e.RowIndex, e.ColumnIndex);
                var args = new SpreadsheetCellCancelEventArgs(cell);
                CellBeginEdit?.Invoke(this, args);
                if (args.Cancel || ReadOnly) { e.Cancel = true; return; }
                if ((ActiveWorksheet?.IsProtected ?? false) && !(cell?.Protection.Locked == false))
                {
                    e.Cancel = true;
                    var warning = new HandledEventArgs(false);
                    ProtectionWarning?.Invoke(this, warning);
                    if (!warning.Handled) XtraEditors.XtraMessageBox.Show(FindForm(), "The cell you are trying to change is on a protected sheet.", "Spreadsheet", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            };
            grid.CurrentCellChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            grid.KeyDown += Grid_KeyDown;
            grid.MouseUp += Grid_MouseUp;
            grid.RowPostPaint += (s, e) => TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), grid.Font, new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth - 4, e.RowBounds.Height), SystemColors.ControlText, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            grid.CellFormatting += Grid_CellFormatting;
            tabs.SelectedIndexChanged += (s, e) => { if (updateCount == 0 && document != null && tabs.SelectedIndex >= 0 && tabs.SelectedIndex < VisibleSheets().Count) { document.Worksheets.ActiveWorksheet = VisibleSheets()[tabs.SelectedIndex]; ShowSheet(); ActiveSheetChanged?.Invoke(this, EventArgs.Empty); } };
            services[typeof(ISpreadsheetCommandFactoryService)] = new DefaultSpreadsheetCommandFactoryService(this);
            Document = new Workbook();
        }

        public SpreadsheetControlOptions Options { get; } = new SpreadsheetControlOptions();
        /// <summary>
        /// The menu manager is stored but never used by this stub.
        /// </summary>
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public bool ReadOnly { get; set; }
        public bool Modified { get => modified; set { modified = value; ModifiedChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler SelectionChanged;
        public event EventHandler ActiveSheetChanged;
        public event EventHandler DocumentLoaded;
        public event EventHandler ModifiedChanged;
        public event SpreadsheetCellEventHandler CellValueChanged;
        public event SpreadsheetCellCancelEventHandler CellBeginEdit;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        /// <summary>Raised when the user tries to change a locked cell of a protected sheet; unhandled, a message is shown.</summary>
        public event HandledEventHandler ProtectionWarning;

        public IWorkbook Document
        {
            get => document;
            private set { document = value; Rebind(); }
        }

        public Worksheet ActiveWorksheet => document?.Worksheets.ActiveWorksheet;
        public Worksheet ActiveSheet => ActiveWorksheet;
        public Cell ActiveCell => grid.CurrentCell == null ? null : CellAt(grid.CurrentCell.RowIndex, grid.CurrentCell.ColumnIndex);
        /// <summary>The selected range (the active cell when one cell is selected); setting it selects the range and makes its top-left cell current.</summary>
        public CellRange SelectedCell
        {
            get => Selection;
            set
            {
                if (value == null) return;
                if (value.Worksheet != null && value.Worksheet != ActiveWorksheet && document != null) { document.Worksheets.ActiveWorksheet = value.Worksheet; ShowSheet(); }
                if (value.TopRowIndex < grid.RowCount && value.LeftColumnIndex < grid.ColumnCount) grid.CurrentCell = grid.Rows[value.TopRowIndex].Cells[value.LeftColumnIndex];
                Selection = value;
            }
        }

        /// <summary>The service registered for the type (the control's own services first).</summary>
        public new object GetService(Type serviceType) => services.TryGetValue(serviceType, out var s) ? s : base.GetService(serviceType);

        /// <summary>The selected cells as one range (from the top-left to the bottom-right selected cell).</summary>
        public DevExpress.Spreadsheet.CellRange Selection
        {
            get
            {
                var ws = ActiveWorksheet;
                if (ws == null) return null;
                var cells = grid.SelectedCells.Cast<DataGridViewCell>().ToList();
                if (cells.Count == 0) return ActiveCell;
                // Several selected areas collapse into one bounding rectangle here (selecting A1
                // and C3 gives A1:C3, gaps included), while DevExpress keeps the separate areas.
                return ws.Range.FromLTRB(cells.Min(c => c.ColumnIndex), cells.Min(c => c.RowIndex), cells.Max(c => c.ColumnIndex), cells.Max(c => c.RowIndex));
            }
            set
            {
                if (value == null) return;
                grid.ClearSelection();
                for (int r = value.TopRowIndex; r <= value.BottomRowIndex && r < grid.RowCount; r++)
                    for (int c = value.LeftColumnIndex; c <= value.RightColumnIndex && c < grid.ColumnCount; c++) grid.Rows[r].Cells[c].Selected = true;
            }
        }

        public bool LoadDocument(string fileName) { var ok = document.LoadDocument(fileName); Options.Save.CurrentFileName = fileName; Loaded(); return ok; }
        public bool LoadDocument(string fileName, DocumentFormat format) { var ok = document.LoadDocument(fileName, format); Options.Save.CurrentFileName = fileName; Loaded(); return ok; }
        public bool LoadDocument(Stream stream, DocumentFormat format) { var ok = document.LoadDocument(stream, format); Loaded(); return ok; }
        public bool LoadDocument(Stream stream) { var ok = document.LoadDocument(stream); Loaded(); return ok; }
        public bool LoadDocument(byte[] data) { var ok = document.LoadDocument(data); Loaded(); return ok; }
        public void SaveDocument(string fileName) { document.SaveDocument(fileName); Modified = false; }
        public void SaveDocument(string fileName, DocumentFormat format) { document.SaveDocument(fileName, format); Modified = false; }
        public void SaveDocument(Stream stream, DocumentFormat format) { document.SaveDocument(stream, format); Modified = false; }
        public byte[] SaveDocument(DocumentFormat format) { var bytes = document.SaveDocument(format); Modified = false; return bytes; }
        public void CreateNewDocument() { Document = new Workbook(); Loaded(); }

        private void Loaded() { undo.Clear(); Rebind(); Modified = false; DocumentLoaded?.Invoke(this, EventArgs.Empty); }

        public void BeginUpdate() { updateCount++; document?.BeginUpdate(); }
        public void EndUpdate() { if (updateCount > 0) updateCount--; document?.EndUpdate(); if (updateCount == 0) Rebind(); }
        public void BeginInit() => updateCount++;
        public void EndInit() => EndUpdate();

        public T GetService<T>() where T : class => services.TryGetValue(typeof(T), out var s) ? (T)s : null;
        /// <summary>
        /// An ICustomCalculationService registered here is only stored, because the stub's
        /// recalculation never calls it, while DevExpress calls its methods around each
        /// calculation.
        /// </summary>
        public void ReplaceService<T>(T service) where T : class { if (service == null) services.Remove(typeof(T)); else services[typeof(T)] = service; }
        public void AddService(Type type, object service) => services[type] = service;
        public void RemoveService(Type type) => services.Remove(type);

        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id) => GetService<ISpreadsheetCommandFactoryService>()?.CreateCommand(id);
        private void Run(SpreadsheetCommandId id) { var c = CreateCommand(id); if (c != null && c.CanExecute()) c.Execute(); }

        /// <summary>
        /// Only a password is asked for, with no confirmation and no permission choices, so the
        /// view model's default permissions (selecting locked and unlocked cells) apply, while the
        /// DevExpress dialog lets the user pick the permissions and confirm the password.
        /// </summary>
        public void ShowProtectSheetForm(ProtectSheetViewModel model)
        {
            var password = PasswordPrompt.Ask(FindForm(), "Protect Sheet", "Password to unprotect sheet:");
            if (password == null) return;
            model.Password = password;
            model.ApplyChanges();
            grid.Invalidate();
        }

        public void ShowProtectChartsheetForm(ProtectChartsheetViewModel model) => ShowProtectSheetForm(model);

        /// <summary>The document model the control's commands work on.</summary>
        public DevExpress.XtraSpreadsheet.Model.DocumentModel DocumentModel => documentModel ?? (documentModel = new DevExpress.XtraSpreadsheet.Model.DocumentModel(this));
        private DevExpress.XtraSpreadsheet.Model.DocumentModel documentModel;

        internal void ClearUndo() => undo.Clear();

        internal void Undo()
        {
            if (undo.Count == 0) return;
            var (cell, value, formula) = undo.Pop();
            if (formula != null) cell.Formula = formula; else cell.Value = value;
            grid.Invalidate();
            CellValueChanged?.Invoke(this, new SpreadsheetCellEventArgs(cell));
        }

        internal void PasteText()
        {
            if (!Clipboard.ContainsText() || grid.CurrentCell == null || ActiveWorksheet == null) return;
            var startRow = grid.CurrentCell.RowIndex; var startCol = grid.CurrentCell.ColumnIndex;
            // Only plain text is pasted, split on tabs and line breaks, and each cell pushes its
            // own undo entry, so undoing a 2×2 paste takes four Ctrl+Z presses, while DevExpress
            // undoes a paste as one step and keeps the source formats.
            var lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            BeginUpdate();
            try
            {
                for (int r = 0; r < lines.Length; r++)
                {
                    var parts = lines[r].Split('\t');
                    for (int c = 0; c < parts.Length; c++) SetCellText(ActiveWorksheet.Cells[startRow + r, startCol + c], parts[c]);
                }
            }
            finally { EndUpdate(); }
        }

        private void SetCellText(Cell cell, string text)
        {
            undo.Push((cell, cell.Value, cell.HasFormula ? cell.Formula : null));
            cell.SetValueFromText(text ?? string.Empty);
            document.Calculate();
            Modified = true;
            CellValueChanged?.Invoke(this, new SpreadsheetCellEventArgs(cell));
        }

        private List<Worksheet> VisibleSheets() => document == null ? new List<Worksheet>() : document.Worksheets.Where(w => w.Visible).ToList();

        private void Rebind()
        {
            if (updateCount > 0 || document == null) return;
            var sheets = VisibleSheets();
            tabs.TabPages.Clear();
            foreach (var ws in sheets) tabs.TabPages.Add(ws.Name);
            var active = ActiveWorksheet;
            var index = active == null ? -1 : sheets.IndexOf(active);
            if (index >= 0 && tabs.TabCount > index) tabs.SelectedIndex = index;
            ShowSheet();
        }

        private void ShowSheet()
        {
            var ws = ActiveWorksheet;
            grid.Columns.Clear();
            if (ws == null) { grid.RowCount = 0; return; }
            var used = ws.GetUsedRange();
            // The stub shows only the used range plus 20 rows and 5 columns (a sheet used up to
            // D10 shows 30 rows and columns A to I), while DevExpress scrolls over the whole
            // sheet.
            var rows = Math.Max(used == null ? 0 : used.BottomRowIndex + 1, 1) + 20;
            var cols = Math.Max(used == null ? 0 : used.RightColumnIndex + 1, 1) + 5;
            for (int c = 0; c < cols; c++)
            {
                // Every column is 80 pixels wide and row heights stay at the grid default, and
                // hidden rows are still shown; DevExpress applies the sheet's widths, heights and
                // hidden rows.
                var column = new DataGridViewTextBoxColumn { HeaderText = ColumnName(c), SortMode = DataGridViewColumnSortMode.NotSortable, Width = 80 };
                try { if (ws.Columns[c].Visible == false) column.Visible = false; } catch (Exception) { }
                grid.Columns.Add(column);
            }
            grid.RowCount = rows;
            grid.ReadOnly = ReadOnly;
        }

        private static string ColumnName(int index)
        {
            var name = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }

        private Cell CellAt(int row, int column) => row < 0 || column < 0 || ActiveWorksheet == null ? null : ActiveWorksheet.Cells[row, column];

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            var cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell == null) return;
            e.Value = grid.IsCurrentCellInEditMode && grid.CurrentCell.RowIndex == e.RowIndex && grid.CurrentCell.ColumnIndex == e.ColumnIndex && cell.HasFormula ? "=" + cell.Formula.TrimStart('=') : cell.DisplayText;
        }

        private void Grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell == null || ReadOnly) return;
            SetCellText(cell, Convert.ToString(e.Value));
            grid.Invalidate();
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell == null) return;
            try
            {
                // Only right alignment for numbers and bold text are taken from the cell; fills,
                // borders, font colors and sizes are not drawn, unlike DevExpress.
                if (cell.Value.IsNumeric) e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (cell.Font.Bold) e.CellStyle.Font = new Font(grid.Font, FontStyle.Bold);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// There is no Ctrl+Y redo or other spreadsheet shortcut in this stub, unlike DevExpress.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (grid.IsCurrentCellInEditMode) return;
            if (e.Control && e.KeyCode == Keys.V) { Run(SpreadsheetCommandId.PasteSelection); e.Handled = true; }
            else if (e.Control && e.KeyCode == Keys.Z) { Run(SpreadsheetCommandId.FileUndo); e.Handled = true; }
            else if (e.Control && e.KeyCode == Keys.C) { var content = grid.GetClipboardContent(); if (content != null) Clipboard.SetDataObject(content); e.Handled = true; }
            else if (e.KeyCode == Keys.Delete && !ReadOnly) { Run(SpreadsheetCommandId.FormatClearContents); grid.Invalidate(); e.Handled = true; }
        }

        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            // Of the behavior options, only ShowPopupMenu is checked; the others, such as Paste,
            // Cut, Drop and worksheet Rename, are ignored by the stub, while DevExpress enforces
            // them.
            if (e.Button != MouseButtons.Right || Options.Behavior.ShowPopupMenu == DocumentCapability.Disabled) return;
            var menu = new SpreadsheetPopupMenu();
            menu.AddCommandItem(SpreadsheetCommandId.CopySelection, new DevExpress.Utils.Menu.DXMenuItem("Copy", (s, a) => { var content = grid.GetClipboardContent(); if (content != null) Clipboard.SetDataObject(content); }));
            if (!ReadOnly)
            {
                menu.AddCommandItem(SpreadsheetCommandId.PasteSelection, new DevExpress.Utils.Menu.DXMenuItem("Paste", (s, a) => Run(SpreadsheetCommandId.PasteSelection)));
                menu.AddCommandItem(SpreadsheetCommandId.FormatClearContentsContextMenuItem, new DevExpress.Utils.Menu.DXMenuItem("Clear Contents", (s, a) => { Run(SpreadsheetCommandId.FormatClearContentsContextMenuItem); grid.Invalidate(); }));
            }
            // The menu type is always CellSelection, with at most Copy, Paste and Clear Contents,
            // while DevExpress raises other menu types for row and column headings, sheet tabs and
            // pictures, with fuller menus.
            var args = new PopupMenuShowingEventArgs(SpreadsheetMenuType.CellSelection, menu);
            PopupMenuShowing?.Invoke(this, args);
            if (!args.Cancel && args.Menu != null && args.Menu.Items.Count > 0) args.Menu.ShowAt(grid, e.Location);
        }
    }
}
