using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using System;

namespace RenveFen.Client.Helpers.PropertyForms
{
    partial class CountryEditorForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            using(Log.WithLevel(LoggerAdapter.Level.Debug).Trace())
                try
                {
                    var resources = new System.ComponentModel.ComponentResourceManager(typeof(CountryEditorForm));
                    this.btnCancel = new Button();
                    this.btnOK = new Button();
                    this.txtFilter = new TextBox();
                    this.label1 = new Label();
                    this.lvCountryCodes = new ListView();
                    this.colName = new ColumnHeader();
                    this.SuspendLayout();
                    // 
                    // btnCancel
                    // 
                    this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                    this.btnCancel.DialogResult = DialogResult.Cancel;
                    this.btnCancel.Location = new System.Drawing.Point(387, 54);
                    this.btnCancel.Name = "btnCancel";
                    this.btnCancel.Size = new System.Drawing.Size(93, 23);
                    this.btnCancel.TabIndex = 4;
                    this.btnCancel.Text = "C&ancel";
                    this.btnCancel.UseVisualStyleBackColor = true;
                    this.btnCancel.Click += this.btnCancel_Click;
                    // 
                    // btnOK
                    // 
                    this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                    this.btnOK.Location = new System.Drawing.Point(387, 25);
                    this.btnOK.Name = "btnOK";
                    this.btnOK.Size = new System.Drawing.Size(93, 23);
                    this.btnOK.TabIndex = 3;
                    this.btnOK.Text = "&OK";
                    this.btnOK.UseVisualStyleBackColor = true;
                    this.btnOK.Click += this.btnOK_Click;
                    // 
                    // txtFilter
                    // 
                    this.txtFilter.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                    this.txtFilter.Location = new System.Drawing.Point(12, 25);
                    this.txtFilter.Name = "txtFilter";
                    this.txtFilter.Size = new System.Drawing.Size(369, 20);
                    this.txtFilter.TabIndex = 1;
                    this.txtFilter.KeyUp += this.txtFilter_KeyUp;
                    // 
                    // label1
                    // 
                    this.label1.AutoSize = true;
                    this.label1.Location = new System.Drawing.Point(12, 9);
                    this.label1.Name = "label1";
                    this.label1.Size = new System.Drawing.Size(35, 13);
                    this.label1.TabIndex = 0;
                    this.label1.Text = "Filter :";
                    // 
                    // lvCountryCodes
                    // 
                    this.lvCountryCodes.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
                    this.lvCountryCodes.Columns.AddRange(new ColumnHeader[] {
            this.colName});
                    this.lvCountryCodes.FullRowSelect = true;
                    this.lvCountryCodes.GridLines = true;
                    this.lvCountryCodes.HeaderStyle = ColumnHeaderStyle.Nonclickable;
                    this.lvCountryCodes.HideSelection = false;
                    this.lvCountryCodes.Location = new System.Drawing.Point(12, 51);
                    this.lvCountryCodes.MultiSelect = false;
                    this.lvCountryCodes.Name = "lvCountryCodes";
                    this.lvCountryCodes.ShowGroups = false;
                    this.lvCountryCodes.ShowItemToolTips = true;
                    this.lvCountryCodes.Size = new System.Drawing.Size(369, 210);
                    this.lvCountryCodes.TabIndex = 2;
                    this.lvCountryCodes.UseCompatibleStateImageBehavior = false;
                    this.lvCountryCodes.View = View.Details;
                    this.lvCountryCodes.ItemActivate += this.lvCountryCodes_ItemActivate;
                    this.colName.Text = "Name";
                    this.colName.Width = 300;
                    // 
                    // CountryEditorForm
                    // 
                    this.AcceptButton = this.btnOK;
                    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                    this.AutoScaleMode = AutoScaleMode.Font;
                    this.CancelButton = this.btnCancel;
                    this.ClientSize = new System.Drawing.Size(492, 273);
                    this.Controls.Add(this.lvCountryCodes);
                    this.Controls.Add(this.label1);
                    this.Controls.Add(this.txtFilter);
                    this.Controls.Add(this.btnOK);
                    this.Controls.Add(this.btnCancel);
                    this.MaximizeBox = false;
                    this.MinimizeBox = false;
                    this.Name = "CountryEditorForm";
                    this.StartPosition = FormStartPosition.CenterParent;
                    this.Text = "Select Country";
                    this.Load += this.CountryEditorForm_Load;
                    this.ResumeLayout(false);
                    this.PerformLayout();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    throw;
                }
        }

        #endregion
        private Button btnCancel;
        private Button btnOK;
        private TextBox txtFilter;
        private Label label1;
        private ListView lvCountryCodes;
        private ColumnHeader colName;
    }
}
