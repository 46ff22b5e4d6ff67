namespace RenveFen.Forms.Wizards;

partial class TaxCalculationWizard
{
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaxCalculationWizard));
        this.grpStep1 = new System.Windows.Forms.GroupBox();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.lblHeading = new System.Windows.Forms.Label();
        this.lblText = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.ddlCompanyGroup = new System.Windows.Forms.ComboBox();
        this.label4 = new System.Windows.Forms.Label();
        this.ddlCompany = new System.Windows.Forms.ComboBox();
        this.label15 = new System.Windows.Forms.Label();
        this.ddlTaxYear = new System.Windows.Forms.ComboBox();
        this.lblTaxYearDates = new System.Windows.Forms.Label();
        this.label10 = new System.Windows.Forms.Label();
        this.lvCalculations = new System.Windows.Forms.ListView();
        this.chCalc = new System.Windows.Forms.ColumnHeader();
        this.chState = new System.Windows.Forms.ColumnHeader();
        this.chStart = new System.Windows.Forms.ColumnHeader();
        this.chEnd = new System.Windows.Forms.ColumnHeader();
        this.btnFinish = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.grpStep2 = new System.Windows.Forms.GroupBox();
        this.chkMonthEnd = new System.Windows.Forms.CheckBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.pictureBox2 = new System.Windows.Forms.PictureBox();
        this.label12 = new System.Windows.Forms.Label();
        this.label11 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.lblLastTaxPeriod = new System.Windows.Forms.Label();
        this.label8 = new System.Windows.Forms.Label();
        this.txtDescription = new System.Windows.Forms.TextBox();
        this.label9 = new System.Windows.Forms.Label();
        this.txtTaxRate = new System.Windows.Forms.TextBox();
        this.label6 = new System.Windows.Forms.Label();
        this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
        this.label7 = new System.Windows.Forms.Label();
        this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
        this.btnBack = new System.Windows.Forms.Button();
        this.btnEditDetails = new System.Windows.Forms.Button();
        this.grpStep1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
        this.grpStep2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
        this.SuspendLayout();
        // 
        // grpStep1
        // 
        this.grpStep1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.grpStep1.Controls.Add(this.pictureBox1);
        this.grpStep1.Controls.Add(this.lblHeading);
        this.grpStep1.Controls.Add(this.lblText);
        this.grpStep1.Controls.Add(this.label3);
        this.grpStep1.Controls.Add(this.ddlCompanyGroup);
        this.grpStep1.Controls.Add(this.label4);
        this.grpStep1.Controls.Add(this.ddlCompany);
        this.grpStep1.Controls.Add(this.label15);
        this.grpStep1.Controls.Add(this.ddlTaxYear);
        this.grpStep1.Controls.Add(this.lblTaxYearDates);
        this.grpStep1.Controls.Add(this.label10);
        this.grpStep1.Controls.Add(this.lvCalculations);
        this.grpStep1.Location = new System.Drawing.Point(12, 12);
        this.grpStep1.Name = "grpStep1";
        this.grpStep1.Size = new System.Drawing.Size(466, 422);
        this.grpStep1.TabIndex = 0;
        this.grpStep1.TabStop = false;
        this.grpStep1.Text = "Step 1 of 2";
        // 
        // pictureBox1
        // 
        this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pictureBox1.Image = global::RenveFen.Properties.Resources.photo_calculator;
        this.pictureBox1.Location = new System.Drawing.Point(15, 19);
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.Size = new System.Drawing.Size(196, 156);
        this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        this.pictureBox1.TabIndex = 0;
        this.pictureBox1.TabStop = false;
        // 
        // lblHeading
        // 
        this.lblHeading.AutoSize = true;
        this.lblHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblHeading.Location = new System.Drawing.Point(230, 16);
        this.lblHeading.Name = "lblHeading";
        this.lblHeading.Size = new System.Drawing.Size(119, 17);
        this.lblHeading.TabIndex = 0;
        this.lblHeading.Text = "Tax Calculation";
        // 
        // lblText
        // 
        this.lblText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.lblText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblText.Location = new System.Drawing.Point(233, 37);
        this.lblText.Name = "lblText";
        this.lblText.Size = new System.Drawing.Size(219, 150);
        this.lblText.TabIndex = 1;
        this.lblText.Text = resources.GetString("lblText.Text");
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label3.Location = new System.Drawing.Point(15, 195);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(100, 13);
        this.label3.TabIndex = 2;
        this.label3.Text = "Company Group:";
        // 
        // ddlCompanyGroup
        // 
        this.ddlCompanyGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ddlCompanyGroup.FormattingEnabled = true;
        this.ddlCompanyGroup.Location = new System.Drawing.Point(18, 212);
        this.ddlCompanyGroup.Name = "ddlCompanyGroup";
        this.ddlCompanyGroup.Size = new System.Drawing.Size(193, 21);
        this.ddlCompanyGroup.TabIndex = 3;
        this.ddlCompanyGroup.SelectedIndexChanged += new System.EventHandler(this.ddlCompanyGroup_SelectedIndexChanged);
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label4.Location = new System.Drawing.Point(230, 195);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(62, 13);
        this.label4.TabIndex = 4;
        this.label4.Text = "Company:";
        // 
        // ddlCompany
        // 
        this.ddlCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.ddlCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ddlCompany.FormattingEnabled = true;
        this.ddlCompany.Location = new System.Drawing.Point(233, 212);
        this.ddlCompany.Name = "ddlCompany";
        this.ddlCompany.Size = new System.Drawing.Size(216, 21);
        this.ddlCompany.TabIndex = 5;
        this.ddlCompany.SelectedIndexChanged += new System.EventHandler(this.ddlCompany_SelectedIndexChanged);
        // 
        // label15
        // 
        this.label15.AutoSize = true;
        this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label15.Location = new System.Drawing.Point(15, 240);
        this.label15.Name = "label15";
        this.label15.Size = new System.Drawing.Size(68, 13);
        this.label15.TabIndex = 7;
        this.label15.Text = "Tax Years:";
        // 
        // ddlTaxYear
        // 
        this.ddlTaxYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ddlTaxYear.FormattingEnabled = true;
        this.ddlTaxYear.Location = new System.Drawing.Point(18, 256);
        this.ddlTaxYear.Name = "ddlTaxYear";
        this.ddlTaxYear.Size = new System.Drawing.Size(193, 21);
        this.ddlTaxYear.TabIndex = 8;
        this.ddlTaxYear.SelectedIndexChanged += new System.EventHandler(this.ddlTaxYear_SelectedIndexChanged);
        // 
        // lblTaxYearDates
        // 
        this.lblTaxYearDates.AutoSize = true;
        this.lblTaxYearDates.Location = new System.Drawing.Point(233, 259);
        this.lblTaxYearDates.Name = "lblTaxYearDates";
        this.lblTaxYearDates.Size = new System.Drawing.Size(0, 13);
        this.lblTaxYearDates.TabIndex = 9;
        // 
        // label10
        // 
        this.label10.AutoSize = true;
        this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label10.Location = new System.Drawing.Point(15, 289);
        this.label10.Name = "label10";
        this.label10.Size = new System.Drawing.Size(142, 13);
        this.label10.TabIndex = 9;
        this.label10.Text = "Tax Calculation History:";
        // 
        // lvCalculations
        // 
        this.lvCalculations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.lvCalculations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chCalc,
        this.chState,
        this.chStart,
        this.chEnd});
        this.lvCalculations.FullRowSelect = true;
        this.lvCalculations.GridLines = true;
        this.lvCalculations.Location = new System.Drawing.Point(18, 305);
        this.lvCalculations.MultiSelect = false;
        this.lvCalculations.Name = "lvCalculations";
        this.lvCalculations.ShowItemToolTips = true;
        this.lvCalculations.Size = new System.Drawing.Size(431, 101);
        this.lvCalculations.TabIndex = 10;
        this.lvCalculations.UseCompatibleStateImageBehavior = false;
        this.lvCalculations.View = System.Windows.Forms.View.Details;
        this.lvCalculations.ItemActivate += new System.EventHandler(this.lvCalculations_ItemActivate);
        this.lvCalculations.SelectedIndexChanged += new System.EventHandler(this.lvCalculations_SelectedIndexChanged);
        // 
        // chCalc
        // 
        this.chCalc.Text = "Tax Calculation";
        this.chCalc.Width = 205;
        // 
        // chState
        // 
        this.chState.Text = "State";
        // 
        // chStart
        // 
        this.chStart.Text = "Start";
        this.chStart.Width = 80;
        // 
        // chEnd
        // 
        this.chEnd.Text = "End";
        this.chEnd.Width = 80;
        // 
        // btnFinish
        // 
        this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnFinish.Location = new System.Drawing.Point(403, 440);
        this.btnFinish.Name = "btnFinish";
        this.btnFinish.Size = new System.Drawing.Size(75, 23);
        this.btnFinish.TabIndex = 1;
        this.btnFinish.Text = "&Next";
        this.btnFinish.UseVisualStyleBackColor = true;
        this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(241, 440);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 2;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // grpStep2
        // 
        this.grpStep2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.grpStep2.Controls.Add(this.chkMonthEnd);
        this.grpStep2.Controls.Add(this.label2);
        this.grpStep2.Controls.Add(this.label1);
        this.grpStep2.Controls.Add(this.pictureBox2);
        this.grpStep2.Controls.Add(this.label12);
        this.grpStep2.Controls.Add(this.label11);
        this.grpStep2.Controls.Add(this.label5);
        this.grpStep2.Controls.Add(this.lblLastTaxPeriod);
        this.grpStep2.Controls.Add(this.label8);
        this.grpStep2.Controls.Add(this.txtDescription);
        this.grpStep2.Controls.Add(this.label9);
        this.grpStep2.Controls.Add(this.txtTaxRate);
        this.grpStep2.Controls.Add(this.label6);
        this.grpStep2.Controls.Add(this.dtpStartDate);
        this.grpStep2.Controls.Add(this.label7);
        this.grpStep2.Controls.Add(this.dtpEndDate);
        this.grpStep2.Location = new System.Drawing.Point(12, 12);
        this.grpStep2.Name = "grpStep2";
        this.grpStep2.Size = new System.Drawing.Size(466, 422);
        this.grpStep2.TabIndex = 1;
        this.grpStep2.TabStop = false;
        this.grpStep2.Text = "Step 2 of 2";
        this.grpStep2.Visible = false;
        // 
        // chkMonthEnd
        // 
        this.chkMonthEnd.AutoSize = true;
        this.chkMonthEnd.Checked = true;
        this.chkMonthEnd.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chkMonthEnd.Location = new System.Drawing.Point(15, 347);
        this.chkMonthEnd.Name = "chkMonthEnd";
        this.chkMonthEnd.Size = new System.Drawing.Size(181, 17);
        this.chkMonthEnd.TabIndex = 13;
        this.chkMonthEnd.Text = "End of period falls on month end";
        this.chkMonthEnd.UseVisualStyleBackColor = true;
        this.chkMonthEnd.CheckedChanged += new System.EventHandler(this.chkMonthEnd_CheckedChanged);
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(233, 305);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(57, 13);
        this.label2.TabIndex = 31;
        this.label2.Text = "End date :";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(15, 305);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(63, 13);
        this.label1.TabIndex = 9;
        this.label1.Text = "Start date :";
        // 
        // pictureBox2
        // 
        this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pictureBox2.Image = global::RenveFen.Properties.Resources.photo_calculator;
        this.pictureBox2.Location = new System.Drawing.Point(15, 19);
        this.pictureBox2.Name = "pictureBox2";
        this.pictureBox2.Size = new System.Drawing.Size(196, 156);
        this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        this.pictureBox2.TabIndex = 29;
        this.pictureBox2.TabStop = false;
        // 
        // label12
        // 
        this.label12.AutoSize = true;
        this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label12.Location = new System.Drawing.Point(230, 16);
        this.label12.Name = "label12";
        this.label12.Size = new System.Drawing.Size(119, 17);
        this.label12.TabIndex = 0;
        this.label12.Text = "Tax Calculation";
        // 
        // label11
        // 
        this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label11.Location = new System.Drawing.Point(233, 37);
        this.label11.Name = "label11";
        this.label11.Size = new System.Drawing.Size(219, 150);
        this.label11.TabIndex = 1;
        this.label11.Text = resources.GetString("label11.Text");
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label5.Location = new System.Drawing.Point(15, 195);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(344, 13);
        this.label5.TabIndex = 2;
        this.label5.Text = "The previous Tax Calculation Period for this company was: ";
        // 
        // lblLastTaxPeriod
        // 
        this.lblLastTaxPeriod.AutoSize = true;
        this.lblLastTaxPeriod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblLastTaxPeriod.Location = new System.Drawing.Point(15, 219);
        this.lblLastTaxPeriod.Name = "lblLastTaxPeriod";
        this.lblLastTaxPeriod.Size = new System.Drawing.Size(211, 13);
        this.lblLastTaxPeriod.TabIndex = 3;
        this.lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";
        // 
        // label8
        // 
        this.label8.AutoSize = true;
        this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label8.Location = new System.Drawing.Point(15, 241);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(196, 13);
        this.label8.TabIndex = 4;
        this.label8.Text = "New Tax Calculation Description:";
        // 
        // txtDescription
        // 
        this.txtDescription.Location = new System.Drawing.Point(18, 258);
        this.txtDescription.Name = "txtDescription";
        this.txtDescription.Size = new System.Drawing.Size(193, 21);
        this.txtDescription.TabIndex = 5;
        // 
        // label9
        // 
        this.label9.AutoSize = true;
        this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label9.Location = new System.Drawing.Point(230, 241);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(63, 13);
        this.label9.TabIndex = 6;
        this.label9.Text = "Tax Rate:";
        // 
        // txtTaxRate
        // 
        this.txtTaxRate.Location = new System.Drawing.Point(233, 258);
        this.txtTaxRate.Name = "txtTaxRate";
        this.txtTaxRate.Size = new System.Drawing.Size(193, 21);
        this.txtTaxRate.TabIndex = 7;
        // 
        // label6
        // 
        this.label6.AutoSize = true;
        this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label6.Location = new System.Drawing.Point(15, 288);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(168, 13);
        this.label6.TabIndex = 8;
        this.label6.Text = "New Tax Calculation Period:";
        // 
        // dtpStartDate
        // 
        this.dtpStartDate.Enabled = false;
        this.dtpStartDate.Location = new System.Drawing.Point(15, 321);
        this.dtpStartDate.Name = "dtpStartDate";
        this.dtpStartDate.Size = new System.Drawing.Size(193, 21);
        this.dtpStartDate.TabIndex = 10;
        this.dtpStartDate.ValueChanged += new System.EventHandler(this.dtpStartDate_ValueChanged);
        // 
        // label7
        // 
        this.label7.AutoSize = true;
        this.label7.Location = new System.Drawing.Point(214, 325);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(17, 13);
        this.label7.TabIndex = 11;
        this.label7.Text = "to";
        // 
        // dtpEndDate
        // 
        this.dtpEndDate.Location = new System.Drawing.Point(233, 321);
        this.dtpEndDate.Name = "dtpEndDate";
        this.dtpEndDate.Size = new System.Drawing.Size(193, 21);
        this.dtpEndDate.TabIndex = 12;
        this.dtpEndDate.ValueChanged += new System.EventHandler(this.dtpEndDate_ValueChanged);
        // 
        // btnBack
        // 
        this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnBack.Enabled = false;
        this.btnBack.Location = new System.Drawing.Point(322, 440);
        this.btnBack.Name = "btnBack";
        this.btnBack.Size = new System.Drawing.Size(75, 23);
        this.btnBack.TabIndex = 3;
        this.btnBack.Text = "Back";
        this.btnBack.UseVisualStyleBackColor = true;
        this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
        // 
        // btnEditDetails
        // 
        this.btnEditDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnEditDetails.Enabled = false;
        this.btnEditDetails.Location = new System.Drawing.Point(12, 440);
        this.btnEditDetails.Name = "btnEditDetails";
        this.btnEditDetails.Size = new System.Drawing.Size(131, 23);
        this.btnEditDetails.TabIndex = 4;
        this.btnEditDetails.Text = "Edit Details...";
        this.btnEditDetails.UseVisualStyleBackColor = true;
        this.btnEditDetails.Click += new System.EventHandler(this.btnEditDetails_Click);
        // 
        // TaxCalculationWizard
        // 
        this.AcceptButton = this.btnFinish;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(490, 475);
        this.Controls.Add(this.btnEditDetails);
        this.Controls.Add(this.btnBack);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnFinish);
        this.Controls.Add(this.grpStep1);
        this.Controls.Add(this.grpStep2);
        this.MaximizeBox = false;
        this.MaximumSize = new System.Drawing.Size(1024, 1024);
        this.MinimizeBox = false;
        this.MinimumSize = new System.Drawing.Size(498, 502);
        this.Name = "TaxCalculationWizard";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Tax Calculation Wizard";
        this.Load += new System.EventHandler(this.TCWizard_Load);
        this.grpStep1.ResumeLayout(false);
        this.grpStep1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
        this.grpStep2.ResumeLayout(false);
        this.grpStep2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
        this.ResumeLayout(false);
    }

    private System.Windows.Forms.GroupBox grpStep1;
    private System.Windows.Forms.Label lblHeading;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.ComboBox ddlCompany;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox ddlCompanyGroup;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label lblText;
    private System.Windows.Forms.Button btnFinish;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.GroupBox grpStep2;
    private System.Windows.Forms.TextBox txtTaxRate;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.TextBox txtDescription;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label lblLastTaxPeriod;
    private System.Windows.Forms.DateTimePicker dtpEndDate;
    private System.Windows.Forms.DateTimePicker dtpStartDate;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.PictureBox pictureBox2;
    private System.Windows.Forms.Button btnBack;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.ComboBox ddlTaxYear;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.ListView lvCalculations;
    private System.Windows.Forms.ColumnHeader chCalc;
    private System.Windows.Forms.Label lblTaxYearDates;
    private System.Windows.Forms.ColumnHeader chStart;
    private System.Windows.Forms.ColumnHeader chEnd;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox chkMonthEnd;
    private System.Windows.Forms.ColumnHeader chState;
    private System.Windows.Forms.Button btnEditDetails;
}
