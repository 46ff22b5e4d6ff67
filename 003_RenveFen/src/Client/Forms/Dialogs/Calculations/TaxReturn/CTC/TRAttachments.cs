/*
 * Shows the documents attached to one calculation item of a tax return year, and lets the user add
 * a new file, link an existing document, delete an attachment or open one. On load, DoRefresh runs
 * LoadLists, which fetches XML from the server, reads options and items from LocalData, builds an
 * icon per file extension and calls Workflow to set the toolbar, and then PopulateItems fills the
 * list. Each change posts to a TRCalculation endpoint with LockInfo, passes Identity to
 * Program.DoRefresh and then reloads the window. RefreshForm reloads only for broadcasts that
 * carry the same TRYearID.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Extensions;
using Xml = RenveFen.Utilities.Xml;
using System.Xml.XPath;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.CTC
{
    /// <summary>
    /// A grid-based dialog whose five Current* properties must be set by the caller before it is
    /// shown, because Load and every server call read them.
    /// </summary>
    public class TRAttachments : GridBaseForm
    {
        /// <summary>
        /// Used only to tag the lock in Load and passed on to the attachment selector; the server
        /// calls themselves send the calculation values.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                return _CurrentCompanyID;
            }
            set
            {
                _CurrentCompanyID = value;
            }
        }

        public int CurrentCalculationID
        {
            get
            {
                return _CurrentCalculationID;
            }
            set
            {
                _CurrentCalculationID = value;
            }
        }

        public string CurrentCalculationType
        {
            get
            {
                return _CurrentCalculationType;
            }
            set
            {
                _CurrentCalculationType = value;
            }
        }

        public int CurrentCalculationGroupID
        {
            get
            {
                return _CurrentCalculationGroupID;
            }
            set
            {
                _CurrentCalculationGroupID = value;
            }
        }

        public long? CurrentCalculationItemID
        {
            get
            {
                return _CurrentCalculationItemID;
            }
            set
            {
                _CurrentCalculationItemID = value;
            }
        }
        private int _CurrentCompanyID;
        private int _CurrentCalculationID;
        private string _CurrentCalculationType;
        private int _CurrentCalculationGroupID;
        private long? _CurrentCalculationItemID;

        /// <summary>
        /// Replaced on every LoadLists from LocalData; Workflow reads Editable from it, so it must
        /// be set before Workflow runs.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Server list that feeds both the icon keys in LoadLists and the rows in PopulateItems.
        /// </summary>
        private List<DocumentItem> ThisDocumentItems;
        /// <summary>
        /// Copied from the options in Workflow and read again by the selection handler, so the
        /// delete button follows the same rule after load.
        /// </summary>
        private Boolean Editable;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.OpenFileDialog ofd;
        private System.Windows.Forms.ImageList smallImageList;
        private System.Windows.Forms.Panel pMain;
        private System.Windows.Forms.ListView lvDocuments;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripButton btnAddExisting;

        public TRAttachments()
        {
            InitializeComponent();
        }

        private void TRAttachments_Load(object sender, EventArgs e)
        {
            try
            {
                // Lock details sent with every server call from this window: a company-level lock
                // on the "TRAtt" screen.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRAtt";

                // RefreshForm compares this TRYearID with incoming broadcasts to decide whether to
                // reload.
                _identity = new Dictionary<string, string>
                {
                    { "TRYearID", CurrentCalculationID.ToString() },
                    { "Window", "TRAttachments" }
                };

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool refresh = false;

                // Compares the id as a string: with CurrentCalculationID 42, only a TRYearID of
                // "42" reloads. Null Objects or a missing key skips the reload.
                if ((e.Objects != null) && (e.Objects.ContainsKey("TRYearID") && (e.Objects["TRYearID"] == CurrentCalculationID.ToString())))
                {
                    refresh = true;
                }

                if (refresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        public override void DoRefresh()
        {
            // Order matters: LoadLists sets ThisDocumentItems and the image list, which
            // PopulateItems then reads.
            base.DoRefresh();
            LoadLists();
            PopulateItems();
        }

        protected override Dictionary<string, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var result = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                // Both values are parsed from the same navigator; the list is read under the "dil"
                // name. With null data these keys are not added here.
                result["CalcOptions"] = Xml.XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
                result["DocumentItems"] = Xml.XmlHelpers.ParseAndCreateListFromXML<DocumentItem>(data, "dil");
            }

            return result;
        }

        private void LoadLists()
        {
            // The returned XML is handed to ParseReceivedXML; the lines below read ThisLock and
            // LocalData, so they rely on that call having filled them.
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("TRCalculation/GetItemDocumentXML", new Dictionary<string, object>
            {
                { "TRYearID", this.CurrentCalculationID },
                { "CalculationGroupID", this.CurrentCalculationGroupID },
                { "CalculationItemID", this.CurrentCalculationItemID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            }));

            // Stores the lock id so the later add, link and delete calls carry it in LockInfo.
            LockInfo.LockID = ThisLock.ID;

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisDocumentItems = (List<DocumentItem>)LocalData["DocumentItems"];

            // The image list is rebuilt on each load; the empty-string key gives a blank icon to
            // files with no extension, matching the empty key PopulateItems sets for them.
            smallImageList.Images.Clear();
            smallImageList.Images.Add(String.Empty, Resources.blank);
            smallImageList.Images.Add("exe", Resources.application);

            foreach (DocumentItem item in ThisDocumentItems)
            {
                // The key is the lowercased extension with its dot, so "Report.PDF" gives ".pdf";
                // each distinct extension is added once per load.
                String key = System.IO.Path.GetExtension(item.FileName).ToLowerInvariant();

                if (!String.IsNullOrEmpty(key) && (!smallImageList.Images.ContainsKey(key)))
                {
                    // The temp subfolder is deleted with its contents and recreated before probing
                    // each new extension.
                    String path = System.IO.Path.GetTempPath() + "RenveFen\\";

                    if (System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.Delete(path, true);
                    }

                    System.IO.Directory.CreateDirectory(path);

                    Icon iconForFile = null;

                    try
                    {
                        String fileName = path + System.IO.Path.GetFileName(item.FileName);

                        // Creates an empty file with DeleteOnClose, so it exists only inside this
                        // block; the icon is taken from the file while it exists.
                        using (System.IO.FileStream fs = System.IO.File.Create(fileName, 8, System.IO.FileOptions.DeleteOnClose))
                        {
                            iconForFile = System.Drawing.Icon.ExtractAssociatedIcon(fileName);
                        }
                    }
                    catch
                    { }

                    // Any error in the probe is swallowed, leaving null; the blank image is then
                    // stored under the key so the extension still has an entry.
                    if (iconForFile != null)
                    {
                        smallImageList.Images.Add(key, iconForFile);
                    }
                    else
                    {
                        smallImageList.Images.Add(key, Resources.blank);
                    }
                }
            }

            // Runs last, once ThisCalcOptions has been set from LocalData.
            Workflow();
        }

        private void Workflow()
        {
            // All toolbar buttons start hidden; they are shown only when the options are editable
            // and the user holds one of the roles checked below.
            btnAddNew.Visible = false;
            btnAddExisting.Visible = false;
            btnDelete.Visible = false;

            lvDocuments.Enabled = true;

            Editable = ThisCalcOptions.Editable;

            // When not editable the buttons stay hidden and the list stays enabled, so documents
            // can still be opened.
            if (Editable)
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

        private void PopulateItems()
        {
            // Rows are rebuilt from ThisDocumentItems; each row's Tag holds its DocumentItem,
            // which the delete and open handlers cast back.
            lvDocuments.Items.Clear();

            foreach (DocumentItem item in ThisDocumentItems)
            {
                String ext = System.IO.Path.GetExtension(item.FileName);

                // ImageKey is the extension exactly as in the file name, looked up against the
                // keys added in LoadLists.
                ListViewItem lvItem = new ListViewItem
                {
                    Text = item.FileName,
                    Tag = item,
                    ImageKey = ext
                };

                lvDocuments.Items.Add(lvItem);
            }

            // Clearing the list drops the selection, so delete stays disabled until a row is
            // selected again.
            btnDelete.Enabled = false;
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult result = ofd.ShowDialog(this);

                // Continues only when a file name is set and the dialog was not cancelled.
                if (!String.IsNullOrEmpty(ofd.FileName) && (result != DialogResult.Cancel))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(ofd.FileName);
                    // The file bytes are read and split by FileUtils.SplitFile into a string
                    // array, sent as the "Document" value.
                    String[] file = FileUtils.SplitFile(ofd.FileName.RealAllBytesFileCanBeOpen());
                    String name = fi.Name;

                    Helpers.Utils.ServerPostCall<String>("TRCalculation/AddDocumentAndItem", new Dictionary<string, object>
                    {
                        { "TRYearID", this.CurrentCalculationID },
                        { "CalculationType", this.CurrentCalculationType },
                        { "CalculationGroupID", this.CurrentCalculationGroupID },
                        { "CalculationItemID", this.CurrentCalculationItemID },
                        { "FileName", name },
                        { "Document", file },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(Identity);
                }

                // Runs even when the dialog was cancelled, so the window reloads from the server
                // either way.
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Answering No returns without a server call; Yes continues.
                if (XtraMessageBox.Show("Delete selected attachment?", "Delete Attachment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // Uses the first selected row; the button is only enabled while a row is selected.
                DocumentItem item = (DocumentItem)lvDocuments.SelectedItems[0].Tag;

                // Removes by the item's ID, whereas opening a file uses its DocumentID.
                Helpers.Utils.ServerPostCall<String>("TRCalculation/RemoveDocumentFromItem", new Dictionary<string, object>
                {
                    { "CalculationType", this.CurrentCalculationType },
                    { "TRDocumentItemID", item.ID },
                    { "LockInfo", LockInfo }
                });

                Program.DoRefresh(Identity);
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddExisting_Click(object sender, EventArgs e)
        {
            try
            {
                // The selector receives the same company, calculation id and type as this window.
                TRAttachmentSelector attachmentSelector = new TRAttachmentSelector
                {
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalculationID = this.CurrentCalculationID,
                    CurrentCalculationType = this.CurrentCalculationType
                };

                // Only an OK result posts the link, using the selector's SelectedDocument ID; any
                // other result changes nothing.
                if (attachmentSelector.ShowDialog(this) == DialogResult.OK)
                {
                    Helpers.Utils.ServerPostCall<String>("TRCalculation/AddDocumentToItem", new Dictionary<string, object>
                    {
                        { "TRYearID", this.CurrentCalculationID },
                        { "CalculationType", this.CurrentCalculationType },
                        { "CalculationGroupID", this.CurrentCalculationGroupID },
                        { "CalculationItemID", this.CurrentCalculationItemID },
                        { "TRDocumentID", attachmentSelector.SelectedDocument.ID },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(Identity);
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Wired to btnClose, which is also the form's Accept and Cancel button and has
        /// DialogResult OK.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void lvDocuments_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                DocumentItem item = (DocumentItem)lvDocuments.SelectedItems[0].Tag;
                // GetDocument returns a string array, which FileUtils.JoinFile turns back into
                // bytes.
                Byte[] file = FileUtils.JoinFile(Helpers.Utils.ServerPostCall<String[]>("TRCalculation/GetDocument", new Dictionary<string, object> { { "TRDocumentID", item.DocumentID } }));

                String path = System.IO.Path.GetTempPath();
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                // The file is written to the temp folder under its own name, replacing any
                // existing file there, and Process.Start opens it with the program the system
                // links to it.
                String fileName = System.IO.Path.Combine(path, System.IO.Path.GetFileName(item.FileName));

                System.IO.File.WriteAllBytes(fileName, file);
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void lvDocuments_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (lvDocuments.SelectedIndices.Count > 0)
                {
                    // A selection enables delete only when the options are editable; with no
                    // selection it is always disabled.
                    btnDelete.Enabled = Editable;
                }
                else
                {
                    btnDelete.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the image list created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every handler in this class, including Load, the toolbar
        /// clicks and both list events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TRAttachments));
            this.smallImageList = new System.Windows.Forms.ImageList(this.components);
            this.btnClose = new System.Windows.Forms.Button();
            this.ofd = new System.Windows.Forms.OpenFileDialog();
            this.pMain = new System.Windows.Forms.Panel();
            this.lvDocuments = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnAddExisting = new System.Windows.Forms.ToolStripButton();
            this.pMain.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();

            this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
            this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.smallImageList.Images.SetKeyName(0, "icon-excel.gif");

            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(357, 300);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnCancel_Click);

            this.ofd.RestoreDirectory = true;
            this.ofd.SupportMultiDottedExtensions = true;

            this.pMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pMain.Controls.Add(this.lvDocuments);
            this.pMain.Controls.Add(this.tsMain);
            this.pMain.Location = new System.Drawing.Point(12, 12);
            this.pMain.Name = "pMain";
            this.pMain.Size = new System.Drawing.Size(420, 282);
            this.pMain.TabIndex = 0;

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
            this.lvDocuments.ItemActivate += new System.EventHandler(this.lvDocuments_ItemActivate);
            this.lvDocuments.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvDocuments_ItemSelectionChanged);

            this.chName.Text = "Name";
            this.chName.Width = 360;

            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddNew,
            this.btnDelete,
            this.btnAddExisting});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(420, 25);
            this.tsMain.TabIndex = 0;

            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.@add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);

            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);

            this.btnAddExisting.Image = global::RenveFen.Client.Properties.Resources.@add;
            this.btnAddExisting.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddExisting.Name = "btnAddExisting";
            this.btnAddExisting.Size = new System.Drawing.Size(86, 22);
            this.btnAddExisting.Text = "Add Existing";
            this.btnAddExisting.Click += new System.EventHandler(this.btnAddExisting_Click);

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
            this.Name = "TRAttachments";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calculation Attachments";
            this.Load += new System.EventHandler(this.TRAttachments_Load);
            this.pMain.ResumeLayout(false);
            this.pMain.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
