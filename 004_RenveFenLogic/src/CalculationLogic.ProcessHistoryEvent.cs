/*
 * Turns one DTC history event into a debit posting on a tax journal item. The event's Operation
 * code decides the amount and which journal code is used. Every branch follows the same path:
 * compute the amount, find the company journal for this operation, calculation group and
 * calculation item (falling back to journals of earlier calculation items), create and save that
 * journal if none exists, add up the earlier values of the group, then insert or update the tax
 * journal item for the current period and save. Tracer calls wrap the body on entry, on normal
 * exit and on exception, and the firstItem flag for the operation is cleared last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Diagnostics;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		/// <summary>
		/// Used to process created history events from DTC calculations
		/// </summary>
		/// <param name="prevJournalItems">Should be populated with a first call to SelectTaxJournalItems to avoid building caching values on every call</param>
		private static void ProcessHistoryEvent(IRenveFenDbContext db, int companyId, int taxPeriodId, int taxJournalHeaderId, DTCItem dtcItem,
												DTCHistory historyItem, string calculationGroupCode, long calculationItemId, List<TaxJournalItem> prevJournalItems, List<long> previousCalculationItemIDs, Dictionary<string, bool> firstItem, LockInfo lockInfo)
		{
			// Tracing setup: the method signature string, the level and the parameter names and
			// values are passed to the tracer, which alone decides whether anything is recorded.
			var traceLevel = 2;
			var traceMethod = "ProcessHistoryEvent(IRenveFenDbContext, Int32, Int32, Int32, DTCItem, DTCHistory, String, Int64, List`1, List`1, Dictionary`2, LockInfo)";
			var traceLevels = new[] { Tuple.Create("traceLevel", "" + traceLevel) };
			var traceNames = new[] { "db", "companyId", "taxPeriodId", "taxJournalHeaderId", "dtcItem", "historyItem", "calculationGroupCode", "calculationItemId", "prevJournalItems", "previousCalculationItemIDs", "firstItem", "lockInfo" };
			var traceValues = new object[] { db, companyId, taxPeriodId, taxJournalHeaderId, dtcItem, historyItem, calculationGroupCode, calculationItemId, prevJournalItems, previousCalculationItemIDs, firstItem, lockInfo };
			long trcEnterTime = 0;
			// trcEnterTime stays 0 when entry is not traced, and both TraceLeave calls still
			// receive that 0 as the start time.
			if (CalculationLogicTracer.ShouldTrace(traceMethod, traceLevels, traceNames, traceValues))
			{
				CalculationLogicTracer.TraceEnter(traceMethod, traceLevels, traceNames, traceValues);
				trcEnterTime = Stopwatch.GetTimestamp();
			}
			// Any exception from the body is traced and then rethrown with `throw;`, which keeps
			// the original stack trace; the exit trace at the end is skipped in that case.
			try
			{

			//First reload all journals
			List<TaxJournalItem> allTaxJournalItems = DatabaseSelector.SelectTaxJournalItems(db, taxJournalHeaderId);
			// The company journal list is local and is reloaded after any journal is created, so
			// later lookups by CompanyJournalID can find the new journal. allTaxJournalItems is
			// loaded once and never refreshed, so a journal created during this call has no items
			// in it.
			List<CompanyJournal> allCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);

			// These three operations share one branch; only the journal operation code passed to
			// CreateDTCJournalCode differs between them.
			if (historyItem.Operation == "PYA" || historyItem.Operation == "REV" || historyItem.Operation == "ICO")
			{
				// The TD movement is ToTD minus FromTD, for example 100 to 130 gives 30, and GetDT
				// converts it at the new rate only. Reading .Value throws if FromTD, ToTD or
				// ToRate is null.
				decimal amountInDTCCurrency = historyItem.ToTD.Value - historyItem.FromTD.Value;
				decimal prAmount = DTCLogic.GetDT(amountInDTCCurrency, historyItem.ToRate.Value);

				// The "None" default is always overwritten, because only PYA, REV and ICO reach
				// this switch.
				string journalOp = "None";
				switch (historyItem.Operation)
				{
					case "PYA": journalOp = "Adj"; break;
					case "REV": journalOp = "Reval"; break;
					case "ICO": journalOp = "JN_28"; break;
				}
				//Look for existing DTC group journal
				string newJournalCode = CreateDTCJournalCode(journalOp, calculationGroupCode, calculationItemId);
				// A CreatedByUserID of 0 is how the code tells that no saved journal matched the
				// code. Note that FilterItem's result is read without a null check.
				CompanyJournal JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
				// When the current item has no journal and is not one of the previous items, the
				// journals of the previous items are tried in list order, and the first saved one
				// is reused. If none is found, newJournalCode is left holding the code for the
				// last previous ID. For example, with previous IDs [5, 7] and current ID 9, the
				// new journal gets item 7's code. With an empty list, the code stays the one for
				// the current item.
				if (JN_Group.CreatedByUserID == 0 && !previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						newJournalCode = CreateDTCJournalCode(journalOp, calculationGroupCode, id);
						JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
						if (JN_Group.CreatedByUserID != 0)
						{
							break;
						}
					}
				}
				if (JN_Group.CreatedByUserID == 0)
				{
					// A new journal gets its CompanyID and Code through LogLogic.LogChange, so the
					// change is recorded against the transaction and user.
					JN_Group = db.CompanyJournal.Create();
					db.CompanyJournal.Add(JN_Group);
					LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, o => {
							   o.CompanyID = companyId;
							   o.Code = newJournalCode;
								});
					db.SaveChanges(); // the new journal gets its ID, read below
					// The reload makes the new journal visible to the lookup by CompanyJournalID
					// in the summing loop below.
					allCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);
				}
				else
				{
					// An existing journal only has its CompanyID set. The callback lets
					// ProxyWithCopyBack replace JN_Group with the object it works on.
					InitHelper.ProxyWithCopyBack(JN_Group, o => JN_Group = o, o => {
							   o.CompanyID = companyId;
							   });
				}
				decimal ytdPRValue = 0;
				// This collects the earlier items of this group from prevJournalItems. Items of
				// the previous calculation IDs are added only when the current ID is not among
				// them, which matches the journal fallback above.
				List<TaxJournalItem> jnGroupItems = GetJournalsForBothGroups(journalOp, calculationGroupCode, calculationItemId, allCompanyJournals, prevJournalItems);
				if (!previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						List<TaxJournalItem> temp = GetJournalsForBothGroups(journalOp, calculationGroupCode, id, allCompanyJournals, prevJournalItems);
						jnGroupItems.AddRange(temp);
					}
				}
				// New-style groups (codes matching REGEX_NEWJN) add their period DRValue, and the
				// others add their stored YearToDateDRValue. For example, a matching item with
				// DRValue 10 and another with YearToDateDRValue 40 give ytdPRValue 50.
				foreach (var item in jnGroupItems)
				{
					var cj = EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);
					//If this is a new JN_XX group, we should be recreating everything and simply summing the period values
					if (REGEX_NEWJN.IsMatch(cj.Code))
					{
						ytdPRValue = ytdPRValue + item.DRValue;
					}
					else //Else continue using YTD values
					{
						ytdPRValue = ytdPRValue + item.YearToDateDRValue;
					}
				}
				// Only the first item for this journal and tax period is used. If there is none, a
				// blank placeholder is used, and its CreatedByUserID of 0 marks the row as new.
				TaxJournalItem tiPrJnGrp = EnumerableFilter.FilterByCompanyJournalAndTaxPeriod(allTaxJournalItems, JN_Group.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new TaxJournalItem();
				bool newItem = tiPrJnGrp.CreatedByUserID == 0;
				// The item is fetched again by ID as a tracked entity. If nothing saved comes
				// back, a new item is created and added, so the LogChange below always writes to a
				// tracked row.
				tiPrJnGrp = DatabaseSelector.TrackTaxJournalItem(db, tiPrJnGrp.TaxJournalItemID);
				if (tiPrJnGrp.CreatedByUserID == 0)
					tiPrJnGrp = db.TaxJournalItem.Add(db.TaxJournalItem.Create());

				LogLogic.LogChange(db.TransactionID, tiPrJnGrp.TaxJournalItemID, lockInfo.UserID, tiPrJnGrp, o => {
								o.CompanyJournalID = JN_Group.CompanyJournalID;
								// A brand-new item for a current ID that is not among the previous
								// ones gets only this event's amount as DRValue. Otherwise DRValue
								// is the running total. YearToDateDRValue is always the total:
								// with ytd 50 and amount 30, a new item gets DR 30 and YTD 80, and
								// an existing one gets DR 80 and YTD 80.
								o.DRValue = (newItem && !previousCalculationItemIDs.Contains(calculationItemId)) ? prAmount : ytdPRValue + prAmount;
								o.YearToDateDRValue = ytdPRValue + prAmount;
								o.TaxJournalHeaderID = taxJournalHeaderId;
							});

				// This save commits the item for this event before the firstItem flag is changed.
				db.SaveChanges();
			
			}
			else if(historyItem.Operation == "FPYA")
			{
				// The amount is computed the same way as for PYA, REV and ICO: the TD movement
				// converted at ToRate.
				decimal amountInDTCCurrency = historyItem.ToTD.Value - historyItem.FromTD.Value;
				decimal prAmount = DTCLogic.GetDT(amountInDTCCurrency, historyItem.ToRate.Value);
				CompanyJournal cj_JN_16 = EnumerableFilter.FilterItem(allCompanyJournals, "JN_16");

				string journalOp = "JN_16"; //We will use JN_16 in place of FPYA and ACY to get the correct YTD

				//Look for existing DTC group journal
				string newJournalCode = CreateDTCJournalCode(journalOp, calculationGroupCode, calculationItemId);
				CompanyJournal JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
				
				if (JN_Group.CreatedByUserID == 0 && !previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						newJournalCode = CreateDTCJournalCode(journalOp, calculationGroupCode, id);
						JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
						if (JN_Group.CreatedByUserID != 0)
						{
							break;
						}
					}
				}
				
				// The journal is created, saved and reloaded the same way as in the first branch,
				// so the new CompanyJournalID is known before it is used below.
				if (JN_Group.CreatedByUserID == 0)
				{
					JN_Group = db.CompanyJournal.Create();
					db.CompanyJournal.Add(JN_Group);
					LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, o => {
							   o.CompanyID = companyId;
							   o.Code = newJournalCode;
								});
					db.SaveChanges(); // the new journal gets its ID, read below
					allCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);
				}

				decimal ytdPRValue = 0;
				// The group's earlier items are gathered under the JN_16 code, so any earlier FPYA
				// postings for this group add into the same total.
				List<TaxJournalItem> jnGroupItems = GetJournalsForBothGroups(journalOp, calculationGroupCode, calculationItemId, allCompanyJournals, prevJournalItems);
				if (!previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						List<TaxJournalItem> temp = GetJournalsForBothGroups(journalOp, calculationGroupCode, id, allCompanyJournals, prevJournalItems);
						jnGroupItems.AddRange(temp);
					}
				}
				foreach (var item in jnGroupItems)
				{
					var cj = EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);
					//If this is a new JN_XX group, we should be recreating everything and simply summing the period values
					if (REGEX_NEWJN.IsMatch(cj.Code))
					{
						// The FPYA branch sums DRValue and YearToDateDRValue, the same
						// fields it writes the total into.
						ytdPRValue = ytdPRValue + item.DRValue;
					}
					else //Else continue using YTD values
					{
						ytdPRValue = ytdPRValue + item.YearToDateDRValue;
					}
				}

				// Finding or creating the item and computing DRValue and YTD follow the same rules
				// as the first branch.
				TaxJournalItem tiPrJnGrp = EnumerableFilter.FilterByCompanyJournalAndTaxPeriod(allTaxJournalItems, JN_Group.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new TaxJournalItem();
				bool newItem = tiPrJnGrp.CreatedByUserID == 0;
				tiPrJnGrp = DatabaseSelector.TrackTaxJournalItem(db, tiPrJnGrp.TaxJournalItemID);
				if (tiPrJnGrp.CreatedByUserID == 0)
					tiPrJnGrp = db.TaxJournalItem.Add(db.TaxJournalItem.Create());

				LogLogic.LogChange(db.TransactionID, tiPrJnGrp.TaxJournalItemID, lockInfo.UserID, tiPrJnGrp, o => {
								o.CompanyJournalID = JN_Group.CompanyJournalID;
								o.DRValue = (newItem && !previousCalculationItemIDs.Contains(calculationItemId)) ? prAmount : ytdPRValue + prAmount;
								o.YearToDateDRValue= ytdPRValue + prAmount;
								o.TaxJournalHeaderID = taxJournalHeaderId;
							});

				db.SaveChanges();

			}
			else if(historyItem.Operation == "CTD")
			{
				// Only the rate effect: the same ToTD converted at the new rate minus the same
				// ToTD at the old rate. For example, if ToRate equals FromRate, the amount is 0
				// whatever ToTD is.
				decimal ctdAmount = DTCLogic.GetDT(historyItem.ToTD.Value, historyItem.ToRate.Value) - DTCLogic.GetDT(historyItem.ToTD.Value, historyItem.FromRate.Value);

				//Look for existing DTC group journal
				string newJournalCode = CreateDTCJournalCode("JN_04", calculationGroupCode, calculationItemId);
				CompanyJournal JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
				if (JN_Group.CreatedByUserID == 0 && !previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						newJournalCode = CreateDTCJournalCode("JN_04", calculationGroupCode, id);
						JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
						if (JN_Group.CreatedByUserID != 0)
						{
							break;
						}
					}
				}
				if (JN_Group.CreatedByUserID == 0)
				{
					JN_Group = db.CompanyJournal.Create();
					db.CompanyJournal.Add(JN_Group);
					LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, o => {
							   o.CompanyID = companyId;
							   o.Code = newJournalCode;
								});
					db.SaveChanges(); // the new journal gets its ID, read below
					allCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);
				}
				else
				{
					InitHelper.ProxyWithCopyBack(JN_Group, o => JN_Group = o, o => {
							   o.CompanyID = companyId;
							   });
				}

				// The running CTD total is built from the JN_04 group items in the same way as the
				// other branches: DRValue for new-style codes, YearToDateDRValue otherwise.
				decimal ytdCTDValue = 0;
				List<TaxJournalItem> jnGroupItems = GetJournalsForBothGroups("JN_04", calculationGroupCode, calculationItemId, allCompanyJournals, prevJournalItems);
				if (!previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						List<TaxJournalItem> temp = GetJournalsForBothGroups("JN_04", calculationGroupCode, id, allCompanyJournals, prevJournalItems);
						jnGroupItems.AddRange(temp);
					}
				}
				foreach (var item in jnGroupItems)
				{
					var cj = EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);
					//If this is a new JN_XX group, we should be recreating everything and simply summing the period values
					if (REGEX_NEWJN.IsMatch(cj.Code))
					{
						ytdCTDValue = ytdCTDValue + item.DRValue;
					}
					else //Else continue using YTD values
					{
						ytdCTDValue = ytdCTDValue + item.YearToDateDRValue;
					}
				}

				// This tax journal item is looked up under the JN_04 journal chosen above for the
				// current period.
				TaxJournalItem tiCtdJnGrp = EnumerableFilter.FilterByCompanyJournalAndTaxPeriod(allTaxJournalItems, JN_Group.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new TaxJournalItem();
				bool newItem = tiCtdJnGrp.CreatedByUserID == 0;
				tiCtdJnGrp = DatabaseSelector.TrackTaxJournalItem(db, tiCtdJnGrp.TaxJournalItemID);
				if (tiCtdJnGrp.CreatedByUserID == 0)
					tiCtdJnGrp = db.TaxJournalItem.Add(db.TaxJournalItem.Create());

				LogLogic.LogChange(db.TransactionID, tiCtdJnGrp.TaxJournalItemID, lockInfo.UserID, tiCtdJnGrp, o => {
								o.CompanyJournalID = JN_Group.CompanyJournalID;
								// The same rules as the first branch: only ctdAmount for a
								// brand-new item of a new calculation ID, otherwise the running
								// total plus ctdAmount.
								o.DRValue = (newItem && !previousCalculationItemIDs.Contains(calculationItemId)) ? ctdAmount : ytdCTDValue + ctdAmount;
								o.YearToDateDRValue = ytdCTDValue + ctdAmount;
								o.TaxJournalHeaderID = taxJournalHeaderId;
							});

				db.SaveChanges();

			}
			else if(historyItem.Operation == "CTA")
			{
				// The CTA amount uses the item's ClosingCA and ClosingTB, not the history TD
				// values, converted once at the new rate and once at the old rate, and takes the
				// difference.
				decimal ctaAmount = DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, historyItem.ToRate.Value)
					- DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, historyItem.FromRate.Value);

				//Look for existing DTC group journal
				string newJournalCode = CreateDTCJournalCode("JN_04", calculationGroupCode, calculationItemId);
				// The "-ACY" suffix keeps CTA journals apart from the CTD journals built from the
				// same JN_04 code. The fallback loop adds the same suffix, so it also searches
				// only ACY journals.
				newJournalCode += "-ACY";
				CompanyJournal JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
				if (JN_Group.CreatedByUserID == 0 && !previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						newJournalCode = CreateDTCJournalCode("JN_04", calculationGroupCode, id);
						newJournalCode += "-ACY";
						JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
						if (JN_Group.CreatedByUserID != 0)
						{
							break;
						}
					}
				}
				if (JN_Group.CreatedByUserID == 0)
				{
					JN_Group = db.CompanyJournal.Create();
					db.CompanyJournal.Add(JN_Group);
					LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, o => {
							   o.CompanyID = companyId;
							   o.Code = newJournalCode;
								});
					db.SaveChanges(); // the new journal gets its ID, read below
					allCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);
				}
				else
				{
					InitHelper.ProxyWithCopyBack(JN_Group, o => JN_Group = o, o => {
							   o.CompanyID = companyId;
							   });
				}

				decimal ytdCTAValue = 0;
				// Only journals whose code ends in "ACY" are passed in when gathering earlier
				// items, so CTD's JN_04 postings stay out of the CTA total. The summing loop still
				// resolves codes against the full list.
				List<CompanyJournal> allACYJournals = allCompanyJournals.Where(cj => cj.Code.EndsWith("ACY")).ToList();
				List<TaxJournalItem> jnGroupItems = GetJournalsForBothGroups("JN_04", calculationGroupCode, calculationItemId, allACYJournals, prevJournalItems);
				if (!previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						List<TaxJournalItem> temp = GetJournalsForBothGroups("JN_04", calculationGroupCode, id, allACYJournals, prevJournalItems);
						jnGroupItems.AddRange(temp);
					}
				}
				foreach (var item in jnGroupItems)
				{
					var cj = EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);
					//If this is a new JN_XX group, we should be recreating everything and simply summing the period values
					if (REGEX_NEWJN.IsMatch(cj.Code))
					{
						ytdCTAValue = ytdCTAValue + item.DRValue;
					}
					else //Else continue using YTD values
					{
						ytdCTAValue = ytdCTAValue + item.YearToDateDRValue;
					}
				}

				// Finding or creating the item works as in the other branches, keyed on the "-ACY"
				// journal for this period.
				TaxJournalItem tiCtaJnGrp = EnumerableFilter.FilterByCompanyJournalAndTaxPeriod(allTaxJournalItems, JN_Group.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new TaxJournalItem();
				bool newItem = tiCtaJnGrp.CreatedByUserID == 0;
				tiCtaJnGrp = DatabaseSelector.TrackTaxJournalItem(db, tiCtaJnGrp.TaxJournalItemID);
				if (tiCtaJnGrp.CreatedByUserID == 0)
					tiCtaJnGrp = db.TaxJournalItem.Add(db.TaxJournalItem.Create());

				LogLogic.LogChange(db.TransactionID, tiCtaJnGrp.TaxJournalItemID, lockInfo.UserID, tiCtaJnGrp, o => {
								o.CompanyJournalID = JN_Group.CompanyJournalID;
								// DRValue is ctaAmount alone for a brand-new item of a new
								// calculation ID. Otherwise it is the ACY total plus ctaAmount,
								// which is also always the YTD value.
								o.DRValue = (newItem && !previousCalculationItemIDs.Contains(calculationItemId)) ? ctaAmount : ytdCTAValue + ctaAmount;
								o.YearToDateDRValue = ytdCTAValue + ctaAmount;
								o.TaxJournalHeaderID = taxJournalHeaderId;
							});

				db.SaveChanges();
			
			}
			else if(historyItem.Operation == "CTS")
			{
				// The full change in converted value: the new TD at the new rate minus the old TD
				// at the old rate, so it covers both the TD movement and the rate effect.
				decimal ctsAmount = DTCLogic.GetDT(historyItem.ToTD.Value, historyItem.ToRate.Value)
					- DTCLogic.GetDT(historyItem.FromTD.Value, historyItem.FromRate.Value);
				//Look for existing DTC group journal
				string newJournalCode = CreateDTCJournalCode("JN_11", calculationGroupCode, calculationItemId);
				CompanyJournal JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
				if (JN_Group.CreatedByUserID == 0 && !previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						newJournalCode = CreateDTCJournalCode("JN_11", calculationGroupCode, id);
						JN_Group = EnumerableFilter.FilterItem(allCompanyJournals, newJournalCode);
						if (JN_Group.CreatedByUserID != 0)
						{
							break;
						}
					}
				}
				// As in the other branches, a new journal is saved at once and the list is
				// reloaded before its ID is used.
				if (JN_Group.CreatedByUserID == 0)
				{
					JN_Group = db.CompanyJournal.Create();
					db.CompanyJournal.Add(JN_Group);
					LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, o => {
							   o.CompanyID = companyId;
							   o.Code = newJournalCode;
								});
					db.SaveChanges(); // the new journal gets its ID, read below
					allCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);
				}
				else
				{
					InitHelper.ProxyWithCopyBack(JN_Group, o => JN_Group = o, o => {
							   o.CompanyID = companyId;
							   });
				}

				// The earlier JN_11 items of the group are gathered and added up into ytdCTSValue
				// in the same way as the other branches.
				decimal ytdCTSValue = 0;
				List<TaxJournalItem> jnGroupItems = GetJournalsForBothGroups("JN_11", calculationGroupCode, calculationItemId, allCompanyJournals, prevJournalItems);
				if (!previousCalculationItemIDs.Contains(calculationItemId))
				{
					foreach (var id in previousCalculationItemIDs)
					{
						List<TaxJournalItem> temp = GetJournalsForBothGroups("JN_11", calculationGroupCode, id, allCompanyJournals, prevJournalItems);
						jnGroupItems.AddRange(temp);
					}
				}
				foreach (var item in jnGroupItems)
				{
					var cj = EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);
					//If this is a new JN_XX group, we should be recreating everything and simply summing the period values
					if (REGEX_NEWJN.IsMatch(cj.Code))
					{
						ytdCTSValue = ytdCTSValue + item.DRValue;
					}
					else //Else continue using YTD values
					{
						ytdCTSValue = ytdCTSValue + item.YearToDateDRValue;
					}
				}

				// This looks up the item for the JN_11 journal in the current period and falls
				// back to a tracked new item when none is saved.
				TaxJournalItem tiJnGrp = EnumerableFilter.FilterByCompanyJournalAndTaxPeriod(allTaxJournalItems, JN_Group.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new TaxJournalItem();
				bool newItem = tiJnGrp.CreatedByUserID == 0;
				tiJnGrp = DatabaseSelector.TrackTaxJournalItem(db, tiJnGrp.TaxJournalItemID);
				if (tiJnGrp.CreatedByUserID == 0)
					tiJnGrp = db.TaxJournalItem.Add(db.TaxJournalItem.Create());

				LogLogic.LogChange(db.TransactionID, tiJnGrp.TaxJournalItemID, lockInfo.UserID, tiJnGrp, o => {
								o.CompanyJournalID = JN_Group.CompanyJournalID;
								// The DRValue and YTD rules are the same as above, applied to
								// ctsAmount.
								o.DRValue = (newItem && !previousCalculationItemIDs.Contains(calculationItemId)) ? ctsAmount : ytdCTSValue + ctsAmount;
								o.YearToDateDRValue = ytdCTSValue + ctsAmount;
								o.TaxJournalHeaderID = taxJournalHeaderId;
							});
				// This save also runs when no earlier save happened in this branch.
				db.SaveChanges();
			}


			// An operation that matches no branch still reaches this line. The dictionary indexer
			// throws KeyNotFoundException if the operation has no entry, so the caller must seed
			// every operation it passes in. After a successful call the flag for the operation is
			// always false.
			if (firstItem[historyItem.Operation])
			firstItem[historyItem.Operation] = false;
			}
			catch (Exception exception)
			{
				// The exception is passed to the tracer as a "$exception" value, so the exit trace
				// shows why the call failed.
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (CalculationLogicTracer.ShouldTrace(traceMethod, traceLevels, exceptionNames, exceptionValues))
				{
					CalculationLogicTracer.TraceLeave(traceMethod, traceLevels, trcEnterTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			// The normal exit is traced with no values, using the entry timestamp taken above.
			if (CalculationLogicTracer.ShouldTrace(traceMethod, traceLevels, null, null))
			{
				CalculationLogicTracer.TraceLeave(traceMethod, traceLevels, trcEnterTime, Stopwatch.GetTimestamp(), null, null);
			}
		}
	}
}
