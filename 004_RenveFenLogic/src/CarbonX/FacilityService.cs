using AutoMapper;
using System;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.Data;
using EntityType = RenveFen.Framework.Model.Entities.carbonx_Facility;
using DtoType = RenveFen.Data.DTO.CarbonX.FacilityDto;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Provides services for managing Facility entities, including item deletion that also removes the facility's
    /// activities.
    /// </summary>
    /// <remarks>FacilityService extends InternalGenericEditorService to offer CRUD functionality for Facility data.
    /// Deleting a facility first deletes each of its activities in turn through the activity service and then deletes
    /// the facility itself.</remarks>
    public class FacilityService : InternalGenericEditorService<DtoType, EntityType>
    {
        /// <summary>
        /// Held only to delete a facility's activities before the facility itself; no other member
        /// uses it.
        /// </summary>
        private readonly ActivityService _activityService;

        /// <summary>
        /// Initializes a new instance of the FacilityService class using the specified database context, object
        /// mapper and activity service.
        /// </summary>
        /// <param name="db">The database context used to access and persist facility data.</param>
        /// <param name="mapper">The object mapper used to transform data models between domain entities and data transfer objects.</param>
        /// <param name="activityService">The service used to delete the activities of a facility.</param>
        public FacilityService(IRenveFenDbContext db, IMapper mapper, ActivityService activityService) : base(db, mapper)
        {
            this._activityService = activityService;
        }

        /// <summary>
        /// Supplies the set the inherited editor operations read and write for facilities.
        /// </summary>
        protected override System.Data.Entity.DbSet<EntityType> GetTargetSet()
        {
            return DbContext.carbonx_Facility;
        }

        /// <summary>
        /// Activities are deleted one at a time, each awaited before the next, so their deletes
        /// never overlap. If one throws, the remaining activities and the facility are not deleted,
        /// and activities already deleted stay deleted.
        /// </summary>
        public override async Task<DeleteObjectResult> DeleteItemAsync(DtoType facility)
        {
            // Activities must already be loaded on the DTO; a null collection makes the loop throw
            // before anything is deleted, and an empty one goes straight to the facility delete.
            foreach (var activity in facility.Activities)
                await this._activityService.DeleteItemAsync(activity);
            // Runs last so the facility is removed only after every activity delete has completed.
            return await base.DeleteItemAsync(facility);
        }
    }
}
