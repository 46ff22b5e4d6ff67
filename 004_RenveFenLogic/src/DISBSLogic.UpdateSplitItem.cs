using RenveFen.Framework.Model.Entities;
using System.Linq;
using RenveFen.Data;
using System.Data.Entity;
using System.Linq.Expressions;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using System;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        #region TAX-998
        /// <summary>
        /// Updates the description of a <see cref="DISBSSplitMappingItem"/>, logs the change
        /// and saves it to the database.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="disbsSplitMappingItemID">The DISBSSplitMappingItemID.</param>
        /// <param name="description">The new description.</param>
        /// <param name="lockInfo">The screen lock information.</param>
        public static async Task UpdateSplitItem(IRenveFenDbContext db, int disbsSplitMappingItemID, string description, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if acquiring it fails, the finally block
            // never runs and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var splitItem = db.DISBSSplitMappingItem.Single(x => x.DISBSSplitMappingItemID == disbsSplitMappingItemID);
                var normalisedDescription = description;
                // Only one leading "- " is removed, so "- - Fees" is stored as "- Fees".
                if (description.StartsWith("- ", StringComparison.InvariantCulture))
                {
                    // We don't want to lose the 3rd party from 3rd Party Expenses, so we have to check
                    // after the second character.
                    normalisedDescription = description.Substring(2);
                }
                // The duplicate check uses the stripped description and includes the item itself,
                // so renaming an item to its current name throws.
                if (db.DISBSSplitMappingItem.Any(x => x.DISBSViewID == splitItem.DISBSViewID && x.Description == normalisedDescription))
                {
                    throw new ArgumentException("There is an existing item with the same description.");
                }
                // The description is assigned through the change logger, so the history entry and
                // the update come from the same call.
                LogLogic.LogChange(db.TransactionID, splitItem.DISBSSplitMappingItemID, lockInfo.UserID, splitItem, x =>
                    x.Description = normalisedDescription);
                // Update to database
                await db.SaveChangesAsync();
            }
            finally
            {
                // FINALLY removing lock once operation finished.
                if (lockInfo.OnceOff)
                {
                    // A one-off lock is released even when the lookup, duplicate check or save
                    // throws.
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        #endregion
    }
}
