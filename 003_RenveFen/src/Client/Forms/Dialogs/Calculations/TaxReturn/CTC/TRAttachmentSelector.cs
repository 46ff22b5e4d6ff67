/*
 * A dialog that lists the documents attached to a tax calculation and records the one the user
 * picks. LoadData posts the calculation ID, calculation type, lock info and roles to the server,
 * parses the returned XML into Document objects, and builds one small icon per distinct file
 * extension. PopulateList then shows one row per document, using the extension as the image key.
 * DoSelect reads the Document back from the chosen row's Tag into SelectedDocument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Properties;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.CTC
{
    public class TRAttachmentSelector : SelectorBaseForm
    {
        private List<Document> CurrentDocuments;
        private IContainer components;
        private System.Windows.Forms.ImageList smallImageList;

        /// <summary>
        /// Write-only from outside; it is used only as the lock's item ID.
        /// </summary>
        public int CurrentCompanyID { private get; set; }

        /// <summary>
        /// Sent to the server as the TRYearID parameter.
        /// </summary>
        public int CurrentCalculationID { private get; set; }

        /// <summary>
        /// The type of tax calculation the attachments are being retrived for. 
        /// </summary>
        public string CurrentCalculationType { get; set; }

        /// <summary>
        /// Stays null until DoSelect runs with a row selected.
        /// </summary>
        public Document SelectedDocument { get; private set; }

        public TRAttachmentSelector()
        {
            InitializeComponent();
        }

        private void TRAttachmentSelector_Load(object sender, EventArgs e)
        {
            try
            {
                // The lock is taken against the company, not against the individual calculation.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRAttSel";
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override void LoadData()
        {
            XPathDocument doc = new(new StringReader(Utils.ServerPostCall<string>("TRCalculation/GetDocumentXML", new Dictionary<string, object>() { ["TRYearID"] = CurrentCalculationID, ["CalculationType"] = CurrentCalculationType, ["LockInfo"] = LockInfo, ["Roles"] = Program.Roles })));
            XPathNavigator nav = doc.CreateNavigator();

            // Each node matching "u/d/dl" becomes one Document.
            CurrentDocuments = XmlHelpers.ParseAndCreateListFromXML<Document>(nav, "u/d/dl");

            smallImageList.Images.Clear();
            // The empty key gives documents without an extension an image, because
            // Path.GetExtension returns an empty string for them.
            smallImageList.Images.Add(string.Empty, Resources.blank);
            smallImageList.Images.Add("exe", Resources.application);

            foreach (Document document in CurrentDocuments)
            {
                // Lower-cased so that, within this loop, each extension gets only one image entry
                // whatever its case.
                string ext = Path.GetExtension(document.FileName).ToLowerInvariant();
                if (!string.IsNullOrEmpty(ext) && !smallImageList.Images.ContainsKey(ext))
                {
                    // The temp folder is deleted and recreated before each new extension is
                    // probed, so it holds at most the one probe file.
                    string path = Path.GetTempPath() + @"RenveFen\";
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                    Directory.CreateDirectory(path);

                    Icon ico = null;
                    try
                    {
                        string fullName = Path.GetFullPath(Path.Combine(path, Path.GetFileName(document.FileName)));
                        // The resolved path must stay inside the temp folder. A file name that
                        // resolves elsewhere is skipped and falls back to the blank image.
                        if (fullName.StartsWith(Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
                        {
                            using FileStream fs = File.Create(fullName, 8, FileOptions.DeleteOnClose);
                            // The zero-length file created above exists only while its stream is
                            // open. It lets the shell return the icon associated with that
                            // extension.
                            ico = Icon.ExtractAssociatedIcon(fullName);
                        }
                    }
                    catch
                    { }

                    // Any exception leaves ico null. The key is added either way, so later
                    // documents with the same extension skip the probe.
                    if (ico != null)
                    {
                        smallImageList.Images.Add(ext, ico);
                    }
                    else
                    {
                        smallImageList.Images.Add(ext, Resources.blank);
                    }
                }
            }

            base.LoadData();
        }

        protected override void PopulateList()
        {
            // This keeps the list empty rather than throwing if LoadData has not filled
            // CurrentDocuments.
            if (CurrentDocuments == null)
            {
                CurrentDocuments = new();
            }

            lvItems.Items.Clear();
            foreach (Document doc in CurrentDocuments)
            {
                string ext = Path.GetExtension(doc.FileName);
                // Tag holds the Document so that DoSelect can recover it from the selected row.
                System.Windows.Forms.ListViewItem listItem = new() { Text = doc.FileName, Tag = doc, ImageKey = ext };
                lvItems.Items.Add(listItem);
            }

            base.PopulateList();
        }

        protected override void DoSelect()
        {
            // With no row selected, SelectedDocument keeps its previous value.
            if (lvItems.SelectedItems.Count > 0)
            {
                Document doc = (Document)lvItems.SelectedItems[0].Tag;
                SelectedDocument = doc;
            }

            base.DoSelect();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns smallImageList, so disposing it also frees the icons.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.smallImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // lvItems
            // 
            this.lvItems.Size = new System.Drawing.Size(418, 267);
            this.lvItems.SmallImageList = this.smallImageList;
            // 
            // lblListTitle
            // 
            this.lblListTitle.Size = new System.Drawing.Size(67, 13);
            this.lblListTitle.Text = "Documents :";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(355, 298);
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(274, 298);
            // 
            // colName
            // 
            this.colName.Width = 410;
            // 
            // smallImageList
            // 
            this.smallImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.smallImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // TRAttachmentSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(442, 333);
            this.Name = "TRAttachmentSelector";
            this.Text = "Select Attachment";
            this.Load += new System.EventHandler(this.TRAttachmentSelector_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
