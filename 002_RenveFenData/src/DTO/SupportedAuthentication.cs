/*
 * Holds the settings for one authentication provider: which provider it is, its client, tenant,
 * audience, authority and redirect URL strings, and whether it is active. Each property reads and
 * writes its own private field directly, with no validation or conversion, so any value, null
 * included, is stored as given.
 */
using System;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;
using EnumsNET;

namespace RenveFen.Data.DTO
{
    public class SupportedAuthentication
    {
        private AuthenticationProviders _Id;
        private String _ClientId;
        private String _TenantId;
        private String _Audience;
        private String _Authority;
        private String _RedirectUrl;
        /// <summary>
        /// Stays false until set, so a new instance counts as inactive.
        /// </summary>
        private Boolean _Active;

        public AuthenticationProviders Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }
        public String ClientId
        {
            get
            {
                return _ClientId;
            }
            set
            {
                _ClientId = value;
            }
        }
        public String TenantId
        {
            get
            {
                return _TenantId;
            }
            set
            {
                _TenantId = value;
            }
        }
        public String Audience
        {
            get
            {
                return _Audience;
            }
            set
            {
                _Audience = value;
            }
        }
        public String Authority
        {
            get
            {
                return _Authority;
            }
            set
            {
                _Authority = value;
            }
        }
        public String RedirectUrl
        {
            get
            {
                return _RedirectUrl;
            }
            set
            {
                _RedirectUrl = value;
            }
        }
        public Boolean Active
        {
            get
            {
                return _Active;
            }
            set
            {
                _Active = value;
            }
        }

        /// <summary>
        /// Leaves every field at its language default: null strings, false for Active, and the zero
        /// value of the enum for Id; callers fill the properties afterwards, for example with an
        /// object initializer.
        /// </summary>
        public SupportedAuthentication()
        {
        }

        /// <summary>
        /// Created once for the type when the class is first used, and shared by all instances.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(SupportedAuthentication));
    }
}
