using RenveFen.Client.Helpers.GridView;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    partial class GroupDISBSControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupDISBSControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssShow = new System.Windows.Forms.ToolStripSeparator();
            this.btnShow = new System.Windows.Forms.ToolStripDropDownButton();
            this.splitCTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mappedItemDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.foreignTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.asPercentageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.usingStartingTaxRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeStartingTaxRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSort = new System.Windows.Forms.ToolStripDropDownButton();
            this.alphaSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.coNumSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.setCompanyOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnChangeRC = new System.Windows.Forms.ToolStripButton();
            this.dgvGDISBS = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGDISBS)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnPrint,
            this.btnExport,
            this.tssShow,
            this.btnShow,
            this.btnSort,
            this.toolStripSeparator1,
            this.btnChangeRC});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(838, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(57, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectCalculationsToolStripMenuItem});
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(65, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssShow
            // 
            this.tssShow.Name = "tssShow";
            this.tssShow.Size = new System.Drawing.Size(6, 25);
            // 
            // btnShow
            // 
            this.btnShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.splitCTToolStripMenuItem,
            this.mappedItemDetailsToolStripMenuItem,
            this.foreignTaxToolStripMenuItem,
            this.toolStripMenuItem1,
            this.asPercentageToolStripMenuItem,
            this.toolStripSeparator2,
            this.usingStartingTaxRateToolStripMenuItem,
            this.changeStartingTaxRateToolStripMenuItem});
            this.btnShow.Image = ((System.Drawing.Image)(resources.GetObject("btnShow.Image")));
            this.btnShow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(58, 22);
            this.btnShow.Text = "&Show...";
            // 
            // splitCTToolStripMenuItem
            // 
            this.splitCTToolStripMenuItem.Name = "splitCTToolStripMenuItem";
            this.splitCTToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.splitCTToolStripMenuItem.Text = "Split CT";
            this.splitCTToolStripMenuItem.Click += new System.EventHandler(this.splitCTToolStripMenuItem_Click);
            // 
            // mappedItemDetailsToolStripMenuItem
            // 
            this.mappedItemDetailsToolStripMenuItem.Name = "mappedItemDetailsToolStripMenuItem";
            this.mappedItemDetailsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.mappedItemDetailsToolStripMenuItem.Text = "Mapped Item Details";
            this.mappedItemDetailsToolStripMenuItem.Click += new System.EventHandler(this.mappedItemDetailsToolStripMenuItem_Click);
            // 
            // foreignTaxToolStripMenuItem
            // 
            this.foreignTaxToolStripMenuItem.Name = "foreignTaxToolStripMenuItem";
            this.foreignTaxToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.foreignTaxToolStripMenuItem.Text = "Foreign Tax";
            this.foreignTaxToolStripMenuItem.Click += new System.EventHandler(this.foreignTaxToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(211, 6);
            // 
            // asPercentageToolStripMenuItem
            // 
            this.asPercentageToolStripMenuItem.Name = "asPercentageToolStripMenuItem";
            this.asPercentageToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.asPercentageToolStripMenuItem.Text = "As Percentage";
            this.asPercentageToolStripMenuItem.Click += new System.EventHandler(this.asPercentageToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(211, 6);
            // 
            // usingStartingTaxRateToolStripMenuItem
            // 
            this.usingStartingTaxRateToolStripMenuItem.Name = "usingStartingTaxRateToolStripMenuItem";
            this.usingStartingTaxRateToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.usingStartingTaxRateToolStripMenuItem.Text = "Using Starting Tax Rate";
            this.usingStartingTaxRateToolStripMenuItem.Click += new System.EventHandler(this.usingStartingTaxRateToolStripMenuItem_Click);
            // 
            // changeStartingTaxRateToolStripMenuItem
            // 
            this.changeStartingTaxRateToolStripMenuItem.Name = "changeStartingTaxRateToolStripMenuItem";
            this.changeStartingTaxRateToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.changeStartingTaxRateToolStripMenuItem.Text = "Change Starting Tax Rate...";
            this.changeStartingTaxRateToolStripMenuItem.Click += new System.EventHandler(this.setStartingTaxRateToolStripMenuItem_Click);
            // 
            // btnSort
            // 
            this.btnSort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alphaSortToolStripMenuItem,
            this.coNumSortToolStripMenuItem,
            this.userSortToolStripMenuItem,
            this.toolStripMenuItem2,
            this.setCompanyOrderToolStripMenuItem});
            this.btnSort.Image = ((System.Drawing.Image)(resources.GetObject("btnSort.Image")));
            this.btnSort.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSort.Name = "btnSort";
            this.btnSort.Size = new System.Drawing.Size(50, 22);
            this.btnSort.Text = "So&rt...";
            // 
            // alphaSortToolStripMenuItem
            // 
            this.alphaSortToolStripMenuItem.Name = "alphaSortToolStripMenuItem";
            this.alphaSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.alphaSortToolStripMenuItem.Text = "&Alphabetically";
            this.alphaSortToolStripMenuItem.Click += new System.EventHandler(this.alphaSortToolStripMenuItem_Click);
            // 
            // coNumSortToolStripMenuItem
            // 
            this.coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
            this.coNumSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.coNumSortToolStripMenuItem.Text = "&Company Reference";
            this.coNumSortToolStripMenuItem.Click += new System.EventHandler(this.coNumSortToolStripMenuItem_Click);
            // 
            // userSortToolStripMenuItem
            // 
            this.userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
            this.userSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.userSortToolStripMenuItem.Text = "&User-Defined";
            this.userSortToolStripMenuItem.Click += new System.EventHandler(this.userSortToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
            // 
            // setCompanyOrderToolStripMenuItem
            // 
            this.setCompanyOrderToolStripMenuItem.Name = "setCompanyOrderToolStripMenuItem";
            this.setCompanyOrderToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.setCompanyOrderToolStripMenuItem.Text = "Set Company Order...";
            this.setCompanyOrderToolStripMenuItem.Click += new System.EventHandler(this.setCompanyOrderToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnChangeRC
            // 
            this.btnChangeRC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnChangeRC.Image = ((System.Drawing.Image)(resources.GetObject("btnChangeRC.Image")));
            this.btnChangeRC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnChangeRC.Name = "btnChangeRC";
            this.btnChangeRC.Size = new System.Drawing.Size(167, 22);
            this.btnChangeRC.Text = "&Change Presentation Currency...";
            this.btnChangeRC.Click += new System.EventHandler(this.btnChangeRC_Click);
            // 
            // dgvGDISBS
            // 
            this.dgvGDISBS.AllowUserToAddRows = false;
            this.dgvGDISBS.AllowUserToDeleteRows = false;
            this.dgvGDISBS.ColumnHeadersHeight = 15;
            this.dgvGDISBS.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvGDISBS.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvGDISBS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvGDISBS.Location = new System.Drawing.Point(0, 25);
            this.dgvGDISBS.Name = "dgvGDISBS";
            this.dgvGDISBS.RowHeadersWidth = 21;
            this.dgvGDISBS.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvGDISBS.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvGDISBS.Size = new System.Drawing.Size(838, 577);
            this.dgvGDISBS.TabIndex = 1;
            this.dgvGDISBS.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGDISBS_CellDoubleClick);
            this.dgvGDISBS.SelectionChanged += new System.EventHandler(this.dgvGDISBS_SelectionChanged);
            // 
            // GroupDISBSControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvGDISBS);
            this.Controls.Add(this.tsMain);
            this.Name = "GroupDISBSControl";
            this.Size = new System.Drawing.Size(838, 602);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvGDISBS, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGDISBS)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssShow;
        private System.Windows.Forms.ToolStripDropDownButton btnShow;
        private System.Windows.Forms.ToolStripMenuItem splitCTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem foreignTaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem asPercentageToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem usingStartingTaxRateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeStartingTaxRateToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton btnSort;
        private System.Windows.Forms.ToolStripMenuItem alphaSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem coNumSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem setCompanyOrderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnChangeRC;
        private OneClickEditSpanningDataGridView dgvGDISBS;
        private System.Windows.Forms.ToolStripMenuItem mappedItemDetailsToolStripMenuItem;
    }
}
