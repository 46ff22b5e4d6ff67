using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Transactions;
using System.Threading.Tasks;
using System.Linq;
using RenveFen.Tracer;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region Selecting/Tracking records from [TRJournalItem]

        /// <summary>
        /// Rows from Database.SqlQuery are not tracked by the context, so edits to them are never
        /// saved.
        /// </summary>
        public static List<TRJournalItem> SelectTRJournalItemsByTaxReturnAndCalculationItem(this IRenveFenDbContext db, int trYearID, long? calculationItemID)
        {
            return db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEMS_SELECT_BY_TRYEAR_CALCITEM, trYearID, calculationItemID).ToList();
        }

        /// <summary>
        /// The DbSet query attaches the row to the context. SingleOrDefault throws if the ID
        /// matches more than one row.
        /// </summary>
        public static TRJournalItem TrackTRJournalItem(this IRenveFenDbContext db, long trJournalItemID)
        {
            // A new record is not attached, so it must be added to the set before it can be saved.
            return (db.TRJournalItem.SqlQuery(TRJOURNALITEM_SELECT, trJournalItemID))
                .SingleOrDefault() ?? new TRJournalItem();
        }

        /// <summary>
        /// Track a TRJournalItem using the given TRYearID and the CompanyJournalID.
        /// If it exists it returns the TRJournalItem, otherwise it returns a new TRJournalItem object.
        /// </summary>
        public static TRJournalItem TrackTRJournalItemByYearAndCompanyJournal(this IRenveFenDbContext db, int trTRYearID, long companyJournalID)
        {
            // More than one item for the same year and company journal makes SingleOrDefault
            // throw.
            return (db.TRJournalItem.SqlQuery(TRJOURNALITEM_SELECT_BY_TRYEAR_COMPANYJOURNAL
                , trTRYearID
                , companyJournalID
                )).SingleOrDefault() ?? new TRJournalItem();
        }

        /// <summary>
        /// All items of the year are tracked. An empty list means the year has no items.
        /// </summary>
        public static List<TRJournalItem> TrackTRJournalItems(this IRenveFenDbContext db, int trTRYearID)
        {
            return db.TRJournalItem.SqlQuery(TRJOURNALITEMS_SELECT_BY_TRYEAR, trTRYearID
                ).ToList();
        }
        #endregion

        #region Selecting/Tracking records from [ClassifierTree]

        /// <summary>
        /// Returns an untracked tree, or an unattached new ClassifierTree if the ID is unknown.
        /// </summary>
        public static ClassifierTree SelectClassifierTree(this IRenveFenDbContext db, Guid classifierTreeID)
        {
            return db.Database.SqlQuery<ClassifierTree>(CLASSIFIERTREE_SELECT
                , classifierTreeID
                ).SingleOrDefault() ?? new ClassifierTree();
        }

        public static List<ClassifierTree> SelectClassifierTreeByTemplate(this IRenveFenDbContext db, int classifierTemplateID)
        {
            return db.Database.SqlQuery<ClassifierTree>(CLASSIFIERTREES_SELECT_BY_TEMPLATE, classifierTemplateID).ToList();
        }

        /// <summary>
        /// The default classifiers of the company's entities: the classifier tree of the company's classifier template;
        /// empty when the company has no classifier template.
        /// </summary>
        public static List<ClassifierTree> SelectDefaultEntityClassifierByCompany(this IRenveFenDbContext db, int companyID)
        {
            int? classifierTemplateID = db.Company.Where(x => x.CompanyID == companyID).Select(x => x.ClassifierTemplateID).SingleOrDefault();
            return classifierTemplateID == null ? new List<ClassifierTree>() : db.SelectClassifierTreeByTemplate(classifierTemplateID.Value);
        }

        /// <summary>
        /// Uses the same query as SelectClassifierTree, but attaches the result to the context.
        /// </summary>
        public static ClassifierTree TrackClassifierTree(this IRenveFenDbContext db, Guid classifierTreeID)
        {
            return (db.ClassifierTree.SqlQuery(CLASSIFIERTREE_SELECT
                , classifierTreeID
                )).SingleOrDefault() ?? new ClassifierTree();
        }
        #endregion

        #region Selecting/Tracking records from [Classifier]

#if OTHER_VERSION // other version of SelectAllClassifiers (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncSelectAllClassifiersAndCalcHeaders.cs
        /// <summary>
        /// The awaited list is untracked and holds every classifier row.
        /// </summary>
        public static async Task<List<Classifier>> SelectAllClassifiers(this IRenveFenDbContext db)
        {
            return await db.Database.SqlQuery<Classifier>(CLASSIFIER_SELECT_ALL).ToListAsync();
        }
#endif

        public static Classifier SelectClassifier(this IRenveFenDbContext db, int classifierID)
        {
            return db.Database.SqlQuery<Classifier>(CLASSIFIER_SELECT, classifierID).SingleOrDefault() ?? new Classifier();
        }

        /// <summary>
        /// Tracked counterpart of SelectClassifier. A missing ID yields a new, unattached
        /// Classifier.
        /// </summary>
        public static Classifier TrackClassifier(this IRenveFenDbContext db, int classifierID)
        {
            return (db.Classifier.SqlQuery(CLASSIFIER_SELECT
                , classifierID
                )).SingleOrDefault() ?? new Classifier();
        }
        #endregion

        #region Selecting/Tracking records from [CompanyBusinessActivity]

        public static List<CompanyBusinessActivity> SelectAllCompanyBusinessActivities(this IRenveFenDbContext db)
        {
            return db.Database.SqlQuery<CompanyBusinessActivity>(COMPANYBUSINESSACTIVITIES_SELECT_ALL).ToList();
        }

        /// <summary>
        /// Returns an untracked activity, or an empty new one when the ID is unknown.
        /// </summary>
        public static CompanyBusinessActivity SelectCompanyBusinessActivity(this IRenveFenDbContext db, int businessActivityID)
        {
            return db.Database.SqlQuery<CompanyBusinessActivity>(COMPANYBUSINESSACTIVITY_SELECT, businessActivityID).SingleOrDefault() ?? new CompanyBusinessActivity();
        }

        public static List<CompanyBusinessActivity> SelectCompanyBusinessActivitiesByCompany(this IRenveFenDbContext db, int companyID)
        {
            return db.Database.SqlQuery<CompanyBusinessActivity>(COMPANYBUSINESSACTIVITIES_SELECT_BY_COMPANY, companyID).ToList();
        }
        #endregion
    }


}
