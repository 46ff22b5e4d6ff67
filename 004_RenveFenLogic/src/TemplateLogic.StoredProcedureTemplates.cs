using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        #region DB select

        /// <summary>
        ///     LINQ
        /// </summary>
        public static List<CalculationItem> selectCalculationItemsForTemplateByCompanyLinq(
            this IRenveFenDbContext db, int companyID)
        {
            // Returns only items whose own row and whose group are both flagged ForTemplate, for
            // templates owned by companyID, and skips any group whose GroupCode contains "CFC".
            // Distinct drops duplicate items that the joins could repeat, and the result is
            // ordered by group and then by Sequence within the group.
            return (from ci in db.CalculationItem
                join cg in db.CalculationGroup on ci.CalculationGroupID equals cg.CalculationGroupID
                join ct in db.CalculationTemplate on cg.CalculationTemplateID equals ct.CalculationTemplateID
                where ci.ForTemplate == true &&
                      cg.ForTemplate == true &&
                      ct.CompanyID == companyID &&
                      !cg.GroupCode.Contains("CFC")
                select ci).Distinct()
                .OrderBy(ci => ci.CalculationGroupID).ThenBy(ci => ci.Sequence).ToList();
        }

        #endregion

        #region DB Insert/Update/Delete

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.UpdateTemplateGroupAndItem.cs
        /// <summary>
        /// Every write in this region goes through a stored procedure and passes lockInfo as its
        /// last parameter, so the procedure can check the caller's lock.
        /// </summary>
        public static async Task UpdateTemplateItem(IRenveFenDbContext db, int templateItemID, string displayText, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pUpdateTemplateItem", "",
                new SqlParam("TemplateItemID", templateItemID),
                new SqlParam("DisplayText", displayText),
                lockInfo.GetSqlParam());
        }
#endif

        public static async Task AddCalculationItem(IRenveFenDbContext db, int calculationGroupID, string displayText, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pAddCalculationItem", "",
                new SqlParam("CalculationGroupID", calculationGroupID),
                new SqlParam("DisplayText", displayText),
                lockInfo.GetSqlParam());
        }

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.ImportJournalsAndUpdateCalculations.cs
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db, int calculationGroupID, string displayText, LockInfo lockInfo)
        {
            // This sets the command timeout on the shared context before the call, so it also
            // applies to any later command run on the same db instance.
            db.CommandTimeout = SQLMinimumCommandTimeout;

            await db.ExecuteProcAsync("pUpdateCalculationGroup", "",
                new SqlParam("CalculationGroupID", calculationGroupID),
                new SqlParam("DisplayText", displayText),
                lockInfo.GetSqlParam());
        }
#endif

        public static async Task UpdateCalculationItem(IRenveFenDbContext db, long calculationItemID, string displayText, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pUpdateCalculationItem", "",
                new SqlParam("CalculationItemID", calculationItemID),
                new SqlParam("DisplayText", displayText),
                lockInfo.GetSqlParam());
        }

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetListXMLAndDeleteItems.cs
        public static async Task DeleteTemplateItem(IRenveFenDbContext db, int templateItemID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pDeleteTemplateItem", "",
                new SqlParam("TemplateItemID", templateItemID),
                lockInfo.GetSqlParam());
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.DeleteClassifiersAndTemplates.cs
        public static async Task DeleteCalculationItem(IRenveFenDbContext db, long calculationItemID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pDeleteCalculationItem", "",
                new SqlParam("CalculationItemID", calculationItemID),
                lockInfo.GetSqlParam());
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.DeleteClassifiersAndTemplates.cs
        /// <summary>
        /// Removes every calculation template for the company in one procedure call; the caller's
        /// lock info goes with it.
        /// </summary>
        public static async Task DeleteAllCalculationTemplates(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pTemplateDeleteAllCalculationTemplates", "",
                new SqlParam("CompanyID", companyID),
                lockInfo.GetSqlParam());
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.ImportJournalsAndUpdateCalculations.cs
        /// <summary>
        /// The company is passed as TargetCompanyID; the procedure decides where the imported
        /// templates come from.
        /// </summary>
        public static async Task ImportJournalTemplates(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pTemplateImportJournalTemplates", "",
                new SqlParam("TargetCompanyID", companyID),
                lockInfo.GetSqlParam());
        }
#endif

        /// <summary>
        /// Templates are copied from copyCompanyID into companyID. Swapping the two arguments
        /// reverses the direction of the copy.
        /// </summary>
        public static async Task CopyJournalTemplates(IRenveFenDbContext db, int companyID, int copyCompanyID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pTemplateCopyJournalTemplates", "",
                new SqlParam("TargetCompanyID", companyID),
                new SqlParam("CopyCompanyID", copyCompanyID),
                lockInfo.GetSqlParam());
        }

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.UpdateClassifiersAndJournals.cs
        public static async Task UpdateJournalTemplate(IRenveFenDbContext db, int journalTemplateID, string description, string drJournal, string crJournal, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pUpdateJournalTemplate", "",
                new SqlParam("JournalTemplateID", journalTemplateID),
                new SqlParam("Description", description),
                new SqlParam("Drjournal", drJournal),
                new SqlParam("Crjournal", crJournal),
                lockInfo.GetSqlParam());
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.UpdateClassifiersAndJournals.cs
        public static async Task UpdateCompanyJournal(IRenveFenDbContext db, long companyJournalID, string description, string drJournal, string crJournal, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pUpdateCompanyJournal", "",
                new SqlParam("CompanyJournalID", companyJournalID),
                new SqlParam("Description", description),
                new SqlParam("Drjournal", drJournal),
                new SqlParam("Crjournal", crJournal),
                lockInfo.GetSqlParam());
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetListXMLAndDeleteItems.cs
        public static async Task DeleteCompanyJournal(IRenveFenDbContext db, long companyJournalID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pDeleteCompanyJournal", "",
                new SqlParam("CompanyJournalID", companyJournalID),
                lockInfo.GetSqlParam());
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.DeleteClassifiersAndTemplates.cs
        /// <summary>
        /// Deletes every journal for the company, not only the ones shown in the editor.
        /// </summary>
        public static async Task DeleteAllCompanyJournals(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            await db.ExecuteProcAsync("pDeleteAllCompanyJournals", "",
                new SqlParam("CompanyID", companyID),
                lockInfo.GetSqlParam());
        }
