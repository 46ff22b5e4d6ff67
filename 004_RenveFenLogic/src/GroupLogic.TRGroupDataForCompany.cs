/*
 * Assembles per-company group data for tax-return screens and turns a company's groups into
 * compact XML. The two GetTR...GroupDataForCompany methods follow the same pattern. Each builds a
 * result seeded with the company and loads its groups. Each then picks the last TRYear in a date
 * window, or a new TRYear when none match, and fills further lists keyed on that year. The TRCTC
 * variant also resolves an approved accrual calculation, its tax period, CIC rates and two
 * exchange rates, while the TRRTC variant keys its lists on a TRRTC header. Every method traces
 * entry and exit and rethrows any exception after logging it.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Group = RenveFen.Framework.Model.Entities.Group;
using Company = RenveFen.Framework.Model.Entities.Company;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;


namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        // Trace levels handed to Logger.TraceEnter/TraceLeave by the methods below.
        private static readonly Tuple<string, string>[] levelOne = { Tuple.Create("traceLevel", "1") };
        /// <summary>
        /// The data-set methods trace at level two; the XML list method traces at level one.
        /// </summary>
        private static readonly Tuple<string, string>[] levelTwo = { Tuple.Create("traceLevel", "2") };
        #region Methods

        #region Public Methods

        /// <summary>
        /// Gets the TRCTC group data for a company.
        /// </summary>
        /// <param name="db">IRenveFenDbContext - The database.</param>
        /// <param name="company">Company - the company.</param>
        /// <param name="trYearID">int - The TRYear identifier.</param>
        /// <param name="reportingCurrencyID">int - The reporting currency identifier.</param>
        /// <returns>CompanyGroupTRCTCData - Returns instance of CompanyGroupTRCTCData.</returns>
        public static async Task<CompanyGroupTRCTCData> GetTRCTCGroupDataForCompany(IRenveFenDbContext db, Company company, int trYearID, int reportingCurrencyID)
        {
            Logger.TraceEnter(levelTwo, new object[] { db, company, trYearID, reportingCurrencyID });

            // Declared outside the try so the catch block can log whatever part of the result was
            // filled before the failure.
            CompanyGroupTRCTCData result = null;
            try
            {
                result = new CompanyGroupTRCTCData() { Company = company };

                result.Groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);

                result.IsDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, company.CompanyID);

                // Checks to see if the TRYear was created after a version of RenveFen
                result.CalcCreatedAfter142 = VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, trYearID, 142);
                // Both version checks use the requested trYearID, not the TRYear chosen below, so
                // they describe that year even if the group lookup returns a different record.
                result.CalcCreatedAfter180 = VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, trYearID, 180);

                var trYear = DatabaseSelector.SelectTRYear(db, trYearID);
                // The requested year only supplies the date window; the TR years inside that
                // window are then looked up for this company.
                var trYearsForGroup = await FetchHelper.SelectTRYearsForGroupByCompanyAndDateRange(db, company.CompanyID, trYear.StartDate, trYear.EndDate);
                // The last entry in the returned list wins; with no matches a new TRYear is used,
                // so the lookups below read its properties instead of failing on null.
                result.TRYear = trYearsForGroup.LastOrDefault() ?? new TRYear();

                // The search uses the chosen TRYear's own company and end date, which need not
                // match the company passed in.
                var calc = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, result.TRYear.CompanyID, result.TRYear.EndDate);
                result.Calculation = calc;
                // When no approved calculation exists, Calculation is null and tax period 0 is
                // requested; the CIC rate lookup below falls back the same way.
                result.CalculationTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, result.Calculation?.TaxPeriodId ?? 0);

                // The royalty check hits the database even when company.UseRoyalty is false,
                // because it is the left operand of &&.
                result.RoyaltyAvailable = await ManagerLogic.IsRoyaltyValid(db, result.Calculation?.DateCreated) && company.UseRoyalty;

                // These lists and the TRCTC items below all key on the chosen TRYear's ID, so they
                // stay consistent with result.TRYear.
                result.CICs = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, result.TRYear.TRYearID);
                result.CICRates = DatabaseSelector.SelectCICRatesByTaxPeriod(db, result.Calculation?.TaxPeriodId ?? 0);
                result.CTCCalcGroups = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, result.TRYear.TRYearID);
                result.CTCCalcItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, result.TRYear.TRYearID);

                result.TRCTCItems = DatabaseSelector.SelectTRCTCItems(db, result.TRYear.TRYearID);

                // Local and functional currency are taken as of the TRYear start date; both must
                // be found because their CurrencyID is read directly.
                var LC = FetchHelper.SelectLC(db, company.CompanyID, result.TRYear.StartDate);
                var FC = FetchHelper.SelectFC(db, company.CompanyID, result.TRYear.StartDate);
                // The rates chain local to functional, then functional to reporting currency, both
                // over the TRYear's date span.
                result.LCFCExchangeRate = await GlobalLogic.FetchExchangeRate(db, result.Company.CompanyID, result.TRYear.StartDate, result.TRYear.EndDate, LC.CurrencyID, FC.CurrencyID);
                result.FunctionalCurrency = DatabaseSelector.SelectCurrency(db, FC.CurrencyID);
                result.FCRCExchangeRate = await GlobalLogic.FetchExchangeRate(db, result.Company.CompanyID, result.TRYear.StartDate, result.TRYear.EndDate, FC.CurrencyID, reportingCurrencyID);
                // Whatever the fetch reported, the functional-to-reporting rate is always marked
                // not hyperinflationary.
                result.FCRCExchangeRate.IsHyperInflationary = false;

                Logger.TraceLeave(levelTwo, nameof(GetTRCTCGroupDataForCompany), null, 0, result);
                return result;
            }
            catch (Exception exception)
            {
                // The partly built result is logged with the exception, and the bare throw
                // rethrows it with its original stack trace.
                Logger.TraceLeave(levelTwo, nameof(GetTRCTCGroupDataForCompany), new[] { exception }, 0, result);
                throw;
            }
        }

        /// <summary>
        /// Gets the TRRTC group data for a company.
        /// </summary>
        /// <param name="db">IRenveFenDbContext - The database.</param>
        /// <param name="company">Company - the company.</param>
        /// <param name="startDate">DateTime - The start date.</param>
        /// <param name="endDate">DateTime - The end date.</param>
        /// <returns>CompanyGroupTRRTCData - Returns instance of CompanyGroupTRRTCData.</returns>
        public static async Task<CompanyGroupTRRTCData> GetTRRTCGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate)
        {
            Logger.TraceEnter(levelTwo, new object[] { db, company, startDate, endDate });

            CompanyGroupTRRTCData result = null;
            try
            {
                result = new CompanyGroupTRRTCData() { Company = company };

                result.Groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);

                var trYearsForGroup = await FetchHelper.SelectTRYearsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);
                // Same selection rule as the TRCTC method: the last TR year in the given window,
                // or a new TRYear when none match.
                result.TRYear = trYearsForGroup.LastOrDefault() ?? new TRYear();

                // Check to see if the TRYear was created after a specified version of RenveFen
                result.CalcCreatedAfterVersion180 = VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, result.TRYear, 180);

                // The header must be found, because its TRRTCHeaderID keys the calc groups, calc
                // items and TRRTC items that follow; the CICs still key on the TRYear.
                result.TRRTC = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, result.TRYear.TRYearID);

                result.CICs = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, result.TRYear.TRYearID);
                result.TRRTCCalcGroups = FetchHelper.SelectCalculationGroupsTRRTCByHeader(db, result.TRRTC.TRRTCHeaderID);
                result.TRRTCCalcItems = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, result.TRRTC.TRRTCHeaderID);
                result.TRRTCItems = DatabaseSelector.SelectTRRTCItems(db, result.TRRTC.TRRTCHeaderID);

                Logger.TraceLeave(levelTwo, nameof(GetTRRTCGroupDataForCompany), null, 0, result);
                return result;
            }
            catch (Exception exception)
            {
                Logger.TraceLeave(levelTwo, nameof(GetTRRTCGroupDataForCompany), new[] { exception }, 0, result);
                throw;
            }
        }

        /// <summary>
        /// Gets the tax payer group list XML.
        /// </summary>
        /// <param name="db">IRenveFenDbContext - The database.</param>
        /// <param name="companyID">int - The company identifier.</param>
        /// <returns>string - Returns the XML of the tax payer group list.</returns>
        public static async Task<string> GetTaxPayerGroupListXML(IRenveFenDbContext db, int companyID)
        {
            Logger.TraceEnter(levelOne, new object[] { db, companyID });

            string result = null;
            try
            {
                List<Group> groups = await FetchHelper.SelectGroupsWhichAreTaxPayersByCompany(db, companyID);
                // The list's root is named "gl"; an empty group list leaves it without entries.
                var xlGroups = new XmlList("gl");

                foreach (Group g in groups)
                {
                    // Each entity is passed to InitHelper.CopyFrom with a new Data.Group, and the
                    // returned Data.Group, not the entity, is what goes into the list.
                    Data.Group xlGroup = InitHelper.CopyFrom(new Data.Group(), g);
                    xlGroups.Add(xlGroup);
                }

                // DisableFormatting yields the XML on a single line without indentation
                // whitespace.
                result = xlGroups.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);

                Logger.TraceLeave(levelOne, nameof(GetTaxPayerGroupListXML), null, 0, result);
                return result;
            }
            catch (Exception exception)
            {
                Logger.TraceLeave(levelOne, nameof(GetTaxPayerGroupListXML), new[] { exception }, 0, result);
                throw;
            }
        }

        #endregion
        #endregion
    }
}
