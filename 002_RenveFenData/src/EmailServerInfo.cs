/*
 * Holds one set of mail server settings: whether the server is used, its address, port, SSL flag
 * and type, authentication flag, domain, user name, password and sender address. Every property
 * getter and setter is wrapped in tracing. Each accessor calls TraceEnter with its signature
 * string before touching its field, and TraceLeave afterwards. TraceEnter returns a Stopwatch
 * timestamp, which TraceLeave passes to the logger together with the current timestamp. All
 * instances share one static logger, and the password accessors trace a fixed mask in place of the
 * real value.
 */
namespace RenveFen.Data
{
    using System;
    using System.Diagnostics;
    using RenveFen.Tracer.Serilog.Adapters;
    /// <summary>
    /// Being a struct, each assignment copies all ten fields, so setting a property on a copy
    /// leaves the original unchanged; a default instance has false flags, null strings and port 0.
    /// </summary>
    public struct EmailServerInfo
    {
        /// <summary>
        /// Static, so every instance and every accessor reports through this single logger.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(EmailServerInfo));
        /// <summary>
        /// Traced instead of the password on both get and set, so the actual password is never
        /// handed to the logger.
        /// </summary>
        private const string MaskedValue = "***";
        private bool _isUseServer;
        private string _server;
        private int _port;
        private bool _isSSL;
        private string _sslType;
        private bool _isUseAuthentication;
        private string _domain;
        private string _user;
        private string _password;
        private string _email;

        /// <summary>
        /// Builds a new one-entry configuration array carrying a trace level setting on each call;
        /// TraceEnter and TraceLeave both use it, so they check ShouldTrace with the same settings.
        /// </summary>
        private static Tuple<string, string>[] TraceConfig()
        {
            return new[] { Tuple.Create("traceLevel", "4") };
        }

        /// <summary>
        /// Returns 0 and writes nothing when ShouldTrace rejects the call; otherwise it logs the
        /// entry with the given argument names and values and returns the raw Stopwatch tick count
        /// used as the start time.
        /// </summary>
        private static long TraceEnter(string method, string[] names, object[] values)
        {
            var config = TraceConfig();
            if (!log.ShouldTrace(method, config, names, values))
            {
                return 0;
            }
            log.TraceEnter(method, config, names, values);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Asks ShouldTrace again with the leave-time names and values instead of looking at start;
        /// when tracing passes, both start and the current tick count go to the logger.
        /// </summary>
        private static void TraceLeave(string method, long start, string[] names, object[] values)
        {
            var config = TraceConfig();
            if (log.ShouldTrace(method, config, names, values))
            {
                log.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
        }

        public bool UseServer
        {
            get
            {
                var start = TraceEnter("get_UseServer()", null, null);
                var result = _isUseServer;
                // Getters pass a names array holding one null entry, paired with the result, so
                // the returned value is logged without a parameter name.
                TraceLeave("get_UseServer()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                // Setters log the incoming value under the name "value" on entry, and pass null
                // names and values on leave because nothing is returned.
                var start = TraceEnter("set_UseServer(Boolean)", new[] { "value" }, new object[] { value });
                _isUseServer = value;
                TraceLeave("set_UseServer(Boolean)", start, null, null);
            }
        }
        public string Address
        {
            get
            {
                var start = TraceEnter("get_Address()", null, null);
                var result = _server;
                TraceLeave("get_Address()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_Address(String)", new[] { "value" }, new object[] { value });
                // The string is stored as given; null or empty is accepted without a check.
                _server = value;
                TraceLeave("set_Address(String)", start, null, null);
            }
        }
        public int Port
        {
            get
            {
                var start = TraceEnter("get_Port()", null, null);
                var result = _port;
                TraceLeave("get_Port()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_Port(Int32)", new[] { "value" }, new object[] { value });
                // Any int is stored as given; the value is not checked against a port range.
                _port = value;
                TraceLeave("set_Port(Int32)", start, null, null);
            }
        }
        public bool UseSSL
        {
            get
            {
                var start = TraceEnter("get_UseSSL()", null, null);
                var result = _isSSL;
                TraceLeave("get_UseSSL()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_UseSSL(Boolean)", new[] { "value" }, new object[] { value });
                _isSSL = value;
                TraceLeave("set_UseSSL(Boolean)", start, null, null);
            }
        }
        public string SslType
        {
            get
            {
                var start = TraceEnter("get_SslType()", null, null);
                var result = _sslType;
                TraceLeave("get_SslType()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_SslType(String)", new[] { "value" }, new object[] { value });
                // The SSL type is kept as a free string and is stored whatever UseSSL is set to.
                _sslType = value;
                TraceLeave("set_SslType(String)", start, null, null);
            }
        }
        public bool UseAuthentication
        {
            get
            {
                var start = TraceEnter("get_UseAuthentication()", null, null);
                var result = _isUseAuthentication;
                TraceLeave("get_UseAuthentication()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_UseAuthentication(Boolean)", new[] { "value" }, new object[] { value });
                _isUseAuthentication = value;
                TraceLeave("set_UseAuthentication(Boolean)", start, null, null);
            }
        }
        public string Domain
        {
            get
            {
                var start = TraceEnter("get_Domain()", null, null);
                var result = _domain;
                TraceLeave("get_Domain()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_Domain(String)", new[] { "value" }, new object[] { value });
                // Stored whatever UseAuthentication is set to, as are UserName and Password.
                _domain = value;
                TraceLeave("set_Domain(String)", start, null, null);
            }
        }
        public string UserName
        {
            get
            {
                var start = TraceEnter("get_UserName()", null, null);
                var result = _user;
                TraceLeave("get_UserName()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                var start = TraceEnter("set_UserName(String)", new[] { "value" }, new object[] { value });
                _user = value;
                TraceLeave("set_UserName(String)", start, null, null);
            }
        }
        public string Password
        {
            get
            {
                var start = TraceEnter("get_Password()", null, null);
                var result = _password;
                // The real value is returned to the caller, but the logged result is the mask.
                TraceLeave("get_Password()", start, new string[] { null }, new object[] { MaskedValue });
                return result;
            }
            set
            {
                // The entry record shows the mask under the name "value", so the incoming password
                // stays out of the trace.
                var start = TraceEnter("set_Password(String)", new[] { "value" }, new object[] { MaskedValue });
                _password = value;
                TraceLeave("set_Password(String)", start, null, null);
            }
        }
        public string FromEmailAddress
        {
            get
            {
                var start = TraceEnter("get_FromEmailAddress()", null, null);
                var result = _email;
                TraceLeave("get_FromEmailAddress()", start, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                // The sender address is stored as given, with no format check.
                var start = TraceEnter("set_FromEmailAddress(String)", new[] { "value" }, new object[] { value });
                _email = value;
                TraceLeave("set_FromEmailAddress(String)", start, null, null);
            }
        }
    }
}