#endif

        #endregion

        #region XML

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.JournalTemplateEditorXML.cs
        internal static async Task<GridResult> CreateJournalTemplateEditorXML(IRenveFenDbContext db, int companyID, int currentUserID, string[] roles)
        {
            var selectStatement = " select jt.JournalTemplateID ";
            selectStatement += ", cast(0 as bit) as IsSelected ";
            selectStatement += ", jt.Description ";
            // isnull turns a missing debit or credit journal into an empty string, so the grid
            // never receives a null Dr or Cr.
            selectStatement += ", isnull(jt.Drjournal, '') as Dr ";
            selectStatement += ", isnull(jt.Crjournal, '') as Cr ";
            // Each row carries the same literal Actions markup built once from GridFunctions.ait,
            // so the grid shows Edit and Delete for every journal template. IsSelected always
            // starts as false.
            selectStatement += ", '<Actions>" +
                               GridFunctions.ait("Edit", "Edit")
                               + GridFunctions.ait("Delete", "Delete")
                               + "</Actions>' as Actions ";
            selectStatement += " from JournalTemplate jt ";
            // companyID is an int, so appending it can only add digits to the statement text. Any
            // string criterion added here would have to be passed as a parameter instead.
            selectStatement += " where jt.CompanyID = " + companyID;

            var dataSet = await db.GetDataSetAsync(selectStatement);
            return ResultSetToGridResultHelper.ToGridResult(dataSet);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetClassifierXML.cs
        public static async Task<string> GetJournalTemplateEditorXML(IRenveFenDbContext db, int companyID, int currentUserID, string[] roles)
        {
            var dt = await db.GetDataTableAsync("pGetJournalTemplateEditorXML", "",
                new SqlParam("CompanyID", companyID)
            );

            var xmlDoc = new XmlDocuemnt();
            xmlDoc.Rows = new List<List<Field>>();

            foreach (DataRow dr in dt.Rows)
            {
                var fields = new List<Field>();
                fields.Add(new Field("JournalTemplateID", dr["JournalTemplateID"].ToString()));
                fields.Add(new Field("Description", dr["Description"].ToString()));
                // Here Drjournal and Crjournal are read without isnull, so a DBNull value becomes
                // an empty string through ToString.
                fields.Add(new Field("Dr", dr["Drjournal"].ToString()));
                fields.Add(new Field("Cr", dr["Crjournal"].ToString()));

                var actions = new List<Field>()
                {
                    new Field() { Name = "Edit", Value = "EdFormatHorLinkDiv(e)" },
                    new Field() { Name = "Delete", Value = "DeleteButton(e)" }
                };

                // xmlEncode is false because the value is already XML built by
                // actions.ToXML(roles); encoding it again would escape the markup into text. The
                // roles are passed so ToXML can decide which actions to emit.
                fields.Add(new Field("Actions", actions.ToXML(roles), xmlEncode: false));

                xmlDoc.AddRow(fields);
            };

            return xmlDoc.ToXML();
        }
#endif

#if OTHER_VERSION // a stored-procedure grid layer that exists nowhere (db.GetDataSetAsync, GridFunctions.ait, ResultSetToGridResultHelper); the copy built is TemplateLogic.CreateTemplateEditorXML.cs
        internal static async Task<GridResult> CreateCalculationTemplateEditorXML(IRenveFenDbContext db, int companyID, int templateID, string[] roles)
        {
            var selectStatement = " select ti.TemplateItemID";
            selectStatement += " ,cast(0 as bit) as IsSelected";
            selectStatement += " ,ci.DisplayText ";
            selectStatement += " ,ti.DisplayText as Name ";
            selectStatement += ", '<Actions>" +
                               GridFunctions.ait("Edit", "Edit")
                               + GridFunctions.ait("Delete", "Delete")
                               + "</Actions>' as Actions ";
            selectStatement += " from CalculationTemplate ct ";
            selectStatement += " inner join CalculationGroup cg on ct.CalculationTemplateID = cg.CalculationTemplateID ";
            selectStatement += " inner join CalculationItem ci on cg.CalculationGroupID = ci.CalculationGroupID ";
            // Inner joins keep only calculation items that have a TemplateItem, so items without
            // one never appear in the editor.
            selectStatement += " inner join TemplateItem ti on ci.CalculationItemID = ti.CalculationItemID ";
            // Both filters are needed: templateID alone could select a template that belongs to
            // another company.
            selectStatement += " where ct.CompanyID = " + companyID;
            selectStatement += " and ct.CalculationTemplateID = " + templateID;
            // Rows follow group order and then item Sequence, the same order used by
            // selectCalculationItemsForTemplateByCompanyLinq.
            selectStatement += " order by cg.CalculationGroupID, ci.Sequence";

            var dataSet = await db.GetDataSetAsync(selectStatement);
            return ResultSetToGridResultHelper.ToGridResult(dataSet);
        }
#endif
        #endregion
    }
}
