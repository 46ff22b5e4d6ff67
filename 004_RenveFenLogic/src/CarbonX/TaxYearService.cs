/*
 * Saves and deletes tax years through the generic editor base, with each year's date range kept
 * from overlapping another year of the same data provider. A save adds new years, checking them
 * against stored years and against each other, and gives every company of that provider a
 * company-year row for each one. It then applies updates and commits everything in one save. After
 * the save it has the device service fill in device year values, and it returns the saved years
 * flagged for out-of-date or missing reference values. A delete is refused while any company-year
 * of the year still has periods.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;

namespace RenveFen.Logic.CarbonX
{
    public class TaxYearService : InternalGenericEditorService<YearDto, carbonx_Year>
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(TaxYearService));
        private readonly DeviceService _deviceService;

        /// <summary>
        /// The device service is kept so that device year values can be created after the year rows
        /// have been saved.
        /// </summary>
        public TaxYearService(IRenveFenDbContext db, IMapper mapper, DeviceService deviceService)
            : base(db, mapper)
        {
            using (_logger.TraceLevel(LoggingLevels.Medium).sw(new { db, mapper, deviceService }))
            {
                _deviceService = deviceService;
            }
        }

        /// <summary>
        /// Gives the generic base class the year table to work on.
        /// </summary>
        protected override DbSet<carbonx_Year> GetTargetSet()
        {
            using (_logger.TraceLevel(LoggingLevels.Deep).sw())
            {
                return DbContext.carbonx_Year;
            }
        }

        public override async Task<IEnumerable<YearDto>> AddOrUpdateItemsAsync(IEnumerable<YearDto> items, bool deleteMissingItems)
        {
            using (_logger.TraceLevel(LoggingLevels.Detailed).sw(new { items, deleteMissingItems }))
            {
                // An Id of zero or less marks a new year. Any positive Id is handled as an update
                // further down.
                List<YearDto> itemsToInsert = items.Where(x => x.Id <= 0).ToList();
                IEnumerable<carbonx_Year> yearsToInsert = Mapper.Map<IEnumerable<carbonx_Year>>(itemsToInsert);

                foreach (carbonx_Year carbonxYear in yearsToInsert)
                {
                    // A year overlaps when its range shares any date with another year's
                    // range, bounds included, so a new year that starts on an existing year's end
                    // date is rejected.
                    carbonx_Year existingYear = DbContext.carbonx_Year.SingleOrDefault(x => (carbonxYear.StartDate <= x.EndDate &&
                    carbonxYear.EndDate >= x.StartDate) && carbonxYear.DataProviderId == x.DataProviderId);
                    // This catches overlaps within the same batch, such as two new years 1 Jan–31
                    // Dec and 1 Jun–31 May for one provider. The x != carbonxYear check keeps a
                    // year from matching itself.
                    existingYear = existingYear ?? yearsToInsert.FirstOrDefault(x => x != carbonxYear && carbonxYear.StartDate <= x.EndDate &&
                    carbonxYear.EndDate >= x.StartDate && carbonxYear.DataProviderId == x.DataProviderId);

                    if (existingYear != null)
                    {
                        throw new ArgumentException("Year overlaps with existing year " + existingYear.Description);
                    }
                }

                // The years are added before the company years so that each company year can point
                // at its year through the navigation property, because the new year Ids are not
                // known until the save.
                DbContext.carbonx_Year.AddRange(yearsToInsert);

                foreach (var carbonxYear in yearsToInsert)
                {
                    //add missing company years
                    var companies = DbContext.Company.Where(x => x.DataProviderId == carbonxYear.DataProviderId).ToList();
                    foreach (var company in companies)
                    {
                        DbContext.carbonx_CompanyYear.Add(new carbonx_CompanyYear()
                        {
                            CompanyId = company.CompanyID,
                            carbonx_Year = carbonxYear
                        });
                    }
                }

                // The Ids of stored years are loaded together with their device year values so
                // that the returned DTOs can be checked for reference values.
                List<YearDto> itemsToUpdate = items.Where(x => x.Id > 0).ToList();

                List<int> idsToUpdate = itemsToUpdate.Select(x => x.Id).ToList();
                IQueryable<carbonx_Year> db = DbContext.carbonx_Year.Include(x => x.carbonx_DeviceYearValues);

                List<carbonx_Year> yearsFromDb = db.Where(x => idsToUpdate.Contains(x.Id)).ToList();

                foreach (YearDto yearDto in itemsToUpdate)
                {
                    // Single throws when a positive Id has no stored row, so that update stops the
                    // whole call.
                    carbonx_Year carbonxYear = yearsFromDb.Single(x => x.Id == yearDto.Id);
                    // This maps onto the tracked entity, so the save below writes the changes
                    // without an explicit update call.
                    Mapper.Map(yearDto, carbonxYear);

                    //Do not disallow start/enddate overlaps with year of any company, different data providers may have different companies
                    carbonx_Year existingYear = DbContext.carbonx_Year.SingleOrDefault(x => (carbonxYear.StartDate <= x.EndDate &&
                    carbonxYear.EndDate >= x.StartDate) && carbonxYear.DataProviderId == x.DataProviderId && carbonxYear.Id != x.Id);

                    if (existingYear != null)
                    {
                        throw new ArgumentException("Year overlaps with existing year " + existingYear.Description);
                    }
                }

                // Inserts, company years and updates are saved together. If an overlap exception
                // is thrown above, this call saves nothing.
                await DbContext.SaveChangesAsync();

                //create missing device year values after save, because of relation that has to be known, but still has to be insert first
                await _deviceService.CreateMissingDeviceYearValuesAsync();

                // The result lists the updated years first and then the new ones, which now have
                // their Ids from the save.
                yearsFromDb.AddRange(yearsToInsert);

                var itemResult = Mapper.Map<List<YearDto>>(yearsFromDb);

                foreach (var year in itemResult)
                {
                    year.HasOutOfDateValues = await DataProviderService.AnyReferenceTableValuesOutOfDate(DbContext, year.DeviceYearValues, year.StartDate);
                    // Only Direct and Indirect values are checked. Such a value with any one of
                    // its four reference keys null, for example a missing EFCH4 key, sets the
                    // flag.
                    year.HasNullReferenceValues = year.DeviceYearValues.Any(x => (x.CalculationType == CarbonCalculationType.Direct || x.CalculationType == CarbonCalculationType.Indirect) &&
                        (x.ReferenceTableNCVKey == null || x.ReferenceTableEFCO2Key == null || x.ReferenceTableEFCH4Key == null || x.ReferenceTableEFN2OKey == null));
                }

                return itemResult;
            }
        }

        public override async Task<DeleteObjectResult> DeleteItemAsync(YearDto item)
        {
            using (_logger.TraceLevel(LoggingLevels.Detailed).sw(new { item }))
            {
                carbonx_Year carbonxYear = DbContext.carbonx_Year
                     .Include(x => x.carbonx_CompanyYear)
                     .Include(x => x.carbonx_DeviceYearValues)
                     .SingleOrDefault(x => x.Id == item.Id);

                if (carbonxYear == null)
                {
                    return DeleteObjectResult.NotFound;
                }

                // Company years with periods still attached block the delete, and the method
                // reports this instead of removing anything.
                if (DbContext.carbonx_CompanyYear.Include(x => x.carbonx_Period).Any(x => x.YearId == item.Id && x.carbonx_Period.Any()))
                {
                    return DeleteObjectResult.ForeignKeyConstraint;
                }

                // The loaded company years and device year values are removed with the year, so no
                // dependent row is left pointing at it.
                DbContext.carbonx_CompanyYear.RemoveRange(carbonxYear.carbonx_CompanyYear);
                DbContext.carbonx_DeviceYearValues.RemoveRange(carbonxYear.carbonx_DeviceYearValues);
                DbContext.carbonx_Year.Remove(carbonxYear);

                await DbContext.SaveChangesAsync();
                return DeleteObjectResult.Deleted;
            }
        }
    }
}
