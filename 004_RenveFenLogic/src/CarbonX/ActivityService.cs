/*
 * Edits activity records through the generic editor service, with the carbonx_Activity set of the
 * database context as its target. Deleting an activity first deletes each of its devices through
 * the device service, one at a time, and only then deletes the activity itself.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using data = RenveFen.Data.DTO.CarbonX.ActivityDto;
using entity = RenveFen.Framework.Model.Entities.carbonx_Activity;

namespace RenveFen.Logic.CarbonX
{
    public class ActivityService : InternalGenericEditorService<data, entity>
    {
        private static LoggerAdapter _L = LogManagerAdapter.GetLogger(typeof(ActivityService));

        private readonly DeviceService _deviceService;

        public ActivityService(IRenveFenDbContext db, IMapper mapper, DeviceService deviceService) : base(db, mapper)
        {
            _deviceService = deviceService;
        }

        protected override System.Data.Entity.DbSet<entity> GetTargetSet()
        {
            return DbContext.carbonx_Activity;
        }

        public override async Task<DeleteObjectResult> DeleteItemAsync(data activityDto)
        {
            // Each device delete is awaited before the next one starts. The device results are
            // discarded, so the caller sees only the activity's own delete result.
            foreach(var device in activityDto.Devices)
            {
                await _deviceService.DeleteItemAsync(device);
            }

            return await base.DeleteItemAsync(activityDto);
        }
    }
}
