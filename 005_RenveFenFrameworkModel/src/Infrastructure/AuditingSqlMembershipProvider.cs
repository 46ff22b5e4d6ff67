/*
 * Wraps the SQL membership provider so that seven account operations are traced on entry and exit
 * through a Serilog-based logger adapter and recorded as audit events through AuditScope.Log. Each
 * override calls TraceEnter with parallel name and value arrays, then calls the base
 * implementation, then writes an audit record and calls TraceLeave with the result. On an
 * exception it traces the exception instead and rethrows it unchanged. Five overrides audit only
 * when the base call reports success, while ResetPassword and UpdateUser audit whenever the base
 * call returns. Passwords and answers are replaced by a placeholder before they reach the trace.
 */
using Audit.Core;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web.Security;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Infrastructure
{
    public class AuditingSqlMembershipProvider : SqlMembershipProvider
    {
        // tracer
        static LoggerAdapter AuditingSqlMembershipProviderTracer = LogManagerAdapter.GetLogger(typeof(AuditingSqlMembershipProvider));

        /// <summary>
        /// Stands in for passwords, answers and the generated reset password in trace values, so
        /// the real secrets are never passed to the logger.
        /// </summary>
        private const string Hidden = "(hidden)";

        /// <summary>
        /// Builds a new single-entry configuration array on every call; the same pair is handed to
        /// ShouldTrace and to the enter and leave calls.
        /// </summary>
        private static Tuple<string, string>[] TraceConfiguration()
        {
            return new[] { Tuple.Create("traceLevel", "1") };
        }

        /// <summary>
        /// Returns 0 when the adapter declines to trace, and otherwise returns the current
        /// Stopwatch tick count, which callers pass back to TraceLeave as the start time. The names
        /// and values arrays must line up index by index.
        /// </summary>
        private static long TraceEnter(string method, string[] names, object[] values)
        {
            var configuration = TraceConfiguration();
            if (!AuditingSqlMembershipProviderTracer.ShouldTrace(method, configuration, names, values))
                return 0;
            AuditingSqlMembershipProviderTracer.TraceEnter(method, configuration, names, values);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// ShouldTrace is asked again with the leave-time names and values, so a leave can be
        /// traced even when the matching enter was not, in which case start is 0.
        /// </summary>
        private static void TraceLeave(string method, long start, string[] names, object[] values)
        {
            var configuration = TraceConfiguration();
            if (AuditingSqlMembershipProviderTracer.ShouldTrace(method, configuration, names, values))
                AuditingSqlMembershipProviderTracer.TraceLeave(method, configuration, start, Stopwatch.GetTimestamp(), names, values);
        }

        /// <summary>
        /// Reports a failure as a leave with the single pseudo-parameter "$exception", so the
        /// elapsed time is still recorded.
        /// </summary>
        private static void TraceException(string method, long start, Exception ex)
        {
            TraceLeave(method, start, new[] { "$exception" }, new object[] { ex });
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            const string method = "ChangePassword(String, String, String)";
            // The username is traced as given, while both passwords appear only as the
            // placeholder.
            long start = TraceEnter(method,
                new[] { "username", "oldPassword", "newPassword" },
                new object[] { username, Hidden, Hidden });

            #region body
                bool result;
                try
                {
                    result = base.ChangePassword(username, oldPassword, newPassword);
                    if (result)
                        AuditScope.Log("aspnet_membership:ChangePassword", new { user = username, oldPassword = "(hidden)", newPassword = "(hidden)" });
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    // Plain throw keeps the original stack trace. Because the normal TraceLeave
                    // below is skipped, each call is traced as left exactly once, either here or
                    // there.
                    throw;
                }
                // A null name marks the entry as the method's return value.
                TraceLeave(method, start, new string[] { null }, new object[] { result });
                return result;
            #endregion
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
            string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            const string method = "CreateUser(String, String, String, String, String, Boolean, Object, out MembershipCreateStatus&)";
            long start = TraceEnter(method,
                new[] { "username", "password", "email", "passwordQuestion", "passwordAnswer", "isApproved", "providerUserKey" },
                new object[] { username, Hidden, email, passwordQuestion, Hidden, isApproved, providerUserKey });

            #region body
                MembershipUser result;
                try
                {
                    result = base.CreateUser(username, password, email, passwordQuestion, passwordAnswer,
                            isApproved, providerUserKey, out status);
                    // The base call returns null when creation fails, and status then says why, so
                    // only created users are audited. The audit payload hides the password
                    // question, though the trace above shows it.
                    if (result != null)
                        AuditScope.Log("aspnet_membership:CreateUser", new { user = username, password = "(hidden)", email = email, passwordQuestion = "(hidden)", passwordAnswer = "(hidden)", isApproved = isApproved, providerUserKey = providerUserKey, status = status });
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    throw;
                }
                // The out status is traced next to the returned user, so a failed creation still
                // shows its reason in the trace.
                TraceLeave(method, start, new[] { null, "status" }, new object[] { result, status });
                return result;
            #endregion
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            const string method = "DeleteUser(String, Boolean)";
            long start = TraceEnter(method,
                new[] { "username", "deleteAllRelatedData" },
                new object[] { username, deleteAllRelatedData });

            #region body
                bool result;
                try
                {
                    result = base.DeleteUser(username, deleteAllRelatedData);
                    // Audits only when the base call reports that the user was deleted; the
                    // deleteAllRelatedData flag is recorded as well.
                    if (result)
                        AuditScope.Log("aspnet_membership:DeleteUser", new { username = username, deleteAllRelatedData = deleteAllRelatedData });
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    throw;
                }
                TraceLeave(method, start, new string[] { null }, new object[] { result });
                return result;
            #endregion
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            const string method = "ChangePasswordQuestionAndAnswer(String, String, String, String)";
            long start = TraceEnter(method,
                new[] { "username", "password", "newPasswordQuestion", "newPasswordAnswer" },
                new object[] { username, Hidden, newPasswordQuestion, Hidden });

            #region body
                bool result;
                try
                {
                    result = base.ChangePasswordQuestionAndAnswer(username, password, newPasswordQuestion, newPasswordAnswer);
                    // The audit record carries only the username; the new question and answer are
                    // left out.
                    if (result)
                        AuditScope.Log("aspnet_membership:ChangePasswordQuestionAndAnswer", new { user = username });
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    throw;
                }
                TraceLeave(method, start, new string[] { null }, new object[] { result });
                return result;
            #endregion
        }

        public override string ResetPassword(string username, string passwordAnswer)
        {
            const string method = "ResetPassword(String, String)";
            long start = TraceEnter(method,
                new[] { "username", "passwordAnswer" },
                new object[] { username, Hidden });

            #region body
                string result;
                try
                {
                    result = base.ResetPassword(username, passwordAnswer);
                    // Audits on every return from the base call, with no check on the result.
                    AuditScope.Log("aspnet_membership:ResetPassword", new { user = username });
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    throw;
                }
                // The result is the newly generated password, so the trace records the placeholder
                // in its place.
                TraceLeave(method, start, new string[] { null }, new object[] { Hidden });
                return result;
            #endregion
        }

        public override bool UnlockUser(string username)
        {
            const string method = "UnlockUser(String)";
            long start = TraceEnter(method,
                new[] { "username" },
                new object[] { username });

            #region body
                bool result;
                try
                {
                    // Audits only when the base call reports that the user was unlocked.
                    result = base.UnlockUser(username);
                    if (result)
                        AuditScope.Log("aspnet_membership:UnlockUser", new { user = username });
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    throw;
                }
                TraceLeave(method, start, new string[] { null }, new object[] { result });
                return result;
            #endregion
        }

        public override void UpdateUser(MembershipUser user)
        {
            const string method = "UpdateUser(MembershipUser)";
            long start = TraceEnter(method,
                new[] { "user" },
                new object[] { user });

            #region body
                try
                {
                    base.UpdateUser(user);
                    // The whole MembershipUser object is handed to the audit log. The base call
                    // returns nothing, so reaching this line is the only sign of success.
                    AuditScope.Log("aspnet_membership:UpdateUser", user);
                }
                catch (Exception ex)
                {
                    TraceException(method, start, ex);
                    throw;
                }
                // Null name and value arrays are passed because the method returns nothing to
                // report.
                TraceLeave(method, start, null, null);
            #endregion
        }
    }
}
