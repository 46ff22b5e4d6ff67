using System;
using System.Net;
using System.Text;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.Credentials
{
    public static class NetworkCredentialExtensions
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter tracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(NetworkCredentialExtensions));
        public static string BasicEncoded(this NetworkCredential networkCredential)
        {
            var parameters = new object[] {               networkCredential             };

            var parameterNames = new[] {
                "networkCredential" };
            var parameterTuples = new[] {
                Tuple.Create("traceLevel", "1") };
            long start = 0;
            // The parameter array holding the credential object is offered to ShouldTrace and
            // TraceEnter; start stays 0 when this check is false.
            if (tracer.ShouldTrace("BasicEncoded(NetworkCredential)", parameterTuples, parameterNames, parameters))
            {
                tracer.TraceEnter("BasicEncoded(NetworkCredential)", parameterTuples, parameterNames, parameters);
                start = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string r;
            try
            {
                // Encoding.UTF8 keeps non-ASCII characters, so such names or
                // passwords are encoded unaltered. A null Password adds nothing after the colon. A
                // null networkCredential throws NullReferenceException, which is traced and
                // rethrown.
                r = Convert.ToBase64String(Encoding.UTF8.GetBytes(networkCredential.UserNameWithDomain() + ":" + networkCredential.Password));
            }
            catch (Exception e)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { e };
                if (tracer.ShouldTrace("BasicEncoded(NetworkCredential)", parameterTuples, exceptionNames, exceptionValues))
                {
                    tracer.TraceLeave("BasicEncoded(NetworkCredential)", parameterTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // The leave trace receives "***" in place of r, so the encoded string is not passed to
            // the tracer from here, while the real value is still returned.
            var resultNames = new string[] { null };
            var resultValues = new object[] { "***" };
            if (tracer.ShouldTrace("BasicEncoded(NetworkCredential)", parameterTuples, resultNames, resultValues))
            {
                tracer.TraceLeave("BasicEncoded(NetworkCredential)", parameterTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return r;
        }

        public static string UserNameWithDomain(this NetworkCredential networkCredential)
        {

            var parameters = new object[] {               networkCredential             };

            var parameterNames = new[] {
                "networkCredential" };
            var parameterTuples = new[] {
                Tuple.Create("traceLevel", "1") };
            long start = 0;
            if (tracer.ShouldTrace("UserNameWithDomain(NetworkCredential)", parameterTuples, parameterNames, parameters))
            {
                tracer.TraceEnter("UserNameWithDomain(NetworkCredential)", parameterTuples, parameterNames, parameters);
                start = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string r;
            try
            {
                if (!string.IsNullOrWhiteSpace(networkCredential.Domain))
                {
                    r = networkCredential.Domain + @"\" + networkCredential.UserName;
                }
                else
                {
                    r = networkCredential.UserName;
                }
            }
            catch (Exception e)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { e };
                if (tracer.ShouldTrace("UserNameWithDomain(NetworkCredential)", parameterTuples, exceptionNames, exceptionValues))
                {
                    tracer.TraceLeave("UserNameWithDomain(NetworkCredential)", parameterTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // Unlike BasicEncoded, this passes the real result r to the tracer.
            var resultNames = new string[] { null };
            var resultValues = new object[] { r };
            if (tracer.ShouldTrace("UserNameWithDomain(NetworkCredential)", parameterTuples, resultNames, resultValues))
            {
                tracer.TraceLeave("UserNameWithDomain(NetworkCredential)", parameterTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return r;
        }

    }
}
