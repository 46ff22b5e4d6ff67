/*
 * Loads CarbonX data providers with their companies, facilities, activities, devices, periods and
 * years, then repairs and annotates that graph for display. It also deletes providers after their
 * companies are unlinked and their years removed. GetFullDataProviderHierarchyAsync first clears
 * device-year reference keys whose reference rows no longer exist and saves that change. It then
 * maps entities to DTOs, sets each value's calculation type from the IPCC code table, sorts
 * facilities and flags problem years through MarkYearDtoAsProblematic. The static helpers
 * self-join a reference table to find rows replaced by a newer matching row effective by a year's
 * start, and compare their ids with the string keys stored on device-year values.
 */
using AutoMapper;
using EnumsNET;
using RenveFen.Data.DTO.CarbonX;
using CA_Data = RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using static MoreLinq.Extensions.ForEachExtension;

namespace RenveFen.Logic.CarbonX
{
    // Service to read, write and delete CarbonX data providers.
    public class DataProviderService : InternalGenericEditorService<DataProviderDto, CA_Data.carbonx_DataProvider>
    {
        /// <summary>
        /// Services used only by DeleteItemAsync to remove a provider's dependents before the
        /// provider itself.
        /// </summary>
        private readonly CompanyService _companyService;
        private readonly TaxYearService _yearService;

        // ctor.
        public DataProviderService(IRenveFenDbContext db, IMapper mapper, CompanyService companyService, TaxYearService yearService)
            : base(db, mapper)
        {
            this._companyService = companyService;
            this._yearService = yearService;
        }
  
        /// <summary>
        /// Names the set the generic base class reads and writes for this service.
        /// </summary>
        protected override DbSet<CA_Data.carbonx_DataProvider> GetTargetSet()
        {
            return this.DbContext.carbonx_DataProvider;
        }

        // Asynchronously retrieves the full data provider hierarchy.
        // Optionally filters the data by the specified data provider ID.
        // Includes companies, facilities, activities, devices, and related entities.
        // Deletes removed keys from the selection and returns the complete hierarchy,
        // with the years marked when they hold outdated or missing reference values.
        public async Task<IEnumerable<DataProviderDto>> GetFullDataProviderHierarchyAsync(int? dataProviderId = default)
        {
            // Get the data providers with their hierarchy and device year values, optionally filtered by id
            IQueryable<CA_Data.carbonx_DataProvider> innerQuery = this.DbContext.carbonx_DataProvider
                .Include(x => x.Company.Select(y => y.TaxYear))
                .Include(x => x.Company.Select(y => y.carbonx_Facility.Select(f => f.carbonx_Activity.Select(a => a.carbonx_Device))))
                .Include(x => x.Company.Select(y => y.carbonx_CompanyYear.Select(cy => cy.carbonx_Period.Select(p => p.carbonx_PeriodInput))))
                .Include(x => x.Company.Select(y => y.carbonx_CompanyYear.Select(cy => cy.carbonx_Period.Select(p => p.CalculationState))))
                .Include(x => x.carbonx_Year.Select(y => y.carbonx_DeviceYearValues));
            // A lifted comparison with a null id is false, so null, zero or a negative id all load
            // every provider.
            if (dataProviderId > 0)
            {
                innerQuery = innerQuery.Where(x => x.Id == dataProviderId.Value);
            }

            // Runs the single query with all includes, materialising the whole graph as tracked
            // entities.
            List<CA_Data.carbonx_DataProvider> carbonXes = await innerQuery.ToListAsync();
            List<CA_Data.carbonx_DeviceYearValues> deviceYearValues = carbonXes
                .SelectMany(x => x.carbonx_Year)
                .SelectMany(x => x.carbonx_DeviceYearValues).ToList();

            // Runs before mapping so that keys cleared here are already null in the DTOs, and so
            // that the null-key flag later counts them as missing.
            this.DeleteRemovedKeysFromSelection(deviceYearValues);

            // Map the data provider
            List<DataProviderDto> selectedDataProviders = Mapper.Map<IEnumerable<DataProviderDto>>(carbonXes).ToList();

            // Flattens the mapped values across all providers and years, so the lookups below run
            // once for the whole result rather than per year.
            List<DeviceYearValuesDto> deviceYearValuesDtos = selectedDataProviders.SelectMany(x => x.Years).SelectMany(x => x.DeviceYearValues).ToList();

            // Activity holds the IPCC code that is matched against the reference table below;
            // Distinct keeps the IN list of the query short.
            List<string> ipccCodeList = deviceYearValuesDtos.Select(x => x.Activity).Distinct().ToList();

            // Fetches only rows with calculation label 1, in one query for all codes.
            List<CA_Data.carbonx_ReferenceTableIPCCCodes> ipccCodeSet = await this.DbContext.carbonx_ReferenceTableIPCCCodes.Where(x => ipccCodeList.Contains(x.IPCCCode) && (int) x.CalculationLabel == 1).ToListAsync();

            foreach (DeviceYearValuesDto deviceYearValuesDto in deviceYearValuesDtos)
            {
                // Codes without a matching row fall back to Unknown; SingleOrDefault throws if two
                // label-1 rows share one code.
                deviceYearValuesDto.CalculationType = ipccCodeSet.SingleOrDefault(x => x.IPCCCode == deviceYearValuesDto.Activity)?.CalculationType ?? CarbonCalculationType.Unknown;
            }

            selectedDataProviders.ForEach(x =>
            {
                x.Companies.ForEach(y =>
                {
                    // Replaces each company's facility list with a copy ordered by name; companies
                    // and providers keep their mapped order.
                    y.Facilities = y.Facilities.OrderBy(z => z.Name).ToList();
                });
            });

            // Must follow the calculation-type loop, because the null-reference flag only counts
            // Stationary and Mobile values.
            await DataProviderService.MarkYearDtoAsProblematic(this.DbContext, selectedDataProviders);

            return selectedDataProviders;
        }

