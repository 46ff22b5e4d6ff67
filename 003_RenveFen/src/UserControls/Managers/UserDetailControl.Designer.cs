namespace RenveFen.UserControls.Managers
{
    using System;
    using System.Collections.Generic;
    using Data;
    using Data.Grid;
    using Data.JsonSchemas;
    using DevExpress.XtraEditors;
    using Helpers;
    using Helpers.GridView;
    using Helpers.PropertyEditor;
    using Newtonsoft.Json;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using Helpers.Events;
    using RenveFen.UserControls.Base;
    using RenveFen.UserControls.JsonSchemaEditors;
    using Utilities;
    using Utilities.Xml;
    using System.ComponentModel;

    partial class UserDetailControl
    {
        #region Instance Attributes

        private IContainer components = null;
        private ToolStrip tsMain;
        private ToolStripButton btnSave;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnDeactivate;
        private GroupBox groupBox3;
        private ComboBox ddlSearchRoles;
        private Label label4;
        private TextBox txtSearch;
        private Label label1;
        private SplitContainer splitContainer1;
        private OneClickEditSpanningDataGridView dgvMain;
        private PropertyGrid pgMain;
        private ToolStripButton toolStripButton1;
        private Button btnNewSearch;
        private Button btnCopyToClipboard;

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(UserDetailControl));
            this.tsMain = new ToolStrip();
            this.btnSave = new ToolStripButton();
            this.btnAddNew = new ToolStripButton();
            this.btnDelete = new ToolStripButton();
            this.toolStripButton1 = new ToolStripButton();
            this.pgMain = new PropertyGrid();
            this.dgvMain = new OneClickEditSpanningDataGridView();
            this.groupBox3 = new GroupBox();
            this.btnCopyToClipboard = new Button();
            this.btnNewSearch = new Button();
            this.ddlSearchRoles = new ComboBox();
            this.label4 = new Label();
            this.txtSearch = new TextBox();
            this.label1 = new Label();
            this.splitContainer1 = new SplitContainer();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new Size(20, 20);
            this.tsMain.Items.AddRange(new ToolStripItem[] {
            this.btnSave,
            this.btnAddNew,
            this.btnDelete,
            this.toolStripButton1});
            this.tsMain.Location = new Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new Size(999, 31);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnSave.Image = ((Image)(RenveFen.Properties.Resources.disk));
            this.btnSave.ImageTransparentColor = Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(29, 24);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = ((Image)(RenveFen.Properties.Resources.add));
            this.btnAddNew.ImageTransparentColor = Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new Size(29, 24);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new EventHandler(btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((Image)(RenveFen.Properties.Resources.delete));
            this.btnDelete.ImageTransparentColor = Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(29, 24);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new EventHandler(btnDelete_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new Size(196, 24);
            this.toolStripButton1.Text = "Customise additional data...";
            this.toolStripButton1.Visible = false;
            this.toolStripButton1.Click += new EventHandler(toolStripButton1_Click);
            // 
            // pgMain
            // 
            this.pgMain.Dock = DockStyle.Fill;
            this.pgMain.LineColor = SystemColors.ControlDark;
            this.pgMain.Location = new Point(0, 0);
            this.pgMain.Margin = new Padding(3, 4, 3, 4);
            this.pgMain.Name = "pgMain";
            this.pgMain.Size = new Size(301, 774);
            this.pgMain.TabIndex = 0;
            this.pgMain.PropertyValueChanged += new PropertyValueChangedEventHandler(this.pgMain_PropertyValueChanged);
            this.pgMain.Validating += new CancelEventHandler(this.pgMain_Validating);
            // 
            // dgvMain
            // 
            this.dgvMain.AddEditContextMenu = false;
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.Dock = DockStyle.Fill;
            this.dgvMain.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dgvMain.Location = new Point(0, 0);
            this.dgvMain.Margin = new Padding(3, 4, 3, 4);
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            this.dgvMain.RowHeadersWidth = 51;
            this.dgvMain.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvMain.Size = new Size(693, 774);
            this.dgvMain.TabIndex = 0;
            this.dgvMain.CellContentClick += new DataGridViewCellEventHandler(this.dgvMain_CellContentClick_1);
            this.dgvMain.SelectionChanged += new EventHandler(this.dgvMain_SelectionChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnCopyToClipboard);
            this.groupBox3.Controls.Add(this.btnNewSearch);
            this.groupBox3.Controls.Add(this.ddlSearchRoles);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.txtSearch);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Dock = DockStyle.Top;
            this.groupBox3.Location = new Point(0, 31);
            this.groupBox3.Margin = new Padding(3, 4, 3, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new Padding(3, 4, 3, 4);
            this.groupBox3.Size = new Size(999, 84);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnCopyToClipboard.Location = new Point(773, 43);
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new Size(174, 27);
            this.btnCopyToClipboard.TabIndex = 5;
            this.btnCopyToClipboard.Text = "Copy To Clipboard";
            this.btnCopyToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyToClipboard.Click += new EventHandler(CopyToClipboard_Click);
            // 
            // btnNewSearch
            // 
            this.btnNewSearch.Image = (Image)RenveFen.Properties.Resources.find;
            this.btnNewSearch.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnNewSearch.Location = new Point(593, 43);
            this.btnNewSearch.Name = "btnNewSearch";
            this.btnNewSearch.Size = new Size(174, 27);
            this.btnNewSearch.TabIndex = 4;
            this.btnNewSearch.Text = "Find";
            this.btnNewSearch.UseVisualStyleBackColor = true;
            this.btnNewSearch.Click += new EventHandler(btnSearch_Click);
            // 
            // ddlSearchRoles
            // 
            this.ddlSearchRoles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ddlSearchRoles.FormattingEnabled = true;
            this.ddlSearchRoles.Location = new Point(411, 43);
            this.ddlSearchRoles.Margin = new Padding(3, 4, 3, 4);
            this.ddlSearchRoles.Name = "ddlSearchRoles";
            this.ddlSearchRoles.Size = new Size(174, 25);
            this.ddlSearchRoles.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(407, 22);
            this.label4.Name = "label4";
            this.label4.Size = new Size(38, 19);
            this.label4.TabIndex = 2;
            this.label4.Text = "Role:";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new Point(7, 43);
            this.txtSearch.Margin = new Padding(3, 4, 3, 4);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new Size(396, 25);
            this.txtSearch.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(7, 22);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 19);
            this.label1.TabIndex = 0;
            this.label1.Text = "Search Text:";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 115);
            this.splitContainer1.Margin = new Padding(3, 4, 3, 4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgvMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pgMain);
            this.splitContainer1.Size = new Size(999, 774);
            this.splitContainer1.SplitterDistance = 693;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 3;
            // 
            // UserDetailControl
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.tsMain);
            this.Margin = new Padding(3, 12, 3, 12);
            this.Name = "UserDetailControl";
            this.Size = new Size(999, 889);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.splitContainer1, 0);

            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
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
