/*
 * Runs raw SQL queries for calculation items, calculation templates, templates and template
 * groups, and turns the rows into entity lists or single entities. The Track methods query through
 * the context's entity sets, so their results are change-tracked. The Select methods go through
 * Database.SqlQuery, whose results the context does not track. Single-row lookups return a new
 * empty entity instead of null when nothing matches.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model {
    public static partial class DatabaseSelector {

        /// <summary>
        /// The items come back attached to the context, so edits to them are saved by its next
        /// SaveChanges.
        /// </summary>
        public static List<CalculationItem> TrackCalculationItemsByGroup(this IRenveFenDbContext db, int calculationGroupID) {
            return db.CalculationItem.SqlQuery(CALCULATIONITEM_SELECT_BY_GROUP, calculationGroupID).ToList();
        }

        public static List<CalculationItem> TrackCalculationItemsByGroupForTemplate(this IRenveFenDbContext db, int calculationGroupID) {
            return db.CalculationItem.SqlQuery(CALCULATIONITEM_SELECT_BY_GROUP_FOR_TEMPLATE, calculationGroupID).ToList();
        }

        public static List<CalculationTemplate> SelectAllCalculationTemplates(this IRenveFenDbContext db) {
            return db.Database.SqlQuery<CalculationTemplate>(CALCULATIONTEMPLATES_SELECT_ALL).ToList();
        }

        public static CalculationTemplate SelectCalculationTemplateByCompanyAndName(this IRenveFenDbContext db, int companyID, string templateName) {
            // SingleOrDefault throws if the query yields more than one row. Zero rows give a blank
            // CalculationTemplate, so callers cannot test the result for null.
            return db.Database.SqlQuery<CalculationTemplate>(CALCULATIONTEMPLATE_SELECT_BY_COMPANY_NAME, companyID, templateName).SingleOrDefault() ?? new CalculationTemplate();
        }

        public static CalculationTemplate SelectCalculationTemplateByCompanyAndNameAndCfc(this IRenveFenDbContext db, int companyID,int cfcId, string templateName) {
            // The arguments bind to the query's parameters by position, in the order passed:
            // companyID, then templateName, then cfcId.
            return db.Database.SqlQuery<CalculationTemplate>(CALCULATIONTEMPLATE_SELECT_BY_COMPANY_NAME_CFC, companyID, templateName,cfcId).SingleOrDefault() ?? new CalculationTemplate();
        }

        public static List<CalculationTemplate> SelectCalculationTemplatesByCompany(this IRenveFenDbContext db, int companyID) {
            return db.Database.SqlQuery<CalculationTemplate>(CALCULATIONTEMPLATES_SELECT_BY_COMPANY, companyID).ToList();
        }

        public static List<Template> SelectAllTemplates(this IRenveFenDbContext db) {
            return db.Database.SqlQuery<Template>(TEMPLATES_SELECT_ALL).ToList();
        }

        public static Template SelectTemplateByName(this IRenveFenDbContext db, string templateName) {
            return db.Database.SqlQuery<Template>(TEMPLATE_SELECT_BY_TEMPLATENAME, templateName).SingleOrDefault() ?? new Template();
        }

        public static List<TemplateGroup> SelectAllTemplateGroups(this IRenveFenDbContext db) {
            return db.Database.SqlQuery<TemplateGroup>(TEMPLATEGROUPS_SELECT_ALL).ToList();
        }

        public static TemplateGroup SelectTemplateGroup(this IRenveFenDbContext db, int templateGroupID) {
            return db.Database.SqlQuery<TemplateGroup>(TEMPLATEGROUP_SELECT, templateGroupID).SingleOrDefault() ?? new TemplateGroup();
        }

        public static List<TemplateGroup> SelectTemplateGroupsByTemplate(this IRenveFenDbContext db, int templateID) {
            return db.Database.SqlQuery<TemplateGroup>(TEMPLATEGROUPS_SELECT_BY_TEMPLATE, templateID).ToList();
        }

        public static TemplateGroup TrackTemplateGroup(this IRenveFenDbContext db, int templateGroupID) {
            // This runs the same query as SelectTemplateGroup, but through the TemplateGroup set,
            // so the returned entity is tracked. The blank fallback entity is not attached.
            return db.TemplateGroup.SqlQuery(TEMPLATEGROUP_SELECT, templateGroupID).SingleOrDefault() ?? new TemplateGroup();
        }
    }
}