        // Removes any references to the keys that have been removed from the codelists and lookup tables.
        private void DeleteRemovedKeysFromSelection(List<CA_Data.carbonx_DeviceYearValues> deviceYearValues)
        {
            // Despite the names, these four lists first hold every id that still exists in each
            // reference table, converted to string to match the stored keys; below they are
            // overwritten with the keys that are missing.
            List<string> selectedMissingNcvs = this.DbContext.carbonx_ReferenceTableNCV.Select(x => x.Id.ToString()).ToList();
            List<string> selectedMissingCo2 = this.DbContext.carbonx_ReferenceTableEFCO2.Select(x => x.Id.ToString()).ToList();
            List<string> selectedMissingCh4s = this.DbContext.carbonx_ReferenceTableEFCH4.Select(x => x.Id.ToString()).ToList();
            List<string> selectedMissingN2os = this.DbContext.carbonx_ReferenceTableEFN2O.Select(x => x.Id.ToString()).ToList();

            // Get all selected reference keys that no longer exist.
            selectedMissingNcvs = deviceYearValues
                .Where(x => x.ReferenceTableNCVKey != null)
                .Select(x => x.ReferenceTableNCVKey)
                .Except(selectedMissingNcvs).ToList();
            // Except also removes duplicates, so for example keys "5", "5" and "9" with only "9"
            // still present leave the list "5".
            selectedMissingCo2 = deviceYearValues
                .Where(x => x.ReferenceTableEFCO2Key != null)
                .Select(x => x.ReferenceTableEFCO2Key)
                .Except(selectedMissingCo2).ToList();
            selectedMissingCh4s = deviceYearValues
                .Where(x => x.ReferenceTableEFCH4Key != null)
                .Select(x => x.ReferenceTableEFCH4Key)
                .Except(selectedMissingCh4s).ToList();
            selectedMissingN2os = deviceYearValues
                .Where(x => x.ReferenceTableEFN2OKey != null)
                .Select(x => x.ReferenceTableEFN2OKey)
                .Except(selectedMissingN2os).ToList();

            // Something is missing!
            if (selectedMissingNcvs.Count + selectedMissingCo2.Count + selectedMissingCh4s.Count + selectedMissingN2os.Count > 0)
            {
                // Clears the key on every loaded value that points at a missing row; these are
                // tracked entities, so the change is written by the save below.
                foreach (CA_Data.carbonx_DeviceYearValues deviceYearValue in 
                    deviceYearValues.Where(x => selectedMissingNcvs.Contains(x.ReferenceTableNCVKey)).ToList())
                {
                    deviceYearValue.ReferenceTableNCVKey = null;
                }
                foreach (CA_Data.carbonx_DeviceYearValues deviceYearValue in 
                    deviceYearValues.Where(x => selectedMissingCh4s.Contains(x.ReferenceTableEFCH4Key)).ToList())
                {
                    deviceYearValue.ReferenceTableEFCH4Key = null;
                }
                foreach (CA_Data.carbonx_DeviceYearValues deviceYearValue in 
                    deviceYearValues.Where(x => selectedMissingCo2.Contains(x.ReferenceTableEFCO2Key)).ToList())
                {
                    deviceYearValue.ReferenceTableEFCO2Key = null;
                }
                foreach (CA_Data.carbonx_DeviceYearValues deviceYearValue in 
                    deviceYearValues.Where(x => selectedMissingN2os.Contains(x.ReferenceTableEFN2OKey)).ToList())
                {
                    deviceYearValue.ReferenceTableEFN2OKey = null;
                }
                // A single save for all four tables, reached only when at least one key was
                // missing, so a clean selection causes no write.
                this.DbContext.SaveChanges();
            }
        }

