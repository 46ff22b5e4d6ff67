using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    /// <summary>
    /// Picks the summary deferred tax item a new detail item of a group is linked to: the server lists the items
    /// of the matching summary group not yet linked from this group (DTC/GetLinkXML). After OK the caller reads
    /// ItemIDToLink.
    /// </summary>
    public class DTCLinkItem : XtraForm
    {
        private readonly ListBoxControl lbItems;

        public DTCLinkItem()
        {
            Text = "Link Item";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 380);

            lbItems = new ListBoxControl { Location = new Point(12, 12), Size = new Size(376, 316) };
            // Double-click runs the same check as OK, so double-clicking with nothing selected
            // shows the warning.
            lbItems.DoubleClick += btnOk_Click;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(232, 342), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 342), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lbItems, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Load += DTCLinkItem_Load;
        }

        public int CurrentCompanyID { get; set; }

        /// <summary>The calculation (calc header) the item is added to.</summary>
        public int CurrentCalculationID { get; set; }

        /// <summary>The group the new item is added to.</summary>
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Null until OK succeeds with a selection.
        /// </summary>
        public long? ItemIDToLink { get; private set; }

        /// <summary>The route that lists the linkable items.</summary>
        protected virtual string LinkXmlRoute => "DTC/GetLinkXML";

        /// <summary>
        /// Sent as the post parameters of LinkXmlRoute; derived dialogs may replace both.
        /// </summary>
        protected virtual Dictionary<string, object> LinkXmlParameters() => new Dictionary<string, object>
        {
            { "CalcHeaderID", CurrentCalculationID },
            { "CalculationGroupID", CalculationGroupID }
        };

        private void DTCLinkItem_Load(object sender, EventArgs e)
        {
            try
            {
                var xml = Utils.ServerPostCall<string>(LinkXmlRoute, LinkXmlParameters());
                // An empty or missing response is replaced by an empty "dtil" root, so the list
                // just stays empty instead of XPathDocument failing on empty text.
                var navigator = new XPathDocument(new StringReader(string.IsNullOrEmpty(xml) ? "<dtil/>" : xml)).CreateNavigator();
                // Cleared first so that a repeated load does not duplicate entries.
                lbItems.Items.Clear();
                foreach (var item in XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(navigator, "dtil"))
                    lbItems.Items.Add(new LinkChoice(item.ID, item.Name));
            }
            catch (Exception ex)
            {
                // Any failure in the call or the parsing is reported, and the dialog closes
                // without OK, leaving ItemIDToLink null.
                Program.HandleError(ex, Program.Severity.Medium);
                Close();
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!(lbItems.SelectedItem is LinkChoice choice))
            {
                XtraMessageBox.Show(this, "Please select the item to link to.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            ItemIDToLink = choice.ID;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// List entry that shows the item name through ToString and keeps the ID for OK to read
        /// back.
        /// </summary>
        private class LinkChoice
        {
            public LinkChoice(long id, string name)
            {
                ID = id;
                Name = name;
            }

            public long ID { get; }

            private string Name { get; }

            public override string ToString() => Name;
        }
    }
}
