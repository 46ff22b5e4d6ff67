/*
 * Pairs an authentication provider value with a flag for whether it is active, built with the
 * parameterless constructor and filled through its settable properties.
 */
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
	public class AuthenticationProviderActiveStatus
	{
		#region Fields
		private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AuthenticationProviderActiveStatus));
		private AuthenticationProviders _authenticationProvider;
		/// <summary>
		/// Stays false until Active is set, because a bool field defaults to false.
		/// </summary>
		private bool _active;
		#endregion

		#region Constructor
		public AuthenticationProviderActiveStatus()
		{
		}
		#endregion

		#region Properties
		public AuthenticationProviders AuthenticationProvider
		{
			get
			{
				return _authenticationProvider;
			}
			set
			{
				_authenticationProvider = value;
			}
		}

		public bool Active
		{
			get
			{
				return _active;
			}
			set
			{
				_active = value;
			}
		}
		#endregion
	}
}