        // Deletes a data provider item and its associated companies and years.
        // Iterates through the companies and years of the data provider DTO and deletes
        // each company and year using their respective services asynchronously.
        // After deleting all related entities, the data provider itself is deleted.
        public override async Task<DeleteObjectResult> DeleteItemAsync(DataProviderDto dataProviderDto)
        {
            // Each call is awaited in turn; an exception stops the remaining steps, and the
            // provider itself is then not deleted.
            foreach (CompanyDto companyDto in dataProviderDto.Companies)
            {
                await this._companyService.UnlinkCompanyAndDeleteFacilityFromDataProviderAsync(companyDto);
            }

            foreach (YearDto yearDto in dataProviderDto.Years)
            {
                await this._yearService.DeleteItemAsync(yearDto);
            }

            // The provider row is deleted last, after its companies and years have been handled.
            return await base.DeleteItemAsync(dataProviderDto);
        }

        /// <summary>
        /// Returns true as soon as any of the four reference tables has a row referenced by the
        /// given values that a newer row has replaced by the year start. Tables are checked in enum
        /// order and later ones are skipped once one matches.
        /// </summary>
        public static async Task<bool> AnyReferenceTableValuesOutOfDate(IRenveFenDbContext dbContext,
            ICollection<DeviceYearValuesDto> deviceYearValues,
            DateTime yearStartDate)
        {
            // Enum values without a case below are passed over without any check.
            foreach (ReferenceTable referenceTable in EnumsNET.Enums.GetValues<ReferenceTable>())
            {
                switch (referenceTable)
                {
                    // Only the NCV check is awaited; the three emission-factor checks run their
                    // queries synchronously.
                    case ReferenceTable.NetCalorificValue:
                        if (await AnyNCVUpdatesRequired(dbContext.carbonx_ReferenceTableNCV, yearStartDate,
                            deviceYearValues.Select(x => x.ReferenceTableNCVKey)))
                        {
                            return true;
                        }

                        break;
                    case ReferenceTable.EmissionFactorCH4:
                        if (AnyEFUpdatesRequired(dbContext.carbonx_ReferenceTableEFCH4, yearStartDate,
                            deviceYearValues.Select(x => x.ReferenceTableEFCH4Key)))
                        {
                            return true;
                        }

                        break;
                    case ReferenceTable.EmissionFactorCO2:
                        if (AnyEFUpdatesRequired(dbContext.carbonx_ReferenceTableEFCO2, yearStartDate,
                            deviceYearValues.Select(x => x.ReferenceTableEFCO2Key)))
                        {
                            return true;
                        }

                        break;
                    case ReferenceTable.EmissionFactorN2O:
                        if (AnyEFUpdatesRequired(dbContext.carbonx_ReferenceTableEFN2O, yearStartDate,
                            deviceYearValues.Select(x => x.ReferenceTableEFN2OKey)))
                        {
                            return true;
                        }

                        break;
                }
            }

            return false;
        }
      
