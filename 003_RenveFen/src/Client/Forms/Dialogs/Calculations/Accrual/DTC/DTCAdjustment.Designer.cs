using RenveFen.Client.Helpers.GridView;
using System;
using System.Diagnostics;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    public partial class DTCAdjustment
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private OneClickEditSpanningDataGridView dgvAdjustment;
        private System.Windows.Forms.ToolStripButton btnAccept;
        private System.Windows.Forms.ToolStripButton btnCancel;

        /// <summary>
        /// Builds the toolbar and grid and wires their events, including CellValueChanged, which
        /// drives every recalculation.
        /// </summary>
        private void InitializeComponent()
        {
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("InitializeComponent()", new[]{traceParams}))
            {
                logger.TraceEnter("InitializeComponent()", new[]{traceParams});
                traceStatus = Stopwatch.GetTimestamp();
            }
            try
            {
                this.components = new System.ComponentModel.Container();
                System.Windows.Forms.DataGridViewCellStyle dgvHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnAccept = new System.Windows.Forms.ToolStripButton();
                this.btnCancel = new System.Windows.Forms.ToolStripButton();
                this.dgvAdjustment = new OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvAdjustment)).BeginInit();
                this.SuspendLayout();
                //' tsMain
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                btnAccept,
                btnCancel});
                this.tsMain.Location = new System.Drawing.Point(0,0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(892,25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                //' btnAccept
                this.btnAccept.Image = global::RenveFen.Client.Properties.Resources.tick;
                this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnAccept.Name = "btnAccept";
                this.btnAccept.Size = new System.Drawing.Size(60,22);
                this.btnAccept.Text = "Accept";
                this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
                //' btnCancel
                this.btnCancel.Image = global::RenveFen.Client.Properties.Resources.cross;
                this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(59,22);
                this.btnCancel.Text = "Cancel";
                this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
                //' dgvAdjustment
                this.dgvAdjustment.AllowUserToAddRows = false;
                this.dgvAdjustment.AllowUserToDeleteRows = false;
                this.dgvAdjustment.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                dgvHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dgvHeaderStyle.BackColor = System.Drawing.SystemColors.Window;
                dgvHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif",8.25F,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,((byte)(0)));
                dgvHeaderStyle.ForeColor = System.Drawing.SystemColors.ControlText;
                dgvHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dgvHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dgvHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvAdjustment.DefaultCellStyle = dgvHeaderStyle;
                this.dgvAdjustment.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvAdjustment.Location = new System.Drawing.Point(0,25);
                this.dgvAdjustment.Name = "dgvAdjustment";
                this.dgvAdjustment.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvAdjustment.Size = new System.Drawing.Size(892,226);
                this.dgvAdjustment.TabIndex = 1;
                this.dgvAdjustment.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvAdjustment_CellBeginEdit);
                this.dgvAdjustment.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvAdjustment_CellEndEdit);
                this.dgvAdjustment.CellValueChanged += new System.EventHandler<CellValueChangedEventArgs>(this.dgvAdjustment_CellValueChanged);
                this.dgvAdjustment.SelectionChanged += new System.EventHandler(this.dgvAdjustment_SelectionChanged);
                //' DTCAdjustment
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F,13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(892,273);
                this.Controls.Add(this.dgvAdjustment);
                this.Controls.Add(this.tsMain);
                this.Name = "DTCAdjustment";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Deferred Tax Calculation - Prior Year Adjustment / Revaluation";
                this.Load += new System.EventHandler(this.DTCAdjustment_Load);
                this.Controls.SetChildIndex(this.tsMain,0);
                this.Controls.SetChildIndex(this.dgvAdjustment,0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvAdjustment)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[]{"$exception"};
                var exceptionValues = new object[]{ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("InitializeComponent()", new[]{traceParams},exceptionParams,exceptionValues))
                   logger.TraceLeave("InitializeComponent()", new[]{traceParams},traceStatus,Stopwatch.GetTimestamp(),exceptionParams,exceptionValues);
                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("InitializeComponent()", new[]{traceParams}))
                logger.TraceLeave("InitializeComponent()", new[]{traceParams},traceStatus,Stopwatch.GetTimestamp());
        }
    }
}
