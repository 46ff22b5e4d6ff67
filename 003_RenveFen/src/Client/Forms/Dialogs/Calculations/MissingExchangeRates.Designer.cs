namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    partial class MissingExchangeRates
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvER = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnSwap = new System.Windows.Forms.ToolStripButton();
            this.tssCancel = new System.Windows.Forms.ToolStripSeparator();
            this.btnAccept = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCancel = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgvER)).BeginInit();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvER
            // 
            this.dgvER.AllowUserToAddRows = false;
            this.dgvER.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvER.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvER.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvER.Location = new System.Drawing.Point(0, 25);
            this.dgvER.Margin = new System.Windows.Forms.Padding(4);
            this.dgvER.Name = "dgvER";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgvER.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvER.Size = new System.Drawing.Size(739, 468);
            this.dgvER.TabIndex = 3;
            this.dgvER.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvER_CellBeginEdit);
            this.dgvER.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvER_CellEndEdit);
            this.dgvER.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvER_CellValidating);
            this.dgvER.CurrentCellChanged += new System.EventHandler(this.dgvER_CurrentCellChanged);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSwap,
            this.tssCancel,
            this.btnAccept,
            this.toolStripSeparator1,
            this.btnCancel});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(739, 25);
            this.tsMain.TabIndex = 2;
            this.tsMain.Text = "Main Menu";
            // 
            // btnSwap
            // 
            this.btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSwap.Enabled = false;
            this.btnSwap.Image = global::RenveFen.Client.Properties.Resources.arrow_up_down;
            this.btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSwap.Name = "btnSwap";
            this.btnSwap.Size = new System.Drawing.Size(23, 22);
            this.btnSwap.Text = "Swap Currencies";
            this.btnSwap.Click += new System.EventHandler(this.btnSwap_Click);
            // 
            // tssCancel
            // 
            this.tssCancel.Name = "tssCancel";
            this.tssCancel.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAccept
            // 
            this.btnAccept.Image = global::RenveFen.Client.Properties.Resources.tick;
            this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(60, 22);
            this.btnAccept.Text = "Accept";
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCancel
            // 
            this.btnCancel.Image = global::RenveFen.Client.Properties.Resources.cross;
            this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(59, 22);
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // MissingExchangeRates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(739, 493);
            this.Controls.Add(this.dgvER);
            this.Controls.Add(this.tsMain);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MissingExchangeRates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Capture Missing Exchange Rates";
            this.Load += new System.EventHandler(this.ExchangeRates_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvER)).EndInit();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvER;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnCancel;
        private System.Windows.Forms.ToolStripButton btnSwap;
        private System.Windows.Forms.ToolStripSeparator tssCancel;
        private System.Windows.Forms.ToolStripButton btnAccept;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
