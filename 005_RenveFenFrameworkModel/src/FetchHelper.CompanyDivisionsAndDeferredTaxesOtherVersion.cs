/*
 * Provides two data lookups for the partial FetchHelper class. The first narrows the companies a
 * user can reach to divisions that share a group with a given company. The second picks the
 * deferred-tax balance-sheet items and their mappings for a calculation header's summary. Each
 * awaits its queries on the supplied db context one after another. The second traces its entry and
 * exit and logs and rethrows any failure.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Shared by every method of the partial class for tracing and error logging.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(FetchHelper));

        /// <summary>
        /// Return all company divisions accessible  by user.
        /// </summary>
        public static async Task<List<Company>> SelectCompanyDivisionsAccessibleByUser(IRenveFenDbContext db, int userID, int companyID)
        {
            // Companies the user can access and the groups of companyID are both loaded before the
            // in-memory join below.
            var companies = await FetchHelper.SelectCompaniesAccessibleByUser(db, userID);
            var groups = await FetchHelper.SelectGroupsByCompany(db, companyID);

            var companyGroups = await db.SelectAllCompanyGroups();
            // Keeps accessible companies linked to one of companyID's groups and judged a division
            // at the current time. Distinct drops repeats caused by a company sitting in several
            // matching groups. Results are ordered by IsForConsolidation, then by name.
            var query = (from c in companies
                         join cg in companyGroups on c.CompanyID equals cg.CompanyID
                         join g in groups on cg.GroupID equals g.GroupID
                         join t in companies on c.CompanyID equals t.CompanyID
                         where c.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now)
                         select c).Distinct().OrderBy(c => c.IsForConsolidation).ThenBy(c => c.CompanyName).ToList();

            return query;
        }

        /// <summary>
        /// Select deferred tax items and mappings for summary.
        /// </summary>
        public static async Task<Tuple<List<DISBSItem>, List<DDTItem>>> SelectSummaryDeferredTaxesDISBSItemsAndDDTItemsMappings(IRenveFenDbContext db, int calcHeaderID, bool splitDeferredTaxMappings)
        {
            // Entry trace records the split flag so the chosen query branch can be read from the
            // log.
            Logger.TraceEnter(nameof(SelectSummaryDeferredTaxesDISBSItemsAndDDTItemsMappings), Tuple.Create("traceLevel", "1"), Tuple.Create("splitDeferredTaxMappings", splitDeferredTaxMappings.ToString()));

            try
            {
                var calcHeader = await db.SelectCalcHeader(calcHeaderID);
                var company = await db.SelectCompany(calcHeader.CompanyID);
                var taxPeriod = await db.SelectTaxPeriod(calcHeader.TaxPeriodID);

                // Both conversion modes must be set and match; only then are the unfiltered
                // applicable lists returned and splitDeferredTaxMappings ignored.
                if (company.CompanyType.CRConversionMode != null
                    && company.CompanyType.CRConversionMode.Code == CRConversionMode.DerivedFromTPMapping
                    && taxPeriod.TaxPeriodTemplate.TPMConversionMode != null
                    && taxPeriod.TaxPeriodTemplate.TPMConversionMode.Code == TPMConversionMode.MappingAdjustments1)
                {
                    // Deferred Tax to IDT
                    var dbDISBS = await db.SelectDISBSItemsApplicableForDeferredTaxes(calcHeader.TaxPeriodID);
                    var ddtMappings = await db.SelectDDTItemsApplicableForDeferredTaxes(calcHeader.TPeriodInst.TaxPeriodTemplateID);

                    Logger.TraceLeave(nameof(SelectSummaryDeferredTaxesDISBSItemsAndDDTItemsMappings), Tuple.Create("traceLevel", "1"));

                    return Tuple.Create(dbDISBS.ToList(), ddtMappings.ToList());
                }
                else
                {
                    // Looks up the reference code only for the ABase2021 template when the sector
                    // is not HoldingFinancial; otherwise it stays null.
                    var referenceCode = taxPeriod.TaxPeriodTemplate.Code == TaxPeriodTemplate.ABase2021 && company.ICSector != ICSector.HoldingFinancial ? 
                        await db.SelectReferenceCode("MAPPEDSUMMARYDT", "MAIN") :
                        null;

                    var dbDISBS = splitDeferredTaxMappings ?
                        await db.SelectDISBSItemsApplicableForDeferredTaxesDividedBy(calcHeader.TaxPeriodID) :
                        await db.SelectDISBSItemsApplicableForDeferredTaxes(calcHeader.TaxPeriodID);

                    // AuxCode1 holds codes split on spaces. A missing reference code, a null value
                    // or the literal "NULL" all mean no code filter.
                    var codes = referenceCode?.AuxCode1 == null || referenceCode.AuxCode1 == "NULL" ?
                        null :
                        Utilities.Splitters.Split(referenceCode.AuxCode1, ' ');

                    // Without codes, the flag chooses the divided or plain mapping query. With
                    // codes, the divided query filtered by those codes is always used, whatever
                    // the flag.
                    var ddtMappings = codes == null ? 
                        splitDeferredTaxMappings ?
                            await db.SelectDDTItemsApplicableForDeferredTaxesDividedBy(calcHeader.TPeriodInst.TaxPeriodTemplateID) :
                            await db.SelectDDTItemsApplicableForDeferredTaxes(calcHeader.TPeriodInst.TaxPeriodTemplateID) :
                        await db.SelectDDTItemsApplicableForDeferredTaxesByDISTBSItemIDsDividedBy(calcHeader.TPeriodInst.TaxPeriodTemplateID, codes);

                    Logger.TraceLeave(nameof(SelectSummaryDeferredTaxesDISBSItemsAndDDTItemsMappings), Tuple.Create("traceLevel", "1"));

                    return Tuple.Create(dbDISBS.ToList(), ddtMappings.ToList());
                }
            }
            catch (Exception ex)
            {
                // Logs the error and closes the trace before throw rethrows, so callers still get
                // the original exception and stack.
                Logger.Error(nameof(SelectSummaryDeferredTaxesDISBSItemsAndDDTItemsMappings), ex);
                Logger.TraceLeave(nameof(SelectSummaryDeferredTaxesDISBSItemsAndDDTItemsMappings), Tuple.Create("traceLevel", "1"), ex);

                throw;
            }
        }
    }
}
