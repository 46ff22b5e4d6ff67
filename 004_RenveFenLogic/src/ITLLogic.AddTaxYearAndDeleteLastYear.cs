/*
 * Adds one tax year to a company's income tax liability opening-balance history, or removes the
 * earliest one, and then recalculates. Both methods load the company's calculation header and
 * opening-balance header from the tax period, check their guards, take the lock, and then work
 * inside a try block whose finally releases a once-off lock. AddTaxYear creates or reuses the year
 * and fills in the missing opening-balance rows for every group of the "Income Tax Liability"
 * template. DeleteLastYear removes the user-created rows and the prior year adjustment item for
 * the earliest year, then the year itself. The date arithmetic treats the first history year as
 * the latest and the last as the earliest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Logic.Calculations.Global;

namespace RenveFen.Logic
{
	public static partial class ITLLogic
	{

		#region Add Tax Year Controls

		/// <summary>
		/// Returns false when a guard refuses the request; otherwise returns true after adding.
		/// Forward adds a year after the newest history year. Backward adds a year before the
		/// earliest one and then recalculates the ITL and the journal.
		/// </summary>
		public static bool AddTaxYear(IRenveFenDbContext db, bool forward, int taxPeriodID, LockInfo lockInfo)
		{
					// Setup

					var updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
					MeasuredWaitOperationTask waitTask = null;

					var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

					var obITL = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

					// Backward adding is refused once the opening balance has been accepted;
					// forward adding is still allowed.
					if(forward == false && obITL.IsAccepted == true)
						return false;

					// We only allow add backwards for the first period, and only if we haven't 
					// already done it before. Once we have added backwards and not deleted, this 
					// will fail. but we can still do normalbackwards work for the subsequent periods.
					var calcHeaderFirst = DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calcHeader.CompanyID);

                	var itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);

					if(forward == false)
					{
						// Backward adding also needs the first calculation period of the company
						// and an ITL header whose CreatedByUserID is still 0.
						if(calcHeaderFirst.TaxPeriodID != taxPeriodID || itlHeader.CreatedByUserID != 0)
							return false;
					}

					// The lock is taken only after the guards above, so a refused request never
					// holds it. The early returns inside the try block below still run the
					// finally, which releases a once-off lock.
					AccessLogic.GetLockOrFail(db, lockInfo);

					// ADD --===============================================================================

					try
					{

						// Manage ITL OB Items 

						var calcItemITLOBItems = DatabaseSelector.SelectITLOBItems(db, obITL.ITLOBHeaderID);

						var taxYears = FetchHelper.SelectTaxYearsForITLOBHistoryByITLOBHeader(db, obITL.ITLOBHeaderID);

						// This is the earliest history year, which is the year a backward add
						// extends from. An empty history ends the method here.
						var lastTaxYear = taxYears.LastOrDefault();
						
						if(lastTaxYear == null)
							return false;

						var lastPrimaryTaxYear = db.TaxYear.Where(x => x.CompanyID == calcHeader.CompanyID).OrderByDescending(x => x.StartDate).First();

						if(forward)
						{
							var firstYear = taxYears.First();

							// If the company's latest tax year ends in year N and the newest
							// history year ends in N-1, forward adding returns false.
							if(lastPrimaryTaxYear.EndDate.Year - 1 == firstYear.EndDate.Year)
								return false;;
						}

						// Backward from an earliest year starting on day D: the new year ends on D
						// minus one day. Forward from a newest year ending on day E: it ends on E
						// plus one year.
						var endDate = !forward
							? lastTaxYear.StartDate.AddDays(-1)
							: taxYears.First().EndDate.AddYears(1);

						// Backward starts one year before D. Forward starts on E plus one day.
						var startDate = !forward
							? lastTaxYear.StartDate.AddYears(-1)
							: taxYears.First().EndDate.AddDays(1);

						// The task is measured in 4 steps, and the updates below report steps 1, 2
						// and 4.
						waitTask = WaitOperationUpdateChannel.CreateMeasuredTask("Adding ITL Tax Year " + endDate.Year, 4);
						updateChannel.SendUpdate(waitTask);

						// Load an existing template NCT/ICT/CVG etc and iterate all
						// of its groups

						var templateITL = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyID, "Income Tax Liability");

						var calcGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, templateITL.CalculationTemplateID);

						var calcItems = FetchHelper.SelectCalculationItemsITLOBByITLOBHeader(db, obITL.ITLOBHeaderID);

						var templateCalcItems = FetchHelper.SelectCalculationItemsByTemplate(db, templateITL.CalculationTemplateID);

						updateChannel.SendUpdate(waitTask.UpdateTask("Creating year", 1));

						// An existing company tax year with the same end year is reused. Otherwise
						// a new one is created, copying the tax rate from the newest year when
						// going forward and from the earliest year when going backward.
						var taxYear = DatabaseSelector.SelectTaxYearsByCompany(db, calcHeader.CompanyID).FirstOrDefault(ty => ty.EndDate.Year == endDate.Year);

						if(taxYear == null)
							taxYear = CreateHelper.CreateTaxYear(db, calcHeader.CompanyID, endDate.Year.ToString(), startDate, endDate, forward ? taxYears.First().TaxRate : lastTaxYear.TaxRate, true, lockInfo, true);

						taxYears.Add(taxYear);

						// The list is sorted again so that First is still the newest year and Last
						// the earliest, now counting the added year.
						taxYears = taxYears.OrderByDescending(ty => ty.EndDate).ToList();

						updateChannel.SendUpdate(waitTask.UpdateTask("Adding calculation groups...", 2));

						// Iterate all the ITL OB Calc Item Tax Year history records, we need to 
						// wrap the back history amount in a context to be used in the sub loop

						foreach(var calcGroup in calcGroups)
						{
							var taxYearCalcGroupCalcItems = calcItems
								.FilterByGroup(calcGroup.CalculationGroupID)
								.OrderBy(ci => ci.Sequence)
								.ToList();

							decimal backHistoryAmount = 0;

							// ITL_A takes backHistoryAmount from the earliest year's item, rounded
							// to the system's decimal places, into the row the loop below creates
							// for the new year. The amount stays 0 unless the matching ITL_A
							// record has a creating user set.
							if(calcGroup.GroupCode == "ITL_A")
							{
								var itlBackHistoryItem = calcItemITLOBItems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, lastTaxYear.TaxYearID);
								
								if(itlBackHistoryItem.CreatedByUserID != 0)
								{
									var decimalPlaces = GlobalLogic.GetDecimalPlaces(db);
									backHistoryAmount =  Math.Round(itlBackHistoryItem.Value, decimalPlaces);

									itlBackHistoryItem.ProxyWithCopyBack(item =>
									{
									});
								}
							}

							foreach(var ty in taxYears)
							{
								// Groups other than ITL_C and ITL_H get one group-level row per
								// year, with a null calculation item. Only years that lack such a
								// row get one, so existing rows keep their values.
								if(calcGroup.GroupCode != "ITL_C" && calcGroup.GroupCode != "ITL_H")
									if(calcItemITLOBItems.SingleOrDefault(olgi => olgi.TaxYearID == ty.TaxYearID && olgi.CalculationGroupID == calcGroup.CalculationGroupID && olgi.CalculationItemID == null) == null)
										CreateHelper.CreateITLOBItem(db, obITL.ITLOBHeaderID, calcGroup.CalculationGroupID, null, ty.TaxYearID, backHistoryAmount, 0, lockInfo, true);

							
						

								// Create PYAs if one does not exist
								if(calcGroup.GroupCode == "ITL_C")
								{
									updateChannel.SendUpdate(waitTask.UpdateTask("Adding prior year adjustment items", 4));

									var description = ty.EndDate.Year.ToString();

									// A prior year adjustment item is matched by its case code and
									// by a description equal to the year's end year as text, for
									// example "2021".
									var calcItem = templateCalcItems.SingleOrDefault(tci => tci.CaseCode == Constant.CalculationItemCode.PriorYearAdjustment && tci.Description == description);

									// The earliest year in the sorted list never gets a prior year
									// adjustment item.
									if(calcItem == null && ty != taxYears.Last())
									{
										// The item is created with sequence 999999, and then the
										// group's items are resequenced.
										calcItem = CreateHelper.CreateCalculationItem(db, calcGroup.CalculationGroupID, null, description, 999999, true, ty?.TaxYearID, lockInfo, true);
										ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calcGroup.CalculationGroupID);

										calcItems.Add(calcItem);
										templateCalcItems.Add(calcItem);
										// The item list is rebuilt here so that the loop below
										// also creates opening-balance rows for the new item.
										taxYearCalcGroupCalcItems = calcItems
											.FilterByGroup(calcGroup.CalculationGroupID)
											.OrderBy(ci => ci.Sequence)
											.ToList();
									}
									else if(calcItem != null && ty != taxYears.Last())
									{
										// An existing item is added to both lists only if missing,
										// so it isn't added twice.
										if(!calcItems.Contains(calcItem))
											calcItems.Add(calcItem);

										if(!templateCalcItems.Contains(calcItem))
											templateCalcItems.Add(calcItem);

										taxYearCalcGroupCalcItems = calcItems
											.FilterByGroup(calcGroup.CalculationGroupID)
											.OrderBy(ci => ci.Sequence)
											.ToList();
									}
								}

								foreach(var calcItem in taxYearCalcGroupCalcItems)
								{
									// Each item of the group gets a zero-valued row for this year,
									// unless a row for that year, group and item already exists.
									if(calcItemITLOBItems.SingleOrDefault(olgi => olgi.TaxYearID == ty.TaxYearID && olgi.CalculationGroupID == calcGroup.CalculationGroupID && olgi.CalculationItemID == calcItem.CalculationItemID) == null)
										CreateHelper.CreateITLOBItem(db, obITL.ITLOBHeaderID, calcGroup.CalculationGroupID, calcItem.CalculationItemID, ty.TaxYearID, 0, 0, lockInfo, false);
								}
							}
						}

						
						// cascade Dependents
						if(!forward)
						{
						    WaitOperationUpdateChannel.SetAmbientParentTask(waitTask);

							// Only the backward path recalculates here, with the wait task set as
							// the ambient parent while the calculations run.
							CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);
							CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);

						    WaitOperationUpdateChannel.StepUpAmbientParentTask();							
						}
					}
					finally
					{
						// Only once-off locks are released here.
						if(lockInfo.OnceOff)
							LockLogic.RemoveScreenLock(db, lockInfo);

						if(waitTask != null)
							updateChannel.ClearTask(waitTask);
					}

					return true;
		}

		/// <summary>
		/// Returns without any result when a guard fails. The guards are the same ones that
		/// backward adding uses: the opening balance is not accepted, the period is the first one,
		/// and the ITL header's CreatedByUserID is 0.
		/// </summary>
		public static void DeleteLastYear(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
		{
				var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

				var obITL = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

				if(obITL.IsAccepted == true)
					return;

				var calcHeaderFirst = DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calcHeader.CompanyID);

				var itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);

				if(calcHeaderFirst.TaxPeriodID != taxPeriodID || itlHeader.CreatedByUserID != 0)
					return;

				AccessLogic.GetLockOrFail(db, lockInfo);

				try
				{
					// Manage ITL OB Items 

					var calcItemITLOBItems = DatabaseSelector.SelectITLOBItems(db, obITL.ITLOBHeaderID);

					var historyTaxYears = FetchHelper.SelectTaxYearsForITLOBHistoryByITLOBHeader(db, obITL.ITLOBHeaderID);

					var calcGroupsITLOB = FetchHelper.SelectCalculationGroupsITLOBByITLOBHeader(db, obITL.ITLOBHeaderID);

					var calcItems = FetchHelper.SelectCalculationItemsITLOBByITLOBHeader(db, obITL.ITLOBHeaderID);

					// This is the earliest history year, the same one AddTaxYear extends backward
					// from.
					var lastTaxYear = historyTaxYears.LastOrDefault();

					CalculationItem lastTaxYearPriorYearAdjustmentCalcItem = null;

					foreach(var ty in calcGroupsITLOB)
					{
						var priorYearAdjustmentCalcItems = calcItems.FilterByGroup(ty.CalculationGroupID).OrderBy(ci => ci.Sequence);

						if(priorYearAdjustmentCalcItems.Any())
						{
							foreach(var pya in priorYearAdjustmentCalcItems)
							{
								// Finds the history year that spans the earliest year's dates.
								// Matching items of every group, not only ITL_C, are recorded as
								// the prior year adjustment to remove later; if several match, the
								// last one seen wins.
								var taxYear = historyTaxYears.Where(
								    iy => iy.StartDate <= lastTaxYear.StartDate &&
								    iy.EndDate >= lastTaxYear.EndDate).OrderBy(x => x.StartDate).FirstOrDefault();

								if(taxYear != null && pya.TaxYearID != null && (int)pya.TaxYearID == taxYear.TaxYearID)
								{
									lastTaxYearPriorYearAdjustmentCalcItem = pya;
								}

								var lastYearITLOBItem = calcItemITLOBItems.FilterByGroupTaxYearAndCalculationItem(ty.CalculationGroupID, lastTaxYear.TaxYearID, pya.CalculationItemID);

				
								// Only rows with a creating user set are deleted. Rows whose
								// CreatedByUserID is 0 stay in place.
								if(lastYearITLOBItem.CreatedByUserID != 0)
								{
									var itlOBItem = DatabaseSelector.TrackITLOBItem(db, lastYearITLOBItem.ITLOBItemID);
									db.ITLOBItem.Remove(itlOBItem);
									LogLogic.LogDelete(db.TransactionID, itlOBItem, lockInfo.UserID);

									// The row is also dropped from the in-memory list, so the
									// prior year adjustment sweep below won't touch it again.
									calcItemITLOBItems.Remove(lastYearITLOBItem);
								}
							}
						}
						else
						{
							var lastYearITLOBItem = calcItemITLOBItems.FilterByGroupAndTaxYear(ty.CalculationGroupID, lastTaxYear.TaxYearID);
							
							if(lastYearITLOBItem.CreatedByUserID != 0)
							{
								var itlOBItem = DatabaseSelector.TrackITLOBItem(db, lastYearITLOBItem.ITLOBItemID);
								db.ITLOBItem.Remove(itlOBItem);
								LogLogic.LogDelete(db.TransactionID, itlOBItem, lockInfo.UserID);

								calcItemITLOBItems.Remove(lastYearITLOBItem);
							}
						}
					}

					if(lastTaxYearPriorYearAdjustmentCalcItem != null)
					{
						// Matches are gathered into a separate list first, because removing from
						// calcItemITLOBItems while enumerating it would throw.
						var ityyty = new List<ITLOBItem>();

						foreach(var lastYearITLOBItem in calcItemITLOBItems)
						{
							if(lastYearITLOBItem.CalculationItemID == lastTaxYearPriorYearAdjustmentCalcItem.CalculationItemID)
								ityyty.Add(lastYearITLOBItem);
						}

						foreach(var item in ityyty)
						{
							var itlOBItem = DatabaseSelector.TrackITLOBItem(db, item.ITLOBItemID);
							db.ITLOBItem.Remove(itlOBItem);
							LogLogic.LogDelete(db.TransactionID, itlOBItem, lockInfo.UserID);
							calcItemITLOBItems.Remove(item);
						}

						// The prior year adjustment item itself is deleted after all of its
						// opening-balance rows.
						var calcItem = DatabaseSelector.TrackCalculationItem(db, lastTaxYearPriorYearAdjustmentCalcItem.CalculationItemID);
						db.CalculationItem.Remove(calcItem);
						LogLogic.LogDelete(db.TransactionID, calcItem, lockInfo.UserID);
					}

					var obRTL = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyID);

					// The tax year is removed only while the RTL opening balance is not accepted.
					// If RTL rows still refer to that year, RTLLogic.DeleteLastYear runs first.
					if(obRTL.IsAccepted == false)
					{
						var rtlobItems = DatabaseSelector.SelectRTLOBItems(db, obRTL.RTLOBHeaderID);

						if(rtlobItems.Any(roi => roi.TaxYearID == lastTaxYear.TaxYearID))
							RTLLogic.DeleteLastYear(db, taxPeriodID, lockInfo);

						var trackedITLObTaxYear = DatabaseSelector.TrackTaxYear(db, lastTaxYear.TaxYearID);
						db.TaxYear.Remove(trackedITLObTaxYear);
						LogLogic.LogDelete(db.TransactionID, trackedITLObTaxYear, lockInfo.UserID);
					}

					// The removals are saved before the ITL and journal recalculations run.
					db.SaveChanges();

					CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);
					CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
				}
				finally
				{
					if(lockInfo.OnceOff)
						LockLogic.RemoveScreenLock(db, lockInfo);
				}

		}
		#endregion

	}
}
