// Stand-in for the DevExpress WinForms library (DevExpress.Export: clipboard paste options), written from the project's callers.
namespace DevExpress.Export
{
    /// <summary>How pasted rows are applied: over the rows from the focused one (Update) or as new rows (Append).</summary>
    public enum PasteMode { Default, Update, Append }
}
