namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using RenveFen.Framework.Model.Entities;

    /// <summary>
    /// The enumerable filter.
    /// </summary>
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Keeps only rows whose calculation group and calculation item both match and that have
        /// both a company and an income category set. Rows missing either are dropped even when
        /// their IDs match. A null calculationItemID matches only rows whose CalculationItemID is
        /// also null, because the comparison is on lifted nullables.
        /// </summary>
        public static IEnumerable<ProvCTCItem> FindProvCTCItem(
            IEnumerable<ProvCTCItem> source,
            int calculationGroupID,
            long? calculationItemID)
        {
            // Where is deferred, so the filter runs each time the result is enumerated. It sees
            // the source as it is at that moment, not as it was when this method was called.
            return source.Where(
                c => c.CalculationGroupID == calculationGroupID
                     && c.CalculationItemID == calculationItemID 
                     && c.CompanyID != null && c.CompanyIncomeCategoryID != null);
        }

        /// <summary>
        /// A caller holding an ICollection binds to this overload because that parameter type is
        /// more specific. The filter is the same as the IEnumerable overload, so both must be
        /// changed together.
        /// </summary>
        public static IEnumerable<ProvCTCItem> FindProvCTCItem(ICollection<ProvCTCItem> source, int calculationGroupID, long? calculationItemID)
        {
            return source.Where(
                c => c.CalculationGroupID == calculationGroupID
                     && c.CalculationItemID == calculationItemID
                     && c.CompanyID != null
                     && c.CompanyIncomeCategoryID != null);
        }

        /// <summary>
        /// The find prov estimation type by provider estimation type id
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provEstimationTypeID">
        /// The provider estimation type id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvEstimationType> FindProvEstimationTypeByID(this IEnumerable<ProvEstimationType> source, int provEstimationTypeID)
        {
            // Returns a sequence, not a single row. Callers expecting one match must apply First
            // or Single themselves, and a missing ID gives an empty sequence rather than null.
            return source.Where(ph => ph.ProvEstimationTypeID == provEstimationTypeID);
        }

        /// <summary>
        /// The find excel meta by item id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="itemID">
        /// The item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ExcelMeta> FindExcelMetaByItemID(this IEnumerable<ExcelMeta> source, long itemID)
        {
            return source.Where(s => s.ItemID == itemID);
        }

        /// <summary>
        /// The find prov estimation type by code.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="code">
        /// The code.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvEstimationType> FindProvEstimationTypeByCode(this IEnumerable<ProvEstimationType> source, string code)
        {
            return source.Where(ph => ph.Code == code);
        }

        /// <summary>
        /// The find provider tax period by provider tax period id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provTaxPeriodID">
        /// The provider tax period id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvTaxPeriod> FindProvTaxPeriodByID(this IEnumerable<ProvTaxPeriod> source, int provTaxPeriodID)
        {
            return source.Where(p => p.ProvTaxPeriodID == provTaxPeriodID);
        }

        /// <summary>
        /// The find provider tax period by provider tax year id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provTaxYearID">
        /// The provider tax year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvTaxPeriod> FindProvTaxPeriodByProvTaxYearID(this IEnumerable<ProvTaxPeriod> source, int provTaxYearID)
        {
            return source.Where(p => p.ProvTaxYearID == provTaxYearID);
        }

        /// <summary>
        /// The find tax period by tax period id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="taxPeriodID">
        /// The tax period id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TaxPeriod> FindTaxPeriodByID(this IEnumerable<TaxPeriod> source, int taxPeriodID)
        {
            return source.Where(p => p.TaxPeriodID == taxPeriodID);
        }

        /// <summary>
        /// The find tax period by end date.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="taxPeriod">
        /// The tax period.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TaxPeriod> FindTaxPeriodByEndDate(this IEnumerable<TaxPeriod> source, TaxPeriod taxPeriod)
        {
            // Keeps periods that end strictly before the given period's end date, comparing
            // calendar dates only. A period ending at 23:59 on the same day as the reference is
            // excluded. taxPeriod is read lazily, so a null argument fails only when the result is
            // enumerated, not here.
            return source.Where(p => p.EndDate.Date < taxPeriod.EndDate.Date);
        }

        /// <summary>
        /// The find tax period by tax year id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        [Obsolete("Use FindTaxPeriodByTaxYear", false)]
        public static IEnumerable<TaxPeriod> FindTaxPeriodByTaxYearID(this IEnumerable<TaxPeriod> source, int taxYearID)
        {
            // Exact match on TaxYearID. The attribute flags this for the replacement, but it still
            // compiles without error.
            return source.Where(tp => tp.TaxYearID == taxYearID);
        }

        /// <summary>
        /// The find prov tax year by provider tax year id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provTaxYearID">
        /// The provider tax year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvTaxYear> FindProvTaxYearByID(this IEnumerable<ProvTaxYear> source, int provTaxYearID)
        {
            return source.Where(p => p.ProvTaxYearID == provTaxYearID);
        }

        /// <summary>
        /// The find prov tax year by company id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="companyID">
        /// The company id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvTaxYear> FindProvTaxYearByCompanyID(this IEnumerable<ProvTaxYear> source, int companyID)
        {
            return source.Where(p => p.CompanyID == companyID);
        }

        /// <summary>
        /// The find provider header by provider header id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provHeaderID">
        /// The provider header id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvHeader> FindProvHeaderByID(this IEnumerable<ProvHeader> source, int provHeaderID)
        {
            return source.Where(ph => ph.ProvHeaderID == provHeaderID);
        }

        /// <summary>
        /// The find ct lob item by lob item id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="itlobItemID">
        /// The itlob item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CTLOBItem> FindCTLOBItemByID(this IEnumerable<CTLOBItem> source, long itlobItemID)
        {
            return source.Where(i => i.CTLOBItemID == itlobItemID);
        }

        /// <summary>
        /// The find provider header by provider tax period id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provTaxPeriodID">
        /// The provider tax period id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvHeader> FindProvHeaderByProvTaxPeriodID(this IEnumerable<ProvHeader> source, int provTaxPeriodID)
        {
            return source.Where(ph => ph.ProvTaxPeriodID == provTaxPeriodID);
        }

        /// <summary>
        /// The find tr year by tr year id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="trYearID">
        /// The tr year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TRYear> FindTRYearByID(this IEnumerable<TRYear> source, int trYearID)
        {
            return source.Where(p => p.TRYearID == trYearID);
        }

        /// <summary>
        /// The find tr year by company id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="companyID">
        /// The company id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TRYear> FindTRYearByCompanyID(this IEnumerable<TRYear> source, int companyID)
        {
            return source.Where(ty => ty.CompanyID == companyID);
        }

        /// <summary>
        /// The find tax year by tax year id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TaxYear> FindTaxYearByID(this IEnumerable<TaxYear> source, int taxYearID)
        {
            return source.Where(p => p.TaxYearID == taxYearID);
        }

        /// <summary>
        /// The find year header by company id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="companyID">
        /// The company id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TaxYear> FindYearHeaderByCompanyID(this IEnumerable<TaxYear> source, int companyID)
        {
            return source.Where(ty => ty.CompanyID == companyID);
        }

        /// <summary>
        /// Journal IDs are long while most other IDs here are int, so callers must pass the wider
        /// type.
        /// </summary>
        public static IEnumerable<CompanyJournal> FindCompanyJournalByID(
            this IEnumerable<CompanyJournal> source,
            long companyJournalID)
        {
            return source.Where(g => g.CompanyJournalID == companyJournalID);
        }


        public static IEnumerable<CompanyJournal> FindCompanyJournalByCode(
            this IEnumerable<CompanyJournal> source,
            string journalCode)
        {
            // Ordinal equality, so the code match is case-sensitive.
            return source.Where(g => g.Code == journalCode);
        }

        public static IEnumerable<CompanyJournal> FindCompanyJournalByType(
            this IEnumerable<CompanyJournal> source,
            string journalType)
        {
            // Prefix match on Code, case-sensitive under the invariant culture. A journal type of
            // "AB" matches codes "AB", "AB1" and "ABX". A row with a null Code throws when the
            // sequence is enumerated.
            return source.Where(cj => cj.Code.StartsWith(journalType, StringComparison.InvariantCulture));
        }
        
        /// <summary>
        /// "Base only" means rows with no calculation item. CalculationItemID == null keeps the
        /// year-and-journal totals and drops any per-item rows.
        /// </summary>
        public static IEnumerable<TRJournalItem> FindTRJournalItemByYearJournalBaseOnly(this IEnumerable<TRJournalItem> source, int trYearID, long companyJournalID)
        {
            return source.Where(
                c => c.TRYearID == trYearID && c.CompanyJournalID == companyJournalID && c.CalculationItemID == null);
        }
        /// <summary>
        /// Same base-only rule as the journal variant: both the group and the tax year must match,
        /// and CalculationItemID must be null.
        /// </summary>
        public static IEnumerable<CTLOBItem> FindCTLOBItemByYearBaseOnly(this IEnumerable<CTLOBItem> source, int calculationGroupID, int taxYearID)
        {
            return source.Where(
                i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID && i.CalculationItemID == null);
        }
        /// <summary>
        /// No base-only restriction here, so both base rows and per-item rows for the journal are
        /// returned.
        /// </summary>
        public static IEnumerable<TRJournalItem> FindTRJournalItemByCompanyJournalID(this IEnumerable<TRJournalItem> source, long companyJournalID)
        {
            return source.Where(c => c.CompanyJournalID == companyJournalID);
        }

        /// <summary>
        /// The find general tax journal item by tax journal calculation item id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="calculationItemID">The calculation item identifier.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<TRJournalItem> FindTRJournalItemByCalculationItemID(this IEnumerable<TRJournalItem> source, long? calculationItemID)
        {
            // A null argument returns only rows that have no calculation item, since null == null
            // is true for lifted nullables.
            return source.Where(c => c.CalculationItemID == calculationItemID);
        }

        public static IEnumerable<TaxJournalItem> FindTaxJournalItemByYearJournalBaseOnly(
                this IEnumerable<TaxJournalItem> source,
                int taxJournalHeaderID,
                long companyJournalID)
        {
            // Matches on header and journal, and keeps only rows without a calculation item.
            return source.Where(
                c => c.TaxJournalHeaderID == taxJournalHeaderID
                     && c.CompanyJournalID == companyJournalID
                     && c.CalculationItemID == null);
        }

        /// <summary>
        /// Finds the tax journal item by company journal identifier.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="companyJournalID">The company journal identifier.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<TaxJournalItem> FindTaxJournalItemByCompanyJournalID(this IEnumerable<TaxJournalItem> source, long companyJournalID)
        {
            return source.Where(c => c.CompanyJournalID == companyJournalID);
        }

        /// <summary>
        /// Finds the tax journal item by period and company journal identifier.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="companyJournalID">The company journal identifier.</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<TaxJournalItem> FindTaxJournalItemByPeriodAndCompanyJournalID(this IEnumerable<TaxJournalItem> source, long companyJournalID, int taxPeriodID)
        {
            // Both the journal and the period must match. Rows for the same journal in other
            // periods are excluded.
            return source.Where(c => c.CompanyJournalID == companyJournalID && c.TaxPeriodID == taxPeriodID);
        }

        /// <summary>
        /// The find tax journal item by tax journal calculation group id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">The calculation group identifier.</param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TaxJournalItem> FindTaxJournalItemByCalculationGroupID(this IEnumerable<TaxJournalItem> source, int? calculationGroupID)
        {
            // Keeps group-level rows only, meaning the group matches and there is no calculation
            // item. Passing a null group selects rows where both group and item are null.
            return source.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// The find tax journal item by tax journal calculation item id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationItemID">The calculation item identifier.</param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TaxJournalItem> FindTaxJournalItemByCalculationItemID(this IEnumerable<TaxJournalItem> source, long? calculationItemID)
        {
            // The mirror of the group filter: the item must match and CalculationGroupID must be
            // null, so rows carrying both a group and an item never appear in either result.
            return source.Where(c => c.CalculationItemID == calculationItemID && c.CalculationGroupID == null);
        }

        /// <summary>
        /// Null calculationItemID selects the base rows for the group and year, the same set as
        /// FindCTLOBItemByYearBaseOnly.
        /// </summary>
        public static IEnumerable<CTLOBItem> FindCTLOBItemByYearAndCalculationItem(
                this IEnumerable<CTLOBItem> source,
                int calculationGroupID,
                int taxYearID,
                long? calculationItemID)
        {
            return source.Where(
                i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID
                     && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find company business activity by company id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="companyID">The company id.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<CompanyBusinessActivity> FindCompanyBusinessActivityByCompanyID(
            this IEnumerable<CompanyBusinessActivity> source,
            int companyID)
        {
            return source.Where(u => u.CompanyID == companyID);
        }

        /// <summary>
        /// The find classifier template by classifier template id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="classifierTemplateID">The classifier template id.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<ClassifierTemplate> FindClassifierTemplateByClassifierTemplateID(
            this IEnumerable<ClassifierTemplate> source,
            int classifierTemplateID)
        {
            return source.Where(u => u.ClassifierTemplateID == classifierTemplateID);
        }

        /// <summary>
        /// The find classifier template by template name.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="templateName">The template name.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<ClassifierTemplate> FindClassifierTemplateByTemplateName(
            this IEnumerable<ClassifierTemplate> source,
            string templateName)
        {
            return source.Where(u => u.TemplateName == templateName);
        }
        
        /// <summary>
        /// The find classifier tree by classifier tree id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="classifierTreeID">The classifier tree id.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<ClassifierTree> FindClassifierTreeByClassifierTreeID(
            this IEnumerable<ClassifierTree> source,
            Guid classifierTreeID)
        {
            // Guid equality compares the full value. Guid.Empty matches only rows whose ID is
            // Guid.Empty.
            return source.Where(u => u.ClassifierTreeID == classifierTreeID);
        }

        /// <summary>
        /// The find classifier tree by parent classifier tree id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="classifierTreeID">The classifier tree id.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<ClassifierTree> FindClassifierTreeByParentClassifierTreeID(
            this IEnumerable<ClassifierTree> source,
            Guid classifierTreeID)
        {
            // Returns direct children only, not deeper descendants.
            return source.Where(u => u.ParentClassifierTreeID == classifierTreeID);
        }

        /// <summary>
        /// The find classifier tree by classifier id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="classifierID">The classifier id.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<ClassifierTree> FindClassifierTreeByClassifierID(
            this IEnumerable<ClassifierTree> source,
            int classifierID)
        {
            return source.Where(u => u.ClassifierID == classifierID);
        }

        /// <summary>
        /// Removes the node with this ID and, recursively, every descendant. Matches are copied
        /// with ToList first, because removing from itemList while Where is still iterating it
        /// would throw. An ID that is not present removes nothing and throws nothing.
        /// </summary>
        public static void DeleteClassifierTreeByClassifierTreeID(
            this IList<ClassifierTree> itemList,
            Guid classifierTreeID)
        {
            FindClassifierTreeByClassifierTreeID(itemList, classifierTreeID).ToList().ForEach(
                ct =>
                    {
                        // The node is removed before its children are searched for. If the data
                        // contains a parent cycle, a node already removed cannot be found again,
                        // so the recursion stops instead of looping.
                        itemList.Remove(ct);
                        // Recursion depth equals tree depth, so a very deep tree consumes stack in
                        // proportion to its height.
                        DeleteClassifierTreeByParentClassifierTreeID(itemList, ct.ClassifierTreeID);
                    });
        }
        
        /// <summary>
        /// Removes all descendants of the given parent ID but not the parent itself. Children are
        /// snapshotted with ToList before any removal, because removal inside a live Where
        /// enumeration over the same list would throw.
        /// </summary>
        public static void DeleteClassifierTreeByParentClassifierTreeID(
            this IList<ClassifierTree> itemList,
            Guid item)
        {
            itemList.Where(i => i.ParentClassifierTreeID == item).ToList().ForEach(
                i =>
                    {
                        // List.Remove drops the first equal element. Each snapshot entry triggers
                        // its own Remove, so duplicates listed more than once are each removed.
                        itemList.Remove(i);
                        // Depth-first: a child's whole subtree is removed before the next sibling
                        // is processed.
                        itemList.DeleteClassifierTreeByParentClassifierTreeID(i.ClassifierTreeID);
                    });
        }

        /// <summary>
        /// Same removal as the overload without a callback, but action is invoked once for every
        /// node removed. Order is pre-order: the node itself, then its subtree.
        /// </summary>
        public static void DeleteClassifierTreeByClassifierTreeID(
            this IList<ClassifierTree> itemList,
            Guid classifierTreeID,
            Action<ClassifierTree> action)
        {
            FindClassifierTreeByClassifierTreeID(itemList, classifierTreeID).ToList().ForEach(
                ct =>
                    {
                        itemList.Remove(ct);
                        // Runs after the node has left the list, so the callback sees a list that
                        // no longer contains it but still contains its descendants. If action
                        // throws, the remaining nodes stay in the list.
                        action(ct);
                        // Must pass action on. Calling the overload without it would remove
                        // descendants silently with no callback.
                        DeleteClassifierTreeByParentClassifierTreeID(itemList, ct.ClassifierTreeID, action);
                    });
        }

        /// <summary>
        /// Callback variant of the descendant removal. Each child is removed, reported, and then
        /// its own subtree is processed, in that order.
        /// </summary>
        public static void DeleteClassifierTreeByParentClassifierTreeID(
            this IList<ClassifierTree> itemList,
            Guid item,
            Action<ClassifierTree> action)
        {
            itemList.Where(i => i.ParentClassifierTreeID == item).ToList().ForEach(
                i =>
                    {
                        itemList.Remove(i);
                        // Called between removal and descent, so for a parent P with child C the
                        // callback order is P, then C, then C's children.
                        action(i);
                        itemList.DeleteClassifierTreeByParentClassifierTreeID(
                            i.ClassifierTreeID,
                            action);
                    });
        }

        /// <summary>
        /// The find classifier by classifier id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="classifierID">The classifier id.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<Classifier> FindClassifierByClassifierID(
            this IEnumerable<Classifier> source,
            int classifierID)
        {
            return source.Where(u => u.ClassifierID == classifierID);
        }

        /// <summary>
        /// The find classifier by code.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="code">The classifier code.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<Classifier> FindClassifierByCode(
            this IEnumerable<Classifier> source,
            int code)
        {
             // The classifier code is an int here, unlike the string codes used elsewhere, so the
             // comparison is numeric.
             return source.Where(u => u.Code == code); 
        }

        /// <summary>
        /// The find ct lob item by calculation item.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CTLOBItem> FindCTLOBItemByCalculationItem(
            this IEnumerable<CTLOBItem> source,
            int calculationGroupID,
            int taxYearID,
            long? calculationItemID)
        {
            // This is the same filter as FindCTLOBItemByYearAndCalculationItem and
            // FindRTLOBItemByYearAndCalculationItem for CTLOBItem. All three must be kept in step
            // if the rule changes.
            return source.Where(
                i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID
                     && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find currency by currency id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="currencyID">The currency ID.</param>
        /// <returns>The matching currency.</returns>
        public static IEnumerable<Currency> FindCurrencyByCurrencyID(this IEnumerable<Currency> source, int currencyID)
        {
            return source.Where(u => u.CurrencyID == currencyID);
        }

        /// <summary>
        /// The find country code by id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="countryCodeID">The country code id.</param>
        /// <returns>The matching CountryCode.</returns>
        public static IEnumerable<CountryCode> FindCountryCodeByID(this IEnumerable<CountryCode> source, int countryCodeID)
        {
            return source.Where(u => u.CountryCodeID == countryCodeID);
        }

        /// <summary>
        /// The find country code by code.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="code">The region code.</param>
        /// <returns>The matching CountryCode.</returns>
        public static IEnumerable<CountryCode> FindCountryCodeByCode(this IEnumerable<CountryCode> source, string code)
        {
            // The search text is lowered once, eagerly, so a null code throws here at call time
            // rather than later during enumeration.
            var loweredCode = code.ToLowerInvariant();
            // Substring match, case-insensitive, not an exact code match. "US" matches every
            // three-letter code containing "us". A row with a null ThreeLetterCode throws when it
            // is reached during enumeration.
            return source.Where(u => u.ThreeLetterCode.ToLowerInvariant().Contains(loweredCode));
        }

        /// <summary>
        /// The find country code by name.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="name">The country name.</param>
        /// <returns>The matching CountryCode.</returns>
        public static IEnumerable<CountryCode> FindCountryCodeByName(this IEnumerable<CountryCode> source, string name)
        {
            // Lowered eagerly, so a null name throws at call time.
            var loweredName = name.ToLowerInvariant();
            // Case-insensitive substring on the country name. "land" matches every country whose
            // name contains it, so callers needing one country must narrow the result further.
            return source.Where(u => u.Country.ToLowerInvariant().Contains(loweredName));
        }

        /// <summary>
        /// The find calculation group by id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationGroup> FindCalculationGroupByID(this IEnumerable<CalculationGroup> source, int calculationGroupID)
        {
            return source.Where(g => g.CalculationGroupID == calculationGroupID);
        }

        /// <summary>
        /// The find calculation group by group code.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="groupCode">
        /// The group code.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationGroup> FindCalculationGroupByGroupCode(this IEnumerable<CalculationGroup> source, string groupCode)
        {
            // Exact, case-sensitive match on the group code.
            return source.Where(g => g.GroupCode == groupCode);
        }

        /// <summary>
        /// The find calculation group by template ID.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationTemplateID">The calculation template ID.</param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationGroup> FindCalculationGroupByTemplateID(this IEnumerable<CalculationGroup> source, int calculationTemplateID)
        {
            // Only groups flagged ForTemplate are returned. A group with the right template ID but
            // the flag unset is excluded.
            return source.Where(g => g.CalculationTemplateID == calculationTemplateID && g.ForTemplate);
        }

        /// <summary>
        /// The find calculation item by id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationItem> FindCalculationItemByID(this IEnumerable<CalculationItem> source, long? calculationItemID)
        {
            // Takes a nullable argument, so it can be passed straight from a nullable reference. A
            // null argument matches nothing unless CalculationItemID is itself nullable.
            return source.Where(i => i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find calculation item by sequence.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="sequence">
        /// The sequence.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationItem> FindCalculationItemBySequence(this IEnumerable<CalculationItem> source, int sequence)
        {
            // Sequence is not checked for uniqueness, so several items may be returned.
            return source.Where(i => i.Sequence == sequence);
        }

        /// <summary>
        /// The find calculation item by display text.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="displayText">
        /// The display text.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationItem> FindCalculationItemByDisplayText(this IEnumerable<CalculationItem> source, string displayText)
        {
            // Exact, case-sensitive comparison on the display text.
            return source.Where(i => i.DisplayText == displayText);
        }

        /// <summary>
        /// The find rt lob item by year and calculation item.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CTLOBItem> FindRTLOBItemByYearAndCalculationItem(
            this IEnumerable<CTLOBItem> source,
            int calculationGroupID,
            int taxYearID,
            long? calculationItemID)
        {
            // Despite the RT in the name, this filters CTLOBItem rows. It applies the same rule as
            // FindCTLOBItemByYearAndCalculationItem.
            return source.Where(
                i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID
                     && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find prov rtc global value by provider header id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provHeaderID">
        /// The provider header id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvRTCGlobalValue> FindProvRTCGlobalValueByProvHeaderID(this IEnumerable<ProvRTCGlobalValue> source, int provHeaderID)
        {
            return source.Where(ph => ph.ProvHeaderID == provHeaderID);
        }

        /// <summary>
        /// The find calculation items by group id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationItem> FindCalculationItemsByGroupID(this IEnumerable<CalculationItem> source, int calculationGroupID)
        {
            return source.Where(i => i.CalculationGroupID == calculationGroupID);
        }

        /// <summary>
        /// Finds the calculation items by group ID and for template.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="calculationGroupID">The calculation group ID.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<CalculationItem> FindCalculationItemsByGroupIDForTemplate(this IEnumerable<CalculationItem> source, int calculationGroupID)
        {
            // Both conditions must hold: the group matches and the item is flagged ForTemplate.
            return source.Where(i => i.CalculationGroupID == calculationGroupID && i.ForTemplate);
        }

        /// <summary>
        /// Finds the calculation items by IDs.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="calculationItemIDs">The calculation item ids.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<CalculationItem> FindCalculationItemsByIDs(
            this IEnumerable<CalculationItem> source,
            IEnumerable<long> calculationItemIDs)
        {
            // calculationItemIDs is searched linearly for every source row and re-enumerated each
            // time. With 1,000 items and 500 IDs that is up to 500,000 comparisons. Passing a
            // HashSet makes Contains a hash lookup. A lazy ID sequence is re-run once per row.
            return source.Where(i => calculationItemIDs.Contains(i.CalculationItemID));
        }

        /// <summary>
        /// The find calculation items by tax year id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationItem> FindCalculationItemsByTaxYearID(this IEnumerable<CalculationItem> source, int taxYearID)
        {
            // Items with no tax year are excluded. The explicit null check makes that visible,
            // though the lifted comparison alone would already reject them.
            return source.Where(i => i.TaxYearID != null && i.TaxYearID == taxYearID);
        }

        /// <summary>
        /// The find calculation template by id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationTemplateID">
        /// The calculation template id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationTemplate> FindCalculationTemplateByID(this IEnumerable<CalculationTemplate> source, int calculationTemplateID)
        {
            return source.Where(c => c.CalculationTemplateID == calculationTemplateID);
        }

        /// <summary>
        /// The find calculation template by name.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="templateName">
        /// The template name.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationTemplate> FindCalculationTemplateByName(this IEnumerable<CalculationTemplate> source, string templateName)
        {
            // Exact, case-sensitive comparison on the template name.
            return source.Where(c => c.TemplateName == templateName);
        }

        /// <summary>
        /// The find calculation template by company id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="companyID">
        /// The company id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CalculationTemplate> FindCalculationTemplateByCompanyID(this IEnumerable<CalculationTemplate> source, int companyID)
        {
            return source.Where(c => c.CompanyID == companyID);
        }

        /// <summary>
        /// The find template by template id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="templateID">The template ID.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<Template> FindTemplateByTemplateID(this IEnumerable<Template> source, int templateID)
        {
            return source.Where(c => c.TemplateID == templateID);
        }

        /// <summary>
        /// The find template group by group code.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="groupCode">
        /// The group code.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TemplateGroup> FindTemplateGroupByGroupCode(this IEnumerable<TemplateGroup> source, string groupCode)
        {
            return source.Where(g => g.GroupCode == groupCode);
        }

        /// <summary>
        /// The find template group by template id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="templateID">
        /// The template.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TemplateGroup> FindTemplateGroupByTemplateID(this IEnumerable<TemplateGroup> source, int templateID)
        {
            return source.Where(tg => tg.TemplateID == templateID);
        }

        /// <summary>
        /// The find rt lob item by calculation group id and calculation item id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CTLOBItem> FindRTLOBItemByCalculationGroupIDAndCalculationItemID(
            this IEnumerable<CTLOBItem> source,
            int calculationGroupID,
            long? calculationItemID)
        {
            // Like the other CTLOBItem filters with an "RT" name, this matches the same rule as
            // FindCTLOBItemByCalculationGroupIDAndCalculationItemID.
            return source.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find template item by template group id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="templateGroupID">
        /// The template group id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TemplateItem> FindTemplateItemByTemplateGroupID(this IEnumerable<TemplateItem> source, int templateGroupID)
        {
            return source.Where(ti => ti.TemplateGroupID == templateGroupID);
        }

        /// <summary>
        /// The find template item by sequence.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="sequence">
        /// The sequence.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<TemplateItem> FindTemplateItemBySequence(this IEnumerable<TemplateItem> source, int sequence)
        {
            return source.Where(i => i.Sequence == sequence);
        }

        /// <summary>
        /// The find user user group user user group id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="userUserGroupID">
        /// The user user group id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<UserUserGroup> FindUserUserGroupByUserUserGroupID(this IEnumerable<UserUserGroup> source, int userUserGroupID)
        {
            return source.Where(u => u.UserUserGroupID == userUserGroupID);
        }

        /// <summary>
        /// The find user user group by user group id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="userGroupID">
        /// The user group id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<UserUserGroup> FindUserUserGroupByUserGroupID(this IEnumerable<UserUserGroup> source, int userGroupID)
        {
            return source.Where(u => u.UserGroupID == userGroupID);
        }

        /// <summary>
        /// Finds the tasks associated with a calculation.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="calculationID">The calculation identifier.</param>
        /// <returns>The task headers associated with a calculation.</returns>
        public static IEnumerable<TaskHeader> FindTaskHeaderByAssociatedHeader(this IEnumerable<TaskHeader> source, int calculationID)
        {
            // Compares against AssociatedHeaderID. The parameter name calculationID only describes
            // what callers pass in.
            return source.Where(u => u.AssociatedHeaderID == calculationID);
        }

        /// <summary>
        /// The find company user group by id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="companyUserGroupID">The company user group identifier.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<CompanyUserGroup> FindCompanyUserGroupByID(this IEnumerable<CompanyUserGroup> source, int companyUserGroupID)
        {
            return source.Where(u => u.CompanyUserGroupID == companyUserGroupID);
        }

        /// <summary>
        /// The find authorizations for a user group.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="userGroupID">The user group identifier.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<CompanyUserGroup> FindCompanyUserGroupByUserGroupID(this IEnumerable<CompanyUserGroup> source, int userGroupID)
        {
            return source.Where(u => u.UserGroupID == userGroupID);
        }

        /// <summary>
        /// The find user by user id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="userID">The user identifier.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<User> FindUserByUserID(this IEnumerable<User> source, int userID)
        {
            return source.Where(u => u.UserID == userID);
        }

        /// <summary>
        /// The find user by name.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="userName">The user name.</param>
        /// <returns>The <see cref="IEnumerable" />.</returns>
        public static IEnumerable<User> FindUserByName(this IEnumerable<User> source, string userName)
        {
            // Exact, case-sensitive match on the user name, so "Admin" and "admin" are different
            // users here.
            return source.Where(u => u.UserName == userName);
        }
        /// <summary>
        /// A null item ID selects the group's base rows, and a value selects that item's rows. No
        /// tax year is checked, so rows from every year are returned.
        /// </summary>
        public static IEnumerable<CTLOBItem> FindCTLOBItemByCalculationGroupIDAndCalculationItemID(this IEnumerable<CTLOBItem> source, int calculationGroupID, long? calculationItemID)
        {
            return source.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Filters pairs on their Item member and keeps base rows only, meaning the group matches and
        /// CalculationItemID is null. The TaxYear half of each pair is not examined.
        /// </summary>
        public static IEnumerable<ItemWithTaxYear<CTLOBItem, TaxYear>> FindCTLOBItemByCalculationGroupIDAndCalculationItemID(this IEnumerable<ItemWithTaxYear<CTLOBItem, TaxYear>> source, int calculationGroupID)
        {
            return source.Where(a => a.Item.CalculationGroupID == calculationGroupID && a.Item.CalculationItemID == null);
        }
        
        /// <summary>
        /// The item ID is non-nullable here, so base rows with a null CalculationItemID never
        /// match. Use the two-argument overload for those.
        /// </summary>
        public static IEnumerable<ItemWithTaxYear<CTLOBItem, TaxYear>> FindCTLOBItemByCalculationGroupIDAndCalculationItemID(this IEnumerable<ItemWithTaxYear<CTLOBItem, TaxYear>> source, int calculationGroupID, long calculationItemID)
        {
            return source.Where(a => a.Item.CalculationGroupID == calculationGroupID && a.Item.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find ct lob header by company id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="companyID">
        /// The company id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<CTLOBHeader> FindCTLOBHeaderByCompanyID(this IEnumerable<CTLOBHeader> source, int companyID)
        {
            return source.Where(c => c.CompanyID == companyID);
        }

        /// <summary>
        /// The find rt lob item by lob item id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="rtlobItemID">
        /// The rt lob item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<RTLOBItem> FindRTLOBItemByID(this IEnumerable<RTLOBItem> source, long rtlobItemID)
        {
            // RTLOBItem IDs are long, so an int ID is widened implicitly when passed.
            return source.Where(i => i.RTLOBItemID == rtlobItemID);
        }

        /// <summary>
        /// The find rt lob item by year base only.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<RTLOBItem> FindRTLOBItemByYearBaseOnly(this IEnumerable<RTLOBItem> source, int calculationGroupID, int taxYearID)
        {
            // Base-only rule for RTLOBItem: both the group and the tax year match, and
            // CalculationItemID is null.
            return source.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID && i.CalculationItemID == null);
        }

        /// <summary>
        /// The find prov rtc global value by provider estimation type id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="provEstimationTypeID">
        /// The provider estimation type id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ProvRTCGlobalValue> FindProvRTCGlobalValueByProvEstimationTypeID(this IEnumerable<ProvRTCGlobalValue> source, int provEstimationTypeID)
        {
            return source.Where(ph => ph.ProvEstimationTypeID == provEstimationTypeID);
        }

        /// <summary>
        /// The find rt lob item by year and calculation item.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <param name="taxYearID">
        /// The tax year id.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<RTLOBItem> FindRTLOBItemByYearAndCalculationItem(
            this IEnumerable<RTLOBItem> source,
            int calculationGroupID,
            int taxYearID,
            long? calculationItemID)
        {
            // A null calculationItemID returns the base rows for that group and year.
            return source.Where(
                i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID
                     && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find rt lob item by calculation group id and calculation item id.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<RTLOBItem> FindRTLOBItemByCalculationGroupIDAndCalculationItemID(
            this IEnumerable<RTLOBItem> source,
            int calculationGroupID,
            long? calculationItemID)
        {
            // No tax year condition, so matching rows from every year are returned.
            return source.Where(
                i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The find rt lob item by year base only.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group id.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<RTLOBItem> FindRTLOBItemByCalculationGroupIDAndCalculationItemID(this IEnumerable<ItemWithTaxYear<RTLOBItem, TaxYear>> source, int calculationGroupID)
        {
            // Unlike the CTLOBItem pair overloads, this projects each pair to its Item member.
            // Callers receive bare RTLOBItem rows, and the TaxYear half is discarded.
            return source.Where(a => a.Item.CalculationGroupID == calculationGroupID && a.Item.CalculationItemID == null).Select(a => a.Item);
        }
    }
}
