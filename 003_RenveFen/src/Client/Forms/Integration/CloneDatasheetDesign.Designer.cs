using System;
using System.Diagnostics;

namespace RenveFen.Client.Forms.Integration
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "<Pending>")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2213:Disposable fields should be disposed", Justification = "<Pending>")]
    partial class CloneDatasheetDesign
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
            const string __trace_method = nameof(Dispose) + "(Boolean)";
            string[] __function_logger_parameter_names = new string[] { "disposing" };
            object[] __function_logger_parameter_values = new object[] { disposing };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            const string __trace_method = nameof(InitializeComponent) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
            this.CompanyDropdownList = new System.Windows.Forms.ComboBox();
            this.CompanyLabel = new System.Windows.Forms.Label();
            this.WorkbookDropDown = new System.Windows.Forms.ComboBox();
            this.WorkbookLabel = new System.Windows.Forms.Label();
            this.PreviousDefinitionsDropDown = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.ColumnsListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.CalcTypeList = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // CompanyDropdownList
            // 
            this.CompanyDropdownList.DropDownWidth = 300;
            this.CompanyDropdownList.FormattingEnabled = true;
            this.CompanyDropdownList.Location = new System.Drawing.Point(119, 20);
            this.CompanyDropdownList.Name = "CompanyDropdownList";
            this.CompanyDropdownList.Size = new System.Drawing.Size(453, 21);
            this.CompanyDropdownList.TabIndex = 0;
            this.CompanyDropdownList.SelectedIndexChanged += new System.EventHandler(this.CompanyDropdownList_SelectedIndexChanged);
            // 
            // CompanyLabel
            // 
            this.CompanyLabel.AutoSize = true;
            this.CompanyLabel.Location = new System.Drawing.Point(23, 23);
            this.CompanyLabel.Name = "CompanyLabel";
            this.CompanyLabel.Size = new System.Drawing.Size(58, 13);
            this.CompanyLabel.TabIndex = 1;
            this.CompanyLabel.Text = "Company:";
            // 
            // WorkbookDropDown
            // 
            this.WorkbookDropDown.DropDownWidth = 300;
            this.WorkbookDropDown.FormattingEnabled = true;
            this.WorkbookDropDown.Location = new System.Drawing.Point(119, 74);
            this.WorkbookDropDown.Name = "WorkbookDropDown";
            this.WorkbookDropDown.Size = new System.Drawing.Size(453, 21);
            this.WorkbookDropDown.TabIndex = 0;
            this.WorkbookDropDown.SelectedIndexChanged += new System.EventHandler(this.WorkbookDropDown_SelectedIndexChanged);
            // 
            // WorkbookLabel
            // 
            this.WorkbookLabel.AutoSize = true;
            this.WorkbookLabel.Location = new System.Drawing.Point(23, 77);
            this.WorkbookLabel.Name = "WorkbookLabel";
            this.WorkbookLabel.Size = new System.Drawing.Size(65, 13);
            this.WorkbookLabel.TabIndex = 1;
            this.WorkbookLabel.Text = "Workbook:";
            // 
            // PreviousDefinitionsDropDown
            // 
            this.PreviousDefinitionsDropDown.DropDownWidth = 300;
            this.PreviousDefinitionsDropDown.FormattingEnabled = true;
            this.PreviousDefinitionsDropDown.Location = new System.Drawing.Point(119, 102);
            this.PreviousDefinitionsDropDown.Name = "PreviousDefinitionsDropDown";
            this.PreviousDefinitionsDropDown.Size = new System.Drawing.Size(453, 21);
            this.PreviousDefinitionsDropDown.TabIndex = 0;
            this.PreviousDefinitionsDropDown.SelectedIndexChanged += new System.EventHandler(this.PreviousDefinitionsDropDown_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 105);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Datasheet Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(26, 142);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Definition:";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(12, 483);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(113, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "Copy Definition";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(509, 483);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // ColumnsListView
            // 
            this.ColumnsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.ColumnsListView.GridLines = true;
            this.ColumnsListView.HideSelection = false;
            this.ColumnsListView.Location = new System.Drawing.Point(26, 158);
            this.ColumnsListView.MultiSelect = false;
            this.ColumnsListView.Name = "ColumnsListView";
            this.ColumnsListView.Size = new System.Drawing.Size(543, 300);
            this.ColumnsListView.TabIndex = 4;
            this.ColumnsListView.UseCompatibleStateImageBehavior = false;
            this.ColumnsListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Column";
            this.columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Type";
            this.columnHeader2.Width = 200;
            // 
            // CalcTypeList
            // 
            this.CalcTypeList.DropDownWidth = 300;
            this.CalcTypeList.FormattingEnabled = true;
            this.CalcTypeList.Location = new System.Drawing.Point(119, 47);
            this.CalcTypeList.Name = "CalcTypeList";
            this.CalcTypeList.Size = new System.Drawing.Size(453, 21);
            this.CalcTypeList.TabIndex = 0;
            this.CalcTypeList.SelectedIndexChanged += new System.EventHandler(this.CalcTypeList_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(23, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Calculation Type:";
            // 
            // CloneDatasheetDesign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(598, 518);
            this.Controls.Add(this.ColumnsListView);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.WorkbookLabel);
            this.Controls.Add(this.PreviousDefinitionsDropDown);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.CompanyLabel);
            this.Controls.Add(this.WorkbookDropDown);
            this.Controls.Add(this.CalcTypeList);
            this.Controls.Add(this.CompanyDropdownList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CloneDatasheetDesign";
            this.Text = "Copy An Existing Datasheet Design:";
            this.Load += new System.EventHandler(this.CloneDatasheetDesign_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        #endregion

        private System.Windows.Forms.ComboBox CompanyDropdownList;
        private System.Windows.Forms.Label CompanyLabel;
        private System.Windows.Forms.ComboBox WorkbookDropDown;
        private System.Windows.Forms.Label WorkbookLabel;
        private System.Windows.Forms.ComboBox PreviousDefinitionsDropDown;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ListView ColumnsListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ComboBox CalcTypeList;
        private System.Windows.Forms.Label label3;   
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter CloneDatasheetDesignTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CloneDatasheetDesign));
    }
}
