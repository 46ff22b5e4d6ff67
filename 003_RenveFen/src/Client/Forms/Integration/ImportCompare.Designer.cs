namespace RenveFen.Client.Forms.Integration
{
    partial class ImportCompare
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.LeftSourceCombo = new System.Windows.Forms.ComboBox();
            this.GridLeft = new System.Windows.Forms.DataGridView();
            this.RightSourceCombo = new System.Windows.Forms.ComboBox();
            this.GridRight = new System.Windows.Forms.DataGridView();
            this.LeftTotalLabel = new System.Windows.Forms.Label();
            this.RightTotalLabel = new System.Windows.Forms.Label();
            this.DataOptionsGroupUI = new System.Windows.Forms.GroupBox();
            this.dataOptionAll = new System.Windows.Forms.RadioButton();
            this.dataOptionCommon = new System.Windows.Forms.RadioButton();
            this.dataOptionDifference = new System.Windows.Forms.RadioButton();
            this.LeftDiffLabel = new System.Windows.Forms.Label();
            this.RightDiffLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridRight)).BeginInit();
            this.DataOptionsGroupUI.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer1.Location = new System.Drawing.Point(0, 67);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.LeftDiffLabel);
            this.splitContainer1.Panel1.Controls.Add(this.LeftTotalLabel);
            this.splitContainer1.Panel1.Controls.Add(this.LeftSourceCombo);
            this.splitContainer1.Panel1.Controls.Add(this.GridLeft);
            this.splitContainer1.Panel2.Controls.Add(this.RightDiffLabel);
            this.splitContainer1.Panel2.Controls.Add(this.RightTotalLabel);
            this.splitContainer1.Panel2.Controls.Add(this.RightSourceCombo);
            this.splitContainer1.Panel2.Controls.Add(this.GridRight);
            this.splitContainer1.Size = new System.Drawing.Size(1231, 671);
            this.splitContainer1.SplitterDistance = 602;
            this.splitContainer1.TabIndex = 0;
            // 
            // LeftSourceCombo
            // 
            this.LeftSourceCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.LeftSourceCombo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LeftSourceCombo.FormattingEnabled = true;
            this.LeftSourceCombo.Location = new System.Drawing.Point(3, 0);
            this.LeftSourceCombo.Name = "LeftSourceCombo";
            this.LeftSourceCombo.Size = new System.Drawing.Size(596, 26);
            this.LeftSourceCombo.TabIndex = 1;
            this.LeftSourceCombo.SelectedIndexChanged += new System.EventHandler(this.LeftSourceCombo_SelectedIndexChanged);
            // 
            // GridLeft
            // 
            this.GridLeft.AllowUserToAddRows = false;
            this.GridLeft.AllowUserToDeleteRows = false;
            this.GridLeft.AllowUserToResizeRows = false;
            this.GridLeft.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.GridLeft.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridLeft.Location = new System.Drawing.Point(3, 27);
            this.GridLeft.Name = "GridLeft";
            this.GridLeft.ReadOnly = true;
            this.GridLeft.Size = new System.Drawing.Size(596, 595);
            this.GridLeft.TabIndex = 0;
            this.GridLeft.Scroll += new System.Windows.Forms.ScrollEventHandler(this.GridLeft_Scroll);
            // 
            // RightSourceCombo
            // 
            this.RightSourceCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.RightSourceCombo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RightSourceCombo.FormattingEnabled = true;
            this.RightSourceCombo.Location = new System.Drawing.Point(3, 0);
            this.RightSourceCombo.Name = "RightSourceCombo";
            this.RightSourceCombo.Size = new System.Drawing.Size(622, 26);
            this.RightSourceCombo.TabIndex = 1;
            this.RightSourceCombo.SelectedIndexChanged += new System.EventHandler(this.RightSourceCombo_SelectedIndexChanged);
            // 
            // GridRight
            // 
            this.GridRight.AllowUserToAddRows = false;
            this.GridRight.AllowUserToDeleteRows = false;
            this.GridRight.AllowUserToResizeRows = false;
            this.GridRight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.GridRight.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridRight.Location = new System.Drawing.Point(3, 27);
            this.GridRight.Name = "GridRight";
            this.GridRight.ReadOnly = true;
            this.GridRight.Size = new System.Drawing.Size(622, 595);
            this.GridRight.TabIndex = 1;
            this.GridRight.Scroll += new System.Windows.Forms.ScrollEventHandler(this.GridRight_Scroll);
            // 
            // LeftTotalLabel
            // 
            this.LeftTotalLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.LeftTotalLabel.Location = new System.Drawing.Point(3, 625);
            this.LeftTotalLabel.Name = "LeftTotalLabel";
            this.LeftTotalLabel.Size = new System.Drawing.Size(596, 23);
            this.LeftTotalLabel.TabIndex = 2;
            this.LeftTotalLabel.Text = "Sum: (Select Left + Right Source)";
            this.LeftTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // RightTotalLabel
            // 
            this.RightTotalLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.RightTotalLabel.Location = new System.Drawing.Point(3, 625);
            this.RightTotalLabel.Name = "RightTotalLabel";
            this.RightTotalLabel.Size = new System.Drawing.Size(619, 23);
            this.RightTotalLabel.TabIndex = 2;
            this.RightTotalLabel.Text = "Sum: (Select Left + Right Source)";
            this.RightTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DataOptionsGroupUI
            // 
            this.DataOptionsGroupUI.Controls.Add(this.dataOptionDifference);
            this.DataOptionsGroupUI.Controls.Add(this.dataOptionCommon);
            this.DataOptionsGroupUI.Controls.Add(this.dataOptionAll);
            this.DataOptionsGroupUI.Location = new System.Drawing.Point(6, 12);
            this.DataOptionsGroupUI.Name = "DataOptionsGroupUI";
            this.DataOptionsGroupUI.Size = new System.Drawing.Size(297, 49);
            this.DataOptionsGroupUI.TabIndex = 1;
            this.DataOptionsGroupUI.TabStop = false;
            this.DataOptionsGroupUI.Text = "Comparison:";
            // 
            // dataOptionAll
            // 
            this.dataOptionAll.AutoSize = true;
            this.dataOptionAll.Checked = true;
            this.dataOptionAll.Location = new System.Drawing.Point(34, 19);
            this.dataOptionAll.Name = "dataOptionAll";
            this.dataOptionAll.Size = new System.Drawing.Size(36, 17);
            this.dataOptionAll.TabIndex = 0;
            this.dataOptionAll.TabStop = true;
            this.dataOptionAll.Text = "All";
            this.dataOptionAll.UseVisualStyleBackColor = true;
            this.dataOptionAll.Click += new System.EventHandler(this.dataOptionAll_Click);
            // 
            // dataOptionCommon
            // 
            this.dataOptionCommon.AutoSize = true;
            this.dataOptionCommon.Location = new System.Drawing.Point(91, 19);
            this.dataOptionCommon.Name = "dataOptionCommon";
            this.dataOptionCommon.Size = new System.Drawing.Size(66, 17);
            this.dataOptionCommon.TabIndex = 0;
            this.dataOptionCommon.Text = "Common";
            this.dataOptionCommon.UseVisualStyleBackColor = true;
            this.dataOptionCommon.Click += new System.EventHandler(this.dataOptionCommon_Click);
            // 
            // dataOptionDifference
            // 
            this.dataOptionDifference.AutoSize = true;
            this.dataOptionDifference.Location = new System.Drawing.Point(180, 19);
            this.dataOptionDifference.Name = "dataOptionDifference";
            this.dataOptionDifference.Size = new System.Drawing.Size(74, 17);
            this.dataOptionDifference.TabIndex = 0;
            this.dataOptionDifference.Text = "Difference";
            this.dataOptionDifference.UseVisualStyleBackColor = true;
            this.dataOptionDifference.CheckedChanged += new System.EventHandler(this.dataOptionDifference_CheckedChanged);
            // 
            // LeftDiffLabel
            // 
            this.LeftDiffLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.LeftDiffLabel.Location = new System.Drawing.Point(3, 648);
            this.LeftDiffLabel.Name = "LeftDiffLabel";
            this.LeftDiffLabel.Size = new System.Drawing.Size(596, 23);
            this.LeftDiffLabel.TabIndex = 2;
            this.LeftDiffLabel.Text = "Difference: (Select Left + Right Source)";
            this.LeftDiffLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // RightDiffLabel
            // 
            this.RightDiffLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.RightDiffLabel.Location = new System.Drawing.Point(3, 648);
            this.RightDiffLabel.Name = "RightDiffLabel";
            this.RightDiffLabel.Size = new System.Drawing.Size(619, 23);
            this.RightDiffLabel.TabIndex = 2;
            this.RightDiffLabel.Text = "Difference: (Select Left + Right Source)";
            this.RightDiffLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ImportCompare
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1231, 738);
            this.Controls.Add(this.DataOptionsGroupUI);
            this.Controls.Add(this.splitContainer1);
            this.Name = "ImportCompare";
            this.Text = "ImportCompare";
            this.Load += new System.EventHandler(this.ImportCompare_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridRight)).EndInit();
            this.DataOptionsGroupUI.ResumeLayout(false);
            this.DataOptionsGroupUI.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ComboBox LeftSourceCombo;
        private System.Windows.Forms.DataGridView GridLeft;
        private System.Windows.Forms.ComboBox RightSourceCombo;
        private System.Windows.Forms.DataGridView GridRight;
        private System.Windows.Forms.Label LeftTotalLabel;
        private System.Windows.Forms.Label RightTotalLabel;
        private System.Windows.Forms.GroupBox DataOptionsGroupUI;
        private System.Windows.Forms.RadioButton dataOptionDifference;
        private System.Windows.Forms.RadioButton dataOptionCommon;
        private System.Windows.Forms.RadioButton dataOptionAll;
        private System.Windows.Forms.Label LeftDiffLabel;
        private System.Windows.Forms.Label RightDiffLabel;
    }
}
