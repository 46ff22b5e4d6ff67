/*
 * Builds XML trees for the tax calculation wizard and for a grid of missing exchange rates. The
 * wizard method runs a set of queries before its loop and then, for each company the user can
 * access, filters that data by company, tax year and tax period. The result is a nested XmlList
 * rooted at "tc": the user's groups, then each company with its templates, first journal, own
 * groups, and tax years holding their periods and current calculation. The exchange-rate method
 * returns an empty grid when no dates are missing; otherwise it returns number formats together
 * with the grid rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        public static async Task<XmlList> CreateTaxCalcWizardXml(IRenveFenDbContext db, int currentUserId)
        {
            var groups = await db.SelectGroupsAccessibleByUser(currentUserId);
            var companies = await db.SelectCompaniesAccessibleByUser(currentUserId);
            var calculationTemplates = db.SelectAllCalculationTemplates();
            // ToList materialises the tax years so that filtering them again for each company
            // enumerates the list rather than running the query again.
            var taxYears = db.SelectAllTaxYears().ToList();
            var taxPeriods = db.SelectAllTaxPeriods();
            var currentCalculations = await db.SelectAllCTCCalcHeaders();
            var calculationStates = db.SelectAllCalculationStates();

            var groupsXml = new XmlList("gl");

            foreach (var data in groups.Select(group => new Group().CopyFrom(group)))
            {
                groupsXml.Add(data);
            }

            var companiesXml = new XmlList("col");

            foreach (var company in companies)
            {
                var calcTemplatesXml = new XmlList("ctl");

                foreach (var data in calculationTemplates.FilterByCompany(company.CompanyID).Select(calcTemplate =>
                             new CalculationTemplate().CopyFrom(calcTemplate)))
                {
                    calcTemplatesXml.Add(data);
                }

                var companyJournalXml = new XmlList("cjl");

                // Only the first journal is used. When none exists, the "cjl" list is still
                // attached but left empty.
                var companyJournal = db.SelectCompanyJournalFirstByCompany(company.CompanyID);
                if (companyJournal != null)
                {
                    var cJournal = new CompanyJournal().CopyFrom(companyJournal);
                    companyJournalXml.Add(cJournal);
                }

                var companyGroups = new XmlList("gl");

                // Unlike the accessible groups fetched before the loop, these groups are queried
                // once for each company.
                foreach (var group in await db.SelectGroupsByCompany(company.CompanyID))
                {
                    var companyGroup = new Group().CopyFrom(group);
                    companyGroups.Add(companyGroup);
                }

                var taxYearsXml = new XmlList("tyl");

                // Display-only tax years are left out, and the rest are ordered newest first by
                // EndDate, as the periods inside them are.
                foreach (var taxYear in taxYears.FilterByCompany(company.CompanyID)
                             .Where(ty => !ty.DisplayOnly).OrderByDescending(ty => ty.EndDate))
                {
                    var taxPeriodsXml = new XmlList("tpl");

                    foreach (var taxPeriod in taxPeriods.FilterByTaxYear(taxYear.TaxYearID)
                                 .OrderByDescending(tp => tp.EndDate))
                    {
                        var currentCalc = currentCalculations.FilterByTaxPeriod(taxPeriod.TaxPeriodID);
                        // The state is looked up through the calculation's CalculationStateId so
                        // that its readable StateName can be set on the node before CopyFrom fills
                        // in the header fields.
                        var calcState = calculationStates.FilterItem(currentCalc.CalculationStateId);

                        var ccCur = new CurrentCalculation { StateName = calcState.StateName };
                        var currentCalculationXml = new XmlList("ccl") { ccCur.CopyFrom(currentCalc) };

                        var tp = new TaxPeriod().CopyFrom(taxPeriod);
                        tp.Children.Add(currentCalculationXml);

                        taxPeriodsXml.Add(tp);
                    }

                    var ty = new TaxYear().CopyFrom(taxYear);
                    ty.Children.Add(taxPeriodsXml);

                    taxYearsXml.Add(ty);
                }

                // Missing dates are written back onto the fetched company object itself, so the
                // copy made below gets Company.MIN_DATE and DateTime.MaxValue in place of nulls.
                if (!company.AcquisitionDate.HasValue)
                {
                    company.AcquisitionDate = Company.MIN_DATE;
                }

                if (!company.DisposalDate.HasValue)
                {
                    company.DisposalDate = DateTime.MaxValue;
                }

                var renveFenCompany = new Company().CopyFrom(company);
                // The children are added in this order: templates, journal, groups, tax years.
                renveFenCompany.Children.Add(calcTemplatesXml);
                renveFenCompany.Children.Add(companyJournalXml);
                renveFenCompany.Children.Add(companyGroups);
                renveFenCompany.Children.Add(taxYearsXml);

                companiesXml.Add(renveFenCompany);
            }

            var result = new XmlList("tc") { groupsXml, companiesXml };

            return result;
        }

        /// <summary>
        ///     Creates a grid that lists all the currency exchange rates that are missing for the specified tax
        ///     period
        /// </summary>
        public static async Task<GridResult> CreateTaxPeriodMissingExchangeRateXml(IRenveFenDbContext db, int taxPeriodId,
            int? reportingCurrencyId)
        {
            // All three lists of missing dates are returned through out parameters in one pass.
            GetMissingTaxPeriodExchangeDates(db, taxPeriodId, reportingCurrencyId, out var missingTaxPeriodDates,
                out var missingOrgDates, out var missingOrgDates2);

            // If neither the tax-period list nor the first organisation list has entries, a grid
            // with null formats and null data is returned without building any formats.
            if (missingTaxPeriodDates.Count == 0 && missingOrgDates.Count == 0)
            {
                return new GridResult(null, null);
            }

            // The three formats are awaited one after another and grouped under the
            // "CT_Missing_Rates" type for the grid to use.
            var formats = new CalcType
            {
                Value = "CT_Missing_Rates",
                NumberFormat = await CreateNumberFormat(db),
                PercentageFormat = await CreatePercentageFormat(db),
                ExchangeRateFormat = await CreateExchangeRateFormat(db)
            };

            var formatsXml = new XmlList("d") { formats };

            // All three lists are passed on, including the second organisation list, which the
            // empty check above does not look at.
            var gridData = await CreateMissingExchangeRateXml(db, missingTaxPeriodDates, missingOrgDates,
                missingOrgDates2);

            var result = new GridResult(formatsXml, gridData);

            return result;
        }
    }
}
