namespace RenveFen.UserControls.Managers
{
    using System.ComponentModel;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    public partial class CompanyControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnSave;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnCurrencyHistory;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnBusinessActivities;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Helpers.GridView.OneClickEditSpanningDataGridView dgvMain;
        private System.Windows.Forms.PropertyGrid pgMain;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnRecalculate;
        private System.Windows.Forms.ToolStripComboBox toolStripGroupFilter;
        private System.Windows.Forms.ToolStripLabel groupFilterLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private ToolStripButton tsbContacts;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton tsbAddressBook;
        private ToolStripButton tsbDataProvider;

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

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompanyControl));
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.groupFilterLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripGroupFilter = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCurrencyHistory = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnBusinessActivities = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnRecalculate = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbDataProvider = new System.Windows.Forms.ToolStripButton();
            this.tsbContacts = new System.Windows.Forms.ToolStripButton();
            this.tsbAddressBook = new System.Windows.Forms.ToolStripButton();
            this.pgMain = new System.Windows.Forms.PropertyGrid();
            this.dgvMain = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupFilterLabel,
            this.toolStripGroupFilter,
            this.toolStripSeparator4,
            this.btnSave,
            this.btnAddNew,
            this.btnDelete,
            this.toolStripSeparator1,
            this.btnCurrencyHistory,
            this.toolStripSeparator2,
            this.btnBusinessActivities,
            this.toolStripSeparator3,
            this.btnRecalculate,
            this.toolStripSeparator5,
            this.tsbDataProvider,
            this.tsbContacts,
            this.tsbAddressBook});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1096, 27);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // groupFilterLabel
            // 
            this.groupFilterLabel.Name = "groupFilterLabel";
            this.groupFilterLabel.Size = new System.Drawing.Size(46, 24);
            this.groupFilterLabel.Text = "Group :";
            // 
            // toolStripGroupFilter
            // 
            this.toolStripGroupFilter.AutoSize = false;
            this.toolStripGroupFilter.Name = "toolStripGroupFilter";
            this.toolStripGroupFilter.Size = new System.Drawing.Size(215, 23);
            this.toolStripGroupFilter.Text = "All";
            this.toolStripGroupFilter.SelectedIndexChanged += new System.EventHandler(this.toolStripGroupFilter_SelectedIndexChanged);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 27);
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSave.Enabled = false;
            this.btnSave.Image = global::RenveFen.Properties.Resources.disk;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(24, 24);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(24, 24);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(24, 24);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // btnCurrencyHistory
            // 
            this.btnCurrencyHistory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnCurrencyHistory.Image = ((System.Drawing.Image)(resources.GetObject("btnCurrencyHistory.Image")));
            this.btnCurrencyHistory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCurrencyHistory.Name = "btnCurrencyHistory";
            this.btnCurrencyHistory.Size = new System.Drawing.Size(109, 24);
            this.btnCurrencyHistory.Text = "Currency History...";
            this.btnCurrencyHistory.Click += new System.EventHandler(this.btnCurrencyHistory_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 27);
            // 
            // btnBusinessActivities
            // 
            this.btnBusinessActivities.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnBusinessActivities.Image = ((System.Drawing.Image)(resources.GetObject("btnBusinessActivities.Image")));
            this.btnBusinessActivities.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBusinessActivities.Name = "btnBusinessActivities";
            this.btnBusinessActivities.Size = new System.Drawing.Size(116, 24);
            this.btnBusinessActivities.Text = "Business Activities...";
            this.btnBusinessActivities.Click += new System.EventHandler(this.btnBusinessActivities_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
            // 
            // btnRecalculate
            // 
            this.btnRecalculate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRecalculate.Image = ((System.Drawing.Image)(resources.GetObject("btnRecalculate.Image")));
            this.btnRecalculate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRecalculate.Name = "btnRecalculate";
            this.btnRecalculate.Size = new System.Drawing.Size(87, 24);
            this.btnRecalculate.Text = "Re-Calculate...";
            this.btnRecalculate.Click += new System.EventHandler(this.btnRecalculate_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 27);
            // 
            // tsbDataProvider
            // 
            this.tsbDataProvider.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbDataProvider.Image = ((System.Drawing.Image)(resources.GetObject("tsbDataProvider.Image")));
            this.tsbDataProvider.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDataProvider.Name = "tsbDataProvider";
            this.tsbDataProvider.Size = new System.Drawing.Size(125, 24);
            this.tsbDataProvider.Text = "DataProvider details...";
            this.tsbDataProvider.Visible = false;
            this.tsbDataProvider.Click += new System.EventHandler(this.tsbDataProvider_Click);
            // 
            // tsbContacts
            // 
            this.tsbContacts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbContacts.Image = ((System.Drawing.Image)(resources.GetObject("tsbContacts.Image")));
            this.tsbContacts.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbContacts.Name = "tsbContacts";
            this.tsbContacts.Size = new System.Drawing.Size(67, 24);
            this.tsbContacts.Text = "Contacts...";
            this.tsbContacts.ToolTipText = "Manage company contacts used for Carbon Tax functions";
            this.tsbContacts.Visible = false;
            this.tsbContacts.Click += new System.EventHandler(this.tsbContacts_Click);
            // 
            // tsbAddressBook
            // 
            this.tsbAddressBook.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbAddressBook.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddressBook.Image")));
            this.tsbAddressBook.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddressBook.Name = "tsbAddressBook";
            this.tsbAddressBook.Size = new System.Drawing.Size(92, 24);
            this.tsbAddressBook.Text = "Address Book...";
            this.tsbAddressBook.ToolTipText = "Manage company addresses used for Carbon Tax functions";
            this.tsbAddressBook.Visible = false;
            this.tsbAddressBook.Click += new System.EventHandler(this.tsbAddressBook_Click);
            // 
            // pgMain
            // 
            this.pgMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgMain.LineColor = System.Drawing.SystemColors.ControlDark;
            this.pgMain.Location = new System.Drawing.Point(0, 0);
            this.pgMain.Name = "pgMain";
            this.pgMain.Size = new System.Drawing.Size(450, 610);
            this.pgMain.TabIndex = 0;
            this.pgMain.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgMain_PropertyValueChanged);
            this.pgMain.Validating += new System.ComponentModel.CancelEventHandler(this.pgMain_Validating);
            // 
            // dgvMain
            // 
            this.dgvMain.AddEditContextMenu = false;
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMain.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvMain.Location = new System.Drawing.Point(0, 0);
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            this.dgvMain.RowHeadersWidth = 51;
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMain.Size = new System.Drawing.Size(642, 610);
            this.dgvMain.TabIndex = 0;
            this.dgvMain.SelectionChanged += new System.EventHandler(this.dgvMain_SelectionChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 27);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgvMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pgMain);
            this.splitContainer1.Size = new System.Drawing.Size(1096, 610);
            this.splitContainer1.SplitterDistance = 642;
            this.splitContainer1.TabIndex = 2;
            // 
            // CompanyControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.Name = "CompanyControl";
            this.Size = new System.Drawing.Size(1096, 637);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
