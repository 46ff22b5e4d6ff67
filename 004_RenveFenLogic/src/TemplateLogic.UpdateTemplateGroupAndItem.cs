/*
 * Changes the display text of a template group or item and copies it to linked items. Each method
 * awaits a lock check, changes and logs the target, saves, then updates linked items and saves
 * again. The finally block releases the lock when OnceOff is set, even if a step throws.
 */
using System;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        public static async Task UpdateTemplateGroup(IRenveFenDbContext db, int templateGroupID, string displayText, LockInfo lockInfo)
        {
            try
            {
                // This is awaited before any read, so nothing is changed if the lock check throws.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                var templateGroup = DatabaseSelector.TrackTemplateGroup(db, templateGroupID);
                // This loads items for the whole template, and only those in this group are
                // changed below.
                var templateItems = FetchHelper.SelectTemplateItemsByTemplate(db, templateGroup.TemplateID);

                // The setter lambda goes to LogChange with the tracked group, so the change and
                // its log share the transaction ID.
                LogLogic.LogChange(db.TransactionID, templateGroup.TemplateGroupID, lockInfo.UserID, templateGroup, d => d.DisplayText = displayText);

                await db.SaveChangesAsync();

                // If the group is not linked, only the group changes and one save is made.
                if (templateGroup.LinkedItems)
                {
                    foreach (var item in templateItems)
                    {
                        if (item.TemplateGroupID == templateGroup.TemplateGroupID)
                        {
                            InitHelper.ProxyWithCopyBack(item, d => { d.DisplayText = displayText; return d; }, d => LogLogic.LogChange(db.TransactionID, d.TemplateItemID, lockInfo.UserID, d, x => x.DisplayText = displayText));
                        }
                    }

                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                // OnceOff locks are released here whether the update succeeded or threw.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task UpdateTemplateItem(IRenveFenDbContext db, int templateItemID, string displayText, LockInfo lockInfo)
        {
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                var templateItem = DatabaseSelector.TrackTemplateItem(db, templateItemID);
                // The item's group gives the template whose items are searched for links to this
                // item.
                var dependentGroup = DatabaseSelector.SelectTemplateGroup(db, templateItem.TemplateGroupID);

                var templateItems = FetchHelper.SelectTemplateItemsByTemplate(db, dependentGroup.TemplateID);

                LogLogic.LogChange(db.TransactionID, templateItem.TemplateItemID, lockInfo.UserID, templateItem, d => d.DisplayText = displayText);

                await db.SaveChangesAsync();

                foreach (var item in templateItems)
                {
                    if (item.LinkedTemplateItemID.HasValue && item.LinkedTemplateItemID.Value == templateItem.TemplateItemID)
                    {
                        var itemGroup = DatabaseSelector.SelectTemplateGroup(db, item.TemplateGroupID);

                        InitHelper.ProxyWithCopyBack(item, d => { d.DisplayText = displayText; return d; }, d => LogLogic.LogChange(db.TransactionID, d.TemplateItemID, lockInfo.UserID, d, x => x.DisplayText = displayText));
                        // This stops at the first match, so if two items link to item 7, only the
                        // first fetched gets the text.
                        break;
                    }
                }

                // This save runs even when no linked item was found.
                await db.SaveChangesAsync();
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
