namespace RenveFen.Client.UserControls.Managers
{
    partial class ExchangeRateControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnSwap;
        private System.Windows.Forms.ToolStripMenuItem individualCurrenciesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem baseCurrenciesToolStripMenuItem;
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvER;

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeRateControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnSwap = new System.Windows.Forms.ToolStripDropDownButton();
            this.individualCurrenciesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.baseCurrenciesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dgvER = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvER)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSwap});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(899, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnSwap
            // 
            this.btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSwap.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.individualCurrenciesToolStripMenuItem,
            this.toolStripSeparator1,
            this.baseCurrenciesToolStripMenuItem});
            this.btnSwap.Image = ((System.Drawing.Image)(resources.GetObject("btnSwap.Image")));
            this.btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSwap.Name = "btnSwap";
            this.btnSwap.Size = new System.Drawing.Size(48, 22);
            this.btnSwap.Text = "Swap";
            // 
            // individualCurrenciesToolStripMenuItem
            // 
            this.individualCurrenciesToolStripMenuItem.Enabled = false;
            this.individualCurrenciesToolStripMenuItem.Name = "individualCurrenciesToolStripMenuItem";
            this.individualCurrenciesToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.individualCurrenciesToolStripMenuItem.Text = "Individual Currencies";
            this.individualCurrenciesToolStripMenuItem.Click += new System.EventHandler(this.individualCurrenciesToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(182, 6);
            // 
            // baseCurrenciesToolStripMenuItem
            // 
            this.baseCurrenciesToolStripMenuItem.Name = "baseCurrenciesToolStripMenuItem";
            this.baseCurrenciesToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.baseCurrenciesToolStripMenuItem.Text = "Base Currencies";
            this.baseCurrenciesToolStripMenuItem.Click += new System.EventHandler(this.baseCurrenciesToolStripMenuItem_Click);
            // 
            // dgvER
            // 
            this.dgvER.AllowUserToAddRows = false;
            this.dgvER.AllowUserToDeleteRows = false;
            this.dgvER.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(32, 31, 53);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvER.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvER.Location = new System.Drawing.Point(0, 25);
            this.dgvER.Name = "dgvER";
            this.dgvER.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvER.Size = new System.Drawing.Size(899, 644);
            this.dgvER.TabIndex = 1;
            this.dgvER.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvER_CellValidating);
            this.dgvER.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvER_CellValueChanged);
            this.dgvER.CurrentCellChanged += new System.EventHandler(this.dgvER_CurrentCellChanged);
            this.dgvER.SelectionChanged += new System.EventHandler(this.dgvER_SelectionChanged);
            // 
            // ExchangeRateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvER);
            this.Controls.Add(this.tsMain);
            this.Name = "ExchangeRateControl";
            this.Size = new System.Drawing.Size(899, 669);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvER, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvER)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
