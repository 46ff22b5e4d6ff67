/*
 * Saves an edited workbook for a calculation while holding a lock that is obtained first. It
 * checks comments for value changes, clears the calculation's earlier records when the workbook is
 * new, removes references, then applies attachment and integration-definition changes. It also
 * queues an action log entry and stores the rendered workbook. Most changes are staged on the
 * shared context and committed by the last SaveChangesAsync, but the new-workbook cleanup commits
 * in several earlier steps. A once-off lock is released only after that final save succeeds, and
 * any exception is traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO;
using LockInfo = RenveFen.Data.LockInfo;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Logic.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Utilities.WorkbookAttachments;
using Trace = RenveFen.Utilities.StaticTracer;

namespace RenveFen.Logic {
	public static partial class WorkbookLogic {
		public static async Task UpdateWorkbook(IRenveFenDbContext db, String calculationType, int calculationId, RenderedWorkbookContainer wb, bool isNewWorkbook, String actionLogBlock, List<WBAttachmentTransport> attachmentData, List<int> integrationDefinitionsToDelete, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate, LockInfo lockInfo) {
			Trace.TraceEnter(new("traceLevel", "2"));
			try {
				// Runs before anything else, so if the lock can't be obtained no record is
				// touched.
				await AccessLogic.GetLockOrFail(db, lockInfo);
				String entityType = "Workbook";
				int entityId = calculationId;
				// The entity defaults to "Workbook" keyed by the calculation id. Provisional
				// calculations are keyed by their tax period id as "ProvWorkbook", and tax returns
				// prefix the constant's text. This switch reads the workbook's own calculation
				// type, while the cleanup below uses the calculationType parameter.
				switch (wb.CalculationType) {
					case CALCULATION_TYPE_PROVISIONAL:
						ProvHeader provHeader = await DatabaseSelector.SelectProvHeader(db, calculationId);
						ProvTaxPeriod provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
						entityType = "Prov" + entityType;
						entityId = provTaxPeriod.ProvTaxPeriodID;
						break;
					case CALCULATION_TYPE_TAXRETURN:
						entityType = CALCULATION_TYPE_TAXRETURN + entityType;
						break;
				}

				await CommentsLogic.CheckValueChange(db, entityId, entityType);

				//if this is a new workbook, we need to delete any related records against that calculation
				if(isNewWorkbook) {
					// These selectors return tracked entities, so the later Remove calls can mark
					// them for deletion directly.
					List<MergedReport> mergedReports = DatabaseSelector.TrackAllMergedReportsByCalculationTypeAndID(db, calculationType, calculationId);
					List<WorksheetMapping> worksheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, calculationType, calculationId);
					List<WorksheetAttachment> worksheetAttachments = DatabaseSelector.TrackWorksheetAttachmentsByCalculationTypeAndID(db, calculationType, calculationId);

					// Integration definitions are found by workbook id rather than by calculation.
					// Their columns are eagerly included so RemoveRange below has them loaded.
					List<IntegrationDefinition> integrationDefinitions = db.IntegrationDefinition.Include(x => x.IntegrationColumn_IntegrationDefinitionID).Where(x => x.WorkBookID == wb.WorkbookId).ToList();

					foreach (WorksheetMapping parm1 in worksheetMappings) {
						db.WorksheetMapping.Remove(parm1);
					}
					foreach (WorksheetAttachment parm1 in worksheetAttachments) {
						db.WorksheetAttachment.Remove(parm1);
					}

					// Commits the mapping and attachment removals before the integration
					// definitions are deleted one by one.
					await db.SaveChangesAsync();

					foreach (IntegrationDefinition integrationDefinition in integrationDefinitions) {
						db.IntegrationColumn.RemoveRange(integrationDefinition.IntegrationColumn_IntegrationDefinitionID);

						// Saves the column deletions before the definition's map data and the
						// definition row are removed.
						await db.SaveChangesAsync();

						var mapDefs = db.DataImportMapDefinition.Where(x => x.IntegrationDefinitionID == integrationDefinition.ID).Select(x => new { Id = x.Id }).ToList();
						foreach (var defId in mapDefs) {
							List<DataImportMappedColumn> mappedColumns = db.DataImportMappedColumn.Where(x => x.DefinitionID == defId.Id).ToList();
							db.DataImportMappedColumn.RemoveRange(mappedColumns);
						}

						// Builds stubs holding only the key, then attaches and removes them, which
						// deletes the map definitions without loading their full rows.
						List<DataImportMapDefinition> mapDefinitions = mapDefs.Select(x => new DataImportMapDefinition {
							Id = x.Id,
						}).ToList();

						foreach (DataImportMapDefinition x in mapDefinitions) {
							db.DataImportMapDefinition.Attach(x);
							db.DataImportMapDefinition.Remove(x);
						}

						db.IntegrationDefinition.Remove(integrationDefinition);

						// Each definition is committed on its own, so a failure partway leaves the
						// earlier definitions already deleted.
						await db.SaveChangesAsync();
					}

					foreach(MergedReport mergedReport in mergedReports) {
						List<MergedReportClassifier> mergedReportClassifiers = DatabaseSelector.TrackMergedReportClassifiersByMergedReport(db, mergedReport.MergedReportID);

						foreach (MergedReportClassifier parm1 in mergedReportClassifiers) {
							db.MergedReportClassifier.Remove(parm1);
						}

						db.MergedReport.Remove(mergedReport);
					}

					// Classifiers and their merged reports are removed together in this one
					// commit.
					await db.SaveChangesAsync();
				}

				await RemoveReferences(db, calculationType, calculationId, lockInfo.UserID);

				if (attachmentData != null) {
					foreach (WBAttachmentTransport attachment in attachmentData) {
						if (attachment.Delete) {
							await WorkbookLogic.DeleteAttachment_New(db, attachment.ID, attachment.WorkbookID);
						} else {
							// An attachment that isn't flagged for deletion and has an empty ID is
							// skipped.
							if (attachment.ID.Length > 0) {
								WorkbookLogic.SaveAttachment_New(db, attachment.WorkbookID, attachment.ID, attachment.FileName, FileUtils.JoinFile(attachment.FileData), lockInfo.UserID);
							}
						}
					}
				}

				if (integrationDefinitionsToDelete != null) {
					foreach (int integrationDefinitionId in integrationDefinitionsToDelete) {
						await DataIntegrationLogic.SoftDeleteIntegrationDefinition(db, integrationDefinitionId);
					}
				}

				if (integrationDefinitionsToUpdate != null) {
					foreach (var integrationDefinitionAtomics in integrationDefinitionsToUpdate) {
						// The returned id links the map definition to its saved integration
						// definition, so the definition must be saved first.
						int integrationDefinitionId = await DataIntegrationLogic.SaveIntegrationDefinition(db, integrationDefinitionAtomics.integrationDefinition);

						if (integrationDefinitionAtomics.mapDefinition != null) {
							integrationDefinitionAtomics.mapDefinition.IntegrationDefinitionID = integrationDefinitionId;
							await DataImportMappingLogic.SaveDataImportMappingDef(db, integrationDefinitionAtomics.mapDefinition);
						}
					}
				}

				//log the change
				if (actionLogBlock.Length > 0) {
					// Only written when the log block is non-empty, and it is stamped with the
					// server's local time.
					var action = new WorkbookActionLog {
						WorkbookID = wb.WorkbookId,
						DateSaved = DateTime.Now,
						SavedByUser = lockInfo.UserID,
						DataBlock = actionLogBlock
					};

					//adds the log to the database - saved later
					db.WorkbookActionLog.Add(action);
				}

				await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, wb, lockInfo.UserID);

				// Single commit for the log entry, the rendered workbook and the other staged
				// changes above.
				await db.SaveChangesAsync();

				if (lockInfo.OnceOff) {
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			} catch (Exception ex) {
				// Records the exception on leaving, then rethrows with the original stack intact.
				Trace.TraceLeave(new("traceLevel", "2"), exception: ex);
				throw;
			}
			Trace.TraceLeave(new("traceLevel", "2"));
		}


	}
}
