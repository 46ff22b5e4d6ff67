using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using System.Data;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Threading.Tasks;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
	public static partial class WorkbookLogic
	{
		internal static async Task UpdateAllMappingsAndRecalculate(IRenveFenDbContext db, string calculationType, int calculationID,
			LockInfo lockInfo, MappingAlterations alteredMappings = null)
		{
			// An UpdateAll request is passed on as a null alteredMappings, so the update methods
			// below take their full-update path rather than an isolated one.
			if (alteredMappings != null && alteredMappings.UpdateAll)
				alteredMappings = null; // when updating everything, reset alteredMappings
			// An unrecognised calculationType matches no case, so nothing is updated or saved.
			switch (calculationType)
			{
#if NOT_YET_COMPILING // UpdateAllProvMappings stands only in WorkbookLogic.UpdateAllProvMappings.cs (listed out: the provisional layer - ProvCalculationLogic.CalculateProvisional/CalculateProvRTC, ProvCTCLogic, ProvRTCLogic.UpdateRTCCellValuePassthrough, WorkbookUtils.HiddenMappingCol - is not built); until it builds, a "PH" request matches no case and updates nothing
				case CALCULATION_TYPE_PROVISIONAL: await UpdateAllProvMappings(db, calculationID, lockInfo, alteredMappings); break;
#endif
				case CALCULATION_TYPE_TAXRETURN: await UpdateAllTRMappings(db, calculationID, lockInfo, alteredMappings); break;
				case CALCULATION_TYPE_ACCRUAL: await UpdateAllCalcMappings(db, calculationID, lockInfo, alteredMappings); break;
			}
		}

		/////////////////////////////////// Provisional Workbook Update ///////////////////////////////////////

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateAllProvMappings.cs (this one reads ProvHeader.ProvID and RenderedWorkbookCacheLogic, which exist nowhere)
		private static async Task UpdateAllProvMappings(IRenveFenDbContext db, int provHeaderID, LockInfo lockInfo, MappingAlterations alteredMappings)
		{
			BulkLogger.Log("Begining to Getting ProvHeaderID", false);
			// FirstAsync throws if provHeaderID matches no ProvHeader row, so the update stops
			// before any workbook is loaded.
			int provID = await db.ProvHeader
				.Where(p => p.ProvHeaderID == provHeaderID)
				.Select(p => p.ProvID)
				.FirstAsync();

			BulkLogger.LogAndClear("Getting apoprovwb", false);
			// Only provisional mappings are loaded, so mappings of the other calculation types
			// never touch this workbook.
			List<WorksheetMapping> wbMappings = await db.WorksheetMapping
				.Where(wbm => wbm.CalculationType == CALCULATION_TYPE_PROVISIONAL) // exclude the orv calc mapping
				.Include(wbm => wbm.ProvHeaderColBreakdown1)
				.ToListAsync();
			BulkLogger.LogAndClear("Finished Getting apoprovwb", false);

			// from the workbook containers, find all of the worksheets that need to be updated and apply the mappings
			RenderedWorkbookContainer workbookContainer = await RenderedWorkbookCacheLogic.GetProvisionalWorkbookContainer(db, provHeaderID, lockInfo);
			BulkLogger.LogAndClear("Finished Getting ProvisionalWorkbookContainer", false);

			// Unlike the tax return and accrual paths, the provisional path has no reconcile step
			// after applying mappings.
			await UpdateMappings(db, provHeaderID, wbMappings, workbookContainer, lockInfo, alteredMappings);
			BulkLogger.LogAndClear("Finished Update Mappings", false);

			// finally, save the workbook content to the database
			await db.SaveChangesAsync();
			BulkLogger.LogAndClear("Finished Update Mappings", false);
		}
#endif

		/////////////////////////////////// Tax Return Workbook Update ///////////////////////////////////////

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic_UpdateAllTRMappings.cs (this one calls TaxComputationLogic and RenderedWorkbookCacheLogic, which exist nowhere)
		private static async Task UpdateAllTRMappings(IRenveFenDbContext db, int taxReturnID, LockInfo lockInfo, MappingAlterations alteredMappings)
		{
			// When reached through UpdateAllMappingsAndRecalculate, this is always false, because
			// an UpdateAll request has already been turned into null there.
			bool returnToOriginalState = alteredMappings != null && alteredMappings.UpdateAll;

			List<WorksheetMapping> wbMappings = await db.WorksheetMapping
				.Where(wbm => wbm.CalculationType == CALCULATION_TYPE_TAXRETURN)

				//This data is accessed during the part where we update mappings.
				.Include(wbm => wbm.TaxReturnTaxClassification)
				.Include(wbm => wbm.TaxReturnTaxClassification.WorkbookMappingOrganizationKeyGroups)
				.ToListAsync();

			// from the workbook containers, find all of the worksheets that need to be updated and apply the mappings
			RenderedWorkbookContainer workbookContainer = await RenderedWorkbookCacheLogic.GetTaxReturnWorkbookContainer(db, taxReturnID, lockInfo);

			// update all the sheets, or the named sheets if it's an isolated update
			await UpdateMappings(db, taxReturnID, wbMappings, workbookContainer, lockInfo, alteredMappings);

			// The flag is handed to each reconcile call and replaced by its return value, so every
			// later call sees the result of the earlier ones.
			bool hasUnsavedChanges = false;

			// iterate the worksheets
			foreach (Worksheet worksheet in workbookContainer.Workbook.Worksheets)
			{
				// For each worksheet, the consolidated sheet is reconciled first, stale
				// third-party computations are deleted next, and the remaining third-party
				// computations are reconciled last.
				hasUnsavedChanges = await TaxComputationLogic.ReconcileWBConsolTR(db, taxReturnID, hasUnsavedChanges, returnToOriginalState, worksheet);
				hasUnsavedChanges = await TaxComputationLogic.DeleteNonExistThirdPartyCompTR(db, taxReturnID, hasUnsavedChanges, returnToOriginalState, worksheet);
				hasUnsavedChanges = await TaxComputationLogic.ReconcileThirdPartyCompTR(db, taxReturnID, hasUnsavedChanges, returnToOriginalState, worksheet);
			}

			// finally, save the workbook content to the database
			await db.SaveChangesAsync();
		}
#endif

		/////////////////////////////////// Calculate Accrual Update ///////////////////////////////////////

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateAllCalcMappings.cs (this one calls TaxComputationLogic and RenderedWorkbookCacheLogic, which exist nowhere)
		private static async Task UpdateAllCalcMappings(IRenveFenDbContext db, int calculationID, LockInfo lockInfo, MappingAlterations alteredMappings)
		{
			// When reached through UpdateAllMappingsAndRecalculate, this is always false, because
			// an UpdateAll request has already been turned into null there.
			bool returnToOriginalState = alteredMappings != null && alteredMappings.UpdateAll;
			BulkLogger.LogAndClear("Began Getting Calculate Mappings", false);

			List<WorksheetMapping> wbMappings = await db.WorksheetMapping
				.Where(wbm => wbm.CalculationType == CALCULATION_TYPE_ACCRUAL)
				.Include(wbm => wbm.ProvHeaderColBreakdown1)
				.ToListAsync();

			BulkLogger.LogAndClear("Finished Getting Calculate Mappings", false);

			// from the workbook containers, find all of the worksheets that need to be updated and apply the mappings
			RenderedWorkbookContainer workbookContainer = await RenderedWorkbookCacheLogic.GetCalculationWorkbookContainer(db, calculationID, lockInfo);

			// Mappings are applied to the workbook before the loop below reads its worksheets for
			// reconciliation.
			await UpdateMappings(db, calculationID, wbMappings, workbookContainer, lockInfo, alteredMappings);

			bool hasUnsavedChanges = false;

			// SaveChangesAsync below runs whatever the final flag value is.
			foreach (Worksheet worksheet in workbookContainer.Workbook.Worksheets)
			{
				// Same per-worksheet order as the tax return path, with lockInfo also passed to
				// each call.
				hasUnsavedChanges = await TaxComputationLogic.ReconcileWBConsolCalc(db, calculationID, lockInfo, hasUnsavedChanges, returnToOriginalState, worksheet);
				hasUnsavedChanges = await TaxComputationLogic.DeleteNonExistThirdPartyCompCalc(db, calculationID, lockInfo, hasUnsavedChanges, returnToOriginalState, worksheet);
				hasUnsavedChanges = await TaxComputationLogic.ReconcileThirdPartyCompCalc(db, calculationID, lockInfo, hasUnsavedChanges, returnToOriginalState, worksheet);
			}
			BulkLogger.LogAndClear("Finished Update Mappings", false);
			// finally, save the workbook content to the database
			await db.SaveChangesAsync();
		}
#endif
	}
}
