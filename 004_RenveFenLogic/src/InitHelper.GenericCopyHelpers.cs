/*
 * Maps data between entity types for the logic layer. Two CopyFrom overloads move the eight
 * journal pushing history properties in each direction, and a third fills a workbook from a
 * rendered container. CopyValuesFrom copies only simple-typed property values, matched by name
 * through reflection. The ProxyWithCopyBack overloads build on it: an edit runs on a proxy, then
 * the proxy's simple values are written back onto the source, and CreateProxy,
 * CreateProxyCompanyCurrency and Set supply such proxies and edits. Every traced method wraps its
 * body in TraceEnter, TraceLeave and an exception filter that logs but does not catch.
 */
using System;
using System.Linq;
using System.Reflection;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
	public static partial class InitHelper
	{
        /// <summary>
        /// Shared by every traced method of this partial class; TraceEnter and TraceLeave ask it on
        /// each call whether to trace.
        /// </summary>
        private static readonly LoggerAdapter Adapter = LogManagerAdapter.GetLogger(typeof(InitHelper));

		/// <summary>
		/// Maps the data integration row onto the framework entity property by property and returns
		/// the same self instance, so calls can chain; a null self or item throws
		/// NullReferenceException at the first assignment.
		/// </summary>
		public static RenveFen.Framework.Model.Entities.JournalPushingHistory CopyFrom(this RenveFen.Framework.Model.Entities.JournalPushingHistory self, RenveFen.Data.DataIntegration.JournalPushingHistory item)
		{
            const string methodInfo = "CopyFrom(JournalPushingHistory, JournalPushingHistory)";
            // startTicks is 0 when tracing is off for this call, and TraceLeave receives it
            // unchanged.
            long startTicks = TraceEnter(methodInfo, new[] { "self", "item" }, new object[] { self, item });
            try
            {

				self.ID = item.ID;
				self.JournalPushingDefinitionID = item.JournalPushingDefinitionID;
				self.PushedBy = item.PushedBy;
				self.PushedDate = item.PushedDate;
				self.PushedData = item.PushedData;
				self.ResponseData = item.ResponseData;
				self.PushedSuccessfully = item.PushedSuccessfully;
				// The business model already holds the settings as JSON text, so they are stored
				// unchanged, as the reverse mapping reads them.
				self.PushedSettings = item.PushedSettings;

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { self });
				return (self);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// Reverse of the mapping above, over the same eight properties; both overloads trace under
		/// the same label, so a trace entry does not show which direction ran.
		/// </summary>
		public static RenveFen.Data.DataIntegration.JournalPushingHistory CopyFrom(this RenveFen.Data.DataIntegration.JournalPushingHistory self, RenveFen.Framework.Model.Entities.JournalPushingHistory item)
		{
            const string methodInfo = "CopyFrom(JournalPushingHistory, JournalPushingHistory)";
            long startTicks = TraceEnter(methodInfo, new[] { "self", "item" }, new object[] { self, item });
            try
            {

				self.ID = item.ID;
				self.JournalPushingDefinitionID = item.JournalPushingDefinitionID;
				self.PushedBy = item.PushedBy;
				self.PushedDate = item.PushedDate;
				self.PushedData = item.PushedData;
				self.ResponseData = item.ResponseData;
				self.PushedSuccessfully = item.PushedSuccessfully;
				self.PushedSettings = item.PushedSettings;

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { self });
				return (self);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// Properties are read from the runtime types of source and target rather than from T, so a
		/// derived proxy works on either side.
		/// </summary>
		public static T
		CopyValuesFrom<T>(this T target, T source)
		{
            const string methodInfo = "CopyValuesFrom(T, T)";
            long startTicks = TraceEnter(methodInfo, new[] { "target", "source" }, new object[] { target, source });
            try
            {

				PropertyInfo[] sourceProperties = source.GetType().GetProperties();
				PropertyInfo[] targetProperties = target.GetType().GetProperties();
				for (int i = 0; i < targetProperties.Length; ++i)
				{
					PropertyInfo targetProperty = targetProperties[i];
					Type targetType = targetProperty.PropertyType;
					// Copied types are primitives such as int and bool, decimal, string, Guid,
					// DateTime, DateTimeOffset and nullable primitives such as int?. An enum,
					// decimal?, DateTime?, navigation property or collection fails this test, and
					// the target keeps its value.
					if (targetType.IsPrimitive || targetType == typeof(decimal) || targetType == typeof(string) || targetType == typeof(Guid) || targetType == typeof(DateTime) || targetType == typeof(DateTimeOffset) || targetType.Name == "Nullable`1" && targetType.GetGenericArguments().Length == 1 && targetType.GetGenericArguments()[0].IsPrimitive)
					{
						if (targetProperty.CanWrite)
						{
							// Single throws InvalidOperationException when source has no property
							// of that name; the filter logs it and it then propagates.
							object sourceProperty = sourceProperties.Single(sp => sp.Name == targetProperty.Name).GetValue(source, null);
							targetProperty.SetValue(target, sourceProperty, null);
						}
					}
				}

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { target });
				return (target);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// The proxy comes from sourceToProxy and the action edits it before its simple values are
		/// copied onto source. If the action throws, the copy is skipped, and source keeps its
		/// values unless sourceToProxy returned source itself.
		/// </summary>
		public static void
		ProxyWithCopyBack<T>(this T source, Func<T, T> sourceToProxy, Action<T> actionOnProxy)
		{
            const string methodInfo = "ProxyWithCopyBack(T, Func`2, Action`1)";
            long startTicks = TraceEnter(methodInfo, new[] { "source", "sourceToProxy", "actionOnProxy" }, new object[] { source, sourceToProxy, actionOnProxy });
            try
            {
				var target = sourceToProxy(source);
				actionOnProxy(target);
				source.CopyValuesFrom(target);

				TraceLeave(methodInfo, startTicks, null, null);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// The two-argument form: editOnProxy works on the source and returns the object holding
		/// the edited values (the source itself or a proxy of it); that object's simple property
		/// values are written back onto source, and it is returned.
		/// </summary>
		public static T
		ProxyWithCopyBack<T>(this T source, Func<T, T> editOnProxy)
		{
            const string methodInfo = "ProxyWithCopyBack(T, Func`2)";
            long startTicks = TraceEnter(methodInfo, new[] { "source", "editOnProxy" }, new object[] { source, editOnProxy });
            try
            {
				var target = editOnProxy(source);
				// A null result leaves source as the edit left it.
				if (target != null)
					source.CopyValuesFrom(target);

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { target });
				// Returns the edit's result, not source: the same object when the edit returned
				// source, and null when it returned null.
				return (target);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// The two-argument form with an action: the source is its own proxy, so the action's
		/// changes stay on source.
		/// </summary>
		public static void
		ProxyWithCopyBack<T>(this T source, Action<T> actionOnProxy)
		{
            const string methodInfo = "ProxyWithCopyBack(T, Action`1)";
            long startTicks = TraceEnter(methodInfo, new[] { "source", "actionOnProxy" }, new object[] { source, actionOnProxy });
            try
            {
				actionOnProxy(source);

				TraceLeave(methodInfo, startTicks, null, null);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// A new entity of the set (an EF proxy where the type allows one) holding the simple values of
		/// entity (CopyValuesFrom), e.g. as the proxy of ProxyWithCopyBack.
		/// </summary>
		public static T
		CreateProxy<T>(this RenveFen.Framework.Model.IRenveFenDbContext db, T entity) where T : class
		{
			// Create only instantiates; the new object is neither added to nor attached to the
			// set, so it stays untracked unless the caller attaches it.
			return db.Set<T>().Create().CopyValuesFrom(entity);
		}
		/// <summary>
		/// The proxy of a company currency row for ProxyWithCopyBack: a new, untracked row holding
		/// the simple values of source (CopyValuesFrom), edited and then copied back onto source.
		/// </summary>
		public static RenveFen.Framework.Model.Entities.CompanyCurrency
		CreateProxyCompanyCurrency(RenveFen.Framework.Model.Entities.CompanyCurrency source)
		{
			return new RenveFen.Framework.Model.Entities.CompanyCurrency().CopyValuesFrom(source);
		}
		/// <summary>
		/// Sets the property the expression names (for example p => p.Sequence) on target to value
		/// and returns target, so it can stand as the edit of a ProxyWithCopyBack.
		/// </summary>
		public static T
		Set<T, TValue>(this T target, System.Linq.Expressions.Expression<Func<T, TValue>> property, TValue value)
		{
            const string methodInfo = "Set(T, Expression`1, TValue)";
            long startTicks = TraceEnter(methodInfo, new[] { "target", "property", "value" }, new object[] { target, property, value });
            try
            {
				// Only a body that is a direct property access works. Any other body shape throws
				// InvalidCastException here, and a nested access such as p => p.A.B names a
				// property that target does not have.
				var member = (PropertyInfo)((System.Linq.Expressions.MemberExpression)property.Body).Member;
				member.SetValue(target, value, null);

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { target });
				return (target);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}
		/// <summary>
		/// ID, CalculationType and CalculationID are set before the file bytes are awaited, so if
		/// GetBytes fails, self keeps those three new values but no file.
		/// </summary>
		public static async System.Threading.Tasks.Task<RenveFen.Data.Workbook>
		CopyFrom(this RenveFen.Data.Workbook self, RenveFen.Framework.Cache.RenderedWorkbookContainer item)
		{
            const string methodInfo = "CopyFrom(Workbook, RenderedWorkbookContainer)";
            long startTicks = TraceEnter(methodInfo, new[] { "self", "item" }, new object[] { self, item });
            try
            {

				self.ID = item.WorkbookId;
				self.CalculationType = item.CalculationType;
				self.CalculationID = item.CalculationId;
				self.SetOriginalFile(await item.GetBytes());

				TraceLeave(methodInfo, startTicks, new string[] { null }, new object[] { self });
				return (self);
			}
			catch (Exception exception) when (LogFailure(methodInfo, startTicks, exception)) { throw; }
		}

        #region Log Failures

        /// <summary>
        /// Built anew on each call and handed to both ShouldTrace and the trace call, so the
        /// adapter sees the same settings for enter and leave.
        /// </summary>
        private static Tuple<string, string>[] TraceConfiguration()
        {
            return new[] { Tuple.Create("traceLevel", "5") };
        }

        /// <summary>
        /// Returns 0 instead of a timestamp when ShouldTrace declines, so untraced calls skip the
        /// clock read.
        /// </summary>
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
            // ShouldTrace is asked again with the leave values, so a leave can be traced even when
            // its enter was not, and startTicks is then 0.
            if (Adapter.ShouldTrace(methodInfo, configuration, paramNames, paramValues))
                Adapter.TraceLeave(methodInfo, configuration, startTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
        }

        /// <summary>
        /// Always returns false, so the catch clauses that use it as a filter never run: the
        /// exception is logged while the filter runs and then propagates unchanged, as if it had
        /// not been caught.
        /// </summary>
        private static bool LogFailure(string methodInfo, long startTicks, Exception exception)
        {
            TraceLeave(methodInfo, startTicks, new[] { "$exception" }, new object[] { exception });
            return false;
        }

        #endregion
    }
}
