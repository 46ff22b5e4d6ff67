/*
 * Recalculates the stored RTL values of one tax period, then runs the follow-on comment check and
 * CalculateDisbs. When the period's RTL header has a non-zero CreatedByUserID, the RTL items
 * within the header's tax-year history are revisited group by group, each alongside its
 * counterpart in the last period of the previous tax year, which is rescaled by the local currency
 * spot rate when the local currency has changed. Otherwise the company's RTLOB items, grouped by
 * the "Royalty Tax Liability" template, are revisited instead. In both paths the current tax
 * year's RTL_B row becomes the negated sum of the period's "Royalty expense" RTC_J items. Each
 * write goes through LogLogic.LogChange, and one SaveChangesAsync at the end persists it before
 * the follow-on steps.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using LockInfo = RenveFen.Data.LockInfo;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Tracer;
using Z.EntityFramework.Plus;
using static RenveFen.Tracer.CodeInfo;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Every lookup result below is dereferenced without a null check, so the method relies on
        /// the period, its headers and the related tax years and currencies existing.
        /// </summary>
        public static async Task CalculateRTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            if (Tracer.CodeInfo.On)
                Tracer.CodeInfo.TraceEnter(new { taxPeriodId = taxPeriodID }, traceLevel: 1);

            RTLHeader header = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);

            // CreatedByUserID on the header decides the path: non-zero uses the header's own RTL
            // items, zero uses the company's RTLOB items with their template groups.
            if (header.CreatedByUserID != 0)
            {
                List<CalculationGroup> groups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, header.RTLHeaderID);

                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, header.CompanyID);

                TaxPeriod currTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

                List<TaxYear> taxYears = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, header.RTLHeaderID);
                // The tax-year list is checked only when the company's latest CalcHeader belongs
                // to this period and the period's tax year is not the first year of the header's
                // history.
                if (calcHeader.TaxPeriodId == currTaxPeriod.TaxPeriodID)
				{
					if (currTaxPeriod.TaxYearID != taxYears.FirstOrDefault().TaxYearID)
						await CheckRTLTaxYearList(db, currTaxPeriod.TaxPeriodID, currTaxPeriod.TaxYearID, groups, lockInfo);
				}

                #region decimal places

                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                #endregion

                #region load and declare data

                List<RTLItem> rtlItems = DatabaseSelector.TrackRTLItems(db, header.RTLHeaderID);
				RTCHeader rtcHeader = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodID);
				List<RTCItem> rtcItems = FetchHelper.SelectRTCItemsByHeaderGroupAndItemDisplayText(db, rtcHeader.RTCHeaderID, "RTC_J", "Royalty expense");
				// Sums CalculationValue over the matching RTC items; an empty list gives 0, which
				// makes the current year's RTL_B value 0 below.
				decimal royaltyExpense = rtcItems.Sum(rtci => rtci.CalculationValue);

				CompanyCurrency localCurrency = FetchHelper.SelectLC(db, header.CompanyID, currTaxPeriod.EndDate);
				CompanyCurrency foreignCurrency = FetchHelper.SelectFC(db, header.CompanyID, currTaxPeriod.EndDate);
				await GlobalLogic.FetchExchangeRate(db, currTaxPeriod.TaxPeriodID, localCurrency.CurrencyID, foreignCurrency.CurrencyID);

				List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, header.RTLHeaderID);

                TaxPeriod previousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, currTaxPeriod);
                RTLHeader previousHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);
                DatabaseSelector.SelectRTLItems(db, previousHeader.RTLHeaderID);

                TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, currTaxPeriod.TaxYearID);
                // With no last period for the previous tax year, an empty TaxPeriod stands in, so
                // the following header lookup runs with that object's default TaxPeriodID.
                TaxPeriod lastTaxPeriodForPreviousTaxYear = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID) ?? new TaxPeriod();
                RTLHeader rtlHeaderPreviousTaxPeriod = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, lastTaxPeriodForPreviousTaxYear.TaxPeriodID);

                // These items, from the last period of the previous tax year, are the comparison
                // base that every group branch below looks up by group and tax year.
                List<RTLItem> rtlItemsLastPeriod = DatabaseSelector.SelectRTLItems(db, rtlHeaderPreviousTaxPeriod.RTLHeaderID);
                List<CalculationGroup> calculationGroupsRTLLast = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeaderPreviousTaxPeriod.RTLHeaderID);

                (bool localCurrencyHasChanged, CompanyCurrency oldlc, CompanyCurrency oldfc) = await FetchHelper.IsLocalCurrencyChange(db,header.CompanyID, currTaxPeriod.TaxPeriodID, null);

                List<TaxYear> history = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, header.RTLHeaderID);
				TaxYear lastTaxYearInHistory = history.LastOrDefault();

				TaxYear currTaxYear = DatabaseSelector.SelectTaxYear(db, currTaxPeriod.TaxYearID);
				// lastTaxYearInHistoryDesc takes the current tax year's description, not one from
				// history.
				string lastTaxYearInHistoryDesc = currTaxYear.Description;
				// One running total per history tax year, starting at 0; Add throws if history
				// holds the same TaxYearID twice.
				Dictionary<int, decimal> groupHasValues = new Dictionary<int, decimal>();
				foreach (TaxYear t in history)
				{
					groupHasValues.Add(t.TaxYearID, 0);
				}

				#endregion
				#region run calculation for groups

				foreach (CalculationGroup group in groups)
				{
					// Items are taken in Sequence order, so rows of one group are processed in
					// that order.
					IOrderedEnumerable<CalculationItem> calculationItemsByGroup = EnumerableFilter.FilterByGroup(calculationItems, group.CalculationGroupID).OrderBy(ci => ci.Sequence);

					if (!calculationItemsByGroup.Any())
					{
						// Groups without calculation items are handled row by row, except RTL_C,
						// which is left untouched.
						if (group.GroupCode != "RTL_C")
						{
							foreach (RTLItem rtlItem in EnumerableFilter.FilterHistoryByGroup(rtlItems, history, group.CalculationGroupID))
							{
								decimal rtlValue = 0;
								if (group.GroupCode == "RTL_A")
								{
									RTLItem last = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLastPeriod, group.CalculationGroupID, rtlItem.TaxYearID, rtlItem.CalculationItemID);
									decimal lastValue = last.Value;
									// A CreatedByUserID of 0 on the found row makes the lookup
									// retry under the previous header's group with the same
									// GroupCode, since the first lookup used the current header's
									// group ID.
									if (last.CreatedByUserID == 0)
                                    {
										CalculationGroup lastGroup = EnumerableFilter.FilterByCode(calculationGroupsRTLLast, group.GroupCode);
										lastValue = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLastPeriod, lastGroup.CalculationGroupID, rtlItem.TaxYearID, rtlItem.CalculationItemID).Value;
									}
									if (localCurrencyHasChanged)
										lastValue = lastValue * (decimal)localCurrency.SpotRate;
									// The value written back is the item's own current value.
									rtlValue = rtlItem.Value;

									// LogChange runs only when rtlItemChange returns true; its
									// lambda sets Value from the captured rtlValue.
									if (rtlItemChange(rtlItem, rtlValue))
										LogLogic.LogChange(db.TransactionID, rtlItem.RTLItemID, lockInfo.UserID, rtlItem, (i) =>
										{
											i.Value = rtlValue;
										});
								}
								else if (group.GroupCode == "RTL_B")
								{
									// Unlike the other branches, the RTL_B counterpart is matched
									// by group and tax year only, without the calculation item.
									RTLItem rtlItemRTLA = EnumerableFilter.FilterByGroupAndTaxYear(rtlItemsLastPeriod, group.CalculationGroupID, rtlItem.TaxYearID);
									decimal rtlValueRTLA = rtlItemRTLA.Value;

									if (rtlItemRTLA.CreatedByUserID == 0)
									{
										CalculationGroup lastGroup = EnumerableFilter.FilterByCode(calculationGroupsRTLLast, group.GroupCode);
										rtlValueRTLA = EnumerableFilter.FilterByGroupAndTaxYear(rtlItemsLastPeriod, lastGroup.CalculationGroupID, rtlItem.TaxYearID).Value;
									}

									if (localCurrencyHasChanged)
										rtlValueRTLA = rtlValueRTLA * (decimal)localCurrency.SpotRate;

                                    rtlValue = rtlItem.Value;

                                    decimal ccs = rtlValue - rtlValueRTLA;

                                    // For the current tax year the row is overridden with the
                                    // negated royalty expense: a royalty expense of 1,250 stores
                                    // -1,250; other years keep their own value.
                                    if (rtlItem.TaxYearID == currTaxYear.TaxYearID)
                                    {
                                        ccs = royaltyExpense * (-1);
                                        rtlValue = ccs;
                                    }

                                    if (rtlItemChange(rtlItem, rtlValue))
										LogLogic.LogChange(db.TransactionID, rtlItem.RTLItemID, lockInfo.UserID, rtlItem, (i) =>
										{
											i.Value = rtlValue;
										});
								}
								else  //RTL_R
								{
									// This branch handles every group code other than RTL_A, RTL_B
									// and RTL_C.
									RTLItem rtlItemLast = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLastPeriod, group.CalculationGroupID, rtlItem.TaxYearID, rtlItem.CalculationItemID);
									decimal rtlValueRTLLast = rtlItemLast.Value;

									if (rtlItemLast.CreatedByUserID == 0)
									{
										CalculationGroup lastGroup = EnumerableFilter.FilterByCode(calculationGroupsRTLLast, group.GroupCode);
										rtlValueRTLLast = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLastPeriod, lastGroup.CalculationGroupID, rtlItem.TaxYearID, rtlItem.CalculationItemID).Value;
									}

									if (localCurrencyHasChanged)
										rtlValueRTLLast = rtlValueRTLLast * (decimal)localCurrency.SpotRate;

                                    rtlValue = rtlItem.Value;

                                    decimal rnr = rtlValue - rtlValueRTLLast;

									if (rtlItemChange(rtlItem, rtlValue))
										LogLogic.LogChange(db.TransactionID, rtlItem.RTLItemID, lockInfo.UserID, rtlItem, (i) =>
										{
											i.Value = rtlValue;
										});
								}
								// Adds the value written for this row to its tax year's total; a
								// tax year missing from history throws KeyNotFoundException.
								groupHasValues[rtlItem.TaxYearID] += rtlValue;
							}
						}
					}
					else
					{
						foreach (CalculationItem calculationItem in calculationItemsByGroup)
						{
							// Each calculation item visits its own rows across the history tax
							// years, using the same prior-period lookup, fallback and spot-rate
							// scaling as above.
							foreach (RTLItem rtlItem in EnumerableFilter.FilterHistoryByGroupAndItem(rtlItems, history, group.CalculationGroupID, calculationItem.CalculationItemID))
							{
								RTLItem rtlItemLast = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLastPeriod, group.CalculationGroupID, rtlItem.TaxYearID, rtlItem.CalculationItemID);
								decimal rtlValueLast = rtlItemLast.Value;

								if (rtlItemLast.CreatedByUserID == 0)
								{
									CalculationGroup lastGroup = EnumerableFilter.FilterByCode(calculationGroupsRTLLast, group.GroupCode);
									rtlValueLast = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItemsLastPeriod, lastGroup.CalculationGroupID, rtlItem.TaxYearID, rtlItem.CalculationItemID).Value;
								}

								if (localCurrencyHasChanged)
									rtlValueLast = rtlValueLast * (decimal)localCurrency.SpotRate;

								decimal rtlValue = rtlItem.Value;

								decimal numberDiference = rtlValue - rtlValueLast;

								// As above, the row is logged and updated only when rtlItemChange
								// returns true.
								if (rtlItemChange(rtlItem, rtlValue))
									LogLogic.LogChange(db.TransactionID, rtlItem.RTLItemID, lockInfo.UserID, rtlItem, (i) =>
									{
										i.Value = rtlValue;
									});

                                groupHasValues[rtlItem.TaxYearID] += rtlValue;
                            }
                        }
                    }
                }
				#endregion
			}
			else  //Default taxyears
				{
					#region decimal places

					int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

					#endregion

					TaxPeriod currentTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

                    // This path takes the CalcHeader of this exact period, not the company's
                    // latest, to find the company's RTLOB header.
                    CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
					RTLOBHeader rtlobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
					List<RTLOBItem> rtlobItems = DatabaseSelector.TrackRTLOBItems(db, rtlobHeader.RTLOBHeaderID);

					// Groups come from the company's "Royalty Tax Liability" template rather than
					// from an RTL header.
					CalculationTemplate calculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(
						db, calcHeader.CompanyId, "Royalty Tax Liability");
					var calculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calculationTemplate.CalculationTemplateID);

					List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeader(
						db, rtlobHeader.RTLOBHeaderID);

					RTCHeader rtcHeader = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodID);
					List<RTCItem> rtcItems = FetchHelper.SelectRTCItemsByHeaderGroupAndItemDisplayText(db, rtcHeader.RTCHeaderID, "RTC_J", "Royalty expense");
					// Same royalty expense as the other path: the sum over the period's RTC_J
					// "Royalty expense" items.
					decimal royaltyExpense = rtcItems.Sum(rtci => rtci.CalculationValue);

					List<TaxYear> history = FetchHelper.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(db, rtlobHeader.RTLOBHeaderID);
					// Despite its name, this holds the current period's tax year; it picks the
					// RTL_B row that receives the royalty expense.
					TaxYear lastTaxYearInHistory = DatabaseSelector.SelectTaxYear(db, currentTaxPeriod.TaxYearID);

					foreach (CalculationGroup group in calculationGroups)
					{
						var calculationItemsByGroup = EnumerableFilter.FilterByGroup(calculationItems,
							@group.CalculationGroupID).OrderBy(ci => ci.Sequence);

						// Rows of groups with calculation items are rewritten with their own
						// value, item by item in Sequence order.
						if (calculationItemsByGroup.Any())
						{
							foreach (var calculationItem in calculationItemsByGroup)
							{
								foreach (RTLOBItem rtlobItem in EnumerableFilter.FilterHistoryByGroupAndItem(rtlobItems, history,
									group.CalculationGroupID, calculationItem.CalculationItemID))
								{
									#region calculate value

									decimal lcValue = rtlobItem.Value;

                                    // The write, and its log entry, happen only when
                                    // rtlobItemChange returns true.
                                    if (rtlobItemChange(rtlobItem, lcValue))
										LogLogic.LogChange(db.TransactionID, rtlobItem.RTLOBItemID, lockInfo.UserID, rtlobItem, (i) =>
										{
											i.Value = lcValue;
										});

                                    #endregion
                                }
                            }
						}
						else    //groups without calculation items, except RTL_C and RTL_I
                        {
							// Groups without calculation items are handled row by row, except
							// RTL_C and RTL_I, which are skipped.
							if (group.GroupCode != "RTL_C" && group.GroupCode != "RTL_I")
							{
								foreach (RTLOBItem rtlobItem in EnumerableFilter.FilterHistoryByGroup(rtlobItems, history, group.CalculationGroupID))
								{
									#region calculate value

									decimal lcValue = 0;

									if (group.GroupCode == "RTL_A")
									{
										lcValue = rtlobItem.Value;

										if (rtlobItemChange(rtlobItem, lcValue))
											LogLogic.LogChange(db.TransactionID, rtlobItem.RTLOBItemID, lockInfo.UserID, rtlobItem, (i) =>
											{
												i.Value = lcValue;
											});
										
									}
									else if (group.GroupCode == "RTL_B")
									{
										lcValue = rtlobItem.Value;
                                        
                                        // Example: a royalty expense of 800 stores -800 on the
                                        // current tax year's RTL_B row; earlier years keep their
                                        // own value.
                                        if (rtlobItem.TaxYearID == lastTaxYearInHistory.TaxYearID)
                                        {
                                            lcValue = royaltyExpense * (-1);   //CIS no longer deducts the RTLC
                                        }
                                        if (rtlobItemChange(rtlobItem, lcValue))
											LogLogic.LogChange(db.TransactionID, rtlobItem.RTLOBItemID, lockInfo.UserID, rtlobItem, (i) =>
											{
												i.Value = lcValue;
											});
									}
									else   //RTL_R
									{
										lcValue = rtlobItem.Value;

										if (rtlobItemChange(rtlobItem, lcValue))
											LogLogic.LogChange(db.TransactionID, rtlobItem.RTLOBItemID, lockInfo.UserID, rtlobItem, (i) =>
											{
												i.Value = lcValue;
											});
									}


									#endregion
								}
							}
                        }
					}
				}

			// One save persists the tracked changes of whichever path ran; the two steps after it
			// are called only once it has completed.
			await db.SaveChangesAsync();

			// Runs the comment value-change check for this period with the "RTL" key.
			await CommentsLogic.CheckValueChange(db, taxPeriodID, "RTL");

			// CalculateDisbs is awaited with the same context and lock, so the RTL recalculation
			// is finished before it starts.
			await CalculationLogic.CalculateDisbs(db, taxPeriodID, lockInfo);

			// The leave trace is written only while tracing is on, matching the enter trace at the
			// start.
			if (Tracer.CodeInfo.On)
				Tracer.CodeInfo.TraceLeave(traceLevel: 1);
		}
	}
}
