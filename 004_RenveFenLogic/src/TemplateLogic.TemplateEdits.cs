using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;
using Classifier = RenveFen.Data.Classifier;
using ClassifierTemplate = RenveFen.Data.ClassifierTemplate;
using ClassifierTree = RenveFen.Framework.Model.Entities.ClassifierTree;

namespace RenveFen.Logic
{
    /// <summary>
    /// Edits to calculation items, calculation groups and journals take a screen lock through
    /// AccessLogic before changing anything. When the lock is flagged OnceOff, it is released in a
    /// finally block, so it is freed even if the edit throws. Classifier and classifier-template
    /// edits take no lock and save immediately.
    /// </summary>
    public static partial class TemplateLogic
    {
        #region CalculationItemExpressionItems

        /// <summary>
        /// Returns every expression item of one calculation group. The query runs at once, so the
        /// caller receives a materialised list rather than a deferred query.
        /// </summary>
#if NOT_YET_COMPILING // another program version: CalculationItemExpressionItem / FieldTypeEnum exist nowhere
        public static List<CalculationItemExpressionItem> GetCalculationItemExpressionItems(IRenveFenDbContext db, int calculationGroupID)
        {
            return (from x in db.CalculationItemExpressionItem where x.CalculationGroupID == calculationGroupID select x).ToList();
        }
#endif

        #endregion

        #region CalculationItem

        /// <summary>
        /// Creates a new calculation item in the group with only its display text and audit fields
        /// set. The group is then resequenced so that sequence numbers stay consistent.
        /// </summary>
        public async static Task AddCalculationItem(IRenveFenDbContext db, int calculationGroupID, string displayText, LockInfo lockInfo)
        {
            // Throws if the lock cannot be taken. Nothing in the try block runs in that case, so
            // the finally block does not release a lock this call never held.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calculationItem = db.CalculationItem.Create();
                db.CalculationItem.Add(calculationItem);
                // The item ID is read from a freshly created entity before it is saved, so the
                // logged key is whatever Create gives it at this point.
                LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                    x =>
                    {
                        x.CalculationGroupID = calculationGroupID;
                        x.DisplayText = displayText;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });

