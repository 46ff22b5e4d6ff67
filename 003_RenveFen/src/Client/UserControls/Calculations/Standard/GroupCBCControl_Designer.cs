/*
 * Designer half of the control. It builds a toolstrip with Print and Export split buttons, a Show
 * dropdown (Report 1 holding Collapsed and Full, plus Report 2) and a currency button, above a
 * grid that fills the rest. It also wires each item to its handler in the other half.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    partial class GroupCBCControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container when disposing is true, then the base
        /// control; exceptions are traced and rethrown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Tracer.TraceEnter(TraceLevel.Verbose, disposing);

            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.Application);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Verbose);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Tracer.TraceEnter(TraceLevel.Verbose);

            try
            {
                this.components = new Container();
                var resources = new ComponentResourceManager(typeof(GroupCBCControl));
                var dataGridViewCellStyle = new DataGridViewCellStyle();
                this.tsMain = new ToolStrip();
                this.btnPrint = new ToolStripSplitButton();
                this.selectPrintCalculationsToolStripMenuItem = new ToolStripMenuItem();
                this.btnExport = new ToolStripSplitButton();
                this.selectCalculationsToolStripMenuItem = new ToolStripMenuItem();
                this.tssVA = new ToolStripSeparator();
                this.btnShow = new ToolStripDropDownButton();
                this.report1ToolStripMenuItem = new ToolStripMenuItem();
                this.collapsedToolStripMenuItem = new ToolStripMenuItem();
                this.fullToolStripMenuItem = new ToolStripMenuItem();
                this.report2ToolStripMenuItem = new ToolStripMenuItem();
                this.toolStripSeparator1 = new ToolStripSeparator();
                this.btnChangeRC = new ToolStripButton();
                this.dgvCBC = new OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((ISupportInitialize)(this.dgvCBC)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.Items.AddRange(new ToolStripItem[] {
                    this.btnPrint,
                    this.btnExport,
                    this.tssVA,
                    this.btnShow,
                    this.toolStripSeparator1,
                    this.btnChangeRC});
                this.tsMain.Location = new Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new Size(898, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnPrint
                // 
                this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
                this.btnPrint.DropDownItems.AddRange(new ToolStripItem[] {
                    this.selectPrintCalculationsToolStripMenuItem});
                this.btnPrint.Image = (Image)resources.GetObject("btnPrint.Image");
                this.btnPrint.ImageTransparentColor = Color.Magenta;
                this.btnPrint.Name = "btnPrint";
                this.btnPrint.Size = new Size(57, 22);
                this.btnPrint.Text = "&Print...";
                this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
                // 
                // selectPrintCalculationsToolStripMenuItem
                // 
                this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
                this.selectPrintCalculationsToolStripMenuItem.Size = new Size(182, 22);
                this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
                this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
                // 
                // btnExport
                // 
                this.btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
                this.btnExport.DropDownItems.AddRange(new ToolStripItem[] {
                    this.selectCalculationsToolStripMenuItem});
                this.btnExport.Image = (Image)resources.GetObject("btnExport.Image");
                this.btnExport.ImageTransparentColor = Color.Magenta;
                this.btnExport.Name = "btnExport";
                this.btnExport.Size = new Size(65, 22);
                this.btnExport.Text = "Export...";
                this.btnExport.ToolTipText = "Export...";
                this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
                // 
                // selectCalculationsToolStripMenuItem
                // 
                this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
                this.selectCalculationsToolStripMenuItem.Size = new Size(182, 22);
                this.selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
                this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
                // 
                // tssVA
                // 
                this.tssVA.Name = "tssVA";
                this.tssVA.Size = new Size(6, 25);
                // 
                // btnShow
                // 
                this.btnShow.DisplayStyle = ToolStripItemDisplayStyle.Text;
                this.btnShow.DropDownItems.AddRange(new ToolStripItem[] {
                    this.report1ToolStripMenuItem,
                    this.report2ToolStripMenuItem});
                this.btnShow.Image = (Image)resources.GetObject("btnShow.Image");
                this.btnShow.ImageTransparentColor = Color.Magenta;
                this.btnShow.Name = "btnShow";
                this.btnShow.Size = new Size(49, 22);
                this.btnShow.Text = "&Show";
                // 
                // report1ToolStripMenuItem
                // 
                this.report1ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                    this.collapsedToolStripMenuItem,
                    this.fullToolStripMenuItem});
                this.report1ToolStripMenuItem.Name = "report1ToolStripMenuItem";
                this.report1ToolStripMenuItem.Size = new Size(118, 22);
                this.report1ToolStripMenuItem.Text = "Report &1";
                // 
                // collapsedToolStripMenuItem
                // 
                this.collapsedToolStripMenuItem.Checked = true;
                this.collapsedToolStripMenuItem.CheckState = CheckState.Checked;
                this.collapsedToolStripMenuItem.Name = "collapsedToolStripMenuItem";
                this.collapsedToolStripMenuItem.ShowShortcutKeys = false;
                this.collapsedToolStripMenuItem.Size = new Size(119, 22);
                this.collapsedToolStripMenuItem.Text = "&Collapsed";
                this.collapsedToolStripMenuItem.Click += new System.EventHandler(this.collapsedToolStripMenuItem_Click);
                // 
                // fullToolStripMenuItem
                // 
                this.fullToolStripMenuItem.Name = "fullToolStripMenuItem";
                this.fullToolStripMenuItem.Size = new Size(119, 22);
                this.fullToolStripMenuItem.Text = "&Full";
                this.fullToolStripMenuItem.Click += new System.EventHandler(this.fullToolStripMenuItem_Click);
                // 
                // report2ToolStripMenuItem
                // 
                this.report2ToolStripMenuItem.Name = "report2ToolStripMenuItem";
                this.report2ToolStripMenuItem.Size = new Size(118, 22);
                this.report2ToolStripMenuItem.Text = "Report &2";
                this.report2ToolStripMenuItem.Click += new System.EventHandler(this.report2ToolStripMenuItem_Click);
                // 
                // toolStripSeparator1
                // 
                this.toolStripSeparator1.Name = "toolStripSeparator1";
                this.toolStripSeparator1.Size = new Size(6, 25);
                // 
                // btnChangeRC
                // 
                this.btnChangeRC.DisplayStyle = ToolStripItemDisplayStyle.Text;
                this.btnChangeRC.Image = ((Image)(resources.GetObject("btnChangeRC.Image")));
                this.btnChangeRC.ImageTransparentColor = Color.Magenta;
                this.btnChangeRC.Name = "btnChangeRC";
                this.btnChangeRC.Size = new Size(167, 22);
                this.btnChangeRC.Text = "&Change Presentation Currency...";
                this.btnChangeRC.Click += new System.EventHandler(this.btnChangeRC_Click);
                // 
                // dgvCBC
                // 
                this.dgvCBC.AllowUserToAddRows = false;
                this.dgvCBC.AllowUserToDeleteRows = false;
                this.dgvCBC.ColumnHeadersHeight = 15;
                this.dgvCBC.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle.BackColor = SystemColors.Window;
                dataGridViewCellStyle.Font = new Font("Tahoma", 8.25F);
                dataGridViewCellStyle.ForeColor = Color.FromArgb(32, 31, 53);
                dataGridViewCellStyle.SelectionBackColor = SystemColors.Highlight;
                dataGridViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
                dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
                this.dgvCBC.DefaultCellStyle = dataGridViewCellStyle;
                this.dgvCBC.Dock = DockStyle.Fill;
                this.dgvCBC.Location = new Point(0, 25);
                this.dgvCBC.Name = "dgvCBC";
                this.dgvCBC.RowHeadersWidth = 21;
                this.dgvCBC.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                this.dgvCBC.SelectionMode = DataGridViewSelectionMode.CellSelect;
                this.dgvCBC.Size = new Size(898, 634);
                this.dgvCBC.TabIndex = 1;
                this.dgvCBC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGCBC_CellDoubleClick);
                this.dgvCBC.SelectionChanged += new System.EventHandler(this.dgvGCBC_SelectionChanged);
                // 
                // GroupCBCControl
                // 
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.Controls.Add(this.dgvCBC);
                this.Controls.Add(this.tsMain);
                this.Name = "GroupCBCControl";
                this.Size = new Size(898, 659);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvCBC, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((ISupportInitialize)(this.dgvCBC)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.Application);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Verbose);
            }
        }

        #endregion

        private ToolStrip tsMain;

        private ToolStripSplitButton btnPrint;

        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;

        private ToolStripSplitButton btnExport;

        private ToolStripMenuItem selectCalculationsToolStripMenuItem;

        private ToolStripSeparator tssVA;
        private ToolStripDropDownButton btnShow;
        private ToolStripMenuItem report1ToolStripMenuItem;
        /// <summary>
        /// Checked at design time, so Collapsed is the layout shown as selected at first.
        /// </summary>
        private ToolStripMenuItem collapsedToolStripMenuItem;
        private ToolStripMenuItem fullToolStripMenuItem;
        private ToolStripMenuItem report2ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnChangeRC;

        /// <summary>
        /// Grid filled by DrawGrid; its double-click and selection events are handled in the other
        /// half.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvCBC;
    }
}
