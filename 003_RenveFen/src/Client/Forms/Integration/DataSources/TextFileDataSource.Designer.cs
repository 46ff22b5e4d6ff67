namespace RenveFen.Client.Forms.Integration.DataSources
{
    partial class TextFileDataSource
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lcSourceTextFile = new DevExpress.XtraLayout.LayoutControl();
            this.spinEditSkipXFirstRows = new DevExpress.XtraEditors.SpinEdit();
            this.chkFileHasHeadersOption = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnSourceTextFileSelectFile = new DevExpress.XtraEditors.SimpleButton();
            this.FileDelimiterDropDown = new System.Windows.Forms.ComboBox();
            this.csvFilePath = new System.Windows.Forms.Label();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciFileOptions = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciDelimiter = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem16 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.lcSourceTextFile)).BeginInit();
            this.lcSourceTextFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditSkipXFirstRows.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFileHasHeadersOption.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFileOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDelimiter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // lcSourceTextFile
            // 
            this.lcSourceTextFile.Controls.Add(this.spinEditSkipXFirstRows);
            this.lcSourceTextFile.Controls.Add(this.chkFileHasHeadersOption);
            this.lcSourceTextFile.Controls.Add(this.labelControl1);
            this.lcSourceTextFile.Controls.Add(this.btnSourceTextFileSelectFile);
            this.lcSourceTextFile.Controls.Add(this.FileDelimiterDropDown);
            this.lcSourceTextFile.Controls.Add(this.csvFilePath);
            this.lcSourceTextFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcSourceTextFile.Location = new System.Drawing.Point(0, 0);
            this.lcSourceTextFile.Name = "lcSourceTextFile";
            this.lcSourceTextFile.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(534, 324, 812, 500);
            this.lcSourceTextFile.Root = this.layoutControlGroup2;
            this.lcSourceTextFile.Size = new System.Drawing.Size(283, 365);
            this.lcSourceTextFile.TabIndex = 1;
            this.lcSourceTextFile.Text = "layoutControl2";
            // 
            // spinEditSkipXFirstRows
            // 
            this.spinEditSkipXFirstRows.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditSkipXFirstRows.Location = new System.Drawing.Point(60, 124);
            this.spinEditSkipXFirstRows.Name = "spinEditSkipXFirstRows";
            this.spinEditSkipXFirstRows.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinEditSkipXFirstRows.Properties.MaxValue = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.spinEditSkipXFirstRows.Size = new System.Drawing.Size(98, 20);
            this.spinEditSkipXFirstRows.StyleController = this.lcSourceTextFile;
            this.spinEditSkipXFirstRows.TabIndex = 18;
            this.spinEditSkipXFirstRows.EditValueChanged += new System.EventHandler(this.spinEditSkipXFirstRows_EditValueChanged);
            // 
            // chkFileHasHeadersOption
            // 
            this.chkFileHasHeadersOption.Location = new System.Drawing.Point(12, 148);
            this.chkFileHasHeadersOption.Name = "chkFileHasHeadersOption";
            this.chkFileHasHeadersOption.Properties.Caption = "First included row contains column headers";
            this.chkFileHasHeadersOption.Size = new System.Drawing.Size(259, 20);
            this.chkFileHasHeadersOption.StyleController = this.lcSourceTextFile;
            this.chkFileHasHeadersOption.TabIndex = 17;
            this.chkFileHasHeadersOption.CheckedChanged += new System.EventHandler(this.chkFileHasHeadersOption_CheckedChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControl1.Location = new System.Drawing.Point(162, 124);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(109, 20);
            this.labelControl1.StyleController = this.lcSourceTextFile;
            this.labelControl1.TabIndex = 16;
            this.labelControl1.Text = "lines of the file";
            // 
            // btnSourceTextFileSelectFile
            // 
            this.btnSourceTextFileSelectFile.Location = new System.Drawing.Point(12, 12);
            this.btnSourceTextFileSelectFile.Name = "btnSourceTextFileSelectFile";
            this.btnSourceTextFileSelectFile.Size = new System.Drawing.Size(259, 22);
            this.btnSourceTextFileSelectFile.StyleController = this.lcSourceTextFile;
            this.btnSourceTextFileSelectFile.TabIndex = 15;
            this.btnSourceTextFileSelectFile.Text = "Select file...";
            this.btnSourceTextFileSelectFile.Click += new System.EventHandler(this.btnSourceTextFileSelectFile_Click);
            // 
            // FileDelimiterDropDown
            // 
            this.FileDelimiterDropDown.FormattingEnabled = true;
            this.FileDelimiterDropDown.Items.AddRange(new object[] {
            "TAB",
            "SPACE",
            "; (Semi Colon)",
            ", (Comma)",
            "| (Bar)"});
            this.FileDelimiterDropDown.Location = new System.Drawing.Point(60, 99);
            this.FileDelimiterDropDown.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FileDelimiterDropDown.MaximumSize = new System.Drawing.Size(235, 0);
            this.FileDelimiterDropDown.Name = "FileDelimiterDropDown";
            this.FileDelimiterDropDown.Size = new System.Drawing.Size(211, 21);
            this.FileDelimiterDropDown.TabIndex = 14;
            this.FileDelimiterDropDown.SelectedIndexChanged += new System.EventHandler(this.FileDelimiterDropDown_SelectedIndexChanged);
            // 
            // csvFilePath
            // 
            this.csvFilePath.Location = new System.Drawing.Point(12, 54);
            this.csvFilePath.Name = "csvFilePath";
            this.csvFilePath.Size = new System.Drawing.Size(259, 41);
            this.csvFilePath.TabIndex = 7;
            this.csvFilePath.Text = "(click 'Select File')";
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciFileOptions,
            this.lciDelimiter,
            this.layoutControlItem16,
            this.emptySpaceItem4,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem1});
            this.layoutControlGroup2.Name = "Root";
            this.layoutControlGroup2.Size = new System.Drawing.Size(283, 365);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // lciFileOptions
            // 
            this.lciFileOptions.Control = this.csvFilePath;
            this.lciFileOptions.Location = new System.Drawing.Point(0, 26);
            this.lciFileOptions.Name = "lciFileOptions";
            this.lciFileOptions.Size = new System.Drawing.Size(263, 61);
            this.lciFileOptions.Text = "Path:";
            this.lciFileOptions.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciFileOptions.TextSize = new System.Drawing.Size(45, 13);
            // 
            // lciDelimiter
            // 
            this.lciDelimiter.Control = this.FileDelimiterDropDown;
            this.lciDelimiter.Location = new System.Drawing.Point(0, 87);
            this.lciDelimiter.Name = "lciDelimiter";
            this.lciDelimiter.Size = new System.Drawing.Size(263, 25);
            this.lciDelimiter.Text = "Delimiter:";
            this.lciDelimiter.TextSize = new System.Drawing.Size(45, 13);
            // 
            // layoutControlItem16
            // 
            this.layoutControlItem16.Control = this.btnSourceTextFileSelectFile;
            this.layoutControlItem16.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem16.Name = "layoutControlItem16";
            this.layoutControlItem16.Size = new System.Drawing.Size(263, 26);
            this.layoutControlItem16.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem16.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 160);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(263, 185);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.labelControl1;
            this.layoutControlItem2.Location = new System.Drawing.Point(150, 112);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(75, 16);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(113, 24);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.chkFileHasHeadersOption;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 136);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(263, 24);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.spinEditSkipXFirstRows;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 112);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(150, 24);
            this.layoutControlItem1.Text = "Skip first:";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(45, 13);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // TextFileDataSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lcSourceTextFile);
            this.Name = "TextFileDataSource";
            this.Size = new System.Drawing.Size(283, 365);
            ((System.ComponentModel.ISupportInitialize)(this.lcSourceTextFile)).EndInit();
            this.lcSourceTextFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spinEditSkipXFirstRows.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFileHasHeadersOption.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFileOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDelimiter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraLayout.LayoutControl lcSourceTextFile;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton btnSourceTextFileSelectFile;
        private System.Windows.Forms.ComboBox FileDelimiterDropDown;
        private System.Windows.Forms.Label csvFilePath;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem lciFileOptions;
        private DevExpress.XtraLayout.LayoutControlItem lciDelimiter;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DevExpress.XtraEditors.CheckEdit chkFileHasHeadersOption;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraEditors.SpinEdit spinEditSkipXFirstRows;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    }
}
