namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    using RenveFen.Client.Helpers.GridView;

    public partial class TRDTStatusChange
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle defaultCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnAccept = new System.Windows.Forms.ToolStripButton();
            this.btnCancel = new System.Windows.Forms.ToolStripButton();
            this.dgvStatus = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
        {
                this.btnAccept,
                this.btnCancel});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1016, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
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
            // btnCancel
            // 
            this.btnCancel.Image = global::RenveFen.Client.Properties.Resources.cross;
            this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(59, 22);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // dgvStatus
            // 
            this.dgvStatus.AllowUserToAddRows = false;
            this.dgvStatus.AllowUserToDeleteRows = false;
            this.dgvStatus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            defaultCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            defaultCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            defaultCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            defaultCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            defaultCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvStatus.DefaultCellStyle = defaultCellStyle1;
            this.dgvStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvStatus.Location = new System.Drawing.Point(0, 25);
            this.dgvStatus.Name = "dgvStatus";
            this.dgvStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvStatus.Size = new System.Drawing.Size(1016, 226);
            this.dgvStatus.TabIndex = 1;
            this.dgvStatus.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvStatus_CellBeginEdit);
            this.dgvStatus.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvStatus_CellEndEdit);
            this.dgvStatus.CellValueChanged += new System.EventHandler<CellValueChangedEventArgs>(this.dgvStatus_CellValueChanged);
            this.dgvStatus.SelectionChanged += new System.EventHandler(this.dgvStatus_SelectionChanged);
            // 
            // TRDTStatusChange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 273);
            this.Controls.Add(this.dgvStatus);
            this.Controls.Add(this.tsMain);
            this.Name = "TRDTStatusChange";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Deferred Tax Calculation - Tax Status / Intention Change";
            this.Load += new System.EventHandler(this.TRDTStatusChange_Load);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvStatus, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStatus)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip tsMain;
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvStatus;
        private System.Windows.Forms.ToolStripButton btnAccept;
        private System.Windows.Forms.ToolStripButton btnCancel;
    }
}