        /// <summary>
        /// Returns the ids, as strings, of NCV rows that have a newer replacement effective on or
        /// before yearStartDate. An id can repeat when several newer rows exist. A null or blank
        /// fuel checks all fuels.
        /// </summary>
        public static async Task<List<string>> GetReferenceTableContentNCVThatHasUpdatesForYear<TDbSet>(DbSet<TDbSet> dbSet,
            DateTime yearStartDate,
            string fuel = null) where TDbSet : class, IReferenceTableItem<NCVTier>
        {
            bool isEmptyFuel = string.IsNullOrWhiteSpace(fuel);
            // Fixed cutoff: from this date onward, rows with calculation label 1 may be replaced
            // by a newer row of another tier, as long as that tier is not 3.
            DateTime startDateFor2024 = new DateTime(2024, 1, 1);

            // Self-join of the table with itself in one database query: t1 is a candidate old row
            // and t2 a possible replacement. For example, row A and row B share fuel, mode, label
            // and tier, and B is effective later than A but not after the year start, so A's id is
            // returned; if B became effective after the year start, A is still current.
            return await dbSet
                .SelectMany(
                    t1 => dbSet,
                    (t1, t2) => new { t1, t2 })
                .Where(
                    x =>
                    // Compare items of the same fuel, restricted to the given fuel if any
                    (isEmptyFuel || x.t1.Fuel == fuel) && x.t1.Fuel == x.t2.Fuel &&
                    // Both stationary or mobile
                    (int) x.t1.StationaryOrMobile == (int) x.t2.StationaryOrMobile &&
                    // Same calculation label
                    (int) x.t1.CalculationLabel == (int) x.t2.CalculationLabel &&
                    // Same tier, or for years from 2024 onwards a replacement whose tier is not 3
                    ((int) x.t1.Tier == (int) x.t2.Tier ||
                     (int) x.t1.CalculationLabel == 1 && yearStartDate >= startDateFor2024 && (int) x.t2.Tier != 3) &&
                    // A newer item has become effective on or before the year start
                    x.t1.EffectiveDate < x.t2.EffectiveDate && x.t2.EffectiveDate <= yearStartDate
                )
                // Select the ids of the outdated items
                .Select(x => x.t1.Id.ToString()).ToListAsync();
        }
        
        /// <summary>
        /// Same rule as the NCV method, applied to emission-factor tables, but run synchronously
        /// with ToList.
        /// </summary>
        public static List<string> GetReferenceTableContentEFThatHasUpdatesForYear<TDbSet>(DbSet<TDbSet> dbSet,
            DateTime yearStartDate,
            string fuel = null) where TDbSet : class, IReferenceTableItem<EmissionFactorTier>
        {
            bool isEmptyFuel = string.IsNullOrWhiteSpace(fuel);
            DateTime startDateFor2024 = new DateTime(2024, 1, 1);

            // Pairs every row with every row of the same table in the query; the conditions below
            // keep only pairs where t2 replaces t1.
            return dbSet
                .SelectMany(
                    t1 => dbSet,
                    (t1, t2) => new { t1, t2 })
                .Where(
                    x =>
                    // Compare items of the same fuel, restricted to the given fuel if any
                    (isEmptyFuel || x.t1.Fuel == fuel) && x.t1.Fuel == x.t2.Fuel &&
                    // Both stationary or mobile
                    (int) x.t1.StationaryOrMobile == (int) x.t2.StationaryOrMobile &&
                    // Same calculation label
                    (int) x.t1.CalculationLabel == (int) x.t2.CalculationLabel &&
                    // Same tier, or for years from 2024 onwards a replacement whose tier is not 3
                    ((int) x.t1.Tier == (int) x.t2.Tier ||
                     (int) x.t1.CalculationLabel == 1 && yearStartDate >= startDateFor2024 && (int) x.t2.Tier != 3) &&
                    // A newer item has become effective on or before the year start
                    x.t1.EffectiveDate < x.t2.EffectiveDate && x.t2.EffectiveDate <= yearStartDate
                )
                // Select the ids of the outdated items
                .Select(x => x.t1.Id.ToString()).ToList();
        }

