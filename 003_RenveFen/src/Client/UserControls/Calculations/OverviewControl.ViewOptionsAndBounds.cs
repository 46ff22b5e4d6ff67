/*
 * Builds the view-option checklist and group drop-down of the calculations overview, and works out
 * the date span the selected group covers. PopulateGroupsDevX refills the group list and then
 * calls PrepViewOptions. PrepViewOptions turns the display-mode string into check states, adds the
 * items the user's roles allow, and hands them to UpdateViewOptionsBox to sync the bar editor's
 * shown value. CalculateBounds reads the selected group from that same drop-down and walks its
 * companies' tax, provisional tax, tax return and carbon tax years to set the date bounds, the
 * newest period start, the last tax period per company and the month count. Each of the four
 * control methods uses the same tracing pattern: enter and leave are logged only when
 * OverviewControlTracer.ShouldTrace allows it, and an exception is logged with the leave call and
 * rethrown.
 */
using System.Linq;

namespace RenveFen.Client.UserControls.Calculations
{
	public partial class OverviewControl : RenveFen.Client.UserControls.Base.RefreshControl, System.Windows.Forms.IMessageFilter
	{
		private void PrepViewOptions()
		{
			// The start timestamp is taken only when entry is traced, so if ShouldTrace allows the
			// leave call but not the enter call, the leave is logged with a start time of 0.
			var traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			long traceStartTime = default(long);
			if (OverviewControlTracer.ShouldTrace("PrepViewOptions()", traceParams, null, null))
			{
				OverviewControlTracer.TraceEnter("PrepViewOptions()", traceParams, null, null);
				traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				this.UserViewOptionsCheckList.Items.Clear();
				// There are four slots, one per option in the order Accural, Provisional, Tax
				// Return, Carbon Tax. New CheckState entries default to Unchecked, so any option
				// not named in the display mode stays unticked.
				System.Windows.Forms.CheckState[] items = new System.Windows.Forms.CheckState[4];
				// An empty display mode is written back to the field as "A", so later calls see
				// "A" too. A null field would throw here.
				if (this._displayMode.Length == 0)
				{
					this._displayMode = "A";
				}
				if (this._displayMode == "A")
				{
					items[0] = System.Windows.Forms.CheckState.Checked;
					items[1] = System.Windows.Forms.CheckState.Checked;
					items[2] = System.Windows.Forms.CheckState.Checked;
					items[3] = System.Windows.Forms.CheckState.Checked;
				}
				else
				{
					// Tokens are split on ';' and matched exactly, and unknown or repeated tokens
					// are ignored. For "C;G", slots 0 and 3 are ticked and slots 1 and 2 stay
					// unchecked.
					foreach (string viewOption in this._displayMode.Split(';'))
					{
						if (viewOption == "C")
						{
							items[0] = System.Windows.Forms.CheckState.Checked;
						}
						if (viewOption == "P")
						{
							items[1] = System.Windows.Forms.CheckState.Checked;
						}
						if (viewOption == "T")
						{
							items[2] = System.Windows.Forms.CheckState.Checked;
						}
						if (viewOption == "G")
						{
							items[3] = System.Windows.Forms.CheckState.Checked;
						}
					}
				}
				// Items are added only for the roles held. A user with only "CarbonX User" sees
				// "Carbon Tax" as the sole item, and a user with neither role gets an empty list.
				// The computed states of hidden options are simply dropped.
				if (System.Linq.Enumerable.Contains(Program.Roles, "RenveFen User"))
				{
					this.UserViewOptionsCheckList.Items.Add("Accural", items[0]);
					this.UserViewOptionsCheckList.Items.Add("Provisional", items[1]);
					this.UserViewOptionsCheckList.Items.Add("Tax Return", items[2]);
				}
				if (System.Linq.Enumerable.Contains(Program.Roles, "CarbonX User"))
				{
					this.UserViewOptionsCheckList.Items.Add("Carbon Tax", items[3]);
				}
				// This runs after the items are filled, so the bar item's displayed value reflects
				// the check states just set.
				this.UpdateViewOptionsBox(this.UserViewOptionsCheckList, this.FilterCalculationTypeOptions);
			}
			catch (System.Exception ex)
			{
				{
					string[] exceptionNames = new string[] { "$exception" };
					object[] exceptionValues = new object[] { ex };
					traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
					if (OverviewControlTracer.ShouldTrace("PrepViewOptions()", traceParams, exceptionNames, exceptionValues))
						OverviewControlTracer.TraceLeave("PrepViewOptions()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				// `throw;` rethrows the original exception with its stack intact, after the
				// failure has been traced.
				throw;
			}
			traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			if (OverviewControlTracer.ShouldTrace("PrepViewOptions()", traceParams, null, null))
				OverviewControlTracer.TraceLeave("PrepViewOptions()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}
		/// <summary>
		/// Copies the checked items of the repository editor into the bar item's EditValue, so the
		/// closed editor shows the same selection as the list. It has to run again whenever the
		/// items or their check states change.
		/// </summary>
		private void UpdateViewOptionsBox(DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit1, DevExpress.XtraBars.BarEditItem barEditItem1)
		{
			var traceArgNames = new string[] { nameof (repositoryItemCheckedComboBoxEdit1), nameof (barEditItem1) };
			var traceArgValues = new object[] { repositoryItemCheckedComboBoxEdit1, barEditItem1 };
			var traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			long traceStartTime = default(long);
			if (OverviewControlTracer.ShouldTrace("UpdateViewOptionsBox(RepositoryItemCheckedComboBoxEdit, BarEditItem)", traceParams, traceArgNames, traceArgValues))
			{
				OverviewControlTracer.TraceEnter("UpdateViewOptionsBox(RepositoryItemCheckedComboBoxEdit, BarEditItem)", traceParams, traceArgNames, traceArgValues);
				traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				barEditItem1.EditValue = repositoryItemCheckedComboBoxEdit1.GetCheckedItems();
			}
			catch (System.Exception ex)
			{
				{
					string[] exceptionNames = new string[] { "$exception" };
					object[] exceptionValues = new object[] { ex };
					traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
					if (OverviewControlTracer.ShouldTrace("UpdateViewOptionsBox(RepositoryItemCheckedComboBoxEdit, BarEditItem)", traceParams, exceptionNames, exceptionValues))
						OverviewControlTracer.TraceLeave("UpdateViewOptionsBox(RepositoryItemCheckedComboBoxEdit, BarEditItem)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			if (OverviewControlTracer.ShouldTrace("UpdateViewOptionsBox(RepositoryItemCheckedComboBoxEdit, BarEditItem)", traceParams, null, null))
				OverviewControlTracer.TraceLeave("UpdateViewOptionsBox(RepositoryItemCheckedComboBoxEdit, BarEditItem)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}
		/// <summary>
		/// Rebuilds the group drop-down with the fixed groups first and the loaded groups after
		/// them ordered by name. It then selects the entry at selectedIndex in that combined order
		/// and rebuilds the view options.
		/// </summary>
		private void PopulateGroupsDevX(int selectedIndex)
		{
			var traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			var traceArgNames = new string[] { nameof (selectedIndex) };
			var traceArgValues = new object[] { selectedIndex };
			long traceStartTime = default(long);
			if (OverviewControlTracer.ShouldTrace("PopulateGroupsDevX(Int32)", traceParams, traceArgNames, traceArgValues))
			{
				OverviewControlTracer.TraceEnter("PopulateGroupsDevX(Int32)", traceParams, traceArgNames, traceArgValues);
				traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// BeginUpdate, paired with EndUpdate in the finally block, keeps the editor from
				// redrawing during the rebuild and releases the lock even if a step throws.
				this.FilterGroupDropDown.BeginUpdate();
				try
				{
					var comboBox = this.FilterGroupDropDown.Edit as DevExpress.XtraEditors.Repository.RepositoryItemComboBox;
					// Sorting is switched off so the editor keeps the fixed groups ahead of the
					// name-ordered loaded groups instead of re-sorting the combined list.
					comboBox.Sorted = false;
					comboBox.Items.Clear();
					var sortedGroups = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(this._loadedGroups, g => g.Name));
					comboBox.Items.AddRange(this._renveFenFixedGroups);
					comboBox.Items.AddRange(sortedGroups);
					// The index counts the fixed groups first. With two fixed groups, for example,
					// index 2 selects the alphabetically first loaded group.
					RenveFen.Client.Helpers.DevXControlHelper.ComboBoxHelper.SetSelectedIndex(this.FilterGroupDropDown, selectedIndex);
					this.PrepViewOptions();
				}
				finally
				{
					this.FilterGroupDropDown.EndUpdate();
				}
			}
			catch (System.Exception ex)
			{
				{
					string[] exceptionNames = new string[] { "$exception" };
					object[] exceptionValues = new object[] { ex };
					traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
					if (OverviewControlTracer.ShouldTrace("PopulateGroupsDevX(Int32)", traceParams, exceptionNames, exceptionValues))
						OverviewControlTracer.TraceLeave("PopulateGroupsDevX(Int32)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			if (OverviewControlTracer.ShouldTrace("PopulateGroupsDevX(Int32)", traceParams, null, null))
				OverviewControlTracer.TraceLeave("PopulateGroupsDevX(Int32)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}
		/// <summary>
		/// Derives the overview's date range for the selected group. _lastTaxPeriods,
		/// _newestPeriodDate and _numberOfMonths are reset on every call. _startDate and _endDate
		/// are set only when the selected group has companies; otherwise they keep the values from
		/// an earlier call.
		/// </summary>
		private void CalculateBounds()
		{
			var traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			long traceStartTime = default(long);
			if (OverviewControlTracer.ShouldTrace("CalculateBounds()", traceParams, null, null))
			{
				OverviewControlTracer.TraceEnter("CalculateBounds()", traceParams, null, null);
				traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				this._lastTaxPeriods = new System.Collections.Generic.Dictionary<int, RenveFen.Data.TaxPeriod>();
				this._newestPeriodDate = null;
				this._numberOfMonths = 0;
				// When the drop-down value is not a Group, the method ends with the reset values
				// and zero months.
				if (this.FilterGroupDropDown.EditValue is RenveFen.Data.Group selectedGroup)
				{
					// Every company ID in the group must have entries in _taxYears, _provTaxYears
					// and _trYears, and every year ID in _taxPeriods or _provTaxPeriods, or the
					// dictionary lookups throw.
					System.Collections.Generic.List<RenveFen.Data.Company> selectedGroupCompanies = this._companiesPerGroup[selectedGroup.ID];
					if (selectedGroupCompanies.Count > 0)
					{
						// Starting each bound at the opposite extreme lets the first year found
						// replace both. If no year is found, the start stays at MaxValue and the
						// month count below is skipped, leaving zero.
						this._startDate = System.DateTime.MaxValue;
						this._endDate = RenveFen.Data.Company.MIN_DATE;
						System.Collections.Generic.List<RenveFen.Data.Company>.Enumerator companyEnumerator = selectedGroupCompanies.GetEnumerator();
						try
						{
							while (companyEnumerator.MoveNext())
							{
								// Per-company state for the lambdas below (IsLinkedCarbonTaxCompany and IsCarbonTaxCompanyYear) lives in
								// these scope objects, so a fresh pair is built each pass and
								// earlier closures keep their own company.
								OverviewControl.CompanyBoundsScope companyScope = new OverviewControl.CompanyBoundsScope();
								companyScope.owner = this;
								companyScope.company = companyEnumerator.Current;
								OverviewControl.CarbonTaxBoundsScope carbonScope = new OverviewControl.CarbonTaxBoundsScope();
								carbonScope.companyScope = companyScope;
								foreach (RenveFen.Data.TaxYear taxYear in this._taxYears[carbonScope.companyScope.company.ID])
								{
									// Bounds use the date part only, so a year starting 2023-04-01
									// 14:00 widens the start to 2023-04-01.
									if (taxYear.StartDate.Date < this._startDate)
									{
										this._startDate = taxYear.StartDate.Date;
									}
									if (taxYear.EndDate.Date > this._endDate)
									{
										this._endDate = taxYear.EndDate.Date;
									}
									var taxPeriods = this._taxPeriods[taxYear.ID];
									foreach (RenveFen.Data.TaxPeriod taxPeriod in taxPeriods)
									{
										// Tracks the newest start across all tax and provisional
										// periods of all companies in the group, not per company.
										if (!this._newestPeriodDate.HasValue)
										{
											this._newestPeriodDate = taxPeriod.StartDate;
										}
										else if (taxPeriod.StartDate > this._newestPeriodDate.Value)
										{
											this._newestPeriodDate = taxPeriod.StartDate;
										}
									}
									if (taxPeriods.Count > 0)
									{
										// LastOrDefault takes the last period in list order, not
										// the latest by date. Across a company's tax years, only
										// the period with the latest EndDate is kept, so the
										// dictionary ends with one entry per company that has any
										// tax periods.
										var currentTaxPeriod = System.Linq.Enumerable.LastOrDefault(taxPeriods);
										if (!this._lastTaxPeriods.ContainsKey(carbonScope.companyScope.company.ID))
										{
											this._lastTaxPeriods[carbonScope.companyScope.company.ID] = currentTaxPeriod;
										}
										else if (currentTaxPeriod.EndDate > this._lastTaxPeriods[carbonScope.companyScope.company.ID].EndDate)
										{
											this._lastTaxPeriods[carbonScope.companyScope.company.ID] = currentTaxPeriod;
										}
									}
								}
								// Provisional tax years widen the bounds and feed the newest
								// period start, but they do not touch _lastTaxPeriods.
								foreach (RenveFen.Data.ProvTaxYear provTaxYear in this._provTaxYears[carbonScope.companyScope.company.ID])
								{
									if (provTaxYear.StartDate.Date < this._startDate)
									{
										this._startDate = provTaxYear.StartDate.Date;
									}
									if (provTaxYear.EndDate.Date > this._endDate)
									{
										this._endDate = provTaxYear.EndDate.Date;
									}
									var provTaxPeriods = this._provTaxPeriods[provTaxYear.ID];
									foreach (RenveFen.Data.ProvTaxPeriod taxPeriod in provTaxPeriods)
									{
										if (!this._newestPeriodDate.HasValue)
										{
											this._newestPeriodDate = taxPeriod.StartDate;
										}
										else if (taxPeriod.StartDate > this._newestPeriodDate.Value)
										{
											this._newestPeriodDate = taxPeriod.StartDate;
										}
									}
								}
								// Tax return years only widen the bounds.
								foreach (RenveFen.Data.TRYear trYear in this._trYears[carbonScope.companyScope.company.ID])
								{
									if (trYear.StartDate.Date < this._startDate)
									{
										this._startDate = trYear.StartDate.Date;
									}
									if (trYear.EndDate.Date > this._endDate)
									{
										this._endDate = trYear.EndDate.Date;
									}
								}
								// The carbon tax company is the one, across all provider entries,
								// whose AssociatedDataBaseName equals this company's DbName.
								// SingleOrDefault yields null when nothing matches and throws if
								// more than one matches. A null _dataProviderData also leaves it
								// null, so the carbon step is skipped.
								carbonScope.carbonTaxCompany = this._dataProviderData?.SelectMany(x => x.Companies).SingleOrDefault(carbonScope.companyScope.IsLinkedCarbonTaxCompany);
								var periodList = carbonScope.carbonTaxCompany?.CompanyYears.SelectMany(x => x.Periods)?.OrderBy(x => x.StartDate).ToList();
								// The periods only gate this step: a linked company with no
								// periods adds nothing to the bounds, even if it has years.
								if (periodList != null && periodList.Any<RenveFen.Data.DTO.CarbonX.PeriodDto>())
								{
									// Carbon tax years are compared with their stored times, not
									// truncated to .Date like the other years.
									var carbonTaxYears = this._dataProviderData.SelectMany(x => x.Years).Where(carbonScope.IsCarbonTaxCompanyYear).ToList();
									if (carbonTaxYears.Count > 0)
									{
										if (carbonTaxYears.Min(x => x.StartDate) < this._startDate)
										{
											this._startDate = carbonTaxYears.Min(x => x.StartDate);
										}
									}
									if (carbonTaxYears.Count > 0)
									{
										if (carbonTaxYears.Max(x => x.EndDate) > this._endDate)
										{
											this._endDate = carbonTaxYears.Max(x => x.EndDate);
										}
									}
								}
							}
						}
						finally
						{
							companyEnumerator.Dispose();
						}
						// Counts calendar months inclusively from the start month to the end
						// month. For a start of 2023-11-15 and an end of 2024-02-10, the iterator
						// visits 2023-11-01, 2023-12-01, 2024-01-01 and 2024-02-01, giving 4.
						if (this._startDate != System.DateTime.MaxValue)
						{
							var periodIterator = new System.DateTime(this._startDate.Year, this._startDate.Month, 1);
							var endDate = new System.DateTime(this._endDate.Year, this._endDate.Month, 1);
							while (periodIterator <= endDate)
							{
								this._numberOfMonths++;
								int month = periodIterator.Month + 1;
								int year = periodIterator.Year;
								// Month 13 wraps to January of the next year, because the DateTime
								// constructor rejects month 13.
								if (month == 13)
								{
									month = 1;
									year++;
								}
								periodIterator = new System.DateTime(year, month, 1);
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				{
					string[] exceptionNames = new string[] { "$exception" };
					object[] exceptionValues = new object[] { ex };
					traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
					if (OverviewControlTracer.ShouldTrace("CalculateBounds()", traceParams, exceptionNames, exceptionValues))
						OverviewControlTracer.TraceLeave("CalculateBounds()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			traceParams = new[] { System.Tuple.Create("traceLevel", "2") };
			if (OverviewControlTracer.ShouldTrace("CalculateBounds()", traceParams, null, null))
				OverviewControlTracer.TraceLeave("CalculateBounds()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}

		// Per-company state of the CalculateBounds lambdas: the company and the carbon tax company matched to it.
		private sealed class CompanyBoundsScope
		{
			public OverviewControl owner;
			public RenveFen.Data.Company company;

			// The carbon tax company linked to this company (as in OverviewControl.PopulateGrid's carbon tax check).
			public bool IsLinkedCarbonTaxCompany(RenveFen.Data.DTO.CarbonX.CompanyDto carbonCompany) => carbonCompany is { AssociatedCompanyId: not null, AssociatedDataBaseName: not null } && carbonCompany.AssociatedDataBaseName == company.DbName;
		}

		/// <summary>
		/// Holds the matched carbon tax company next to the company scope so IsCarbonTaxCompanyYear
		/// can read it. carbonTaxCompany must be assigned before that filter runs, since the filter
		/// dereferences it.
		/// </summary>
		private sealed class CarbonTaxBoundsScope
		{
			public CompanyBoundsScope companyScope;
			public RenveFen.Data.DTO.CarbonX.CompanyDto carbonTaxCompany;

			// The carbon tax years the matched company has a year of.
			public bool IsCarbonTaxCompanyYear(RenveFen.Data.DTO.CarbonX.YearDto year) => carbonTaxCompany.CompanyYears.Any(x => x.YearId == year.Id);
		}
	}
}
