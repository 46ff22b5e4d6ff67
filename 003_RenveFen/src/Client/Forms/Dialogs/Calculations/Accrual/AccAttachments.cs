/*
 * Shows the documents attached to one calculation item and lets the user open one, upload a new
 * file, link an already stored document or remove a link, all through server calls. Loading fills
 * in the lock details and a window identity, then DoRefresh runs LoadLists and then PopulateItems.
 * LoadLists fetches the item's XML, reads the options and document list back from LocalData,
 * builds one icon per file extension, and sets the toolbar buttons in Workflow. Each change is
 * posted to the server and is followed by Program.DoRefresh(Identity) and a full reload of this
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Xml;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
    public class AccAttachments : GridBaseForm
    {
        private GeneralCalcOptions ThisCalcOptions;
        private List<DocumentItem> ThisDocumentItems;
        /// <summary>
        /// Null means "take the value from the server options": Workflow fills it on its first run
        /// and never changes it afterwards, so later refreshes keep the first value.
        /// </summary>
        private Nullable<bool> Editable;
        private IContainer components;
        private Button btnClose;
        private OpenFileDialog ofd;
        private ImageList smallImageList;
        private Panel pMain;
        private ListView lvDocuments;
        private ColumnHeader chName;
        private ToolStrip tsMain;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnAddExisting;

        /// <summary>
        /// These context values must be set before the form loads, because the Load handler and
        /// every server call read them.
        /// </summary>
        public int CurrentCompanyID { get; set; }
        public int CurrentTaxPeriodID { get; set; }
        public string CurrentCalculationType { get; set; }
        public int CurrentCalculationGroupID { get; set; }
        public Nullable<long> CurrentCalculationItemID { get; set; }


        /// <summary>
        /// Passing null defers the edit decision to ThisCalcOptions.Editable; passing true or false
        /// overrides it.
        /// </summary>
        public AccAttachments(Nullable<bool> editable = null)
        {
            InitializeComponent();

            this.Editable = editable;
        }

        private void AccAttachments_Load(object sender, EventArgs e)
        {
            try
            {
                // The lock details are set before DoRefresh because LoadLists sends LockInfo with
                // its request.
                this.LockInfo.CalculationType = "Company";
                this.LockInfo.ItemID = CurrentCompanyID;
                this.LockInfo.Screen = "AccAtt";

                _identity = new Dictionary<string, string>() {
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    { "Window", "AccAttachments" }
                };

                DoRefresh();

            }
            catch (Exception ex) { Program.HandleError(ex); }
        }

        public override void DoRefresh()
        {
            // The order matters: PopulateItems needs ThisDocumentItems and the extension image
            // keys, and LoadLists builds both.
            base.DoRefresh();

            LoadLists();
            PopulateItems();
        }

        /// <summary>
        /// Adds the "CalcOptions" and "DocumentItems" keys that LoadLists reads from LocalData and
        /// casts.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var retVal = base.ProcessUpdateLocalData(data);

            // With no XML, only the base entries are returned, so neither key is added.
            if (data == null) return retVal;

            retVal["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            retVal["DocumentItems"] = XmlHelpers.ParseAndCreateListFromXML<DocumentItem>(data, "dil");

            return retVal;
        }

        private void LoadLists()
        {
            ParseReceivedXML(Utils.ServerPostCall<string>("Calculation/GetItemDocumentXML", new Dictionary<string, dynamic> {
                { "TaxPeriodID", CurrentTaxPeriodID },
                { "CalculationType", CurrentCalculationType },
                { "CalculationGroupID", CurrentCalculationGroupID },
                { "CalculationItemID", CurrentCalculationItemID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            }));

            // Copies the lock ID into LockInfo so the add, link and remove calls carry it.
            this.LockInfo.LockID = ThisLock.ID;

            this.ThisCalcOptions = (GeneralCalcOptions)this.LocalData["CalcOptions"];
            this.ThisDocumentItems = (List<DocumentItem>)this.LocalData["DocumentItems"];

            // We need to get the icons for the files
            smallImageList.Images.Clear();

            // Add the generic file
            smallImageList.Images.Add(string.Empty, Properties.Resources.blank);

            smallImageList.Images.Add("exe", Properties.Resources.application);

            // Each distinct extension, lower-cased, gets one icon. For example, "Report.PDF" adds
            // key ".pdf" and a later "memo.pdf" is skipped. Files without an extension add nothing
            // here.
            foreach (var DocumentItem in ThisDocumentItems)
            {
                // We need to make sure this file exists in the temporary file system to extract the icon

                var ext = Path.GetExtension(DocumentItem.FileName).ToLowerInvariant();

                // Is this a full fledged extension?
                if (!string.IsNullOrEmpty(ext) && !smallImageList.Images.ContainsKey(ext))
                {
                    // The folder is deleted with all its contents and created again for every new
                    // extension, so nothing from earlier runs stays in it.
                    var tempFolder = Path.GetTempPath() + @"RenveFen\";

                    if (Directory.Exists(tempFolder))
                        Directory.Delete(tempFolder, true);

                    Directory.CreateDirectory(tempFolder);

                    Icon icon = null;

                    // An empty file with the document's name is created only so the shell can
                    // report its associated icon. DeleteOnClose removes it when the stream is
                    // disposed. A name rejected by CombineInFolder, or any other failure, lands in
                    // the empty catch.
                    try
                    {
                        var fname = CombineInFolder(tempFolder, DocumentItem.FileName);

                        // Create and delete the file
                        using (File.Create(fname, 8, FileOptions.DeleteOnClose))
                            icon = Icon.ExtractAssociatedIcon(fname);  // Extract the icon
                    }
                    catch
                    {
                        // ignored
                    }

                    // A failed extraction still stores the blank image under the extension, so
                    // every new non-empty extension gets a key.
                    if (icon != null)
                        smallImageList.Images.Add(ext, icon);
                    else
                        smallImageList.Images.Add(ext, Properties.Resources.blank);
                }
            }

            Workflow();
        }

        /// <summary>
        /// Every call first hides all three buttons. They reappear only when Editable is true and
        /// Program.Roles holds one of the four role names checked below. Visible is separate from
        /// Enabled: the delete button is still enabled by selection.
        /// </summary>
        private void Workflow()
        {
            // Determine editable
            btnAddNew.Visible = false;
            btnAddExisting.Visible = false;
            btnDelete.Visible = false;

            lvDocuments.Enabled = true;

            // This resolves Editable exactly once, which lets lvDocuments_ItemSelectionChanged
            // read Editable.Value without a null check.
            if (!Editable.HasValue)
                Editable = ThisCalcOptions.Editable;

            if (Editable.Value)
            {
                if (Program.Roles.Contains("Preparer (Capture Only)"))
                {
                    btnAddNew.Visible = true;
                    btnAddExisting.Visible = true;
                    btnDelete.Visible = true;
                }

                if (Program.Roles.Contains("Reviewer"))
                {
                    btnAddNew.Visible = true;
                    btnAddExisting.Visible = true;
                    btnDelete.Visible = true;
                }

                if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
                {
                    btnAddNew.Visible = true;
                    btnAddExisting.Visible = true;
                    btnDelete.Visible = true;
                }

                lvDocuments.Enabled = true;
            }
        }

        /// <summary>
        /// Each row keeps its DocumentItem in Tag, which the delete and open handlers cast back.
        /// The extension is not lower-cased here, while the keys built in LoadLists are.
        /// </summary>
        private void PopulateItems()
        {
            lvDocuments.Items.Clear();

            foreach (var DocumentItem in ThisDocumentItems)
            {
                var item = new ListViewItem
                {
                    Text = DocumentItem.FileName,
                    Tag = DocumentItem,
                };

                var fileKey = Path.GetExtension(DocumentItem.FileName);

                item.ImageKey = fileKey;

                lvDocuments.Items.Add(item);
            }

            // Clearing the list drops the selection, so delete is disabled until a row is picked
            // again.
            btnDelete.Enabled = false;
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                var result = ofd.ShowDialog(this);

                // If the dialog is cancelled or no file is chosen, the upload is skipped, but the
                // form still reloads below.
                if (!string.IsNullOrEmpty(ofd.FileName) && result != DialogResult.Cancel)
                {
                    var fileinfo = new FileInfo(ofd.FileName);

                    var thisDocument = FileUtils.SplitFile(ofd.FileName.RealAllBytesFileCanBeOpen());

                    // Only the bare file name is sent, without its folder.
                    var FileName = fileinfo.Name;

                    Utils.ServerPostCall<string>("Calculation/AddDocumentAndItem", new Dictionary<string, dynamic> {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "CalculationType", CurrentCalculationType },
                        { "CalculationGroupID", CurrentCalculationGroupID },
                        { "CalculationItemID", CurrentCalculationItemID },
                        { "FileName", FileName },
                        { "Document", thisDocument },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(Identity);
                }

                DoRefresh();
            }
            catch (Exception ex) { Program.HandleError(ex); }
        }

        /// <summary>
        /// The delete button is enabled only while a row is selected, which is what makes
        /// SelectedItems[0] available here.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Delete selected attachment?", "Delete Attachment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                var item = (DocumentItem)lvDocuments.SelectedItems[0].Tag;

                // The link is removed by the DocumentItem's own ID, not by its DocumentID.
                Utils.ServerPostCall<string>("Calculation/RemoveDocumentFromItem", new Dictionary<string, dynamic> {
                { "CalculationType", CurrentCalculationType },
                { "CalcDocumentItemID", item.ID },
                { "LockInfo", LockInfo }
            });

                Program.DoRefresh(Identity);
                DoRefresh();
            }
            catch (Exception ex) { Program.HandleError(ex); }
        }

        private void btnAddExisting_Click(object sender, EventArgs e)
        {
            try
            {
                // The selector gets the company, period and type so it can offer documents from
                // that scope. Its SelectedDocument ID is then linked to the current item.
                var dialog = new AccAttachmentSelector
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID,
                    CurrentCalculationType = CurrentCalculationType
                };

                if (dialog.ShowDialog(this) != DialogResult.OK) return;

                Utils.ServerPostCall<string>("Calculation/AddDocumentToItem", new Dictionary<string, dynamic> {
                { "TaxPeriodID", CurrentTaxPeriodID },
                { "CalculationType", CurrentCalculationType },
                { "CalculationGroupID", CurrentCalculationGroupID },
                { "CalculationItemID", CurrentCalculationItemID },
                { "CalcDocumentID", dialog.SelectedDocument.ID },
                { "LockInfo", LockInfo }
            });

                Program.DoRefresh(Identity);
                DoRefresh();
            }
            catch (Exception ex) { Program.HandleError(ex); }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Downloads the document by DocumentID, joins the returned string array into bytes and
        /// writes them into the system temp folder under the stored file name. A file of the same
        /// name is overwritten. Process.Start then opens it with the shell's default program for
        /// its extension.
        /// </summary>
        private void lvDocuments_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                var thisDocumentItem = (DocumentItem)lvDocuments.SelectedItems[0].Tag;

                var thisDocument = FileUtils.JoinFile(Utils.ServerPostCall<string[]>("Calculation/GetDocument", new Dictionary<string, dynamic> {
                { "CalcDocumentID", thisDocumentItem.DocumentID }
            }));

                var filePath = Path.GetTempPath();

                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                var fullFilePath = CombineInFolder(filePath, thisDocumentItem.FileName);

                File.WriteAllBytes(fullFilePath, thisDocument);

                System.Diagnostics.Process.Start(fullFilePath);
            }
            catch (Exception ex) { Program.HandleError(ex); }
        }

        /// <summary>
        /// Returns the full path of fileName inside folder, or throws. With folder
        /// "C:\Temp\RenveFen" and name "a.pdf", the result is "C:\Temp\RenveFen\a.pdf". The name
        /// "..\b.pdf" resolves to "C:\Temp\b.pdf" and fails the prefix test, and a rooted name such
        /// as "D:\x" fails the same way.
        /// </summary>
        private static string CombineInFolder(string folder, string fileName)
        {
            // A trailing separator is appended so that the prefix test matches whole folder names.
            // Without it, "C:\Temp\RenveFen" would also accept a path in "C:\Temp\RenveFen2".
            var basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));

            // The length test rejects names that resolve to the folder itself, such as an empty
            // name or ".". The case-insensitive match follows Windows path rules.
            if (fullPath.Length <= basePath.Length || !fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The file name '" + fileName + "' is not valid.");

            return fullPath;
        }

        /// <summary>
        /// Delete is enabled only when something is selected and the resolved Editable flag is
        /// true.
        /// </summary>
        private void lvDocuments_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (lvDocuments.SelectedIndices.Count > 0)
                    btnDelete.Enabled = this.Editable.Value;
                else
                    btnDelete.Enabled = false;
            }
            catch (Exception ex) { Program.HandleError(ex); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// btnClose is both AcceptButton and CancelButton and returns DialogResult.OK, so Enter,
        /// Esc and the button all close the form the same way. The list uses smallImageList, which
        /// LoadLists clears and rebuilds with extension keys.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(AccAttachments));
            this.smallImageList = new System.Windows.Forms.ImageList(components);
            this.btnClose = new Button();
            this.ofd = new OpenFileDialog();
            this.pMain = new System.Windows.Forms.Panel();
            this.lvDocuments = new System.Windows.Forms.ListView();
            this.chName = (System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader());
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnAddNew = (System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton());
            this.btnDelete = (System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton());
            this.btnAddExisting = (System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton());
            this.pMain.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // smallImageList
            // 
            this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
            this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.smallImageList.Images.SetKeyName(0, "icon-excel.gif");
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(357, 300);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ofd
            // 
            this.ofd.RestoreDirectory = true;
            this.ofd.SupportMultiDottedExtensions = true;
            // 
            // pMain
            // 
            this.pMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pMain.Controls.Add(this.lvDocuments);
            this.pMain.Controls.Add(this.tsMain);
            this.pMain.Location = new System.Drawing.Point(12, 12);
            this.pMain.Name = "pMain";
            this.pMain.Size = new System.Drawing.Size(420, 282);
            this.pMain.TabIndex = 0;
            // 
            // lvDocuments
            // 
            this.lvDocuments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName});
            this.lvDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDocuments.Location = new System.Drawing.Point(0, 25);
            this.lvDocuments.Name = "lvDocuments";
            this.lvDocuments.Size = new System.Drawing.Size(420, 257);
            this.lvDocuments.SmallImageList = this.smallImageList;
            this.lvDocuments.TabIndex = 1;
            this.lvDocuments.UseCompatibleStateImageBehavior = false;
            this.lvDocuments.View = System.Windows.Forms.View.Details;
            this.lvDocuments.ItemActivate += lvDocuments_ItemActivate;
            this.lvDocuments.ItemSelectionChanged += lvDocuments_ItemSelectionChanged;
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 360;
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddNew,
            this.btnDelete,
            this.btnAddExisting});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(420, 25);
            this.tsMain.TabIndex = 0;
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAddExisting
            // 
            this.btnAddExisting.Image = Properties.Resources.add;
            this.btnAddExisting.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddExisting.Name = "btnAddExisting";
            this.btnAddExisting.Size = new System.Drawing.Size(86, 22);
            this.btnAddExisting.Text = "Add Existing";
            this.btnAddExisting.Click += new System.EventHandler(this.btnAddExisting_Click);
            // 
            // CTCAttachments
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(444, 335);
            this.Controls.Add(this.pMain);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CTCAttachments";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calculation Attachments";
            this.Load += new EventHandler(AccAttachments_Load);
            this.pMain.ResumeLayout(false);
            this.pMain.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
