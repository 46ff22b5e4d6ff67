// Stand-in for SpreadsheetGear (SpreadsheetGear.Windows.Forms.WorkbookExplorer): a dialog listing the workbooks of a workbook
// set and their worksheets, where a worksheet can be renamed and shown or hidden.
// Only the members RenveFen calls (003 Client base WorkbookControl: constructor, ShowDialog, Dispose), written from those callers.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SpreadsheetGear.Windows.Forms
{
    /// <summary>
    /// This stub shows only the workbooks, their worksheets and each sheet's name and visibility.
    /// The SpreadsheetGear Workbook Explorer edits many more workbook, sheet, range and name
    /// settings.
    /// </summary>
    public class WorkbookExplorer : Form
    {
        private readonly IWorkbookSet workbookSet;
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly TextBox nameBox = new TextBox { Left = 240, Top = 20, Width = 200 };
        private readonly CheckBox visibleBox = new CheckBox { Left = 240, Top = 52, Text = "Visible", AutoSize = true };
        private readonly Button applyButton = new Button { Left = 240, Top = 84, Text = "Apply" };

        public WorkbookExplorer(IWorkbookSet workbookSet)
        {
            this.workbookSet = workbookSet ?? throw new ArgumentNullException(nameof(workbookSet));
            Text = "Workbook Explorer";
            ClientSize = new Size(460, 300);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(tree);
            Controls.Add(nameBox);
            Controls.Add(visibleBox);
            Controls.Add(applyButton);
            tree.AfterSelect += (s, e) => ShowSheet();
            applyButton.Click += (s, e) => ApplySheet();
            FillTree();
        }

        private IWorksheet SelectedSheet => tree.SelectedNode?.Tag as IWorksheet;

        private void FillTree()
        {
            tree.Nodes.Clear();
            workbookSet.GetLock();
            try
            {
                for (int i = 0; i < workbookSet.Workbooks.Count; i++)
                {
                    var workbook = workbookSet.Workbooks[i];
                    var node = tree.Nodes.Add(workbook.Name);
                    foreach (var sheet in workbook.Worksheets)
                        node.Nodes.Add(new TreeNode(sheet.Name) { Tag = sheet });
                    node.Expand();
                }
            }
            finally
            {
                workbookSet.ReleaseLock();
            }
            ShowSheet();
        }

        private void ShowSheet()
        {
            var sheet = SelectedSheet;
            nameBox.Enabled = visibleBox.Enabled = applyButton.Enabled = sheet != null;
            nameBox.Text = sheet?.Name ?? string.Empty;
            visibleBox.Checked = sheet != null && sheet.Visible == SheetVisibility.Visible;
        }

        private void ApplySheet()
        {
            var sheet = SelectedSheet;
            if (sheet == null) return;
            var name = nameBox.Text.Trim();
            workbookSet.GetLock();
            try
            {
                if (name.Length > 0 && name != sheet.Name && sheet.Workbook.Worksheets[name] == null) sheet.Name = name;
                sheet.Visible = visibleBox.Checked ? SheetVisibility.Visible : SheetVisibility.Hidden;
                sheet.Workbook.IsModified = true;
            }
            finally
            {
                workbookSet.ReleaseLock();
            }
            tree.SelectedNode.Text = sheet.Name;
        }
    }
}
