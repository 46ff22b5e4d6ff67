/*
 * A dialog that lets the user pick a company, then one of its workbooks, then a saved integration
 * definition, and copies that definition's column design into the definition handed to the
 * constructor. The three dropdowns cascade: each selection fetches the next list from the server
 * and keeps it in a field for later lookup by display text. Choosing a definition previews its
 * columns. The copy button rebuilds the target's columns, repoints its key, recon and
 * source-column links to the new copies, and closes with OK. Cancel closes with Cancel and leaves
 * the target untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.DataIntegration.Synchronization;
using RenveFen.Data.Enums;
using RenveFen.Helpers;

namespace RenveFen.Forms.Integration
{
    public class CloneDatasheetDesign : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Filled by BuildCompanyList; the same Company objects are the dropdown items.
        /// </summary>
        List<Company> ThisCompanies = null;
        int InitialWorkbookID;
        int InitialCompanyID;
        /// <summary>
        /// The target definition, changed in place by btnOK_Click, so the caller reads the result
        /// through its own reference.
        /// </summary>
        IntegrationDefinition CopyToDefinition;
        /// <summary>
        /// Maps workbook ID to name. The dropdown holds only names, so the ID is found again by
        /// name.
        /// </summary>
        Dictionary<int, string> WorkbookSavedList;
        /// <summary>
        /// All definitions of the selected workbook, including those of the other recon kind that
        /// the dropdown hides.
        /// </summary>
        List<IntegrationDefinition> DefinitionsSavedList;

        public CloneDatasheetDesign(int companyID, int workbookID, IntegrationDefinition definition)
        {
            InitializeComponent();
            InitialCompanyID = companyID;
            InitialWorkbookID = workbookID;
            CopyToDefinition = definition;
        }

        private void CloneDatasheetDesign_Load(object sender, EventArgs e)
        {
            // Recon targets get their own title. Only definitions of the same recon kind are
            // offered later.
            if (CopyToDefinition.IsReconSheet)
            {
                Text = "Copy An Existing Recon-Datasheet Design:";
            }

            BuildCompanyList();
        }
        private void BuildCompanyList()
        {
            CompanyDropdownList.Items.Clear();


            Dictionary<string, object> parms = null;
            // The server returns the company list as an XML string, which is read through an XPath
            // navigator and turned into Company objects by the shared XML helper.
            System.Xml.XPath.XPathDocument xmlDoc = new System.Xml.XPath.XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<String>("Company/GetCompanyListXML", parms)));
            System.Xml.XPath.XPathNavigator nav = xmlDoc.CreateNavigator();
            ThisCompanies = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<Data.Company>(nav, "cl");
            // Adding the objects, not strings, lets the selection handler cast SelectedItem
            // straight back to Company.
            CompanyDropdownList.Items.AddRange(ThisCompanies.ToArray());
        }

        private void CompanyDropdownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the items alone would leave stale text in the box, so the text is reset
            // too.
            WorkbookDropDown.Items.Clear();
            WorkbookDropDown.Text = "";

            var parms = new Dictionary<string, object>
            {
                { "CompanyID", (CompanyDropdownList.SelectedItem as Company).ID }
            };
            var watbooks = Utils.ServerPostCall<Dictionary<int, string>>("Workbook/GetAllWorkbooksForCompany", parms);
            WorkbookSavedList = watbooks;

            foreach (var kvp in watbooks)
            {
                WorkbookDropDown.Items.Add(kvp.Value);
            }
        }

        private void WorkbookDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            PreviousDefinitionsDropDown.Items.Clear();
            PreviousDefinitionsDropDown.Text = "";

            // Lookup by name: with duplicate names the first wins, and if nothing matches, the
            // default pair gives ID 0.
            var wkbk = WorkbookSavedList.FirstOrDefault(x => x.Value == WorkbookDropDown.Text);
            var watbookID = wkbk.Key;

            // The workbook ID is sent as the bare parameter, not wrapped in a dictionary like the
            // company call.
            var defs = Utils.ServerPostCall<List<IntegrationDefinition>>("DataIntegration/RetrieveIntegrationDefinitionsForWorkbook", watbookID);
            DefinitionsSavedList = defs;

            foreach (var x in defs)
            {
                // Only definitions whose recon flag matches the target are listed, so a recon
                // design never goes onto a plain sheet.
                if (CopyToDefinition.IsReconSheet == x.IsReconSheet)
                {
                    PreviousDefinitionsDropDown.Items.Add(x.SheetName);
                }
            }
        }

        private void PreviousDefinitionsDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Null when no sheet name matches, which makes BuildColumnsList leave the preview
            // empty.
            var currentDef = DefinitionsSavedList.FirstOrDefault(x => x.SheetName == PreviousDefinitionsDropDown.Text);

            BuildColumnsList(currentDef);
        }
        /// <summary>
        /// Adds one preview row per column: the name with markers and the type as a sub-item. For
        /// example, a key column "Amount" that is also the recon column shows as "Amount [Primary
        /// Key] (recon)".
        /// </summary>
        private void BuildColumnsList(IntegrationDefinition definition)
        {
            ColumnsListView.Items.Clear();
            if (definition != null)
            {
                foreach (IntegrationColumn col in definition.Columns)
                {
                    string stuff = col.Name;
                    if (definition.UniqueIdentifierIntegrationColumn.UniqueID == col.UniqueID)
                    {
                        stuff += " [Primary Key]";
                    }
                    if (definition.IsReconSheet)
                    {
                        // The recon column is recognised either by the ID in Settings or by the
                        // ReconColumn reference. The ?. stops a missing ReconColumn from throwing.
                        if (definition.Settings.ReconColumnID == col.UniqueID || definition.ReconColumn?.UniqueID == col.UniqueID)
                        {
                            stuff += " (recon)";
                        }
                    }

                    ColumnsListView.Items.Add(stuff).SubItems.Add(col.Type.ToString());
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The definition is found again by sheet name, so with duplicate names the first match
            // wins. If nothing is selected, nothing is copied.
            var currentDef = DefinitionsSavedList?.FirstOrDefault(x => x.SheetName == PreviousDefinitionsDropDown.Text);
            if (currentDef == null)
            {
                return;
            }

            // The target's old columns are dropped, so the copy replaces them instead of adding to
            // them.
            CopyToDefinition.Columns.Clear();

            CopyToDefinition.IsReconSheet = currentDef.IsReconSheet;

            string addr = "";
            // Settings are taken from the source only when the target has settings and is a recon
            // sheet. The target's own recon target address is saved first and written back
            // afterwards.
            if (CopyToDefinition.Settings != null)
            {
                if (CopyToDefinition.IsReconSheet)
                {
                    addr = CopyToDefinition.Settings.ReconTargetAddress;
                    CopyToDefinition.Settings = currentDef.Settings;
                    CopyToDefinition.Settings.ReconTargetAddress = addr;
                }
            }

            IntegrationColumn currentCol = null;

            // Maps each source column's UniqueID to its copy's UniqueID. A duplicate UniqueID in
            // the source would make Add throw.
            Dictionary<Guid, Guid> guidManagement = new Dictionary<Guid, Guid>();

            foreach (IntegrationColumn col in currentDef.Columns)
            {
                currentCol = new IntegrationColumn();
                col.CopyDefinitionTo(currentCol);

                CopyToDefinition.Columns.Add(currentCol);
                // The key reference is moved to the copy, so the target does not point at a column
                // object of the source.
                if (currentDef.UniqueIdentifierIntegrationColumn.UniqueID == col.UniqueID)
                {
                    CopyToDefinition.UniqueIdentifierIntegrationColumn = currentCol;
                }
                if (currentDef.IsReconSheet)
                {
                    if (currentDef.ReconColumn != null && currentDef.ReconColumn.UniqueID == col.UniqueID)
                    {
                        CopyToDefinition.ReconColumn = currentCol;
                    }
                }
                // The recon column ID in Settings is rewritten to the copy's ID, whatever the
                // recon flag.
                if (currentDef.Settings.ReconColumnID == col.UniqueID)
                {
                    CopyToDefinition.Settings.ReconColumnID = currentCol.UniqueID;
                }
                guidManagement.Add(col.UniqueID, currentCol.UniqueID);
            }

            // this is because the simple copy will copy the GUIDs of remap columns.
            foreach (IntegrationColumn currCol in currentDef.Columns)
            {
                // This runs as a second pass because a source column can come later in the list
                // than the column that uses it, so the map is only complete now. For example, if B
                // sources from A, B's copy still points at A, and the map turns that into A's
                // copy.
                if (currCol.SourceColumn != null)
                {
                    Guid newcolguid = guidManagement[currCol.UniqueID];
                    var col = CopyToDefinition.Columns.FirstOrDefault(x => x.UniqueID == newcolguid);
                    Guid remapID = guidManagement[col.SourceColumn.UniqueID];
                    var sourceCol = CopyToDefinition.Columns.FirstOrDefault(x => x.UniqueID == remapID);
                    col.SourceColumn = sourceCol;
                }
            }

            // OK tells the caller that the target now holds the copied design.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        /// 
        /// <remarks>
        /// This method releases any components created using the Windows Form Designer.</remarks>
        /// 
        /// <param name="disposing">Indicates whether the method call comes from Dispose or a finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires the selection handlers that drive the cascade.
        /// </summary>
        private void InitializeComponent()
        {
            CompanyDropdownList = new System.Windows.Forms.ComboBox();
            CompanyLabel = new System.Windows.Forms.Label();
            WorkbookDropDown = new System.Windows.Forms.ComboBox();
            WorkbookLabel = new System.Windows.Forms.Label();
            PreviousDefinitionsDropDown = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            btnOK = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            ColumnsListView = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            SuspendLayout();

            // 
            // CompanyDropdownList
            //
            CompanyDropdownList.DropDownWidth = 300;
            CompanyDropdownList.FormattingEnabled = true;
            CompanyDropdownList.Location = new System.Drawing.Point(121, 12);
            CompanyDropdownList.Name = "CompanyDropdownList";
            CompanyDropdownList.Size = new System.Drawing.Size(453, 21);
            CompanyDropdownList.TabIndex = 0;
            CompanyDropdownList.SelectedIndexChanged += CompanyDropdownList_SelectedIndexChanged;
            //
            // CompanyLabel
            //
            CompanyLabel.AutoSize = true;
            CompanyLabel.Location = new System.Drawing.Point(25, 15);
            CompanyLabel.Name = "CompanyLabel";
            CompanyLabel.Size = new System.Drawing.Size(54, 13);
            CompanyLabel.TabIndex = 1;
            CompanyLabel.Text = "Company:";

            //
            // WorkbookDropDown
            //
            WorkbookDropDown.DropDownWidth = 300;
            WorkbookDropDown.FormattingEnabled = true;
            WorkbookDropDown.Location = new System.Drawing.Point(121, 39);
            WorkbookDropDown.Name = "WorkbookDropDown";
            WorkbookDropDown.Size = new System.Drawing.Size(453, 21);
            WorkbookDropDown.TabIndex = 0;
            WorkbookDropDown.SelectedIndexChanged += WorkbookDropDown_SelectedIndexChanged;
            //
            // WorkbookLabel
            //
            WorkbookLabel.AutoSize = true;
            WorkbookLabel.Location = new System.Drawing.Point(25, 42);
            WorkbookLabel.Name = "WorkbookLabel";
            WorkbookLabel.Size = new System.Drawing.Size(60, 13);
            WorkbookLabel.TabIndex = 1;
            WorkbookLabel.Text = "Workbook:";

            //
            // PreviousDefinitionsDropDown
            //
            PreviousDefinitionsDropDown.DropDownWidth = 300;
            PreviousDefinitionsDropDown.FormattingEnabled = true;
            PreviousDefinitionsDropDown.Location = new System.Drawing.Point(121, 67);
            PreviousDefinitionsDropDown.Name = "PreviousDefinitionsDropDown";
            PreviousDefinitionsDropDown.Size = new System.Drawing.Size(453, 21);
            PreviousDefinitionsDropDown.TabIndex = 0;
            PreviousDefinitionsDropDown.SelectedIndexChanged += PreviousDefinitionsDropDown_SelectedIndexChanged;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(25, 70);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(90, 13);
            label1.TabIndex = 1;
            label1.Text = "Datasheet Name:";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(25, 99);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(54, 13);
            label2.TabIndex = 1;
            label2.Text = "Definition:";

            //
            // btnOK
            //
            btnOK.Location = new System.Drawing.Point(28, 527);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(113, 23);
            btnOK.TabIndex = 3;
            btnOK.Text = "Copy Definition";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // button2
            //
            button2.Location = new System.Drawing.Point(496, 527);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(75, 23);
            button2.TabIndex = 3;
            button2.Text = "Cancel";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // ColumnsListView
            // 
            ColumnsListView.Columns.AddRange(new ColumnHeader[] {
        columnHeader1,
        columnHeader2});
            ColumnsListView.GridLines = true;
            ColumnsListView.HideSelection = false;
            ColumnsListView.Location = new System.Drawing.Point(28, 115);
            ColumnsListView.MultiSelect = false;
            ColumnsListView.Name = "ColumnsListView";
            ColumnsListView.Size = new System.Drawing.Size(543, 406);
            ColumnsListView.TabIndex = 4;
            ColumnsListView.UseCompatibleStateImageBehavior = false;
            ColumnsListView.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Column";
            columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Type";
            columnHeader2.Width = 200;
            // 
            // CloneDatasheetDesign
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(597, 571);
            Controls.Add(ColumnsListView);
            Controls.Add(button2);
            Controls.Add(btnOK);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(WorkbookLabel);
            Controls.Add(PreviousDefinitionsDropDown);
            Controls.Add(CompanyLabel);
            Controls.Add(WorkbookDropDown);
            Controls.Add(CompanyDropdownList);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CloneDatasheetDesign";
            Text = "Copy An Existing Datasheet Design:";
            Load += CloneDatasheetDesign_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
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
    }
}
