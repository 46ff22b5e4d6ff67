/*
 * Reads and writes integration definitions and their columns, converting between the
 * entity-framework entities and the `RenveFen.Data.DataIntegration` models through
 * `InitHelper.CopyFrom`. `GetIntegrationDefinition` builds one model from the database, and
 * `RetrieveIntegrationDefinitionsForWorkbook` calls it once per active definition of a workbook.
 * `SaveIntegrationDefinition` does the reverse: it inserts or updates the definition and then
 * syncs its column set. The two soft-delete methods clear `Active` flags instead of removing rows.
 * Two repair routines, logged as step 1 and step 2, rewrite unique-column references on stored
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Data.DataIntegration;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using static MoreLinq.Extensions.ForEachExtension;
using IntegrationColumn = RenveFen.Data.DataIntegration.IntegrationColumn;
using IntegrationDefinition = RenveFen.Data.DataIntegration.IntegrationDefinition;

namespace RenveFen.Logic
{
    public static class DataIntegrationLogic
    {
        /// <summary>
        /// Returns a model for the active definition with `data.ID`. When none matches, it returns
        /// an unsaved default carrying only `data.WorkBookID` and the current UTC time.
        /// </summary>
        public static IntegrationDefinition GetIntegrationDefinition(IRenveFenDbContext db, IntegrationDefinition data)
        {
            IntegrationDefinition result = new IntegrationDefinition();

            var integrationDefinition = db.IntegrationDefinition.Include(id => id.UniqueIdentifierIntegrationColumn)
                       .Include(id => id.IntegrationColumn_IntegrationDefinitionID)
                       .FirstOrDefault(d => d.Active && d.ID == data.ID);

            // An inactive or unknown ID lands here, so the returned model has ID 0 and no stored
            // settings.
            if (integrationDefinition == null)
            {
                integrationDefinition = new Framework.Model.Entities.IntegrationDefinition
                {
                    WorkBookID = data.WorkBookID,
                    EffectiveDate = DateTime.UtcNow
                };
            }

            result.EffectiveDate = integrationDefinition.EffectiveDate;
            result.WorkBookID = integrationDefinition.WorkBookID;
            result.SheetName = integrationDefinition.SheetName;
            result.Active = integrationDefinition.Active;
            result.IsReconSheet = integrationDefinition.IsReconSheet;

            // When the stored settings JSON is missing, null or unparsable, default settings are
            // used, so callers can rely on `Settings` not being null.
            try
            {
                result.Settings =
                    JsonConvert.DeserializeObject<IntegrationDefinitionSettings>(integrationDefinition.Settings) ??
                    new IntegrationDefinitionSettings();
            }
            catch
            {
                result.Settings = new IntegrationDefinitionSettings();
            }
            result.ID = integrationDefinition.ID;

            // Replaces the navigation collection with a copy sorted by `Sequence`, so
            // `result.Columns` is filled in sequence order.
            integrationDefinition.IntegrationColumn_IntegrationDefinitionID =
                    integrationDefinition.IntegrationColumn_IntegrationDefinitionID.OrderBy(c => c.Sequence).ToList();

            foreach (Framework.Model.Entities.IntegrationColumn column in integrationDefinition.IntegrationColumn_IntegrationDefinitionID)
            {
                var toBeAdded = InitHelper.CopyFrom(new IntegrationColumn(), column);

                // A column is skipped when an equal model is already present or when one with the
                // same `UniqueID` was added earlier, so the first column in sequence order wins
                // for each `UniqueID`.
                if (!result.Columns.Contains(toBeAdded))
                {
                    var add = false;
                    foreach (var integrationColumn in result.Columns)
                    {
                        if (integrationColumn.UniqueID == toBeAdded.UniqueID)
                        {
                            add = true;
                            break;
                        }
                    }
                    if(!add)
                        result.Columns.Add(toBeAdded);
                }


                // `Guid.Empty` means no recon column is configured. The check runs for every
                // column, including ones skipped as duplicates.
                if (result.Settings.ReconColumnID != Guid.Empty && result.Settings.ReconColumnID == toBeAdded.UniqueID)
                {
                    result.ReconColumn = toBeAdded;
                }
            }

            return result;
        }
        /// <summary>
        /// Labelled step 2 in its logs. For each definition that has a unique column ID and whose
        /// first column is not flagged `IsPartOfUniqueKey`, it sets that flag on that first column.
        /// </summary>
        public static async Task AssignIntegrationDefinitionUniqueColumnReferences(IRenveFenDbContext db)
        {
            var integrationDefinitions = await db.IntegrationDefinition
                .Where(x => x.UniqueIdentifierIntegrationColumnID != null && x.IntegrationColumn_IntegrationDefinitionID.FirstOrDefault() != null && x.IntegrationColumn_IntegrationDefinitionID.FirstOrDefault().IsPartOfUniqueKey == false)
                .Include(x => x.UniqueIdentifierIntegrationColumn).ToListAsync();

            // Counted only for the log: these are definitions that reference a unique column but
            // have no columns at all, so this routine cannot mark anything on them.
            var bigRemainingProblem = await db.IntegrationDefinition.Where(x => x.UniqueIdentifierIntegrationColumnID != null && x.IntegrationColumn_IntegrationDefinitionID.FirstOrDefault() == null).CountAsync();

            Log.Debug("Fixing Integration Definitions Step 2....");

            for (int i = 0; i < integrationDefinitions.Count; i++)
            {
                var item = integrationDefinitions[i];
                var fixSuccessful = false;
                var unique = item.IntegrationColumn_IntegrationDefinitionID.FirstOrDefault();

                if (unique != null)
                {
                    // Always true for loaded items, since the query already filtered on it. The
                    // check keeps the logged outcome explicit.
                    if (unique.IsPartOfUniqueKey == false)
                    {
                        unique.IsPartOfUniqueKey = true;
                        fixSuccessful = true;
                    }
                }

                Log.Debug("Item: {I} of {totalCount} - Fix successful: {fixed}", i + 1, integrationDefinitions.Count, fixSuccessful);
            }

            Log.Debug(
                "STEP 2: Integration definitions checked [{TotalDefinitionsChecked}], Total Broken: [{BrokenDefinitionsCount}]",
                integrationDefinitions.Count, bigRemainingProblem);

            // One save at the end commits every flag changed in the loop.
            await db.SaveChangesAsync();

            Log.Debug("Fixing Integration Definitions Step 2... Done");
        }

        /// <summary>
        /// Labelled step 1 in its logs. It repoints definitions whose unique-identifier column is
        /// not one of their own columns to their own column with the same `Name`.
        /// </summary>
        public static async Task FixIntegrationDefinitionBadColumnReference(IRenveFenDbContext db)
        {
            try
            {
                #region GetAllLaagyIntegrationDefinitions
                // The first two counts only feed the log lines. They cover definitions with no
                // unique column and definitions whose unique column is already among their own
                // columns.
                var cannotFixCount = await db.IntegrationDefinition
                    .Include(x => x.UniqueIdentifierIntegrationColumn)
                    .Include(x => x.IntegrationColumn_IntegrationDefinitionID)
                    .Where(x => x.UniqueIdentifierIntegrationColumn == null)
                    .CountAsync();

                var fixCount = await db.IntegrationDefinition
                    .Include(x => x.UniqueIdentifierIntegrationColumn)
                    .Include(x => x.IntegrationColumn_IntegrationDefinitionID)
                    .Where(x => x.IntegrationColumn_IntegrationDefinitionID.Any(y => y.ID == x.UniqueIdentifierIntegrationColumn.ID))
                    .CountAsync();

                
                // These are the definitions to repair: their unique column exists but belongs to
                // none of their own columns.
                var laagyDefinitions = await db.IntegrationDefinition
                    .Include(x => x.UniqueIdentifierIntegrationColumn)
                    .Include(x => x.IntegrationColumn_IntegrationDefinitionID)
                    .Where(x => x.UniqueIdentifierIntegrationColumn != null && x.IntegrationColumn_IntegrationDefinitionID.All(y => y.ID != x.UniqueIdentifierIntegrationColumn.ID))
                    .ToListAsync();

                #endregion

                Log.Debug("Fixing Integration Definitions Step 1....");

                Log.Debug("Integration definitions that cannot be fixed {count}", cannotFixCount);
                Log.Debug("Integration definitions that do not need to be fixed {count}", fixCount);
                Log.Debug("Integration definitions that need to be fixed {count}", laagyDefinitions.Count);
                for (int i = 0; i < laagyDefinitions.Count; i++)
                {
                    var fixSuccessful = false;
                    var definition = laagyDefinitions[i];
                    // Matches by `Name` only. If no own column has that name, the definition is
                    // left unchanged and logged as not fixed.
                    var column = definition.IntegrationColumn_IntegrationDefinitionID.FirstOrDefault(x => x.Name == definition.UniqueIdentifierIntegrationColumn.Name);

                    if (column != null)
                    {
                        definition.UniqueIdentifierIntegrationColumn = column;
                        fixSuccessful = true;
                    }

                    Log.Debug("Item {CurrentIndex} of {Count} - Fix successful: {fixed}", i + 1, laagyDefinitions.Count, fixSuccessful);
                }
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Log.Debug("ERROR MESSAGE: " + ex.Message);
            }

            Log.Debug("Fixing Integration Definitions Step 1... Done");
        }

        /// <summary>
        /// Returns a model for each active definition of the workbook, or an empty list when there
        /// are none. Each model is built by a separate `GetIntegrationDefinition` call, so one
        /// workbook costs one query per definition.
        /// </summary>
        public static async Task<List<IntegrationDefinition>> RetrieveIntegrationDefinitionsForWorkbook(IRenveFenDbContext db, int workBookID)
        {
            IntegrationDefinition definition;
            List<IntegrationDefinition> backingList;

            try
            {
                backingList = new List<IntegrationDefinition>();

                // Only IDs are selected here. Columns and settings are loaded later per
                // definition.
                var definitionIDsResult = await db.IntegrationDefinition.Include(id => id.UniqueIdentifierIntegrationColumn)
                   .Include(id => id.IntegrationColumn_IntegrationDefinitionID)
                   .Where(d => d.Active && d.WorkBookID == workBookID)
                   .Select(d => d.ID).ToListAsync();

                if (!definitionIDsResult.Any()) 
                    return new List<IntegrationDefinition>();

                foreach (var definitionID in definitionIDsResult)
                {
                    definition = new IntegrationDefinition
                    {
                        ID = definitionID
                    };

                    backingList.Add(GetIntegrationDefinition(db, definition));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving Integration Definition for Workbook");

                throw;
            }

            return backingList;
        }

        /// <summary>
        /// Returns the saved definition's ID. An ID of 0 inserts a new definition; any other ID
        /// updates the existing one, and `Single` throws if no row has that ID.
        /// </summary>
        public static async Task<int> SaveIntegrationDefinition(IRenveFenDbContext db, IntegrationDefinition data)
        {
            int result;
            try
            {
                // Another active definition on the same workbook may not share this sheet name.
                // The definition being saved is excluded by ID, so renaming to its own name
                // passes.
                if (await db.IntegrationDefinition.AnyAsync(id => id.ID != data.ID && id.WorkBookID == data.WorkBookID && id.Active && id.SheetName == data.SheetName))
                {
                    throw new Exception("There is already a sheet with the name: " + data.SheetName + " on the WorkBook created with the Designer");
                }

                var integrationDefinition = new Framework.Model.Entities.IntegrationDefinition();

                if (data.ID != 0)
                {
                    integrationDefinition = db.IntegrationDefinition.Include(x => x.IntegrationColumn_IntegrationDefinitionID)
                        .Single(id => id.ID == data.ID);
                    integrationDefinition.SheetName = data.SheetName;
                    integrationDefinition.IsReconSheet = data.IsReconSheet;
                    // On update only sheet name, recon flag and settings are copied. Workbook,
                    // effective date and active state keep their stored values.
                    integrationDefinition.Settings = JsonConvert.SerializeObject(data.Settings);
                }
                else
                {
                    InitHelper.CopyFrom(integrationDefinition, data);
                    db.IntegrationDefinition.Add(integrationDefinition);
                    // Saving now gives the new definition its generated ID, which the column
                    // copies below use as their parent ID.
                    await db.SaveChangesAsync();
                }

                var dbColumn = integrationDefinition.IntegrationColumn_IntegrationDefinitionID.ToList();

                var activeDataColumns = data.Columns.Select(c => InitHelper.CopyFrom(new Framework.Model.Entities.IntegrationColumn(), c, integrationDefinition.ID))
                 .ToList();

                // Stored columns with no match among the incoming columns (by
                // `IntegrationColumnComparer`) are deleted.
                var colsToBeRemoved = dbColumn.Except(dbColumn.Intersect(activeDataColumns, new IntegrationColumnComparer()), new IntegrationColumnComparer()).ToList();

                db.IntegrationColumn.RemoveRange(colsToBeRemoved);

                // Columns without a source column are processed first, because `false` sorts
                // before `true`. A referenced column is therefore usually handled before the
                // columns that point at it.
                foreach (RenveFen.Data.DataIntegration.IntegrationColumn column in data.Columns.OrderBy(c => c.SourceColumn != null).ToList())
                {
                    // A stored column with the same `UniqueID` is updated in place, and the
                    // incoming model receives its database ID.
                    if (dbColumn.Any(c => c.UniqueID == column.UniqueID))
                    {
                        var existingDBColumn = dbColumn.First(ic => ic.UniqueID == column.UniqueID);
                        column.ID = existingDBColumn.ID;
                        InitHelper.CopyFrom(existingDBColumn, column, integrationDefinition.ID);
                        continue;
                    }
                    var columnToBeInserted = InitHelper.CopyFrom(new Framework.Model.Entities.IntegrationColumn(), column, integrationDefinition.ID);

                    // A source column with ID 0 has not been saved before this call, so its ID is
                    // looked up from the column entity created for it earlier in this loop.
                    // `Single` throws if that column was not saved and tracked first.
                    if (column.SourceColumn != null && column.SourceColumn.ID == 0)
                    {
                        var referencedColumn = dbColumn.Single(c => c.UniqueID == column.SourceColumn.UniqueID);
                        columnToBeInserted.SourceColumnID = referencedColumn.ID;
                    }
                    db.IntegrationColumn.Add(columnToBeInserted);

                    // Example: new column A and new column B with `SourceColumn` = A. A is
                    // processed first; because B references it, A is saved immediately to get an
                    // ID and appended to `dbColumn`, so B's lookup above finds A and sets
                    // `SourceColumnID` to A's new ID.
                    if (data.Columns.Any(c => c.SourceColumn != null && c.SourceColumn.UniqueID == columnToBeInserted.UniqueID))
                    {
                        await db.SaveChangesAsync();

                        dbColumn.Add(columnToBeInserted);
                    }
                }

                // Commits removals, updates and the remaining inserts together.
                await db.SaveChangesAsync();

                result = integrationDefinition.ID;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving Integration Definition");

                throw;
            }

            return result;
        }

        /// <summary>
        /// Marks the definition and all its columns inactive instead of deleting them. Returns
        /// false when the ID is unknown, and otherwise whether the save wrote any rows.
        /// </summary>
        public static async Task<bool> SoftDeleteIntegrationDefinition(IRenveFenDbContext db, int integrationDefinitionID)
        {
            bool result;
            try
            {
                var data = await db.IntegrationDefinition
                    .Include(id => id.IntegrationColumn_IntegrationDefinitionID)
                    .FirstOrDefaultAsync(d => d.ID == integrationDefinitionID);

                if(data == null)
                    return false;

                data.Active = false;
                // `ForEach` comes from MoreLinq's extension, imported statically above.
                data.IntegrationColumn_IntegrationDefinitionID.ForEach(col =>
                {
                    col.Active = false;
                });

                result = await db.SaveChangesAsync() > 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error soft deleting Integration Definition");

                throw;
            }

            return result;
        }

        /// <summary>
        /// Deactivates every definition of the workbook, active or not, along with their columns.
        /// Returns false when the save writes no rows, for example when the workbook has no
        /// definitions.
        /// </summary>
        public static async Task<bool> SoftDeleteIntegrationDefinitionsForWorkbook(IRenveFenDbContext db, int workBookID)
        {
            bool result;
            try
            {
                var schemaDefinitions = await db.IntegrationDefinition
                    .Include(id => id.IntegrationColumn_IntegrationDefinitionID)
                    .Where(d => d.WorkBookID == workBookID).ToListAsync();

                schemaDefinitions.ForEach(id =>
                {
                    id.Active = false;
                    id.IntegrationColumn_IntegrationDefinitionID.ForEach(col =>
                    {
                        col.Active = false;
                    });
                });

                result = await db.SaveChangesAsync() > 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error soft deleting Integration Definitions for Workbook");

                throw;
            }

            return result;
        }
    }
}
