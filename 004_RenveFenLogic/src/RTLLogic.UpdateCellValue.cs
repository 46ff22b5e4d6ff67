/*
 * Applies batches of pasted grid cells, either renaming calculation items or changing item values.
 * Both methods take the lock through AccessLogic.GetLockOrFail before their try block, and in
 * finally they release a once-off screen lock even when a cell fails. For each cell they check
 * whether the company's RTLOB header is accepted: if so the edit goes to the RTL-side item,
 * otherwise the RTLOB-side item is changed through LogLogic.LogChange. Changes are saved cell by
 * cell, and UpdateCellValue then recalculates RTL and journal once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
	public static partial class RTLLogic
	{
		/// <summary>
		/// Returns the display texts that matched an existing item name in the same calculation
		/// group. On the accepted path a match skips that cell's rename, while on the other path
		/// the rename still happens and the text is only reported.
		/// </summary>
		public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				List<string> now = new List<string>();
				// True means no duplicate name has been found yet; it is reset for every cell at
				// the top of the loop.
				bool flag = true;
				foreach (XmlDataGridMultiplePaste cell in cellValues)
				{
					flag = true;
					CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, cell.TaxPeriodID);
					CalculationItem item = DatabaseSelector.TrackCalculationItem(db, cell.CalculationItemID);
					// The old name is kept here because RenameCommentItemName needs it after the
					// item has been renamed.
					string displayText = item.DisplayText;
					int calculationGroupID = item.CalculationGroupID;
					RTLHeader rTLHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, cell.TaxPeriodID);
					RTLOBHeader rTLOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
					if (rTLOBHeader.IsAccepted)
					{
						// The loop stops at the first match, so each rejected cell adds its text
						// to the result once.
						foreach (CalculationItem item2 in FetchHelper.SelectCalculationItemsRTLByRTLHeaderAndGroup(db, rTLHeader.RTLHeaderID, item.CalculationGroupID))
						{
							if (item2.DisplayText == cell.CellDisplaytext)
							{
								now.Add(cell.CellDisplaytext);
								flag = false;
								break;
							}
						}
						if (!flag)
						{
							continue;
						}
						// The new name is applied to the item whose id _detachRTLItem returns, not
						// to cell.CalculationItemID. The comment rename below maps the old id to
						// this returned id.
						long num = await _detachRTLItem(db, rTLHeader.RTLHeaderID, cell.CalculationItemID, lockInfo);
						item = DatabaseSelector.TrackCalculationItem(db, num);
						LogLogic.LogChange(db.TransactionID, item.CalculationItemID, lockInfo.UserID, item, delegate(CalculationItem loggingItem)
						{
							loggingItem.DisplayText = cell.CellDisplaytext;
						});
						CommentsLogic.RenameCommentItemName(db, cell.TaxPeriodID, cell.CalculationItemID, num, cell.CellDisplaytext, calculationGroupID, displayText);
						await db.SaveChangesAsync();
					}
					else
					{
						// This loop has no break, so a name that matches two existing items is
						// added to the result twice.
						foreach (CalculationItem item3 in FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup(db, rTLOBHeader.RTLOBHeaderID, item.CalculationGroupID))
						{
							if (item3.DisplayText == cell.CellDisplaytext)
							{
								now.Add(cell.CellDisplaytext);
							}
						}
						LogLogic.LogChange(db.TransactionID, item.CalculationItemID, lockInfo.UserID, item, delegate(CalculationItem loggingItem)
						{
							loggingItem.DisplayText = cell.CellDisplaytext;
						});
						// No detach happens on this path, so the comment keeps the same item id
						// and only its name changes.
						CommentsLogic.RenameCommentItemName(db, cell.TaxPeriodID, cell.CalculationItemID, item.CalculationItemID, cell.CellDisplaytext, calculationGroupID, displayText);
						await db.SaveChangesAsync();
					}
				}
				return now;
			}
			finally
			{
				// Only once-off locks are released here; other locks stay held after the call.
				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}

		public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				// Holds the tax period of the last processed cell. For an empty list it stays 0,
				// and the recalculation still runs with that value.
				int num = 0;
				foreach (XmlDataGridMultiplePaste cell in cellValues)
				{
					num = cell.TaxPeriodID;
					CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, cell.TaxPeriodID);
					if (DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId).IsAccepted)
					{
						int decimals = await GlobalLogic.GetDecimalPlaces(db);
						// Rounding happens before the comparison. With 2 decimals a paste of
						// 10.004 becomes 10.00, which equals a stored 10.00, so nothing is
						// written.
						cell.CellValue = Math.Round(cell.CellValue, decimals);
						// On this path cell.CalculationItemID is treated as an RTLItem id; the
						// other branch treats it as an RTLOBItem id.
						RTLItem rTLItem = DatabaseSelector.TrackRTLItem(db, cell.CalculationItemID);
						if (cell.CellValue != rTLItem.Value)
						{
							RTLHeader rTLHeader = DatabaseSelector.SelectRTLHeader(db, rTLItem.RTLHeaderID);
							RTLOBHeader rTLOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
							List<RTLItem> source = DatabaseSelector.TrackRTLItems(db, rTLHeader.RTLHeaderID);
							List<CalculationGroup> source2 = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rTLHeader.RTLHeaderID);
							List<CalculationItem> source3 = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rTLHeader.RTLHeaderID);
							CalculationGroup calcGrp = source2.FilterItem(rTLItem.CalculationGroupID);
							CalculationItem calcItm = source3.FilterItem(rTLItem.CalculationItemID);
							TaxJournalHeader calcHeaderTaxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
							List<TaxJournalItem> taxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, calcHeaderTaxJournalHeader.TaxJournalHeaderID);
							List<CompanyJournal> companyJournal = DatabaseSelector.SelectCompanyJournalsByCompany(db, rTLHeader.CompanyID);
							List<TaxYear> source4 = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rTLHeader.RTLHeaderID);
							// The last year of the RTL history, together with the group coded
							// "RTL_A", selects rtlRTLItemLY. The first year of the same list is
							// passed as firstTaxYear.
							TaxYear v = source4.LastOrDefault();
							CalculationGroup calculationGroup = source2.FilterByCode("RTL_A");
							RTLItem rtlRTLItemLY = source.FilterByGroupAndTaxYear(calculationGroup.CalculationGroupID, v.TaxYearID);
							TaxYear tyLY = DatabaseSelector.SelectTaxYear(db, rTLItem.TaxYearID);
							// Stays an empty TaxYear unless the header is accepted. When it is
							// accepted, LastAcceptedTaxYearID must have a value or .Value throws.
							TaxYear tyLAY = new TaxYear();
							if (rTLOBHeader.IsAccepted)
							{
								tyLAY = DatabaseSelector.SelectTaxYear(db, rTLOBHeader.LastAcceptedTaxYearID.Value);
							}
							TaxYear firstTaxYear = source4.FirstOrDefault();
							// The update itself happens in UpdateCellValuePassthrough using the
							// context gathered above, and it is saved right after.
							UpdateCellValuePassthrough(db, rTLItem, cell.TaxPeriodID, cell.CellValue, cell.JournalName, cell.DRJournal, cell.CRJournal, rTLOBHeader, rtlRTLItemLY, calcGrp, calcItm, firstTaxYear, tyLY, tyLAY, calcHeaderTaxJournalHeader, taxJournalItems, companyJournal, decimals, lockInfo);
							await db.SaveChangesAsync();
						}
					}
					else
					{
						int decimals = await GlobalLogic.GetDecimalPlaces(db);
						cell.CellValue = Math.Round(cell.CellValue, decimals);
						RTLOBItem rTLOBItem = DatabaseSelector.TrackRTLOBItem(db, cell.CalculationItemID);
						if (cell.CellValue != rTLOBItem.Value)
						{
							// The new value is set inside the delegate given to LogChange, so the
							// value and its change log come from one call.
							LogLogic.LogChange(db.TransactionID, rTLOBItem.RTLOBItemID, lockInfo.UserID, rTLOBItem, delegate(RTLOBItem loggingItem)
							{
								loggingItem.Value = cell.CellValue;
							});
							await db.SaveChangesAsync();
						}
					}
				}
				// Runs once after all cells, even if no value changed, and uses only the last
				// cell's tax period.
				await CalculationLogic.CalculateRTL(db, num, lockInfo);
				await CalculationLogic.CalculateJournal(db, num, lockInfo);
			}
			finally
			{
				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}
	}
}
