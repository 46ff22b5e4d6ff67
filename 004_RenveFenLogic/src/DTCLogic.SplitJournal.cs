using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Z.EntityFramework.Plus;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;

namespace RenveFen.Logic
{
	/// <summary>
	/// Extension methods over the tax database context that keep the deferred tax calculation (DTC)
	/// items, their history rows, their calculation items and their tax journal items consistent
	/// when items are split, linked, updated or unlocked. Every change made through
	/// LogLogic.LogChange is recorded against the current transaction and user.
	/// </summary>
	public static partial class DTCLogic
	{
#if NOT_YET_COMPILING // another program: CalculationHeader, DTCJournal, DTCItem.TempLockByUserID, Z.EntityFramework batch Update on the DTC set exist nowhere
		public static void SplitJournal(this IRenveFenDbContext db, LockInfo lockInfo, DTCInfo[] items, int calcHeaderID, DTCInfo[] linkedItems)
		{
			List<long> ctItemIDs = items.Select(so => so.CalculationItem.CalculationItemID).ToList();
			List<CalculationItem> ctItems = db.GetCalculationItems(calcHeaderID)
				.Where(so => ctItemIDs.Contains(so.CalculationItemID))
				.Select(so => DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID))
				.ToList();

			// Only the first linked item is used as the link target. An empty array throws.
			long linkedItemID = linkedItems.First().CalculationItem.CalculationItemID;
			CalculationItem linkedItem = DatabaseSelector.TrackCalculationItem(db, linkedItemID);

			List<long> saveDTCItemIDs = items.Select(so => so.DTCItem.DTCItemID).ToList();
			List<DTCItem> saveDTCItems = db.DTCItem
				.Where(so => saveDTCItemIDs.Contains(so.DTCItemID))
				.Select(so => DatabaseSelector.TrackDTCItem(db, so.DTCItemID)).ToList();

			List<DTCHistory> saveDTCHistories = db.DTCHistory
				.Where(so => saveDTCItemIDs.Contains(so.DTCItemID))
				.Select(so => DatabaseSelector.TrackDTCHistory(db, so.DTCHistoryID)).ToList();

			List<DTCHistory> saveDTCLinkedHistories = db.DTCHistory
				.Where(so => linkedItemID == so.DTCItemID)
				.Select(so => DatabaseSelector.TrackDTCHistory(db, so.DTCHistoryID)).ToList();

			int newSequence = 1;
			int linkedNewSequence = 1;
			List<TaxJournalItem> saveJournalItems = db.TaxJournalItem
				.Where(so => saveDTCItemIDs.Contains(so.DTCItemID) && !so.TaxPeriod.IsClosed)
				.Select(so => DatabaseSelector.TrackTaxJournalItem(db, so.TaxJournalItemID)).ToList();

			//	Update the Calculation Sequence
			CalculationGroup itemCalcGroup = ctItems.First().CalculationGroup;
			// Both decimal-place settings come from the first item, so all items are assumed to
			// share a currency and rate header.
			int decimalPlaces = items.First().DTCItem.cCalcCurrency.Header.DecimalPlaces;
			int percentageDecimalPlaces = items.First().DTCItem.cCalcRate.Header.DecimalPlaces;
			CalculationGroup linkedItemCalcGroup = linkedItem.CalculationGroup;
			// Split items and the linked item are reset to sequence 1.
			ctItems.ForEach(pr => LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr, x =>
			{
				x.Sequence = newSequence;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = DateTime.Now;
			}));
			LogLogic.LogChange(db.TransactionID, linkedItem.CalculationItemID, lockInfo.UserID, linkedItem, x =>
			{
				x.Sequence = linkedNewSequence;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = DateTime.Now;
			});

