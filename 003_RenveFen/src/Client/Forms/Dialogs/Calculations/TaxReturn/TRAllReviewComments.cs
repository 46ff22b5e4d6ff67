using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

using XPath = System.Xml.XPath;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn
{
    /// <summary>
    /// TaxCalc Tax Return Review Comment Selector Window
    /// </summary>
    /// <seealso cref="RenveFen.Client.Forms.Base.SelectorBaseForm" />
    public class TRAllReviewComments : SelectorBaseForm
    {
        #region -- Private Fields ----------------------------------------------

        private int _CompanyID;
        private int _TRYearID;

        private List<CalcType> CalculationTypes;

        private Dictionary<string, List<object>> Items;
        private Dictionary<object, ReviewComment> ReviewComments;

        #endregion -- Private Fields -----------------------------------------

        #region -- Public Properties -------------------------------------------

        /// <summary>
        /// Gets or sets the identifier of the current company
        /// </summary>
        public int CurrentCompanyID { get => _CompanyID; set => _CompanyID = value; }

        /// <summary>
        /// Gets or sets the identifier of the current calculation
        /// </summary>
        public int CurrentTRYearID { get => _TRYearID; set => _TRYearID = value; }

        #endregion -- Public Properties ------------------------------------

        #region -- Constructors -------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="TRAllReviewComments" /> class.
        /// </summary>
        public TRAllReviewComments()
        {
            InitializeComponent();
        }

        #endregion -- Constructors ------------------------------------------

        #region -- Event Handlers -----------------------------------------------

        #region Form / Control

        /// <summary>
        /// Handles the Load event of the TRAllReviewComments control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TRAllReviewComments_Load(object sender, EventArgs e)
        {
            try
            {
                // The lock is taken on the company, not on the return, with its own screen name;
                // LoadData sends this LockInfo to the server.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = Convert.ToInt64(this.CurrentCompanyID);
                LockInfo.Screen = "TRAllRevCmt";
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        #endregion Form / Control

        #endregion -- Event Handlers ---------------------------------------

        #region -- Private / Protected Methods ----------------------------------

        /// <summary>
        /// Refreshes the specified form.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Object information.</param>
        /// <remarks>
        /// This is necessary in the case of record changes by other users. In this case the corresponding message is Pushed to all clients and it invokes
        /// Refresh on any Forms that may be affected by it.
        /// </remarks>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                bool canRefresh = false;
                base.RefreshForm(sender, e);
                if (e.Objects != null)
                {
                    // Determine whether the message is for us and dependingly call DoRefresh.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        // A message naming another window stops here, even when it carries a
                        // matching TRYearID.
                        if (e.Objects["Window"] != "TRReviewComment")
                            return;
                        // Ids are compared as strings, so the pushed value must match
                        // CurrentTRYearID.ToString() exactly; a message without a Window key never
                        // refreshes.
                        if (e.Objects["TRYearID"] == CurrentTRYearID.ToString())
                            canRefresh = true;
                    }
                }
                if (canRefresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Encapsulates the loading of data routine.
        /// </summary>
        /// <remarks>
        /// This is intended to be invoked on a background thread.  As such, any instance of controls should be adequately protected.
        /// </remarks>
        protected override void LoadData()
        {
            // The server answer is read as XML; LockInfo and Program.Roles go with the request, so
            // LockInfo must already be set by the Load handler before this runs.
            XPath.XPathDocument doc = new XPath.XPathDocument(new StringReader(Utils.ServerPostCall<string>("TRCalculation/GetAllReviewCommentXML", new Dictionary<string, object> { { "TRYearID", CurrentTRYearID }, { "LockInfo", LockInfo }, { "Roles", Program.Roles } })));
            XPath.XPathNavigator navigator = doc.CreateNavigator();

            // The collections are rebuilt from scratch on each load, so a refresh never mixes old
            // and new entries.
            CalculationTypes = new List<CalcType>();
            Items = new Dictionary<string, List<object>>();
            ReviewComments = new Dictionary<object, ReviewComment>();

            CalcType type = new CalcType();
            // Calculation types sit under u/d/ctl; each one becomes a list group, and its element
            // name is taken from a throwaway CalcType instance rather than written out.
            foreach (XPath.XPathNavigator typeRow in navigator.Select("u/d/ctl/" + ((XmlObject)type).XmlElementName))
            {
                type = XmlHelpers.CreateFromXML<CalcType>(typeRow);
                CalculationTypes.Add(type);
                // Keyed by type.Value, so two types with the same Value share one entry and the
                // later one replaces the earlier item list.
                Items[type.Value] = new List<object>();

                CalculationGroup group = new CalculationGroup();
                CalculationItem item;
                // Every child element of a type is either a calculation group or a calculation
                // item; anything whose name is not the group element name is parsed as an item.
                foreach (XPath.XPathNavigator row in typeRow.SelectChildren(XPath.XPathNodeType.Element))
                {
                    if (row.Name == ((XmlObject)group).XmlElementName)
                    {
                        group = XmlHelpers.CreateFromXML<CalculationGroup>(row);
                        Items[type.Value].Add(group);
                        // The comment is keyed by the group or item object itself, so PopulateList
                        // must look it up with the same instance that was added to Items.
                        ReviewComments[group] = XmlHelpers.ParseAndCreateFromXML<ReviewComment>(row, null);
                    }
                    else
                    {
                        item = XmlHelpers.CreateFromXML<CalculationItem>(row);
                        Items[type.Value].Add(item);
                        ReviewComments[item] = XmlHelpers.ParseAndCreateFromXML<ReviewComment>(row, null);
                    }
                }
            }

            // Called last so the base class works with the freshly built collections.
            base.LoadData();
        }

        /// <summary>
        /// Populates the list.  This requires grouping by Calculation Type.
        /// </summary>
        protected override void PopulateList()
        {
            // Begin/EndUpdate wrap the whole rebuild so the grouped list is drawn once instead of
            // once per added row.
            lvItems.BeginUpdate();
            lvItems.Groups.Clear();
            lvItems.Items.Clear();

            ListViewGroup group;
            ListViewItem item;
            CalculationGroup gp;
            CalculationItem it;
            foreach (CalcType type in CalculationTypes)
            {
                // The CalcType is kept on the group so DoSelect can read the type value of the
                // chosen row.
                group = new ListViewGroup(type.Description) { Tag = type };
                lvItems.Groups.Add(group);
                foreach (var itm in Items[type.Value])
                {
                    // Rows are created in the order the server sent them; the designer turns
                    // sorting off so groups and rows keep that order.
                    item = new ListViewItem(group);
                    gp = itm as CalculationGroup;
                    if (gp != null)
                    {
                        item.Text = gp.Name; ReviewComment cmt = ReviewComments[gp];
                        item.Tag = cmt;
                        // A closed comment leaves the Open column blank; any other shows "Open".
                        item.SubItems.Add(cmt.IsClosed ? string.Empty : "Open");
                    }
                    else
                    {
                        it = (CalculationItem)itm;
                        item.Text = it.Name; ReviewComment cmt = ReviewComments[it];
                        item.Tag = cmt;
                        item.SubItems.Add(cmt.IsClosed ? string.Empty : "Open");
                    }
                    lvItems.Items.Add(item);
                }

            }

            lvItems.EndUpdate();

            // The base step runs after the list is fully rebuilt.
            base.PopulateList();
        }

        /// <summary>
        /// Call this method to do the selection.
        /// </summary>
        protected override void DoSelect()
        {
            // Nothing happens when no row is selected or the row has no comment attached.
            if (this.lvItems.SelectedItems.Count > 0)
            {
                if (this.lvItems.SelectedItems[0].Tag != null)
                {
                    ReviewComment rc = (ReviewComment)this.lvItems.SelectedItems[0].Tag;
                    // The group tag is always a CalcType here because every row is created inside
                    // one of the typed groups.
                    CalcType type = (CalcType)this.lvItems.SelectedItems[0].Group.Tag;
                    // Both group and item ids are passed on as read from the comment; which one is
                    // set depends on whether the row came from a group or an item.
                    Program.MainTCForm.ShowTRReviewComments(this, this.CurrentCompanyID, this.CurrentTRYearID, type.Value, rc.CalculationGroupID, rc.CalculationItemID);
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c>
        /// to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion -- Private / Protected Methods --------------------------

        #region -- Windows Generated Code ---------------------------------------

        [SuppressMessage("Style", "IDE1006:Naming Styles")]
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.colOpen = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvItems
            // 
            this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colOpen});
            this.lvItems.ShowGroups = true;
            this.lvItems.Size = new System.Drawing.Size(328, 345);
            this.lvItems.Sorting = System.Windows.Forms.SortOrder.None;
            // 
            // lblListTitle
            // 
            this.lblListTitle.Size = new System.Drawing.Size(70, 13);
            this.lblListTitle.Text = "Calculations :";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(265, 376);
            this.btnCancel.Text = "Close";
            // 
            // btnSelect
            // 
            this.btnSelect.Enabled = false;
            this.btnSelect.Location = new System.Drawing.Point(184, 376);
            this.btnSelect.Visible = false;
            // 
            // colName
            // 
            this.colName.Text = "Item";
            // 
            // colOpen
            // 
            this.colOpen.Text = "Open";
            // 
            // TRAllReviewComments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(352, 411);
            this.MinimumSize = new System.Drawing.Size(360, 400);
            this.Name = "TRAllReviewComments";
            this.Text = "All Review Comments";
            this.Load += new System.EventHandler(this.TRAllReviewComments_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ColumnHeader colOpen;

        #endregion -- Windows Generated Code -------------------------------
    }
}
