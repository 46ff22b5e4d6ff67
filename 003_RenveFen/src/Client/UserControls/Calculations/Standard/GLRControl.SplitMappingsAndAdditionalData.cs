/*
 * Handles toolbar actions of the GL reconciliation grid control and supplies its calculation
 * settings to the base class. Toggling the deferred tax split asks for confirmation, sends the
 * inverted checkbox state to the server, flips the checkbox only once that call returns, and then
 * reloads the control. The additional-data action reads the journal and item objects stored on the
 * current grid row, opens a JSON schema editor on the matching data, posts the edited JSON to the
 * server, and writes it back into the row's object.
 */
using DevExpress.XtraBars;
using DevExpress.XtraDialogs;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.JsonSchemaEditors;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using static RenveFen.Client.Helpers.Utils;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            // A plain click only opens the button's drop-down list of choices.
            btnAddNew.ShowDropDown();
        }

        private void ctbSplitDeferredTaxMappings_Click(object sender, EventArgs e)
        {
            // Answering No leaves the setting and mappings untouched, and the server is not
            // contacted.
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Changing the deferred tax split on the GL Recon, will unmap any deferred tax items that are currently mapped.  Are you sure you want to continue?",
                                           "Split deferred tax mappings...",
                                           MessageBoxButtons.YesNo,
                                           MessageBoxIcon.Question) == DialogResult.No)
                return;

            try
            {
                // NewValue is the negation of the current checkbox state, so an unchecked box
                // sends true.
                ServerPostCall<bool>("GLR/SetSplitDeferredTaxMappings", new Dictionary<string, object> { { "GLRHeaderID", ThisGLR.ID },
                                                                                                         { "NewValue", !ctbSplitDeferredTaxMappings.Checked },
                                                                                                         { "LockInfo", LockInfo }});
                // Flipped only after the call returns, so a request that throws, caught below,
                // leaves the checkbox showing the old state.
                ctbSplitDeferredTaxMappings.Checked = !ctbSplitDeferredTaxMappings.Checked;

                // Reloads the control after the server-side change.
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void tsbAdditionalData_Click(object sender, EventArgs e)
        {
            // The grid row's Tag holds a Row whose LocalData carries both the journal and the item
            // object for that line.
            Row r = dgvGLR.CurrentRow.Tag as Row;
            GLRJournalInfo glrJournal = r.LocalData["GLRJournalInfo"] as GLRJournalInfo;
            GLRInfo glrItem = r.LocalData["GLRInfo"] as GLRInfo;

            // A populated journal takes precedence; the item is edited only when the journal is
            // not populated, and nothing happens if neither is.
            if (glrJournal.IsPopulated)
            {
                // The Debit flag picks both the schema key and which of the two data fields is
                // edited.
                var schema = glrJournal.Debit ? "journalsDebit"
                                              : "journalsCredit";

                var data = glrJournal.Debit ? glrJournal.AdditionalDataDebit
                                            : glrJournal.AdditionalDataCredit;

                var result = JsonSchemaEditor.ShowInputDialog(_schemas[schema], data);

                if (result.Cancelled)
                    return;

                // The server takes a Credit flag, so Debit is inverted here; a debit journal sends
                // Credit false.
                ServerPostCall<bool>("GLR/UpdateGLRJournalAdditionalData", new Dictionary<string, object> { { "GLRJournalID", glrJournal.ID },
                                                                                                            { "NewValue", result.JsonData },
                                                                                                            { "Credit", glrJournal.Debit == false} });
                // The local copy changes only after the post returns, keeping the row in step with
                // what was sent.
                if (glrJournal.Debit)
                    glrJournal.AdditionalDataDebit = result.JsonData;
                else
                    glrJournal.AdditionalDataCredit = result.JsonData;
            }
            else if (glrItem.IsPopulated)
            {
                // Items use the single accounts schema and their one AdditionalData field.
                var result = JsonSchemaEditor.ShowInputDialog(_schemas["accounts"], glrItem.AdditionalData);

                if (result.Cancelled)
                    return;

                ServerPostCall<bool>("GLR/UpdateGLRItemAdditionalData", new Dictionary<string, object> { { "GLRItemID", glrItem.ID },
                                                                                                        { "NewValue", result.JsonData } });
                glrItem.AdditionalData = result.JsonData;
            }
        }

        /// <summary>
        /// These overrides expose this control's current options, selected calculation type and
        /// trial balance availability to the base class.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions() => ThisCalcOptions;

        public override CalculationSelection GetCalculationTypeSelection() => CurrentCalculationType;

        public override bool HasTrialBalance() => ThisCalcOptions.TBAvailable;

        protected override void Dispose(bool disposing)
        {
            // The component container is released only on explicit disposal, not on the finalizer
            // path where disposing is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
