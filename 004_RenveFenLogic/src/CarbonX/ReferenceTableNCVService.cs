/*
 * Exposes the context's carbonx_ReferenceTableNCV set to an InternalGenericEditorService typed
 * with ReferenceTableNCVDto. The constructor passes the database context and mapper to the base
 * class. GetTargetSet returns the entity set. Both members trace entry, values and exit through a
 * shared static logger.
 */
using AutoMapper;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CarbonX;
using Serilog;
using System;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Logic;
using System.Web.Security;
using System.Data.Entity;
using RenveFen.Logic.CarbonX;
using RenveFen.Framework.Model;


using RenveFen.Framework.Model.Entities;


using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    public class ReferenceTableNCVService : InternalGenericEditorService<ReferenceTableNCVDto, RenveFen.Framework.Model.Entities.carbonx_ReferenceTableNCV>
    {
        #region Logger initialization

        /// <summary>
        /// Every call uses the null-conditional operator, so tracing is skipped if no logger was
        /// obtained.
        /// </summary>
        static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (ReferenceTableNCVService));

        #endregion Logger

        public ReferenceTableNCVService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
         {
            Logger?.Enter(3);
            Logger?.VarTrace("db", db);
            Logger?.VarTrace("mapper", mapper);

            Logger?.Leave(3);
        }

        protected override System.Data.Entity.DbSet<RenveFen.Framework.Model.Entities.carbonx_ReferenceTableNCV> GetTargetSet()
        {
            Logger?.Enter(2);

            System.Data.Entity.DbSet<RenveFen.Framework.Model.Entities.carbonx_ReferenceTableNCV> result;

            try
            {
                result = DbContext.carbonx_ReferenceTableNCV;

                Logger?.VarTrace("result", result);

            }
            catch (Exception e)
            {
                Logger?.VarTraceException("e", e);
                // The bare throw rethrows after tracing and keeps the original stack trace.
                throw;
            }

            Logger?.Leave(2, result);
            return result;
        }
    }
}
