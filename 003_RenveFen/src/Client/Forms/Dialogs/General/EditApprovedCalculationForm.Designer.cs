namespace RenveFen.Client.Forms.Dialogs.General
{
    partial class EditApprovedCalculationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditApprovedCalculationForm));
            this.cmbCalcTypeSelector = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.sbOpenCalculation = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmbCompanySelector = new DevExpress.XtraEditors.GridLookUpEdit();
            this.gridLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmbCalcYears = new DevExpress.XtraEditors.GridLookUpEdit();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcICompanies = new DevExpress.XtraLayout.LayoutControlItem();
            this.cmbTaxReturn = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCalcTypeSelector.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCompanySelector.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCalcYears.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcICompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbTaxReturn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbCalcTypeSelector
            // 
            this.cmbCalcTypeSelector.Location = new System.Drawing.Point(141, 12);
            this.cmbCalcTypeSelector.Margin = new System.Windows.Forms.Padding(21);
            this.cmbCalcTypeSelector.Name = "cmbCalcTypeSelector";
            this.cmbCalcTypeSelector.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbCalcTypeSelector.Size = new System.Drawing.Size(577, 28);
            this.cmbCalcTypeSelector.StyleController = this.layoutControl1;
            this.cmbCalcTypeSelector.TabIndex = 1;
            this.cmbCalcTypeSelector.SelectedIndexChanged += new System.EventHandler(this.cmbCalcTypeSelector_SelectedIndexChanged);
            // 
            // layoutControl1
            // 
            this.layoutControl1.AutoScroll = false;
            this.layoutControl1.AutoSize = true;
            this.layoutControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.layoutControl1.Controls.Add(this.sbOpenCalculation);
            this.layoutControl1.Controls.Add(this.cmbCalcTypeSelector);
            this.layoutControl1.Controls.Add(this.btnCancel);
            this.layoutControl1.Controls.Add(this.cmbCompanySelector);
            this.layoutControl1.Controls.Add(this.cmbCalcYears);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(730, 152);
            this.layoutControl1.TabIndex = 3;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // sbOpenCalculation
            // 
            this.sbOpenCalculation.Enabled = false;
            this.sbOpenCalculation.Location = new System.Drawing.Point(423, 108);
            this.sbOpenCalculation.Name = "sbOpenCalculation";
            this.sbOpenCalculation.Size = new System.Drawing.Size(164, 32);
            this.sbOpenCalculation.StyleController = this.layoutControl1;
            this.sbOpenCalculation.TabIndex = 6;
            this.sbOpenCalculation.Text = "Unapprove calculation";
            this.sbOpenCalculation.Click += new System.EventHandler(this.sbOpenCalculation_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(591, 108);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(127, 32);
            this.btnCancel.StyleController = this.layoutControl1;
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cmbCompanySelector
            // 
            this.cmbCompanySelector.Location = new System.Drawing.Point(141, 44);
            this.cmbCompanySelector.Margin = new System.Windows.Forms.Padding(32);
            this.cmbCompanySelector.Name = "cmbCompanySelector";
            this.cmbCompanySelector.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbCompanySelector.Properties.NullText = "";
            this.cmbCompanySelector.Properties.PopupSizeable = false;
            this.cmbCompanySelector.Properties.PopupView = this.gridLookUpEdit1View;
            this.cmbCompanySelector.Properties.ShowFooter = false;
            this.cmbCompanySelector.Size = new System.Drawing.Size(577, 28);
            this.cmbCompanySelector.StyleController = this.layoutControl1;
            this.cmbCompanySelector.TabIndex = 1;
            this.cmbCompanySelector.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.cmbCompanySelector_Closed);
            this.cmbCompanySelector.EditValueChanged += new System.EventHandler(this.cmbCompanySelector_EditValueChanged);
            // 
            // gridLookUpEdit1View
            // 
            this.gridLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridLookUpEdit1View.Name = "gridLookUpEdit1View";
            this.gridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // cmbCalcYears
            // 
            this.cmbCalcYears.Location = new System.Drawing.Point(141, 76);
            this.cmbCalcYears.Margin = new System.Windows.Forms.Padding(4);
            this.cmbCalcYears.Name = "cmbCalcYears";
            this.cmbCalcYears.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbCalcYears.Properties.NullText = "";
            this.cmbCalcYears.Properties.PopupSizeable = false;
            this.cmbCalcYears.Properties.PopupView = this.gridView1;
            this.cmbCalcYears.Properties.ShowFooter = false;
            this.cmbCalcYears.Size = new System.Drawing.Size(577, 28);
            this.cmbCalcYears.StyleController = this.layoutControl1;
            this.cmbCalcYears.TabIndex = 4;
            this.cmbCalcYears.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.cmbCalcYears_Closed);
            // 
            // gridView1
            // 
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.lcICompanies,
            this.cmbTaxReturn,
            this.layoutControlItem1,
            this.emptySpaceItem3,
            this.layoutControlItem3});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(730, 152);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.cmbCalcTypeSelector;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(710, 32);
            this.layoutControlItem2.Text = "Calculation Type:";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(117, 21);
            // 
            // lcICompanies
            // 
            this.lcICompanies.Control = this.cmbCompanySelector;
            this.lcICompanies.Location = new System.Drawing.Point(0, 32);
            this.lcICompanies.Name = "lcICompanies";
            this.lcICompanies.Size = new System.Drawing.Size(710, 32);
            this.lcICompanies.Text = "Company:";
            this.lcICompanies.TextSize = new System.Drawing.Size(117, 21);
            // 
            // cmbTaxReturn
            // 
            this.cmbTaxReturn.Control = this.cmbCalcYears;
            this.cmbTaxReturn.Location = new System.Drawing.Point(0, 64);
            this.cmbTaxReturn.Name = "cmbTaxReturn";
            this.cmbTaxReturn.Size = new System.Drawing.Size(710, 32);
            this.cmbTaxReturn.Text = "Calculation:";
            this.cmbTaxReturn.TextSize = new System.Drawing.Size(117, 21);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnCancel;
            this.layoutControlItem1.Location = new System.Drawing.Point(579, 96);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(131, 36);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 96);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(411, 36);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.sbOpenCalculation;
            this.layoutControlItem3.Location = new System.Drawing.Point(411, 96);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(168, 36);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // EditApprovedCalculationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.ClientSize = new System.Drawing.Size(730, 148);
            this.Controls.Add(this.layoutControl1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("EditApprovedCalculationForm.IconOptions.Icon")));
            this.Name = "EditApprovedCalculationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Edit Approved Calculation";
            this.Load += new System.EventHandler(this.EditApprovedCalculationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cmbCalcTypeSelector.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cmbCompanySelector.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCalcYears.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcICompanies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbTaxReturn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
        private DevExpress.XtraEditors.ComboBoxEdit cmbCalcTypeSelector;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem lcICompanies;
        private DevExpress.XtraLayout.LayoutControlItem cmbTaxReturn;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraEditors.GridLookUpEdit cmbCompanySelector;
        private DevExpress.XtraGrid.Views.Grid.GridView gridLookUpEdit1View;
        private DevExpress.XtraEditors.GridLookUpEdit cmbCalcYears;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.SimpleButton sbOpenCalculation;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    }
}
