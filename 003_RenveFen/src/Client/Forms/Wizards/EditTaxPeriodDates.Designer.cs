namespace RenveFen.Client.Forms.Wizards
{
    partial class EditTaxPeriodDates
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTaxPeriodDates));
            this.btnChangeTaxPeriodDate = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.txtDate = new DevExpress.XtraEditors.TextEdit();
            this.txtCompany = new DevExpress.XtraEditors.TextEdit();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.PeriodDateToBeSelected = new DevExpress.XtraEditors.ComboBoxEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lblCompany = new DevExpress.XtraLayout.LayoutControlItem();
            this.Currentperioddates = new DevExpress.XtraLayout.LayoutControlItem();
            this.lblPeriodDate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompany.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodDateToBeSelected.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblCompany)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Currentperioddates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblPeriodDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // btnChangeTaxPeriodDate
            // 
            this.btnChangeTaxPeriodDate.Location = new System.Drawing.Point(674, 171);
            this.btnChangeTaxPeriodDate.MaximumSize = new System.Drawing.Size(150, 36);
            this.btnChangeTaxPeriodDate.MinimumSize = new System.Drawing.Size(150, 36);
            this.btnChangeTaxPeriodDate.Name = "btnChangeTaxPeriodDate";
            this.btnChangeTaxPeriodDate.Size = new System.Drawing.Size(150, 36);
            this.btnChangeTaxPeriodDate.StyleController = this.layoutControl1;
            this.btnChangeTaxPeriodDate.TabIndex = 9;
            this.btnChangeTaxPeriodDate.Text = "Change";
            this.btnChangeTaxPeriodDate.Click += new System.EventHandler(this.btnChangeTaxPeriodDate_Click);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.txtDate);
            this.layoutControl1.Controls.Add(this.txtCompany);
            this.layoutControl1.Controls.Add(this.btnCancel);
            this.layoutControl1.Controls.Add(this.btnChangeTaxPeriodDate);
            this.layoutControl1.Controls.Add(this.PeriodDateToBeSelected);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(1000, 219);
            this.layoutControl1.TabIndex = 12;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // txtDate
            // 
            this.txtDate.Location = new System.Drawing.Point(159, 44);
            this.txtDate.Name = "txtDate";
            this.txtDate.Properties.ReadOnly = true;
            this.txtDate.Size = new System.Drawing.Size(829, 28);
            this.txtDate.StyleController = this.layoutControl1;
            this.txtDate.TabIndex = 11;
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(159, 12);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Properties.ReadOnly = true;
            this.txtCompany.Size = new System.Drawing.Size(829, 28);
            this.txtCompany.StyleController = this.layoutControl1;
            this.txtCompany.TabIndex = 10;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(838, 171);
            this.btnCancel.MaximumSize = new System.Drawing.Size(150, 36);
            this.btnCancel.MinimumSize = new System.Drawing.Size(150, 36);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(150, 36);
            this.btnCancel.StyleController = this.layoutControl1;
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // PeriodDateToBeSelected
            // 
            this.PeriodDateToBeSelected.Location = new System.Drawing.Point(159, 76);
            this.PeriodDateToBeSelected.MinimumSize = new System.Drawing.Size(300, 28);
            this.PeriodDateToBeSelected.Name = "PeriodDateToBeSelected";
            this.PeriodDateToBeSelected.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodDateToBeSelected.Properties.DisplayFormat.FormatString = "d";
            this.PeriodDateToBeSelected.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.PeriodDateToBeSelected.Properties.EditFormat.FormatString = "d";
            this.PeriodDateToBeSelected.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.PeriodDateToBeSelected.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.PeriodDateToBeSelected.Size = new System.Drawing.Size(829, 28);
            this.PeriodDateToBeSelected.StyleController = this.layoutControl1;
            this.PeriodDateToBeSelected.TabIndex = 7;
            this.PeriodDateToBeSelected.SelectedIndexChanged += new System.EventHandler(this.PeriodDateToBeSelected_SelectedIndexChanged);
            this.PeriodDateToBeSelected.EditValueChanged += new System.EventHandler(this.PeriodDateToBeSelected_EditValueChanged);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lblCompany,
            this.Currentperioddates,
            this.lblPeriodDate,
            this.layoutControlItem4,
            this.layoutControlItem5,
            this.emptySpaceItem1,
            this.emptySpaceItem2});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(1000, 219);
            this.Root.TextVisible = false;
            // 
            // lblCompany
            // 
            this.lblCompany.Control = this.txtCompany;
            this.lblCompany.Location = new System.Drawing.Point(0, 0);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(980, 32);
            this.lblCompany.Text = "Entity:";
            this.lblCompany.TextSize = new System.Drawing.Size(135, 21);
            // 
            // Currentperioddates
            // 
            this.Currentperioddates.Control = this.txtDate;
            this.Currentperioddates.Location = new System.Drawing.Point(0, 32);
            this.Currentperioddates.Name = "Currentperioddates";
            this.Currentperioddates.Size = new System.Drawing.Size(980, 32);
            this.Currentperioddates.TextSize = new System.Drawing.Size(135, 21);
            // 
            // lblPeriodDate
            // 
            this.lblPeriodDate.Control = this.PeriodDateToBeSelected;
            this.lblPeriodDate.Location = new System.Drawing.Point(0, 64);
            this.lblPeriodDate.Name = "lblPeriodDate";
            this.lblPeriodDate.Size = new System.Drawing.Size(980, 32);
            this.lblPeriodDate.TextSize = new System.Drawing.Size(135, 21);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.btnChangeTaxPeriodDate;
            this.layoutControlItem4.Location = new System.Drawing.Point(662, 159);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(154, 40);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.btnCancel;
            this.layoutControlItem5.Location = new System.Drawing.Point(816, 159);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(164, 40);
            this.layoutControlItem5.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 0, 0, 0);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 159);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(662, 40);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 96);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(980, 63);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // EditTaxPeriodDates
            // 
            this.AcceptButton = this.btnChangeTaxPeriodDate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1000, 219);
            this.Controls.Add(this.layoutControl1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("EditTaxPeriodDates.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1000, 264);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 264);
            this.Name = "EditTaxPeriodDates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Edit Accrual Calculation";
            this.Load += new System.EventHandler(this.EditTaxPeriodDates_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompany.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodDateToBeSelected.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblCompany)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Currentperioddates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblPeriodDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.SimpleButton btnChangeTaxPeriodDate;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.ComboBoxEdit PeriodDateToBeSelected;
        private DevExpress.XtraEditors.TextEdit txtCompany;
        private DevExpress.XtraEditors.TextEdit txtDate;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem lblCompany;
        private DevExpress.XtraLayout.LayoutControlItem Currentperioddates;
        private DevExpress.XtraLayout.LayoutControlItem lblPeriodDate;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
    }
}
