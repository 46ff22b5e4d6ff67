using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
	public static partial class CTLLogic
	{
		#region CTL Export Full Excel
		/// <summary>
		/// Applies the pasted cell values to their calculation groups
		/// </summary>
		public static async Task UpdateCalculationGroup(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			using (TraceParam("traceLevel={traceLevel}", "1"))
			{
				// The lock must be held before any change. If it can't be taken, nothing here
				// runs, not even the finally block.
				await AccessLogic.GetLockOrFail(db, lockInfo);
				try
				{
					// Each cell is saved on its own, so a failure keeps the cells that came before
					// it.
					foreach (XmlDataGridMultiplePaste cell in cellValues)
					{
						CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, cell.TaxPeriodID);

						CTLOBHeader ctlohHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
						CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, cell.TaxPeriodID);

						// Accepted headers take their groups from the CTL header. Headers that are
						// not accepted write to the CTLOB groups.
						if (ctlohHeader.IsAccepted) // If the current version is accepted we need to check to see if the previous period has been rolled forward.
						{
							var calculationGroupsForCurrentHeader = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID);
							var calcGroup = calculationGroupsForCurrentHeader.FilterItem((int)cell.GroupCalculationID);

							TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, ctlHeader.TaxPeriodID);
							TaxPeriod taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);

							var calculationGroupsForPreviousHeader = FetchHelper.SelectCalculationGroupsCTLByHeader(db, DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodPrevious.TaxPeriodID).CTLHeaderID);

							// A non-zero CreatedByUserID on the group with the same code in the
							// previous period means it was rolled forward. FilterByCode must find
							// that group, because its result is used without a null check.
							if (calculationGroupsForPreviousHeader.FilterByCode(calcGroup.GroupCode).CreatedByUserID != 0) // If rolled forward we need to take a copy of the group for this version
							{
								calcGroup.ProxyWithCopyBack(x => db.CalculationGroup.Attach(x), x => db.CalculationGroup.Attach(x));

								var newCalcGroup = db.CalculationGroup.Create();
								db.CalculationGroup.Add(newCalcGroup);
								LogLogic.LogChange(db.TransactionID, (long)newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, data => data.CopyValuesFrom(calcGroup));
								// Saved at once, so the ID read here (CopyValuesFrom set the source's)
								// is the copy's own: the rows moved below, RenameCommentItemGroup and
								// the reload use it.
								await db.SaveChangesAsync();
								int newCalcGroupId = newCalcGroup.CalculationGroupID;

								foreach (var calcItem in FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID))
								{
									// Items are moved to the copy when their group ID is the
									// pasted group's ID. Items in other groups are left alone.
									if (calcItem.CalculationGroupID == (int)cell.GroupCalculationID)
										calcItem.ProxyWithCopyBack(x => db.CalculationItem.Attach(x), data => data.CalculationGroupID = newCalcGroup.CalculationGroupID);
								}

								// Only rows with no CalculationItemID move to the copy. Rows tied
								// to an item are left on the original group.
								foreach (var ctlItem in DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID).Where(x => x.CalculationGroupID == (int)cell.GroupCalculationID && x.CalculationItemID == null)) // We don't make a copy of those tied to a calculation item. Only the grouping values.
								{
									ctlItem.ProxyWithCopyBack(x => db.CTLItem.Attach(x), data => data.CalculationGroupID = newCalcGroup.CalculationGroupID);
								}

								foreach (TaxJournalItem taxJournalItem in FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, taxPeriod.TaxPeriodID))
								{
									// We have 2 rows that have no calculation Group ID; Opening Balance and total.
									if (taxJournalItem.CalculationGroupID == (int)cell.GroupCalculationID)
										taxJournalItem.ProxyWithCopyBack(x => db.TaxJournalItem.Attach(x), data => data.CalculationGroupID = newCalcGroup.CalculationGroupID);
								}

								var calcTypeCTL = DatabaseSelector.SelectCalculationTypeByCode(db, "CTL");

								foreach (var comment in DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriod.TaxPeriodID, calcTypeCTL.CalculationTypeID))
								{
									if (comment.CalculationGroupID == (int)cell.GroupCalculationID)
										comment.ProxyWithCopyBack(x => db.CalcReviewComment.Attach(x), data => data.CalculationGroupID = newCalcGroup.CalculationGroupID);
								}

								// Saves before the comments are renamed, so the copied group
								// already has its ID and the moved rows already point at it.
								await db.SaveChangesAsync();

								// Need to insert a comment tied to the initial group created from a rolled forward group. So when the user pressed back the group is available.
								CommentsLogic.RenameCommentItemGroup(db, calcHeader.TaxPeriodId, calcGroup.CalculationGroupID, newCalcGroupId, newCalcGroup.DisplayText);

								// From here on, the pasted values are written to the new copy. The
								// rolled-forward original is left unchanged.
								calcGroup = DatabaseSelector.SelectCalculationGroup(db, newCalcGroupId);
							}
							else
								CommentsLogic.RenameCommentItemGroup(db, calcHeader.TaxPeriodId, calcGroup.CalculationGroupID, calcGroup.CalculationGroupID, cell.CellDisplaytext);

							calcGroup.ProxyWithCopyBack(x => db.CalculationGroup.Attach(x), x => cell.ApplyToCalculationGroup(x, DatabaseSelector.SelectCTLLineItem));

							await db.SaveChangesAsync();
						}
						else
						{
							var calculationGroupsForCurrentHeader = FetchHelper.SelectCalculationGroupsCTLOBByCTLOBHeader(db, ctlohHeader.CTLOBHeaderID); // Need to save to the correct object type
							var calcGroup = calculationGroupsForCurrentHeader.FilterItem((int)cell.GroupCalculationID);

							calcGroup.ProxyWithCopyBack(x => db.CalculationGroup.Attach(x), x => cell.ApplyToCalculationGroup(x, DatabaseSelector.SelectCTLOBLineItem));
							await db.SaveChangesAsync();

							CommentsLogic.RenameCommentItemGroup(db, calcHeader.TaxPeriodId, calcGroup.CalculationGroupID, calcGroup.CalculationGroupID, cell.CellDisplaytext);
						}
					}
				}
				finally
				{
					// A one-off lock is released even when a paste fails partway. Cells applied
					// earlier stay saved.
					if (lockInfo.OnceOff)
						await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}

		#endregion
	}
}
