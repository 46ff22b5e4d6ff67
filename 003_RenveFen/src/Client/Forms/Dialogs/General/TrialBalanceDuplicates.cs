/*
 * Gives the shared duplicate-report dialog its trial-balance behaviour: a display name, the
 * duplicate-check preview data and the row deletion, all sent to the server as keyed POST calls.
 * Version is the shared state. The data constructor sets it to -1. GetDuplicateCheckData asks the
 * server for the trial balance at that version, stores the version it returns, and previews
 * against it. DoDeleteRows then sends the same Version, so the preview should run before any
 * delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraRichEdit;
using DevExpress.XtraGrid;

using RenveFen.Client;
using RenveFen.Client.Helpers;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Base.Dialogs;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Dialogs.General
{
    public class TrialBalanceDuplicates : MergeReportDuplicates
    {
        private static readonly Tracer.Serilog.Adapters.LoggerAdapter log = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(TrialBalanceDuplicates));
        /// <summary>
        /// Backing field for Version; holds -1 until GetDuplicateCheckData replaces it with the
        /// version the server reports.
        /// </summary>
        int version;
        public int Version
        {
            get { using var log1Context = log.Enter(); return version; }
            set { using var log1Context = log.Enter(); version = value; }
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer constructor; only this path runs InitializeComponent.
        /// </summary>
        public TrialBalanceDuplicates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the identifiers and the new file's bytes to the base dialog and sets Version to
        /// -1; components is left null here, which Dispose allows for.
        /// </summary>
        public TrialBalanceDuplicates(int companyID, string calculationType, int calculationID, byte[] newFile) :
            base(companyID, calculationType, calculationID, newFile)
        {
            Version = -1;
        }


        #region Base class abstract methods

        protected override string GetReportTypeName()
        {
            using var log1Context = log.Enter();
            return "Trial Balance";
        }

        /// <summary>
        /// Makes two server calls in order: the first resolves the trial balance version, and the
        /// second previews duplicates using that version, so both calls refer to the same trial
        /// balance.
        /// </summary>
        protected override MergedReportDuplicateCheckData GetDuplicateCheckData()
        {
            using var log1Context = log.Enter();
            TrialBalance trialBalance = Utils.ServerPostCall<TrialBalance>("Workbook/GetTrialBalance", new Dictionary<string, object>()
                {
                    { "CalculationType", CalculationType }, { "CalculationID", CalculationID }, { "Version", Version },
                });
            // Set Version to latest trial balance
            Version = trialBalance.Version;
            
            // The row filter sheet is fixed to "RenveFen_TB" for trial balances. Worksheet reports
            // take it from the caller instead.
            return Utils.ServerPostCall<MergedReportDuplicateCheckData>("Workbook/PreviewTrialBalanceDuplicateCheck", new Dictionary<string, object>()
                {
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID },
                    { "Version", Version },
                    { "RowFilterSheet", "RenveFen_TB" },
                    { "NewFile", FileUtils.SplitFile(NewFile) },
                });
        }

        /// <summary>
        /// Sends the Version stored by the last GetDuplicateCheckData call, or -1 if none has run,
        /// along with the row numbers chosen for deletion.
        /// </summary>
        protected override void DoDeleteRows(List<int> rowsToDelete)
        {
            using var log1Context = log.Enter(nameof(rowsToDelete).LogParam(rowsToDelete));
            // Builds a company-scoped lock record tagged for this dialog and sends it with the
            // delete request.
            LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "TrBalDup", true);
            Utils.ServerPostCall<string>("Workbook/DeleteTrialBalanceRows", new Dictionary<string, object>()
                {
                    { "CalculationType", CalculationType},
                    { "CalculationID", CalculationID },
                    { "Version", Version },
                    { "RowsToDelete", rowsToDelete },
                    { "LockInfo", lockInfo },
                });
        }
        #endregion


        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using var log1Context = log.Enter(nameof(disposing).LogParam(disposing));
            if (disposing)
            {
                // components is null when the data constructor was used, because it skips
                // InitializeComponent.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            using var log1Context = log.Enter();
            this.components = new System.ComponentModel.Container();
        }
    }

}
