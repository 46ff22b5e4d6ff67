/*
 * Holds one mail server's settings: whether to use it, its address, port, SSL flag and type,
 * authentication flag, domain, user name, password and sender address. Every property accessor
 * wraps its field access in tracing. TraceEnter asks the shared logger whether to trace, logs
 * entry if so and returns a Stopwatch timestamp. The field is then read or written. On an
 * exception TraceFailure logs it and rethrows; otherwise TraceReturn or TraceLeave logs the exit
 * with the start timestamp. The password is replaced by a mask in both its traced argument and its
 * traced result.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Communications
{
    /// <summary>
    /// Because this is a struct, assigning or passing it by value copies all ten fields, so setting
    /// a property on a copy leaves the original unchanged.
    /// </summary>
    public struct EmailServerInfo
    {
        #region "Private Variables"
        /// <summary>
        /// Backing fields are reached only through the traced properties; in a default instance the
        /// strings are null, the flags false and the port 0.
        /// </summary>
        private bool m_useServer;
        private string m_address;
        private int m_port;
        private bool m_useSSL;
        private string m_sslType;
        private bool m_useAuthentication;
        private string m_domain;
        private string m_userName;
        private string m_password;
        private string m_fromEmailAddress;
        #endregion //Private Variables

        /// <summary>
        /// Substituted for the password in trace output, so the real value reaches the logger
        /// neither as a setter argument nor as a getter result.
        /// </summary>
        private const string MaskedValue = "****";

        /// <summary>
        /// Indicates whether server settings are being used
        /// </summary>
        public bool UseServer
        {
            // The try covers only the field access, so a failure is traced and then rethrown with
            // its original stack, and the exit trace runs only on success.
            get { long startTicks = TraceEnter("get_UseServer()", null, null); bool result; try { result = this.m_useServer; } catch (Exception exception) { TraceFailure("get_UseServer()", startTicks, exception); throw; } TraceReturn("get_UseServer()", startTicks, result); return result; }
            // Setters log the incoming value under the name value on entry, and pass null names
            // and values on exit because there is no result.
            set { long startTicks = TraceEnter("set_UseServer(Boolean)", new[] { "value" }, new object[] { value }); try { this.m_useServer = value; } catch (Exception exception) { TraceFailure("set_UseServer(Boolean)", startTicks, exception); throw; } TraceLeave("set_UseServer(Boolean)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the server address 
        /// </summary>
        public string Address
        {
            get { long startTicks = TraceEnter("get_Address()", null, null); string result; try { result = this.m_address; } catch (Exception exception) { TraceFailure("get_Address()", startTicks, exception); throw; } TraceReturn("get_Address()", startTicks, result); return result; }
            set { long startTicks = TraceEnter("set_Address(String)", new[] { "value" }, new object[] { value }); try { this.m_address = value; } catch (Exception exception) { TraceFailure("set_Address(String)", startTicks, exception); throw; } TraceLeave("set_Address(String)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the server port number
        /// </summary>
        public int Port
        {
            get { long startTicks = TraceEnter("get_Port()", null, null); int result; try { result = this.m_port; } catch (Exception exception) { TraceFailure("get_Port()", startTicks, exception); throw; } TraceReturn("get_Port()", startTicks, result); return result; }
            // No range check is made; any int, including 0 or a negative number, is stored as
            // given.
            set { long startTicks = TraceEnter("set_Port(Int32)", new[] { "value" }, new object[] { value }); try { this.m_port = value; } catch (Exception exception) { TraceFailure("set_Port(Int32)", startTicks, exception); throw; } TraceLeave("set_Port(Int32)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the whether or not to use SSL
        /// </summary>
        public bool UseSSL
        {
            get { long startTicks = TraceEnter("get_UseSSL()", null, null); bool result; try { result = this.m_useSSL; } catch (Exception exception) { TraceFailure("get_UseSSL()", startTicks, exception); throw; } TraceReturn("get_UseSSL()", startTicks, result); return result; }
            set { long startTicks = TraceEnter("set_UseSSL(Boolean)", new[] { "value" }, new object[] { value }); try { this.m_useSSL = value; } catch (Exception exception) { TraceFailure("set_UseSSL(Boolean)", startTicks, exception); throw; } TraceLeave("set_UseSSL(Boolean)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the type of SSL to use
        /// </summary>
        public string SslType
        {
            get { long startTicks = TraceEnter("get_SslType()", null, null); string result; try { result = this.m_sslType; } catch (Exception exception) { TraceFailure("get_SslType()", startTicks, exception); throw; } TraceReturn("get_SslType()", startTicks, result); return result; }
            // Stored independently of UseSSL; nothing in this type ties the two values together.
            set { long startTicks = TraceEnter("set_SslType(String)", new[] { "value" }, new object[] { value }); try { this.m_sslType = value; } catch (Exception exception) { TraceFailure("set_SslType(String)", startTicks, exception); throw; } TraceLeave("set_SslType(String)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the whether or not to use Authentication
        /// </summary>
        public bool UseAuthentication
        {
            get { long startTicks = TraceEnter("get_UseAuthentication()", null, null); bool result; try { result = this.m_useAuthentication; } catch (Exception exception) { TraceFailure("get_UseAuthentication()", startTicks, exception); throw; } TraceReturn("get_UseAuthentication()", startTicks, result); return result; }
            set { long startTicks = TraceEnter("set_UseAuthentication(Boolean)", new[] { "value" }, new object[] { value }); try { this.m_useAuthentication = value; } catch (Exception exception) { TraceFailure("set_UseAuthentication(Boolean)", startTicks, exception); throw; } TraceLeave("set_UseAuthentication(Boolean)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the server Domain
        /// </summary>
        public string Domain
        {
            get { long startTicks = TraceEnter("get_Domain()", null, null); string result; try { result = this.m_domain; } catch (Exception exception) { TraceFailure("get_Domain()", startTicks, exception); throw; } TraceReturn("get_Domain()", startTicks, result); return result; }
            set { long startTicks = TraceEnter("set_Domain(String)", new[] { "value" }, new object[] { value }); try { this.m_domain = value; } catch (Exception exception) { TraceFailure("set_Domain(String)", startTicks, exception); throw; } TraceLeave("set_Domain(String)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the server user name
        /// </summary>
        public string UserName
        {
            get { long startTicks = TraceEnter("get_UserName()", null, null); string result; try { result = this.m_userName; } catch (Exception exception) { TraceFailure("get_UserName()", startTicks, exception); throw; } TraceReturn("get_UserName()", startTicks, result); return result; }
            // Domain and user name are traced exactly as given; only the password goes through
            // MaskedValue.
            set { long startTicks = TraceEnter("set_UserName(String)", new[] { "value" }, new object[] { value }); try { this.m_userName = value; } catch (Exception exception) { TraceFailure("set_UserName(String)", startTicks, exception); throw; } TraceLeave("set_UserName(String)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the server password
        /// </summary>
        public string Password
        {
            // The caller still receives the real field value in result; only the trace sees
            // MaskedValue, so the return statement must keep returning result.
            get { long startTicks = TraceEnter("get_Password()", null, null); string result; try { result = this.m_password; } catch (Exception exception) { TraceFailure("get_Password()", startTicks, exception); throw; } TraceReturn("get_Password()", startTicks, MaskedValue); return result; }
            // The parameter is still traced under the name value, but its logged value is always
            // the mask, whatever was passed, null included.
            set { long startTicks = TraceEnter("set_Password(String)", new[] { "value" }, new object[] { MaskedValue }); try { this.m_password = value; } catch (Exception exception) { TraceFailure("set_Password(String)", startTicks, exception); throw; } TraceLeave("set_Password(String)", startTicks, null, null); }
        }

        /// <summary>
        /// Indicates the email address of the sender of the email
        /// </summary>
        public string FromEmailAddress
        {
            get { long startTicks = TraceEnter("get_FromEmailAddress()", null, null); string result; try { result = this.m_fromEmailAddress; } catch (Exception exception) { TraceFailure("get_FromEmailAddress()", startTicks, exception); throw; } TraceReturn("get_FromEmailAddress()", startTicks, result); return result; }
            set { long startTicks = TraceEnter("set_FromEmailAddress(String)", new[] { "value" }, new object[] { value }); try { this.m_fromEmailAddress = value; } catch (Exception exception) { TraceFailure("set_FromEmailAddress(String)", startTicks, exception); throw; } TraceLeave("set_FromEmailAddress(String)", startTicks, null, null); }
        }

        /// <summary>
        /// Builds a fresh single-entry configuration on each call, pairing the key traceLevel with
        /// the text 5, and hands it to both the logger's ShouldTrace check and its trace calls.
        /// </summary>
        private static Tuple<string, string>[] TraceConfiguration()
        {
            return new[] { Tuple.Create("traceLevel", "5") };
        }

        /// <summary>
        /// Returns 0 when tracing is off so callers still have a start value to pass on; when on,
        /// entry is logged before the timestamp is taken, so the measured time excludes that
        /// logging.
        /// </summary>
        private static long TraceEnter(string methodInfo, string[] paramNames, object[] paramValues)
        {
            Tuple<string, string>[] configuration = TraceConfiguration();
            if (!Pub_logger.ShouldTrace(methodInfo, configuration, paramNames, paramValues))
            {
                return 0;
            }
            Pub_logger.TraceEnter(methodInfo, configuration, paramNames, paramValues);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Decides again with the exit's own names and values instead of reusing the entry
        /// decision; when tracing, passes both the start ticks and the current ticks so the logger
        /// can work out elapsed time.
        /// </summary>
        private static void TraceLeave(string methodInfo, long startTicks, string[] paramNames, object[] paramValues)
        {
            Tuple<string, string>[] configuration = TraceConfiguration();
            if (Pub_logger.ShouldTrace(methodInfo, configuration, paramNames, paramValues))
            {
                Pub_logger.TraceLeave(methodInfo, configuration, startTicks, Stopwatch.GetTimestamp(), paramNames, paramValues);
            }
        }

        /// <summary>
        /// Wraps the result as one unnamed value, with a single null in the names array so the
        /// names and values arrays keep equal length.
        /// </summary>
        private static void TraceReturn(string methodInfo, long startTicks, object returnValue)
        {
            TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { returnValue });
        }

        /// <summary>
        /// Reports the exception under the name $exception through the same exit path, so a failed
        /// access is logged as an exit carrying the exception.
        /// </summary>
        private static void TraceFailure(string methodInfo, long startTicks, Exception exception)
        {
            TraceLeave(methodInfo, startTicks, new[] { "$exception" }, new object[] { exception });
        }

        /// <summary>
        /// One logger for the type, created when the static fields are initialized and shared by
        /// every instance and by all the static trace helpers.
        /// </summary>
        private static readonly LoggerAdapter Pub_logger = LogManagerAdapter.GetLogger(typeof(EmailServerInfo));
    }
}
