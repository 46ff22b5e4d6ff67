namespace RenveFen.Client.Forms.Integration
{
    partial class DataIntegrationColumnDesigner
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataIntegrationColumnDesigner));
            this.btnDone = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lueSourceColumn = new DevExpress.XtraEditors.LookUpEdit();
            this.lueColumnType = new DevExpress.XtraEditors.LookUpEdit();
            this.txtColumnName = new DevExpress.XtraEditors.TextEdit();
            this.grdTagValues = new System.Windows.Forms.DataGridView();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cbePreDefinedFormula = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbeOperator = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lueGroupingColumn = new DevExpress.XtraEditors.LookUpEdit();
            this.seOperatorValue = new DevExpress.XtraEditors.SpinEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciTaggingValues = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciColumnName = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciColumnType = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciSourceColumn = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciPreDefinedFormulas = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciOperator = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciOperatorValue = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciGroupingColumn = new DevExpress.XtraLayout.LayoutControlItem();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TagValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lueSourceColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueColumnType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtColumnName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdTagValues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbePreDefinedFormula.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeOperator.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueGroupingColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seOperatorValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciTaggingValues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciColumnName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciColumnType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSourceColumn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciPreDefinedFormulas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciOperator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciOperatorValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGroupingColumn)).BeginInit();
            this.SuspendLayout();
            // 
            // btnDone
            // 
            this.btnDone.Location = new System.Drawing.Point(211, 356);
            this.btnDone.MaximumSize = new System.Drawing.Size(100, 0);
            this.btnDone.MinimumSize = new System.Drawing.Size(100, 0);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(100, 22);
            this.btnDone.StyleController = this.layoutControl1;
            this.btnDone.TabIndex = 5;
            this.btnDone.Text = "Save/Update";
            this.btnDone.Click += new System.EventHandler(this.BtnDone_Click);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.lueSourceColumn);
            this.layoutControl1.Controls.Add(this.lueColumnType);
            this.layoutControl1.Controls.Add(this.txtColumnName);
            this.layoutControl1.Controls.Add(this.grdTagValues);
            this.layoutControl1.Controls.Add(this.btnCancel);
            this.layoutControl1.Controls.Add(this.btnDone);
            this.layoutControl1.Controls.Add(this.cbePreDefinedFormula);
            this.layoutControl1.Controls.Add(this.cbeOperator);
            this.layoutControl1.Controls.Add(this.lueGroupingColumn);
            this.layoutControl1.Controls.Add(this.seOperatorValue);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(662, 51, 650, 400);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(427, 390);
            this.layoutControl1.TabIndex = 16;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // lueSourceColumn
            // 
            this.lueSourceColumn.Location = new System.Drawing.Point(100, 60);
            this.lueSourceColumn.Name = "lueSourceColumn";
            this.lueSourceColumn.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.lueSourceColumn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueSourceColumn.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lueSourceColumn.Properties.NullText = "Select a source column...";
            this.lueSourceColumn.Size = new System.Drawing.Size(315, 20);
            this.lueSourceColumn.StyleController = this.layoutControl1;
            this.lueSourceColumn.TabIndex = 20;
            // 
            // lueColumnType
            // 
            this.lueColumnType.Location = new System.Drawing.Point(100, 12);
            this.lueColumnType.Name = "lueColumnType";
            this.lueColumnType.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.lueColumnType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueColumnType.Properties.NullText = "Select a column type...";
            this.lueColumnType.Size = new System.Drawing.Size(315, 20);
            this.lueColumnType.StyleController = this.layoutControl1;
            this.lueColumnType.TabIndex = 19;
            this.lueColumnType.EditValueChanged += new System.EventHandler(this.lueColumnType_EditValueChanged);
            // 
            // txtColumnName
            // 
            this.txtColumnName.Location = new System.Drawing.Point(100, 36);
            this.txtColumnName.Name = "txtColumnName";
            this.txtColumnName.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.txtColumnName.Size = new System.Drawing.Size(315, 20);
            this.txtColumnName.StyleController = this.layoutControl1;
            this.txtColumnName.TabIndex = 16;
            this.txtColumnName.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.txtColumnName_InvalidValue);
            this.txtColumnName.Validating += new System.ComponentModel.CancelEventHandler(this.txtColumnName_Validating);
            // 
            // grdTagValues
            // 
            this.grdTagValues.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdTagValues.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TagValue});
            this.grdTagValues.Location = new System.Drawing.Point(100, 84);
            this.grdTagValues.Name = "grdTagValues";
            this.grdTagValues.Size = new System.Drawing.Size(315, 155);
            this.grdTagValues.TabIndex = 15;
            this.grdTagValues.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdTagValues_CellEndEdit);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(315, 356);
            this.btnCancel.MaximumSize = new System.Drawing.Size(100, 0);
            this.btnCancel.MinimumSize = new System.Drawing.Size(100, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 22);
            this.btnCancel.StyleController = this.layoutControl1;
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // cbePreDefinedFormula
            // 
            this.cbePreDefinedFormula.Location = new System.Drawing.Point(100, 243);
            this.cbePreDefinedFormula.Name = "cbePreDefinedFormula";
            this.cbePreDefinedFormula.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.cbePreDefinedFormula.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbePreDefinedFormula.Properties.NullText = "None";
            this.cbePreDefinedFormula.Size = new System.Drawing.Size(315, 20);
            this.cbePreDefinedFormula.StyleController = this.layoutControl1;
            this.cbePreDefinedFormula.TabIndex = 21;
            this.cbePreDefinedFormula.SelectedValueChanged += new System.EventHandler(this.cbePreDefinedFormula_SelectedValueChanged);
            // 
            // cbeOperator
            // 
            this.cbeOperator.Location = new System.Drawing.Point(100, 291);
            this.cbeOperator.Name = "cbeOperator";
            this.cbeOperator.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeOperator.Size = new System.Drawing.Size(315, 20);
            this.cbeOperator.StyleController = this.layoutControl1;
            this.cbeOperator.TabIndex = 22;
            // 
            // lueGroupingColumn
            // 
            this.lueGroupingColumn.Location = new System.Drawing.Point(100, 267);
            this.lueGroupingColumn.Name = "lueGroupingColumn";
            this.lueGroupingColumn.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.lueGroupingColumn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueGroupingColumn.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lueGroupingColumn.Properties.NullText = "Select a grouping column...";
            this.lueGroupingColumn.Size = new System.Drawing.Size(315, 20);
            this.lueGroupingColumn.StyleController = this.layoutControl1;
            this.lueGroupingColumn.TabIndex = 20;
            // 
            // seOperatorValue
            // 
            this.seOperatorValue.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.seOperatorValue.Location = new System.Drawing.Point(100, 315);
            this.seOperatorValue.Name = "seOperatorValue";
            this.seOperatorValue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.seOperatorValue.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            this.seOperatorValue.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            this.seOperatorValue.Size = new System.Drawing.Size(315, 20);
            this.seOperatorValue.StyleController = this.layoutControl1;
            this.seOperatorValue.TabIndex = 23;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.lciTaggingValues,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.emptySpaceItem2,
            this.lciColumnName,
            this.lciColumnType,
            this.lciSourceColumn,
            this.lciPreDefinedFormulas,
            this.lciOperator,
            this.lciOperatorValue,
            this.lciGroupingColumn});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(427, 390);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 327);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(407, 17);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciTaggingValues
            // 
            this.lciTaggingValues.AppearanceItemCaption.Options.UseTextOptions = true;
            this.lciTaggingValues.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lciTaggingValues.Control = this.grdTagValues;
            this.lciTaggingValues.Location = new System.Drawing.Point(0, 72);
            this.lciTaggingValues.Name = "lciTaggingValues";
            this.lciTaggingValues.Size = new System.Drawing.Size(407, 159);
            this.lciTaggingValues.Text = "Tagging Values:";
            this.lciTaggingValues.TextLocation = DevExpress.Utils.Locations.Left;
            this.lciTaggingValues.TextSize = new System.Drawing.Size(85, 13);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.btnDone;
            this.layoutControlItem5.Location = new System.Drawing.Point(199, 344);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(104, 26);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.btnCancel;
            this.layoutControlItem6.Location = new System.Drawing.Point(303, 344);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(104, 26);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 344);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(199, 26);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciColumnName
            // 
            this.lciColumnName.Control = this.txtColumnName;
            this.lciColumnName.Location = new System.Drawing.Point(0, 24);
            this.lciColumnName.Name = "lciColumnName";
            this.lciColumnName.Size = new System.Drawing.Size(407, 24);
            this.lciColumnName.Text = "Column Name:";
            this.lciColumnName.TextSize = new System.Drawing.Size(85, 13);
            // 
            // lciColumnType
            // 
            this.lciColumnType.Control = this.lueColumnType;
            this.lciColumnType.Location = new System.Drawing.Point(0, 0);
            this.lciColumnType.Name = "lciColumnType";
            this.lciColumnType.Size = new System.Drawing.Size(407, 24);
            this.lciColumnType.Text = "Column Type:";
            this.lciColumnType.TextSize = new System.Drawing.Size(85, 13);
            // 
            // lciSourceColumn
            // 
            this.lciSourceColumn.Control = this.lueSourceColumn;
            this.lciSourceColumn.Location = new System.Drawing.Point(0, 48);
            this.lciSourceColumn.Name = "lciSourceColumn";
            this.lciSourceColumn.Size = new System.Drawing.Size(407, 24);
            this.lciSourceColumn.Text = "Source Column:";
            this.lciSourceColumn.TextSize = new System.Drawing.Size(85, 13);
            // 
            // lciPreDefinedFormulas
            // 
            this.lciPreDefinedFormulas.Control = this.cbePreDefinedFormula;
            this.lciPreDefinedFormulas.Location = new System.Drawing.Point(0, 231);
            this.lciPreDefinedFormulas.Name = "lciPreDefinedFormulas";
            this.lciPreDefinedFormulas.Size = new System.Drawing.Size(407, 24);
            this.lciPreDefinedFormulas.Text = "Formula:";
            this.lciPreDefinedFormulas.TextSize = new System.Drawing.Size(85, 13);
            // 
            // lciOperator
            // 
            this.lciOperator.Control = this.cbeOperator;
            this.lciOperator.Location = new System.Drawing.Point(0, 279);
            this.lciOperator.Name = "lciOperator";
            this.lciOperator.Size = new System.Drawing.Size(407, 24);
            this.lciOperator.Text = "Operator:";
            this.lciOperator.TextSize = new System.Drawing.Size(85, 13);
            // 
            // lciOperatorValue
            // 
            this.lciOperatorValue.Control = this.seOperatorValue;
            this.lciOperatorValue.Location = new System.Drawing.Point(0, 303);
            this.lciOperatorValue.Name = "lciOperatorValue";
            this.lciOperatorValue.Size = new System.Drawing.Size(407, 24);
            this.lciOperatorValue.Text = "Operator Value:";
            this.lciOperatorValue.TextSize = new System.Drawing.Size(85, 13);
            // 
            // lciGroupingColumn
            // 
            this.lciGroupingColumn.Control = this.lueGroupingColumn;
            this.lciGroupingColumn.CustomizationFormText = "Grouping Column:";
            this.lciGroupingColumn.Location = new System.Drawing.Point(0, 255);
            this.lciGroupingColumn.Name = "lciGroupingColumn";
            this.lciGroupingColumn.Size = new System.Drawing.Size(407, 24);
            this.lciGroupingColumn.Text = "Grouping Column:";
            this.lciGroupingColumn.TextSize = new System.Drawing.Size(85, 13);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Tag";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.Width = 130;
            // 
            // TagValue
            // 
            this.TagValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.TagValue.HeaderText = "Tag";
            this.TagValue.Name = "TagValue";
            this.TagValue.Width = 250;
            // 
            // DataIntegrationColumnDesigner
            // 
            this.AcceptButton = this.btnDone;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(427, 390);
            this.Controls.Add(this.layoutControl1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("DataIntegrationColumnDesigner.IconOptions.Icon")));
            this.Name = "DataIntegrationColumnDesigner";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Column Designer";
            this.Load += new System.EventHandler(this.DataIntegrationColumnDesigner_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lueSourceColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueColumnType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtColumnName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdTagValues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbePreDefinedFormula.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeOperator.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueGroupingColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seOperatorValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciTaggingValues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciColumnName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciColumnType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSourceColumn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciPreDefinedFormulas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciOperator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciOperatorValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGroupingColumn)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnDone;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private System.Windows.Forms.DataGridView grdTagValues;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem lciTaggingValues;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DevExpress.XtraEditors.TextEdit txtColumnName;
        private DevExpress.XtraLayout.LayoutControlItem lciColumnName;
        private DevExpress.XtraEditors.LookUpEdit lueColumnType;
        private DevExpress.XtraLayout.LayoutControlItem lciColumnType;
        private DevExpress.XtraEditors.LookUpEdit lueSourceColumn;
        private DevExpress.XtraLayout.LayoutControlItem lciSourceColumn;
        private DevExpress.XtraEditors.ComboBoxEdit cbePreDefinedFormula;
        private DevExpress.XtraLayout.LayoutControlItem lciPreDefinedFormulas;
        private DevExpress.XtraEditors.ComboBoxEdit cbeOperator;
        private DevExpress.XtraLayout.LayoutControlItem lciOperator;
        private DevExpress.XtraLayout.LayoutControlItem lciOperatorValue;
        private DevExpress.XtraEditors.LookUpEdit lueGroupingColumn;
        private DevExpress.XtraLayout.LayoutControlItem lciGroupingColumn;
        private DevExpress.XtraEditors.SpinEdit seOperatorValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn TagValue;
    }
}
