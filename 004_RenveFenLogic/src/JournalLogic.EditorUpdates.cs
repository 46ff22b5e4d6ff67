/*
 * Lets editor screens change text on the company journal that a tax journal item belongs to. Each
 * method takes the screen lock described by lockInfo, loads the item to find its journal, and
 * passes the new text to LogLogic.LogChange as an edit on that journal. It then saves, and
 * releases a once-off lock afterwards whether or not the save succeeded.
 */
using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class JournalLogic
    {
        #region Description Edit
        public async static Task UpdateEditorDescription(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if this call throws, the finally block
            // does not run and no lock is released here.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                TaxJournalItem item = DatabaseSelector.SelectTaxJournalItem(db, currentItemID);
                
                // Only the item's CompanyJournalID is used, so the new value lands on the parent
                // journal, not on the item itself.
                CompanyJournal journal = DatabaseSelector.TrackCompanyJournal(db, item.CompanyJournalID);

                // The field assignment is handed over as a delegate together with the transaction
                // ID, journal ID and user ID, so the change goes through LogLogic rather than
                // being set directly.
                LogLogic.LogChange(db.TransactionID, journal.CompanyJournalID, lockInfo.UserID, journal,
                    j =>
                    {
                        j.Description = newValue;
                    });

                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are removed here; any other lock is left in place after the
                // edit.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        #endregion
        
        #region CRJournal Edit
        public async static Task UpdateEditorCRJournal(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                TaxJournalItem item = DatabaseSelector.SelectTaxJournalItem(db, currentItemID);

                CompanyJournal journal = DatabaseSelector.TrackCompanyJournal(db, item.CompanyJournalID);

                LogLogic.LogChange(db.TransactionID, journal.CompanyJournalID, lockInfo.UserID, journal,
                    j =>
                    {
                        // Writes CRDisplayText; otherwise the steps match UpdateEditorDescription.
                        j.CRDisplayText = newValue;
                    });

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
        #endregion
        
        #region DTCEditor Edit
        public async static Task UpdateDTCEditorDescription(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                TaxJournalItem item = DatabaseSelector.SelectTaxJournalItem(db, currentItemID);

                CompanyJournal journal = DatabaseSelector.TrackCompanyJournal(db, item.CompanyJournalID);

                LogLogic.LogChange(db.TransactionID, journal.CompanyJournalID, lockInfo.UserID, journal,
                    j =>
                    {
                        // Writes Description, the same field UpdateEditorDescription writes,
                        // through identical steps.
                        j.Description = newValue;
                    });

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
        #endregion
    }
}
