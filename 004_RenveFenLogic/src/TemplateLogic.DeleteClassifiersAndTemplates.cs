/*
 * Deletes classifiers, classifier templates, all of a company's calculation templates and
 * journals, and single calculation items. Every method takes the lock described by lockInfo
 * through AccessLogic.GetLockOrFail and stages its removals on the context. It then commits them
 * with a single SaveChangesAsync and, in a finally block, releases the lock only when it is marked
 * OnceOff. Permission and precondition checks run before the lock is taken, so a rejected call
 * never holds a lock.
 */
using AutoMapper;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors.Controls;
using MoreLinq;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        /// <summary>
        /// Role checks use an exact match on the string "System Administrator"; without it, a code
        /// of 9999 is rejected while 10000 passes.
        /// </summary>
        public static async Task DeleteClassifier(IRenveFenDbContext db, int classifierID, LockInfo lockInfo, string[] roles)
        {
            var classifier = RenveFen.Framework.Model.DatabaseSelector.SelectClassifier(db, classifierID);

            if (classifier.Code < 10000 && !roles.Contains("System Administrator"))
            {
                throw new ValidationException("You do not have permissions to delete a classifier with a code less than 10000");
            }

            if (classifier.IsSystemClassifier && !roles.Contains("System Administrator"))
            {
                throw new ValidationException("You do not have permissions to delete a system classifier");
            }

            // If GetLockOrFail throws, the try block is never entered, so no lock removal is
            // attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The earlier selected copy is used only for the checks; removal goes through the
                // instance the context tracks.
                var trackedClassifier = RenveFen.Framework.Model.DatabaseSelector.TrackClassifier(db, classifierID);

                db.Classifier.Remove(trackedClassifier);

                // The delete is logged under the context's transaction ID before saving, so the
                // log entry and the removal belong to the same unit of work.
                LogLogic.LogDelete(db.TransactionID, trackedClassifier, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            finally
            {
                // Runs even when saving fails, so a once-off lock is not left behind; other locks
                // stay with the caller.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        public static async Task DeleteClassifierTemplate(IRenveFenDbContext db, int classifierTemplateID, LockInfo lockInfo)
        {
            var classifierTreeData = RenveFen.Framework.Model.DatabaseSelector.SelectClassifierTreeByTemplate(db, classifierTemplateID);

            // A count of 2 or more means classifications remain besides the single tree row
            // removed below, so the template is refused.
            if (classifierTreeData.Count > 1)
                throw new ValidationException("You must delete all classifications in this template first.");

            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The tree row goes before its template, and both removals are committed together.
                var classifierTree = RenveFen.Framework.Model.DatabaseSelector.TrackClassifierTree(db, classifierTreeData[0].ClassifierTreeID);

                db.ClassifierTree.Remove(classifierTree);

                LogLogic.LogDelete(db.TransactionID, classifierTree, lockInfo.UserID);

                var classifierTemplate = RenveFen.Framework.Model.DatabaseSelector.TrackClassifierTemplate(db, classifierTemplateID);

                db.ClassifierTemplate.Remove(classifierTemplate);

                LogLogic.LogDelete(db.TransactionID, classifierTemplate, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task DeleteAllCalculationTemplates(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // These helpers take the context and company ID, and their removals are committed
                // by the single save below: calculation items, then groups, then templates, then
                // company journals.
                RenveFen.Framework.Model.ModifyHelper.DeleteCalculationItemsByCompany(db, companyID);
                RenveFen.Framework.Model.ModifyHelper.DeleteCalculationGroupsByCompany(db, companyID);
                RenveFen.Framework.Model.ModifyHelper.DeleteCalculationTemplatesByCompany(db, companyID);
                RenveFen.Framework.Model.ModifyHelper.DeleteCompanyJournalsByCompany(db, companyID);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        public static async Task DeleteAllCompanyJournals(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Each tracked journal of the company is removed and logged one at a time; a
                // company with no journals still reaches the save.
                foreach (var companyJournal in RenveFen.Framework.Model.DatabaseSelector.TrackCompanyJournalsByCompany(db, companyID))
                {
                    db.CompanyJournal.Remove(companyJournal);
                    LogLogic.LogDelete(db.TransactionID, companyJournal, lockInfo.UserID);
                }
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        public static async Task DeleteCalculationItem(IRenveFenDbContext db, long calculationItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The item is looked up by its long ID inside the lock, so it is read only while
                // the lock is held.
                var calculationItemTracked = RenveFen.Framework.Model.DatabaseSelector.TrackCalculationItem(db, calculationItemID);

                db.CalculationItem.Remove(calculationItemTracked);

                LogLogic.LogDelete(db.TransactionID, calculationItemTracked, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
