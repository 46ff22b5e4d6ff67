using AutoMapper;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Tracer;
using EntityType = RenveFen.Framework.Model.Entities.carbonx_ReferenceTableB1;
using DtoType = RenveFen.Data.DTO.CarbonX.ReferenceTableB1Dto;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Provides services for managing ReferenceTableB1 entities.
    /// </summary>
    /// <remarks>Extends InternalGenericEditorService to offer CRUD capabilities for ReferenceTableB1 entities.</remarks>
    public class ReferenceTableB1Service : InternalGenericEditorService<DtoType, EntityType>
    {
        /// <summary>
        /// Initializes a new instance of the ReferenceTableB1Service class using the specified database context and
        /// object mapper.
        /// </summary>
        /// <param name="db">The database context used to access and manage ReferenceTableB1 entities.</param>
        /// <param name="mapper">The object mapper used to transform data between domain models and data transfer objects.</param>
        public ReferenceTableB1Service(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
        {
        }

        /// <summary>
        /// Supplies the set the inherited editor operations act on; every create, read, update and
        /// delete on ReferenceTableB1 entities goes through this set.
        /// </summary>
        protected override System.Data.Entity.DbSet<EntityType> GetTargetSet()
        {
            // Must return the B1 set matching EntityType, since the base class queries whatever
            // set is returned here.
            return DbContext.carbonx_ReferenceTableB1;
        }
    }
}
