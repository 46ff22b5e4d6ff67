/*
 * Holds one process-wide wrapper around a SimpleInjector container and resolves services from it.
 * InitialiseServiceLocatorContainer must be called once before Instance is read, and the wrapper
 * itself is built lazily on the first Instance access.
 */
using System;
using SimpleInjector;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
	public sealed class ServiceLocator
	{
		private static Lazy<ServiceLocator> _lazy;

		private readonly Container _container;

		public static ServiceLocator Instance
		{
			get
			{
				// Before initialisation _lazy is null, so reading Instance throws rather than
				// returning null.
				if (_lazy?.Value == null)
				{
					throw new InvalidOperationException("Service locator has not been initialised.");
				}

				return _lazy.Value;
			}
		}

		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ServiceLocator));

		public static void InitialiseServiceLocatorContainer(Container container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			// A second call throws even when it is passed the same container.
			if (_lazy != null)
			{
				throw new InvalidOperationException("Attempt to initialise Service locator more than once.");
			}

			_lazy = new Lazy<ServiceLocator>(() => new ServiceLocator(container));
		}

		private ServiceLocator(Container container)
		{
			_container = container;
		}

		[Obsolete("Avoid usage where possible!")]
		public T GetInstance<T>()
			where T : class
		{
			if (_container == null)
			{
				throw new InvalidOperationException("Service locator has not been initialised.");
			}

			// Resolution, lifetimes and the handling of unregistered types are left to the
			// container.
			return _container.GetInstance<T>();
		}
	}
}
