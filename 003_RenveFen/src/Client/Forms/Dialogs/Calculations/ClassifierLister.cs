/*
 * Shows a dialog that lists classifiers fetched from the server as XML and lets the user pick one.
 * LoadData chooses the request by CurrentClassifierTemplateID: -1 asks for the full list, and any
 * other value asks for the classifiers remaining for that template. The parsed result is kept in
 * Classifiers. PopulateList turns that list into rows showing name and code, tagging each row with
 * its Classifier. DoSelect copies the first selected row's tag into SelectedClassifier before
 * handing over to the base form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Classifier selector form.
    /// </summary>
    public class ClassifierLister : RenveFen.Client.Forms.Base.SelectorBaseForm
    {
        #region Private Members

        /// <summary>
        /// Set by LoadData from the "clsl" elements of the server reply and left unchanged when the
        /// reply is null or empty.
        /// </summary>
        private List<Classifier> Classifiers;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader colCode;

        #endregion

        #region Public Properties

        /// <summary>
        /// ClassifierTemplate filter to restrict list to the classifiers remaining for that template.
        /// </summary>
        public int CurrentClassifierTemplateID { private get; set; }

        /// <summary>
        /// Gets the selected classifier
        /// </summary>
        public Classifier SelectedClassifier { get; private set; }

        #endregion

        #region Ctor

        public ClassifierLister()
        {
            // Call designer generated code.
            InitializeComponent();

            // Initialization
            CurrentClassifierTemplateID = -1;
            // Puts the code column first and the name column second on screen, regardless of the
            // order the columns were added in.
            this.colCode.DisplayIndex = 0;
            this.colName.DisplayIndex = 1;
        }

        #endregion

        #region Protected Methods

        protected override void LoadData()
        {
            // -1 is the constructor's default and means no template filter, so the property must
            // be set before loading to get the filtered list.
            if (CurrentClassifierTemplateID == -1)
            {
                string xml = Utils.ServerPostCall<string>("Template/GetClassifierListXML", null);
                // A null or empty reply skips parsing and base.LoadData, so Classifiers keeps
                // whatever it held before.
                if(!String.IsNullOrEmpty(xml))
                {
                    var xstr = new System.IO.StringReader(xml);
                    var xdoc = new XPathDocument(xstr);

                    var nav = xdoc.CreateNavigator();

                    this.Classifiers = XmlHelpers.ParseAndCreateListFromXML<Classifier>(nav, "clsl");
                    base.LoadData();
                }
            }
            else
            {
                // Sends the template ID under the key "ClassifierTemplateID"; the reply is then
                // parsed exactly like the unfiltered one.
                string xml =
                    Utils.ServerPostCall<string>("Template/GetRemainingClassifierListXML",
                    new Dictionary<string, object> { { "ClassifierTemplateID" , this.CurrentClassifierTemplateID } });

                if (!String.IsNullOrEmpty(xml))
                {
                    var xstr = new System.IO.StringReader(xml);
                    var xdoc = new XPathDocument(xstr);

                    var nav = xdoc.CreateNavigator();

                    this.Classifiers = XmlHelpers.ParseAndCreateListFromXML<Classifier>(nav, "clsl");
                    base.LoadData();
                }
            }
        }

        protected override void PopulateList()
        {
            ListViewItem li;

            // Covers the case where no reply has filled the list yet, so the view is simply
            // cleared instead of failing on null.
            if (Classifiers == null)
                Classifiers = new List<Classifier>();

            // Populate listview
            this.lvItems.Items.Clear();
            foreach (Classifier p in Classifiers)
            {
                li = new ListViewItem();
                li.Text = p.Name;
                li.Tag = p;
                // The name is the row text and the code is the first sub-item, which appears under
                // the Code column.
                li.SubItems.Add(p.Code.ToString());
                this.lvItems.Items.Add(li);
            }
            base.PopulateList();
        }

        protected override void DoSelect()
        {
            // Only the first selected row is used. With nothing selected, SelectedClassifier keeps
            // its earlier value, null if nothing was chosen before, and base.DoSelect still runs.
            if (this.lvItems.SelectedItems.Count > 0)
            {
                Classifier p = (Classifier)this.lvItems.SelectedItems[0].Tag;
                this.SelectedClassifier = p;
            }

            // Base functionality follows
            base.DoSelect();
        }

        #endregion

        #region Event Handlers

        #region lvItems

        /// <summary>
        /// Enables the select button only while at least one row is selected; any exception is
        /// passed to the program's medium-severity handler rather than thrown.
        /// </summary>
        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Toggle visibility of buttons according to selection
                this.btnSelect.Enabled = (this.lvItems.SelectedItems.Count > 0);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not when called with
            // disposing false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.colCode = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvItems
            // 
            this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCode});
            this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
            // 
            // lblListTitle
            // 
            this.lblListTitle.Size = new System.Drawing.Size(59, 13);
            this.lblListTitle.Text = "Classifiers :";
            // 
            // colCode
            // 
            this.colCode.Text = "Code";
            this.colCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // ClassifierLister
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 411);
            this.Name = "ClassifierLister";
            this.Text = "Select Classifier";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
