/*
 * Lists, for one tax period, every calculation type with its groups and items and marks which
 * review comments are still open. LoadData makes one server call for XML and walks it into three
 * collections. PopulateList rebuilds the ListView from them in server order, storing each row's
 * review comment in its Tag. DoSelect passes that comment's group and item IDs to the main form.
 * RefreshForm reloads only when the refresh names the AccReviewComments window and its
 * CalculationID equals the current tax period ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
    public class AccAllReviewComments : SelectorBaseForm
    {
        [LogThisProperty(Level = LogLevel.Debug)]
        public int CurrentCompanyID
        {
            get;
            set;
        }

        [LogThisProperty(Level = LogLevel.Debug)]
        public int CurrentTaxPeriodID
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in XML order, which PopulateList uses as the order of the ListView groups.
        /// </summary>
        private List<CalcType> CalculationTypes;
        /// <summary>
        /// Maps a calculation type's Value to its children in XML order; each entry is either a
        /// CalculationGroup or a CalculationItem.
        /// </summary>
        private Dictionary<string, List<object>> Items;
        /// <summary>
        /// Keyed by the group or item object itself, so PopulateList must look up with the same
        /// instances that were stored in Items.
        /// </summary>
        private Dictionary<object,ReviewComment> ReviewComments;

        public AccAllReviewComments()
        {
            InitializeComponent();
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool reload = false;
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("Window"))
                    {
                        if (e.Objects["Window"] == nameof(AccReviewComments))
                        {
                            // The ID is compared as a string, so it must equal the integer's
                            // ToString form exactly, for example "42".
                            if (e.Objects["CalculationID"] == CurrentTaxPeriodID.ToString()) reload = true;
                        }
                    }
                }

                if (reload) DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        protected override void LoadData()
        {
            var xml = Utils.ServerPostCall<string>("Calculation/GetAllReviewCommentXML", new Dictionary<string, object>
            {
                {"TaxPeriodID", CurrentTaxPeriodID},
                {"Roles", Program.Roles}
            });

            var navigator = new XPathDocument(new StringReader(xml)).CreateNavigator();

            CalculationTypes = new List<CalcType>();
            Items = new Dictionary<string, List<object>>();
            ReviewComments = new Dictionary<object,ReviewComment>();

            // This instance only supplies XmlElementName for the XPath query; each loop pass
            // replaces it with the parsed type.
            CalcType calcType = new CalcType();
            foreach (XPathNavigator itemNode in navigator.Select("u/d/ctl/" + ((XmlObject)calcType).XmlElementName))
            {
                calcType = XmlHelpers.CreateFromXML<CalcType>(itemNode);
                CalculationTypes.Add(calcType);
                // A new list is assigned per type, so a repeated Value replaces the earlier type's
                // children while CalculationTypes still holds both entries.
                Items[calcType.Value] = new List<object>();

                var group = new CalculationGroup();
                foreach (XPathNavigator childNode in itemNode.SelectChildren(XPathNodeType.Element))
                {
                    // Any child element whose name is not the group element name is parsed as a
                    // CalculationItem.
                    if (childNode.Name == ((XmlObject)group).XmlElementName)
                    {
                        group = XmlHelpers.CreateFromXML<CalculationGroup>(childNode);
                        Items[calcType.Value].Add(group);
                        // The review comment is parsed from the same child node and keyed by the
                        // object just added to Items.
                        ReviewComments[group] = XmlHelpers.ParseAndCreateFromXML<ReviewComment>(childNode, null);
                    }
                    else
                    {
                        var item = XmlHelpers.CreateFromXML<CalculationItem>(childNode);
                        Items[calcType.Value].Add(item);
                        ReviewComments[item] = XmlHelpers.ParseAndCreateFromXML<ReviewComment>(childNode, null);
                    }
                }
            }
            base.LoadData();
        }

        protected override void PopulateList()
        {
            // The list is cleared and refilled inside BeginUpdate and EndUpdate so it is not
            // redrawn once per row.
            lvItems.BeginUpdate();
            lvItems.Groups.Clear();
            lvItems.Items.Clear();
            foreach (var calcType in CalculationTypes)
            {
                var group = new ListViewGroup(calcType.Description) { Tag = calcType };
                lvItems.Groups.Add(group);

                foreach (var item in Items[calcType.Value])
                {
                    var lvi = new ListViewItem(group);
                    var calcGroup = item as CalculationGroup;
                    if (calcGroup != null)
                    {
                        lvi.Text = calcGroup.Name;
                        var reviewComment = ReviewComments[calcGroup];
                        lvi.Tag = reviewComment;
                        // Groups and items fill the second column the same way: "Open" for an
                        // unclosed comment, blank for a closed one.
                        lvi.SubItems.Add(reviewComment.IsClosed ? string.Empty : "Open");
                    }
                    else
                    {
                        var calcItem = (CalculationItem)item;
                        lvi.Text = calcItem.Name;
                        var reviewComment = ReviewComments[calcItem];
                        lvi.Tag = reviewComment;
                        lvi.SubItems.Add(reviewComment.IsClosed ? string.Empty : "Open");
                    }
                    lvItems.Items.Add(lvi);
                }
            }
            lvItems.EndUpdate();

            base.PopulateList();
        }

        protected override void DoSelect()
        {
            if (lvItems.SelectedItems.Count > 0)
            {
                // Rows whose Tag holds no review comment are ignored.
                if (lvItems.SelectedItems[0].Tag != null)
                {
                    var comment = (ReviewComment)lvItems.SelectedItems[0].Tag;
                    // The row's ListViewGroup carries the CalcType set in PopulateList, which
                    // supplies the type Value passed on.
                    var calcType = (CalcType) lvItems.SelectedItems[0].Group.Tag;
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, calcType.Value, comment.CalculationGroupID, comment.CalculationItemID);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private ColumnHeader colOpen;

        private void InitializeComponent()
        {
            this.colOpen = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvItems
            // 
            this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colOpen });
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
            // AccAllReviewComments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(352, 411);
            this.MinimumSize = new System.Drawing.Size(360, 400);
            this.Name = "AccAllReviewComments";
            this.Text = "All Review Comments";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