        /// <summary>
        /// Checks all fuels; true when any given key is among the replaced ids. Null keys never
        /// match, because ids are never null.
        /// </summary>
        public static async Task<bool> AnyNCVUpdatesRequired<TDbSet>(DbSet<TDbSet> dbSet, 
            DateTime yearStartDate, 
            IEnumerable<string> deviceYearReferenceKeys)
            where TDbSet : class, IReferenceTableItem<NCVTier>
            => (await GetReferenceTableContentNCVThatHasUpdatesForYear(dbSet, yearStartDate))
                .Intersect(deviceYearReferenceKeys)
                .Any();

        /// <summary>
        /// Synchronous emission-factor version of the key-list check, across all fuels.
        /// </summary>
        public static bool AnyEFUpdatesRequired<TDbSet>(DbSet<TDbSet> dbSet, 
            DateTime yearStartDate, 
            IEnumerable<string> deviceYearReferenceKeys)
            where TDbSet : class, IReferenceTableItem<EmissionFactorTier>
            => GetReferenceTableContentEFThatHasUpdatesForYear(dbSet, yearStartDate)
                .Intersect(deviceYearReferenceKeys)
                .Any();

        /// <summary>
        /// Like the key-list check, but can limit the replaced rows to one fuel; a null or blank
        /// fuel checks all fuels.
        /// </summary>
        public static async Task<bool> AnyNCVUpdatesRequired<TDbSet>(DbSet<TDbSet> dbSet, 
            DateTime yearStartDate, 
            IEnumerable<string> deviceYearReferenceKeys, 
            string fuel = null)
            where TDbSet : class, IReferenceTableItem<NCVTier>
            => (await GetReferenceTableContentNCVThatHasUpdatesForYear(dbSet, yearStartDate, fuel))
                .Intersect(deviceYearReferenceKeys)
                .Any();

        /// <summary>
        /// Emission-factor key-list check, optionally limited to one fuel.
        /// </summary>
        public static bool AnyEFUpdatesRequired<TDbSet>(DbSet<TDbSet> dbSet, 
            DateTime yearStartDate, 
            IEnumerable<string> deviceYearReferenceKeys, 
            string fuel = null)
        where TDbSet : class, IReferenceTableItem<EmissionFactorTier>
            => GetReferenceTableContentEFThatHasUpdatesForYear(dbSet, yearStartDate, fuel)
                .Intersect(deviceYearReferenceKeys)
                .Any();

        /// <summary>
        /// Checks one key by wrapping it in a one-item list; a null key gives false.
        /// </summary>
        public static async Task<bool> AnyNCVUpdatesRequired<TDbSet>(DbSet<TDbSet> dbSet, 
            DateTime yearStartDate, 
            string deviceYearReferenceKey, 
            string fuel = null)
            where TDbSet : class, IReferenceTableItem<NCVTier>
            => (await GetReferenceTableContentNCVThatHasUpdatesForYear(dbSet, yearStartDate, fuel))
                .Intersect(new List<string> { deviceYearReferenceKey })
                .Any();

        /// <summary>
        /// Emission-factor check for a single key, optionally limited to one fuel.
        /// </summary>
        public static bool AnyEFUpdatesRequired<TDbSet>(DbSet<TDbSet> dbSet, 
            DateTime yearStartDate, 
            string deviceYearReferenceKey, 
            string fuel = null)
            where TDbSet : class, IReferenceTableItem<EmissionFactorTier>
            => GetReferenceTableContentEFThatHasUpdatesForYear(dbSet, yearStartDate, fuel)
                .Intersect(new List<string> { deviceYearReferenceKey })
                .Any();
     