                // Resequencing runs after the new item is saved so that its query includes it in the
                // renumbering.
                await db.SaveChangesAsync();
                ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calculationGroupID);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Copies every setting of an existing item into a new item in the same group. The new
        /// display text has the form "&lt;displayText&gt; - &lt;source text&gt;"; for example,
        /// "Copy" and "Tax" give "Copy - Tax".
        /// </summary>
#if NOT_YET_COMPILING // another program version: CalculationItem.AlternateColumnIDToStoreMasterClassifierTableID, CalculationItem.AlternateColumnToStoreMasterClassifierTableID, CalculationItem.AlternateRetentionPeriodEnum, CalculationItem.AlternateRetentionPeriodToStoreMasterClassifierTableValue, CalculationItem.AlternateTenantLevelTypeToStoreMasterClassifierTableID, CalculationItem.AlternateUltimateParentClassifierID, CalculationItem.AssociationMasterFieldID, CalculationItem.ClassifierGroupID ... exist nowhere
        public static async Task CopyCalculationItem(IRenveFenDbContext db, long calculationItemID, string displayText,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Single throws if the source item does not exist, and that happens before any
                // change is made.
                var so = db.CalculationItem.Single(x => x.CalculationItemID == calculationItemID);

                var calculationItem = db.CalculationItem.Create();
                LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                    x =>
                    {
                        x.CalculationGroupID = so.CalculationGroupID;

                        x.CompanyBasedDescription = so.CompanyBasedDescription;
                        x.AssociationMasterFieldID = so.AssociationMasterFieldID;

                        x.IsExpression = so.IsExpression;
                        x.UsedInExpression = so.UsedInExpression;

                        x.MasterTableID = so.MasterTableID;
                        x.TenantLevelEnum = so.TenantLevelEnum;
                        x.DisplayText = string.Format("{0} - {1}", displayText, so.DisplayText);
                        x.CorrelationID = so.CorrelationID;
                        // The source sequence number is copied, so the two items share a number
                        // until the resequence below.
                        x.SequenceNo = so.SequenceNo;
                        x.HasBeenSetup = so.HasBeenSetup;
                        x.IsLegacy = so.IsLegacy;
                        x.ReferenceSystemName = so.ReferenceSystemName;
                        x.DataTypeEnum = so.DataTypeEnum;
                        x.DefaultCalculationItemValue = so.DefaultCalculationItemValue;
                        x.IsStoredInAlternateColumn = so.IsStoredInAlternateColumn;
                        x.IsReadOnly = so.IsReadOnly;
                        x.IsRequired = so.IsRequired;
                        x.IsHidden = so.IsHidden;
                        x.ValidationEnabled = so.ValidationEnabled;
                        x.FieldTypeEnum = so.FieldTypeEnum;
                        x.DropDownVirtualCalculationItemID = so.DropDownVirtualCalculationItemID;
                        x.ClassifierGroupID = so.ClassifierGroupID;
                        x.DropdownListCalculationGroupID = so.DropdownListCalculationGroupID;
                        x.DropdownListCalculationItemValueColumnID = so.DropdownListCalculationItemValueColumnID;
                        x.DropdownListCalculationItemDisplayColumnID = so.DropdownListCalculationItemDisplayColumnID;
                        x.DropdownListCalculationItemIDColumnID = so.DropdownListCalculationItemIDColumnID;
                        x.LookupTableID = so.LookupTableID;
                        x.LookupTableColumnID = so.LookupTableColumnID;
                        x.IsLeadingColumnInLookupGroup = so.IsLeadingColumnInLookupGroup;
                        x.AlternateColumnToStoreMasterClassifierTableID = so.AlternateColumnToStoreMasterClassifierTableID;
                        x.AlternateColumnIDToStoreMasterClassifierTableID = so.AlternateColumnIDToStoreMasterClassifierTableID;
                        x.AlternateTenantLevelTypeToStoreMasterClassifierTableID = so.AlternateTenantLevelTypeToStoreMasterClassifierTableID;
                        x.AlternateRetentionPeriodEnum = so.AlternateRetentionPeriodEnum;
                        x.IsCorporateGroupBased = so.IsCorporateGroupBased;
                        x.AlternateRetentionPeriodToStoreMasterClassifierTableValue = so.AlternateRetentionPeriodToStoreMasterClassifierTableValue;
                        x.IsRequiredAssociation = so.IsRequiredAssociation;
                        x.MasterClassifierTypeID = so.MasterClassifierTypeID;
                        x.RetentionPeriodEnum = so.RetentionPeriodEnum;
                        x.MasterTableColumnID = so.MasterTableColumnID;
                        x.ReferenceTable = so.ReferenceTable;
                        x.LookupGroupID = so.LookupGroupID;
                        x.DoNotRecalc = so.DoNotRecalc;
                        x.InputParameterID = so.InputParameterID;

                        x.DistributeEvenly = so.DistributeEvenly;
                        x.Distribute01 = so.Distribute01;
                        x.Distribute02 = so.Distribute02;
                        x.Distribute03 = so.Distribute03;
                        x.Distribute04 = so.Distribute04;
                        x.Distribute05 = so.Distribute05;
                        x.Distribute06 = so.Distribute06;
                        x.Distribute07 = so.Distribute07;
                        x.Distribute08 = so.Distribute08;
                        x.Distribute09 = so.Distribute09;
                        x.Distribute10 = so.Distribute10;
                        x.Distribute11 = so.Distribute11;
                        x.Distribute12 = so.Distribute12;

                        x.IsCopiedFromCompanyTemplate = so.IsCopiedFromCompanyTemplate;
                        x.StatementParagraphID = so.StatementParagraphID;
                        x.StatementSpecialParagraphType = so.StatementSpecialParagraphType;
                        x.UltimateParentMasterTableID = so.UltimateParentMasterTableID;
                        x.UltimateParentClassifierID = so.UltimateParentClassifierID;
                        x.AlternateUltimateParentClassifierID = so.AlternateUltimateParentClassifierID;

                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    }
                );

