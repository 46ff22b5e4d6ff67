/*
 * Implements IDbContextFactory by asking the SimpleInjector container for IRenveFenDbContext on
 * every call, so the container's registered lifestyle decides whether callers share one context.
 */
using SimpleInjector;

namespace RenveFen.Framework.Model.Infrastructure
{
    public class ContainerResolvedDbContextFactory : IDbContextFactory
    {
        private readonly Container _container;

        public ContainerResolvedDbContextFactory(Container container)
        {
            _container = container;
        }

        public IRenveFenDbContext GetContextInstance()
        {
            return _container.GetInstance<IRenveFenDbContext>();
        }
    }
}
