/*
 * A modal picker that fetches one company's groups from the server as XML and lists them by name.
 * When the user picks a group, SelectedGroup is set and the dialog returns OK. On load it first
 * fetches the names of the groups the current user may access, then fetches the group list that
 * SelectionType chooses. Groups missing from the access list show a warning when selected, and
 * they are greyed out and unselectable unless incomplete groups are allowed. Callers set
 * CurrentCompanyID, SelectionType and, for divisions, a period before showing the form, because
 * Load reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Newtonsoft.Json;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using static System.Windows.Forms.LinkLabel;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Group
{
    public class GroupSelector : AutoCloseBaseForm
    {
        /// <summary>
        /// Chooses which of three server endpoints LoadXML calls.
        /// </summary>
        public enum GroupSelectionType { All, DivisionsOnly, TaxPayersOnly }   // \ Used to define group type list

        /// <summary>
        /// The last value written through any of the four setters below wins; it is sent to the
        /// server only for DivisionsOnly.
        /// </summary>
        private DateTime _periodDate;
        /// <summary>
        /// The setter reads EndDate, so the value assigned must not be null.
        /// </summary>
        public TaxPeriod TaxPeriod
        {
            get { return null; }
            set { _periodDate = value.EndDate; }
        }
        public ProvTaxYear ProvTaxYear
        {
            get { return null; }
            set { _periodDate = value.EndDate; }
        }
        public TRYear TRYear
        {
            get { return null; }
            set { _periodDate = value.EndDate; }
        }

        [Obsolete]
        public DateTime PeriodDate
        {
            set { _periodDate = value; }
            get { return DateTime.MinValue; }
        }
        
        private int _currentCompanyID;
        /// <summary>
        /// The company whose groups are requested; it must be set before the form loads.
        /// </summary>
        public int CurrentCompanyID
        {
            get { return _currentCompanyID; }
            set { _currentCompanyID = value; }
        }
        /// <summary>
        /// A default-constructed enum is its zero member, so the selection type is All unless the
        /// caller changes it.
        /// </summary>
        public GroupSelectionType SelectionType = new GroupSelectionType();
        private Data.Group _selectedGroup;
        /// <summary>
        /// Filled by LoadXML and read by PopulateGroups, in that order.
        /// </summary>
        private List<Data.Group> ThisGroups;
        /// <summary>
        /// Compared with each item's text (the group's Name) through List.Contains, which is an
        /// exact, case-sensitive match.
        /// </summary>
        private List<string> UsersGroups = new List<string>();                      //\  List of group names that this user can access
        /// <summary>
        /// Stays null unless DoSelect runs, which also sets DialogResult to OK.
        /// </summary>
        public Data.Group SelectedGroup
        {
            get { return _selectedGroup; }
            private set { _selectedGroup = value; }
        }

        /// <summary>
        /// True by default; when false, groups outside UsersGroups are greyed out and cannot be
        /// chosen.
        /// </summary>
        private readonly bool _allowSelectionOfIncompleteGroups;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lvGroup;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.ColumnHeader GroupName;
        private DevExpress.XtraEditors.LabelControl lcWarning;
        private DevExpress.Utils.SvgImageCollection sicWarnings;

        /// <summary>
        /// Errors from InitializeComponent are reported instead of thrown, and the flag is still
        /// stored afterwards.
        /// </summary>
        public GroupSelector(bool allowSelectionOfIncompleteGroups = true)
        {
            try // Extended error handling of constructor.
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            _allowSelectionOfIncompleteGroups = allowSelectionOfIncompleteGroups;
        }
        /// <summary>
        /// The warning stays hidden until a selection needs it. Image index 1 is the "warning" icon
        /// in sicWarnings, replacing the default index 0 "error" icon when incomplete groups may
        /// still be picked.
        /// </summary>
        private void GroupSelector_Load(object sender, EventArgs e)
        {
            lcWarning.Visible = false;
            if (_allowSelectionOfIncompleteGroups)
            {
                lcWarning.ImageOptions.ImageIndex = 1;
            }
            try
            {
                LoadXML();
                PopulateGroups();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
                // A failed load closes the dialog without setting SelectedGroup.
                Close();
            }
        }
        /// <summary>
        /// Makes two server calls: one for the user's accessible group names, decoded as a JSON
        /// string array, and one for the group XML. The XML elements named "gl" are then handed to
        /// XmlHelpers to build the group list.
        /// </summary>
        private void LoadXML()
        {
            // User Accessible Groups
            string users = Utils.ServerPostCall<string>("Manager/GetGroupsAccessableToUser", new Dictionary<string, object>
            {
                {"UserID", Program.CurrentUser.ID}
            });
            UsersGroups = JsonConvert.DeserializeObject<List<string>>(users);

            // If SelectionType matched none of the cases, xml would stay empty and parsing would
            // throw, which Load reports before closing the form.
            string xml = string.Empty;

            switch (SelectionType)
            {
                case GroupSelectionType.All:
                    {
                        xml = Utils.ServerPostCall<string>("Group/GetCompanyGroupListXML", new Dictionary<string, object>
                        {
                            { "CompanyID", CurrentCompanyID }
                        });

                        break;
                    }
                case GroupSelectionType.DivisionsOnly:
                    {
                        xml = Utils.ServerPostCall<string>("Group/GetDivisionGroupListXML", new Dictionary<string, object>
                        {
                            { "CompanyID", CurrentCompanyID },
                            { "PeriodDate", _periodDate }
                        });
                        break;
                    }
                case GroupSelectionType.TaxPayersOnly:
                    {
                        xml = Utils.ServerPostCall<string>("Group/GetTaxPayerGroupListXML", new Dictionary<string, object>
                        {
                            { "CompanyID", CurrentCompanyID },
                        });
                        break;
                    }
            }

            // Load Tree
            XPathDocument doc;
            // With DTD processing prohibited, a document containing a DOCTYPE throws XmlException,
            // and no external resolver is used.
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                doc = new XPathDocument(reader);
            }
            XPathNavigator nav = doc.CreateNavigator();
            ThisGroups = XmlHelpers.ParseAndCreateListFromXML<Data.Group>(nav, "gl");
        }
        /// <summary>
        /// Rebuilds the list from ThisGroups. Each item's Tag holds its Group, so DoSelect can
        /// return the object itself rather than its name. Greying applies only when incomplete
        /// groups are disallowed; otherwise every item stays black.
        /// </summary>
        private void PopulateGroups()
        {
            ListViewItem Litem;
            lvGroup.Items.Clear();
            foreach (Data.Group Grp in ThisGroups)
            {
                Litem = new ListViewItem
                {
                    Text = Grp.Name,
                    Tag = Grp
                };
                Litem.ForeColor = Color.Black;
                //  Mark this item in grey if it is not a selectable group for this user (if incomplete groups are not allowed)
                if (!_allowSelectionOfIncompleteGroups && !UsersGroups.Contains(Litem.Text))
                {
                    Litem.ForeColor = Color.Gray;
                }
                lvGroup.Items.Add(Litem);
            }
            // Clearing the list leaves nothing selected, so Select starts disabled until
            // SelectedIndexChanged re-enables it.
            btnSelect.Enabled = false;
        }
        /// <summary>
        /// MultiSelect is off, so index 0 is the only selection. The method does nothing when
        /// nothing is selected.
        /// </summary>
        private void DoSelect()
        {
            Data.Group Grp;
            if (lvGroup.SelectedItems.Count > 0)
            {
                Grp = (Data.Group)lvGroup.SelectedItems[0].Tag;
                SelectedGroup = Grp;
                // The result is set before Close so a caller of ShowDialog sees OK and can read
                // SelectedGroup.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        private void btnSelect_Click(object sender, EventArgs e)
        {
            try
            {
                DoSelect();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Resets both controls, then re-evaluates the current selection. For example, if the user
        /// lacks access to the chosen group, the warning appears. Select then stays enabled when
        /// incomplete groups are allowed and is disabled when they are not.
        /// </summary>
        private void lvGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            lcWarning.Visible = false;
            btnSelect.Enabled = false;
            try
            {
                if (lvGroup.SelectedItems.Count > 0)
                {
                    btnSelect.Enabled = true;
                    ListViewItem Item = lvGroup.SelectedItems[0];
                    if (!UsersGroups.Contains(Item.Text)) // Indicate user has insufficient access
                    {
                        lcWarning.Visible = true;
                        if (!_allowSelectionOfIncompleteGroups)
                        {
                            //  Disable select if incomplete groups are not allowed
                            btnSelect.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        /// <summary>
        /// Activation bypasses btnSelect.Enabled, so it repeats the access check the Select
        /// button applies before reaching DoSelect.
        /// </summary>
        private void lvGroup_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                if (lvGroup.SelectedItems.Count > 0
                    && (_allowSelectionOfIncompleteGroups || UsersGroups.Contains(lvGroup.SelectedItems[0].Text)))
                {
                    DoSelect();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// components owns sicWarnings, so disposing it also releases the warning images.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hides the base form's InitializeComponent with new. It wires the Load, click, selection
        /// and activation handlers that drive the dialog. Sorting is ascending, so names show
        /// alphabetically whatever order the server returns. Cancel carries DialogResult.Cancel and
        /// is the form's CancelButton, so Esc closes with Cancel.
        /// </summary>
        [SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "<Pending>")]
        [SuppressMessage("ReSharper", "SuggestVarOrType_SimpleTypes")]
        private new void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager Resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupSelector));
            lvGroup = new System.Windows.Forms.ListView();
            GroupName = new System.Windows.Forms.ColumnHeader();
            label1 = new System.Windows.Forms.Label();
            btnCancel = new System.Windows.Forms.Button();
            btnSelect = new System.Windows.Forms.Button();
            lcWarning = new DevExpress.XtraEditors.LabelControl();
            sicWarnings = new DevExpress.Utils.SvgImageCollection(components);
            ((System.ComponentModel.ISupportInitialize)(sicWarnings)).BeginInit();
            SuspendLayout();
            // 
            // lvGroup
            // 
            lvGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            lvGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { GroupName });
            lvGroup.FullRowSelect = true;
            lvGroup.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            lvGroup.HideSelection = false;
            lvGroup.Location = new System.Drawing.Point(12, 25);
            lvGroup.MultiSelect = false;
            lvGroup.Name = "lvGroup";
            lvGroup.ShowGroups = false;
            lvGroup.Size = new System.Drawing.Size(543, 483);
            lvGroup.Sorting = System.Windows.Forms.SortOrder.Ascending;
            lvGroup.TabIndex = 1;
            lvGroup.UseCompatibleStateImageBehavior = false;
            lvGroup.View = System.Windows.Forms.View.Details;
            lvGroup.ItemActivate += lvGroup_ItemActivate;
            lvGroup.SelectedIndexChanged += lvGroup_SelectedIndexChanged;
            // 
            // GroupName
            // 
            GroupName.Text = "Name";
            GroupName.Width = 378;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(51, 13);
            label1.TabIndex = 0;
            label1.Text = "Groups :";
            // 
            // btnCancel
            // 
            btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(480, 515);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnSelect
            // 
            btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            btnSelect.Location = new System.Drawing.Point(399, 515);
            btnSelect.Name = "btnSelect";
            btnSelect.Size = new System.Drawing.Size(75, 23);
            btnSelect.TabIndex = 2;
            btnSelect.Text = "&Select";
            btnSelect.UseVisualStyleBackColor = true;
            btnSelect.Click += btnSelect_Click;
            // 
            // lcWarning
            // 
            lcWarning.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            lcWarning.Appearance.Options.UseFont = true;
            lcWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            lcWarning.ImageOptions.Alignment = System.Drawing.ContentAlignment.MiddleLeft;
            lcWarning.ImageOptions.ImageIndex = 0;
            lcWarning.ImageOptions.Images = sicWarnings;
            lcWarning.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            lcWarning.IndentBetweenImageAndText = 5;
            lcWarning.Location = new System.Drawing.Point(12, 517);
            lcWarning.Name = "lcWarning";
            lcWarning.Size = new System.Drawing.Size(375, 20);
            lcWarning.TabIndex = 5;
            lcWarning.Text = "You do not have access to all the companies/divisions of this group";
            // 
            // sicWarnings
            // 
            sicWarnings.Add("error", "image://svgimages/icon builder/security_warningcircled1.svg");
            sicWarnings.Add("warning", "image://svgimages/status/warning.svg");
            // 
            // GroupSelector
            // 
            AcceptButton = btnSelect;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(567, 549);
            Controls.Add(lcWarning);
            Controls.Add(btnSelect);
            Controls.Add(btnCancel);
            Controls.Add(label1);
            Controls.Add(lvGroup);
            IconOptions.Icon = ((System.Drawing.Icon)(Resources.GetObject("GroupSelector.IconOptions.Icon")));
            MaximizeBox = false;
            MinimumSize = new System.Drawing.Size(503, 579);
            Name = "GroupSelector";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Select Group";
            Load += GroupSelector_Load;
            ((System.ComponentModel.ISupportInitialize)(sicWarnings)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
