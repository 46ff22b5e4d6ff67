#pragma warning disable
using System;

namespace RenveFen.Client.UserControls.Calculations
{
    partial class Overview2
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
            using (logger.Track(level: 2, disposing))
            {
                try
                {
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, level: 2);
                    throw;
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (logger.Track(level: 2))
            {
                try
                {
                    this.pivotGridControl1 = new DevExpress.XtraPivotGrid.PivotGridControl();
                    this.pgfGroupName = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfCompanyName = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
                    this.pgfCalculationStateName = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfTaxPeriod = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfTaxPeriodStartDate = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfTaxPeriodEndDate = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfTaxYear = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfTaxYearEndDate = new DevExpress.XtraPivotGrid.PivotGridField();
                    this.pgfTaxYearStartDate = new DevExpress.XtraPivotGrid.PivotGridField();
                    ((System.ComponentModel.ISupportInitialize)(this.pivotGridControl1)).BeginInit();
                    this.SuspendLayout();
                    // 
                    // pivotGridControl1
                    // 
                    this.pivotGridControl1.Fields.AddRange(new DevExpress.XtraPivotGrid.PivotGridField[] {
            this.pgfGroupName,
            this.pgfCompanyName,
            this.pgfCalculationStateName,
            this.pgfTaxPeriodStartDate,
            this.pgfTaxPeriod,
            this.pgfTaxPeriodEndDate,
            this.pgfTaxYear,
            this.pgfTaxYearEndDate,
            this.pgfTaxYearStartDate});
                    this.pivotGridControl1.Location = new System.Drawing.Point(90, 51);
                    this.pivotGridControl1.Name = "pivotGridControl1";
                    this.pivotGridControl1.Size = new System.Drawing.Size(842, 333);
                    this.pivotGridControl1.TabIndex = 0;
                    this.pivotGridControl1.BeginRefresh += new System.EventHandler(this.pivotGridControl1_BeginRefresh);
                    this.pivotGridControl1.EndRefresh += new System.EventHandler(this.pivotGridControl1_EndRefresh);
                    this.pivotGridControl1.CustomCellValue += new System.EventHandler<DevExpress.XtraPivotGrid.PivotCellValueEventArgs>(this.pivotGridControl1_CustomCellValue);
                    // 
                    // pgfGroupName
                    // 
                    this.pgfGroupName.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfGroupName.AreaIndex = 0;
                    this.pgfGroupName.Caption = "GroupName";
                    this.pgfGroupName.FieldName = "GroupName";
                    this.pgfGroupName.Name = "pgfGroupName";
                    // 
                    // pgfCompanyName
                    // 
                    this.pgfCompanyName.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfCompanyName.AreaIndex = 1;
                    this.pgfCompanyName.Caption = "CompanyName";
                    this.pgfCompanyName.FieldName = "CompanyName";
                    this.pgfCompanyName.Name = "pgfCompanyName";
                    // 
                    // simpleButton1
                    // 
                    this.simpleButton1.Location = new System.Drawing.Point(39, 16);
                    this.simpleButton1.Name = "simpleButton1";
                    this.simpleButton1.Size = new System.Drawing.Size(75, 23);
                    this.simpleButton1.TabIndex = 1;
                    this.simpleButton1.Text = "simpleButton1";
                    this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
                    // 
                    // pgfCalculationStateName
                    // 
                    this.pgfCalculationStateName.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfCalculationStateName.AreaIndex = 2;
                    this.pgfCalculationStateName.Caption = "CalculationState";
                    this.pgfCalculationStateName.FieldName = "CalculationStateName";
                    this.pgfCalculationStateName.Name = "pgfCalculationStateName";
                    // 
                    // pgfTaxPeriod
                    // 
                    this.pgfTaxPeriod.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfTaxPeriod.AreaIndex = 3;
                    this.pgfTaxPeriod.Caption = "TaxPeriod";
                    this.pgfTaxPeriod.FieldName = "TaxPeriod";
                    this.pgfTaxPeriod.Name = "pgfTaxPeriod";
                    // 
                    // pgfTaxPeriodStartDate
                    // 
                    this.pgfTaxPeriodStartDate.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfTaxPeriodStartDate.AreaIndex = 4;
                    this.pgfTaxPeriodStartDate.Caption = "TaxPeriodStartDate";
                    this.pgfTaxPeriodStartDate.FieldName = "TaxPeriodStartDate";
                    this.pgfTaxPeriodStartDate.Name = "pgfTaxPeriodStartDate";
                    // 
                    // pgfTaxPeriodEndDate
                    // 
                    this.pgfTaxPeriodEndDate.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfTaxPeriodEndDate.AreaIndex = 5;
                    this.pgfTaxPeriodEndDate.Caption = "TaxPeriodEndDate";
                    this.pgfTaxPeriodEndDate.FieldName = "TaxPeriodEndDate";
                    this.pgfTaxPeriodEndDate.Name = "pgfTaxPeriodEndDate";
                    // 
                    // pgfTaxYear
                    // 
                    this.pgfTaxYear.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfTaxYear.AreaIndex = 6;
                    this.pgfTaxYear.Caption = "TaxYear";
                    this.pgfTaxYear.FieldName = "TaxYear";
                    this.pgfTaxYear.Name = "pgfTaxYear";
                    // 
                    // pgfTaxYearEndDate
                    // 
                    this.pgfTaxYearEndDate.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfTaxYearEndDate.AreaIndex = 7;
                    this.pgfTaxYearEndDate.Caption = "TaxYearEndDate";
                    this.pgfTaxYearEndDate.FieldName = "TaxYearEndDate";
                    this.pgfTaxYearEndDate.Name = "pgfTaxYearEndDate";
                    // 
                    // pgfTaxYearStartDate
                    // 
                    this.pgfTaxYearStartDate.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
                    this.pgfTaxYearStartDate.AreaIndex = 8;
                    this.pgfTaxYearStartDate.Caption = "TaxYearStartDate";
                    this.pgfTaxYearStartDate.FieldName = "TaxYearStartDate";
                    this.pgfTaxYearStartDate.Name = "pgfTaxYearStartDate";
                    // 
                    // Overview2
                    // 
                    this.Controls.Add(this.simpleButton1);
                    this.Controls.Add(this.pivotGridControl1);
                    this.Name = "Overview2";
                    this.Size = new System.Drawing.Size(1048, 446);
                    ((System.ComponentModel.ISupportInitialize)(this.pivotGridControl1)).EndInit();
                    this.ResumeLayout(false);
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, level: 2);
                    throw;
                }
            }
        }

        #endregion

        private DevExpress.XtraPivotGrid.PivotGridControl pivotGridControl1;
        private DevExpress.XtraPivotGrid.PivotGridField pgfGroupName;
        private DevExpress.XtraPivotGrid.PivotGridField pgfCompanyName;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraPivotGrid.PivotGridField pgfCalculationStateName;
        private DevExpress.XtraPivotGrid.PivotGridField pgfTaxPeriodStartDate;
        private DevExpress.XtraPivotGrid.PivotGridField pgfTaxPeriod;
        private DevExpress.XtraPivotGrid.PivotGridField pgfTaxPeriodEndDate;
        private DevExpress.XtraPivotGrid.PivotGridField pgfTaxYear;
        private DevExpress.XtraPivotGrid.PivotGridField pgfTaxYearEndDate;
        private DevExpress.XtraPivotGrid.PivotGridField pgfTaxYearStartDate;


    }
}
