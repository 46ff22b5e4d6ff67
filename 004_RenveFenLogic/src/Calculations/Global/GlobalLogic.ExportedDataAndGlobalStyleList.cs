using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Utilities.WaitOperations;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously
#pragma warning disable CS0618 // Type or member is obsolete
namespace RenveFen.Logic.Calculations.Global
{
    /// <summary>
    /// Global logic for calculations
    /// </summary>
    public static partial class GlobalLogic
    {
#if NOT_YET_COMPILING // GetCalculationData (GlobalLogic.GetCalculationData.cs) is built now; still missing: CheckExportAllowed (both copies wrapped: GlobalLogic.ExchangeRateFormats.cs's needs the approval getters CBCRLogic.GetCBCRApproval, DLLogic.GetDLApproval, GLLogic.GetGLApproval, OBRLogic.GetOBRApproval, EVLogic.GetEVApproval, which exist nowhere (no CBCR/DL/GL/OBR/EV logic stands in the repo and the client selects none of those flags); GlobalLogic.MappingDisplayAndIncomeType.cs's is another model), WorkbookLogic.GetCombinedExportedWorkbook (built nowhere: a trial build of WorkbookLogic.GetCombinedExportedWorkbook.cs, listed out, fails on ScopedWatch/Traceable, IWaitOperationUpdateChannel, string.EscapeName, Global.CreateUniqueName, Cell.CellAddress, CommentStoreItems.CellAddressBox, UnprotectSheetResult.SucessfullyExposed; WorkbookLogic.cs's copy is wrapped) and a Clone of the DevExpress rendered workbook (declared nowhere)
        /// <summary>
        /// Gathers the data of the selected calculations and creates the merged export workbook,
        /// including the stored comments and the user names
        /// </summary>
        public static async Task<ExportedWorkbookData> GetExportedCalculationData(IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService, string calculationType, int calculationId,
            CalculationSelection calculations, Dictionary<CalculationSelection, string> options, LockInfo lockInfo,
            params string[] roles)
        {
            // Nothing selected returns an empty byte array before any progress task is announced,
            // so the client never sees a task that is not cleared.
            if (calculations == CalculationSelection.None)
            {
                return new ExportedWorkbookData(new byte[] { }, null);
            }

            var updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

            var waitOperation = new MeasuredWaitOperationTask("Export period calculation(s)...",
                "Gathering calculation data...", 4, 1);

            await updateChannel.SendUpdateAsync(waitOperation);

            try
            {
            // The export permission check runs only for tax-period calculations, before any data
            // is gathered.
            if (calculationType == "TP")
            {
                await CheckExportAllowed(db, calculationId, calculations);
            }

            // The progress task is made the ambient parent so progress reported while gathering
            // data nests under this export.
            WaitOperationUpdateChannel.SetAmbientParentTask(waitOperation);
            var (calculationGridResults, xmlTables) = await GetCalculationData(db, serverVersionInfoService,
                calculations, options, calculationId, true, lockInfo, roles);

            // Today is the fallback end date for any calculation type other than TP, PH or TR.
            DateTime endDate = DateTime.Today;

            switch (calculationType)
            {
                case "TP":
                {
                    var endTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calculationId);
                    endDate = endTaxPeriod.EndDate.Date;
                    break;
                }
                case "PH":
                {
                    var ph = await DatabaseSelector.SelectProvHeader(db, calculationId);
                    var taxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, ph.ProvTaxPeriodID);
                    // For provisional headers the end date is the payment date of their
                    // provisional tax period, not a period end date.
                    endDate = taxPeriod.PaymentDate;
                    break;
                }
                case "TR":
                {
                    var trYear = DatabaseSelector.SelectTRYear(db, calculationId);
                    endDate = trYear.EndDate;
                    break;
                }
            }

