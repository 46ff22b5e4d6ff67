using System.Windows.Forms;
using System;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    partial class DTCSplit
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
            string[] args = { "disposing" };
            object[] argvals = { disposing };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("Dispose(Boolean)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("Dispose(Boolean)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("Dispose(Boolean)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("Dispose(Boolean)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("Dispose(Boolean)", traceattrs, null, null))
            {
                Trace.TraceLeave("Dispose(Boolean)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("InitializeComponent()", traceattrs, null, null))
            {
                Trace.TraceEnter("InitializeComponent()", traceattrs, null, null);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                this.components = new System.ComponentModel.Container();
                System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnAdd = new System.Windows.Forms.ToolStripButton();
                this.btnDelete = new System.Windows.Forms.ToolStripButton();
                this.tssAccept = new System.Windows.Forms.ToolStripSeparator();
                this.btnAccept = new System.Windows.Forms.ToolStripButton();
                this.btnCancel = new System.Windows.Forms.ToolStripButton();
                this.dgvSplit = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvSplit)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnDelete,
            this.tssAccept,
            this.btnAccept,
            this.btnCancel});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(892, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnAdd
                // 
                this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnAdd.Enabled = false;
                this.btnAdd.Image = global::RenveFen.Client.Properties.Resources.add;
                this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnAdd.Name = "btnAdd";
                this.btnAdd.Size = new System.Drawing.Size(23, 22);
                this.btnAdd.Text = "Add";
                this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
                // 
                // btnDelete
                // 
                this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnDelete.Enabled = false;
                this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
                this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnDelete.Name = "btnDelete";
                this.btnDelete.Size = new System.Drawing.Size(23, 22);
                this.btnDelete.Text = "Delete";
                this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
                // 
                // tssAccept
                // 
                this.tssAccept.Name = "tssAccept";
                this.tssAccept.Size = new System.Drawing.Size(6, 25);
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
                // dgvSplit
                // 
                this.dgvSplit.AllowUserToAddRows = false;
                this.dgvSplit.AllowUserToDeleteRows = false;
                this.dgvSplit.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvSplit.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvSplit.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvSplit.Location = new System.Drawing.Point(0, 25);
                this.dgvSplit.Name = "dgvSplit";
                this.dgvSplit.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvSplit.Size = new System.Drawing.Size(892, 226);
                this.dgvSplit.TabIndex = 1;
                this.dgvSplit.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvSplit_CellBeginEdit);
                this.dgvSplit.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvSplit_CellEndEdit);
                this.dgvSplit.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvSplit_CellValueChanged);
                this.dgvSplit.CurrentCellChanged += new System.EventHandler(this.dgvSplit_CurrentCellChanged);
                this.dgvSplit.SelectionChanged += new System.EventHandler(this.dgvSplit_SelectionChanged);
                // 
                // DTCSplit
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(892, 273);
                this.Controls.Add(this.dgvSplit);
                this.Controls.Add(this.tsMain);
                this.Name = "DTCSplit";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Deferred Tax Calculation - Split Opening Balance";
                this.Load += new System.EventHandler(this.DTCSplit_Load);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvSplit, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvSplit)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();

            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("InitializeComponent()", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("InitializeComponent()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("InitializeComponent()", traceattrs, null, null))
            {
                Trace.TraceLeave("InitializeComponent()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        #endregion

        private System.Windows.Forms.ToolStrip tsMain;
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvSplit;
        private System.Windows.Forms.ToolStripButton btnAccept;
        private System.Windows.Forms.ToolStripButton btnCancel;
        private ToolStripButton btnAdd;
        private ToolStripButton btnDelete;
        private ToolStripSeparator tssAccept;
    }
}
