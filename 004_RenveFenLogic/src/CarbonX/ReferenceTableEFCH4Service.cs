using System.Data.Entity;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Editor service for the CH4 emission-factor reference table; reading and writing come from
    /// the generic base, and this class only supplies the target set.
    /// </summary>
    public class ReferenceTableEFCH4Service : InternalGenericEditorService<ReferenceTableEFCH4Dto, carbonx_ReferenceTableEFCH4>
    {
        // Logger setup
#pragma warning disable IDE1006
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ReferenceTableEFCH4Service));
#pragma warning restore IDE1006

        /// <summary>
        /// Service that exposes reading and writing to carbonx_ReferenceTableEFCH4
        /// </summary>
        /// <param name="db">Database</param>
        /// <param name="mapper">Mapper</param>
        public ReferenceTableEFCH4Service(IRenveFenDbContext db, AutoMapper.IMapper mapper) : base(db, mapper) 
        {
            // The body only logs the arguments; the base constructor is what stores db and mapper.
            using (_log.EnterMethod().EnterScope(new { db, mapper }, LogLevel.Level3))
            {
            }
        }

        /// <summary>
        /// Obtains the <see cref="DbSet"/> corresponding to the target entity type.
        /// </summary>
        /// <returns>A <see cref="DbSet"/> corresponding to the target entity type</returns>
        protected override DbSet<carbonx_ReferenceTableEFCH4> GetTargetSet()
        {
            // Returns the context's own set rather than a filtered query, so the base operates on
            // every row of the table.
            using (_log.EnterMethod().EnterScope(LogLevel.Level2))
                return LogReturnValue(DbContext.carbonx_ReferenceTableEFCH4);
        }
    }
}
