/*
 * Moves calculation periods between workflow states and carries values from one tax period into
 * the next. The approve and reject methods share one pattern: load the CalcHeader rows of the
 * DISBS header's calculation period, add a CalculationStateHistory row holding the old and new
 * state, then stamp the header with the new state, user and time. RecalculateCalculationPeriod
 * refills a chargeable-income row from items of two column groups, choosing them by which closing
 * balance is negative. NewTaxYearProcessing resets the next period's state and list items, then
 * copies CBC, note, RTC, DTFCA, CTL and DTC values into it. The DTC values become opening balances
 * when newTaxYear is set and are copied as they stand otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
	public static partial class CTCLogic
	{
		/// <summary>
		/// Sets each calc header of thisDISBS's calculation period to the Approved state and
		/// records the change. The user id comes from the lock info of a context opened here.
		/// SaveChanges runs inside the loop, so every header's history row and state change are
		/// written before the next header is handled.
		/// </summary>
		public static void Approved_CalculationPeriod_DTC(DISBSHeader thisDISBS)
		{
			var calcPeriod = thisDISBS.CalculationPeriod;

			var db = DatabaseSelector.GetRenveFenDbContext();
			var lockInfo = db.GetLockInfo("");
			var newState = BaseLogic.GetState(RenveFenState.Approved);

			db.CalcHeader
				.Where(x => x.CalculationPeriodID == calcPeriod.CalculationPeriodID)
				.ToList()
				.ForEach(x =>
				{
					// The history row is added before the header's state is overwritten, so
					// PreviousStateID still holds the old value. A stored state id of 0 is
					// recorded as null: a header in state 0 gives PreviousStateID null, while one
					// in state 3 gives 3.
					System.Data.Entity.DbSet<CalculationStateHistory> csh = db.CalculationStateHistory;
					csh.Add(new CalculationStateHistory()
					{
						CalcHeaderID = x.Id,
						PreviousStateID = x.CalculationStateId != 0 ? (int?)x.CalculationStateId : (int?)null,
						NewStateID = newState.CalculationStateID,
						ChangedUserID = lockInfo.UserID,
					});

					x.CalculationStateId = newState.CalculationStateID;
					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;

					db.SaveChanges();
				});
		}

		/// <summary>
		/// Same steps as Approved_CalculationPeriod_DTC, but the target state is ReadOnly.
		/// </summary>
		public static void Rejected_CalculationPeriod_DTC(DISBSHeader thisDISBS)
		{
			var calcPeriod = thisDISBS.CalculationPeriod;

			var db = DatabaseSelector.GetRenveFenDbContext();
			var lockInfo = db.GetLockInfo("");
			var newState = BaseLogic.GetState(RenveFenState.ReadOnly);

			db.CalcHeader
				.Where(x => x.CalculationPeriodID == calcPeriod.CalculationPeriodID)
				.ToList()
				.ForEach(x =>
				{
					System.Data.Entity.DbSet<CalculationStateHistory> csh = db.CalculationStateHistory;
					csh.Add(new CalculationStateHistory()
					{
						CalcHeaderID = x.Id,
						PreviousStateID = x.CalculationStateId != 0 ? (int?)x.CalculationStateId : (int?)null,
						NewStateID = newState.CalculationStateID,
						ChangedUserID = lockInfo.UserID,
					});

					x.CalculationStateId = newState.CalculationStateID;
					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;

					db.SaveChanges();
				});
		}

		/// <summary>
		/// Works on the row's own context with tracked copies of the column manager's two column
		/// groups. ClosingCA is tested first, and ClosingTB only when ClosingCA is not negative.
		/// For example, ClosingCA -5 fills the row from group items with Sequence 2 and column-2
		/// items with Sequence 1. ClosingCA 10 with ClosingTB -3 uses the reverse sequences. If
		/// neither value is negative, no row is filled, but the context is still saved.
		/// </summary>
		public static void RecalculateCalculationPeriod(bool newTaxYear, ChargeableIncomeCalculationRow thisCHGI_RowItem1, DISBSHeader thisDISBS, DDTHeader thisDDT)
		{
			var previousCTC_I_Group = EntityLogic.MakeTracking(thisCHGI_RowItem1.db, ColumnManager.Instance.UnrelatedParty);
			var previousCTC_I_Column2 = EntityLogic.MakeTracking(thisCHGI_RowItem1.db, ColumnManager.Instance.UnrelatedParty2);

			// Recalc/validate known CT scenarios
			if (thisDISBS.ClosingCA < 0)
			{
				previousCTC_I_Group.CalculationItems.Where(x => x.Sequence == 2).ForEach(x => thisCHGI_RowItem1.FillRow(x));
				previousCTC_I_Column2.CalculationItems.Where(x => x.Sequence == 1).ForEach(x => thisCHGI_RowItem1.FillRow(x));
			}
			else if (thisDDT.ClosingTB < 0)
			{
				previousCTC_I_Group.CalculationItems.Where(x => x.Sequence == 1).ForEach(x => thisCHGI_RowItem1.FillRow(x));
				previousCTC_I_Column2.CalculationItems.Where(x => x.Sequence == 2).ForEach(x => thisCHGI_RowItem1.FillRow(x));
			}

			// Save must come before Dispose. The row's context is disposed here, so callers cannot
			// use thisCHGI_RowItem1.db after this call.
			thisCHGI_RowItem1.db.Save();
			thisCHGI_RowItem1.db.Dispose();
		}

		// nextTaxPeriod: The tax period where recalc will be done
		// fCTCCalcGroups: The source of item values
		public static void NewTaxYearProcessing(
			bool newTaxYear,
			TaxPeriod nextTaxPeriod,
			DISBSHeader thisDISBS,
			DDTHeader thisDDT,
			IntegrationDefinition integrationDefinition,
			IEnumerable<CalculationGroup> fCTCCalcGroups,
			TargetLogicCtcItlCholder itlc,
			TargetLogicCtcGroupMapHolder imh
		)
		{
			// These start as itlc's lists. The backfill below can replace them with rows reloaded
			// from the database, and the CTC copy loop reads whichever lists are current.
			IEnumerable<CalculationGroup> ctcCalcGroups = itlc.Groups;
			IEnumerable<CalculationItem> ctcCalcItems = itlc.Items;
			var db = DatabaseSelector.GetRenveFenDbContext();
			var lockInfo = db.GetLockInfo("");

			var approvedState = BaseLogic.GetState(RenveFenState.Approved);
			// Reverse setting current calculation period to ReadOnly
			db.CalcHeader
				.Where(x => x.CalculationPeriodID == nextTaxPeriod.CalculationPeriodID)
				.ToList()
				.ForEach(x =>
				{
					System.Data.Entity.DbSet<CalculationStateHistory> csh = db.CalculationStateHistory;
					csh.Add(new CalculationStateHistory()
					{
						CalcHeaderID = x.Id,
						PreviousStateID = x.CalculationStateId != 0 ? (int?)x.CalculationStateId : (int?)null,
						NewStateID = approvedState.CalculationStateID,
						ChangedUserID = lockInfo.UserID,
					});

					x.CalculationStateId = approvedState.CalculationStateID;
					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;
				});

			// Zeroes the next tax year's CTL items. The zeros are saved before nextCTLItems is
			// loaded, so items that find no source match stay at zero and matched ones are
			// overwritten.
			db.CTLItem
				.Where(i => i.TaxYearID == nextTaxPeriod.TaxYearID)
				.ForEach(x =>
				{
					x.Value = 0;
					x.FCValue = 0;
					x.DateModified = DateTime.Now;
					x.ModifiedByUserID = lockInfo.UserID;
				});

			// RTL items are only zeroed; nothing later copies values into them.
			db.RTLItem
				.Where(i => i.TaxYearID == nextTaxPeriod.TaxYearID)
				.ForEach(x =>
				{
					x.Value = 0;
					x.DateModified = DateTime.Now;
					x.ModifiedByUserID = lockInfo.UserID;
				});

			// Null when thisDISBS is null. The current-period note lookup and the current DTC
			// groups both key on this value.
			int? thisCalculationPeriodID = thisDISBS?.CalculationPeriod.CalculationPeriodID;

			// The current OE CBC comes from the loaded period graph, while the next one is found
			// by id and made tracked. Nothing is copied unless both exist.
			CBC thisCBC = thisDISBS != null ? thisDISBS.CalculationPeriod.CBC.FirstOrDefault(x => x.CBCTypeEnum == CBCType.OE) : null;
			int? cbcID = db.CBC.Where(r => r.CBCTypeEnum == CBCType.OE && r.CalculationPeriodID == nextTaxPeriod.CalculationPeriodID).FirstOrDefault()?.CBCID;
			if (thisCBC != null && cbcID.HasValue)
			{
				CBC nextCBC = EntityLogic.MakeTracking(db, DatabaseSelector.TrackCBC(db, cbcID.Value));
				LogLogic.LogChange(db.TransactionID, nextCBC.CBCID, lockInfo.UserID, nextCBC, x =>
				{
					x.AllowEdit = thisCBC.AllowEdit;
					// AllowEdit is copied in both cases. The nine figures are zeroed for a new tax
					// year and copied from the current CBC otherwise.
					if (newTaxYear)
					{
						x.UnrelatedParty = 0;
						x.RelatedParty = 0;
						x.ProfitBeforeTax = 0;
						x.IncomeTaxPaid = 0;
						x.IncomeTaxAccrued = 0;
						x.StatedCapital = 0;
						x.AccumulatedEarnings = 0;
						x.NumberOfEmployees = 0;
						x.TangibleAssets = 0;
					}
					else
					{
						x.UnrelatedParty = thisCBC.UnrelatedParty;
						x.RelatedParty = thisCBC.RelatedParty;
						x.ProfitBeforeTax = thisCBC.ProfitBeforeTax;
						x.IncomeTaxPaid = thisCBC.IncomeTaxPaid;
						x.IncomeTaxAccrued = thisCBC.IncomeTaxAccrued;
						x.StatedCapital = thisCBC.StatedCapital;
						x.AccumulatedEarnings = thisCBC.AccumulatedEarnings;
						x.NumberOfEmployees = thisCBC.NumberOfEmployees;
						x.TangibleAssets = thisCBC.TangibleAssets;
					}
					x.DateModified = DateTime.Now;
					x.ModifiedByUserID = lockInfo.UserID;
				});
			}

			// The note text is copied only when both the current and the next period have an OE
			// note.
			CBCNote thisCBCNote = thisCalculationPeriodID.HasValue
				? db.CBCNote.Where(r => r.CBCTypeEnum == CBCType.OE && r.CalculationPeriodID == thisCalculationPeriodID.Value).FirstOrDefault()
				: null;
			int? cbcNoteId = db.CBCNote.Where(r => r.CBCTypeEnum == CBCType.OE && r.CalculationPeriodID == nextTaxPeriod.CalculationPeriodID).FirstOrDefault()?.CBCNoteID;
			CBCNote nextCBCNote = cbcNoteId.HasValue ? EntityLogic.MakeTracking(db, DatabaseSelector.TrackCBCNote(db, cbcNoteId.Value)) : null;
			if (thisCBCNote != null && nextCBCNote != null)
			{
				LogLogic.LogChange(db.TransactionID, nextCBCNote.CBCNoteID, lockInfo.UserID, nextCBCNote, x =>
				{
					x.Note = thisCBCNote.Note;
					x.DateModified = DateTime.Now;
					x.ModifiedByUserID = lockInfo.UserID;
				});
			}

			// Recalculate tax calcs to new tax year's values
			var calcGroupMapping = new Dictionary<int, int>();
			var calcItemMapping = new Dictionary<long, long>();
			// The cached workbook's worksheet is what IsInputRow checks rows against, both in the
			// backfill and in the CTC copy loop.
			var nextTaxPeriodWorkbook = RenderedWorkbookCache.Instance[nextTaxPeriod.CalculationPeriodID];
			var nextCTCCalcGroups = db.CalculationGroup.Where(x => x.CalculationPeriodID == nextTaxPeriod.CalculationPeriodID && x.CalculationCategoryID == (int)CalculationCategory.CTC).ToList();
			var nextCTCCalcItems = db.CalculationItem
				.Where(x => nextCTCCalcGroups.Select(y => y.CalculationGroupID).Contains(x.CalculationGroupID))
				.ToList();
			var nextRTCCalcGroups = db.CalculationGroup.Where(x => x.CalculationPeriodID == nextTaxPeriod.CalculationPeriodID && x.CalculationCategoryID == (int)CalculationCategory.RTC).ToList();
			var nextRTCCalcItems = db.CalculationItem
				.Where(x => nextRTCCalcGroups.Select(y => y.CalculationGroupID).Contains(x.CalculationGroupID))
				.ToList();
			// The previous year is found as TaxYearID - 1. For example, a next tax year id of 12
			// reads the RTC header of year 11.
			var nextRTC = db.RTCHeader.FirstOrDefault(x => x.TaxYearID == nextTaxPeriod.TaxYearID);
			var thisRTC = db.RTCHeader.FirstOrDefault(x => x.TaxYearID == nextTaxPeriod.TaxYearID - 1);

			// The DTFCA rows are picked by fixed calculation item ids. The previous year's header
			// may be missing (FirstOrDefault), but First requires the next year's header and
			// throws InvalidOperationException if it is absent.
			DTFCAHeader thisDT = db.DTFCAHeader.FirstOrDefault(x => x.TaxYearID == nextTaxPeriod.TaxYearID - 1);
			var thisDTFCA = thisDT != null ? db.DTFCA.FirstOrDefault(x => x.CalculationItemID == 52147 && x.DTFCAHeaderID == thisDT.DTFCAHeaderID) : null;

			DTFCAHeader nextDT = db.DTFCAHeader.First(x => x.TaxYearID == nextTaxPeriod.TaxYearID);
			var nextDTFCA = db.DTFCA.FirstOrDefault(x => x.CalculationItemID == 52130 && x.DTFCAHeaderID == nextDT.DTFCAHeaderID);

			var nextDTCCalcGroups = db.CalculationGroup.Where(g => g.CalculationPeriodID == nextTaxPeriod.CalculationPeriodID && g.CalculationCategoryID == (int)CalculationCategory.DTC).ToList();
			var nextDTCCalcItems = db.CalculationItem
										.Where(x => nextDTCCalcGroups.Select(y => y.CalculationGroupID).Contains(x.CalculationGroupID))
										.ToList();

			DTCHeader nextDTC = db.DTCHeader.FirstOrDefault(x => x.TaxYearID == nextTaxPeriod.TaxYearID);
			var nextDTCOpeningBalances = db.DTCOpeningBalance.Where(r => r.DTCID1 == nextDTC.DTCID).ToArray();

			// Backfill DTCOpeningBalance calculation item ids
			if (db.DTCHeader.Where(r => r.TaxYearID == nextTaxPeriod.TaxYearID).SelectMany(r => r.DTCOpeningBalances).Any(r => r.CalculationItem == null))
			{
				ctcCalcGroups = db.CalculationGroup.Where(r => itlc.Groups.Select(g => g.ForeignCalculationGroupID).Contains(r.CalculationGroupID)).ToList();
				ctcCalcItems = db.CalculationItem.Where(r => itlc.Items.Select(i => i.ForeignCalculationItemID).Contains(r.CalculationItemID)).ToList();
				nextTaxPeriodWorkbook = RenderedWorkbookCache.Instance[nextTaxPeriod.CalculationPeriodID];
				Dictionary<CalculationGroup, IEnumerable<CalculationItem>> nextTaxPeriodCalcGroups = ctcCalcGroups.ToDictionary(
						r => r,
						r => ctcCalcItems.Where(ci => ci.CalculationGroupID == r.CalculationGroupID).Where(item => item.IsInputRow(nextTaxPeriodWorkbook.Worksheet, item.Row)));

				var itlcDetails = from itlcGroup in ctcCalcGroups.Where(r => r.IntegrationDefinitionId == integrationDefinition.ID)
								  from itlcItems in ctcCalcItems.Where(r => r.CalculationGroupID == itlcGroup.CalculationGroupID)
								  from allItems in nextTaxPeriodCalcGroups.SelectMany(r => r.Value)
								  where allItems.CalcItemKey() == itlcItems.CalcItemKey()
								  let params_allItems = (cg: allItems.CalculationGroup, ci: allItems)
								  from nextDTCCalcGroup in nextDTCCalcGroups
								  where nextDTCCalcGroup.Equals(params_allItems.cg)
								  from nextDTCCalcItem in nextDTCCalcItems
								  where params_allItems.ci.Equals(nextDTCCalcItem)
								  from nextDTCOpeningBalance in nextDTC.DTCOpeningBalances
								  where nextDTCOpeningBalance.CalculationItemID == null && nextDTCCalcGroup.CalculationGroupID == nextDTCOpeningBalance.CalculationGroupID && nextDTCCalcItem.DisplayText == nextDTCOpeningBalance.DisplayText
								  select (itlcGroup, itlcItems, nextDTCCalcGroup, nextDTCCalcItem, nextDTCOpeningBalance);

				foreach (var detail in itlcDetails)
				{
					// The balance is fetched again by id so the context's entity gets the item id.
					// Single throws if no row or more than one row matches.
					db.DTCOpeningBalance.Single(r => r.DTCOpeningBalanceID == detail.nextDTCOpeningBalance.DTCOpeningBalanceID).CalculationItemID = detail.nextDTCCalcItem.CalculationItemID;
				}

				db.Save();
			}

			// Both years' DTC items are loaded before the tracker is cleared and are read as
			// snapshots in the loop below.
			var nextDTCItems = db.DTCItem.Where(dt => nextDTCCalcGroups
													.Select(y => y.CalculationGroupID).Contains(dt.CalculationGroupID)).ToList();

			var thisDTCCalcGroups = db.CalculationGroup.Where(g => g.CalculationPeriodID == thisCalculationPeriodID && g.CalculationCategoryID == (int)CalculationCategory.DTC).ToList();
			var thisDTCCalcItems = db.CalculationItem
									.Where(x => thisDTCCalcGroups.Select(y => y.CalculationGroupID).Contains(x.CalculationGroupID))
									.ToList();
			var thisDTCItems = db.DTCItem.Where(dt => thisDTCCalcGroups
													.Select(y => y.CalculationGroupID).Contains(dt.CalculationGroupID)).ToList();

			// Writes every pending change made so far: history rows, zeroed items, CBC, note and
			// backfill. Clearing the tracker afterwards means each later update passes its entity
			// through EntityLogic.MakeTracking first.
			db.Save();
			db.GetChangeTracker().Clear();

			// Runs only when the next RTC header exists and there is something to apply: zeros for
			// a new tax year, or a previous-year header to copy from.
			if (nextRTC != null && (newTaxYear || thisRTC != null))
			{
				nextRTC = EntityLogic.MakeTracking(db, nextRTC);
				if (newTaxYear)
				{
					nextRTC.TransitionalCreditRefined = 0;
					nextRTC.TransitionalCreditUnrefined = 0;
					nextRTC.RoyaltyRefined = 0;
					nextRTC.RoyaltyUnrefined = 0;
				}
				else
				{
					nextRTC.TransitionalCreditRefined = thisRTC.TransitionalCreditRefined;
					nextRTC.TransitionalCreditUnrefined = thisRTC.TransitionalCreditUnrefined;
					nextRTC.RoyaltyRefined = thisRTC.RoyaltyRefined;
					nextRTC.RoyaltyUnrefined = thisRTC.RoyaltyUnrefined;
				}
				nextRTC.ModifiedByUserID = lockInfo.UserID;
				nextRTC.DateModified = DateTime.Now;
			}

			// Value and VAValue are copied only when both DTFCA rows were found.
			if (thisDTFCA != null && nextDTFCA != null)
			{
				nextDTFCA = EntityLogic.MakeTracking(db, nextDTFCA);
				nextDTFCA.Value = thisDTFCA.Value;
				nextDTFCA.VAValue = thisDTFCA.VAValue;
				nextDTFCA.ModifiedByUserID = lockInfo.UserID;
				nextDTFCA.DateModified = DateTime.Now;
			}

			// Loaded after the save, so these rows carry the zeroed values.
			var nextCTLItems = db.CTLItem.Where(i => i.TaxYearID == nextTaxPeriod.TaxYearID).ToList();

			// Each source group is mapped to its next-period group by ProcessFCTCData with strict
			// set to false. The group is skipped unless ctcCalcGroups holds that group under this
			// integration definition. Each source item is then matched by DisplayText to the first
			// input-row item of that group.
			foreach (var fCTCCalcGroup in fCTCCalcGroups)
			{
				CalculationGroup nextTaxPeriodCTCCalcGroup = CalcGroupMapLogic.Instance.ProcessFCTCData(strict: false, fCTCCalcGroup, nextTaxPeriod);

				List<CalculationItem> nextTaxPeriodCTCCalcItems = ctcCalcItems.Where(r => r.CalculationGroupID == nextTaxPeriodCTCCalcGroup.CalculationGroupID).ToList();

				var itlcGroup = ctcCalcGroups.FirstOrDefault(x => x.IntegrationDefinitionId == integrationDefinition.ID && x.CalculationGroupID == nextTaxPeriodCTCCalcGroup.CalculationGroupID);
				if (itlcGroup == null)
				{
					continue;
				}

				foreach (var thisCTLGroupCalcItem in fCTCCalcGroup.CalculationItems)
				{
					var nextYearCTLCItem = nextTaxPeriodCTCCalcItems
						.Where(r => r.IsInputRow(nextTaxPeriodWorkbook.Worksheet, r.Row))
						.FirstOrDefault(ci => ci.DisplayText == thisCTLGroupCalcItem.DisplayText);
					if (nextYearCTLCItem == null)
					{
						continue;
					}

					// The source CTL item is queried from the database for each item, while the
					// target comes from the list loaded above. Value and FCValue are copied only
					// when both exist.
					CTLItem thisCTLItem = db.CTLItem.FirstOrDefault(i => i.CalculationGroupID == fCTCCalcGroup.CalculationGroupID && i.CalculationItemID == thisCTLGroupCalcItem.CalculationItemID);
					CTLItem nextCTLItem = nextCTLItems.FirstOrDefault(i => i.CalculationGroupID == itlcGroup.CalculationGroupID && i.CalculationItemID == nextYearCTLCItem.CalculationItemID);

					if (thisCTLItem != null && nextCTLItem != null)
					{
						nextCTLItem = EntityLogic.MakeTracking(db, nextCTLItem);

						LogLogic.LogChange(db.TransactionID, nextCTLItem.CTLItemID, lockInfo.UserID, nextCTLItem, x =>
						{
							x.Value = thisCTLItem.Value;
							x.FCValue = thisCTLItem.FCValue;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						});
					}
				}
			}

			// Next-year groups are matched to current ones by DisplayText, and items by
			// DisplayText within the matched group. The first match is taken each time, and a
			// missing group, current DTC item or next item skips that item.
			foreach (var thisDTCCalcGroup in thisDTCCalcGroups)
			{
				var nextDTCCalcGroup = nextDTCCalcGroups.FirstOrDefault(g => g.DisplayText == thisDTCCalcGroup.DisplayText);

				foreach (var thisDTCGroupCalcItem in thisDTCCalcItems.Where(ci => ci.CalculationGroupID == thisDTCCalcGroup.CalculationGroupID))
				{
					DTCItem thisDTCItem = thisDTCItems.FirstOrDefault(dt => dt.CalculationGroupID == thisDTCCalcGroup.CalculationGroupID
																		&& dt.CalculationItemID.HasValue && dt.CalculationItemID.Value == thisDTCGroupCalcItem.CalculationItemID);
					if (thisDTCItem == null || nextDTCCalcGroup == null)
					{
						continue;
					}

					// The item is matched by DisplayText among the next-year DTC items in
					// nextDTCCalcGroup.
					var nextDTCCalcItem = nextDTCCalcItems.FirstOrDefault(ci => ci.CalculationGroupID == nextDTCCalcGroup.CalculationGroupID && ci.DisplayText == thisDTCGroupCalcItem.DisplayText);
					if (nextDTCCalcItem == null)
					{
						continue;
					}

					// A missing next DTC item skips the value copy. The item is still added to the
					// id mappings below, because only a missing group or calc item stops the loop
					// earlier.
					DTCItem nextDTCItem = nextDTCItems.FirstOrDefault(dt => dt.CalculationGroupID == nextDTCCalcGroup.CalculationGroupID
																		&& dt.CalculationItemID.HasValue && dt.CalculationItemID.Value == nextDTCCalcItem.CalculationItemID);
					var openingBalance = nextDTCOpeningBalances.FirstOrDefault(r => r.CalculationGroupID == nextDTCCalcGroup.CalculationGroupID
																				&& r.CalculationItemID.HasValue && r.CalculationItemID.Value == nextDTCCalcItem.CalculationItemID);

					if (nextDTCItem != null)
					{
						nextDTCItem = EntityLogic.MakeTracking(db, nextDTCItem);

						LogLogic.LogChange(db.TransactionID, nextDTCItem.DTCItemID, lockInfo.UserID, nextDTCItem, x =>
						{
							// Closing values are copied in either case, but the opening values
							// differ. Say the current item has OpeningCA 100 and ClosingCA 150. A
							// new tax year gives the next item OpeningCA 150, while otherwise it
							// gets OpeningCA 100; ClosingCA is 150 both times.
							if (newTaxYear)
							{
								x.OpeningCA = thisDTCItem.ClosingCA;
								x.OpeningTB = thisDTCItem.ClosingTB;

								x.FCOpeningCA = thisDTCItem.FCClosingCA;
								x.FCOpeningTB = thisDTCItem.FCClosingTB;

								x.OpeningRate = thisDTCItem.ClosingRate;
							}
							else
							{
								x.OpeningCA = thisDTCItem.OpeningCA;
								x.OpeningTB = thisDTCItem.OpeningTB;

								x.FCOpeningCA = thisDTCItem.FCOpeningCA;
								x.FCOpeningTB = thisDTCItem.FCOpeningTB;

								x.OpeningRate = thisDTCItem.OpeningRate;
							}
							// The Original fields are set after the assignments above, so they
							// mirror the values just written.
							x.OriginalOpeningCA = x.OpeningCA;
							x.OriginalOpeningTB = x.OpeningTB;
							x.OriginalOpeningRate = x.OpeningRate;

							x.ClosingCA = thisDTCItem.ClosingCA;
							x.ClosingTB = thisDTCItem.ClosingTB;

							x.FCClosingCA = thisDTCItem.FCClosingCA;
							x.FCClosingTB = thisDTCItem.FCClosingTB;

							x.ClosingRate = thisDTCItem.ClosingRate;
							x.OriginalClosingCA = x.ClosingCA;
							x.OriginalClosingTB = x.ClosingTB;
							x.OriginalClosingRate = x.ClosingRate;

							x.OriginalFCClosingCA = x.FCClosingCA;
							x.OriginalFCClosingTB = x.FCClosingTB;

							x.OriginalFCOpeningCA = x.FCOpeningCA;
							x.OriginalFCOpeningTB = x.FCOpeningTB;

							// A null journal is stored as an empty string.
							x.DefaultJournal = thisDTCItem.DefaultJournal ?? string.Empty;

							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						});

						// Each entity made tracked for its logged change is handed to StopTracking
						// afterwards.
						EntityLogic.StopTracking(db, nextDTCItem);

						// Opening-balance rows take the previous closing figures whether or not
						// this is a new tax year. Their change is logged under the DTC item's id.
						if (openingBalance != null)
						{
							openingBalance = EntityLogic.MakeTracking(db, openingBalance);

							LogLogic.LogChange(db.TransactionID, nextDTCItem.DTCItemID, lockInfo.UserID, openingBalance, x =>
							{
								x.OpeningCA = thisDTCItem.ClosingCA;
								x.OpeningTB = thisDTCItem.ClosingTB;

								x.FCOpeningCA = thisDTCItem.FCClosingCA;
								x.FCOpeningTB = thisDTCItem.FCClosingTB;

								x.OpeningRate = thisDTCItem.ClosingRate;

								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							});

							EntityLogic.StopTracking(db, openingBalance);
						}
					}

					// nextDTCCalcGroup is non-null here because of the earlier continue, and
					// ContainsKey keeps the first mapping when a group or item id recurs.
					if (!calcGroupMapping.ContainsKey(thisDTCCalcGroup.CalculationGroupID))
					{
						calcGroupMapping.Add(thisDTCCalcGroup.CalculationGroupID, nextDTCCalcGroup.CalculationGroupID);
					}

					if (!calcItemMapping.ContainsKey(thisDTCGroupCalcItem.CalculationItemID))
					{
						calcItemMapping.Add(thisDTCGroupCalcItem.CalculationItemID, nextDTCCalcItem.CalculationItemID);
					}
				}
			}

			// Pending changes are saved before the context is disposed here.
			db.Save();
			// Disposed only after the final save of the CTC, DTC, RTC and DTFCA updates.
			db.Dispose();
		}
	}
}