			//	Update the Journal Item
			Dictionary<long, long> itemLinkMapping = new Dictionary<long, long>();
			foreach (DTCItem item in saveDTCItems)
			{
				// Only decides which of the two history branches below is taken.
				bool hasCarryForwardJournals = (saveJournalItems.Count(so => so.cCalculationItem.DTCItem == item) > 0);
				long ctItemID = item.cCalculationItem.CalculationItemID;
				// Single throws unless exactly one linked entry refers to this DTC item.
				long linkedCtItemID = linkedItems.Single(so => so.DTCItem == item).CalculationItem.CalculationItemID;
				itemLinkMapping.Add(ctItemID, linkedCtItemID);
				// Only this item's journal items posted against their own calculation item are
				// re-pointed on this pass.
				saveJournalItems.Where(so => so.DTCItemID == item.DTCItemID && so.cCalculationItem == so.cCalculationItem.DTCItem.cCalculationItem).ToList().ForEach(pr => LogLogic.LogChange(db.TransactionID, pr.TaxJournalItemID, lockInfo.UserID, pr, x =>
				{
					x.CalculationItemID = item.CalculationItemID;
					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;
				}));
				saveJournalItems.Where(so => so.cCalculationItem == linkedItem).ToList().ForEach(pr => LogLogic.LogChange(db.TransactionID, pr.TaxJournalItemID, lockInfo.UserID, pr, x =>
				{
					x.CalculationItemID = linkedItem.CalculationItemID;
					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;
				}));

				//	Update DTCHistory
				if (hasCarryForwardJournals)
				{
					foreach (DTCHistory historyRecord in item.DTCHistory)
					{
						DTCHistory savedHistory = saveDTCHistories.First(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == historyRecord.DTCItemID);
						// The scale factor is the item's taxable column value for this operation
						// minus the linked item's value. With a column of 500 and a linked value
						// of 200 the factor is 300; it is not a fraction. First throws if either
						// array has no entry for this DTC item.
						decimal ratio = (columnSelector(historyRecord, items.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID)) - linkedItems.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID).Value);
						foreach (DTCItem thisItem in items.Where(so => so.DTCItem != item).Select(so => so.DTCItem))
						{
							DTCHistory record = saveDTCHistories.FirstOrDefault(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == thisItem.DTCItemID);
							if (record != null)
							{
								LogLogic.LogChange(db.TransactionID, record.DTCHistoryID, lockInfo.UserID, record, x =>
								{
									if (savedHistory.FromTD.HasValue)
									{
										x.FromTD = Math.Round(savedHistory.FromTD.Value * ratio, decimalPlaces);
									}
									// ToTD.Value throws InvalidOperationException when the saved
									// ToTD is null. FromTD is only copied when present.
									x.ToTD = Math.Round(savedHistory.ToTD.Value * ratio, decimalPlaces);
									x.FromRate = savedHistory.FromRate;
									x.ToRate = savedHistory.ToRate;
									x.ModifiedByUserID = lockInfo.UserID;
									x.DateModified = DateTime.Now;
								});
							}
							else
							{
								var newHistory = new DTCHistory()
								{
									DTCItemID = thisItem.DTCItemID,
									Sequence = historyRecord.Sequence,
									Operation = historyRecord.Operation,
									Journal = historyRecord.Journal,
									FromTD = savedHistory.FromTD *  ratio,
									ToTD = savedHistory.ToTD * ratio,
									FromRate = savedHistory.FromRate,
									ToRate = savedHistory.ToRate,
									CreatedByUserID = lockInfo.UserID,
									DateCreated = DateTime.Now,
									ModifiedByUserID = lockInfo.UserID,
									DateModified = DateTime.Now
								};
								db.DTCHistory.Add(newHistory);
								db.SaveChanges();
								saveDTCHistories.Add(newHistory);
							}
						}
					}
				}
				else
				{
					foreach (DTCHistory historyRecord in item.DTCHistory)
					{
						DTCHistory savedHistory = saveDTCHistories.First(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == historyRecord.DTCItemID);
						decimal ratio = (columnSelector(historyRecord, items.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID)) - linkedItems.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID).Value);
						foreach (DTCItem thisItem in items.Where(so => so.DTCItem != item).Select(so => so.DTCItem))
						{
							DTCHistory record = saveDTCHistories.FirstOrDefault(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == thisItem.DTCItemID);
							if (record != null)
							{
								LogLogic.LogChange(db.TransactionID, record.DTCHistoryID, lockInfo.UserID, record, x =>
								{
									if (savedHistory.FromTD.HasValue)
									{
										x.FromTD = Math.Round(savedHistory.FromTD.Value * ratio, decimalPlaces);
									}
									x.ToTD = Math.Round(savedHistory.ToTD.Value * ratio, decimalPlaces);
									x.FromRate = savedHistory.FromRate;
									x.ToRate = savedHistory.ToRate;
									x.ModifiedByUserID = lockInfo.UserID;
									x.DateModified = DateTime.Now;
								});
							}
							else
							{
								var newHistory = new DTCHistory()
								{
									DTCItemID = thisItem.DTCItemID,
									Sequence = historyRecord.Sequence,
									Operation = historyRecord.Operation,
									Journal = historyRecord.Journal,
									FromTD = savedHistory.FromTD * ratio,
									ToTD = savedHistory.ToTD * ratio,
									FromRate = savedHistory.FromRate,
									ToRate = savedHistory.ToRate,
									CreatedByUserID = lockInfo.UserID,
									DateCreated = DateTime.Now,
									ModifiedByUserID = lockInfo.UserID,
									DateModified = DateTime.Now
								};
								db.DTCHistory.Add(newHistory);
								db.SaveChanges();
								saveDTCHistories.Add(newHistory);
							}
						}
					}
				}
			}

			foreach (TaxJournalItem journal in saveJournalItems)
			{
				CompanyJournal thisCJ = journal.CompanyJournal;
                decimal drValue = journal.DRValue;
                decimal ytdDRValue = journal.YearToDateDRValue;

                // The company and group codes are placed into the pattern unescaped, so any regex
                // metacharacters in them act as pattern syntax. A match means the journal already
                // follows the company-code/group-code form and is only renamed to the CFLUT code.
                string pattern = String.Format("{0}-(.+)-{1}", linkedItem.cCompany.Code, itemCalcGroup.Code);
                if (System.Text.RegularExpressions.Regex.IsMatch(thisCJ.Code, pattern))
                {
                    string journalCode = string.Format("{0}-CFLUT-{1}", linkedItem.cCompany.Code, itemCalcGroup.Code);
                    LogLogic.LogChange(db.TransactionID, thisCJ.CompanyJournalID, lockInfo.UserID, thisCJ, x =>
                    {
                        x.Code = journalCode;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                else
				{
					// Replace substitutes every occurrence of the group code within the journal
					// code, not only the trailing segment.
					string journalCode = thisCJ.Code.Replace(itemCalcGroup.Code, linkedItemCalcGroup.Code);

					CompanyJournal JN_Group = db.CompanyJournal
						.FirstOrDefault(
							so => so.Code == journalCode
						);

					if (JN_Group == null)
					{
						JN_Group = new CompanyJournal()
						{
							CompanyID = lockInfo.CompanyID,
							CreatedByUserID = lockInfo.UserID,
							DateCreated = DateTime.Now,
							ModifiedByUserID = lockInfo.UserID,
							DateModified = DateTime.Now,
							Description = string.Format("{0} (Linked Item)", thisCJ.Description),
							DRDisplayText = thisCJ.DRDisplayText,
							CRDisplayText = thisCJ.CRDisplayText,
							Code = journalCode
						};
						db.CompanyJournal.Add(JN_Group);
						// Saved at once so the generated CompanyJournalID exists for the tracking
						// call and the item lookup below.
						db.SaveChanges();
					}

					JN_Group = DatabaseSelector.TrackCompanyJournal(db, JN_Group.CompanyJournalID);
					long targetItemID = itemLinkMapping.TryGetValue(journal.CalculationItemID, out long mappedItemID) ? mappedItemID : linkedItem.CalculationItemID;
					TaxJournalItem JI_Group = db.TaxJournalItem.FirstOrDefault(
						so => so.CompanyJournalID == JN_Group.CompanyJournalID &&
								so.TaxJournalHeaderID == journal.TaxJournalHeaderID &&
								so.CalculationItemID == targetItemID &&
								so.TaxPeriodID == journal.TaxPeriodID);

					if (JI_Group == null)
					{
						JI_Group = new TaxJournalItem()
						{
							CompanyJournalID = JN_Group.CompanyJournalID,
							TaxJournalHeaderID = journal.TaxJournalHeaderID,
							CalculationItemID = targetItemID,
							DRValue = 0,
							CRValue = 0,
							YearToDateDRValue = 0,
							YearToDateCRValue = 0,
							TaxPeriodID = journal.TaxPeriodID,
							CreatedByUserID = lockInfo.UserID
						};
						db.TaxJournalItem.Add(JI_Group);
						// Saved at once so TaxJournalItemID is populated before the item is
						// re-tracked.
						db.SaveChanges();
					}
					JI_Group = DatabaseSelector.TrackTaxJournalItem(db, JI_Group.TaxJournalItemID);

					LogLogic.LogChange(db.TransactionID, JI_Group.TaxJournalItemID, lockInfo.UserID, JI_Group, x =>
					{
						// DR and CR are kept equal. The source journal's DR amounts are added and
						// rounded to the currency's decimal places. Math.Round defaults to
						// banker's rounding, so 2.345 at 2 places gives 2.34.
						x.DRValue = Math.Round(x.DRValue + drValue, decimalPlaces);
						x.CRValue = x.DRValue;
						x.YearToDateDRValue = Math.Round(x.YearToDateDRValue + ytdDRValue, decimalPlaces);
						x.YearToDateCRValue = x.YearToDateDRValue;
						x.ModifiedByUserID = lockInfo.UserID;
						x.DateModified = DateTime.Now;
					});

					// The amounts now live on the linked group's journal item, so the source item
					// is zeroed rather than deleted.
					LogLogic.LogChange(db.TransactionID, journal.TaxJournalItemID, lockInfo.UserID, journal, x =>
					{
						x.DRValue = x.CRValue = x.YearToDateDRValue = x.YearToDateCRValue = 0;
						x.ModifiedByUserID = lockInfo.UserID;
						x.DateModified = DateTime.Now;
					});
				}
			}
		}
#endif

#if NOT_YET_COMPILING // another program: CalculationHeader, DTCJournal, DTCItem.TempLockByUserID, Z.EntityFramework batch Update on the DTC set exist nowhere
		public static void Insert(this IRenveFenDbContext db, int companyID, int calcHeaderID, DTCInfo[] items, double linkedJournalValue, DTCInfo[] linkedItems, string trJournalName, string dtJournalName, string trDRJournal, string trCRJournal, string dtDRJournal, string dtCRJournal, LockInfo lockInfo, bool checkLockInfo)
		{
            // Clears the temporary lock on the first item only. No other work is done, and an
            // empty items array throws.
            db.DTCItem
				.Where(so => so.DTCItemID == items.First().DTCItem.DTCItemID)
				.Update(so => new DTCItem() { TempLockByUserID = null });
		}
#endif
#if NOT_YET_COMPILING // another program: CalculationHeader, DTCJournal, DTCItem.TempLockByUserID, Z.EntityFramework batch Update on the DTC set exist nowhere
		public static void Update(this IRenveFenDbContext db, int companyID, string trJournalName, string dtJournalName, string trDRJournal, string trCRJournal, string dtDRJournal, string dtCRJournal, LockInfo lockInfo, int recCount, DTCJournal journalHeader, DTCInfo[] items, CalculationHeader header, decimal linkedTDMovement, decimal linkedDTMovement, DTCInfo[] linkedItems, Action<int, int> updateProgressBar, bool checkLockInfo = true)
		{
			if (checkLockInfo)
			{
				// Every item must still carry this user's temporary lock. Otherwise the whole
				// update is refused before anything is written.
				if (items.Any(so => so.DTCItem.TempLockByUserID != lockInfo.UserID))
					throw new ApplicationException("One of the DTC Group has been unlocked.");
			}

			// The returned ID is stamped on the journal header further down. Per-row logging uses
			// db.TransactionID instead.
			long transactionID = db.LogTransaction("Update Fixed Asset Taxable Journal", lockInfo);

                List<long> ctItemIDs = items.Select(so => so.CalculationItem.CalculationItemID).ToList();

                List<CalculationItem> ctItems = db.GetCalculationItems(header.CalculationHeaderId)
                    .Where(so => ctItemIDs.Contains(so.CalculationItemID))
                    .Select(so => DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID))
                    .ToList();

                List<long> saveDTCItemIDs = items.Select(so => so.DTCItem.DTCItemID).ToList();
                List<DTCItem> saveDTCItems = db.DTCItem
                    .Where(so => saveDTCItemIDs.Contains(so.DTCItemID))
                    .Select(so => DatabaseSelector.TrackDTCItem(db, so.DTCItemID)).ToList();
                List<DTCHistory> saveDTCHistories = db.DTCHistory
                    .Where(so => saveDTCItemIDs.Contains(so.DTCItemID))
                    .Select(so => DatabaseSelector.TrackDTCHistory(db, so.DTCHistoryID)).ToList();

                List<TaxJournalItem> saveJournalItems = db.TaxJournalItem
                    .Where(so => saveDTCItemIDs.Contains(so.DTCItemID) && !so.TaxPeriod.IsClosed)
                    .Select(so => DatabaseSelector.TrackTaxJournalItem(db, so.TaxJournalItemID)).ToList();

                foreach (var journal in saveJournalItems)
                {
                    // Only journals posted against their own DTC item's calculation item are
                    // processed.
                    if (journal.cCalculationItem == journal.cCalculationItem.DTCItem.cCalculationItem)
                    {
                        //	Update the Calculation Sequence
                        ctItems.ForEach(x =>
                        {
                            LogLogic.LogChange(db.TransactionID, x.CalculationItemID, lockInfo.UserID, x, y =>
                            {
                                // Moves every calculation item 9999 past its current sequence, so
                                // 3 becomes 10002. This runs once for each matching journal, so
                                // the offset is added again on each pass.
                                y.Sequence = x.Sequence + 9999;
                                y.ModifiedByUserID = lockInfo.UserID;
                                y.DateModified = DateTime.Now;
                            });
                        });

                        var ctItem = ctItems.First();
                        var linkedItem = linkedItems.First();
                        var linkedItemID = linkedItem.DTCItem.DTCItemID;
                        CalculationGroup linkedItemCalcGroup = linkedItem.CalculationGroup;

                        ///	Prepare for the undepreciated History
                        decimal dtMovement = (decimal)journalHeader.DTMovement;
                        // A zero DT movement posts nothing and leaves the journal linked as
                        // before.
                        if (dtMovement != 0)
                        {
                            string dtJournalCode = string.Format("{0}-DTLU-{1}", ctItem.cCompany.Code, ctItem.CalculationGroup.Code);
                            CompanyJournal JN_Group = db.CompanyJournal.FirstOrDefault(
                                    so => so.CompanyID == ctItem.cCompany.CompanyID &&
                                            so.Code == dtJournalCode);

							if (JN_Group == null)
							{
								JN_Group = new CompanyJournal()
								{
									CompanyID = header.CompanyId,
									CreatedByUserID = lockInfo.UserID,
									DateCreated = DateTime.Now,
									ModifiedByUserID = lockInfo.UserID,
									DateModified = DateTime.Now,
									Description = dtJournalName,
									DRDisplayText = dtDRJournal,
									CRDisplayText = dtCRJournal,
									Code = dtJournalCode
								};
								db.CompanyJournal.Add(JN_Group);
								db.SaveChanges();
							}

							TaxJournalItem JI_Group = db.TaxJournalItem.FirstOrDefault(
								so => so.CompanyJournalID == JN_Group.CompanyJournalID &&
										so.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID &&
										so.CalculationItemID == ctItem.CalculationItemID &&
										so.TaxPeriodID == header.TaxPeriodId);
							if (JI_Group == null)
							{
								JI_Group = new TaxJournalItem()
								{
									CompanyJournalID = JN_Group.CompanyJournalID,
									TaxJournalHeaderID = journalHeader.TaxJournalHeaderID,
									CalculationItemID = ctItem.CalculationItemID,
									DRValue = 0,
									CRValue = 0,
									YearToDateDRValue = 0,
									YearToDateCRValue = 0,
									TaxPeriodID = header.TaxPeriodId,
									CreatedByUserID = lockInfo.UserID
								};
								db.TaxJournalItem.Add(JI_Group);
								db.SaveChanges();
							}

							LogLogic.LogChange(db.TransactionID, JI_Group.TaxJournalItemID, lockInfo.UserID, JI_Group, x =>
							{
								// DR, CR and both year-to-date columns all receive the same
								// movement, keeping each side balanced.
								x.DRValue = Math.Round(x.DRValue + dtMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.CRValue = Math.Round(x.CRValue + dtMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.YearToDateDRValue = Math.Round(x.YearToDateDRValue + dtMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.YearToDateCRValue = Math.Round(x.YearToDateCRValue + dtMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.TaxPeriodID = header.TaxPeriodId;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							});

							// The journal is re-pointed to the first calculation item. When both
							// movements are non-zero it is re-pointed to the linked item
							// immediately after.
							LogLogic.LogChange(db.TransactionID, journal.TaxJournalItemID, lockInfo.UserID, journal, x =>
							{
								x.CalculationItemID = ctItem.CalculationItemID;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							});
						}

						///	Prepare for the Temp Taxable History
						decimal tdMovement = (decimal)journalHeader.TDMovement;
						// A zero TD movement skips the linked temporary-difference posting.
						if (tdMovement != 0)
						{
							string trJournalCode = string.Format("{0}-TRANSLU-{1}", linkedItem.cCompany.Code, linkedItem.cCalculationGroup.Code);

							CompanyJournal JN_Group = db.CompanyJournal.FirstOrDefault(
									so => so.CompanyID == linkedItem.cCompany.CompanyID &&
											so.Code == trJournalCode);
							if (JN_Group == null)
							{
								JN_Group = new CompanyJournal()
								{
									CompanyID = header.CompanyId,
									CreatedByUserID = lockInfo.UserID,
									DateCreated = DateTime.Now,
									ModifiedByUserID = lockInfo.UserID,
									DateModified = DateTime.Now,
									Description = trJournalName,
									DRDisplayText = trDRJournal,
									CRDisplayText = trCRJournal,
									Code = trJournalCode
								};
								db.CompanyJournal.Add(JN_Group);
								db.SaveChanges();
							}

							TaxJournalItem linkedJI_Group = db.TaxJournalItem.FirstOrDefault(
								so => so.CompanyJournalID == JN_Group.CompanyJournalID &&
										so.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID &&
										so.CalculationItemID == linkedItem.CalculationItemID &&
										so.TaxPeriodID == header.TaxPeriodId);
							if (linkedJI_Group == null)
							{
								linkedJI_Group = new TaxJournalItem()
								{
									CompanyJournalID = JN_Group.CompanyJournalID,
									TaxJournalHeaderID = journalHeader.TaxJournalHeaderID,
									CalculationItemID = linkedItem.CalculationItemID,
									DRValue = 0,
									CRValue = 0,
									YearToDateDRValue = 0,
									YearToDateCRValue = 0,
									TaxPeriodID = header.TaxPeriodId,
									CreatedByUserID = lockInfo.UserID
								};
								db.TaxJournalItem.Add(linkedJI_Group);
								db.SaveChanges();
							}

							LogLogic.LogChange(db.TransactionID, linkedJI_Group.TaxJournalItemID, lockInfo.UserID, linkedJI_Group, x =>
							{
								x.DRValue = Math.Round(x.DRValue + tdMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.CRValue = Math.Round(x.CRValue + tdMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.YearToDateDRValue = Math.Round(x.YearToDateDRValue + tdMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.YearToDateCRValue = Math.Round(x.YearToDateCRValue + tdMovement, journal.cCalculationItem.cCalcCurrency.Header.DecimalPlaces);
								x.TaxPeriodID = header.TaxPeriodId;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							});

							LogLogic.LogChange(db.TransactionID, journal.TaxJournalItemID, lockInfo.UserID, journal, x =>
							{
								x.CalculationItemID = linkedItem.CalculationItemID;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							});
						}

						foreach (var item in saveDTCItems)
						{
							//	Update DTCHistory
							foreach (var historyRecord in item.DTCHistory)
							{
								decimal ratio = (columnSelector(historyRecord, items.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID)) - linkedItems.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID).Value);
								foreach (var thisItem in items.Where(so => so.DTCItem != item).Select(so => so.DTCItem))
								{
									DTCHistory savedHistory = saveDTCHistories.First(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == historyRecord.DTCItemID);
									DTCHistory record = saveDTCHistories.FirstOrDefault(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == thisItem.DTCItemID);
									if (record != null)
									{
										LogLogic.LogChange(db.TransactionID, record.DTCHistoryID, lockInfo.UserID, record, x =>
										{
											if (savedHistory.FromTD.HasValue)
											{
												x.FromTD = Math.Round(savedHistory.FromTD.Value * ratio, journalHeader.DecimalPlaces);
											}
											x.ToTD = Math.Round(savedHistory.ToTD.Value * ratio, journalHeader.DecimalPlaces);
											x.FromRate = savedHistory.FromRate;
											x.ToRate = savedHistory.ToRate;
											x.ModifiedByUserID = lockInfo.UserID;
											x.DateModified = DateTime.Now;
										});
									}
									else
									{
										var newHistory = new DTCHistory()
										{
											DTCItemID = thisItem.DTCItemID,
											Sequence = historyRecord.Sequence,
											Operation = historyRecord.Operation,
											Journal = historyRecord.Journal,
											FromTD = savedHistory.FromTD * ratio,
											ToTD = savedHistory.ToTD * ratio,
											FromRate = savedHistory.FromRate,
											ToRate = savedHistory.ToRate,
											CreatedByUserID = lockInfo.UserID
										};
										db.DTCHistory.Add(newHistory);
										db.SaveChanges();
										saveDTCHistories.Add(newHistory);
									}
								}
							}

							//	Update the Linked DTCHistory
							foreach (var historyRecord in item.DTCHistory)
							{
								// Here the ratio is the raw column value, without subtracting the
								// linked value as in the loop above.
								decimal ratio = columnSelector(historyRecord, items.First(so => historyRecord.DTCItemID == so.DTCItem.DTCItemID));
								DTCHistory savedHistory = saveDTCHistories.First(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == historyRecord.DTCItemID);
								DTCHistory record = saveDTCHistories.FirstOrDefault(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == linkedItemID)
									?? db.DTCHistory
										.Where(so => so.Sequence == historyRecord.Sequence && so.DTCItemID == linkedItemID)
										.Select(so => DatabaseSelector.TrackDTCHistory(db, so.DTCHistoryID)).FirstOrDefault();
								if (record != null)
								{
									LogLogic.LogChange(db.TransactionID, record.DTCHistoryID, lockInfo.UserID, record, x =>
									{
										if (savedHistory.FromTD.HasValue)
										{
											x.FromTD = Math.Round(savedHistory.FromTD.Value * ratio, journalHeader.DecimalPlaces);
										}
										x.ToTD = Math.Round(savedHistory.ToTD.Value * ratio, journalHeader.DecimalPlaces);
										x.FromRate = savedHistory.FromRate;
										x.ToRate = savedHistory.ToRate;
										x.ModifiedByUserID = lockInfo.UserID;
										x.DateModified = DateTime.Now;
									});
								}
								else
								{
									// For carry-forward groups the balance is the linked value
									// alone. Otherwise this period's TD movement is added, so 100
									// + 20 gives 120. A zero ratio takes the balance times the
									// carry-forward rate. A non-zero ratio scales the saved ToTD
									// minus that balance.
									decimal ytdBalance = ctItem.CalculationGroup.CarryForward ? linkedItems.First().Value : linkedItems.First().Value + tdMovement;
									var newHistory = new DTCHistory()
									{
										DTCItemID = linkedItemID,
										Sequence = historyRecord.Sequence,
										Operation = historyRecord.Operation,
										Journal = historyRecord.Journal,
										FromTD = historyRecord.FromTD,
										ToTD = (ratio == 0 ? ytdBalance * linkedItemCalcGroup.CarryForwardRate : (savedHistory.ToTD.Value - ytdBalance) * ratio),
										FromRate = savedHistory.FromRate,
										ToRate = savedHistory.ToRate,
										CreatedByUserID = lockInfo.UserID
									};
									db.DTCHistory.Add(newHistory);
									db.SaveChanges();
								}
							}

							//	Update the Linked DTCJournals
							{
								DTCItem savedLinkedItem = db.DTCItem.Single(so => so.DTCItemID == linkedItems.First().DTCItem.DTCItemID);
								// The linked journal receives the caller's linked TD movement, not
								// this item's own movement.
								decimal linkedJournalValue = linkedTDMovement;
								if (tdMovement != 0)
								{
									// The first saved journal's header is stamped with the new
									// transaction and company.
									LogLogic.LogChange(db.TransactionID, saveJournalItems.First().TaxJournalHeaderID, lockInfo.UserID, saveJournalItems.First().cTaxJournalHeader, x =>
									{
										x.TransactionID = transactionID;
										x.CompanyID = companyID;
										x.ModifiedByUserID = lockInfo.UserID;
										x.DateModified = DateTime.Now;
									});

									string trJournalCode = string.Format("{0}-TRANSLU-{1}", ctItem.cCompany.Code, ctItem.CalculationGroup.Code);

									CompanyJournal JN_Group = db.CompanyJournal.FirstOrDefault(
											so => so.CompanyID == ctItem.cCompany.CompanyID &&
													so.Code == trJournalCode);
									if (JN_Group == null)
									{
										JN_Group = new CompanyJournal()
										{
											CompanyID = header.CompanyId,
											CreatedByUserID = lockInfo.UserID,
											DateCreated = DateTime.Now,
											ModifiedByUserID = lockInfo.UserID,
											DateModified = DateTime.Now,
											Description = trJournalName,
											DRDisplayText = trDRJournal,
											CRDisplayText = trCRJournal,
											Code = trJournalCode
										};
										db.CompanyJournal.Add(JN_Group);
										db.SaveChanges();
									}

									TaxJournalItem JI_Group = db.TaxJournalItem.FirstOrDefault(
										so => so.CompanyJournalID == JN_Group.CompanyJournalID &&
												so.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID &&
												so.CalculationItemID == savedLinkedItem.CalculationItemID &&
												so.TaxPeriodID == header.TaxPeriodId);
									if (JI_Group == null)
									{
										JI_Group = new TaxJournalItem()
										{
											CompanyJournalID = JN_Group.CompanyJournalID,
											TaxJournalHeaderID = journalHeader.TaxJournalHeaderID,
											CalculationItemID = savedLinkedItem.CalculationItemID,
											DRValue = 0,
											CRValue = 0,
											YearToDateDRValue = 0,
											YearToDateCRValue = 0,
											TaxPeriodID = header.TaxPeriodId,
											CreatedByUserID = lockInfo.UserID
										};
										db.TaxJournalItem.Add(JI_Group);
										db.SaveChanges();
									}

									LogLogic.LogChange(db.TransactionID, JI_Group.TaxJournalItemID, lockInfo.UserID, JI_Group, x =>
									{
										x.DRValue = Math.Round(x.DRValue + linkedJournalValue, savedLinkedItem.CalculationGroup.cCurrency.Header.DecimalPlaces);
										x.CRValue = Math.Round(x.CRValue + linkedJournalValue, savedLinkedItem.CalculationGroup.cCurrency.Header.DecimalPlaces);
										x.YearToDateDRValue = Math.Round(x.YearToDateDRValue + linkedJournalValue, savedLinkedItem.CalculationGroup.cCurrency.Header.DecimalPlaces);
										x.YearToDateCRValue = Math.Round(x.YearToDateCRValue + linkedJournalValue, savedLinkedItem.CalculationGroup.cCurrency.Header.DecimalPlaces);
										x.TaxPeriodID = header.TaxPeriodId;
										x.ModifiedByUserID = lockInfo.UserID;
										x.DateModified = DateTime.Now;
									});
								}

								if (dtMovement != 0)
								{
									long linkedDTCItemID = linkedItems.First().DTCItem.DTCItemID;
									DTCItem savedLinkedDTItem = db.DTCItem.First(so => so.DTCItemID == linkedDTCItemID);
									long linkedCalculationItem = db.CalculationItem
										.Where(so => so.CalculationGroup.TaxComponentID == savedLinkedItem.cCalculationGroup.TaxComponentID)
										.Select(so => new
										{
											so.CalculationItemID,
											so.CalculationGroup.cVariableText1.Value1,
											Value2 = so.CalculationGroup.cVariableText2.Value1,
										})
										.AsEnumerable()
										.Select(so => new
										{
											so.CalculationItemID,
											so.Value1,
											so.Value2,
											Type = Regex.Match(so.Value1, @"^(.+)\s+(\d+)$")
										})
										.Where(so => so.Type.Success)
										.Select(so => new
										{
											so.CalculationItemID,
											so.Type,
											Code = so.Type.Groups[1].Value,
											Number = Int32.Parse(so.Type.Groups[2].Value)
										})
										.Select(so => new
										{
											so.CalculationItemID,
											CalculationCode = string.Format("{0} {1}", so.Code, (so.Number + 1))
										})
										.Distinct()
										.Select(so => new
										{
											so.CalculationItemID,
											so.CalculationCode
										})
										.AsEnumerable()
										.First(so => so.CalculationCode == string.Format("{0} {1}", linkedItem.cCalculationGroup.Code, ((characterConverter(savedLinkedDTItem.cCalculationItem.cCalculationGroup.Code[0]) - 65) + 1)))
										.CalculationItemID;

									string undepreciatedCode = string.Format("{0}-DTLU-{1}", linkedItem.cCompany.Code, linkedItem.cCalculationGroup.Code);

									CompanyJournal JN_Group = db.CompanyJournal.FirstOrDefault(
										so => so.CompanyID == linkedItem.cCompany.CompanyID &&
												so.Code == undepreciatedCode);
									if (JN_Group == null)
									{

										JN_Group = new CompanyJournal()
										{
											CompanyID = header.CompanyId,
											CreatedByUserID = lockInfo.UserID,
											DateCreated = DateTime.Now,
											ModifiedByUserID = lockInfo.UserID,
											DateModified = DateTime.Now,
											Description = dtJournalName,
											DRDisplayText = dtDRJournal,
											CRDisplayText = dtCRJournal,
											Code = undepreciatedCode
										};
										db.CompanyJournal.Add(JN_Group);
										db.SaveChanges();
									}

									TaxJournalItem JI_Group = db.TaxJournalItem.FirstOrDefault(
										so => so.CompanyJournalID == JN_Group.CompanyJournalID &&
												so.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID &&
												so.CalculationItemID == linkedCalculationItem &&
												so.TaxPeriodID == header.TaxPeriodId);
									if (JI_Group == null)
									{
										JI_Group = new TaxJournalItem()
										{
											CompanyJournalID = JN_Group.CompanyJournalID,
											TaxJournalHeaderID = journalHeader.TaxJournalHeaderID,
											CalculationItemID = linkedCalculationItem,
											DRValue = 0,
											CRValue = 0,
											YearToDateDRValue = 0,
											YearToDateCRValue = 0,
											TaxPeriodID = header.TaxPeriodId,
											CreatedByUserID = lockInfo.UserID
										};
										db.TaxJournalItem.Add(JI_Group);
										db.SaveChanges();
									}

									LogLogic.LogChange(db.TransactionID, JI_Group.TaxJournalItemID, lockInfo.UserID, JI_Group, x =>
									{
										x.DRValue = Math.Round(x.DRValue + dtMovement, linkedItem.cCalcCurrency.Header.DecimalPlaces);
										x.CRValue = Math.Round(x.CRValue + dtMovement, linkedItem.cCalcCurrency.Header.DecimalPlaces);
										x.YearToDateDRValue = Math.Round(x.YearToDateDRValue + dtMovement, linkedItem.cCalcCurrency.Header.DecimalPlaces);
										x.YearToDateCRValue = Math.Round(x.YearToDateCRValue + dtMovement, linkedItem.cCalcCurrency.Header.DecimalPlaces);
										x.TaxPeriodID = header.TaxPeriodId;
										x.ModifiedByUserID = lockInfo.UserID;
										x.DateModified = DateTime.Now;
									});
								}
							}
						}
					}
				}

				// Releases the locks with a single set-based database update that bypasses the
				// change tracker and is not logged through LogLogic.
				db.DTCItem
					.Where(so => items.Select(x => x.DTCItem.DTCItemID).Contains(so.DTCItemID))
					.Update(so => new DTCItem() { TempLockByUserID = null });
		}
#endif
#if NOT_YET_COMPILING // another program: CalculationHeader, DTCJournal, DTCItem.TempLockByUserID, Z.EntityFramework batch Update on the DTC set exist nowhere
        public static void Undo(this IRenveFenDbContext db, int companyID, string dtJournalName, string trJournalName, LockInfo lockInfo, int recCount, DTCJournal journalHeader, DTCInfo[] items, CalculationHeader header, decimal lastTDMovement, decimal lastDTMovement, DTCInfo[] linkedItems, Func<string, DateTime?> getDate, Func<string, decimal> getValue, Action<int, int> updateProgressBar, bool checkLockInfo = true)
        {
        }
#endif
#if NOT_YET_COMPILING // DTCInfo.TaxableColumn (P_RPT/P_DED/P_TAA) exists nowhere; used only by Update (above, another program)
        /// <summary>
        /// Maps a history row's operation code to the matching taxable column of its group. Only
        /// "RPT", "DED" and "TAA" are recognised. Any other code, or a null column value, gives 0,
        /// so the ratios built from it fall back to zero or to the negated linked value.
        /// </summary>
        private static Func<DTCHistory, DTCInfo, decimal> columnSelector = (history, group) => {
            switch (history.Operation)
            {
                case "RPT":
                    return group.TaxableColumn.P_RPT ?? 0m;
                case "DED":
                    return group.TaxableColumn.P_DED ?? 0m;
                case "TAA":
                    return group.TaxableColumn.P_TAA ?? 0m;
                default:
                    return 0m;
            }
        };
#endif
        /// <summary>
        /// Returns the character's UTF-16 code. With the "- 65 + 1" used in Update, an upper-case
        /// letter becomes its position in the alphabet: 'A' (65) gives 1 and 'C' (67) gives 3.
        /// </summary>
        private static Func<char, int> characterConverter = (character) =>
        {
            return (int)character;
        };
    }
}
