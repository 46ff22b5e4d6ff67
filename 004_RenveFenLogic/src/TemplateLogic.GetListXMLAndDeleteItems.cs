/*
 * Builds compact XML strings for the client (a calculation template editor, the full classifier
 * list and the full classifier template list) and deletes single template items, company journals
 * and classifier tree branches. Each delete method follows the same order: take the screen lock,
 * load a tracked entity, remove it, log the delete with the context's transaction ID and the
 * lock's user, save, and then release the lock if it was taken for one operation only.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using ClassifierTree = RenveFen.Framework.Model.Entities.ClassifierTree;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        #region Client presentation

        #region Total Tax Elements

        #region Total Tax Elements Maintenance

        public static async Task<string> GetCalculationTemplateEditorXML(IRenveFenDbContext db, int companyID, int templateID, params string[] roles)
        {
            // The roles are passed through unchanged, so what the grid shows is decided inside
            // CreateCalculationTemplateEditorXML.
            GridResult gridResult = await TemplateLogic.CreateCalculationTemplateEditorXML(db, companyID, templateID, roles);

            // The result has root "u", with the local data first and the grid second, in the order
            // they are added.
            var xe = new XmlList("u");
            xe.Add(gridResult.LocalData);
            xe.Add(gridResult.Grid);

            // DisableFormatting leaves out indentation and line breaks, so the client gets the XML
            // as one line.
            string result = xe.ToXML().ToString(SaveOptions.DisableFormatting);
            return result;
        }
        #endregion

        public static async Task<string> GetClassifierListXML(IRenveFenDbContext db)
        {
            var classifiers = await RenveFen.Framework.Model.DatabaseSelector.SelectAllClassifiers(db);

            var xe = new XmlList("clsl");
            foreach (var classifier in classifiers)
            {
                // Each entity is copied into a new Data.Classifier, so the XML is built from that
                // type and not from the database entity.
                var clf = InitHelper.CopyFrom(new Data.Classifier(), classifier);
                xe.Add(clf);
            }

            string result = xe.ToXML().ToString(SaveOptions.DisableFormatting);
            return result;
        }

        public static async Task<string> GetClassifierTemplateListXML(IRenveFenDbContext db)
        {
            var classifierTemplates = await RenveFen.Framework.Model.DatabaseSelector.SelectAllClassifierTemplates(db);

            // An empty table still yields an empty "ctl" root, not null.
            var xe = new XmlList("ctl");
            foreach (var classifierTemplate in classifierTemplates)
            {
                var ctmpl = InitHelper.CopyFrom(new Data.ClassifierTemplate(), classifierTemplate);
                xe.Add(ctmpl);
            }

            string result = xe.ToXML().ToString(SaveOptions.DisableFormatting);
            return result;
        }

        #endregion Total Tax Elements

        #region Delete

        public static async Task DeleteTemplateItem(IRenveFenDbContext db, int templateItemID, LockInfo lockInfo)
        {
            // Check if locked, and lock for one operation
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // The lock is taken before the try, so if getting it throws, the finally block does
            // not run and no unlock is tried for a lock never taken.
            try
            {
                TemplateItem templateItem = DatabaseSelector.TrackTemplateItem(db, templateItemID);
                db.TemplateItem.Remove(templateItem);
                // The delete is logged before saving, with the context's transaction ID and the
                // user from the lock.
                LogLogic.LogDelete(db.TransactionID, templateItem, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            finally
            {
                // Release runs even when loading, removing or saving throws, but only for a
                // one-off lock; any other lock stays in place.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteCompanyJournal(IRenveFenDbContext db, long companyJournalID, LockInfo lockInfo)
        {
            // Check if locked, and lock for one operation
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The ID here is a long, unlike the int template item ID.
                CompanyJournal companyJournal = DatabaseSelector.TrackCompanyJournal(db, companyJournalID);
                db.CompanyJournal.Remove(companyJournal);
                LogLogic.LogDelete(db.TransactionID, companyJournal, lockInfo.UserID);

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

        public static async Task DeleteTemplateBranch(IRenveFenDbContext db, Guid branchID, LockInfo lockInfo)
        {
            // Check if locked, and lock for one operation
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Branches are keyed by Guid, not by a number.
                ClassifierTree templateBranch = DatabaseSelector.TrackClassifierTree(db, branchID);
                db.ClassifierTree.Remove(templateBranch);
                LogLogic.LogDelete(db.TransactionID, templateBranch, lockInfo.UserID);

                // Any failure here still reaches the finally block, so a one-off lock is not left
                // behind.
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

        #endregion Delete

        #endregion Client presentation
    }
}
