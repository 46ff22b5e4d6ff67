/*
 * Lists companies that are not yet linked to a CarbonX data provider, and links or unlinks them.
 * Linking first checks the licence count, then enforces a rule per provider: either exactly one
 * non-division company, or any number of divisions. Division status comes from
 * IsCompanyDivisionUsingDangerousDateCheck evaluated at DateTime.Now. Unlinking can also delete a
 * company's periods and facilities through the injected period and facility services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using RenveFen.Data.DTO.CarbonX;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic.Licencing;

namespace RenveFen.Logic.CarbonX
{
    public class CompanyService : BaseEntityService
    {
        /// <summary>
        /// Used only by UnlinkCompanyAndDeleteFacilityFromDataProviderAsync, together with
        /// _periodService.
        /// </summary>
        private readonly FacilityService _facilityService;
        private readonly PeriodService _periodService;

        public CompanyService(RenveFen.Framework.Model.IRenveFenDbContext db, IMapper mapper, FacilityService facilityService, PeriodService periodService) : base(db, mapper)
        {
            _facilityService = facilityService;
            _periodService = periodService;
        }

        public IEnumerable<CompanyForListDto> GetUnattachedEntities(bool divisionsOnly)
        {
            IEnumerable<CompanyForListDto> companiesDto;

            // The division filter runs in memory after AsEnumerable, over every unattached company
            // already sorted by name. AsQueryable then lets ProjectTo map that in-memory sequence.
            if (divisionsOnly)
                companiesDto = Mapper.ProjectTo<CompanyForListDto>(DbContext.Company.Where(company => company.carbonx_DataProvider == null).OrderBy(x => x.CompanyName).AsEnumerable().Where(company => company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now)).AsQueryable());
            else
                companiesDto = Mapper.ProjectTo<CompanyForListDto>(DbContext.Company.Where(company => company.carbonx_DataProvider == null).OrderBy(x => x.CompanyName));

            return companiesDto;
        }

        public IEnumerable<CompanyForListDto> GetUnattachedEntitiesForDataProvider(int dataProviderId)
        {
            var dataProvider = DbContext.carbonx_DataProvider.Include(x => x.Company).SingleOrDefault(x => x.Id == dataProviderId);
            if (dataProvider == null)
            {
                // Returns null rather than an empty list when the provider id is unknown, so
                // callers must check for null.
                return null;
            }

            IEnumerable<CompanyForListDto> companiesDto;

            // A provider that already has a division is offered only unattached divisions. A
            // provider with no companies, or only non-division ones, is offered every unattached
            // company.
            if (dataProvider.Company.Any(x => x.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now)))
                companiesDto = Mapper.ProjectTo<CompanyForListDto>(DbContext.Company.Where(company => company.carbonx_DataProvider == null).OrderBy(x => x.CompanyName).AsEnumerable().Where(company => company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now)).AsQueryable());
            else
                companiesDto = Mapper.ProjectTo<CompanyForListDto>(DbContext.Company.Where(company => company.carbonx_DataProvider == null).OrderBy(x => x.CompanyName));

            return companiesDto;
        }

        public IEnumerable<CompanyForListDto> GetEntitiesForDataProvider(int dataProviderId)
        {
            var companies = Mapper.ProjectTo<CompanyForListDto>(DbContext.Company.Where(x => x.DataProviderId == dataProviderId).OrderBy(x => x.CompanyName));
            return companies;
        }

        public async Task<string> LinkCompaniesAndDataProvider(int[] companyId, int dataProviderId)
        {
            // A used-up licence is reported as a returned message, not an exception. An empty
            // string returned at the end means success.
            var licence = await LicenceManager.LoadLicenceManagerFromDbLicence(DbContext, false);

            foreach (var countDetail in licence.LicenceCounts)
            {
                if (countDetail.Name == "CarbonX Entities" && countDetail.AvailableLicenceCount == 0)
                {
                    return "It appears that you have exhausted your available licence capacity for CarbonX entities.";
                }
            }

            var dataProvider = DbContext.carbonx_DataProvider.Include(x => x.Company).SingleOrDefault(x => x.Id == dataProviderId);

            if (dataProvider == null)
            {
                throw new ArgumentException("Data provider with id does not exist.","dataProviderId");
            }

            int newCompaniesCount = 0;

            // Companies are loaded one at a time. A missing id throws before SaveChangesAsync
            // runs, so links assigned earlier in the loop are not saved.
            foreach (var i in companyId)
            {
                var company = DbContext.Company.SingleOrDefault(x => x.CompanyID == i);
                if (company == null)
                {
                    throw new ArgumentException("Company with id does not exist.","companyId");
                }

                if (!company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now))
                {
                    newCompaniesCount++;
                }

                // Both checks use the companies loaded with the provider. For example, a provider
                // that already has one non-division company rejects every further company,
                // divisions included.
                if (dataProvider.Company.Any(x => x.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now)) && !company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now))
                    throw new InvalidOperationException("Data provider has one or more divisions already linked.  Only divisions can be added.");
                if (dataProvider.Company.Any() && dataProvider.Company.All(x => !x.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now)))
                    throw new InvalidOperationException("Data provider has a company already linked.");

                company.DataProviderId = dataProviderId;
                
            }

            // Counted after the loop because the limit applies to the whole call. For example, ids
            // 5 and 7 that are both non-divisions give a count of 2 and throw before anything is
            // saved.
            if (newCompaniesCount > 1)
            {
                throw new InvalidOperationException("Only one company can be linked to a data provider.");
            }

            await DbContext.SaveChangesAsync();

            return string.Empty;
        }

        /// <summary>
        /// Clears each company's DataProviderId and saves once at the end. An unknown id throws
        /// before the save, leaving all of these changes unsaved.
        /// </summary>
        public async System.Threading.Tasks.Task UnlinkCompaniesFromDataProviderAsync(int[] companyId)
        {
            foreach (var i in companyId)
            {
                var company = await DbContext.Company.SingleOrDefaultAsync(x => x.CompanyID == i);
                if (company == null)
                {
                    throw new ArgumentException("Company with id does not exist.","companyId");
                }

                company.DataProviderId = null;

                

            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes every period of every company year, then every facility, then unlinks the
        /// company, all in that order. It works from the contents of the DTO rather than reloading
        /// them from the database.
        /// </summary>
        public async System.Threading.Tasks.Task UnlinkCompanyAndDeleteFacilityFromDataProviderAsync(CompanyDto companyDto)
        {
            //Delete periods for each year
            foreach (var companyYearDto in companyDto.CompanyYears)
            {
                foreach (var periodDto in companyYearDto.Periods)
                {
                    await _periodService.DeleteItemAsync(periodDto);
                }  
            }

            //Delete facilities
            foreach (var facilityDto in companyDto.Facilities)
            {
                await _facilityService.DeleteItemAsync(facilityDto);
            }

            //Unlink company from data provider
            await UnlinkCompaniesFromDataProviderAsync(new[] { companyDto.Id });

        }

        public void GetOverviewData()
        {
            
        }
    }
}
