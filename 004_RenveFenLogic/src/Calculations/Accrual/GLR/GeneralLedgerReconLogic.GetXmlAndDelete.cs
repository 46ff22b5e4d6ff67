/*
 * Produces the XML strings for the general ledger reconciliation screens and deletes
 * reconciliation items and journals. The XML methods each take an XML element and a grid from a
 * create method, wrap them together in an XmlList named "u", and serialize it without formatting.
 * The delete methods first take the screen lock, then remove the rows, log each removal and save.
 * They then recalculate the reconciliation header and, when the lock is once-off, release it in a
 * finally block.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Data.Grid;
using System.Xml.Linq;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        #region XML
        /// <summary>
        /// Returns the mapping XML and its grid from CreateGLRMappingXML as two sibling entries
        /// under the "u" list, as a single unindented string.
        /// </summary>
        public static async Task<string> GetGLRMappingXML(IRenveFenDbContext db, int glrHeaderID, int calcHeaderID, LockInfo lockInfo, string[] roles)
        {
            string xml = null;
            var (mappingXML, mappingGrid) = await GeneralLedgerReconLogic.CreateGLRMappingXML(db, glrHeaderID, calcHeaderID, lockInfo, roles);
            var xmlList = new XmlList("u")
            {
                mappingXML,
                mappingGrid
            };

            xml = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);

            return xml;
        }

        /// <summary>
        /// Follows the same pattern as the mapping XML, passing the export and functional-currency
        /// flags through to CreateGeneralLedgerReconXml unchanged.
        /// </summary>
        public static async Task<string> GetGlrXml(IRenveFenDbContext db, int companyId, int taxPeriodId, bool export, bool showFunctionalCurrency,
            LockInfo lockInfo, string[] roles)
        {
            string xml;

            var (generalLedgerReconXml, generalLedgerReconGrid) = await CreateGeneralLedgerReconXml(
                db, companyId, taxPeriodId, export, showFunctionalCurrency, lockInfo, roles);

            var xmlList = new XmlList("u")
            {
                generalLedgerReconXml,
                generalLedgerReconGrid
            };

            xml = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);

            return xml;
        }
        #endregion

        public static async Task DeleteGLRItem(IRenveFenDbContext db, int glrHeaderID, long currentItemID, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if it fails, the finally block never
            // attempts to remove a lock that was not obtained.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var glrHeader = DatabaseSelector.SelectGLRHeader(db, glrHeaderID);
                var glrItems = DatabaseSelector.TrackGLRItems(db, glrHeaderID);
                // The item to delete is chosen from the header's tracked items by currentItemID,
                // and its GLRItemID then drives the mapping lookups.
                var item = EnumerableFilter.FilterItem(glrItems, currentItemID);
                var glrMappingItems = DatabaseSelector.TrackGLRMappingsByGLRItem(db, item.GLRItemID);
                // Each of these four detail codes is matched against the tax period's "GLR"
                // worksheet mappings for this item, giving up to four worksheet rows to remove.
                var accDetailItem = new string[] { "FO", "FT", "O", "T" };
                var wsmItems = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", glrHeader.TaxPeriodID);
                var wsmFltr = EnumerableFilter.FilterByType(wsmItems, "GLR");

                if (glrMappingItems.Count > 0)
                {
                    foreach (var i in glrMappingItems)
                    {
                        db.GLRMapping.Remove(i);

                        LogLogic.LogDelete(db.TransactionID, i, lockInfo.UserID);
                    }
                }

                foreach (var j in accDetailItem)
                {
                    var wsMap = EnumerableFilter.FilterDetail(wsmFltr, "GLR", j, item.GLRItemID);

                    // Only a worksheet mapping with a nonzero CreatedByUserID is removed and
                    // logged; a zero value leaves nothing deleted for that code.
                    if (wsMap.CreatedByUserID != 0)
                    {
                        db.WorksheetMapping.Remove(wsMap);

                        LogLogic.LogDelete(db.TransactionID, wsMap, lockInfo.UserID);
                    }
                }

                // The item is removed after its dependent mappings, and each removal is logged
                // against the same transaction ID and user.
                db.GLRItem.Remove(item);
                LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID);

                // Saving first means the deleted row is already gone when the remaining items are
                // resequenced and the header is recalculated.
                await db.SaveChangesAsync();
                // Resequence remaining GLR Items (excluding the deleted row)
                ModifyHelper.SequenceGLRItems(db, glrHeaderID);

                // Recalculate
                await CalculationLogic.CalculateGLR(db, glrHeaderID, lockInfo);
            }
            finally
            {
                // Runs even when deletion or recalculation throws, so a once-off lock does not
                // stay held.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteGLRJournal(IRenveFenDbContext db, long glrJournalID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var item = DatabaseSelector.TrackGLRJournal(db, glrJournalID);

                db.GLRJournal.Remove(item);
                LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID);
                await db.SaveChangesAsync();

                // The header ID comes from the journal entity that was just removed, so the
                // recalculation targets the header the journal belonged to.
                await CalculationLogic.CalculateGLR(db, item.GLRHeaderID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

    }
}
