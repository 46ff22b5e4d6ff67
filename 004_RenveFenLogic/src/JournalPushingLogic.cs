/*
 * Reads and writes journal pushing definitions and their push history through the database
 * context, converting between stored entities and the data-integration types with CopyFrom. A
 * definition is looked up by tax period and only while Active is true, so soft deletion hides it
 * without removing the row. Saves treat an ID of zero as a new record and stamp the current UTC
 * time and the acting user's name, falling back to the numeric id when no user is found. History
 * entries belong to one definition and are read back newest first.
 */
#nullable disable
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Data.DataIntegration;
using RenveFen.Tracer.Serilog.Adapters;
using JournalPushingDefinition = RenveFen.Data.DataIntegration.JournalPushingDefinition;
using JournalPushingHistory = RenveFen.Data.DataIntegration.JournalPushingHistory;

namespace RenveFen.Logic
{
    public static class JournalPushingLogic
    {
        public static async Task<JournalPushingDefinition> GetJournalPushingDefinition(IRenveFenDbContext db, int taxPeriodId)
        {
            var journalPushingDefinition = new JournalPushingDefinition();
            // Only active rows for the given period qualify; when none match, null is returned
            // instead of an empty definition, so callers must check for it.
            var dd = await db.JournalPushingDefinition.Where(d => d.Active && d.TaxPeriodID == taxPeriodId).FirstOrDefaultAsync();
            return dd == null ? null : journalPushingDefinition.CopyFrom(dd);
        }
        public static async Task<bool> SoftDeleteJournalPushingDefinition(IRenveFenDbContext db, int journalPushingDefinitionID)
        {
            var fetchJournalPushingDefinition = await db.JournalPushingDefinition.FirstOrDefaultAsync(d => d.ID == journalPushingDefinitionID);
            // A missing ID yields false without saving; otherwise clearing Active keeps the row
            // but makes GetJournalPushingDefinition skip it.
            if (fetchJournalPushingDefinition != null)
            {
                fetchJournalPushingDefinition.Active = false;
                return await db.SaveChangesAsync() > 0;
            }
            return false;
        }
        public static async Task<bool> SaveJournalPushingDefinition(IRenveFenDbContext db, JournalPushingDefinition data, int userId)
        {
            var journalPushingDefinition = new RenveFen.Framework.Model.Entities.JournalPushingDefinition();
            // An ID of 0 marks a new definition; any other ID must match exactly one stored row,
            // or Single throws.
            if (data.ID == 0)
            {
                journalPushingDefinition.CopyFrom(data);
                journalPushingDefinition.LastEditDate = DateTime.UtcNow;
                var user = await db.User.FindAsync(userId);
                journalPushingDefinition.LastEditBy = user?.UserName ?? userId.ToString();
                db.JournalPushingDefinition.Add(journalPushingDefinition);
            }
            else
            {
                journalPushingDefinition = db.JournalPushingDefinition.Single(id => id.ID == data.ID);
                // Only TaxPeriodID, Settings and the edit stamp are updated here; Active and any
                // other stored fields keep their values.
                journalPushingDefinition.TaxPeriodID = data.TaxPeriodID;
                journalPushingDefinition.LastEditDate = DateTime.UtcNow;
                var user = await db.User.FindAsync(userId);
                journalPushingDefinition.LastEditBy = user?.UserName ?? userId.ToString();
                journalPushingDefinition.Settings = data.Settings;
            }
            // True only when SaveChangesAsync reports at least one written row.
            return await db.SaveChangesAsync() > 0;
        }
        public static async Task<bool> SaveJournalPushingHistory(IRenveFenDbContext db, JournalPushingHistory data, int userId)
        {
            var journalPushingHistory = new RenveFen.Framework.Model.Entities.JournalPushingHistory();
            if (data.ID == 0)
            {
                journalPushingHistory.CopyFrom(data);
                // PushedDate and PushedBy are stamped only on insert; on update every field is
                // taken from data through CopyFrom.
                journalPushingHistory.PushedDate = DateTime.UtcNow;
                var user = await db.User.FindAsync(userId);
                journalPushingHistory.PushedBy = user?.UserName ?? userId.ToString();
                db.JournalPushingHistory.Add(journalPushingHistory);
            }
            else
            {
                journalPushingHistory = db.JournalPushingHistory.Single(id => id.ID == data.ID);
                journalPushingHistory.CopyFrom(data);
            }
            return await db.SaveChangesAsync() > 0;
        }        
        public static async Task<List<JournalPushingHistory>> RetrieveJournalPushingHistoryForJournalPushingDefinitionId(IRenveFenDbContext db, int journalPushingDefinitionId, int userID)
        {
            var model = new List<JournalPushingHistory>();
            var historyData = await db.JournalPushingHistory
                                      .Where(historyEntry => historyEntry.JournalPushingDefinitionID == journalPushingDefinitionId)
                                      .OrderByDescending(c => c.PushedDate)
                                      .ToListAsync();
            foreach (var entity in historyData)
            {
                var item = new JournalPushingHistory();
                item.CopyFrom(entity);
                model.Add(item);
            }

            return model;
        }        
    }
}
