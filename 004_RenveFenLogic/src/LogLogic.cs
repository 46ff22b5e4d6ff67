/*
 * Holds the change-logging entry points of the logic layer and a comparison of calculation
 * workflow states. The LogChange overloads funnel into the string-id form, which runs the change
 * action on the object. The fetch form routes the action through InitHelper.ProxyWithCopyBack, so
 * a tracked copy is edited and its simple values are copied back. LogDelete and the id arguments
 * are only traced, ModifyLockInfo stamps audit fields, and CheckState ranks two workflow states;
 * each method uses the same trace wrapper as InitHelper, with its own logger and level setting.
 */
using System;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
	public static class LogLogic
	{
        private static readonly LoggerAdapter Adapter = LogManagerAdapter.GetLogger(typeof(LogLogic));

        /// <summary>
        /// Does nothing besides tracing; the arguments reach the adapter only when ShouldTrace
        /// accepts them.
        /// </summary>
        internal static void
		LogDelete<T>(string transactionID, T o, int userID)
		{
            const string methodInfo = "LogDelete(String, T, Int32)";
            long startTicks = TraceEnter(methodInfo, new[] { "transactionID", "o", "userID" }, new object[] { transactionID, o, userID });
            try
            {
				TraceLeave(methodInfo, startTicks, null, null);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// Returns 1 when incoming is later in the workflow than current, -1 when it is earlier,
		/// and 0 when both fall in the same group (InvalidOperationException instead when
		/// throwException is true). For example, current Reviewed (index 2) and incoming Approved
		/// (index 4) give 1, and current Approved with incoming New gives -1.
		/// </summary>
		public static int CheckState(string incomingState, string currentState, bool throwException = true)
		{
            const string methodInfo = "CheckState(String, String, Boolean)";
            long startTicks = TraceEnter(methodInfo, new[] { "incomingState", "currentState", "throwException" }, new object[] { incomingState, currentState, throwException });
            try
            {
                // Each inner array is one rank; New and Needs Adjustments share rank 0, so a move
                // between them counts as no change.
                string[][] stateGroups = new[]
                {
                new[] { "New", "Needs Adjustments" },
                new[] { "Review Requested" },
                new[] { "Reviewed" },
                new[] { "Approval Requested" },
                new[] { "Approved" },
            }; int GetStateIndex(string state)
                {
                    for (int i = 0; i < stateGroups.Length; i++)
                        if (stateGroups[i].Contains(state))
                            return i;
                    // Matching is exact and case-sensitive, so an unknown or null state throws
                    // ArgumentException.
                    throw new ArgumentException("Invalid state: " + state);
                }
                // currentState is resolved first, so when both states are invalid the message
                // names the current one.
                var cidx = GetStateIndex(currentState);
                var iidx = GetStateIndex(incomingState);
                int result;
                if (iidx == cidx)
                {
                    if (throwException)
                        throw new InvalidOperationException("This calculation is already '" + currentState + "'.");
                    else
                        result = 0;
                }
                else if (cidx >= iidx)
                    result = -1;
                else
                    result = 1;

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { result });
				return (result);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// Formats the numeric id with ToString and delegates, so both id forms share one path.
		/// </summary>
		internal static void
		LogChange<T>(string transactionID, long itemID, int userID, T o, Action<T> action)
		{
            const string methodInfo = "LogChange(String, Int64, Int32, T, Action`1)";
            long startTicks = TraceEnter(methodInfo, new[] { "transactionID", "itemID", "userID", "o", "action" }, new object[] { transactionID, itemID, userID, o, action });
            try
            {

				LogChange
				(
					transactionID,
					itemID.ToString(),
					userID,
					o,
					action
				);

				TraceLeave(methodInfo, startTicks, null, null);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		internal static void
		LogChange<T>(string transactionID, string itemID, int userID, T o, Action<T> action)
		{
            const string methodInfo = "LogChange(String, String, Int32, T, Action`1)";
            long startTicks = TraceEnter(methodInfo, new[] { "transactionID", "itemID", "userID", "o", "action" }, new object[] { transactionID, itemID, userID, o, action });
            try
            {
                // The action runs directly on o, while transactionID, itemID and userID are only
                // traced; an exception from the action propagates after it is logged.
                action(o);

				TraceLeave(methodInfo, startTicks, null, null);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}

		/// <summary>
		/// Records a change the caller has already applied to o; there is nothing to run, so like
		/// the other overloads only the arguments are traced.
		/// </summary>
		internal static void
		LogChange<T>(string transactionID, long itemID, int userID, T o)
		{
			LogChange(transactionID, itemID, userID, o, x => { });
		}

		/// <summary>
		/// Applies the change to the tracked copy that fetch returns for o (for example a
		/// DatabaseSelector.Track... lookup) and copies its simple values back onto o, as
		/// InitHelper.ProxyWithCopyBack does; the arguments are traced like the other overloads.
		/// </summary>
		internal static void
		LogChange<T>(string transactionID, long itemID, int userID, T o, Func<T, T> fetch, Action<T> action)
		{
			// The lambda receives o as x, so fetch(o) supplies the copy, action edits it, and
			// CopyValuesFrom writes its simple values onto o; properties of other types stay as o
			// had them.
			LogChange(transactionID, itemID, userID, o, x => x.ProxyWithCopyBack(fetch, action));
		}

		/// <summary>
		/// Stamps the lock's user and the current time on an entity with audit fields: the
		/// created pair only while it is still unset (a new entity), the modified pair always.
		/// Nothing is saved here (no context is in reach); save is only traced for the caller.
		/// </summary>
		internal static void
		ModifyLockInfo<T>(T o, RenveFen.Data.LockInfo lockInfo, bool save)
		{
            const string methodInfo = "ModifyLockInfo(T, LockInfo, Boolean)";
            long startTicks = TraceEnter(methodInfo, new[] { "o", "lockInfo", "save" }, new object[] { o, lockInfo, save });
            try
            {
                // A type without the audit interface, or a null lockInfo, leaves o untouched and
                // raises no error.
                if (o is RenveFen.Framework.Model.Infrastructure.IModifiedFieldsObject audited && lockInfo != null)
                {
                    // One reading of local time feeds both pairs, so a new entity gets equal
                    // created and modified times.
                    DateTime now = DateTime.Now;
                    // A CreatedByUserID of 0 is taken as unset.
                    if (audited.CreatedByUserID == 0)
                    {
                        audited.CreatedByUserID = lockInfo.UserID;
                        audited.DateCreated = now;
                    }
                    audited.ModifiedByUserID = lockInfo.UserID;
                    audited.DateModified = now;
                }

				TraceLeave(methodInfo, startTicks, null, null);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}

        #region Log Failures

        /// <summary>
        /// Same wrapper as in InitHelper, but with its own level value and its own logger.
        /// </summary>
        private static Tuple<string, string>[] TraceConfiguration()
        {
            return new[] { Tuple.Create("traceLevel", "6") };
        }

        private static long TraceEnter(string methodInfo, string[] paramNames, object[] paramValues)
        {
            Tuple<string, string>[] configuration = TraceConfiguration();
            if (!Adapter.ShouldTrace(methodInfo, configuration, paramNames, paramValues))
                return 0;
            Adapter.TraceEnter(methodInfo, configuration, paramNames, paramValues);
            return System.Diagnostics.Stopwatch.GetTimestamp();
        }

        private static void TraceLeave(string methodInfo, long startTicks, string[] paramNames, object[] paramValues)
        {
            Tuple<string, string>[] configuration = TraceConfiguration();
            if (Adapter.ShouldTrace(methodInfo, configuration, paramNames, paramValues))
                Adapter.TraceLeave(methodInfo, configuration, startTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
        }

        private static bool LogFailure(string methodInfo, long startTicks, Exception exception)
        {
            TraceLeave(methodInfo, startTicks, new[] { "$exception" }, new object[] { exception });
            return false;
        }

        #endregion
	}
}
