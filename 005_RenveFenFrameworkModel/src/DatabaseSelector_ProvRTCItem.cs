/*
 * Extension methods on IRenveFenDbContext that read ProvRTCItem, RTLItem and RTLHeader rows by
 * header id, estimation type, item id or tax period id, or sum the item values of a header. Every
 * method wraps one LINQ query in the same tracing envelope: ShouldTrace gates a TraceEnter call
 * and a Stopwatch start timestamp, then the result or the caught exception goes to TraceLeave with
 * start and end timestamps before being returned or rethrown. The Track methods query without
 * AsNoTracking, while every Select method calls AsNoTracking. The single-row lookups return a new
 * empty entity when nothing matches, so they never hand back null.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model {
    public static partial class DatabaseSelector {
		
		/// <summary>
		/// select a collection of ProvRTCItems given INT provHeaderID
		/// </summary>
		public static List<ProvRTCItem> TrackProvRTCItemsForProvHeader(this IRenveFenDbContext db, int provHeaderID) {
			// Stays 0 unless the entry trace check passes. ShouldTrace is asked again on exit, so
			// if the answer changes between the two calls, TraceLeave gets 0 as its start
			// timestamp.
			long __startCounter = 0;
			// ShouldTrace receives the method signature, a traceLevel attribute of "1", and the
			// parameter names and boxed values, so it can decide per method and per argument.
			// Names and values are parallel arrays and must stay the same length and order.
			if(DatabaseSelectorTracer.ShouldTrace("TrackProvRTCItemsForProvHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "provHeaderID"}, new object[]{(object)db, (object)provHeaderID}))
			{
				DatabaseSelectorTracer.TraceEnter("TrackProvRTCItemsForProvHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "provHeaderID"}, new object[]{(object)db, (object)provHeaderID});
				// The timestamp is taken after TraceEnter, so the time spent tracing on entry is
				// not counted in the duration TraceLeave receives.
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// No AsNoTracking here, so under the context's default tracking the returned
				// ProvRTCItems stay attached, and later edits to them can be saved through the
				// same context. ToList runs the query at once, inside the try block, so database
				// errors are caught and traced below rather than surfacing later during
				// enumeration. No match gives an empty list, not null.
				var rtnVal = db.ProvRTCItem.Where(x => x.ProvHeaderID == provHeaderID).ToList();
				// The leave check passes a null name with the result as its only value, which
				// marks the entry as a return value rather than a parameter.
				if(DatabaseSelectorTracer.ShouldTrace("TrackProvRTCItemsForProvHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackProvRTCItemsForProvHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				// The list is returned only after the optional leave trace, so a tracer that
				// inspects or logs rtnVal sees the same instance the caller gets.
				return rtnVal;
			}
			catch(System.Exception e)
			{
				// The exception is reported under the name "$exception", so the tracer can tell a
				// failed exit from a normal one that carries a null-named return value.
				if(DatabaseSelectorTracer.ShouldTrace("TrackProvRTCItemsForProvHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackProvRTCItemsForProvHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				// A bare throw rethrows the original exception with its stack trace intact, so
				// tracing only observes failures and never swallows or replaces them.
				throw;
			}
		}


		/// <summary>
		/// select a collection of ProvRTCItems given INT provHeaderID and INT provEstimationTypeID
		/// </summary>
		public static List<ProvRTCItem> TrackProvRTCItemsForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID) {
			// Same tracing envelope as the single-id query above, with both filter ids passed to
			// the tracer in parameter order.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("TrackProvRTCItemsForProvHeaderByEstimationType(IRenveFenDbContext, Int32, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "provHeaderID", "provEstimationTypeID"}, new object[]{(object)db, (object)provHeaderID, (object)provEstimationTypeID}))
			{
				DatabaseSelectorTracer.TraceEnter("TrackProvRTCItemsForProvHeaderByEstimationType(IRenveFenDbContext, Int32, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "provHeaderID", "provEstimationTypeID"}, new object[]{(object)db, (object)provHeaderID, (object)provEstimationTypeID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// Both conditions must hold, so for provHeaderID 7 and provEstimationTypeID 2 only
				// rows with header 7 and type 2 come back. Rows of header 7 with any other type
				// are excluded. The entities are left attached under default tracking, as no
				// AsNoTracking is applied.
				var rtnVal = db.ProvRTCItem.Where(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID).ToList();
				if(DatabaseSelectorTracer.ShouldTrace("TrackProvRTCItemsForProvHeaderByEstimationType(IRenveFenDbContext, Int32, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackProvRTCItemsForProvHeaderByEstimationType(IRenveFenDbContext, Int32, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("TrackProvRTCItemsForProvHeaderByEstimationType(IRenveFenDbContext, Int32, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackProvRTCItemsForProvHeaderByEstimationType(IRenveFenDbContext, Int32, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}


		/// <summary>
		/// select a collection of RTLItems given INT rtlHeaderID
		/// </summary>
		public static List<RTLItem> SelectRTLItems(this IRenveFenDbContext db, int rtlHeaderID) {
			// The tracing for this read-only query follows the same gate, enter, time,
			// leave-or-rethrow sequence as the tracked queries.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("SelectRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID}))
			{
				DatabaseSelectorTracer.TraceEnter("SelectRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// AsNoTracking makes these RTLItems detached snapshots, so changes to them are not
				// picked up by a later save on this context. Use TrackRTLItems for the same filter
				// when the items must be edited and saved.
				var rtnVal = db.RTLItem.AsNoTracking().Where(x => x.RTLHeaderID == rtlHeaderID).ToList();
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}


		/// <summary>
		/// select the tax reconciliation closing balance given an INT rtlHeaderID
		/// </summary>
		public static decimal SelectRTLClosingBalance(this IRenveFenDbContext db, int rtlHeaderID) {
			// The tracer receives the header id only; the computed balance reaches it later as the
			// return value in TraceLeave.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("SelectRTLClosingBalance(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID}))
			{
				DatabaseSelectorTracer.TraceEnter("SelectRTLClosingBalance(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// The balance is the sum of Value over every item of the header. For example,
				// items of 100.50 and -20.25 give 80.25. If the header has no items,
				// DefaultIfEmpty(0) supplies a single 0, so the result is 0 instead of depending
				// on how an empty aggregate is evaluated. No entities are loaded or tracked,
				// because only the projected values are read.
				var rtnVal = db.RTLItem.AsNoTracking().Where(x => x.RTLHeaderID == rtlHeaderID).Select(x => x.Value).DefaultIfEmpty(0).Sum();
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLClosingBalance(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLClosingBalance(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLClosingBalance(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLClosingBalance(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}


		/// <summary>
		/// select a RTLItem given LONG rtlItemID
		/// </summary>
		public static RTLItem TrackRTLItem(this IRenveFenDbContext db, long rtlItemID) {
			// The id here is a long, unlike the int header ids used by the other queries in this
			// group.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("TrackRTLItem(IRenveFenDbContext, Int64)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlItemID"}, new object[]{(object)db, (object)rtlItemID}))
			{
				DatabaseSelectorTracer.TraceEnter("TrackRTLItem(IRenveFenDbContext, Int64)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlItemID"}, new object[]{(object)db, (object)rtlItemID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// SingleOrDefault throws if more than one row has this RTLItemID. That exception
				// is traced and rethrown below. When no row matches, a new RTLItem is returned; it
				// is created here and never added to the context. A found item is tracked, but the
				// placeholder is not, so saving after editing the placeholder does not insert it.
				var rtnVal = db.RTLItem.SingleOrDefault(x => x.RTLItemID == rtlItemID) ?? new RTLItem();
				if(DatabaseSelectorTracer.ShouldTrace("TrackRTLItem(IRenveFenDbContext, Int64)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackRTLItem(IRenveFenDbContext, Int64)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("TrackRTLItem(IRenveFenDbContext, Int64)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackRTLItem(IRenveFenDbContext, Int64)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}


		/// <summary>
		/// select a collection of RTLItems given INT rtlHeaderID
		/// </summary>
		public static List<RTLItem> TrackRTLItems(this IRenveFenDbContext db, int rtlHeaderID) {
			// The gating and timing are identical to SelectRTLItems; only the tracking behaviour
			// of the query differs.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("TrackRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID}))
			{
				DatabaseSelectorTracer.TraceEnter("TrackRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// This uses the same filter as SelectRTLItems but without AsNoTracking, so the
				// returned items stay attached and edits to them can be persisted through this
				// context.
				var rtnVal = db.RTLItem.Where(x => x.RTLHeaderID == rtlHeaderID).ToList();
				if(DatabaseSelectorTracer.ShouldTrace("TrackRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("TrackRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("TrackRTLItems(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}


		/// <summary>
		/// select all the RTLHeader objects
		/// </summary>
		public static List<RTLHeader> SelectAllRTLHeaders(this IRenveFenDbContext db) {
			// Only the context is traced on entry, since this query takes no filter.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("SelectAllRTLHeaders(IRenveFenDbContext)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db"}, new object[]{(object)db}))
			{
				DatabaseSelectorTracer.TraceEnter("SelectAllRTLHeaders(IRenveFenDbContext)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db"}, new object[]{(object)db});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// Every header row is loaded in one detached list, so the cost grows with the
				// table size. An empty table gives an empty list.
				var rtnVal = db.RTLHeader.AsNoTracking().ToList();
				if(DatabaseSelectorTracer.ShouldTrace("SelectAllRTLHeaders(IRenveFenDbContext)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectAllRTLHeaders(IRenveFenDbContext)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("SelectAllRTLHeaders(IRenveFenDbContext)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{e}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectAllRTLHeaders(IRenveFenDbContext)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{e});
				}
				throw;
			}
		}


		/// <summary>
		/// select a RTLHeader given INT rtlHeaderID
		/// </summary>
		public static RTLHeader SelectRTLHeader(this IRenveFenDbContext db, int rtlHeaderID) {
			// The header id is traced on entry exactly like the item queries that filter on the
			// same id.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("SelectRTLHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID}))
			{
				DatabaseSelectorTracer.TraceEnter("SelectRTLHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "rtlHeaderID"}, new object[]{(object)db, (object)rtlHeaderID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// SingleOrDefault throws when two headers share this id. When none matches, a new
				// detached RTLHeader is returned instead of null, so callers that need to know
				// whether a row exists must inspect the returned object.
				var rtnVal = db.RTLHeader.AsNoTracking().SingleOrDefault(x => x.RTLHeaderID == rtlHeaderID) ?? new RTLHeader();
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLHeader(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}


		/// <summary>
		/// select a RTLHeader given INT taxPeriodID
		/// </summary>
		public static RTLHeader SelectRTLHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID) {
			// This looks up a header by tax period instead of by its own id, with the same tracing
			// envelope.
			long __startCounter = 0;
			if(DatabaseSelectorTracer.ShouldTrace("SelectRTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "taxPeriodID"}, new object[]{(object)db, (object)taxPeriodID}))
			{
				DatabaseSelectorTracer.TraceEnter("SelectRTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"db", "taxPeriodID"}, new object[]{(object)db, (object)taxPeriodID});
				__startCounter = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try 
			{
				// At most one header may exist per tax period. If two rows share taxPeriodID,
				// SingleOrDefault throws and the exception is traced and rethrown. If none exists,
				// an empty, untracked RTLHeader is returned.
				var rtnVal = db.RTLHeader.AsNoTracking().SingleOrDefault(x => x.TaxPeriodID == taxPeriodID) ?? new RTLHeader();
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{null}, new object[]{(object)rtnVal}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{null}, new object[]{(object)rtnVal});
				}
				return rtnVal;
			}
			catch(System.Exception e)
			{
				if(DatabaseSelectorTracer.ShouldTrace("SelectRTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, new string[]{"$exception"}, new object[]{(object)e}))
				{
					DatabaseSelectorTracer.TraceLeave("SelectRTLHeaderByTaxPeriod(IRenveFenDbContext, Int32)", new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "1")}, __startCounter, System.Diagnostics.Stopwatch.GetTimestamp(), new string[]{"$exception"}, new object[]{(object)e});
				}
				throw;
			}
		}
        
    }
}