                // Resequences the source item's group, which is also the group of the copy.
                ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, so.CalculationGroupID);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Changes only the display text and the audit fields.
        /// </summary>
        public static async Task ModifyCalculationItem(IRenveFenDbContext db, long calculationItemID, string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calculationItem = DatabaseSelector.TrackCalculationItem(db, calculationItemID);
                LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                    x =>
                    {
                        x.DisplayText = displayText;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Overwrites all the validation flags, the field type and the lookup group together. A
        /// null lookupGroupID clears the lookup group.
        /// </summary>
#if NOT_YET_COMPILING // another program version: CalculationItemExpressionItem / FieldTypeEnum exist nowhere
        public static async Task ModifyCalculationItemValidation(IRenveFenDbContext db, long calculationItemID, bool isRequired, bool isReadOnly, bool isHidden, FieldTypeEnum fieldTypeEnum, int? lookupGroupID, bool validationEnabled, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calculationItem = DatabaseSelector.TrackCalculationItem(db, calculationItemID);
                LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                    x =>
                    {
                        x.IsRequired = isRequired;
                        x.IsReadOnly = isReadOnly;
                        x.IsHidden = isHidden;
                        x.ValidationEnabled = validationEnabled;
                        x.FieldTypeEnum = fieldTypeEnum;
                        x.LookupGroupID = lookupGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Points the item at another statement paragraph. Only that link and the audit fields
        /// change.
        /// </summary>
#if NOT_YET_COMPILING // another program version: CalculationItem.StatementParagraphID exist nowhere
        public static async Task ModifyCalculationItemStatementParagraph(IRenveFenDbContext db, long calculationItemID, int statementParagraphID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calculationItem = DatabaseSelector.TrackCalculationItem(db, calculationItemID);
                LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                    x =>
                    {
                        x.StatementParagraphID = statementParagraphID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.DeleteClassifiersAndTemplates.cs
        /// <summary>
        /// Deleting an item runs in a fixed order: its detail rows are removed, journal references
        /// to it are cleared, the item is removed, and the group is resequenced. Clearing the
        /// references first means no journal is left pointing at the deleted item.
        /// </summary>
        public static async Task DeleteCalculationItem(IRenveFenDbContext db, long calculationItemID, LockInfo lockInfo)
        {
            // Fetched before the lock is taken. The delete log entries below use this metadata,
            // not a tracked entity.
            var meta = db.GetObjectMeta(DbObjectEnum.CalculationItem);

            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Detail up.
                var detail = db.CalculationItemDetail.Where(x => x.CalculationItemID == calculationItemID).ToList();
                foreach (var subject in detail)
                {
                    LogLogic.LogChange(db.TransactionID, meta, subject.CalculationItemDetailID, lockInfo.UserID,
                        Table.Delete);
                    db.CalculationItemDetail.Remove(subject);
                }

                // Associated with template company journal.
                var tempCompanyTemplate = db.CompanyJournal.Where(x =>
                        x.DRCalculationItemID == calculationItemID || x.CRCalculationItemID == calculationItemID)
                    .ToList();
                // A journal that used this item on either its DR side or its CR side has both
                // sides cleared, together with its master links and override state. It is not only
                // the matching side that is cleared.
                foreach (var subject in tempCompanyTemplate)
                {
                    // These changes are logged under the deleted item's ID, not the journal's own
                    // ID.
                    LogLogic.LogChange(db.TransactionID, calculationItemID, lockInfo.UserID, subject, x =>
                    {
                        x.DRCalculationItemID = null;
                        x.CRCalculationItemID = null;
                        x.CompanyMasterCalculationItemID = null;
                        x.CompanyMasterClassifierID = null;

                        x.CompanyHasOverriddenValue = false;
                        x.IsExcludedFromTaxPayableBalancing = false;

                        x.SpecialJournalTypeEnum = SpecialJournalType.None;
                        x.OverriddenInCompanyID = null;

                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }

                // Associated with template journal.
                var tempTemplate = db.JournalTemplate.Where(x =>
                        x.DRCalculationItemID == calculationItemID || x.CRCalculationItemID == calculationItemID)
                    .ToList();
                // Template journals are cleared the same way as company journals. They have no
                // override fields to reset.
                foreach (var subject in tempTemplate)
                {
                    LogLogic.LogChange(db.TransactionID, calculationItemID, lockInfo.UserID, subject, x =>
                    {
                        x.DRCalculationItemID = null;
                        x.CRCalculationItemID = null;
                        x.MasterCalculationItemID = null;
                        x.MasterClassifierID = null;

                        x.IsExcludedFromTaxPayableBalancing = false;

                        x.SpecialJournalTypeEnum = SpecialJournalType.None;

                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }

                // Delete item.
                var calculationItem = db.CalculationItem.Single(x => x.CalculationItemID == calculationItemID);
                // The group ID is captured before removal because the entity is no longer usable
                // for this once it is removed.
                var calculationGroupID = calculationItem.CalculationGroupID;

                LogLogic.LogChange(db.TransactionID, meta, calculationItem.CalculationItemID, lockInfo.UserID,
                    Table.ItemDelete);
                db.CalculationItem.Remove(calculationItem);

                // Resequence.
                ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calculationGroupID);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        #endregion

        #region CalculationGroup

        /// <summary>
        /// Creates a calculation group with a display name and an internal name. No items are added
        /// to it.
        /// </summary>
#if NOT_YET_COMPILING // another program version: CalculationGroup.Name exist nowhere
        public static async Task AddCalculationGroup(IRenveFenDbContext db, string displayText, string name, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calculationGroup = db.CalculationGroup.Create();
                LogLogic.LogChange(db.TransactionID, calculationGroup.CalculationGroupID, lockInfo.UserID, calculationGroup,
                    x =>
                    {
                        x.DisplayText = displayText;
                        x.Name = name;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Changes only the display text and the audit fields.
        /// </summary>
        public static async Task ModifyCalculationGroup(IRenveFenDbContext db, int calculationGroupID, string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calculationGroup = DatabaseSelector.TrackCalculationGroup(db, calculationGroupID);
                LogLogic.LogChange(db.TransactionID, calculationGroup.CalculationGroupID, lockInfo.UserID, calculationGroup,
                    x =>
                    {
                        x.DisplayText = displayText;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion

        #region JournalTemplate

        /// <summary>
        /// Gives a company one journal for every cached journal template except those of the
        /// Bracket grouping type. Each new journal copies the template's description, DR and CR
        /// texts and code. Calling this twice adds a second set of journals.
        /// </summary>
#if NOT_YET_COMPILING // another program version: DatabaseCacheLogic, GroupingDataTypeEnum exist nowhere
        public async static Task AddDefaultJournals(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Selects the company before anything is created, so a missing company would
                // surface here before any journal is made.
                var thisCompany = await DatabaseSelector.SelectCompany(db, companyID);

                var templateCache = await DatabaseCacheLogic.GetJournalTemplates(db);

                var templates = templateCache.Where(x => x.GroupingDataTypeEnum != GroupingDataTypeEnum.Bracket);

                foreach (var defaultTemplate in templates)
                {
                    var companyJournal = db.CompanyJournal.Create();

                    LogLogic.LogChange(db.TransactionID, companyJournal.CompanyJournalID, lockInfo.UserID, companyJournal, x =>
                    {
                        x.CompanyID = companyID;
                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = DateTime.Now;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = x.DateCreated;

                        x.Description = defaultTemplate.Description;
                        x.DRDisplayText = defaultTemplate.DRDisplayText;
                        x.CRDisplayText = defaultTemplate.CRDisplayText;
                        x.Code = defaultTemplate.Code;

                        // Added inside the logged change, so each journal is attached to the
                        // context as soon as its fields are set.
                        db.CompanyJournal.Add(x);
                    }
                    );
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Adds a duplicate of an existing company journal to the given company. The source is
        /// looked up in the cache and can belong to a different company.
        /// </summary>
#if NOT_YET_COMPILING // another program version: DatabaseCacheLogic exist nowhere
        public async static Task CopyJournal(IRenveFenDbContext db, int companyID, int companyJournalID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var thisCompany = await DatabaseSelector.SelectCompany(db, companyID);

                var companyTemplateCache = await DatabaseCacheLogic.GetCompanyJournals(db);

                // Single throws if the journal ID is not in the cache.
                var companyTemplate = companyTemplateCache.Single(x => x.CompanyJournalID == companyJournalID);

                var myTemplate = db.CompanyJournal.Create();

                LogLogic.LogChange(db.TransactionID, myTemplate.CompanyJournalID, lockInfo.UserID, myTemplate, x =>
                {
                    x.CompanyID = companyID;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;

                    x.Description = companyTemplate.Description;
                    x.DRDisplayText = companyTemplate.DRDisplayText;
                    x.CRDisplayText = companyTemplate.CRDisplayText;
                    x.Code = companyTemplate.Code;

                    db.CompanyJournal.Add(x);
                }
                );
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }


        }
#endif

        /// <summary>
        /// Updates a template journal's description and its DR and CR texts.
        /// </summary>
        public static async Task ModifyJournalTemplate(IRenveFenDbContext db, int journalTemplateID, string description, string drJournal, string crJournal, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var journalTemplate = DatabaseSelector.TrackJournalTemplate(db, journalTemplateID);
            LogLogic.LogChange(db.TransactionID, journalTemplate.JournalTemplateID, lockInfo.UserID, journalTemplate,
                x =>
                {
                    x.Description = description;
                    x.DRDisplayText = drJournal;
                    x.CRDisplayText = crJournal;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
        }

        /// <summary>
        /// Updates a company journal's description and its DR and CR texts.
        /// </summary>
        public static async Task ModifyCompanyJournal(IRenveFenDbContext db, int companyJournalID, string description, string drJournal, string crJournal, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var companyJournal = DatabaseSelector.TrackCompanyJournal(db, companyJournalID);

                LogLogic.LogChange(db.TransactionID, companyJournal.CompanyJournalID, lockInfo.UserID, companyJournal, x =>
                {
                    x.Description = description;
                    x.DRDisplayText = drJournal;
                    x.CRDisplayText = crJournal;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion

        #region Classifier

        /// <summary>
        /// Validation happens before anything is created. The code must be greater than 0 and the
        /// name must not be blank. Codes below 10000 and system classifiers need the "System
        /// Administrator" role. The role match is exact and case-sensitive, because it uses
        /// Contains on the array.
        /// </summary>
        public static async Task AddClassifier(IRenveFenDbContext db, Classifier classifier, LockInfo lockInfo, string[] roles)
        {
            var classifiers = await DatabaseSelector.SelectAllClassifiers(db);

            if (classifier.Code <= 0)
                throw new ValidationException("Classifier code must have a value greater than zero");

            if (string.IsNullOrWhiteSpace(classifier.Name))
                throw new ValidationException("Classifier name must have a value");

            if (classifier.Code < 10000 && !roles.Contains("System Administrator"))
                throw new ValidationException(
                    "You do not have permissions to create a classifier with a code less than 10000");

            if (classifier.IsSystemClassifier && !roles.Contains("System Administrator"))
                throw new ValidationException(
                    "You do not have permissions to create a system classifier");

            // The new classifier is saved straight away, with no screen lock taken.
            var nEntity = db.Classifier.Create();

            nEntity.CreatedByUserID = lockInfo.UserID;
            nEntity.DateCreated = DateTime.Now;
            nEntity.ModifiedByUserID = lockInfo.UserID;
            nEntity.DateModified = nEntity.DateCreated;

            nEntity.Code = classifier.Code;
            nEntity.ClassifierName = classifier.Name;
            nEntity.IsSystemClassifier = classifier.IsSystemClassifier;

            db.Classifier.Add(nEntity);

            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Updates the code and the name. The system flag is not changed here, and the role rules
        /// applied when adding are not checked again.
        /// </summary>
#if NOT_YET_COMPILING // another program version: Classifier.ClassifierID exist nowhere
        public static async Task ModifyClassifier(IRenveFenDbContext db, Classifier classifier, LockInfo lockInfo)
        {
            var classifiers = await DatabaseSelector.SelectAllClassifiers(db);
            var thisClassifier = classifiers.Single(x => x.ClassifierID == classifier.ClassifierID);

            LogLogic.LogChange(db.TransactionID, thisClassifier.ClassifierID, lockInfo.UserID, thisClassifier, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                x.Code = classifier.Code;
                x.ClassifierName = classifier.Name;
            });

            await db.SaveChangesAsync();
        }
#endif

        /// <summary>
        /// A classifier cannot be deleted while any classifier tree uses it. Otherwise it is
        /// removed and saved at once.
        /// </summary>
#if NOT_YET_COMPILING // another program version: Classifier.ClassifierID, ClassifierLogic exist nowhere
        public static async Task DeleteClassifier(IRenveFenDbContext db, Classifier classifier, LockInfo lockInfo)
        {
            var usedClassifiers = await ClassifierLogic.GetUsedClassifiers(db);

            if (usedClassifiers.Contains(classifier.ClassifierID))
                throw new ValidationException("Cannot delete a classfier that is being used as part of a classifier tree.");

            var classifiers = await DatabaseSelector.SelectAllClassifiers(db);
            var thisClassifier = classifiers.Single(x => x.ClassifierID == classifier.ClassifierID);

            db.Classifier.Remove(thisClassifier);

            await db.SaveChangesAsync();
        }
#endif

        /// <summary>
        /// Saves the template first so that its generated ID exists. Only then is it used for the
        /// template's root tree node, which has no parent.
        /// </summary>
        public static async Task AddClassifierTemplate(IRenveFenDbContext db, ClassifierTemplate template, LockInfo lockInfo)
        {

            if (string.IsNullOrWhiteSpace(template.Name))
                throw new ValidationException("Classifier template name must have a value");

            var thisTemplate = db.ClassifierTemplate.Create();

            thisTemplate.TemplateName = template.Name;

            thisTemplate.CreatedByUserID = lockInfo.UserID;
            thisTemplate.DateCreated = DateTime.Now;
            thisTemplate.ModifiedByUserID = lockInfo.UserID;
            thisTemplate.DateModified = thisTemplate.DateCreated;

            db.ClassifierTemplate.Add(thisTemplate);

            await db.SaveChangesAsync();

            var ctfx = db.ClassifierTree.Create();

            // The log API takes an integer key, so the Guid tree ID is logged as its hash code.
            // Different nodes can therefore share a logged key.
            LogLogic.LogChange(db.TransactionID, ctfx.ClassifierTreeID.GetHashCode(), lockInfo.UserID, ctfx, x =>
            {
                x.ClassifierTemplateID = thisTemplate.ClassifierTemplateID;
                x.ClassifierID = 1;
                x.ParentClassifierTreeID = null;

                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.ClassifierTree.Add(x);
            });

            await db.SaveChangesAsync();
        }

#if NOT_YET_COMPILING // another program version: ClassifierTemplate.ClassifierTemplateID exist nowhere
        public static async Task ModifyClassifierTemplate(IRenveFenDbContext db, ClassifierTemplate template, LockInfo lockInfo)
        {
            var templates = await DatabaseSelector.SelectAllClassifierTemplates(db);
            var thisTemplate = templates.Single(x => x.ClassifierTemplateID == template.ClassifierTemplateID);

            LogLogic.LogChange(db.TransactionID, thisTemplate.ClassifierTemplateID, lockInfo.UserID, thisTemplate, x =>
            {
                x.TemplateName = template.Name;

                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            await db.SaveChangesAsync();
        }
#endif

        /// <summary>
        /// The template is refused if any company uses it. Its tree nodes are removed and saved
        /// before the template row itself, so no tree row is left referring to a template that no
        /// longer exists.
        /// </summary>
#if OTHER_VERSION // the copy built is TemplateLogic.DeleteClassifiersAndTemplates.cs; this one is of another program version (ClassifierLogic, ClassifierTemplate.ClassifierTemplateID, DatabaseSelector.SelectAllClassifierTrees exist nowhere)
        public static async Task DeleteClassifierTemplate(IRenveFenDbContext db, ClassifierTemplate template, LockInfo lockInfo)
        {
            var usedClassifierTemplates = await ClassifierLogic.GetUsedClassifierTemplates(db);

            if (usedClassifierTemplates.Contains(template.ClassifierTemplateID))
                throw new ValidationException("Cannot delete a classifier template that is being used by a company.");

            var classifierTemplateTrees = await DatabaseSelector.SelectAllClassifierTrees(db);
            var trees = classifierTemplateTrees.Where(x => x.ClassifierTemplateID == template.ClassifierTemplateID).ToList();
            trees.ForEach(x => db.ClassifierTree.Remove(x));

            await db.SaveChangesAsync();

            var templates = await DatabaseSelector.SelectAllClassifierTemplates(db);
            var thisTemplate = templates.Single(x => x.ClassifierTemplateID == template.ClassifierTemplateID);

            db.ClassifierTemplate.Remove(thisTemplate);

            await db.SaveChangesAsync();
        }
#endif

        /// <summary>
        /// Adds a node under parentID and saves inside the logged change, so the node is stored
        /// before the lock is released.
        /// </summary>
        public static async Task AddClassifierTree(IRenveFenDbContext db, int classifierTemplateID, Guid parentID,
            int classifierID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var ctf = db.ClassifierTree.Create();

                LogLogic.LogChange(db.TransactionID, ctf.ClassifierTreeID.GetHashCode(), lockInfo.UserID, ctf, x =>
                {
                    x.ClassifierTemplateID = classifierTemplateID;
                    x.ParentClassifierTreeID = parentID;
                    x.ClassifierID = classifierID;

                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;

                    db.ClassifierTree.Add(x);
                    db.SaveChanges();
                });
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Only moves the node to a new parent. The template and classifier arguments are not
        /// applied. Single throws if the node is not in the wrapper set.
        /// </summary>
#if NOT_YET_COMPILING // another program version: DatabaseSelector.SelectAllClassifierWrappers exist nowhere
        public static async Task ModifyClassifierTree(IRenveFenDbContext db, Guid classifierTreeID, int classifierTemplateID, Guid parentID, int classifierID, LockInfo lockInfo)
        {
            var classifierWrappers = await DatabaseSelector.SelectAllClassifierWrappers(db);

            var classifierWrapper = classifierWrappers.Single(x => x.ClassifierTreeID == classifierTreeID);

            var thisTree = DatabaseSelector.TrackClassifierTree(db, classifierTreeID);

            LogLogic.LogChange(db.TransactionID, thisTree.ClassifierTreeID.GetHashCode(), lockInfo.UserID, thisTree, x =>
            {
                x.ParentClassifierTreeID = parentID;

                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            await db.SaveChangesAsync();
        }
#endif

        /// <summary>
        /// Removes the node and every descendant. The walk is post-order, so children are removed
        /// before their parents and no row is removed while a child still refers to it.
        /// </summary>
#if NOT_YET_COMPILING // another program version: DatabaseSelector.SelectAllClassifierWrappers exist nowhere
        public static async Task DeleteClassifierTree(IRenveFenDbContext db, Guid classifierTreeID, LockInfo lockInfo)
        {
            var classifierWrappers = await DatabaseSelector.SelectAllClassifierWrappers(db);

            var classifierWrapper = classifierWrappers.Single(x => x.ClassifierTreeID == classifierTreeID);

            classifierWrappers.WalkTreeDepthFirstPostOrder(classifierWrapper, t =>
            {
                var thisTree = DatabaseSelector.TrackClassifierTree(db, t.ClassifierTreeID);
                db.ClassifierTree.Remove(thisTree);
            });

            await db.SaveChangesAsync();
        }
#endif

        #endregion

        #region Validation

        /// <summary>
        /// Checks the tree of template 1. That tree must have exactly one root node: a node with no
        /// parent whose classifier is ClassifierRoot. Nodes used by an enrolled company are then
        /// removed one by one.
        /// </summary>
#if NOT_YET_COMPILING // another program version: ClassifierLogic, DatabaseSelector.SelectAllClassifierTrees, DatabaseSelector.SelectAllCorporateGroupCompanyClassifierTreeEnrollments, Exception.GetActualException, LockLogic.TakeClassifierTemplateConfigurationLock, SqlDeadlockException exist nowhere
        public static async Task ValidateClassifierTemplate(IRenveFenDbContext db)
        {
            var classifierTemplateTrees = (await DatabaseSelector.SelectAllClassifierTrees(db))
                .Where(x => x.ClassifierTemplateID == 1).ToList();

            ClassifierTree rootTree = null;

            try
            {
                // Single throws when there are zero roots or more than one. Both cases are
                // reported as the same validation error.
                rootTree = classifierTemplateTrees.Single(
                    x => x.ParentClassifierTreeID == null && x.ClassifierID == ClassifierLogic.ClassifierRoot);
            }
            catch (Exception e)
            {
                throw new ValidationException("A single classifier template root classifier node could not be found.");
            }

            var eitherForEachNodeIsNotUsedByCompany = true;
            var enrollments = await DatabaseSelector.SelectAllCorporateGroupCompanyClassifierTreeEnrollments(db);
            var trees = classifierTemplateTrees.Where(x => x.ClassifierID != ClassifierLogic.ClassifierRoot);
            var usedClassifiers = await ClassifierLogic.GetUsedClassifiers(db);

            // The first pass only checks. It throws before anything is deleted, so a failure
            // leaves the tree untouched.
            foreach (var node in trees)
            {
                // Every node that is not the root needs exactly one parent in the same template,
                // otherwise Single throws.
                var parent = classifierTemplateTrees.Single(x => x.ClassifierTreeID == node.ParentClassifierTreeID);
                var usedByOneOrMoreCompanies = enrollments.Exists(x =>
                    x.ClassifierTemplateID == node.ClassifierTemplateID && x.ClassifierTreeID == parent.ClassifierTreeID);

                var isReferenceInDeployment = usedClassifiers.Contains(node.ClassifierID);

                if (usedByOneOrMoreCompanies && isReferenceInDeployment)
                {
                    var classifiers = await DatabaseSelector.SelectAllClassifiers(db);
                    var thisClassifier = classifiers.Single(x => x.ClassifierID == node.ClassifierID);

                    throw new ValidationException(
                        string.Format("Unable to delete {0} {1} because it is used by one or more classifier trees.", thisClassifier.Code,
                            thisClassifier.ClassifierName));
                }
            }

            if (!eitherForEachNodeIsNotUsedByCompany)
                return;

            // The configuration lock is held for the whole delete pass and released when the using
            // block ends.
            using (var holdLock = await LockLogic.TakeClassifierTemplateConfigurationLock(db, null))
            {
                try
                {
                    foreach (var node in trees)
                    {
                        // Because we are going to view children of the root first, we know this parent is not null.
                        var parent = classifierTemplateTrees.Single(x => x.ClassifierTreeID == node.ParentClassifierTreeID);
                        var usedByOneOrMoreCompanies = enrollments.Exists(x =>
                            x.ClassifierTemplateID == node.ClassifierTemplateID &&
                            x.ClassifierTreeID == parent.ClassifierTreeID);

                        if (!usedByOneOrMoreCompanies)
                            continue;

                        var didDelete = false;

                        // A delete that hits a SQL deadlock is retried until it succeeds. Any
                        // other exception is rethrown straight away, so the loop ends only on
                        // success or on a different error.
                        while (!didDelete)
                        {
                            try
                            {
                                // The trees are re-read on each attempt so that the removal uses
                                // the current state after a deadlock.
                                var classifierTrees = await DatabaseSelector.SelectAllClassifierTrees(db);
                                var tree = classifierTrees.Single(x => x.ClassifierTreeID == node.ClassifierTreeID);

                                db.ClassifierTree.Remove(tree);
                                await db.SaveChangesAsync();
                                didDelete = true;
                            }
                            catch (Exception e)
                            {
                                var actualException = e.GetActualException();

                                if (actualException.GetType() != typeof(RenveFen.Framework.Model.SqlDeadlockException))
                                    throw;

                                didDelete = false;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A ValidationException that arrives wrapped is rethrown unwrapped, so callers
                    // see the validation message. Any other exception is rethrown as it was.
                    var actualException = e.GetActualException();

                    var ve = actualException as ValidationException;

                    if (ve != null)
                        throw ve;

                    throw;
                }
            }
        }
#endif

        #endregion

        #region Helpers

        /// <summary>
        /// Re-parents a tree node without saving. The caller must call SaveChanges.
        /// </summary>
#if NOT_YET_COMPILING // another program version: DatabaseSelector.SelectAllClassifierTrees exist nowhere
        public static async Task UpdateClassifierParent(IRenveFenDbContext db, ClassifierTree classifierTree, Guid newParentID, LockInfo lockInfo)
        {
            var classifierTrees = await DatabaseSelector.SelectAllClassifierTrees(db);
            var ctr = classifierTrees.Single(x => x.ClassifierTreeID == classifierTree.ClassifierTreeID);

            LogLogic.LogChange(db.TransactionID, ctr.ClassifierTreeID.GetHashCode(), lockInfo.UserID, ctr, x =>
            {
                x.ParentClassifierTreeID = newParentID;

                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
        }
#endif

        #endregion

        #region Misc

        /// <summary>
        /// Returns the expression items that have no company, meaning the template-level items. The
        /// query runs synchronously even though the method is async.
        /// </summary>
#if NOT_YET_COMPILING // another program version: CalculationItemExpressionItem / FieldTypeEnum exist nowhere
        public static async Task<List<CalculationItemExpressionItem>> GetExpressions(IRenveFenDbContext db)
        {
            var ciei = (from x in db.CalculationItemExpressionItem
                        where x.CompanyID == null
                        select x).ToList();

            return ciei;
        }
#endif

        #endregion

        #region Dependencies

        /// <summary>
        /// True when a template-level input parameter, one with no company, maps to this item.
        /// </summary>
#if NOT_YET_COMPILING // another program version: IRenveFenDbContext.InputParameter exist nowhere
        public static async Task<bool> IsCalculationItemMappedToInputParameter(IRenveFenDbContext db, long calculationItemID)
        {
            return await db.InputParameter.Where(x => x.CompanyID == null && x.CalculationItemID == calculationItemID).AnyAsync();
        }
#endif

        #endregion
    }
}
