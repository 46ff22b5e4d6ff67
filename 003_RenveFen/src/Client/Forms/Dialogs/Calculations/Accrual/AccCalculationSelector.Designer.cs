using System.ComponentModel;
using System.Windows.Forms;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
    partial class AccCalculationSelector
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccCalculationSelector));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.gbSelect = new System.Windows.Forms.GroupBox();
            this.cb_CFC = new System.Windows.Forms.CheckBox();
            this.cbRTC = new System.Windows.Forms.CheckBox();
            this.cbRTL = new System.Windows.Forms.CheckBox();
            this.cbCBC = new System.Windows.Forms.CheckBox();
            this.cbWorkbook = new System.Windows.Forms.CheckBox();
            this.cbGLR = new System.Windows.Forms.CheckBox();
            this.cbJournal = new System.Windows.Forms.CheckBox();
            this.cbDDT = new System.Windows.Forms.CheckBox();
            this.cbDISBS = new System.Windows.Forms.CheckBox();
            this.cbRecon = new System.Windows.Forms.CheckBox();
            this.cbCTL = new System.Windows.Forms.CheckBox();
            this.cbDTC = new System.Windows.Forms.CheckBox();
            this.cbCTC = new System.Windows.Forms.CheckBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnAll = new System.Windows.Forms.Button();
            this.gbSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 399);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(124, 399);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // gbSelect
            // 
            this.gbSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbSelect.Controls.Add(this.cb_CFC);
            this.gbSelect.Controls.Add(this.cbRTC);
            this.gbSelect.Controls.Add(this.cbRTL);
            this.gbSelect.Controls.Add(this.cbCBC);
            this.gbSelect.Controls.Add(this.cbWorkbook);
            this.gbSelect.Controls.Add(this.cbGLR);
            this.gbSelect.Controls.Add(this.cbJournal);
            this.gbSelect.Controls.Add(this.cbDDT);
            this.gbSelect.Controls.Add(this.cbDISBS);
            this.gbSelect.Controls.Add(this.cbRecon);
            this.gbSelect.Controls.Add(this.cbCTL);
            this.gbSelect.Controls.Add(this.cbDTC);
            this.gbSelect.Controls.Add(this.cbCTC);
            this.gbSelect.Location = new System.Drawing.Point(12, 54);
            this.gbSelect.Name = "gbSelect";
            this.gbSelect.Size = new System.Drawing.Size(268, 339);
            this.gbSelect.TabIndex = 0;
            this.gbSelect.TabStop = false;
            // 
            // cb_CFC
            // 
            this.cb_CFC.AutoSize = true;
            this.cb_CFC.Checked = true;
            this.cb_CFC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_CFC.Location = new System.Drawing.Point(6, 295);
            this.cb_CFC.Name = "cb_CFC";
            this.cb_CFC.Size = new System.Drawing.Size(183, 17);
            this.cb_CFC.TabIndex = 12;
            this.cb_CFC.Text = "All Controlled Foreign Companies";
            this.cb_CFC.UseVisualStyleBackColor = true;
            this.cb_CFC.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbRTC
            // 
            this.cbRTC.AutoSize = true;
            this.cbRTC.Checked = true;
            this.cbRTC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbRTC.Location = new System.Drawing.Point(6, 42);
            this.cbRTC.Name = "cbRTC";
            this.cbRTC.Size = new System.Drawing.Size(179, 17);
            this.cbRTC.TabIndex = 1;
            this.cbRTC.Text = "Royalty Tax Calculation";
            this.cbRTC.UseVisualStyleBackColor = true;
            this.cbRTC.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbRTL
            // 
            this.cbRTL.AutoSize = true;
            this.cbRTL.Checked = true;
            this.cbRTL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbRTL.Location = new System.Drawing.Point(6, 111);
            this.cbRTL.Name = "cbRTL";
            this.cbRTL.Size = new System.Drawing.Size(160, 17);
            this.cbRTL.TabIndex = 4;
            this.cbRTL.Text = "Royalty Tax Liability";
            this.cbRTL.UseVisualStyleBackColor = true;
            this.cbRTL.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbCBC
            // 
            this.cbCBC.AutoSize = true;
            this.cbCBC.Checked = true;
            this.cbCBC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCBC.Location = new System.Drawing.Point(6, 249);
            this.cbCBC.Name = "cbCBC";
            this.cbCBC.Size = new System.Drawing.Size(150, 17);
            this.cbCBC.TabIndex = 10;
            this.cbCBC.Text = "Country-by-Country Data";
            this.cbCBC.UseVisualStyleBackColor = true;
            this.cbCBC.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbWorkbook
            // 
            this.cbWorkbook.AutoSize = true;
            this.cbWorkbook.Checked = true;
            this.cbWorkbook.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbWorkbook.Location = new System.Drawing.Point(6, 272);
            this.cbWorkbook.Name = "cbWorkbook";
            this.cbWorkbook.Size = new System.Drawing.Size(74, 17);
            this.cbWorkbook.TabIndex = 11;
            this.cbWorkbook.Text = "Workbook";
            this.cbWorkbook.UseVisualStyleBackColor = true;
            this.cbWorkbook.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbGLR
            // 
            this.cbGLR.AutoSize = true;
            this.cbGLR.Checked = true;
            this.cbGLR.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbGLR.Location = new System.Drawing.Point(6, 226);
            this.cbGLR.Name = "cbGLR";
            this.cbGLR.Size = new System.Drawing.Size(167, 17);
            this.cbGLR.TabIndex = 9;
            this.cbGLR.Text = "General Ledger Reconciliation";
            this.cbGLR.UseVisualStyleBackColor = true;
            this.cbGLR.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbJournal
            // 
            this.cbJournal.AutoSize = true;
            this.cbJournal.Checked = true;
            this.cbJournal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbJournal.Location = new System.Drawing.Point(6, 203);
            this.cbJournal.Name = "cbJournal";
            this.cbJournal.Size = new System.Drawing.Size(61, 17);
            this.cbJournal.TabIndex = 8;
            this.cbJournal.Text = "Journal";
            this.cbJournal.UseVisualStyleBackColor = true;
            this.cbJournal.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbDDT
            // 
            this.cbDDT.AutoSize = true;
            this.cbDDT.Checked = true;
            this.cbDDT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDDT.Location = new System.Drawing.Point(6, 180);
            this.cbDDT.Name = "cbDDT";
            this.cbDDT.Size = new System.Drawing.Size(141, 17);
            this.cbDDT.TabIndex = 7;
            this.cbDDT.Text = "Disclosure Deferred Tax";
            this.cbDDT.UseVisualStyleBackColor = true;
            this.cbDDT.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbDISBS
            // 
            this.cbDISBS.AutoSize = true;
            this.cbDISBS.Checked = true;
            this.cbDISBS.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDISBS.Location = new System.Drawing.Point(6, 157);
            this.cbDISBS.Name = "cbDISBS";
            this.cbDISBS.Size = new System.Drawing.Size(165, 17);
            this.cbDISBS.TabIndex = 6;
            this.cbDISBS.Text = "Disclosure Income Statement";
            this.cbDISBS.UseVisualStyleBackColor = true;
            this.cbDISBS.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbRecon
            // 
            this.cbRecon.AutoSize = true;
            this.cbRecon.Checked = true;
            this.cbRecon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbRecon.Location = new System.Drawing.Point(6, 134);
            this.cbRecon.Name = "cbRecon";
            this.cbRecon.Size = new System.Drawing.Size(224, 17);
            this.cbRecon.TabIndex = 5;
            this.cbRecon.Text = "Deferred Tax / Income Tax Reconciliation";
            this.cbRecon.UseVisualStyleBackColor = true;
            this.cbRecon.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbCTL
            // 
            this.cbCTL.AutoSize = true;
            this.cbCTL.Checked = true;
            this.cbCTL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCTL.Location = new System.Drawing.Point(6, 88);
            this.cbCTL.Name = "cbCTL";
            this.cbCTL.Size = new System.Drawing.Size(120, 17);
            this.cbCTL.TabIndex = 3;
            this.cbCTL.Text = "Current Tax Liability";
            this.cbCTL.UseVisualStyleBackColor = true;
            this.cbCTL.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbDTC
            // 
            this.cbDTC.AutoSize = true;
            this.cbDTC.Checked = true;
            this.cbDTC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDTC.Location = new System.Drawing.Point(6, 65);
            this.cbDTC.Name = "cbDTC";
            this.cbDTC.Size = new System.Drawing.Size(145, 17);
            this.cbDTC.TabIndex = 2;
            this.cbDTC.Text = "Deferred Tax Calculation";
            this.cbDTC.UseVisualStyleBackColor = true;
            this.cbDTC.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // cbCTC
            // 
            this.cbCTC.AutoSize = true;
            this.cbCTC.Checked = true;
            this.cbCTC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCTC.Location = new System.Drawing.Point(6, 19);
            this.cbCTC.Name = "cbCTC";
            this.cbCTC.Size = new System.Drawing.Size(139, 17);
            this.cbCTC.TabIndex = 0;
            this.cbCTC.Text = "Current Tax Calculation";
            this.cbCTC.UseVisualStyleBackColor = true;
            this.cbCTC.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(12, 25);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(126, 23);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "Clear Selection";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnAll
            // 
            this.btnAll.Location = new System.Drawing.Point(144, 25);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(136, 23);
            this.btnAll.TabIndex = 3;
            this.btnAll.Text = "Select All";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
            // 
            // AccCalculationSelector
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 434);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.gbSelect);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccCalculationSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Calculations...";
            this.Load += new System.EventHandler(this.AccCalculationSelector_Load);
            this.gbSelect.ResumeLayout(false);
            this.gbSelect.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox gbSelect;
        private System.Windows.Forms.CheckBox cbDDT;
        private System.Windows.Forms.CheckBox cbDISBS;
        private System.Windows.Forms.CheckBox cbRecon;
        private System.Windows.Forms.CheckBox cbCTL;
        private System.Windows.Forms.CheckBox cbDTC;
        private System.Windows.Forms.CheckBox cbCTC;
        private System.Windows.Forms.CheckBox cbJournal;
        private System.Windows.Forms.CheckBox cbGLR;
        private CheckBox cbWorkbook;
        private CheckBox cbCBC;
        private CheckBox cbRTC;
        private CheckBox cbRTL;
        private CheckBox cb_CFC;
        private Button btnClear;
        private Button btnAll;
    }
}
