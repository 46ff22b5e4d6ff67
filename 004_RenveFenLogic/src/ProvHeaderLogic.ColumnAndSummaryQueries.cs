using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;

namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        /// <summary>
        /// Deletes one column of a provision header with all its values, renumbers the remaining
        /// columns and recalculates the provision, all under the caller's lock.
        /// </summary>
        public static async Task DeleteProvHeaderCol(IRenveFenDbContext db, int provHeaderColID, LockInfo lockInfo)
        {
            // Runs before the try, so a failed lock attempt never reaches the finally that removes
            // the lock.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Values are removed first, each logged under the same transaction ID and user as
                // the column itself.
                var provHeaderValues = DatabaseSelector.TrackProvHeaderColValuesForProvHeaderCol(db, provHeaderColID);
                foreach (ProvHeaderColValue provHeaderValue in provHeaderValues)
                {
                    db.ProvHeaderColValue.Remove(provHeaderValue);
                    LogLogic.LogDelete(db.TransactionID, provHeaderValue, lockInfo.UserID);
                }

                var deleteProvHeaderCol = DatabaseSelector.TrackProvHeaderCol(db, provHeaderColID);
                // The header ID is read before the column is removed, since both renumbering and
                // recalculation need it.
                var provHeaderId = deleteProvHeaderCol.ProvHeaderID;
                var provHeaderCols = DatabaseSelector.SelectProvHeaderColsForProvHeader(db, provHeaderId);

                db.ProvHeaderCol.Remove(deleteProvHeaderCol);
                LogLogic.LogDelete(db.TransactionID, deleteProvHeaderCol, lockInfo.UserID);

                // remove the column from the parent list
                provHeaderCols.RemoveAll(x => x.ProvHeaderColID == provHeaderColID);

                // Saved before renumbering, so the sequence is rebuilt from the list that no
                // longer holds the deleted column.
                await db.SaveChangesAsync();

                //sequence the cols again
                ModifyHelper.SequenceProvHeaderCols(db, provHeaderCols);

                //remove entry in db and then recalculate provisional.
#if NOT_YET_COMPILING // ProvCalculationLogic.CalculateProvisional is built nowhere (ProvCalculationLogic.cs copy: another model); until it builds, the column and its values are deleted and the provisional header is not recalculated
                await ProvCalculationLogic.CalculateProvisional(db, provHeaderId, lockInfo, false);
#endif
            }
            finally
            {
                // A once-off lock is released even when a step above throws; other locks stay held
                // by the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task<int> GetProvHeaderIDFromRTCItem(IRenveFenDbContext db, int itemID)
        {
            // Stays 0 when no item matches the ID.
            int provHeaderID = 0;

            var item = await db.ProvRTCItem.FirstOrDefaultAsync(x => x.ProvRTCItemID == itemID);

            if (item != null) provHeaderID = item.ProvHeaderID;

            return provHeaderID;
        }

        public static async Task<int> GetProvHeaderIdFromItem(IRenveFenDbContext db, int itemID)
        {
            int provHeaderID = 0;

            var item = await db.ProvCTCItem.FirstOrDefaultAsync(x => x.ProvCTCItemID == itemID);

            if (item != null) provHeaderID = item.ProvHeaderID;

            return provHeaderID;
        }


        /// <summary>
        /// True when the header has at least one ProvHeaderValue row.
        /// </summary>
        public static async Task<bool> GetProvSummaryHasCTC(IRenveFenDbContext db, int provHeaderId)
        {
            Boolean valueExists = false;

            var ctcs = await db.ProvHeaderValue.Where(x => x.ProvHeaderID == provHeaderId).ToListAsync();

            if (ctcs.Count > 0) valueExists = true;

            return valueExists;
        }

        /// <summary>
        /// Creates an XML document of the provisional summary including the summary and summary transparent tables.
        /// </summary>
        public static async Task<string> GetProvSummaryXML(IRenveFenDbContext db, int provHeaderId, LockInfo lockInfo, params string[] roles)
        {
            var (provSummaryXML, provSummaryGrid) = await CreateProvSummaryXML(db, provHeaderId, lockInfo, roles);

            // Summary and grid elements are written in this order under one root.
            var xmlDoc = new XmlList("u");
            xmlDoc.Add(provSummaryXML);
            xmlDoc.Add(provSummaryGrid);

            return xmlDoc.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }
    }
}
