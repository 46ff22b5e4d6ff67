using AutoMapper;
using System.Linq;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Tracer;
using EntityType = RenveFen.Framework.Model.Entities.carbonx_ReferenceTableIPCCCodes;
using DtoType = RenveFen.Data.DTO.CarbonX.ReferenceTableIPCCCodeDto;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Provides services for managing ReferenceTableIPCCCodeDto entities.
    /// </summary>
    /// <remarks>ReferenceTableIPCCService extends InternalGenericEditorService to offer CRUD operations for
    /// ReferenceTableIPCCCodeDto data. All public methods are inherited from the base class.</remarks>
    public class ReferenceTableIPCCService : InternalGenericEditorService<DtoType, EntityType>
    {
        /// <summary>
        /// Initializes a new instance of the ReferenceTableIPCCService class using the specified database context and
        /// object mapper.
        /// </summary>
        /// <param name="db">The database context used to access and manage IPCC reference table data.</param>
        /// <param name="mapper">The object mapper used to transform data between domain models and data transfer objects.</param>
        public ReferenceTableIPCCService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
        {
        }

        /// <summary>
        /// Supplies the set the inherited editor operations act on; this service adds no behaviour
        /// beyond choosing the table.
        /// </summary>
        protected override System.Data.Entity.DbSet<EntityType> GetTargetSet()
        {
            // The entity set name ends in Codes while the DTO is ReferenceTableIPCCCodeDto; both
            // must refer to the same table for mapping to work.
            return DbContext.carbonx_ReferenceTableIPCCCodes;
        }
    }
}
