using System.ComponentModel;
using System.Windows.Forms;

namespace RenveFen.UserControls.Calculations.Standard
{

    partial class GroupITLControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupITLControl));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.tsMain = new ToolStrip();
            this.btnPrint = new ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new ToolStripMenuItem();
            this.btnExport = new ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.btnSort = new ToolStripDropDownButton();
            this.alphaSortToolStripMenuItem = new ToolStripMenuItem();
            this.coNumSortToolStripMenuItem = new ToolStripMenuItem();
            this.userSortToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.setCompanyOrderToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btnChangeRC = new ToolStripButton();
            this.dgvGITL = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((ISupportInitialize)(this.dgvGITL)).BeginInit();
            this.SuspendLayout();

            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new ToolStripItem[] {
            this.btnPrint,
            this.btnExport,
            this.toolStripSeparator2,
            this.btnSort,
            this.toolStripSeparator1,
            this.btnChangeRC});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(944, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new ToolStripItem[] {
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
            this.btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new ToolStripItem[] {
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
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnSort
            // 
            this.btnSort.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnSort.DropDownItems.AddRange(new ToolStripItem[] {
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
            this.btnChangeRC.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnChangeRC.Image = ((System.Drawing.Image)(resources.GetObject("btnChangeRC.Image")));
            this.btnChangeRC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnChangeRC.Name = "btnChangeRC";
            this.btnChangeRC.Size = new System.Drawing.Size(167, 22);
            this.btnChangeRC.Text = "&Change Presentation Currency...";
            this.btnChangeRC.Click += new System.EventHandler(this.btnChangeRC_Click);
            // 
            // dgvGITL
            // 
            this.dgvGITL.AddEditContextMenu = false;
            this.dgvGITL.AllowUserToAddRows = false;
            this.dgvGITL.AllowUserToDeleteRows = false;
            this.dgvGITL.ColumnHeadersHeight = 15;
            this.dgvGITL.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dgvGITL.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvGITL.Dock = DockStyle.Fill;
            this.dgvGITL.Location = new System.Drawing.Point(0, 25);
            this.dgvGITL.Name = "dgvGITL";
            this.dgvGITL.RowHeadersWidth = 21;
            this.dgvGITL.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvGITL.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgvGITL.Size = new System.Drawing.Size(944, 561);
            this.dgvGITL.TabIndex = 1;
            this.dgvGITL.SelectionChanged += new System.EventHandler(this.dgvGITL_SelectionChanged);
            this.dgvGITL.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvGITL_CellDoubleClick);
            // 
            // GroupITLControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dgvGITL);
            this.Controls.Add(this.tsMain);
            this.Name = "GroupITLControl";
            this.Size = new System.Drawing.Size(944, 586);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvGITL, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((ISupportInitialize)(this.dgvGITL)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    #endregion

        // UI Variables
        
        private ToolStrip tsMain;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripDropDownButton btnSort;
        private ToolStripMenuItem alphaSortToolStripMenuItem;
        private ToolStripMenuItem coNumSortToolStripMenuItem;
        private ToolStripMenuItem userSortToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem setCompanyOrderToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnChangeRC;
        private RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView dgvGITL;
    }
}
