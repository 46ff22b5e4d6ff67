using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using JournalPushingHistory = RenveFen.Data.DataIntegration.JournalPushingHistory;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    /// <summary>
    /// Lists the journal pushes made with one journal pushing definition, newest first (when, by whom, whether
    /// it succeeded); the selected push shows what was sent and what the web service answered.
    /// </summary>
    public class JournalPushingViewHistoryForm : XtraForm
    {
        private readonly int _journalPushingDefinitionId;
        private readonly ListView lvHistory;
        private readonly MemoEdit memoPushed;
        private readonly MemoEdit memoResponse;

        public JournalPushingViewHistoryForm(int journalPushingDefinitionId)
        {
            _journalPushingDefinitionId = journalPushingDefinitionId;
            Text = "Journal Pushing History";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(900, 600);

            lvHistory = new ListView { Dock = DockStyle.Top, Height = 220, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            lvHistory.Columns.Add("Pushed", 160);
            lvHistory.Columns.Add("By", 200);
            lvHistory.Columns.Add("Result", 120);
            lvHistory.SelectedIndexChanged += lvHistory_SelectedIndexChanged;
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            memoPushed = new MemoEdit { Dock = DockStyle.Fill };
            memoPushed.Properties.ReadOnly = true;
            memoResponse = new MemoEdit { Dock = DockStyle.Fill };
            memoResponse.Properties.ReadOnly = true;
            split.Panel1.Controls.Add(memoPushed);
            split.Panel2.Controls.Add(memoResponse);
            Controls.Add(split);
            Controls.Add(lvHistory);
            Load += JournalPushingViewHistoryForm_Load;
        }

        private void JournalPushingViewHistoryForm_Load(object sender, EventArgs e)
        {
            try
            {
                var history = Utils.ServerPostCall<List<JournalPushingHistory>>("JournalPushing/RetrieveJournalPushingHistoryForJournalPushingDefinitionId",
                                  new Dictionary<string, object> { { "JournalPushingDefinitionId", _journalPushingDefinitionId } }) ?? new List<JournalPushingHistory>();
                lvHistory.Items.Clear();
                foreach (var push in history.OrderByDescending(h => h.PushedDate))
                {
                    lvHistory.Items.Add(new ListViewItem(new[]
                    {
                        push.PushedDate.ToLocalTime().ToString("g"),
                        push.PushedBy,
                        push.PushedSuccessfully ? "Succeeded" : "Failed"
                    }) { Tag = push });
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void lvHistory_SelectedIndexChanged(object sender, EventArgs e)
        {
            var push = lvHistory.SelectedItems.Count > 0 ? lvHistory.SelectedItems[0].Tag as JournalPushingHistory : null;
            memoPushed.Text = push == null ? string.Empty : "Sent:\r\n" + push.PushedData;
            memoResponse.Text = push == null ? string.Empty : "Response:\r\n" + push.ResponseData;
        }
    }
}
