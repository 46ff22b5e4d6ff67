/*
 * Builds the income-category dialog's controls. The main layout holds a "General Options" group on
 * the left, a "Mining Options" group box on the right with its own nested layout, and OK/Cancel at
 * the bottom right. The designer wires the form's Shown event and the change, click and validation
 * handlers that the dialog's code file defines. Dispose releases the components container.
 */
#pragma warning disable CS0108, CS1591 // Поведінка прихована. Відсутні коментарі XML для загальнодоступно видимого типу або члена
namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.CTC
{
    using DevExpress.XtraEditors;

    partial class CICOptions
    {
        /// <summary>
        /// Обов'язкова змінна конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Код, автоматично створений конструктором форм Windows

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // disposing is false on the finalizer path, where only unmanaged cleanup may run, so
            // the container is released only on an explicit Dispose.
            if (disposing && (components != null))
            {
                // The container owns behaviorManager1, which InitializeComponent creates with
                // this.components.
                components.Dispose();
            }
            // The base form still disposes its own handle and child controls, whichever path
            // called it.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lcMain = new DevExpress.XtraLayout.LayoutControl();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.txtRate = new DevExpress.XtraEditors.TextEdit();
            this.chkMiningIncome = new DevExpress.XtraEditors.CheckEdit();
            this.chkIsolated = new DevExpress.XtraEditors.CheckEdit();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.gMiningOptions = new DevExpress.XtraEditors.GroupControl();
            this.lcMiningOptions = new DevExpress.XtraLayout.LayoutControl();
            this.ceMineTypeOther = new DevExpress.XtraEditors.CheckEdit();
            this.ceMineTypeGold = new DevExpress.XtraEditors.CheckEdit();
            this.chkNewMine = new DevExpress.XtraEditors.CheckEdit();
            this.seMineNumber = new DevExpress.XtraEditors.SpinEdit();
            this.cbRefined = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcNewMine = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcgMineType = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcMineNumber = new DevExpress.XtraLayout.LayoutControlItem();
            this.txtGoldMiningRate = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lcCancel = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcOK = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcName = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcIsolated = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lcTaxRate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.IcGoldmining = new DevExpress.XtraLayout.LayoutControlItem();
            this.lblformular = new DevExpress.XtraLayout.SimpleLabelItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lcMain)).BeginInit();
            this.lcMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMiningIncome.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIsolated.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gMiningOptions)).BeginInit();
            this.gMiningOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcMiningOptions)).BeginInit();
            this.lcMiningOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceMineTypeOther.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceMineTypeGold.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNewMine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMineNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbRefined.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcNewMine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgMineType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcMineNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGoldMiningRate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcOK)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcIsolated)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcTaxRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IcGoldmining)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblformular)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // lcMain
            // 
            this.lcMain.Controls.Add(this.txtName);
            this.lcMain.Controls.Add(this.txtRate);
            this.lcMain.Controls.Add(this.chkMiningIncome);
            this.lcMain.Controls.Add(this.chkIsolated);
            this.lcMain.Controls.Add(this.btnCancel);
            this.lcMain.Controls.Add(this.btnOK);
            this.lcMain.Controls.Add(this.gMiningOptions);
            this.lcMain.Controls.Add(this.txtGoldMiningRate);
            this.lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcMain.Location = new System.Drawing.Point(0, 0);
            this.lcMain.Margin = new System.Windows.Forms.Padding(5);
            this.lcMain.Name = "lcMain";
            this.lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(590, 339, 748, 583);
            this.lcMain.Root = this.layoutControlGroup1;
            this.lcMain.Size = new System.Drawing.Size(975, 542);
            this.lcMain.TabIndex = 0;
            this.lcMain.Text = "layoutControl1";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(168, 73);
            this.txtName.Margin = new System.Windows.Forms.Padding(5);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(346, 28);
            this.txtName.StyleController = this.lcMain;
            this.txtName.TabIndex = 0;
            // 
            // txtRate
            // 
            this.txtRate.Location = new System.Drawing.Point(168, 107);
            this.txtRate.Margin = new System.Windows.Forms.Padding(5);
            this.txtRate.Name = "txtRate";
            this.txtRate.Properties.DisplayFormat.FormatString = "P2";
            this.txtRate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtRate.Properties.EditFormat.FormatString = "P2";
            this.txtRate.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtRate.Properties.Mask.AutoComplete = DevExpress.XtraEditors.Mask.AutoCompleteType.None;
            this.txtRate.Properties.Mask.EditMask = "P2";
            this.txtRate.Properties.Mask.IgnoreMaskBlank = false;
            this.txtRate.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtRate.Properties.Mask.ShowPlaceHolders = false;
            this.txtRate.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtRate.Size = new System.Drawing.Size(346, 28);
            this.txtRate.StyleController = this.lcMain;
            this.txtRate.TabIndex = 4;
            // 
            // chkMiningIncome
            // 
            this.chkMiningIncome.Location = new System.Drawing.Point(35, 236);
            this.chkMiningIncome.Margin = new System.Windows.Forms.Padding(5);
            this.chkMiningIncome.Name = "chkMiningIncome";
            this.chkMiningIncome.Properties.Caption = "Is this mining income?";
            this.chkMiningIncome.Size = new System.Drawing.Size(479, 28);
            this.chkMiningIncome.StyleController = this.lcMain;
            this.chkMiningIncome.TabIndex = 4;
            this.chkMiningIncome.CheckedChanged += new System.EventHandler(this.chkMiningIncome_CheckedChanged);
            this.chkMiningIncome.Click += new System.EventHandler(this.chkMiningIncome_Click);
            // 
            // chkIsolated
            // 
            this.chkIsolated.Location = new System.Drawing.Point(35, 202);
            this.chkIsolated.Margin = new System.Windows.Forms.Padding(5);
            this.chkIsolated.Name = "chkIsolated";
            this.chkIsolated.Properties.Caption = "Income in this category is isolated?";
            this.chkIsolated.Size = new System.Drawing.Size(479, 28);
            this.chkIsolated.StyleController = this.lcMain;
            this.chkIsolated.TabIndex = 6;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(839, 491);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btnCancel.MaximumSize = new System.Drawing.Size(150, 36);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(118, 33);
            this.btnCancel.StyleController = this.lcMain;
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "C&ancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(717, 491);
            this.btnOK.Margin = new System.Windows.Forms.Padding(5);
            this.btnOK.MaximumSize = new System.Drawing.Size(150, 36);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(116, 33);
            this.btnOK.StyleController = this.lcMain;
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // gMiningOptions
            // 
            this.gMiningOptions.Controls.Add(this.lcMiningOptions);
            this.gMiningOptions.Location = new System.Drawing.Point(537, 18);
            this.gMiningOptions.Margin = new System.Windows.Forms.Padding(5);
            this.gMiningOptions.Name = "gMiningOptions";
            this.gMiningOptions.Size = new System.Drawing.Size(420, 380);
            this.gMiningOptions.TabIndex = 11;
            this.gMiningOptions.Text = "Mining Options";
            // 
            // lcMiningOptions
            // 
            this.lcMiningOptions.Controls.Add(this.ceMineTypeOther);
            this.lcMiningOptions.Controls.Add(this.ceMineTypeGold);
            this.lcMiningOptions.Controls.Add(this.chkNewMine);
            this.lcMiningOptions.Controls.Add(this.seMineNumber);
            this.lcMiningOptions.Controls.Add(this.cbRefined);
            this.lcMiningOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcMiningOptions.Location = new System.Drawing.Point(2, 40);
            this.lcMiningOptions.Margin = new System.Windows.Forms.Padding(5);
            this.lcMiningOptions.Name = "lcMiningOptions";
            this.lcMiningOptions.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(619, 1, 650, 400);
            this.lcMiningOptions.Root = this.layoutControlGroup2;
            this.lcMiningOptions.Size = new System.Drawing.Size(416, 338);
            this.lcMiningOptions.TabIndex = 0;
            this.lcMiningOptions.Text = "layoutControl1";
            // 
            // ceMineTypeOther
            // 
            this.ceMineTypeOther.Location = new System.Drawing.Point(20, 92);
            this.ceMineTypeOther.Margin = new System.Windows.Forms.Padding(5);
            this.ceMineTypeOther.Name = "ceMineTypeOther";
            this.ceMineTypeOther.Properties.Caption = "Other";
            this.ceMineTypeOther.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgCheckBox1;
            this.ceMineTypeOther.Properties.RadioGroupIndex = 1;
            this.ceMineTypeOther.Size = new System.Drawing.Size(376, 28);
            this.ceMineTypeOther.StyleController = this.lcMiningOptions;
            this.ceMineTypeOther.TabIndex = 12;
            this.ceMineTypeOther.TabStop = false;
            // 
            // ceMineTypeGold
            // 
            this.ceMineTypeGold.Location = new System.Drawing.Point(20, 58);
            this.ceMineTypeGold.Margin = new System.Windows.Forms.Padding(5);
            this.ceMineTypeGold.Name = "ceMineTypeGold";
            this.ceMineTypeGold.Properties.Caption = "Gold";
            this.ceMineTypeGold.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgCheckBox1;
            this.ceMineTypeGold.Properties.RadioGroupIndex = 1;
            this.ceMineTypeGold.Size = new System.Drawing.Size(376, 28);
            this.ceMineTypeGold.StyleController = this.lcMiningOptions;
            this.ceMineTypeGold.TabIndex = 11;
            this.ceMineTypeGold.TabStop = false;
            this.ceMineTypeGold.CheckedChanged += new System.EventHandler(this.ceMineTypeGold_CheckedChanged);
            // 
            // chkNewMine
            // 
            this.chkNewMine.Location = new System.Drawing.Point(3, 143);
            this.chkNewMine.Margin = new System.Windows.Forms.Padding(5);
            this.chkNewMine.Name = "chkNewMine";
            this.chkNewMine.Properties.Caption = "Is this a new mine?";
            this.chkNewMine.Size = new System.Drawing.Size(410, 28);
            this.chkNewMine.StyleController = this.lcMiningOptions;
            this.chkNewMine.TabIndex = 2;
            // 
            // seMineNumber
            // 
            this.seMineNumber.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.seMineNumber.Location = new System.Drawing.Point(118, 177);
            this.seMineNumber.Margin = new System.Windows.Forms.Padding(5);
            this.seMineNumber.Name = "seMineNumber";
            this.seMineNumber.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.seMineNumber.Properties.IsFloatValue = false;
            this.seMineNumber.Properties.Mask.EditMask = "N00";
            this.seMineNumber.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.seMineNumber.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.seMineNumber.Size = new System.Drawing.Size(295, 28);
            this.seMineNumber.StyleController = this.lcMiningOptions;
            this.seMineNumber.TabIndex = 3;
            // 
            // cbRefined
            // 
            this.cbRefined.EditValue = "None";
            this.cbRefined.Location = new System.Drawing.Point(118, 211);
            this.cbRefined.Margin = new System.Windows.Forms.Padding(5);
            this.cbRefined.Name = "cbRefined";
            this.cbRefined.Properties.AutoComplete = false;
            this.cbRefined.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbRefined.Properties.DropDownRows = 3;
            this.cbRefined.Properties.Items.AddRange(new object[] {
            "None",
            "Refined",
            "Unrefined"});
            this.cbRefined.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbRefined.Size = new System.Drawing.Size(295, 28);
            this.cbRefined.StyleController = this.lcMiningOptions;
            this.cbRefined.TabIndex = 7;
            this.cbRefined.SelectedIndexChanged += new System.EventHandler(this.cbRefined_SelectedIndexChanged);
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcNewMine,
            this.lcgMineType,
            this.emptySpaceItem4,
            this.layoutControlItem4,
            this.lcMineNumber});
            this.layoutControlGroup2.Name = "Root";
            this.layoutControlGroup2.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup2.Size = new System.Drawing.Size(416, 338);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // lcNewMine
            // 
            this.lcNewMine.Control = this.chkNewMine;
            this.lcNewMine.Location = new System.Drawing.Point(0, 140);
            this.lcNewMine.Name = "lcNewMine";
            this.lcNewMine.Size = new System.Drawing.Size(416, 34);
            this.lcNewMine.TextVisible = false;
            // 
            // lcgMineType
            // 
            this.lcgMineType.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            this.lcgMineType.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem3});
            this.lcgMineType.Location = new System.Drawing.Point(0, 0);
            this.lcgMineType.Name = "lcgMineType";
            this.lcgMineType.Size = new System.Drawing.Size(416, 140);
            this.lcgMineType.Text = "Mine Type";
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.ceMineTypeGold;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(382, 34);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.ceMineTypeOther;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 34);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(382, 34);
            this.layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 242);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(416, 96);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.cbRefined;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 208);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(416, 34);
            this.layoutControlItem4.Text = "Royalties:";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(97, 21);
            // 
            // lcMineNumber
            // 
            this.lcMineNumber.Control = this.seMineNumber;
            this.lcMineNumber.CustomizationFormText = "Mine number:";
            this.lcMineNumber.Location = new System.Drawing.Point(0, 174);
            this.lcMineNumber.Name = "lcMineNumber";
            this.lcMineNumber.Size = new System.Drawing.Size(416, 34);
            this.lcMineNumber.Text = "Mine number:";
            this.lcMineNumber.TextLocation = DevExpress.Utils.Locations.Left;
            this.lcMineNumber.TextSize = new System.Drawing.Size(97, 21);
            // 
            // txtGoldMiningRate
            // 
            this.txtGoldMiningRate.Location = new System.Drawing.Point(168, 141);
            this.txtGoldMiningRate.Margin = new System.Windows.Forms.Padding(4);
            this.txtGoldMiningRate.Name = "txtGoldMiningRate";
            this.txtGoldMiningRate.Properties.DisplayFormat.FormatString = "P2";
            this.txtGoldMiningRate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtGoldMiningRate.Properties.EditFormat.FormatString = "P2";
            this.txtGoldMiningRate.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtGoldMiningRate.Properties.Mask.EditMask = "P2";
            this.txtGoldMiningRate.Properties.Mask.IgnoreMaskBlank = false;
            this.txtGoldMiningRate.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtGoldMiningRate.Properties.Mask.ShowPlaceHolders = false;
            this.txtGoldMiningRate.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtGoldMiningRate.Size = new System.Drawing.Size(346, 28);
            this.txtGoldMiningRate.StyleController = this.lcMain;
            this.txtGoldMiningRate.TabIndex = 12;
            this.txtGoldMiningRate.EditValueChanged += new System.EventHandler(this.txtGoldMiningRate_EditValueChanged);
            this.txtGoldMiningRate.Validating += new System.ComponentModel.CancelEventHandler(this.txtGoldMiningRate_Validating);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.lcCancel,
            this.lcOK,
            this.layoutControlGroup4,
            this.layoutControlItem1,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(975, 542);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 473);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(699, 39);
            // 
            // lcCancel
            // 
            this.lcCancel.Control = this.btnCancel;
            this.lcCancel.Location = new System.Drawing.Point(821, 473);
            this.lcCancel.Name = "lcCancel";
            this.lcCancel.Size = new System.Drawing.Size(124, 39);
            this.lcCancel.TextVisible = false;
            // 
            // lcOK
            // 
            this.lcOK.Control = this.btnOK;
            this.lcOK.Location = new System.Drawing.Point(699, 473);
            this.lcOK.Name = "lcOK";
            this.lcOK.Size = new System.Drawing.Size(122, 39);
            this.lcOK.TextVisible = false;
            // 
            // layoutControlGroup4
            // 
            this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcName,
            this.lcIsolated,
            this.emptySpaceItem3,
            this.lcTaxRate,
            this.layoutControlItem5,
            this.IcGoldmining,
            this.lblformular});
            this.layoutControlGroup4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup4.Name = "layoutControlGroup4";
            this.layoutControlGroup4.Size = new System.Drawing.Size(519, 386);
            this.layoutControlGroup4.Text = "General Options";
            // 
            // lcName
            // 
            this.lcName.Control = this.txtName;
            this.lcName.Location = new System.Drawing.Point(0, 0);
            this.lcName.Name = "lcName";
            this.lcName.Size = new System.Drawing.Size(485, 34);
            this.lcName.Text = "Category name:";
            this.lcName.TextLocation = DevExpress.Utils.Locations.Left;
            this.lcName.TextSize = new System.Drawing.Size(115, 21);
            // 
            // lcIsolated
            // 
            this.lcIsolated.Control = this.chkIsolated;
            this.lcIsolated.Location = new System.Drawing.Point(0, 129);
            this.lcIsolated.Name = "lcIsolated";
            this.lcIsolated.Size = new System.Drawing.Size(485, 34);
            this.lcIsolated.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 197);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(485, 117);
            // 
            // lcTaxRate
            // 
            this.lcTaxRate.Control = this.txtRate;
            this.lcTaxRate.Location = new System.Drawing.Point(0, 34);
            this.lcTaxRate.Name = "lcTaxRate";
            this.lcTaxRate.Size = new System.Drawing.Size(485, 34);
            this.lcTaxRate.Text = "Tax Rate (%):";
            this.lcTaxRate.TextLocation = DevExpress.Utils.Locations.Left;
            this.lcTaxRate.TextSize = new System.Drawing.Size(115, 21);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.chkMiningIncome;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 163);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(485, 34);
            this.layoutControlItem5.TextVisible = false;
            // 
            // IcGoldmining
            // 
            this.IcGoldmining.Control = this.txtGoldMiningRate;
            this.IcGoldmining.Location = new System.Drawing.Point(0, 68);
            this.IcGoldmining.Name = "IcGoldmining";
            this.IcGoldmining.Size = new System.Drawing.Size(485, 34);
            this.IcGoldmining.Text = "...";
            this.IcGoldmining.TextSize = new System.Drawing.Size(115, 21);
            // 
            // lblformular
            // 
            this.lblformular.Location = new System.Drawing.Point(0, 102);
            this.lblformular.Name = "lblformular";
            this.lblformular.Size = new System.Drawing.Size(485, 27);
            this.lblformular.TextSize = new System.Drawing.Size(115, 21);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.gMiningOptions;
            this.layoutControlItem1.Location = new System.Drawing.Point(519, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(426, 386);
            this.layoutControlItem1.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 386);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(945, 87);
            // 
            // CICOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(975, 542);
            this.Controls.Add(this.lcMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CICOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Income Category Details";
            this.Shown += new System.EventHandler(this.CICOptions_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.lcMain)).EndInit();
            this.lcMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMiningIncome.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIsolated.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gMiningOptions)).EndInit();
            this.gMiningOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lcMiningOptions)).EndInit();
            this.lcMiningOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ceMineTypeOther.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceMineTypeGold.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNewMine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMineNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbRefined.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcNewMine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgMineType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcMineNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGoldMiningRate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcOK)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcIsolated)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcTaxRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IcGoldmining)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblformular)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl lcMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.TextEdit txtName;
        private DevExpress.XtraLayout.LayoutControlItem lcName;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private CheckEdit chkNewMine;
        private TextEdit txtRate;
        private DevExpress.XtraLayout.LayoutControlItem lcTaxRate;
        private CheckEdit chkIsolated;
        private DevExpress.XtraLayout.LayoutControlItem lcIsolated;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraLayout.LayoutControlItem lcCancel;
        private DevExpress.XtraLayout.LayoutControlItem lcOK;
        /// <summary>
        /// The items are "None", "Refined" and "Unrefined" in that order. The dialog code maps
        /// these three indexes to IsRefined null, true and false, and may remove "None" at run
        /// time.
        /// </summary>
        private ComboBoxEdit cbRefined;
        private DevExpress.XtraEditors.GroupControl gMiningOptions;
        private DevExpress.XtraLayout.LayoutControl lcMiningOptions;
        private CheckEdit chkMiningIncome;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem lcNewMine;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        /// <summary>
        /// This is integer-only, ranges up to 100 and has text typing disabled, so it changes only
        /// through its button or spin actions.
        /// </summary>
        private SpinEdit seMineNumber;
        private DevExpress.XtraLayout.LayoutControlItem lcMineNumber;
        /// <summary>
        /// Other and Gold share RadioGroupIndex 1, so checking one unchecks the other.
        /// </summary>
        private CheckEdit ceMineTypeOther;
        private CheckEdit ceMineTypeGold;
        private DevExpress.XtraLayout.LayoutControlGroup lcgMineType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private TextEdit txtGoldMiningRate;
        /// <summary>
        /// When Gold is checked, this item replaces lcTaxRate in the layout.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlItem IcGoldmining;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        /// <summary>
        /// txtGoldMiningRate_EditValueChanged fills in this label's text.
        /// </summary>
        private DevExpress.XtraLayout.SimpleLabelItem lblformular;
    }
}

#pragma warning restore CS0108, CS1591 // Поведінка прихована. Відсутні коментарі XML для загальнодоступно видимого типу або члена
