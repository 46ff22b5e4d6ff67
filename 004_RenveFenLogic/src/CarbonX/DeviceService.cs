/*
 * Keeps carbonx devices in sync with their per-year values and their dependent rows. Adding or
 * updating devices saves them and then runs CreateMissingDeviceYearValuesAsync, so every new
 * device gets year values in the same call. That method walks company, facility, activity and
 * device, and adds one DeviceYearValues row per CalculationLabel for each uncovered year. Deleting
 * a device first removes its PeriodInput and DeviceYearValues rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

using AutoMapper;
using System.Data.Entity;
using RenveFen.Data;

namespace RenveFen.Logic.CarbonX
{
    public class DeviceService : InternalGenericEditorService<DeviceDto, carbonx_Device>
    {
        public DeviceService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper) { }

        protected override DbSet<carbonx_Device> GetTargetSet()
        {
            return DbContext.carbonx_Device;
        }
        /// <summary>
        /// for every company year starting at or after a device's ValidFrom without DeviceYearValues for that device ... create DeviceYearValues for all labels
        /// </summary>
        public async Task CreateMissingDeviceYearValuesAsync()
        {

            // Only companies with a DataProviderId are loaded, so devices of other companies never
            // get year values. The includes load the whole graph at once, so the loops below run
            // in memory.
            var companies = await DbContext.Company
                .Include(x => x.carbonx_CompanyYear.Select(y => y.carbonx_Year.carbonx_DeviceYearValues))
                .Include(x => x.carbonx_Facility.Select(y => y.carbonx_Activity.Select(z => z.carbonx_Device)))
                .Where(x => x.DataProviderId != null)
                .ToListAsync();

            foreach (var company in companies)
            {
                foreach (var area in company.carbonx_Facility)
                {
                    foreach (var activity in area.carbonx_Activity)
                    {
                        foreach (var device in activity.carbonx_Device)
                        {
                            // A year qualifies if it starts at or after ValidFrom and has no value
                            // for this device yet. Example: years starting before, at and after
                            // ValidFrom, with the middle one already covered, leave only the last.
                            var companyYears = company.carbonx_CompanyYear.Where(x => x.carbonx_Year.StartDate >= device.ValidFrom
                                    && x.carbonx_Year.carbonx_DeviceYearValues.FirstOrDefault(y => y.DeviceId == device.Id) == null)
                                    .ToList();

                            foreach (var companyYear in companyYears)
                            {
                                // Every CalculationLabel gets its own row, so a qualifying year
                                // gains as many rows as the enum has values.
                                foreach (var label in EnumsNET.Enums.GetValues<CalculationLabel>())
                                {
                                    DbContext.carbonx_DeviceYearValues.Add(new carbonx_DeviceYearValues() { carbonx_Device = device, carbonx_Year = companyYear.carbonx_Year, CalculationLabel = label });
                                }
                            }

                        }
                    }
                }

            }
            // All new rows are saved in one call at the end.
            await DbContext.SaveChangesAsync();


        }

        public override async Task<IEnumerable<DeviceDto>> AddOrUpdateItemsAsync(IEnumerable<DeviceDto> items, bool deleteMissingItems)
        {
            // An Id of zero or less marks a device that is not yet stored.
            var newItems = items.Where(x => x.Id <= 0).ToList();
            var newEntites = Mapper.Map<IEnumerable<carbonx_Device>>(newItems);
            DbContext.carbonx_Device.AddRange(newEntites);
            // The base method only gets devices that already exist; new ones were added to the
            // context directly above.
            var result = await base.AddOrUpdateItemsAsync(items.Except(newItems), deleteMissingItems);
            // Saving first gives the new devices their Ids and puts them in the database, so the
            // query in CreateMissingDeviceYearValuesAsync finds them.
            await DbContext.SaveChangesAsync();
            await CreateMissingDeviceYearValuesAsync();
            // New entities are mapped after the save so their DTOs carry the generated Ids. New
            // devices come first, then the updated ones.
            var allDevices = new List<DeviceDto>(Mapper.Map<IEnumerable<DeviceDto>>(newEntites));
            allDevices.AddRange(result);
            return allDevices;
        }



        public override async Task<DeleteObjectResult> DeleteItemAsync(DeviceDto item)
        {
            var device = DbContext.carbonx_Device.SingleOrDefault(x => x.Id == item.Id);
            if (device == null)
            {
                return DeleteObjectResult.NotFound;
            }
            //delete DeviceYearValues
            var deviceYearValues = await DbContext.carbonx_DeviceYearValues.Where(x => x.DeviceId == device.Id).ToListAsync();
            //delete PeriodInput
            var periodInput = await DbContext.carbonx_PeriodInput.Where(x => x.DeviceId == device.Id).ToListAsync();

            // Rows that point at the device are removed and saved before the device itself.
            DbContext.carbonx_PeriodInput.RemoveRange(periodInput);
            await DbContext.SaveChangesAsync();

            DbContext.carbonx_DeviceYearValues.RemoveRange(deviceYearValues);
            await DbContext.SaveChangesAsync();

            DbContext.carbonx_Device.Remove(device);
            await DbContext.SaveChangesAsync();


            return DeleteObjectResult.ObjectDeleted;
        }
    }
}
