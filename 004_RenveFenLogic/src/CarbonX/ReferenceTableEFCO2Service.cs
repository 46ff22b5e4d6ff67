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
    /// Editor service for the CO2 emission-factor reference table; reading and writing come from
    /// the generic base, and this class only supplies the target set.
    /// </summary>
    public class ReferenceTableEFCO2Service : InternalGenericEditorService<ReferenceTableEFCO2Dto, carbonx_ReferenceTableEFCO2>
    {
        // Logger setup
#pragma warning disable IDE1006
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ReferenceTableEFCO2Service));
#pragma warning restore IDE1006

        /// <summary>
        /// Service that exposes reading and writing to carbonx_ReferenceTableEFCO2
        /// </summary>
        /// <param name="db">Database</param>
        /// <param name="mapper">Mapper</param>
        public ReferenceTableEFCO2Service(IRenveFenDbContext db, AutoMapper.IMapper mapper) : base(db, mapper) 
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
        protected override DbSet<carbonx_ReferenceTableEFCO2> GetTargetSet()
        {
            // Returns the context's own set rather than a filtered query, so the base operates on
            // every row of the table.
            using (_log.EnterMethod().EnterScope(LogLevel.Level2))
                return LogReturnValue(DbContext.carbonx_ReferenceTableEFCO2);
        }
    }
}
