/*
 * Base for entity services that gives subclasses a database context, a mapper and the requesting
 * user's id. The id is read from the current HTTP request's UserId header and cached per service
 * instance.
 */
using System.Web;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using RenveFen.Framework.Model;

namespace RenveFen.Logic.CarbonX
{
    public abstract class BaseEntityService
    {
        private int? _requestingUserId;

        protected BaseEntityService(IRenveFenDbContext db, IMapper mapper)
        {
            DbContext = db;
            Mapper = mapper;
        }

        protected IRenveFenDbContext DbContext { get; }
        protected IMapper Mapper { get; }

        protected int RequestingUserId
        {
            get
            {
                // The value is trimmed and parsed on the first read. A missing header or
                // non-numeric text throws, and nothing is cached.
                if (_requestingUserId == null)
                    return (int)(_requestingUserId =
                        int.Parse(HttpContext.Current.Request.Headers.Get("UserId").Trim()));

                return _requestingUserId.Value;
            }
        }
    }
}
