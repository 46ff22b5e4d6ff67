/*
 * Each of the three Get methods fetches a pair of column and row collections from its Create
 * helper, wraps them in an XmlList rooted at "u" and returns that document serialized as a single
 * unformatted string. UpdateDTCEditorCRJournal is the write path for the DTC editor. It takes the
 * screen lock and sets a company journal's CR display text. For matching codes it also logs the
 * DTC history rows and copies the text to sibling JN_02 journals and the DTC item. It then saves
 * and recalculates, and a once-off lock is released in the finally block.
 */
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;

namespace RenveFen.Logic
{
    public static partial class JournalLogic
    {
        public static async Task<string> GetDTCEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo = null, params string[] roles)
        {
            // The DTC editor's columns and rows both come from CreateDTCEditorXML; this method
            // only packages them.
            var (columns, rows) = await CreateDTCEditorXML(db, calcHeaderID, itemID, lockInfo, roles);

            // The collection initializer calls Add in written order, so columns go into the
            // document before rows.
            var document = new XmlList("u")
            {
                columns,
                rows
            };

            // DisableFormatting writes the XML without indentation or line breaks.
            return document.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, JournalItemType itemType, string itemSource, LockInfo lockInfo = null, params string[] roles)
        {
            // Named arguments pass the item type and source through, which the DTC editor path
            // does not take.
            var (columns, rows) = await CreateEditorXML(
                db,
                calcHeaderID: calcHeaderID,
                itemID: itemID,
                itemType: itemType,
                itemSource: itemSource,
                lockInfo: lockInfo,
                roles: roles
            );
            var document = new XmlList("u")
            {
                columns,
                rows
            };

            return document.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetViewerXML(
            IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService,
            int taxPeriodID,
            bool showFC,
            LockInfo lockInfo = null,
            params string[] roles)
        {
            // showFC and the server version service are only passed through to CreateViewerXML.
            var (columns, rows) = await CreateViewerXML(db, serverVersionInfoService, taxPeriodID, showFC, lockInfo, roles);

            var document = new XmlList("u")
                {
                    columns,
                    rows
                };

            return document.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task UpdateDTCEditorCRJournal(IRenveFenDbContext db, long currentItemID, long currentDTCItemID, string newValue, LockInfo lockInfo)
        {
            // The lock is acquired outside the try, so a failed acquisition throws before the
            // finally block could remove a lock it never got.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var journalItem = DatabaseSelector.SelectTaxJournalItem(db, currentItemID);

                // select cjournal
                var cjournal = DatabaseSelector.TrackCompanyJournal(db, journalItem.CompanyJournalID);

                var dtcItem = DatabaseSelector.TrackDTCItem(db, currentDTCItemID);
                var dtcHistory = DatabaseSelector.TrackDTCHistoryByDTCItem(db, currentDTCItemID);

                // The null-forgiving operator only silences the compiler; a null CalculationItemID
                // still throws InvalidOperationException on Value.
                var cjournals = FetchHelper.SelectCompanyJournalsByJournalAndCalculationItem(db, journalItem.TaxJournalHeaderID, dtcItem.CalculationItemID!.Value);

                // The JN_02 check below reads CRDisplayText from this same tracked cjournal
                // instance after this call.
                LogLogic.LogChange<CompanyJournal>(db.TransactionID, cjournal.CompanyJournalID, lockInfo.UserID, cjournal,
                                                   c => c.CRDisplayText = newValue);

                if (CalculationLogic.REGEX_NEWJN.IsMatch(cjournal.Code) == true)
                {
                    // If no prefix matches, operation stays empty, and only history rows whose
                    // Operation equals the empty string are logged.
                    var operation = string.Empty;

                    if (cjournal.Code.StartsWith("Adj", StringComparison.Ordinal) == true)
                    {
                        operation = "PYA";
                    }
                    else if (cjournal.Code.StartsWith("Reval", StringComparison.Ordinal) == true)
                    {
                        operation = "REV";
                    }
                    else if (cjournal.Code.StartsWith("JN_04", StringComparison.Ordinal) == true
                        && cjournal.Code.EndsWith("-ACY", StringComparison.Ordinal) == true)
                    {
                        operation = "CTA";
                    }
                    else if (cjournal.Code.StartsWith("JN_04", StringComparison.Ordinal) == true)
                    {
                        operation = "CTD";
                    }
                    else if (cjournal.Code.StartsWith("JN_11", StringComparison.Ordinal) == true)
                    {
                        operation = "CTS";
                    }
                    else if (cjournal.Code.StartsWith("JN_28", StringComparison.Ordinal) == true)
                    {
                        operation = "ICO";
                    }

                    foreach (var item in dtcHistory)
                    {
                        if (item.Operation == operation)
                        {
                            // The action passed to LogChange reassigns the row's own ID, so the
                            // entity's values stay as they were.
                            LogLogic.LogChange<DTCHistory>(db.TransactionID, item.DTCHistoryID, lockInfo.UserID, item, i => i.DTCHistoryID = i.DTCHistoryID);
                        }
                    }
                }

                // Example: a JN_02 journal with the text "Other" sets DTCItem.DefaultJournal to
                // "Other" and copies it to every other JN_02 journal for the same header and
                // calculation item. Equals is an instance call, so a null CRDisplayText throws
                // here.
                if (cjournal.CRDisplayText.Equals("Deferred tax balance sheet", StringComparison.Ordinal) == false
                    && cjournal.Code.StartsWith("JN_02", StringComparison.Ordinal) == true)
                {
                    string sSavedJournal = cjournal.CRDisplayText;

                    LogLogic.LogChange<DTCItem>(db.TransactionID, dtcItem.DTCItemID, lockInfo.UserID, dtcItem, d => d.DefaultJournal = sSavedJournal);

                    //updating all journals which have a code starting with JN_02 and  not equal to the journal whoch was saved
                    foreach (var item in cjournals)
                    {
                        if (item.Code.StartsWith("JN_02", StringComparison.Ordinal) == true
                            && item.CompanyJournalID != cjournal.CompanyJournalID)
                        {
                            // Each sibling is loaded through the tracking selector so that its
                            // logged change is included in the save below.
                            var cjournalSisters = DatabaseSelector.TrackCompanyJournal(db, item.CompanyJournalID);

                            LogLogic.LogChange<CompanyJournal>(db.TransactionID, cjournalSisters.CompanyJournalID, lockInfo.UserID, cjournalSisters, c => c.CRDisplayText = sSavedJournal);
                        }
                    }
                }

                // All edits are saved before any recalculation starts.
                await db.SaveChangesAsync();

                // At this point we should be able to recalculate everything
                if (DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID).GroupCode == "DTC_A"
                    && dtcItem.DefaultJournal?.Equals("Deferred tax income statement", StringComparison.Ordinal) == false)
                {
                    await DTCLogic.SwapItem(db, dtcItem.CalcHeaderID, dtcItem.DTCItemID, lockInfo);
                }
                else
                {
                    // The order is this item's DTC journal, then the whole calc header's DTC, then
                    // the journal for the header's tax period.
                    await CalculationLogic.CalculateDTCJournal(db, currentDTCItemID, lockInfo);
                    await CalculationLogic.CalculateDTC(db, dtcItem.CalcHeaderID, lockInfo);

                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, dtcItem.CalcHeaderID);

                    await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                }
            }
            finally
            {
                // This runs on both success and exception, so a once-off lock never outlives the
                // call once it has been acquired.
                if (lockInfo.OnceOff == true)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
