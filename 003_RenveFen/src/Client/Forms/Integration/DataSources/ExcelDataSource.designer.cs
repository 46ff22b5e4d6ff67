namespace RenveFen.Client.Forms.Integration.DataSources
{
    partial class ExcelDataSource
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
            this.lcSourceExcel = new DevExpress.XtraLayout.LayoutControl();
            this.sbReselectRange = new DevExpress.XtraEditors.SimpleButton();
            this.lcSelectedRange = new DevExpress.XtraEditors.LabelControl();
            this.sbSelectExcelFile = new DevExpress.XtraEditors.SimpleButton();
            this.excelFilePath = new System.Windows.Forms.Label();
            this.layoutControlGroup7 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciFilePath = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciSelectedRange = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.openFileDialogExcel = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.lcSourceExcel)).BeginInit();
            this.lcSourceExcel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFilePath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSelectedRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // lcSourceExcel
            // 
            this.lcSourceExcel.Controls.Add(this.sbReselectRange);
            this.lcSourceExcel.Controls.Add(this.lcSelectedRange);
            this.lcSourceExcel.Controls.Add(this.sbSelectExcelFile);
            this.lcSourceExcel.Controls.Add(this.excelFilePath);
            this.lcSourceExcel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcSourceExcel.Location = new System.Drawing.Point(0, 0);
            this.lcSourceExcel.Name = "lcSourceExcel";
            this.lcSourceExcel.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(408, 235, 650, 400);
            this.lcSourceExcel.Root = this.layoutControlGroup7;
            this.lcSourceExcel.Size = new System.Drawing.Size(305, 176);
            this.lcSourceExcel.TabIndex = 1;
            this.lcSourceExcel.Text = "layoutControl1";
            // 
            // sbReselectRange
            // 
            this.sbReselectRange.Enabled = false;
            this.sbReselectRange.Location = new System.Drawing.Point(12, 132);
            this.sbReselectRange.Name = "sbReselectRange";
            this.sbReselectRange.Size = new System.Drawing.Size(281, 22);
            this.sbReselectRange.StyleController = this.lcSourceExcel;
            this.sbReselectRange.TabIndex = 9;
            this.sbReselectRange.Text = "Reselect range...";
            this.sbReselectRange.Click += new System.EventHandler(this.sbReselectRange_Click);
            // 
            // lcSelectedRange
            // 
            this.lcSelectedRange.Location = new System.Drawing.Point(12, 115);
            this.lcSelectedRange.Name = "lcSelectedRange";
            this.lcSelectedRange.Size = new System.Drawing.Size(281, 13);
            this.lcSelectedRange.StyleController = this.lcSourceExcel;
            this.lcSelectedRange.TabIndex = 8;
            // 
            // sbSelectExcelFile
            // 
            this.sbSelectExcelFile.Location = new System.Drawing.Point(12, 73);
            this.sbSelectExcelFile.Name = "sbSelectExcelFile";
            this.sbSelectExcelFile.Size = new System.Drawing.Size(281, 22);
            this.sbSelectExcelFile.StyleController = this.lcSourceExcel;
            this.sbSelectExcelFile.TabIndex = 7;
            this.sbSelectExcelFile.Text = "Select Excel/CSV file...";
            this.sbSelectExcelFile.Click += new System.EventHandler(this.sbSelectExcelFile_Click);
            // 
            // excelFilePath
            // 
            this.excelFilePath.Location = new System.Drawing.Point(12, 28);
            this.excelFilePath.Name = "excelFilePath";
            this.excelFilePath.Size = new System.Drawing.Size(281, 41);
            this.excelFilePath.TabIndex = 6;
            this.excelFilePath.Text = "Click the button to select the file you wish to import data from";
            // 
            // layoutControlGroup7
            // 
            this.layoutControlGroup7.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup7.GroupBordersVisible = false;
            this.layoutControlGroup7.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciFilePath,
            this.emptySpaceItem1,
            this.lciSelectedRange,
            this.layoutControlItem1,
            this.layoutControlItem2});
            this.layoutControlGroup7.Name = "Root";
            this.layoutControlGroup7.Size = new System.Drawing.Size(305, 176);
            this.layoutControlGroup7.TextVisible = false;
            // 
            // lciFilePath
            // 
            this.lciFilePath.Control = this.excelFilePath;
            this.lciFilePath.Location = new System.Drawing.Point(0, 0);
            this.lciFilePath.MaxSize = new System.Drawing.Size(0, 61);
            this.lciFilePath.MinSize = new System.Drawing.Size(80, 61);
            this.lciFilePath.Name = "lciFilePath";
            this.lciFilePath.Size = new System.Drawing.Size(285, 61);
            this.lciFilePath.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciFilePath.Text = "File path:";
            this.lciFilePath.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciFilePath.TextSize = new System.Drawing.Size(76, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 146);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(285, 10);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciSelectedRange
            // 
            this.lciSelectedRange.Control = this.lcSelectedRange;
            this.lciSelectedRange.Location = new System.Drawing.Point(0, 87);
            this.lciSelectedRange.MaxSize = new System.Drawing.Size(0, 33);
            this.lciSelectedRange.MinSize = new System.Drawing.Size(4, 33);
            this.lciSelectedRange.Name = "lciSelectedRange";
            this.lciSelectedRange.Size = new System.Drawing.Size(285, 33);
            this.lciSelectedRange.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciSelectedRange.Text = "Selected range:";
            this.lciSelectedRange.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciSelectedRange.TextSize = new System.Drawing.Size(76, 13);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.sbSelectExcelFile;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 61);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 26);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(80, 26);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(285, 26);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.sbReselectRange;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 120);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(285, 26);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // ExcelDataSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lcSourceExcel);
            this.Name = "ExcelDataSource";
            this.Size = new System.Drawing.Size(305, 176);
            ((System.ComponentModel.ISupportInitialize)(this.lcSourceExcel)).EndInit();
            this.lcSourceExcel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFilePath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSelectedRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraLayout.LayoutControl lcSourceExcel;
        private System.Windows.Forms.Label excelFilePath;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup7;
        private DevExpress.XtraLayout.LayoutControlItem lciFilePath;
        private System.Windows.Forms.OpenFileDialog openFileDialogExcel;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.SimpleButton sbSelectExcelFile;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.LabelControl lcSelectedRange;
        private DevExpress.XtraLayout.LayoutControlItem lciSelectedRange;
        private DevExpress.XtraEditors.SimpleButton sbReselectRange;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    }
}