        // Gets the list of missing keys for a specific reference table type.
        // Filters the device year dtos based on the specified reference table and
        // returns a list of device year valueIds that have missing keys for that reference table type.
        public static List<int> GetMissingKeysByType<EFType>(ReferenceTable? referenceTable,
            List<EFType> filteredContent,
            List<DeviceYearValuesDto> deviceYearDtos)
            where EFType : ReferenceTableIntermediateDto
        {
            // Ids are compared as strings because device-year values store their reference keys as
            // strings.
            List<string> filteredContentIds = filteredContent.Select(x => x.Id.ToString()).ToList();

            // Despite the existing comment, the result is the parsed keys themselves, one per
            // matching DTO with duplicates kept. int.Parse throws on a key that is not numeric. A
            // null or unmatched table type gives an empty list.
            return referenceTable switch
            {
                // Filter the device year dtos based on the specified reference table.
                // 1) Return the device year valueIds that have missing keys for the specified reference table type.
                ReferenceTable.NetCalorificValue =>
                    deviceYearDtos.Where(x => x.ReferenceTableNCVKey != null && !filteredContentIds.Contains(x.ReferenceTableNCVKey))
                        .Select(x => int.Parse(x.ReferenceTableNCVKey)).ToList(),
                ReferenceTable.EmissionFactorCH4 =>
                    deviceYearDtos.Where(x => x.ReferenceTableEFCH4Key != null && !filteredContentIds.Contains(x.ReferenceTableEFCH4Key))
                        .Select(x => int.Parse(x.ReferenceTableEFCH4Key))
                        .ToList(),
                ReferenceTable.EmissionFactorCO2 =>
                    deviceYearDtos.Where(x => x.ReferenceTableEFCO2Key != null && !filteredContentIds.Contains(x.ReferenceTableEFCO2Key))
                        .Select(x => int.Parse(x.ReferenceTableEFCO2Key))
                        .ToList(),
                ReferenceTable.EmissionFactorN2O =>
                    deviceYearDtos.Where(x => x.ReferenceTableEFN2OKey != null && !filteredContentIds.Contains(x.ReferenceTableEFN2OKey))
                        .Select(x => int.Parse(x.ReferenceTableEFN2OKey))
                        .ToList(),
                _ => new List<int>()
            };
        }

        /// <summary>
        /// Sets two flags on each year, in place, for the given DTOs. HasOutOfDateValues is true
        /// when a referenced reference row has been replaced by the year's start date.
        /// HasNullReferenceValues is true when a Stationary or Mobile value lacks any of the four
        /// keys. It expects CalculationType to be set already.
        /// </summary>
        public static async Task MarkYearDtoAsProblematic(IRenveFenDbContext dbContext, List<DataProviderDto> dataProviderDtos)
        {
            foreach (DataProviderDto dataProviderDto in dataProviderDtos)
            {
                foreach (YearDto yearDto in dataProviderDto.Years)
                {
                    // Awaits one check per year, so the reference-table queries run again for
                    // every year rather than once for all years.
                    yearDto.HasOutOfDateValues = await DataProviderService.AnyReferenceTableValuesOutOfDate(dbContext,
                        yearDto.DeviceYearValues, yearDto.StartDate);

                    // Values of other calculation types, including Unknown, never set this flag,
                    // even with empty keys.
                    yearDto.HasNullReferenceValues = yearDto.DeviceYearValues
                        .Any(x => (x.CalculationType == CarbonCalculationType.Stationary || x.CalculationType == CarbonCalculationType.Mobile) &&
                                  (x.ReferenceTableNCVKey == null || x.ReferenceTableEFCO2Key == null || x.ReferenceTableEFCH4Key == null || x.ReferenceTableEFN2OKey == null));
                }
            }
        }

        /// <summary>
        /// This overload sets only HasOutOfDateValues and leaves HasNullReferenceValues as it was.
        /// </summary>
        public static async Task MarkYearDtoAsProblematic(IRenveFenDbContext dbContext, YearDto yearDto)
        {
            yearDto.HasOutOfDateValues = await DataProviderService.AnyReferenceTableValuesOutOfDate(dbContext,
                yearDto.DeviceYearValues, yearDto.StartDate);
        }
    }
}
