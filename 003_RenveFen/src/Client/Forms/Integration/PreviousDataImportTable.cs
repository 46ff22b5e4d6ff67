using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Integration
{
    /// <summary>Shows, read-only, the table a previous data sheet import brought in (SourceData).</summary>
    public class PreviousDataImportTable : XtraForm
    {
        private readonly DataGridView dgvData;

        public PreviousDataImportTable()
        {
            Text = "Previously Imported Data";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(900, 560);
            dgvData = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells
            };
            Controls.Add(dgvData);
        }

        public DataTable SourceData
        {
            get => dgvData.DataSource as DataTable;
            set => dgvData.DataSource = value;
        }
    }
}
