/*
 * Shows a dialog that loads a tax period's documents from the server as XML, builds a 16x16 icon
 * for each file extension, and lists the documents by file name for the user to pick one. The load
 * handler fills LockInfo. LoadData sends LockInfo, the period, the calculation type and the roles
 * in the request, parses the reply into Document objects and fills the image list. PopulateList
 * turns each document into a list item that carries the Document in its Tag. DoSelect copies that
 * Tag into SelectedDocument.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using System.IO;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;
using RenveFen.Data.Extensions;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
    public class AccAttachmentSelector : SelectorBaseForm
    {
        /// <summary>
        /// Callers can set this but not read it; the load handler uses it as the lock's item ID.
        /// </summary>
        public int CurrentCompanyID { private get; set; }
        public int CurrentTaxPeriodID { private get; set; }
        public string CurrentCalculationType { get; set; }
        public Document SelectedDocument { get; private set; }

        /// <summary>
        /// Stays null until LoadData runs; PopulateList replaces null with an empty list.
        /// </summary>
        private List<Document> CurrentDocuments;

        public AccAttachmentSelector()
        {
            InitializeComponent();
        }

        private void AccAttachmentSelector_Load(object sender, EventArgs e)
        {
            try
            {
                // Marks the lock as a company lock for this screen, keyed by the current company.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "AccAttSel";
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override void LoadData()
        {
            XPathDocument doc = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Calculation/GetDocumentXML", new Dictionary<string, object>{ { "TaxPeriodID", CurrentTaxPeriodID },
                                                                                                                         { "CalculationType", CurrentCalculationType },
                                                                                                                         { "LockInfo", LockInfo },
                                                                                                                         { "Roles", Program.Roles } })));
            XPathNavigator nav = doc.CreateNavigator();
            // Each node matching "u/d/dl" becomes one Document.
            CurrentDocuments = XmlHelpers.ParseAndCreateListFromXML<Document>(nav, "u/d/dl");

            smallImageList.Images.Clear();
            // Files with no extension get "" from GetExtension and so use this blank icon.
            smallImageList.Images.Add(string.Empty, Properties.Resources.blank);
            smallImageList.Images.Add("exe", Properties.Resources.application);

            foreach (var doc1 in CurrentDocuments)
            {
                // Lowercasing makes "Report.PDF" and "x.pdf" share one ".pdf" icon entry.
                string ext = Path.GetExtension(doc1.FileName).ToLowerInvariant();

                if (!string.IsNullOrEmpty(ext) && !smallImageList.Images.ContainsKey(ext))
                {
                    // The temp subfolder is wiped and recreated each time a new extension is
                    // found, so leftover files never clash with the probe file.
                    string tmpPath = Path.GetTempPath() + @"RenveFen\";

                    if (Directory.Exists(tmpPath))
                    {
                        Directory.Delete(tmpPath, true);
                    }

                    Directory.CreateDirectory(tmpPath);

                    System.Drawing.Icon st = null;

                    try
                    {
                        string filePath = tmpPath + Path.GetFileName(doc1.FileName);
                        // Creates an empty file with the document's name so Windows returns the
                        // icon tied to its extension; DeleteOnClose removes the file when the
                        // stream closes.
                        using (var fs = File.Create(filePath, 8, FileOptions.DeleteOnClose))
                        {
                            st = System.Drawing.Icon.ExtractAssociatedIcon(filePath);
                        }
                    }
                    catch
                    {
                    }

                    // Any failure still adds the key with a blank image, so the extension is not
                    // probed again.
                    if (st != null)
                    {
                        smallImageList.Images.Add(ext, st);
                    }
                    else
                    {
                        smallImageList.Images.Add(ext, Properties.Resources.blank);
                    }
                }
            }

            base.LoadData();
        }

        protected override void PopulateList()
        {
            if (CurrentDocuments == null)
            {
                CurrentDocuments = new List<Document>();
            }

            lvItems.Items.Clear();

            foreach (Document doc in CurrentDocuments)
            {
                ListViewItem item = new ListViewItem
                {
                    Text = doc.FileName,
                    Tag = doc
                };

                // Not lowercased, but ImageList key lookup ignores case, so ".PDF" still finds the
                // ".pdf" icon.
                string ext = Path.GetExtension(doc.FileName);

                item.ImageKey = ext;

                lvItems.Items.Add(item);
            }

            base.PopulateList();
        }

        protected override void DoSelect()
        {
            // With nothing selected, SelectedDocument keeps its previous value, which starts as
            // null.
            if (lvItems.SelectedItems.Count > 0)
            {
                Document doc = (Document)lvItems.SelectedItems[0].Tag;

                SelectedDocument = doc;
            }
            base.DoSelect();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the image list and any other designer components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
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
            // AccAttachmentSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(442, 333);
            this.Name = "AccAttachmentSelector";
            this.Text = "Select Attachment";
            this.Load += new System.EventHandler(this.AccAttachmentSelector_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList smallImageList;
    }
}
