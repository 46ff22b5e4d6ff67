using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace RenveFen.Client.UserControls
{
    partial class ServerLogStream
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
            long tSW11 = 0;
            if (ServerLogStreamTracer.ShouldTrace("Dispose(Boolean)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "disposing" }, new object[] { disposing }))
            {
                ServerLogStreamTracer.TraceEnter("Dispose(Boolean)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "disposing" }, new object[] { disposing });
                tSW11 = Stopwatch.GetTimestamp();
            }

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
                if (ServerLogStreamTracer.ShouldTrace("Dispose(Boolean)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("Dispose(Boolean)", new[] { Tuple.Create("traceLevel", "2") }, tSW11, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("Dispose(Boolean)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("Dispose(Boolean)", new[] { Tuple.Create("traceLevel", "2") }, tSW11, Stopwatch.GetTimestamp(), null, null);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            long tSW12 = 0;
            if (ServerLogStreamTracer.ShouldTrace("InitializeComponent()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
            {
                ServerLogStreamTracer.TraceEnter("InitializeComponent()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
                tSW12 = Stopwatch.GetTimestamp();
            }

            try
            {
                label1 = new Label();
                lvLog = new ListView();
                chTime = new ColumnHeader();
                chEntry = new ColumnHeader();
                chException = new ColumnHeader();

                SuspendLayout();
                label1.AutoSize = true;
                label1.Location = new Point(3, 9);
                label1.Name = "label1";
                label1.Size = new Size(65, 13);
                label1.TabIndex = 5;
                label1.Text = "Log Stream:";

                lvLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lvLog.Columns.AddRange(new[] { chTime, chEntry, chException });
                lvLog.FullRowSelect = true;
                lvLog.GridLines = true;
                lvLog.HeaderStyle = ColumnHeaderStyle.Nonclickable;
                lvLog.HideSelection = false;
                lvLog.Location = new Point(3, 25);
                lvLog.Name = "lvLog";
                lvLog.ShowGroups = false;
                lvLog.Size = new Size(916, 534);
                lvLog.TabIndex = 4;
                lvLog.UseCompatibleStateImageBehavior = false;
                lvLog.View = View.Details;

                chTime.Text = "Time";
                chTime.Width = 150;
                chEntry.Text = "Details";
                chEntry.Width = 250;
                chException.Text = "Exception";
                chException.Width = 300;

                AutoScaleDimensions = new SizeF(6F, 13F);
                AutoScaleMode = AutoScaleMode.Font;
                Controls.Add(label1);
                Controls.Add(lvLog);
                Name = "ServerLogStream";
                Size = new Size(922, 562);
                Load += ServerLogStream_Load;
                Disposed += ServerLogStream_Disposed;
                ResumeLayout(false);
                PerformLayout();
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("InitializeComponent()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("InitializeComponent()", new[] { Tuple.Create("traceLevel", "2") }, tSW12, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("InitializeComponent()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("InitializeComponent()", new[] { Tuple.Create("traceLevel", "2") }, tSW12, Stopwatch.GetTimestamp(), null, null);
        }

        #endregion

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.ListView lvLog;
        private System.Windows.Forms.ColumnHeader chTime;
        private System.Windows.Forms.ColumnHeader chEntry;
        private System.Windows.Forms.ColumnHeader chException;
    }
}
