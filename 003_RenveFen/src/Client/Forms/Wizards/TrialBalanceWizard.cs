using System.Collections.Generic;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.Extensions;

namespace RenveFen.Client.Forms.Wizards
{
    /// <summary>
    /// A wizard for importing a calculation's trial balance from a file: the merge wizard over the calculation's
    /// latest trial balance (left) and the new file (right), filtered by both the row and the column filter sheet.
    /// </summary>
    public class TrialBalanceWizard : MergedReportWizardBaseForm
    {
        /// <summary>The latest trial balance version, as Workbook/GetTrialBalance takes it.</summary>
        private const int LatestVersion = -1;

        public TrialBalanceWizard()
        {
        }

        public TrialBalanceWizard(Company company, string calculationType, int calculationID, string columnFilterSheetName, string rowFilterSheetName, byte[] newFile = null)
            : base(company, calculationType, calculationID, columnFilterSheetName, rowFilterSheetName, newFile)
        {
        }

        protected override void FormSetup()
        {
            base.FormSetup();
            // Marks the lock as held by the trial balance wizard screen; the value travels to the server with the import.
            LockInfo.Screen = "TBWiz";
        }

        /// <summary>The calculation's latest trial balance, the left side of the merge.</summary>
        protected override MergedReport GetMergedReport()
        {
            return Utils.ServerPostCall<TrialBalance>("Workbook/GetTrialBalance", new Dictionary<string, object>
            {
                { "CalculationType", CalculationType },
                { "CalculationID", CalculationID },
                { "Version", LatestVersion }
            });
        }

        /// <summary>The server receives the trial balance type even when the base hands in a plain merged report.</summary>
        protected override MergedReport SetupReportForMerge(MergedReport report)
        {
            var result = new TrialBalance();
            result.CopyValuesFrom(report);
            return result;
        }

        protected override MergedReportPreviewData GetMergePreview(MergedReport mergedReport, List<string[]> rightFileLines, List<string> deletedKeysToKeep, bool blankKeptDeletedRows)
        {
            return Utils.ServerPostCall<MergedReportPreviewData>("Workbook/PreviewTrialBalanceMerge", new Dictionary<string, object>
            {
                { "CalculationType", CalculationType },
                { "CalculationID", CalculationID },
                { "Version", LatestVersion },
                { "RowFilterSheet", RowFilterSheetName },
                { "TrialBalance", mergedReport },
                { "RightFile", rightFileLines },
                { "DeletedKeysToKeep", deletedKeysToKeep },
                { "BlankKeptDeletedRows", blankKeptDeletedRows }
            });
        }

        protected override void DoMerge(string rowFilterSheetName, string columnFilterSheetName, MergedReport mergedReport, string selectedRows, List<string[]> leftFileLines, List<string[]> rightFileLines, List<string> deletedKeysToKeep, Dictionary<string, int> classifierAllocation)
        {
            Utils.ServerPostCall<string>("Workbook/ImportTrialBalance", new Dictionary<string, object>
            {
                { "CompanyID", CurrentCompany.ID },
                { "CalculationType", CalculationType },
                { "CalculationID", CalculationID },
                { "RowFilterSheet", rowFilterSheetName },
                { "ColumnFilterSheet", columnFilterSheetName },
                { "TrialBalance", mergedReport },
                { "SelectedRows", selectedRows },
                { "LeftFile", leftFileLines },
                { "RightFile", rightFileLines },
                { "DeletedKeysToKeep", deletedKeysToKeep },
                { "ClassifierAllocation", classifierAllocation },
                { "LockInfo", LockInfo }
            });
        }
    }
}
