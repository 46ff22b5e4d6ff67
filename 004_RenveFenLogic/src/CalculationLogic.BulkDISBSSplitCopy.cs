/*
 * Copies the previous tax period's DISBS data into a new DISBS header for the tax period in
 * waitOperationTask.DataId. Group and item ids are translated through calcGroupMapping and
 * calcItemMapping. Views, split mappings and their items, and items without a CTC detail are
 * copied in that order, with each new record added under the lock from AccessLogic. A previous
 * calculation id, and the comment and CTC data tied to it, are only used when that calculation's
 * tax year already holds calculations. When it finishes, it signals ForceDbLock so the caller can
 * persist the many pending inserts.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		/// <summary>
		/// Returns the previous calculation id, which is -1 when none applies, together with the
		/// new header. The caller must handle the ForceDbLock state written at the end.
		/// </summary>
		public static async Task<(int CalculationId, DISBSHeader DISBSHeader)> BulkDISBSSplitCopy(
			IRenveFenDbContext db,
			Dictionary<int, int> calcGroupMapping,
			Dictionary<long, long?> calcItemMapping,
			WaitOperationUpdateChannel waitOperationUpdateChannel,
			MeasuredWaitOperationTask waitOperationTask,
			int progressCounter
			)
		{
			// DataId serves as the new tax period id here and again when the current year
			// calculation is looked up further down.
			var newTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, waitOperationTask.DataId);
			var lockInfo = await AccessLogic.GetLockInfo(db, waitOperationTask.CompanyId);

			// These company templates, groups and items are loaded once and reused in memory as
			// membership filters for the DISBS items.
			var companyCalculationTemplates = await db.CalculationTemplate.Where(b => b.CompanyID == waitOperationTask.CompanyId).ToListAsync();
			var companyCalculationGroups = await db.CalculationGroup.Where(b => companyCalculationTemplates.Select(b => b.Id).Contains(b.CalculationTemplateID)).ToListAsync();
			var companyCalculationItems = await db.CalculationItem.Where(b => companyCalculationGroups.Select(b => b.Id).Contains(b.CalculationGroupID)).ToListAsync();

			var previousTaxPeriod = await DatabaseSelector.SelectPreviousTaxPeriod(db, newTaxPeriod.TaxYearID, newTaxPeriod.Ordinal);
			var previousCalculationId = -1;
			var inNewTaxYear = true;

			var commentItemRollforwardHelper = new CommentItemRollforwardHelper(db);

			if (previousTaxPeriod != null)
			{
				var latestPreviousCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, previousTaxPeriod.Id);
				var latestPreviousCalculationVersionId = latestPreviousCalculation.CalculationVersionId;

				var taxYearCalculations = await db.CalcHeader.Where(b => db.TaxPeriod.Where(c => c.TaxYearID == previousTaxPeriod.TaxYearID).Select(d => d.TaxPeriodID).Contains(b.TaxPeriodId)
																	&& b.CompanyId == latestPreviousCalculation.CompanyId && b.CalculationVersionId == latestPreviousCalculationVersionId).ToListAsync();

				// If the previous period's tax year holds no header for this company and version,
				// it counts as a new tax year: previousCalculationId stays -1, the comment helper
				// is not initialised, and prevCTCItems becomes null.
				inNewTaxYear = taxYearCalculations.Count == 0;

				if (!inNewTaxYear)
				{
					previousCalculationId = latestPreviousCalculation.Id;

					await commentItemRollforwardHelper.InitializeStorage(previousCalculationId);
				}
			}

			// Only ISRD9, previously recorded, unprocessed CTC items of the previous calculation
			// are carried forward to the view copies.
			var prevCTCItems = previousCalculationId == -1 ? null : await db.CTCItem
																		.Where(b => b.CalculationId == previousCalculationId && b.ISRDType == ISRDType.ISRD9
																			&& b.ISRDTypeChange == ISRDTypeChange.Previously_Recorded && b.Processed == false)
																			.ToListAsync();


			var dISBSHeader = new DISBSHeader
			{
				Comment = string.Empty,
				TaxPeriodId = newTaxPeriod.Id,
			};
			// The header is added under the lock first, because its DISBSHeaderID is passed to
			// every view query below.
			dISBSHeader = await LockRecordLogic.ObtainAddDbLock(db, dISBSHeader, lockInfo);
			// Only used for the progress value, current + progressCounter, written at the end.
			var current = waitOperationTask.DataId;

			var companyCalculationGroupIds = calcGroupMapping.Select(m => m.Key).ToList();
			// Only items with no CTCDetailID are collected for copying; an empty group mapping
			// yields null, and nothing is copied.
			var previousDISBSItems = companyCalculationGroupIds.Count == 0 ? null : await db.DISBSItem.Where(b => companyCalculationGroupIds.Contains(b.CalculationGroupID) && b.CTCDetailID == null).ToListAsync();

			// OrderByDescending on a bool puts views that have a CalcItemId before group-level
			// views.
			var previousDISBSViews = companyCalculationGroups.Count == 0 ? null : await db.DISBSView.Where(b => b.TaxPeriodId == previousTaxPeriod.Id)
				.Where(b => companyCalculationGroups.Select(c => c.Id).Contains(b.CalculationGroupId))
				.OrderByDescending(b => b.CalcItemId.HasValue)
				.ToListAsync();

			if (previousDISBSViews != null && previousDISBSViews.Count > 0)
			{
				foreach (var previousDISBSView in previousDISBSViews)
				{
					var disbs = await CalculationUISelector.GetDISBSDataNotTD3000(db, previousDISBSView.TaxPeriodId, dISBSHeader.DISBSHeaderID, previousDISBSView.CalculationGroupId, previousDISBSView.CalcItemId);
					// When a group is missing from the mapping, currentCalculationGroupId stays at
					// the int default of 0.
					calcGroupMapping.TryGetValue(previousDISBSView.CalculationGroupId, out var currentCalculationGroupId);

					if (previousDISBSView.CalcItemId is not null)
					{
						long? currentCalculationItemId = null;
						// Item-level views are copied only when the old item id has a mapping
						// entry. An entry whose value is null still passes and sends a null item
						// id.
						if (calcItemMapping.TryGetValue((long)previousDISBSView.CalcItemId, out currentCalculationItemId))
						{
							foreach (var disbsView in disbs)
							{
								// Each row's template, then its calc header, then the previous
								// period's year calculation for that header are resolved, so the
								// copy can be tied to the year calculation.
								var calculationTemplate = await db.CalculationTemplate
									.Where(x => x.CalculationTemplateID == disbsView.CalculationTemplateId)
									.FirstOrDefaultAsync();
								var calcHeader = await db.CalcHeader
									.Where(x => x.Id == calculationTemplate.CalcHeaderID)
									.FirstOrDefaultAsync();

								var yearCalculation = await db.RenveFenYearCalculations
									.Where(x => x.TaxPeriodID == previousTaxPeriod.Id)
									.Where(x => x.CalcHeaderID == calcHeader.Id)
									.FirstOrDefaultAsync();
								{
									await CreateAndAssignDISBSView(db, dISBSHeader, previousDISBSView, currentCalculationGroupId, currentCalculationItemId, disbsView, commentItemRollforwardHelper, yearCalculation, prevCTCItems);
								}
							}
						}
					}
					else
					{
						foreach (var disbsView in disbs)
						{
							var calculationTemplate = await db.CalculationTemplate
									.Where(x => x.CalculationTemplateID == disbsView.CalculationTemplateId)
									.FirstOrDefaultAsync();
							var calcHeader = await db.CalcHeader
									.Where(x => x.Id == calculationTemplate.CalcHeaderID)
									.FirstOrDefaultAsync();

							var yearCalculation = await db.RenveFenYearCalculations
									.Where(x => x.TaxPeriodID == previousTaxPeriod.Id)
									.Where(x => x.CalcHeaderID == calcHeader.Id)
									.FirstOrDefaultAsync();
							{
								// Group-level views are copied with a null item id.
								await CreateAndAssignDISBSView(db, dISBSHeader, previousDISBSView, currentCalculationGroupId, null, disbsView, commentItemRollforwardHelper, yearCalculation, prevCTCItems);
							}
						}
					}
				}
			}

			var previousDISBSSplitMapping = companyCalculationGroupIds.Count == 0 ? null : await db.DISBSSplitMapping
				.Where(b => companyCalculationGroupIds.Contains(b.CalculationGroupId)).ToListAsync();

			if (previousDISBSSplitMapping != null && previousDISBSSplitMapping.Count > 0)
			{
				foreach (var previousSplitMapping in previousDISBSSplitMapping)
				{
					// Only split mappings whose year calculation belongs to the previous tax
					// period are copied.
					var yearCalculation = await db.RenveFenYearCalculations
						.Where(x => x.TaxPeriodID == previousTaxPeriod.Id)
						.Where(x => x.Id == previousSplitMapping.RenveFenYearCalculationId)
						.FirstOrDefaultAsync();
					
					if(yearCalculation is not null)
					{
						// This finds the current period's year calculation for the same calc
						// header. Without one, the mapping and its items are skipped.
						var currentYearCalcHeader = db.RenveFenYearCalculations.Where(x => x.CalcHeaderID == yearCalculation.CalcHeaderID && x.TaxPeriodID == waitOperationTask.DataId).FirstOrDefault();
						if(currentYearCalcHeader is not null)
						{
							calcGroupMapping.TryGetValue(previousSplitMapping.CalculationGroupId, out var currentCalculationGroupId);
							long? currentCalculationItemId = null;
							var addCalcItem = false;

							if (previousSplitMapping.CalcItemId is not null)
							{
								addCalcItem = true;
								calcItemMapping.TryGetValue((long)previousSplitMapping.CalcItemId, out currentCalculationItemId);
							}

							// Group-level mappings are always copied. Item-level ones are copied
							// only when the item maps to a non-null id; for example, an old item
							// 42 with no entry, or one mapped to null, is skipped.
							if(!addCalcItem || (addCalcItem && currentCalculationItemId is not null))
							{
								var dISBSSplitMapping = previousSplitMapping.CopyFields(false);
								dISBSSplitMapping.RenveFenYearCalculationId = currentYearCalcHeader.Id;
								dISBSSplitMapping.CalculationGroupId = (int)currentCalculationGroupId;
								dISBSSplitMapping.CalcItemId = addCalcItem ? currentCalculationItemId : null;

                                // The mapping is added before its items, and the returned
                                // instance's Id becomes each copied item's DISBSSplitMappingId.
                                dISBSSplitMapping = await LockRecordLogic.ObtainAddDbLock(db, dISBSSplitMapping, lockInfo);
                                var previousDISBSSplitMappingItems = await db.DISBSSplitMappingItem.Where(b => b.DISBSSplitMappingId == previousSplitMapping.Id).ToListAsync();
                                foreach (var previousSplitMappingItem in previousDISBSSplitMappingItems)
                                {
                                    var dISBSSplitMappingItem = previousSplitMappingItem.CopyFields(false);
                                    dISBSSplitMappingItem.DISBSSplitMappingId = dISBSSplitMapping.Id;

                                    dISBSSplitMappingItem = await LockRecordLogic.ObtainAddDbLock(db, dISBSSplitMappingItem, lockInfo);
                                }
                            }
						}
					}
				}
			}

			if (previousDISBSItems != null && previousDISBSItems.Count > 0)
			{
				foreach (var previousDISBSItem in previousDISBSItems)
				{
					// Items are copied only when their group belongs to one of the company's
					// templates.
					if (companyCalculationGroups.Any(b => b.Id == previousDISBSItem.CalculationGroupID))
					{
						calcGroupMapping.TryGetValue(previousDISBSItem.CalculationGroupID, out var currentCalculationGroupId);
						// An item whose CalcItemID is null, or is not one of the company's items,
						// falls to the else branch and is copied at group level with a null item
						// id.
						if (previousDISBSItem.CalcItemID is not null && companyCalculationItems.Any(b => b.Id == previousDISBSItem.CalcItemID))
						{
							long? currentCalculationItemId = null;
							// An item-level item with no entry in calcItemMapping is not copied.
							if (calcItemMapping.TryGetValue((long)previousDISBSItem.CalcItemID, out currentCalculationItemId))
							{
								await CreateAndAssignDISBSItem(db, dISBSHeader, previousDISBSItem, currentCalculationGroupId, currentCalculationItemId);
							}
						}
						else
						{
							await CreateAndAssignDISBSItem(db, dISBSHeader, previousDISBSItem, currentCalculationGroupId, null);
						}
					}
				}
			}

			//Identifier to signal to the calling thread that it must lock the database once this
			//function has completed in order to persist the large number of insertions into the local
			//data context, before proceeding
			waitOperationUpdateChannel.WriteState(current + progressCounter, WaitOperationStateEnum.ForceDbLock);

			return (previousCalculationId, dISBSHeader);
		}
	}
}