            // With AllowPdf the export starts from a clone of the cached rendered workbook, so the
            // merge below never writes into the cached instance; otherwise it starts from an empty
            // workbook.
            var workbook = calculations.HasFlag(CalculationSelection.AllowPdf)
                ? (await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationId, lockInfo.UserID)).RenderedWorkbook.Clone()
                : new Workbook();
            
            // Comments are matched by TaxPeriodID against calculationId for tax-period
            // calculations only.
            List<CommentStoreItems> allComments = calculationType == "TP"
                ? db.CommentStoreItems.Where(x => x.TaxPeriodID == calculationId).ToList()
                : new List<CommentStoreItems>();
            
            var userNames = DatabaseSelector.SelectAllUserNames(db);

            // Progress moves to step 3 of 4 once all inputs for the merge are loaded.
            await updateChannel.SendUpdateAsync(waitOperation.UpdateTask("Creating merged export workbook...", 3));

            var exportedDataObject =
                await WorkbookLogic.GetCombinedExportedWorkbook(
                    db, calculationGridResults, workbook, allComments, userNames, endDate);
            
            return exportedDataObject;
            }
            finally
            {
                // The progress task is cleared whether the export succeeds or a step above throws.
                await updateChannel.ClearTaskAsync(waitOperation);
            }
        }
#endif

#if NOT_YET_COMPILING // needs GetExportGroupCalculationData (only in GlobalLogic.GetExportCalculationData.cs/GlobalLogic.MappingDisplayAndIncomeType.cs, another program: GlobalCalculationItem, XmlString, OtherTaxReturnLogic, NotepadLogic, DDT12Type ... exist nowhere) and WorkbookLogic.GetCombinedExportedWorkbook (built nowhere: WorkbookLogic.GetCombinedExportedWorkbook.cs is listed out, written for another grid/comment model; WorkbookLogic.cs's copy is wrapped)
        public static async Task<ExportedWorkbookData> GetExportedGroupData(IRenveFenDbContext db,
            CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int groupId,
            DateTime startDate,
            DateTime endDate,
            int currentUserId,
            params string[] roles)
        {
            // Nothing selected returns an empty byte array before any progress task is announced.
            if (calculations == CalculationSelection.None)
            {
                return new ExportedWorkbookData(new byte[] { }, null);
            }

            var updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

            var waitOperation = new MeasuredWaitOperationTask("Collect group calculation data...",
                "Gathering group calculation data...", 4, 1);

            await updateChannel.SendUpdateAsync(waitOperation);

            try
            {
            WaitOperationUpdateChannel.SetAmbientParentTask(waitOperation);

            var (calculationGridResults, xmlTables) = await GetExportGroupCalculationData(db,
                calculations, options, groupId, startDate, endDate, currentUserId, roles);
            
            var userNames = DatabaseSelector.SelectAllUserNames(db);

            Workbook workbook = WorkbookCache.CreateBlankWorkbook();

            await updateChannel.SendUpdateAsync(waitOperation.UpdateTask("Creating merged export workbook...", 3));

            // Group exports pass no comments and always use today as the end date.
            var exportedDataObject =
                await WorkbookLogic.GetCombinedExportedWorkbook(
                    db, calculationGridResults, workbook, null, userNames, System.DateTime.Today);
            
            return exportedDataObject;
            }
            finally
            {
                // The progress task is cleared whether the export succeeds or a step above throws.
                await updateChannel.ClearTaskAsync(waitOperation);
            }
        }
#endif

        /// <summary>
        /// Loads the style list from the database
        /// </summary>
        /// <returns></returns>
        public static async Task<RenveFenStyleList> GetGlobalStyleList(IRenveFenDbContext db)
        {
            // The cached list is rebuilt when it is missing or empty, so an empty load is retried
            // on the next call instead of being kept for good.
            if (_globalStyleList == null || _globalStyleList.Count == 0)
                _globalStyleList = await CreateStyleList(db);

            return _globalStyleList;
        }
    }
}
