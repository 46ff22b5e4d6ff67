/*
 * Extension methods on the database context read business activities, country codes, classifier
 * templates, task archives and task headers. Single-row lookups run a parameterised SQL text
 * through SingleOrDefault and fall back to a new empty entity, so callers get an object, not null,
 * when no row matches. The Track variants query through an entity set, so their results belong to
 * the context, while the Select variants query through db.Database. List methods either order a
 * whole set by name or run a SQL text for task headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        [FlowTrace(traceLevel: 1)]
        public static CompanyBusinessActivity TrackCompanyBusinessActivity(this IRenveFenDbContext db, int businessActivityID)
        {
            // Querying through the entity set instead of db.Database ties the result to the
            // context, so edits to it can be saved. A missing row yields a blank
            // CompanyBusinessActivity whose ID keeps its default of 0, and more than one row makes
            // SingleOrDefault throw.
            var model = db.CompanyBusinessActivity.SqlQuery(COMPANYBUSINESSACTIVITY_SELECT, new object[] { businessActivityID }).SingleOrDefault() ?? new CompanyBusinessActivity();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static async Task<List<BusinessActivity>> SelectAllBusinessActivities(this IRenveFenDbContext db)
        {
            // Loads every activity sorted by ActivityName. ToList runs the query before the method
            // returns, so the returned task is already complete.
            var models = db.BusinessActivity
                .OrderBy(m => m.ActivityName)
                .ToList();
            return models;
        }

        [FlowTrace(traceLevel: 1)]
        public static BusinessActivity SelectBusinessActivity(this IRenveFenDbContext db, int businessActivityID)
        {
            // Results come from db.Database, so they are not attached to the context. No match
            // gives a new BusinessActivity rather than null.
            var model = db.Database.SqlQuery<BusinessActivity>(BUSINESSACTIVITY_SELECT, new object[] { businessActivityID }).SingleOrDefault() ?? new BusinessActivity();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static async Task<List<CountryCode>> SelectAllCountryCodes(this IRenveFenDbContext db)
        {
            var models = db.CountryCode
                .OrderBy(m => m.Country)
                .ToList();
            return models;
        }

        [FlowTrace(traceLevel: 1)]
        public static CountryCode SelectCountryCode(this IRenveFenDbContext db, int countryCodeID)
        {
            var model = (db.Database.SqlQuery<CountryCode>(COUNTRYCODE_SELECT, new object[] { countryCodeID })).SingleOrDefault() ?? new CountryCode();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static CountryCode SelectCountryCodeByThreeLetterCode(this IRenveFenDbContext db, string threeLetterCode)
        {
            // The three-letter code is the only query parameter. The same blank-entity fallback
            // covers codes that match nothing.
            var model = (db.Database.SqlQuery<CountryCode>(COUNTRYCODE_SELECT_BY_THREELETTERCODE, new object[] { threeLetterCode })).SingleOrDefault() ?? new CountryCode();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static async Task<List<ClassifierTemplate>> SelectAllClassifierTemplates(this IRenveFenDbContext db)
        {
            var models = db.ClassifierTemplate
                .OrderBy(m => m.TemplateName)
                .ToList();
            return models;
        }

        [FlowTrace(traceLevel: 1)]
        public static ClassifierTemplate SelectClassifierTemplate(this IRenveFenDbContext db, int classifierTemplateID)
        {
            var model = db.Database.SqlQuery<ClassifierTemplate>(CLASSIFIERTEMPLATE_SELECT, new object[] { classifierTemplateID }).SingleOrDefault() ?? new ClassifierTemplate();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static ClassifierTemplate SelectClassifierTemplateByName(this IRenveFenDbContext db, string templateName)
        {
            var model = db.Database.SqlQuery<ClassifierTemplate>(CLASSIFIERTEMPLATE_SELECT_BY_NAME, new object[] { templateName }).SingleOrDefault() ?? new ClassifierTemplate();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static ClassifierTemplate TrackClassifierTemplate(this IRenveFenDbContext db, int classifierTemplateID)
        {
            // Uses the same SQL text as SelectClassifierTemplate, but runs it through the entity
            // set so the returned template is tracked.
            var model = db.ClassifierTemplate.SqlQuery(CLASSIFIERTEMPLATE_SELECT, new object[] { classifierTemplateID }).SingleOrDefault() ?? new ClassifierTemplate();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static TaskArchive TrackTaskArchiveByTaskAndUser(this IRenveFenDbContext db, Guid taskHeaderID, int userID)
        {
            // Both values are passed by position, so their order in the array must match the
            // placeholders in the SQL text: task header first, then user.
            var model = db.TaskArchive.SqlQuery(TASKARCHIVE_SELECT_BY_TASK_USER, new object[] { taskHeaderID, userID }).SingleOrDefault() ?? new TaskArchive();
            return model;
        }

        [FlowTrace(traceLevel: 1)]
        public static List<TaskHeader> SelectTaskHeadersSystemGenerated(this IRenveFenDbContext db)
        {
            // Unlike the single-row lookups, this has no fallback; when no rows match it returns
            // an empty list.
            var models = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_SYSTEM_GENERATED).ToList();
            return models;
        }

        [FlowTrace(traceLevel: 1)]
        public static List<TaskHeader> SelectTaskHeadersBySender(this IRenveFenDbContext db, int senderID)
        {
            var models = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_BY_SENDER_USER, new object[] { senderID }).ToList();
            return models;
        }

        [FlowTrace(traceLevel: 1)]
        public static List<TaskHeader> SelectTaskHeadersByRecipient(this IRenveFenDbContext db, int recipientID)
        {
            var models = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_BY_RECIPIENT_USER, new object[] { recipientID }).ToList();
            return models;
        }
    }
}
