/*
 * Handles three things for the GL recon control: toggling the deferred-tax split, editing
 * schema-driven additional data for the selected grid row, and disposal. The split toggle asks for
 * confirmation, posts the new setting with the control's lock info, and only then flips the
 * checkbox and reloads. The additional-data handler reads the selected row's local data and edits
 * either the journal entry or the account item through a JSON schema editor. Each accepted edit is
 * posted to the server and then copied onto the in-memory object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MoreLinq.Extensions;
using RenveFen.Tracer.Serilog;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.ValueStore;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Calculations.Standard;
using RenveFen.UserControls.Forms;
using System.Net.Http;
using System.Windows;
using DevExpress.XtraEditors;
using RenveFen.UserControls.Validations;
using SpreadsheetGear.Advanced.Cells;
using RenveFen.Logic.GLRecon;
using RenveFen.Utilities;
using System.ComponentModel.DataAnnotations;
using Enums.NET;
using RenveFen.Data.JsonSchemas;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Guid = System.Guid;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl 
    {
        #region 2543 enhancement handlers

        private void ctbSplitDeferredTaxMappings_Click(object sender, EventArgs e)
        {
            // The server call and the refresh run only after the user answers Yes; any other
            // answer leaves mappings and the checkbox untouched.
            if (XtraMessageBox.Show(
                "Changing the deferred tax split on the GL Recon, will unmap any deferred tax items that are currently mapped.  Are you sure you want to continue?",
                "Split deferred tax mappings...", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
            {
                try {
                    // The value sent is the opposite of the current checked state, so an unchecked
                    // box posts true.
                    Utils.ServerPostCall<bool>("GLR/SetSplitDeferredTaxMappings",
                        new Dictionary<string, object>
                        {
                            {"GLRHeaderID", ThisGLR.ID},
                            {"NewValue", ctbSplitDeferredTaxMappings.Checked == false},
                            {"LockInfo", LockInfo}
                        });
                
                    // The checkbox is flipped only after the post returns without throwing, so a
                    // failed call leaves it as it was.
                    ctbSplitDeferredTaxMappings.Checked = !ctbSplitDeferredTaxMappings.Checked;
                    // The reload reflects the deferred tax items that the server unmapped.
                    DoRefresh();
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }
        #endregion

        private void tsbAdditionalData_Click(object sender, EventArgs e)
        {
            // The grid row's Tag holds a Row whose LocalData dictionary carries both the journal
            // info and the item info under fixed keys.
            var selRow = dgvGLR.CurrentRow.Tag as Row;
            var journal = (selRow.LocalData as Dictionary<string, object>)["GLRJournalInfo"] as GLRJournalInfo;
            var item = (selRow.LocalData as Dictionary<string, object>)["GLRInfo"] as GLRInfo;

            // A populated journal takes priority, so the item is edited only when the journal is
            // not populated.
            if (journal.IsPopulated)
            {
                // The Debit flag picks both the schema key and which stored JSON side is edited.
                // For example, a credit journal uses "journalsCredit" with AdditionalDataCredit.
                var type = journal.Debit ? "journalsDebit" : "journalsCredit"; 
                var data = journal.Debit ? journal.AdditionalDataDebit : journal.AdditionalDataCredit;
                var additionalData = JsonSchemaEditors.JsonSchemaEditor.ShowInputDialog(_schemas[type], data);
                // Cancelling returns before any server call, so nothing changes.
                if (additionalData.Cancelled) 
                    return; 
                // The Credit flag is the inverse of Debit, so the server updates the same side
                // that was edited.
                Utils.ServerPostCall<bool>("GLR/UpdateGLRJournalAdditionalData",
                    new Dictionary<string, object>
                    {
                        {"GLRJournalID", journal.ID},
                        {"NewValue", additionalData.JsonData},
                        {"Credit", !journal.Debit}
                    });

                //Update created object. 
                if (journal.Debit)
                    journal.AdditionalDataDebit = additionalData.JsonData;
                else
                    journal.AdditionalDataCredit = additionalData.JsonData;
            }
            else if (item.IsPopulated)
            {
                // Account items use the "accounts" schema and their single AdditionalData value.
                var outForm = JsonSchemaEditors.JsonSchemaEditor.ShowInputDialog(_schemas["accounts"], item.AdditionalData);
                if (!outForm.Cancelled)
                {
                    // The in-memory item is updated after the post so later edits start from the
                    // saved JSON without a reload.
                    Utils.ServerPostCall<bool>("GLR/UpdateGLRItemAdditionalData",
                        new Dictionary<string, object>
                        {
                            {"GLRItemID", item.ID},
                            {"NewValue", outForm.JsonData}
                        });

                    //Update created object
                    item.AdditionalData = outForm.JsonData;
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on explicit disposal, not on the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
