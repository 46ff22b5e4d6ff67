using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Client.Forms.Dialogs.General
{
    /// <summary>
    /// Adds a status change (history entry) to a controlled foreign company, or edits an existing one: the
    /// effective date (not before the parent period's start, and not on a date the provider disables), the reason,
    /// the ownership percentage and whether it qualifies as a CFC. OK saves it through CFC/AddOrUpdateCfcHistoryEntry.
    /// </summary>
    public class ChangeCfcStatus : XtraForm
    {
        private readonly int _cfcId;
        private readonly int _historyEntryId;
        private readonly CfcStatusChange cfcStatusChange;
        private readonly SimpleButton btnOk;
        private Action _showEntry;

        /// <summary>A new status change for the CFC.</summary>
        public ChangeCfcStatus(int cfcId, DateTime parentPeriodStartDate, ICalendarDisabledDateProvider disabledDateProvider)
        {
            _cfcId = cfcId;
            Text = "Change CFC Status";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 185);

            cfcStatusChange = new CfcStatusChange { Location = new Point(12, 12), Size = new Size(376, 132) };
            // The status control sets its own defaults when it loads, so the limits (and an edited entry's
            // values) are applied once the dialog is shown.
            Shown += (sender, e) =>
            {
                cfcStatusChange.MinimumDate = parentPeriodStartDate;
                cfcStatusChange.MaximumDate = DateTime.MaxValue.Date;
                cfcStatusChange.EffectiveDateDisabledDateProvider = disabledDateProvider;
                _showEntry?.Invoke();
                btnOk.Enabled = cfcStatusChange.IsValid;
            };
            btnOk = new SimpleButton { Text = "OK", Location = new Point(232, 150), Size = new Size(75, 26), Enabled = cfcStatusChange.IsValid };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 150), Size = new Size(75, 26) };
            cfcStatusChange.ValidStateChange += (sender, e) => btnOk.Enabled = cfcStatusChange.IsValid;
            Controls.AddRange(new Control[] { cfcStatusChange, btnOk, btnCancel });
            CancelButton = btnCancel;
        }

        /// <summary>Edits an existing status change.</summary>
        public ChangeCfcStatus(ControlledForeignCompanyHistoryEntry entry, DateTime parentPeriodStartDate, ICalendarDisabledDateProvider disabledDateProvider)
            : this(entry.ControlledForeignCompanyId, parentPeriodStartDate, disabledDateProvider)
        {
            _historyEntryId = entry.Id;
            _showEntry = () =>
            {
                cfcStatusChange.EffectiveDate = entry.ActionDate;
                cfcStatusChange.ReasonValue = (ControlledForeignCompanyHistory.EventEntry)entry.Action;
                cfcStatusChange.OwnershipPercentage = entry.OwnershipPercentage;
                cfcStatusChange.CfcQualifcation = entry.CfcQualification;
            };
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                var entry = new ControlledForeignCompanyHistoryEntry
                {
                    Id = _historyEntryId,
                    ControlledForeignCompanyId = _cfcId,
                    ActionDate = cfcStatusChange.EffectiveDate.Value,
                    Action = (int)cfcStatusChange.ReasonValue,
                    OwnershipPercentage = cfcStatusChange.OwnershipPercentage,
                    CfcQualification = cfcStatusChange.CfcQualifcation
                };
                Utils.ServerPostCall<string>("CFC/AddOrUpdateCfcHistoryEntry", new Dictionary<string, object>
                {
                    { "RequestData", entry },
                    { "LockInfo", Utils.CreateLockInfo(Guid.Empty, "CFC", _cfcId, "CfcHist") }
                });
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
