using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
	public static partial class TemplateLogic
	{
        /// <summary>
        /// Add A New Template Branch
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="lockInfo">The lock info.</param>
#if OTHER_VERSION // the copy built is TemplateLogic.cs; this one sets ClassifierTree.LinkType/DisplayMode from option types LinkType/DisplayMode that exist nowhere (ParentID mended to the 005 ParentClassifierTreeID)
        public static async Task AddTemplateBranch(IRenveFenDbContext db, int classifierTemplateID, Guid parentID, int classifierID, LockInfo lockInfo)
        {
            // The lock is taken outside the try. If acquiring it fails, the method exits before
            // the release step, so a lock this call never obtained is never removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception for_catch = null;
            try
            {
                var item = db.ClassifierTree.Create();

                // The change log takes an int key, so the branch's Guid is reduced to its hash
                // code. Two branches can share a log key.
                LogLogic.LogChange(db.TransactionID, item.ClassifierTreeID.GetHashCode(), lockInfo.UserID, item, x =>
                {
                    x.ClassifierTemplateID = classifierTemplateID;
                    x.ParentClassifierTreeID = parentID;
                    x.ClassifierID = classifierID;
                    // Link type and display mode are stored as text: the first storage value of
                    // each enum-like option, converted with ToString.
                    x.LinkType = LinkType.Child.StorageTypes.First().ToString();
                    x.DisplayMode = DisplayMode.Local.StorageTypes.First().ToString();
                });
            }
            catch (Exception ex)
            {
                // The exception is held rather than rethrown here so the once-off screen lock is
                // removed whether or not the change succeeded.
                for_catch = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            // ExceptionDispatchInfo rethrows the captured exception with its original stack trace,
            // after the once-off lock has already been released above.
            if (for_catch != null) ExceptionDispatchInfo.Capture(for_catch).Throw();
        }
#endif

        /// <summary>
        /// Add A New Template Item
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="templateGroupId">The id of the template group that the new item will belong to.</param>
        /// <param name="lockInfo">The lock info.</param>
#if OTHER_VERSION // the copy built is TemplateLogic.cs; this one is written for another model (TemplateItem.Format/Locked/ExcelLayoutExternalID and the option types CalcValueFormat/ExcelLayoutExternal exist nowhere)
        public static async Task AddTemplateItem(IRenveFenDbContext db, int templateGroupId, string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception for_catch = null;
            try
            {
                var item = db.TemplateItem.Create();

                LogLogic.LogChange(db.TransactionID, item.TemplateItemID, lockInfo.UserID, item, x =>
                {
                    x.TemplateGroupID = templateGroupId;
                    x.DisplayText = displayText;
                    // Sequence starts at 0 only as a placeholder. The group is renumbered just
                    // below, so the new item's final position comes from that pass.
                    x.Sequence = 0;
                    x.Format = CalcValueFormat.DefaultValue.Value;
                    x.Locked = false;
                    x.ExcelLayoutExternalID = ExcelLayoutExternal.Manual.StorageTypes.First();
                });
                // Renumbering runs after the new item's values are set, so that item is part of
                // the resequenced group.
                ModifyHelper.SequenceTemplateItemsInGroup(db, templateGroupId);
            }
            catch (Exception ex)
            {
                for_catch = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (for_catch != null) ExceptionDispatchInfo.Capture(for_catch).Throw();
        }
#endif

        public static async Task ChangeTemplateBranch(IRenveFenDbContext db, Guid branchID, Guid newParentID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception for_catch = null;
            try
            {
                var item = DatabaseSelector.TrackClassifierTree(db, branchID);

                // As with new branches, the Guid is hashed to fit the int log key.
                LogLogic.LogChange(db.TransactionID, item.ClassifierTreeID.GetHashCode(), lockInfo.UserID, item, x =>
                {
                    x.ParentClassifierTreeID = newParentID;
                });
                // This persists the parent change inside the try, so a save failure is rethrown
                // after the lock is released.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                for_catch = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (for_catch != null) ExceptionDispatchInfo.Capture(for_catch).Throw();
        }

        public static async Task CopyCalculationTemplates(IRenveFenDbContext db, int companyID, int copyCompanyID, LockInfo lockInfo, bool defaultTemplate, string templateName, bool CopyOneTemplate)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception for_catch = null;
            try
            {
                await CreateEachCalculationTemplate(db, companyID, copyCompanyID, lockInfo, defaultTemplate, templateName, CopyOneTemplate);
            }
            catch (Exception ex)
            {
                for_catch = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (for_catch != null) ExceptionDispatchInfo.Capture(for_catch).Throw();
        }

        public static async Task CopyJournalTemplates(IRenveFenDbContext db, int companyID, int copyCompanyID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception for_catch = null;
            try
            {
                var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyID);
                // Copying happens only when the target company has no journals yet. Once any
                // journal exists, repeat calls change nothing.
                if (companyJournals.Count <= 0)
                {
                    var companyTemplates = DatabaseSelector.SelectCompanyJournalsByCompany(db, copyCompanyID);
                    foreach (var companyTemplate in companyTemplates)
                    {
                        // Only source journals whose code matches either calculation code pattern
                        // are copied. All others are skipped.
                        if (CalculationLogic.CODE_REGEX1.IsMatch(companyTemplate.Code)
                            || CalculationLogic.CODE_REGEX2.IsMatch(companyTemplate.Code))
                        {
                            var newCompanyJournal = new CompanyJournal();
                            db.CompanyJournal.Add(newCompanyJournal);
                            LogLogic.LogChange(db.TransactionID, newCompanyJournal.CompanyJournalID, lockInfo.UserID, newCompanyJournal, x =>
                            {
                                x.CompanyID = companyID;
                                x.Code = companyTemplate.Code;
                                // The journal's required texts come from the source journal as well.
                                x.Description = companyTemplate.Description;
                                x.DRDisplayText = companyTemplate.DRDisplayText;
                                x.CRDisplayText = companyTemplate.CRDisplayText;
                                // (the 005 CompanyJournal holds no SelectionCondition) x.SelectionCondition = companyTemplate.SelectionCondition;
                                // (the 005 CompanyJournal holds no Freetext) x.Freetext = companyTemplate.Freetext;
                                // (the 005 CompanyJournal holds no RuleTypeID) x.RuleTypeID = companyTemplate.RuleTypeID;
                                // (other model:) copies always restart in the Start status with a
                                // queued message, whatever state the source journal was in.
                                // (the 005 CompanyJournal holds no Status; CompanyJournalStatus exists nowhere) x.Status = CompanyJournalStatus.Start.Value;
                                // (the 005 CompanyJournal holds no DefaultTemplate) x.DefaultTemplate = companyTemplate.DefaultTemplate;
                                // (the 005 CompanyJournal holds no ExampleOutputTemplateID) x.ExampleOutputTemplateID = companyTemplate.ExampleOutputTemplateID;
                                // (the 005 CompanyJournal holds no DefaultFormat) x.DefaultFormat = companyTemplate.DefaultFormat;
                                // (other model:) the navigation property is cleared while the foreign
                                // key ID is kept, so the copy points at the existing output template
                                // by ID and does not carry over the source's related object.
                                // (the 005 CompanyJournal holds no ExampleOutputTemplate) x.ExampleOutputTemplate = null;
                                // (the 005 CompanyJournal holds no ErrorMessage) x.ErrorMessage = "Queued and waiting to run.";
                            });
                        }
                    }
                    // One save covers every copied journal. It runs even when no source code
                    // matched.
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                for_catch = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (for_catch != null) ExceptionDispatchInfo.Capture(for_catch).Throw();
        }
    }
}
