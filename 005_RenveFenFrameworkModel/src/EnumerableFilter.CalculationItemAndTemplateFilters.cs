/*
 * Extension methods that look up calculation items, calculation templates, templates and template
 * groups in in-memory sequences by a key. Single-result lookups return a newly constructed empty
 * entity rather than null when nothing matches, so callers can read its properties without a null
 * check. List lookups return a new List, which is empty when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
		public static CalculationItem FilterBySequence(this IEnumerable<CalculationItem> items, int sequence)
        {
			// SingleOrDefault throws InvalidOperationException when two items share this sequence;
			// zero matches fall back to a blank CalculationItem.
			var calculationItem = items.Where(a => a.Sequence == sequence).SingleOrDefault() ?? new CalculationItem();

			return calculationItem;
		}

        public static CalculationItem FilterByDisplayText(this IEnumerable<CalculationItem> items, string displayText)
        {
			// FirstOrDefault tolerates duplicate display texts, taking the first in source order
			// instead of throwing.
			var calculationItem = items.Where(a => a.DisplayText == displayText).FirstOrDefault() ?? new CalculationItem();

			return calculationItem;
		}

        public static List<CalculationItem> FilterByGroup(this IEnumerable<CalculationItem> items, int calculationGroupID)
        {
			var calculationItem = items.Where(a => a.CalculationGroupID == calculationGroupID).Distinct().ToList();

			return calculationItem;
		}

        public static List<CalculationItem> FilterForTemplateByGroup(this IEnumerable<CalculationItem> items, int calculationGroupID)
        {
			// Excludes items whose DisplayText contains "<set>" (ordinal, case-sensitive), so
			// DisplayText must be non-null for items in the group; the rest are sorted ascending
			// by Sequence, e.g. 3, 1, 2 becomes 1, 2, 3.
			var calculationItem = items.Where(a => a.CalculationGroupID == calculationGroupID && !a.DisplayText.Contains("<set>")).Distinct().OrderBy(i => i.Sequence).ToList();

			return calculationItem;
		}

        public static List<CalculationItem> FilterByIDs(this IEnumerable<CalculationItem> items, IEnumerable<long> calculationItemIDs)
        {
			// The ID sequence is searched once per item, so a lazily built calculationItemIDs is
			// re-enumerated each time.
			var calculationItem = items.Where(a => calculationItemIDs.Contains(a.CalculationItemID)).Distinct().ToList();

			return calculationItem;
		}

        public static List<CalculationItem> FilterByTaxYear(this IEnumerable<CalculationItem> items, int taxYearID)
        {
			var calculationItem = items.Where(a => a.TaxYearID == taxYearID).Distinct().ToList();

			return calculationItem;
		}

        public static CalculationTemplate FilterItem(this IEnumerable<CalculationTemplate> items, int calculationTemplateID)
        {
			var calculationTemplate = items.Where(a => a.CalculationTemplateID == calculationTemplateID).SingleOrDefault() ?? new CalculationTemplate();

			return calculationTemplate;
		}

        public static CalculationTemplate FilterItem(this IEnumerable<CalculationTemplate> items, string templateName)
        {
			var calculationTemplate = items.Where(a => a.TemplateName == templateName).SingleOrDefault() ?? new CalculationTemplate();

			return calculationTemplate;
		}

        public static List<CalculationTemplate> FilterByCompany(this IEnumerable<CalculationTemplate> items, int companyID)
        {
			// Distinct after OrderBy keeps first occurrences in order, so the name ordering
			// survives.
			var calculationTemplate = items.Where(c => c.CompanyID == companyID).OrderBy(c => c.TemplateName).Distinct().ToList();

			return calculationTemplate;
		}

        public static Entities.Template FilterItem(this IEnumerable<Entities.Template> items, int templateID)
        {
			var template = items.Where(a => a.TemplateID == templateID).SingleOrDefault() ?? new Entities.Template();

			return template;
		}

        public static Entities.TemplateGroup FilterByCode(this IEnumerable<Entities.TemplateGroup> items, string groupCode)
        {
			// Duplicate group codes make SingleOrDefault throw.
			var templateGroup = items.Where(a => a.GroupCode == groupCode).SingleOrDefault() ?? new TemplateGroup();

			return templateGroup;
		}

        public static List<Entities.TemplateGroup> FilterByTemplate(this IEnumerable<Entities.TemplateGroup> items, int templateID)
        {
			var templateGroup = items.Where(a => a.TemplateID == templateID).Distinct().ToList();

			return templateGroup;
		}
	}
}
