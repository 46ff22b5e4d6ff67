/*
 * Updates a classifier template, a classifier, a company journal or a journal template, each under
 * a screen lock. Every method follows the same order: get the lock or fail, load a tracked entity
 * by ID, apply the new values through LogLogic.LogChange, save, and then release the lock in a
 * finally block if it is a once-off lock. LogChange receives the context's TransactionID, the
 * entity ID, the user ID and a lambda that sets the fields, so the logged change and the save
 * share the same context.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;

using E = RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        public static async Task UpdateClassifierTemplate(IRenveFenDbContext db, ClassifierTemplate template, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if GetLockOrFail throws, the finally
            // block does not run and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var dbTemp = DatabaseSelector.TrackClassifierTemplate(db, template.ID);

                // Only the name is copied from the incoming template; no other field of it is
                // used.
                LogLogic.LogChange(db.TransactionID, dbTemp.ClassifierTemplateID, lockInfo.UserID, dbTemp, t =>
                {
                    t.TemplateName = template.Name;
                });

                await db.SaveChangesAsync();
            }
            finally
            {
                // The lock is released even when saving throws, but only when OnceOff is set;
                // otherwise the lock stays in place for the caller.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task UpdateClassifier(IRenveFenDbContext db, Classifier classifier, LockInfo lockInfo, params string[] roles)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var dbClass = DatabaseSelector.TrackClassifier(db, classifier.ID);

                // This checks the stored record's code, not the incoming one. For example, a
                // stored code of 9999 throws unless roles contains exactly "System Administrator",
                // while a stored code of 10000 passes. Empty roles count as a non-administrator.
                if (dbClass.Code < 10000 && !roles.Contains("System Administrator"))
                    throw new ValidationException("You do not have permissions to edit a classifier with a code less than 10000");

                // The stored IsSystemClassifier flag is checked, so a classifier that is already a
                // system classifier can only be edited by an administrator.
                if (dbClass.IsSystemClassifier && !roles.Contains("System Administrator"))
                    throw new ValidationException("You do not have permissions to edit a system classifier");

                // Code and IsSystemClassifier are overwritten after the checks, and the new values
                // are not checked here.
                LogLogic.LogChange(db.TransactionID, dbClass.ClassifierID, lockInfo.UserID, dbClass, t =>
                {
                    t.ClassifierName = classifier.Name;
                    t.Code = classifier.Code;
                    t.IsSystemClassifier = classifier.IsSystemClassifier;
                });

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task UpdateCompanyJournal(IRenveFenDbContext db, long companyJournalID, string description, string drJournal,
            string crJournal, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var dbCJ = DatabaseSelector.TrackCompanyJournal(db, companyJournalID);

                LogLogic.LogChange(db.TransactionID, dbCJ.CompanyJournalID, lockInfo.UserID, dbCJ, u =>
                {
                    u.Description = description;
                    u.DRDisplayText = drJournal;
                    u.CRDisplayText = crJournal;
                });

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task UpdateJournalTemplate(IRenveFenDbContext db, int journalTemplateID, string description, string drJournal,
            string crJournal, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // This follows the same steps as UpdateCompanyJournal, but the ID here is an int
                // rather than a long.
                var dbCJ = DatabaseSelector.TrackJournalTemplate(db, journalTemplateID);

                LogLogic.LogChange(db.TransactionID, dbCJ.JournalTemplateID, lockInfo.UserID, dbCJ, u =>
                {
                    u.Description = description;
                    u.DRDisplayText = drJournal;
                    u.CRDisplayText = crJournal;
                });

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
