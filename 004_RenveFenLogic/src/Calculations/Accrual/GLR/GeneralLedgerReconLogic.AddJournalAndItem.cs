/*
 * Adds general ledger reconciliation records under a header: a journal whose debit and credit both
 * point at one item, a new item, or a journal between two given items. Each method first takes the
 * lock described by lockInfo, saves its record, and in a finally block removes the screen lock
 * when lockInfo.OnceOff is set, so a failed save still releases a one-off lock.
 */
using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic.Calculations.Accrual.GLR {
#pragma warning disable CS1591
    public static partial class GeneralLedgerReconLogic {
        public static async Task AddGLRJournal(IRenveFenDbContext db, int glrHeaderID, long glrItemID, LockInfo lockInfo) {
            // If the lock cannot be obtained, the method returns before the try block, so no
            // record is created and the finally block does not run.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try {
                GLRJournal glrJournal = db.GLRJournal.Create();
                // The field assignments run through LogLogic.LogChange with the ID read before the
                // journal is added, and no creation or modification dates are set here.
                LogLogic.LogChange(db.TransactionID, glrJournal.GLRJournalID, lockInfo.UserID, glrJournal, x => {
                    x.CRItemID = glrItemID;
                    x.DRItemID = glrItemID;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.GLRHeaderID = glrHeaderID;
                });
                db.GLRJournal.Add(glrJournal);
                await db.SaveChangesAsync();
            } finally {
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task AddGLRItem(IRenveFenDbContext db, int glrHeaderID, string description, LockInfo lockInfo) {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try {
                GLRItem glrItem = db.GLRItem.Create();
                // Here the add and SaveChanges happen inside the LogChange callback, so the item
                // is stored as part of logging the change.
                LogLogic.LogChange(db.TransactionID, glrItem.GLRItemID, lockInfo.UserID, glrItem, x => {
                    x.Description = description;
                    // 999999 is assigned first, and after the save ModifyHelper.SequenceGLRItems
                    // is run over the header's items.
                    x.Sequence = 999999;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;
                    x.GLRHeaderID = glrHeaderID;
                    db.GLRItem.Add(x);
                    db.SaveChanges();
                });
                ModifyHelper.SequenceGLRItems(db, glrHeaderID);
            } finally {
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Unlike AddGLRJournal, this sets separate debit and credit items, sets dates, and does
        /// not go through LogLogic.
        /// </summary>
        public static async Task AddGLRJournal2(IRenveFenDbContext db, int glrHeaderID, long debitGLRItemID, long creditGLRItemID, LockInfo lockInfo) {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try {
                GLRJournal glrJournal = db.GLRJournal.Create();
                glrJournal.DRItemID = debitGLRItemID;
                glrJournal.CRItemID = creditGLRItemID;
                // A new journal always starts with a value of zero.
                glrJournal.Value = 0;
                glrJournal.CreatedByUserID = lockInfo.UserID;
                glrJournal.DateCreated = DateTime.Now;
                glrJournal.ModifiedByUserID = lockInfo.UserID;
                glrJournal.DateModified = glrJournal.DateCreated;
                glrJournal.GLRHeaderID = glrHeaderID;
                db.GLRJournal.Add(glrJournal);
                await db.SaveChangesAsync();
            } finally {
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
