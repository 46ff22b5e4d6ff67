/*
 * Keeps rendered spreadsheet documents in a memory cache keyed by calculation type and calculation
 * id, loading the stored Workbook row on a miss and turning its saved file bytes into a DevExpress
 * spreadsheet. The creation paths build a new Workbook entity, either blank or copied from an
 * existing rendered workbook, and add it to the database context without saving. They then render
 * it and register the rendered container with the context as pending. Cloning also copies the old
 * workbook's active integration definitions, their columns and the latest import map onto the new
 * entity. These copies are linked by object reference, so one cascading save assigns all the new
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using Microsoft.Extensions.Caching.Memory;
using MoreLinq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Extensions;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

namespace RenveFen.Framework.Cache
{
    /// <summary>
    /// Cache values are RenderedWorkbookContainer objects, each holding the rendered document
    /// together with the workbook id, byte size, key, company id and creator id.
    /// </summary>
    public class WorkbookCache : RenveFenCache<WorkbookCacheKey, RenderedWorkbookContainer>, IWorkbookCache
    {
        private readonly IDbContextFactory _dbContextFactory;
        private Action<RenderedWorkbookContainer, DevExpress.Spreadsheet.Workbook> _renderedWorkbookUpdater = ExpressionExtensions.GetSetPropertyAccessor<RenderedWorkbookContainer, DevExpress.Spreadsheet.Workbook>("RenderedWorkbook");

        // Constructor
        public WorkbookCache(IDbContextFactory dbContextFactory, ServerConfigurationOptions serverConfigurationOptions) 
	        : base(serverConfigurationOptions.CacheConfiguration.WorkbookCacheSettings)
		{
			_dbContextFactory = dbContextFactory;
		}

		// Overrides

        protected override long? GetCacheValueSize(RenderedWorkbookContainer value)
        {
            // Passes the container's recorded Size to the base cache; a null container gives a
            // null size.
            return value?.Size;
        }

        protected override void OnValueReplaced(WorkbookCacheKey key, RenderedWorkbookContainer previousValue, RenderedWorkbookContainer newValue)
        {
        }

        protected override void OnValueRemoved(WorkbookCacheKey key, RenderedWorkbookContainer previousValue)
        {
        }

        // Public Methods

        public static DevExpress.Spreadsheet.Workbook CreateBlankWorkbook()
        {
            // A new DevExpress workbook starts with its default worksheets, and each one gets the
            // same number format.
            DevExpress.Spreadsheet.Workbook result = new DevExpress.Spreadsheet.Workbook();
            foreach (Worksheet sheet in result.Worksheets)
            {
	            // Excel-style format with thousands separators and two decimals, showing negatives
	            // in parentheses, so 1234.5 displays as 1,234.50 and -1234.5 as (1,234.50).
	            sheet.Cells.NumberFormat = "#,##0.00_);(#,##0.00)";
            }
            return result;
        }

        /// <summary>
        /// Builds a workbook for a new calculation from an already rendered one; nothing is saved
        /// or cached here, so the caller's later save commits the workbook and the cloned
        /// integration data together.
        /// </summary>
        public async Task<RenderedWorkbookContainer> CloneWorkbookToNewPeriod(string newCalculationType, int newCalculationId, int userId, RenderedWorkbookContainer originalWorkbook)
        {
            IRenveFenWorkbookDbContext dbContext = (IRenveFenWorkbookDbContext)_dbContextFactory.GetContextInstance();
            // The current in-memory state, including any unsaved edits, is serialized to OpenXml
            // bytes and becomes the new workbook's OriginalFile.
            byte[] bytes = await originalWorkbook.RenderedWorkbook.SaveDocumentAsync(DevExpress.Spreadsheet.DocumentFormat.OpenXml);
            Workbook newWorkbook = await CreateWorkbookDbObjectAsyncInternal(newCalculationType, newCalculationId, userId, bytes);
            // Must run after the new entity exists, because the cloned definitions point at that
            // entity object rather than at an id it does not yet have.
            CreateNewIntegrationDefinitionFromPreviousWorkbook(dbContext, originalWorkbook.WorkbookId, newWorkbook);

            // Renders straight from the unsaved entity; its WorkbookID is whatever the new entity
            // holds until the save runs.
            RenderedWorkbookContainer result = await GetWorkbookFromWorkbookAsync(newWorkbook);
	        dbContext.RegisterPendingRenderedWorkbook(newWorkbook, result);
	        return result;
        }

        /// <summary>
        /// Same flow as cloning but starts from a blank workbook and copies no integration
        /// definitions.
        /// </summary>
        public async Task<RenderedWorkbookContainer> CreateNewWorkbookForPeriod(string newCalculationType, int newCalculationId, int userId)
        {
            IRenveFenWorkbookDbContext dbContext = (IRenveFenWorkbookDbContext)_dbContextFactory.GetContextInstance();
            Workbook newWorkbook = await CreateWorkbookDbObjectAsyncInternal(newCalculationType, newCalculationId, userId);

            RenderedWorkbookContainer result = await GetWorkbookFromWorkbookAsync(newWorkbook);
            dbContext.RegisterPendingRenderedWorkbook(newWorkbook, result);
            return result;
        }

        private async Task<Workbook> CreateWorkbookDbObjectAsyncInternal(string calculationType, int calculationId, int userId, byte[] existingWorkbookData = null)
        {
            IRenveFenWorkbookDbContext dbContext = (IRenveFenWorkbookDbContext)_dbContextFactory.GetContextInstance();
			// Throws for an unknown calculation type or when the owning record is not found
			// exactly once, before any entity is added.
			int companyId = await FindCompanyId(dbContext, calculationType, calculationId);
			// With no bytes given, a blank workbook from CreateBlankWorkbook is serialized to
			// OpenXml and used as the file.
			byte[] originalFile = existingWorkbookData ?? await WorkbookCache.CreateBlankWorkbook().SaveDocumentAsync(DevExpress.Spreadsheet.DocumentFormat.OpenXml);
			Workbook result = dbContext.Workbook.Create();
			result.CompanyID = companyId;
			result.CalculationType = calculationType;
			result.CalculationID = calculationId;
			result.OriginalFile = originalFile;
			result.CreatedByUserID = userId;
			// Created and modified stamps share one local-time value, so a fresh row shows no
			// modification gap.
			result.DateCreated = DateTime.Now;
			result.ModifiedByUserID = userId;
			result.DateModified = result.DateCreated;
			// Only added to the context; the row is written when that context is saved.
			dbContext.Workbook.Add(result);
			return result;
        }

        /// <summary>
        /// Cache-miss loader used by GetOrAddWorkbook: it returns null when no row matches the key,
        /// and otherwise renders the stored OriginalFile.
        /// </summary>
        private async Task<RenderedWorkbookContainer> GetRenderedWorkbookFromDatabase(WorkbookCacheKey lookupKey)
        {
            Workbook rawDbWorkbook = await GetWorkbookFromDatabase(lookupKey);
            if (rawDbWorkbook == null)
            {
	            return null;
            }

            DevExpress.Spreadsheet.Workbook renderedWorkbook = await RenderBytesToSpreadsheetDocumentAsync(rawDbWorkbook.OriginalFile, lookupKey);
            return new RenderedWorkbookContainer(
	            rawDbWorkbook.WorkbookID, 
	            rawDbWorkbook.OriginalFile.Length, 
	            lookupKey, 
	            rawDbWorkbook.CompanyID, 
	            rawDbWorkbook.CreatedByUserID, 
	            renderedWorkbook);
        }

        private async Task<Workbook> GetWorkbookFromDatabase(WorkbookCacheKey lookupKey)
        {
            // Matches on both calculation id and calculation type and takes the first hit, or null
            // when none matches.
            Workbook rawDbWorkbook = await _dbContextFactory.GetContextInstance().Workbook.
	            FirstOrDefaultAsync(x => x.CalculationID == lookupKey.CalculationId && x.CalculationType == lookupKey.CalculationType);
            return rawDbWorkbook;
        }

        /// <summary>
        /// Renders caller-supplied bytes in place of the stored file but still takes the ids from
        /// the stored row, returning null when no row exists for the key.
        /// </summary>
        public async Task<RenderedWorkbookContainer> CreateRenderedWorkbookFromBytes(string calculationType, int calculationId, byte[] workbookData)
        {
            WorkbookCacheKey lookupKey = new WorkbookCacheKey(calculationType, calculationId);
            Workbook rawDbWorkbook = await GetWorkbookFromDatabase(lookupKey);
            if (rawDbWorkbook == null)
            {
	            return null;
            }
            DevExpress.Spreadsheet.Workbook renderedWorkbook = await RenderBytesToSpreadsheetDocumentAsync(workbookData, lookupKey);
            return new RenderedWorkbookContainer(
	            rawDbWorkbook.WorkbookID, 
	            (workbookData?.Length ?? rawDbWorkbook.OriginalFile?.Length ?? 0), 
	            lookupKey, 
	            rawDbWorkbook.CompanyID, 
	            rawDbWorkbook.CreatedByUserID, 
	            renderedWorkbook);
        }

        /// <summary>
        /// Renders an in-memory entity, saved or not, without touching the database; a null entity
        /// yields null.
        /// </summary>
        private async Task<RenderedWorkbookContainer> GetWorkbookFromWorkbookAsync(Workbook workbook)
        {
            Workbook rawDbWorkbook = workbook;
            if (rawDbWorkbook == null)
            {
	            return null;
            }

            WorkbookCacheKey lookupKey = new WorkbookCacheKey(workbook.CalculationType, workbook.CalculationID);
            DevExpress.Spreadsheet.Workbook renderedWorkbook = await RenderBytesToSpreadsheetDocumentAsync(workbook.OriginalFile, lookupKey);
            return new RenderedWorkbookContainer(
	            rawDbWorkbook.WorkbookID, 
	            rawDbWorkbook.OriginalFile.Length, 
	            lookupKey, 
	            rawDbWorkbook.CompanyID, 
	            rawDbWorkbook.CreatedByUserID, 
	            renderedWorkbook);
        }

        /// <summary>
        /// Render workbook bytes to a spreadsheet document
        /// </summary>
        private async Task<DevExpress.Spreadsheet.Workbook> RenderBytesToSpreadsheetDocumentAsync(byte[] bytes, WorkbookCacheKey key)
        {
            // Null bytes yield a null document rather than an empty workbook, so callers can
            // receive a container whose RenderedWorkbook is null.
            if (bytes == null)
            {
	            return null;
            }

            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            DevExpress.Spreadsheet.Workbook renderedWorkbook = new DevExpress.Spreadsheet.Workbook();
            // Turned off before loading so the load does not recompute row heights for merged
            // cells.
            renderedWorkbook.Options.Cells.AutoFitMergedCellRowHeight = false;
            await renderedWorkbook.LoadDocumentAsync(bytes);
            // Protected workbooks are unprotected right after loading, so cached documents are
            // never left in the protected state.
            if (renderedWorkbook.IsProtected)
            {
	            WorkbookUtils.UnprotectWorkbook(renderedWorkbook);
            }
            sw.Stop();
            // Logs the render time together with the byte count for each load.
            LogCacheAction(LogAction.Custom, key, $"Workbook rendered in {sw.ElapsedMilliseconds}ms. Size: {bytes.Length}");
            return renderedWorkbook;
        }
        

        /// <summary>
        /// Get workbook from the cache by company-calc type/id
        /// </summary>
        public async Task<RenderedWorkbookContainer> GetWorkbook(string calculationType, int calculationId)
        {
            WorkbookCacheKey key = new WorkbookCacheKey(calculationType, calculationId);
            // Delegates to GetOrAddWorkbook, so a lookup can trigger a database load and render.
            return await GetOrAddWorkbook(calculationType, calculationId);
        }

		/// <summary>
		/// Gets from Cache. Pulls from database if it doesn't exist.
		/// </summary>
        public async Task<RenderedWorkbookContainer> GetOrAddWorkbook(string calculationType, int calculationId)
        {
            WorkbookCacheKey key = new WorkbookCacheKey(calculationType, calculationId);
            // On a miss the base cache is given a factory that loads and renders from the
            // database.
            return await GetOrAdd(key, async (cacheKey) =>
            {
	            return await GetRenderedWorkbookFromDatabase(cacheKey);
            });
        }

        /// <summary>
        /// This method should be called after a change has been made to ANY part of the workbook. It updates the cache.
        /// </summary>
        public async Task<RenderedWorkbookContainer> AddOrUpdateWorkbook(Workbook workbook)
        {
            // Re-renders from the entity's OriginalFile each time, so the entity must carry the
            // latest bytes before this call.
            RenderedWorkbookContainer result = await AddOrUpdate(new WorkbookCacheKey(workbook.CalculationType, workbook.CalculationID), async (key) =>
            {
	            return await GetWorkbookFromWorkbookAsync(workbook);
            });
            return result;
        }

        public async Task<RenderedWorkbookContainer> AddOrUpdateWorkbookAsync(RenderedWorkbookContainer renderedWorkbook)
        {
            // Stores the given container as it is, under the key built from its own calculation
            // type and id, without rendering again.
            RenderedWorkbookContainer result = await AddOrUpdate(new WorkbookCacheKey(renderedWorkbook.CalculationType, renderedWorkbook.CalculationId), 
	            key => Task.FromResult(renderedWorkbook));
            return result;
        }

        public void RemoveWorkbookFromCache(Workbook workbook)
        {
            WorkbookCacheKey key = new WorkbookCacheKey(workbook.CalculationType, workbook.CalculationID);
            // Only the cache entry is dropped; the database row is untouched.
            Remove(key);
        }

		/// <summary>
		/// When a user makes changes to a workbook, data import mappings update and revert back to v1. 
		/// Clone the previous IntegrationDefinitions and clone the mappings to new map definitions for these new defs
		/// </summary>
        private static void CreateNewIntegrationDefinitionFromPreviousWorkbook(IRenveFenDbContext db, int oldWorkbookId, Workbook newWorkbook)
        {
            // Loads the definitions untracked, so the graph can be changed and added again as new
            // rows without disturbing tracked entities.
            List<IntegrationDefinition> integrationDefinitions = db.IntegrationDefinition.AsNoTracking()
	            .Include(c => c.IntegrationColumn_IntegrationDefinitionID)
	            .Include(c => c.IntegrationColumn_IntegrationDefinitionID.Select(cc => cc.IntegrationColumn_SourceColumnID))     // Eager loading these properties because a user could've just saved changes and we might not have an opportunity to join these properties via the context.
	            .Include(c => c.UniqueIdentifierIntegrationColumn)
	            .Where(id => id.WorkBookID == oldWorkbookId && id.Active).ToList();
            // A workbook with no active definitions needs no cloning.
            if (!integrationDefinitions.Any())
            {
	            return;
            }

            // Each active definition is cloned and added to the context; the returned entity is
            // not needed here.
            foreach (IntegrationDefinition oldIntegrationDefinition in integrationDefinitions)
            {
	            IntegrationDefinition newIntegrationDefinition = CloneFromPreviousIntegrationDefinitionAndWorkbook(db, oldIntegrationDefinition, newWorkbook);
            }
        }

        /// <summary>
        /// Clone the previous IntegrationDefinition and create a new EF entity that is 'migrated' and has all integration columns relinked etc, pending save.
        /// </summary>
        private static IntegrationDefinition CloneFromPreviousIntegrationDefinitionAndWorkbook(IRenveFenDbContext db,
	        IntegrationDefinition previousIntegrationDefinition, Workbook newWorkbook)
        {
            // Zeroed ids plus the navigation to the new workbook let the save insert a new row and
            // fill in its foreign key.
            IntegrationDefinition newIntegrationDefinition = new IntegrationDefinition()
            {
	            ID = 0,
	            IntegrationColumn_IntegrationDefinitionID = previousIntegrationDefinition.IntegrationColumn_IntegrationDefinitionID,
	            WorkBookID = 0,
	            Workbook = newWorkbook, // Attach to the Workbook object instead of int ID so a cascading save will wire things up when saved
	            EffectiveDate = DateTime.UtcNow,
	            Settings = previousIntegrationDefinition.Settings,
	            Active = previousIntegrationDefinition.Active,
	            IsReconSheet = previousIntegrationDefinition.IsReconSheet,
	            SheetName = previousIntegrationDefinition.SheetName,
	            DataImportMapDefinition = new List<DataImportMapDefinition>()
            };
            // Here is where we relink reused integration columns to the new ID
            newIntegrationDefinition.IntegrationColumn_IntegrationDefinitionID.ForEach(c =>
            {
	            // Finds the old column with the same UniqueID that had a source column, if any.
	            IntegrationColumn oldColWithSource = previousIntegrationDefinition.IntegrationColumn_IntegrationDefinitionID.FirstOrDefault(previousCol => previousCol.IntegrationColumn_SourceColumnID != null && previousCol.UniqueID == c.UniqueID);
	            c.ID = 0;
	            c.IntegrationDefinitionID = 0; // Attach to the IntegrationDefinition object instead of int ID so a cascading save will wire things up when saved.
	            c.IntegrationDefinition_IntegrationDefinitionID = null;
	            c.SourceColumnID = null;
	            // Relinks by UniqueID within the new set: a column whose old source had UniqueID
	            // "a" now points at the new column with UniqueID "a", and First throws if no such
	            // column exists.
	            c.IntegrationColumn_SourceColumnID = oldColWithSource != null ? newIntegrationDefinition.IntegrationColumn_IntegrationDefinitionID.First(newCol => newCol.UniqueID == oldColWithSource.IntegrationColumn_SourceColumnID.UniqueID) : null;
            });
            // Picks the map with the highest MapVersion, breaking ties by the latest
            // LastImportDate.
            DataImportMapDefinition oldImportMapDefinition = db.DataImportMapDefinition
	            .Include(imd => imd.DataImportMappedColumn)
	            .AsNoTracking()
	            .OrderByDescending(map => map.MapVersion)
	            .ThenByDescending(map => map.LastImportDate)
	            .FirstOrDefault(imd => imd.IntegrationDefinitionID == previousIntegrationDefinition.ID);
            if (oldImportMapDefinition != null)
            {
	            // The copy restarts at MapVersion 1 and keeps the old settings, data and
	            // last-import details.
	            DataImportMapDefinition newImportMapDefinition = new DataImportMapDefinition()
	            {
		            Id = 0,
		            MapVersion = 1,
		            IntegrationDefinitionID = 0, // Attach to the IntegrationDefinition object instead of int ID so a cascading save will wire things up when saved.
		            IntegrationDefinition = newIntegrationDefinition,
		            Settings = oldImportMapDefinition.Settings,
		            DataImportMappedColumn = oldImportMapDefinition.DataImportMappedColumn,
		            DataSourceType = oldImportMapDefinition.DataSourceType,
		            DataTableBytes = oldImportMapDefinition.DataTableBytes,
		            LastImportDate = oldImportMapDefinition.LastImportDate,
		            LastImportRunBy = oldImportMapDefinition.LastImportRunBy,
		            Name = oldImportMapDefinition.Name,
		            TaxPeriod = oldImportMapDefinition.TaxPeriod
	            };
	            // The mapped columns are reused objects too; clearing their ids and pointing them
	            // at the new map makes the save insert copies.
	            newImportMapDefinition.DataImportMappedColumn.ForEach(c =>
	            {
		            c.Id = 0;
		            c.DefinitionID = 0; // Attach to the DataImportMapDefinition object instead of int ID so a cascading save will wire things up when saved.
		            c.DataImportMapDefinition = newImportMapDefinition;                    
	            });
	            // Replaces the empty list from the initializer, so the new definition carries only
	            // this one map.
	            newIntegrationDefinition.DataImportMapDefinition = new List<DataImportMapDefinition>() { newImportMapDefinition };
            }
            // Adding the root is enough for the context to pick up the whole new graph of
            // definition, columns and map.
            db.IntegrationDefinition.Add(newIntegrationDefinition);
            return newIntegrationDefinition;
        }

		// Private/Internal Methods

		/// <summary>
		/// Find the company id owning the given calculation.
		/// </summary>
		private static async Task<int> FindCompanyId(IRenveFenDbContext dbContext, string calculationType, int calculationId)
		{
            int companyId;
            // Each of the three accepted type codes reaches the company through a different table.
            switch (calculationType)
            {
	            case "TP":
		            // SingleAsync throws when zero or several rows match, so a calculation id with
		            // no record stops workbook creation.
		            companyId = (await dbContext.TaxPeriod.Include(x => x.TaxYear).SingleAsync(x => x.TaxPeriodID == calculationId)).TaxYear.CompanyID;
		            break;
	            case "PH":
		            companyId =
						(await dbContext.ProvTaxYear.SingleAsync(x =>
							 x.ProvTaxPeriod.Any(y => y.ProvHeader.Any(z => z.ProvHeaderID == calculationId)))).CompanyID;
		            break;
	            case "TR":
		            companyId = (await dbContext.TRYear.SingleAsync(x => x.TRYearID == calculationId)).CompanyID;
		            break;
	            default:
		            // Any type code other than the three handled ones is rejected before any
		            // entity is created.
		            throw new Exception($"Unknown calculation type: {calculationType}");
            }
            return companyId;
		}
    }
}
