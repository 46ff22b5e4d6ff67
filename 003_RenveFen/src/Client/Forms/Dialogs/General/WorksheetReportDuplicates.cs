/*
 * Gives the shared duplicate-report dialog its worksheet-report behaviour: a display name, the
 * duplicate-check preview data and the row deletion, each sent as a keyed POST call to the server.
 * The caller supplies a worksheet row and a row filter sheet name through the data constructor.
 * Both server calls send WorksheetRow, so the rows deleted belong to the report that was
 * previewed. Unlike the trial-balance dialog, no version is looked up, and the delete runs inside
 * a blocking wait operation.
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
    public class WorksheetReportDuplicates : MergeReportDuplicates
    {
        private static readonly Tracer.Serilog.Adapters.LoggerAdapter log = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorksheetReportDuplicates));
         #region --Constructor and Destructure--

        /// <summary>
        /// Set once by the data constructor and sent unchanged in both the preview and the delete
        /// request.
        /// </summary>
        int worksheetRow;
        public int WorksheetRow
        {
            get { using var log1Context = log.Enter(); return worksheetRow; }
            set { using var log1Context = log.Enter(); worksheetRow = value; }
        }
        /// <summary>
        /// Sent as RowFilterSheet in the preview; the trial-balance dialog uses a fixed sheet name
        /// instead.
        /// </summary>
        string rowFilterSheetName;
        public string RowFilterSheetName
        {
            get { using var log1Context = log.Enter(); return rowFilterSheetName; }
            set { using var log1Context = log.Enter(); rowFilterSheetName = value; }
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer constructor; only this path runs InitializeComponent.
        /// </summary>
        public WorksheetReportDuplicates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the shared identifiers and file bytes to the base dialog and keeps the
        /// worksheet-specific values; components stays null on this path.
        /// </summary>
        public WorksheetReportDuplicates(int companyID, string calculationType, int calculationID, int worksheetRow, string rowFilterSheetName, byte[] newFile) :
            base(companyID, calculationType, calculationID, newFile)
        {
            WorksheetRow = worksheetRow;
            RowFilterSheetName = rowFilterSheetName;
        }
        #endregion


        #region Base class abstract methods

        protected override string GetReportTypeName()
        {
            using var log1Context = log.Enter();
            return "Report";
        }

        /// <summary>
        /// Needs only one server call, because no version has to be resolved first; the new file is
        /// split with FileUtils.SplitFile before sending.
        /// </summary>
        protected override MergedReportDuplicateCheckData GetDuplicateCheckData()
        {
            using var log1Context = log.Enter();
            // Despite its name, this local holds the duplicate-check result, not a row number.
            MergedReportDuplicateCheckData worksheetRow = Utils.ServerPostCall<MergedReportDuplicateCheckData>("Workbook/PreviewWorksheetReportDuplicateCheck", new Dictionary<string, object>()
                {
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID },
                    { "WorksheetRow", WorksheetRow },
                    { "RowFilterSheet", RowFilterSheetName },
                    { "NewFile", FileUtils.SplitFile(NewFile) },
                });

            return worksheetRow;
        }

        /// <summary>
        /// Sends the caller's row numbers with the same WorksheetRow used by the preview.
        /// </summary>
        protected override void DoDeleteRows(List<int> rowsToDelete)
        {
            using var log1Context = log.Enter(nameof(rowsToDelete).LogParam(rowsToDelete));
            // Builds a company-scoped lock record tagged for report duplicates and sends it with
            // the delete request.
            var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "RptDup", true);
            // Runs the server call as a blocking, indeterminate wait operation owned by this form,
            // showing a progress message; the controller argument is not used.
            WaitOperationManager.Instance.StartBlockingWaitOperation(this, WaitOperationTask.CreateIndeterminateTask("Deleting report rows..."),
                controller => Utils.ServerPostCall<string>("Workbook/DeleteWorksheetReportRows", new Dictionary<string, object>()
                    {
                        { "CalculationType", CalculationType},
                        { "CalculationID", CalculationID },
                        { "WorksheetRow", WorksheetRow },
                        { "RowsToDelete", rowsToDelete },
                        { "LockInfo", lockInfo },
                    }));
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
                // Needed because the data constructor never creates components.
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
