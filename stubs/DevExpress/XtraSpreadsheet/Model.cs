// Stand-in for the DevExpress WinForms library (DevExpress.XtraSpreadsheet.Model: the document model behind the spreadsheet
// control, as the project's commands reach it), written from the project's callers.
using System;
using DevExpress.XtraSpreadsheet.Model.History;

namespace DevExpress.XtraSpreadsheet.Model
{
    /// <summary>Dispatches on the kind of sheet: a command visits the active sheet.</summary>
    public interface ISheetVisitor
    {
        void Visit(Worksheet worksheet);
        void Visit(Chartsheet chartsheet);
    }

    /// <summary>A sheet of the document model.</summary>
    public abstract class SheetBase
    {
        public abstract void Visit(ISheetVisitor visitor);
    }

    /// <summary>The model of one worksheet, over the worksheet of the document.</summary>
    public class Worksheet : SheetBase
    {
        public Worksheet(DevExpress.Spreadsheet.Worksheet sheet) { Sheet = sheet; }
        public DevExpress.Spreadsheet.Worksheet Sheet { get; }
        public override void Visit(ISheetVisitor visitor) => visitor.Visit(this);

        /// <summary>Removes the sheet's protection; a wrong password gives an error (null when it is removed).</summary>
        public ModelErrorInfo UnProtect(string password)
        {
            try { Sheet.Unprotect(password); return null; }
            catch (InvalidOperationException e) { return new ModelErrorInfo(e.Message); }
        }
    }

    /// <summary>The model of a chart sheet.</summary>
    public class Chartsheet : SheetBase
    {
        public override void Visit(ISheetVisitor visitor) => visitor.Visit(this);
    }

    /// <summary>A range of cells of the model, over the range of the document.</summary>
    public class CellRange
    {
        public CellRange(DevExpress.Spreadsheet.CellRange range) { Range = range; }
        public DevExpress.Spreadsheet.CellRange Range { get; }
        public override string ToString() => Range?.GetReferenceA1() ?? string.Empty;
    }

    /// <summary>An error the model reports to the command's error handler.</summary>
    public class ModelErrorInfo
    {
        public ModelErrorInfo(string message) { Message = message; }
        public string Message { get; }
        public override string ToString() => Message;
    }

    /// <summary>The document model of a spreadsheet control: updates started from the UI, the active sheet and the undo history.</summary>
    public class DocumentModel
    {
        private readonly SpreadsheetControl control;
        internal DocumentModel(SpreadsheetControl control) { this.control = control; History = new DocumentHistory(control); }
        public DocumentHistory History { get; }
        public void BeginUpdateFromUI() => control.BeginUpdate();
        public void EndUpdateFromUI() => control.EndUpdate();
        public Worksheet GetActiveSheetCore() => control.ActiveWorksheet == null ? null : new Worksheet(control.ActiveWorksheet);
    }

    /// <summary>Shows the model's errors to the user.</summary>
    public class ErrorHandler
    {
        private readonly SpreadsheetControl control;
        internal ErrorHandler(SpreadsheetControl control) { this.control = control; }
        public void HandleError(ModelErrorInfo error)
        {
            if (error == null) return;
            DevExpress.XtraEditors.XtraMessageBox.Show(control.FindForm(), error.Message, "Spreadsheet", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }
    }
}

namespace DevExpress.XtraSpreadsheet.Model.History
{
    /// <summary>The undo history of the spreadsheet control.</summary>
    public class DocumentHistory
    {
        private readonly SpreadsheetControl control;
        internal DocumentHistory(SpreadsheetControl control) { this.control = control; }
        public void Clear() => control.ClearUndo();
    }
}
