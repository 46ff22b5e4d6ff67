using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class CBCLogic
    {
        /// <summary>
        /// Sets the edit flag and, for the changed cell type, the line mode it was edited in.
        /// </summary>
        public static async Task UpdateAllowEdit(IRenveFenDbContext db, int taxPeriodId, bool allowEdit,string CellChangedType,string CellLineMode, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodId, x =>
            {
                x.AllowEdit = allowEdit;
                // Only cell types T40, T79 and T80 carry a line mode; any other value still
                // updates AllowEdit and the audit fields but leaves every line mode unchanged.
                switch (CellChangedType)
                {
                    case "T40":
                        x.ProfitBeforeTaxLineMode = CellLineMode;
                        break;
                    case "T79":
                        x.IncomeTaxAccruedLineMode = CellLineMode;
                        break;
                    case "T80":
                        x.IncomeTaxPaidLineMode = CellLineMode;
                        break;
                }
                x.ModifiedByUserID = lockInfo.UserID;
                // DateTime.Now is local server time, like every other DateModified set in this
                // class.
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }

#if OTHER_VERSION // the copy built is CBCLogic.RevenueAndCapitalUpdates.cs
        public static async Task UpdateUnrelatedParty(IRenveFenDbContext db, int taxPeriodID, decimal unrelatedParty, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.UnrelatedParty = unrelatedParty;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.RevenueAndCapitalUpdates.cs
        public static async Task UpdateRelatedParty(IRenveFenDbContext db, int taxPeriodID, decimal relatedParty, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.RelatedParty = relatedParty;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.RevenueAndCapitalUpdates.cs
        public static async Task UpdateProfitBeforeTax(IRenveFenDbContext db, int taxPeriodID, decimal profitBeforeTax, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.ProfitBeforeTax = profitBeforeTax;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.IncomeTaxAndEmployeeUpdates.cs
        public static async Task UpdateIncomeTaxPaid(IRenveFenDbContext db, int taxPeriodID, decimal incomeTaxPaid, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.IncomeTaxPaid = incomeTaxPaid;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.IncomeTaxAndEmployeeUpdates.cs
        public static async Task UpdateIncomeTaxAccrued(IRenveFenDbContext db, int taxPeriodID, decimal incomeTaxAccrued, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.IncomeTaxAccrued = incomeTaxAccrued;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.RevenueAndCapitalUpdates.cs
        public static async Task UpdateStatedCapital(IRenveFenDbContext db, int taxPeriodID, decimal statedCapital, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.StatedCapital = statedCapital;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.CbcXmlAndNotes.cs
        public static async Task UpdateAccumulatedEarnings(IRenveFenDbContext db, int taxPeriodID, decimal accumulatedEarnings, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.AccumulatedEarnings = accumulatedEarnings;
                x.ModifiedByUserID = lockInfo.UserID;
                // Changing accumulated earnings resets all three line modes to "M", overriding any
                // per-line mode chosen earlier through UpdateAllowEdit.
                x.IncomeTaxAccruedLineMode = "M";
                x.ProfitBeforeTaxLineMode = "M";
                x.IncomeTaxPaidLineMode = "M";
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.IncomeTaxAndEmployeeUpdates.cs
        public static async Task UpdateNumberOfEmployees(IRenveFenDbContext db, int taxPeriodID, int numberOfEmployees, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.NumberOfEmployees = numberOfEmployees;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif
         
#if OTHER_VERSION // the copy built is CBCLogic.RevenueAndCapitalUpdates.cs
        public static async Task UpdateTangibleAssets(IRenveFenDbContext db, int taxPeriodID, decimal tangibleAssets, LockInfo lockInfo)
        {
            await UpdateCbcProperty(db, taxPeriodID, x =>
            {
                x.TangibleAssets = tangibleAssets;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.CbcXmlAndNotes.cs
        public static async Task UpdateCBCNote(IRenveFenDbContext db, int cbcNoteID, string note, LockInfo lockInfo)
        {
            await UpdateCbcNoteProperty(db, cbcNoteID, x =>
            {
                // A null note is stored as an empty string.
                x.Note = note ?? string.Empty;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.AddMapping.cs
        public static async Task AddMapping(
            IRenveFenDbContext db,
            int taxPeriodId,
            string itemType,
            long itemId,
            int row,
            LockInfo lockInfo
        )
        {
            // Only saves pending changes on the context; the parameters are not used to create a
            // mapping here.
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.IncomeTaxAndEmployeeUpdates.cs
        internal static async Task<bool> UpdateMappedItemValue(
            IRenveFenDbContext db,
            int taxPeriodId,
            string itemType,
            decimal value,
            LockInfo lockInfo
            )
        {
            // Only a live mapping counts: rows flagged RefIsDeleted are ignored, and with no
            // mapping for this item type the method returns false without touching the stored
            // value or the workbook.
            var mapping = await db.CBCMappings.FirstOrDefaultAsync(m => m.TaxPeriodId == taxPeriodId && m.ItemType == itemType
                    && m.RefIsDeleted == false);
            if (mapping == null)
            {
                return false;
            }

            // Returns true even when nothing changed, so callers can tell "no mapping" (false)
            // from "mapped but already equal" (true, workbook write skipped).
            bool hasChanges = await SetValueToAppropriateProperty(taxPeriodId, itemType, value, lockInfo);
            if(!hasChanges)
            {
                return true;
            }

            var tpContext = RenveFenFormCacheUtilities.GetTaxPeriod(taxPeriodId);
            var wbContext = RenveFenFormCacheUtilities.GetWorkbookContext(tpContext.WorkbookContextId);

            // update related cell
            var bookmarkStructures = new XMLParsingLogic.BookmarkStructures(
                    bookmarks: wbContext.WorkbookBookmarks,
                    bookmarksNameComponentsCount: wbContext.BookmarksNameComponentsCount
                );

            // Build a new RenderedWorkbookContainer for bookmarked infos
            RenderedWorkbookContainer bookmarkedInfoRenderedWorkbookContainer = new RenderedWorkbookContainer();
            // The mapping's cell reference is the placeholder key, so exactly one cell is
            // rewritten with the new figure.
            string CellAddress = mapping.CellReference;
            // decimal.ToString() uses the current culture, so the decimal separator written into
            // the cell follows the thread's culture.
            string value1 = value.ToString();
            bookmarkedInfoRenderedWorkbookContainer.DefaultRecordPlaceHolders.Add(CellAddress, value1);

            var compatibilityMode = wbContext.BookmarkCacheStructure.CompatibilityMode;

            // Writes under the current-record key only; other stored versions of the workbook are
            // not updated here.
            await XMLParsingLogic.SaveRenderedDataOnWorkbookContainerBookmarks(
                workbookContainer: wbContext,
                taxPeriodID: taxPeriodId,
                langID: wbContext.LangID,
                baseCurrencyID: wbContext.RenveFenAppDataContext.BaseCurrencyId,
                lockInfo: lockInfo,
                defaultRecordPlaceHolders: bookmarkedInfoRenderedWorkbookContainer.DefaultRecordPlaceHolders,
                versionID: WorkbookBookmarks.CurrentRecordDefaultKey,
                bookmarkStructures: bookmarkStructures,
                compatibilityMode: compatibilityMode);
            return true;
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.CreateCBCXML.cs; this one is written for another program: GridResult() without arguments, GridResult.Success/Message, RenveFenDataConverterForOECDUtilities, TaxPeriod.LangID/CBaseCurrency exist nowhere
        /// <summary>
        /// Never throws for generation failures: any exception becomes Success = false with its
        /// message appended to the user text.
        /// </summary>
        internal static async Task<GridResult> CreateCBCXML(IRenveFenDbContext db, int companyID, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            GridResult result = new GridResult();
            try
            {
                var tp = await db.TaxPeriod.FirstOrDefaultAsync(t => t.TaxPeriodID == taxPeriodID);
                // A missing tax period makes tp null, and the resulting exception is reported
                // through the same failure message.
                var resultPackage = await RenveFenDataConverterForOECDUtilities.CreateCbCXmlAsync(taxPeriodID, tp.LangID, tp.CBaseCurrency.CBaseCurrencyID);

                result.Success = true;
                result.Message = resultPackage.confirmationMessage;
            }
            catch (Exception ee)
            {
                result.Success = false;
                result.Message = "There is an error while creating the XML file: " + ee.Message;
            }
            return result;
        }
#endif

#if OTHER_VERSION // the copy built is CBCLogic.CbcXmlAndNotes.cs; this one is written for another program: RenveFenUIRenderingOECDUtilities, TaxPeriod.LangID exist nowhere
        /// <summary>
        /// Returns the preview rendered for the period's language; the company is looked up but not
        /// used, and a missing tax period throws instead of being caught.
        /// </summary>
        public static async Task<string> GetCBCXML(IRenveFenDbContext db, int companyID, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            var company = await db.Company.FirstOrDefaultAsync(c => c.CompanyID == companyID);
            var tp = await db.TaxPeriod.FirstOrDefaultAsync(t => t.TaxPeriodID == taxPeriodID);
            return await RenveFenUIRenderingOECDUtilities.CreateCbCPreview(taxPeriodID, tp.LangID);
        }
#endif
    }
}
