/*
 * Extension filters over in-memory sequences of model entities. List filters return a new List of
 * matches, and most pass it through Distinct. Single-item lookups never return null: when nothing
 * matches, they return a freshly constructed entity. The methods are independent and keep no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static List<TaxJournalItem> FilterByCompanyJournalAndTaxPeriod(this IEnumerable<TaxJournalItem> items, long companyJournalID, int taxPeriodID)
        {
            return items.Where(c => c.CompanyJournalID == companyJournalID && c.TaxPeriodID == taxPeriodID).Distinct().ToList<TaxJournalItem>();
        }

        public static List<TaxJournalItem> FilterByCompanyJournals(this IEnumerable<TaxJournalItem> items, IEnumerable<CompanyJournal> companyJournals)
        {
            // The inner join emits an item once per journal sharing its CompanyJournalID, so a
            // journal ID listed twice would repeat the item; Distinct then collapses repeats by
            // TaxJournalItem's equality.
            return items.Join(companyJournals, c => c.CompanyJournalID, cj => cj.CompanyJournalID, (c, cj) => c).Distinct().ToList<TaxJournalItem>();
        }

        public static List<TaxJournalItem> FilterByCalculationGroup(this IEnumerable<TaxJournalItem> items, int? calculationGroupID)
        {
            // Lifted nullable comparison: passing null selects items whose CalculationGroupID is
            // null, while a value matches only equal non-null IDs.
            return items.Where(c => c.CalculationGroupID == calculationGroupID).Distinct().ToList<TaxJournalItem>();
        }

        public static List<TaxJournalItem> FilterByCalculationItem(this IEnumerable<TaxJournalItem> items, long? calculationItemID)
        {
            // The same null rule applies to CalculationItemID.
            return items.Where(c => c.CalculationItemID == calculationItemID).Distinct().ToList<TaxJournalItem>();
        }

        public static List<CompanyBusinessActivity> FilterByCompany(this IEnumerable<CompanyBusinessActivity> items, int companyID)
        {
            // No Distinct here, so duplicates in the source stay in the result.
            return items.Where(c => c.CompanyID == companyID).ToList<CompanyBusinessActivity>();
        }

        public static ClassifierTemplate FilterItem(this IEnumerable<ClassifierTemplate> items, int classifierTemplateID)
        {
            // SingleOrDefault throws InvalidOperationException if two templates share the ID; zero
            // matches give null.
            var fitems = items.Where(c => c.ClassifierTemplateID == classifierTemplateID).SingleOrDefault();
            // A missing template yields a new default ClassifierTemplate, so callers cannot detect
            // absence by null.
            return fitems ?? new ClassifierTemplate();
        }

        public static ClassifierTemplate FilterByName(this IEnumerable<ClassifierTemplate> items, string templateName)
        {
            // A duplicated TemplateName throws as well; a null name matches templates whose name
            // is null.
            var fitems = items.Where(c => c.TemplateName == templateName).SingleOrDefault();
            return fitems ?? new ClassifierTemplate();
        }

        public static ClassifierTree FilterItem(this IEnumerable<ClassifierTree> items, Guid classifierTreeID)
        {
            var fitems = items.Where(c => c.ClassifierTreeID == classifierTreeID).SingleOrDefault();
            return fitems ?? new ClassifierTree();
        }

        public static ClassifierTree FilterRoot(this IEnumerable<ClassifierTree> items)
        {
            // FirstOrDefault takes the first parentless node in source order, so several roots do
            // not throw.
            var fitems = items.Where(u => u.ParentClassifierTreeID == null).FirstOrDefault();
            return fitems ?? new ClassifierTree();
        }

        public static List<ClassifierTree> FilterByParentClassifierTree(this IEnumerable<ClassifierTree> items, Guid classifierTreeID)
        {
            // A Guid is compared with the nullable parent ID, so root nodes never match.
            return items.Where(c => c.ParentClassifierTreeID == classifierTreeID).Distinct().ToList<ClassifierTree>();
        }

        public static List<ClassifierTree> FilterByClassifier(this IEnumerable<ClassifierTree> items, int classifierID)
        {
            return items.Where(c => c.ClassifierID == classifierID).Distinct().ToList<ClassifierTree>();
        }
    }
}
