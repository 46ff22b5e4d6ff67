/*
 * Holds the state of a tax calculation wizard: groups, companies with their tax years and periods,
 * the chosen period, the calculation state and a first-calculation flag. Each property accessor
 * and query method runs inside a trace call on the shared logger, which records any exception
 * before rethrowing it. Callers set Companies and GroupsDto first, because the query methods read
 * them directly. GetAlltheTaxYear is the base for the two tax year queries, which sort a company's
 * years by StartDate.
 */
using NJsonSchema.Annotations;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data;

public class TaxCalcWizardDto
{
    /// <summary>
    /// Static, so every instance traces through one logger. Each member calls Enter on it, records
    /// a caught exception with Exception and rethrows with a bare throw, which keeps the original
    /// stack trace.
    /// </summary>
    private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TaxCalcWizardDto));
    /// <summary>
    /// A company together with its templates, groups and tax years. The tax year methods below find
    /// a company by CompanyId and read its TaxYears list.
    /// </summary>
    public class CompanyDto
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public DateTime AcquisitionDate { get; set; }
        public DateTime DisposalDate { get; set; }
        public List<CalculationTemplateDto> CalculationTemplates { get; set; }
        public List<Group> CompanyGroups { get; set; }
        public List<TaxYearDto> TaxYears { get; set; }

        /// <summary>
        /// Lets the object show as its name wherever it is turned into a string; the result is null
        /// until CompanyName is set.
        /// </summary>
        public override string ToString()
        {
            return CompanyName;
        }
    }

    /// <summary>
    /// The Hidden flag is only carried here; nothing in this class filters templates on it.
    /// </summary>
    public class CalculationTemplateDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Hidden { get; set; }
    }

    /// <summary>
    /// StartDate is the sort key for the latest-year queries, and EndDate is matched against period
    /// end dates in GetLatestCompleteTaxYear.
    /// </summary>
    public class TaxYearDto
    {
        public int YearId { get; set; }
        public decimal TaxRate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Description { get; set; }

        public List<TaxPeriodDto> TaxPeriods { get; set; }
    }

    /// <summary>
    /// StartDate and EndDate give the month count that GetLatestCompleteTaxYear sums over a year's
    /// periods.
    /// </summary>
    public class TaxPeriodDto
    {
        public int PeriodId { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal GoldminingTaxRate { get; set; }
        public decimal TaxRate { get; set; }
        public List<CurrentCalculationDto> Calculations { get; set; }
    }

    /// <summary>
    /// The three lock flags are stored separately, and this class never combines or checks them.
    /// </summary>
    public class CurrentCalculationDto
    {
        public int CalculationId { get; set; }
        public int StateId { get; set; }
        public string StateName { get; set; }
        public int TaxPeriodId { get; set; }
        public bool LockedByState { get; set; }
        public bool LockedBySecurity { get; set; }
        public bool LockedAsDesignatedEntity { get; set; }
    }

    /// <summary>
    /// This nested type hides RenveFen.Data.Group inside this class, so members that mean the outer
    /// type name it in full, as GroupsDto does.
    /// </summary>
    public class Group : Data.Group
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// Shows the group as its name, or as null when GroupName is unset.
        /// </summary>
        public override string ToString()
        {
            return GroupName;
        }
    }

    /// <summary>
    /// Typed as the outer group list, so it can hold nested Group objects as well as plain base
    /// ones.
    /// </summary>
    public List<RenveFen.Data.Group> GroupsDto
    {
        get
        {
            // The getter only returns the field, and the trace wrapper is the same in every
            // accessor below.
            var method = log.Enter().Level(4);
            try
            {
                return _groups;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            // Stores the caller's list reference as given, so later changes the caller makes to
            // that list show through here.
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _groups = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    public List<CompanyDto> Companies
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _companies;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _companies = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    public TaxPeriodDto Period
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _period;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _period = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    public CurrentCalculationDto CalculationState
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _calculationState;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _calculationState = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    public List<TaxPeriodDto> ListOfPeriodDto
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _listOfPeriodDto;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _listOfPeriodDto = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Holds TaxPeriod objects, a type apart from the TaxPeriodDto items in ListOfPeriodDto; the
    /// two lists are set independently and nothing here keeps them in step.
    /// </summary>
    public List<TaxPeriod> ListOfPeriod
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _listOfPeriod;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _listOfPeriod = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    public List<CompanyGroups> CompanyGroups
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _companiesGroup;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _companiesGroup = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Only stored and returned, since no method in this class reads it.
    /// </summary>
    public bool IsFirstCalcForCompany
    {
        get
        {
            var method = log.Enter().Level(4);
            try
            {
                return _isFirstCalcForCompany;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
        set
        {
            var method = log.Enter().Level(4).Parameters(value);
            try
            {
                _isFirstCalcForCompany = value;
            }
            catch (Exception ex)
            {
                method.Exception(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// These start as null or false until their setters run, and GetAllCompanies, GetAllGroups and
    /// the company queries throw while Companies or GroupsDto is still null.
    /// </summary>
    private List<RenveFen.Data.Group> _groups;
    private List<CompanyDto> _companies;
    private TaxPeriodDto _period;
    private CurrentCalculationDto _calculationState;
    private List<TaxPeriodDto> _listOfPeriodDto;
    private List<TaxPeriod> _listOfPeriod;
    private List<CompanyGroups> _companiesGroup;
    private bool _isFirstCalcForCompany;

    public List<CompanyDto> GetAllCompanies()
    {
        var method = log.Enter().Level(4);
        try
        {
            // ToList returns a new list, so callers can add or remove items without changing
            // Companies, but the CompanyDto objects themselves are shared.
            return Companies.ToList();
        }
        catch (Exception ex)
        {
            method.Exception(ex);
            throw;
        }
    }

    public List<RenveFen.Data.Group> GetAllGroups()
    {
        var method = log.Enter().Level(4);
        try
        {
            // Like GetAllCompanies, this copies the list but not the groups in it.
            return GroupsDto.ToList();
        }
        catch (Exception ex)
        {
            method.Exception(ex);
            throw;
        }
    }

    public CompanyDto GetCompanyDetails(int companyId)
    {
        var method = log.Enter().Level(4).Parameters(companyId);
        try
        {
            // Returns null for an unknown id, and with duplicate ids the first company in list
            // order wins.
            var company = Companies.FirstOrDefault(x => x.CompanyId == companyId);
            return company;
        }
        catch (Exception ex)
        {
            method.Exception(ex);
            throw;
        }
    }

    public List<TaxYearDto> GetAlltheTaxYear(int companyId)
    {
        var method = log.Enter().Level(4).Parameters(companyId);
        try
        {
            // Unlike GetCompanyDetails, First throws InvalidOperationException when no company has
            // the id, and the ToList below throws ArgumentNullException if TaxYears is null.
            var taxYears = Companies.First(x => x.CompanyId == companyId).TaxYears;

            return taxYears.ToList();
        }
        catch (Exception ex)
        {
            method.Exception(ex);
            throw;
        }
    }

    public TaxYearDto GetLastTaxyearforcompany(int companyId)
    {
        var method = log.Enter().Level(4).Parameters(companyId);
        try
        {
            // Takes the year with the latest StartDate and throws InvalidOperationException when
            // the company has none; the sort is stable, so among equal start dates the earliest in
            // list order wins.
            var taxYear = GetAlltheTaxYear(companyId).OrderByDescending(x => x.StartDate).First();

            return taxYear;
        }
        catch (Exception ex)
        {
            method.Exception(ex);
            throw;
        }
    }

    public TaxYearDto GetLatestCompleteTaxYear(int companyId)
    {
        var method = log.Enter().Level(4).Parameters(companyId);
        try
        {
            TaxPeriodDto lastPeriod = null;
            // Sorted newest first, so taxYears[i + 1] is the year before taxYears[i].
            var taxYears = GetAlltheTaxYear(companyId).OrderByDescending(x => x.StartDate).ToList();

            // Every path in the body returns, so only the two newest years are ever compared.
            for (var i = 0; i < taxYears.Count - 1; i++) //Last year cannot be completed
            {
                var currentYear = taxYears[i];
                var nextYear = taxYears[i + 1];
                // Counts calendar months inclusively as year difference times 12 plus month
                // difference plus one, ignoring days. For example 2019-07-01 to 2020-06-30 gives
                // 12 + 6 - 7 + 1 = 12, and 15 Jan to 10 Feb counts 2. The counts of all the
                // earlier year's periods are added.
                var monthsInNextYear = nextYear.TaxPeriods.Sum(tp => (tp.EndDate.Year - tp.StartDate.Year) * 12 + tp.EndDate.Month - tp.StartDate.Month + 1);
                if (nextYear != null)
                    lastPeriod = nextYear.TaxPeriods.FirstOrDefault(tp => tp.EndDate == currentYear.EndDate);
                // If the earlier year's periods add up to 12 months, or none of them ends with the
                // newer year, the newer year is returned; otherwise the earlier one is. For
                // example, a 2020 year whose periods total 12 months makes a following 2021 year
                // the result.
                if (monthsInNextYear == 12 || lastPeriod == null)
                {
                    return currentYear;
                }
                return nextYear;
            }

            // Reached only with fewer than two years, giving the single year or null when there
            // are none.
            return taxYears.FirstOrDefault();
        }
        catch (Exception ex)
        {
            method.Exception(ex);
            throw;
        }
    }
}
