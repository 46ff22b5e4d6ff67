using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    public partial class CarbonXCalculationService
    {
        /// <summary>
        /// Creates the device's input on first use, so callers need not check that one exists.
        /// Returns the period's control data as it stands after the save.
        /// </summary>
        public async Task<CarbonXControlDto> UpdateInputUnit(int periodId, int deviceId, string unit)
        {
            // Single throws if no period has this id, so an unknown periodId fails before anything
            // is saved.
            var period = _dbContext.carbonx_Period
                .Include(x => x.carbonx_PeriodInput)
                .Single(x => x.Id == periodId);

            // The lookup is by device among the rows with no gas type, so emissions rows are not
            // matched. SingleOrDefault throws if the period holds two such inputs for one device.
            var input = period.carbonx_PeriodInput.SingleOrDefault(i => i.DeviceId == deviceId && i.GasType == null);

            if (input == null)
            {
                input = new carbonx_PeriodInput
                {
                    ActivityUnit = unit,
                    PeriodId = periodId,
                    DeviceId = deviceId
                };
                period.carbonx_PeriodInput.Add(input);
            }

            input.ActivityUnit = unit;

            await _dbContext.SaveChangesAsync();

            return await GetPeriodControlDataAsync(periodId);
        }
    }
}
