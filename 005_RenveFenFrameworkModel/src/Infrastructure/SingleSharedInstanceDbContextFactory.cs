/*
 * Implements IDbContextFactory by returning the one context given to the constructor on every
 * call, so all callers of this factory share that single instance.
 */
using System.Data.Entity.Migrations.History;

namespace RenveFen.Framework.Model.Infrastructure
{
    public class SingleSharedInstanceDbContextFactory : IDbContextFactory
    {
        private readonly IRenveFenDbContext _dbContext;

        public SingleSharedInstanceDbContextFactory(IRenveFenDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IRenveFenDbContext GetContextInstance()
        {
            return _dbContext;
        }
    }
}
