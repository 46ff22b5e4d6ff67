using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        /// <summary>
        /// Copies every default journal template into the company, but only while it has no
        /// journals, so repeated calls never add duplicates.
        /// </summary>
        public static async Task ImportJournalTemplates(this IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            // The lock is taken before the try, so a failed lock skips the finally and never
            // removes a lock this call does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // no more adding of journal templates
                if (db.SelectCompanyJournalsByCompany(companyID).Count > 0)
                    return;

                // setup journals from templates
                foreach (var defaultTemplate in db.SelectAllJournalTemplates())
                {
                    // create a new line
                    var companyJournal = new CompanyJournal();
                    db.CompanyJournal.Add(companyJournal);

                    // track line for changes
                    LogLogic.LogChange(db.TransactionID, companyJournal.CompanyJournalID, lockInfo.UserID, companyJournal, entity =>
                    {
                        // init default link from default template entity
                        entity.Init(defaultTemplate);

                        // fix master
                        entity.CompanyID = companyID;
                    });
                }

                // commit
                await db.SaveChangesAsync();
            }
            finally
            {
              // remove screen lock
              if (lockInfo.OnceOff)
                await Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Sets up a new company journal from a default journal template (its default link): the
        /// code, description and debit/credit display texts are taken over.
        /// </summary>
        private static void Init(this CompanyJournal companyJournal, Framework.Model.Entities.JournalTemplate defaultTemplate)
        {
            companyJournal.Code = defaultTemplate.Code;
            companyJournal.Description = defaultTemplate.Description;
            companyJournal.DRDisplayText = defaultTemplate.DRDisplayText;
            companyJournal.CRDisplayText = defaultTemplate.CRDisplayText;
        }

        /// <summary>
        /// Renames a calculation group and, for linked groups, the group text held by its items.
        /// </summary>
        public static async Task UpdateCalculationGroup(this IRenveFenDbContext db, int calculationGroupID, string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // fetch calculation group
                var calculationGroup = db.TrackCalculationGroup(calculationGroupID);

                // all items of template
                var allItems = db.SelectCalculationItemsByTemplate(calculationGroup.CalculationTemplateID);

                // track calculation group for changes
                LogLogic.LogChange(db.TransactionID, calculationGroup.CalculationGroupID, lockInfo.UserID, calculationGroup, entity =>
                {
                    entity.DisplayText = displayText;
                });
                await db.SaveChangesAsync();

                // Linked items carry the group name, so they are renamed only when the group is
                // flagged as linked; otherwise the group rename stays local.
                if (calculationGroup.LinkedItems)
                {
                    // affected calculated items
                    foreach (var calculationItem in allItems)
                        if (calculationItem.CalculationGroupID == calculationGroup.CalculationGroupID)
                            calculationItem.ProxyWithCopyBack(e => e,
                                entity =>
                            {
                                entity.DisplayText = displayText;
                            });
                    // Second save persists the copied-back names; the group rename is already
                    // saved, so a failure here leaves the group renamed but its items unchanged.
                    await db.SaveChangesAsync();
                }
            }
            finally
            {
              // remove screen lock
              if (lockInfo.OnceOff)
                await Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Renames one calculation item, then copies the new name onto every item of the same
        /// template that links to it, prefixed with that item's group name.
        /// </summary>
        public static async Task UpdateCalculationItem(this IRenveFenDbContext db, long calculationItemID, string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // fetch calculation item
                var calculationItem = db.TrackCalculationItem(calculationItemID);

                // need calculation group
                var calculationGroup = db.SelectCalculationGroup(calculationItem.CalculationGroupID);

                // all items of template
                var allItems = db.SelectCalculationItemsByTemplate(calculationGroup.CalculationTemplateID);

                // track calculation item for changes
                LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem, entity =>
                {
                    entity.DisplayText = displayText;
                });
                await db.SaveChangesAsync();

                // update linked items
                foreach (var item in allItems)
                    if (item.LinkedCalculationItemID.HasValue && item.LinkedCalculationItemID.Value == calculationItem.CalculationItemID)
                    {
                        // The group is looked up per linked item because it may differ from the
                        // renamed item's group.
                        var itemGroup = db.SelectCalculationGroup(item.CalculationGroupID);
                        item.ProxyWithCopyBack(e => e, entity =>
                            {
                                // A missing group gives an empty prefix, so the result starts with
                                // " - ", e.g. group "Income" and name "Rent" give "Income - Rent".
                                entity.DisplayText = "{0} - {1}".FormatInvariant(itemGroup?.DisplayText, displayText);
                            });
                    }
                await db.SaveChangesAsync();
            }
            finally
            {
              // remove screen lock
              if (lockInfo.OnceOff)
                await Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        /// <summary>
        /// Formats the string with the invariant culture, as string.Format(CultureInfo.InvariantCulture, ...).
        /// </summary>
        internal static string FormatInvariant(this string format, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }
    }
}
