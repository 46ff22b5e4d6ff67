using System.ComponentModel;
using RenveFen.Client.Helpers.GridView;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
   public partial class CombRTCControl
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private IContainer components = null;

      #region Component Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CombRTCControl));
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
         this.tsMain = new System.Windows.Forms.ToolStrip();
         this.btnPrint = new System.Windows.Forms.ToolStripButton();
         this.btnExport = new System.Windows.Forms.ToolStripButton();
         this.tssSort = new System.Windows.Forms.ToolStripSeparator();
         this.btnSort = new System.Windows.Forms.ToolStripDropDownButton();
         this.alphaSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.coNumSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.userSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
         this.setCompanyOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.dgvGRTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
         this.tsMain.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.dgvGRTC)).BeginInit();
         this.SuspendLayout();
         // 
         // tsMain
         // 
         this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
         this.btnPrint,
         this.btnExport,
         this.tssSort,
         this.btnSort});
         this.tsMain.Location = new System.Drawing.Point(0, 0);
         this.tsMain.Name = "tsMain";
         this.tsMain.Size = new System.Drawing.Size(1155, 25);
         this.tsMain.TabIndex = 0;
         this.tsMain.Text = "Main Menu";
         // 
         // btnPrint
         // 
         this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
         this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
         this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.btnPrint.Name = "btnPrint";
         this.btnPrint.Size = new System.Drawing.Size(45, 22);
         this.btnPrint.Text = "&Print...";
         this.btnPrint.Click += this.btnPrint_ButtonClick;
         // 
         // btnExport
         // 
         this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
         this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
         this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.btnExport.Name = "btnExport";
         this.btnExport.Size = new System.Drawing.Size(53, 22);
         this.btnExport.Text = "Export...";
         this.btnExport.ToolTipText = "Export...";
         this.btnExport.Click += this.btnExport_ButtonClick;
         // 
         // tssSort
         // 
         this.tssSort.Name = "tssSort";
         this.tssSort.Size = new System.Drawing.Size(6, 25);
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
         this.alphaSortToolStripMenuItem.Click += this.alphaSortToolStripMenuItem_Click;
         // 
         // coNumSortToolStripMenuItem
         // 
         this.coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
         this.coNumSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.coNumSortToolStripMenuItem.Text = "&Company Reference";
         this.coNumSortToolStripMenuItem.Click += this.coNumSortToolStripMenuItem_Click;
         // 
         // userSortToolStripMenuItem
         // 
         this.userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
         this.userSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.userSortToolStripMenuItem.Text = "&User-Defined";
         this.userSortToolStripMenuItem.Click += this.userSortToolStripMenuItem_Click;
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
         this.setCompanyOrderToolStripMenuItem.Click += this.setCompanyOrderToolStripMenuItem_Click;
         // 
         // dgvGRTC
         // 
         this.dgvGRTC.AllowUserToAddRows = false;
         this.dgvGRTC.AllowUserToDeleteRows = false;
         this.dgvGRTC.ColumnHeadersHeight = 15;
         this.dgvGRTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
         dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
         dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
         dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
         dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
         this.dgvGRTC.DefaultCellStyle = dataGridViewCellStyle1;
         this.dgvGRTC.Dock = System.Windows.Forms.DockStyle.Fill;
         this.dgvGRTC.Location = new System.Drawing.Point(0, 25);
         this.dgvGRTC.Name = "dgvGRTC";
         this.dgvGRTC.RowHeadersWidth = 21;
         this.dgvGRTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
         this.dgvGRTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
         this.dgvGRTC.Size = new System.Drawing.Size(1155, 614);
         this.dgvGRTC.TabIndex = 1;
         this.dgvGRTC.CellDoubleClick += this.dgvGRTC_CellDoubleClick;
         this.dgvGRTC.SelectionChanged += this.dgvGRTC_SelectionChanged;
         // 
         // CombRTCControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.dgvGRTC);
         this.Controls.Add(this.tsMain);
         this.Name = "CombRTCControl";
         this.Size = new System.Drawing.Size(1155, 639);
         this.Controls.SetChildIndex(this.tsMain, 0);
         this.Controls.SetChildIndex(this.dgvGRTC, 0);
         this.tsMain.ResumeLayout(false);
         this.tsMain.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.dgvGRTC)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private System.Windows.Forms.ToolStrip tsMain;
      private System.Windows.Forms.ToolStripButton btnPrint;
      private System.Windows.Forms.ToolStripButton btnExport;
      private System.Windows.Forms.ToolStripSeparator tssSort;
      private System.Windows.Forms.ToolStripDropDownButton btnSort;
      private System.Windows.Forms.ToolStripMenuItem alphaSortToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem coNumSortToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem userSortToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
      private System.Windows.Forms.ToolStripMenuItem setCompanyOrderToolStripMenuItem;
      private OneClickEditSpanningDataGridView dgvGRTC;
   }
}
