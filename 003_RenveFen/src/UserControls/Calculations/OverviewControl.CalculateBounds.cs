/*
 * Works out the date span and month count shown for the selected group. It first resets the
 * per-company last-period map, the newest period start and the month count. It then widens
 * `_startDate` and `_endDate` over each company's carbon tax years, provincial tax years, tax
 * return years and data-provider years. Along the way it records the newest period start and each
 * company's latest-ending carbon tax period. It indexes `_companiesPerGroup`, `_taxYears`,
 * `_taxPeriods`, `_provTaxYears`, `_provTaxPeriods` and `_trYears` directly, so these must already
 * hold entries for the group, each of its companies and each year.
 */
using AutoMapper;
using DevExpress.XtraEditors;
using MoreLinq.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenveFen.Controller;
using RenveFen.Controller.Interfaces;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Configuration.Interfaces;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Structure;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Forms;
using RenveFen.UserControls.Forms.Base;
using RenveFen.UserControls.Helpers;
using RenveFen.UserControls.Resources;
using RenveFen.Utilities;
using RenveFen.Utilities.Enumerations;
using Control = System.Windows.Forms.Control;

namespace RenveFen.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, System.Windows.Forms.IMessageFilter
    {
        private void CalculateBounds()
        {
            // The reset comes before the early returns, so with no group or an empty group these
            // stay cleared while `_startDate` and `_endDate` keep whatever values they had before.
            _lastTaxPeriods = new Dictionary<int, TaxPeriod>();
            _newestPeriodDate = null;
            _numberOfMonths = 0;
            //Get selected group
            var selectedGroup = tscGroup.SelectedItem as Group;
            if (selectedGroup == null)
            {
                return;
            }
            //Set min and max dates to appropriate values to initialize
            var companies = _companiesPerGroup[selectedGroup.ID];
            if (companies.Count == 0)
            {
                return;
            }
            // The start begins at the highest date and the end at the minimum, so the first year
            // seen replaces both; if no year is found, `_startDate` stays at MaxValue, which is
            // checked after the loop.
            _startDate = DateTime.MaxValue;
            _endDate = Company.MIN_DATE;
            foreach (var company in companies)
            {
                //Update the bounds - carbon tax
                foreach (var taxYear in _taxYears[company.ID])
                {
                    // Only the date part is compared and kept, so the time of day never moves the
                    // bounds.
                    if (taxYear.StartDate.Date < _startDate)
                    {
                        _startDate = taxYear.StartDate.Date;
                    }
                    if (taxYear.EndDate.Date > _endDate)
                    {
                        _endDate = taxYear.EndDate.Date;
                    }
                    //Find last tax period of each company
                    var tempTaxPeriods = _taxPeriods[taxYear.ID];
                    foreach (var period in tempTaxPeriods)
                    {
                        // A null value means no period has been seen yet for any company in the
                        // group.
                        if (_newestPeriodDate == null)
                        {
                            _newestPeriodDate = period.StartDate;
                        }
                        else if (period.StartDate > _newestPeriodDate.Value)
                        {
                            _newestPeriodDate = period.StartDate;
                        }
                    }
                    if (tempTaxPeriods.Count > 0)
                    {
                        // This is the list's final element, which is non-null because the count
                        // was checked; across a company's tax years, the one with the later end
                        // date is kept.
                        var lastPeriod = tempTaxPeriods.LastOrDefault();
                        if (!_lastTaxPeriods.ContainsKey(company.ID))
                        {
                            _lastTaxPeriods[company.ID] = lastPeriod;
                        }
                        else if (lastPeriod.EndDate > _lastTaxPeriods[company.ID].EndDate)
                        {
                            _lastTaxPeriods[company.ID] = lastPeriod;
                        }
                    }
                }
                //Update the bounds - provincial tax
                foreach (var taxYear in _provTaxYears[company.ID])
                {
                    if (taxYear.StartDate.Date < _startDate)
                    {
                        _startDate = taxYear.StartDate.Date;
                    }
                    if (taxYear.EndDate.Date > _endDate)
                    {
                        _endDate = taxYear.EndDate.Date;
                    }
                    // Provincial periods can move the newest period start, but they never update
                    // `_lastTaxPeriods`.
                    var tempTaxPeriods = _provTaxPeriods[taxYear.ID];
                    foreach (var period in tempTaxPeriods)
                    {
                        if (_newestPeriodDate == null)
                        {
                            _newestPeriodDate = period.StartDate;
                        }
                        else if (period.StartDate > _newestPeriodDate.Value)
                        {
                            _newestPeriodDate = period.StartDate;
                        }
                    }
                }
                //Update the bounds - tax return
                foreach (var taxYear in _trYears[company.ID])
                {
                    if (taxYear.StartDate.Date < _startDate)
                    {
                        _startDate = taxYear.StartDate.Date;
                    }
                    if (taxYear.EndDate.Date > _endDate)
                    {
                        _endDate = taxYear.EndDate.Date;
                    }
                }
                //Update the bounds - carbon X
                var carbonTaxCompany = _dataProviderData?.SelectMany(x => x.Companies).SingleOrDefault(x => x.CarbonXCompanyId == company.ID);
                var carbonTaxPeriods = carbonTaxCompany?.CompanyYears.SelectMany(x => x.Periods).OrderBy(x => x.StartDate).ToList();
                if (carbonTaxPeriods != null && carbonTaxPeriods.Any())
                {
                    // Years are matched on the provider company's own Id, not on the CarbonX id
                    // used above; these bounds keep their time of day, unlike the ones taken with
                    // `.Date` above.
                    var carbonTaxYears = _dataProviderData.SelectMany(x => x.Years).Where(x => x.CompanyId == carbonTaxCompany.Id).ToList();

                    // Min and Max throw on an empty sequence, so a company with periods but no
                    // matching years raises an exception here.
                    var minCarbonYearDate = carbonTaxYears.Min(x => x.StartDate);
                    if (minCarbonYearDate < _startDate)
                    {
                        _startDate = carbonTaxYears.Min(x => x.StartDate);
                    }
                    var maxCarbonYearDate = carbonTaxYears.Max(x => x.EndDate);
                    if (maxCarbonYearDate > _endDate)
                    {
                        _endDate = carbonTaxYears.Max(x => x.EndDate);
                    }
                }
            }
            // A start date still at MaxValue means no year was found in any source for any
            // company.
            if (_startDate == DateTime.MaxValue)
            {
                return;
            }
            //Adjust for month bounds
            var startDate = new DateTime(_startDate.Year, _startDate.Month, 1);
            var endDate = new DateTime(_endDate.Year, _endDate.Month, 1);
            while (startDate <= endDate)
            {
                _numberOfMonths++;
                var month = startDate.Month + 1;
                var year = startDate.Year;
                // December rolls over to January of the next year, because DateTime rejects month
                // 13.
                if (month == 13)
                {
                    month = 1;
                    year++;
                }
                startDate = new DateTime(year, month, 1);
            }
        }
    }
}
