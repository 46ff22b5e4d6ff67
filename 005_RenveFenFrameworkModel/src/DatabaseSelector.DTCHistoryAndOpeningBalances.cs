/*
 * These extension methods on IRenveFenDbContext load DTC mapping, DTFCA, DTC history and DTC
 * opening balance rows, either by their own key or by a parent key such as a calculation header,
 * DTC item or tax year. Every method uses the same tracing wrapper: it asks
 * DatabaseSelectorTracer.ShouldTrace, calls TraceEnter and takes a Stopwatch timestamp, runs one
 * query, then calls TraceLeave with either the exception or the result. Methods named Track query
 * the sets with Entity Framework's default change tracking, so edits to the returned entities can
 * be saved through the same context. The Select methods use AsNoTracking, so their results are
 * read-only snapshots. Single-row lookups return a new, empty entity instead of null when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
	{
		/// <summary>
		/// Loads one tracked DTCMapping by its key, so changes to it can be saved through db. When
		/// no row matches, the caller gets a new DTCMapping instead of null. That object is not
		/// attached to the context here, so saving changes will not insert it unless the caller
		/// adds it.
		/// </summary>
		public static DTCMapping TrackDTCMapping(this IRenveFenDbContext db, long dtcMappingID)
		{
			// The trace key includes the parameter types, so the tracer can tell apart methods
			// whose names are similar or overloaded.
			const string methodName = "TrackDTCMapping(IRenveFenDbContext, Int64)";
			var paramNames = new string[] { "db", "dtcMappingID" };
			var paramValues = new object[] { db, dtcMappingID };
			// Each trace call gets its own attribute array at trace level "1". The same shape is
			// rebuilt before the leave call.
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			// startTime stays 0 when the entry trace is skipped. It is only meaningful to
			// TraceLeave when TraceEnter also ran.
			long startTime = 0L;
			// ShouldTrace sees the input names and values, so the tracer can decide per call
			// whether to trace, not only per method.
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				// The timestamp is taken after TraceEnter, so the measured duration covers the
				// query and not the cost of writing the entry trace.
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			DTCMapping dtcMapping;
			try
			{
				// SingleOrDefault runs the query at once, so any database error is raised inside
				// this try. If two rows share the key it throws instead of picking one. The ??
				// turns a miss into an empty entity, so callers never get null back.
				dtcMapping = db.DTCMapping.SingleOrDefault(x => x.DTCMappingID == dtcMappingID) ?? new DTCMapping();
			}
			catch (Exception ex)
			{
				// On failure the parameter arrays are replaced, so TraceLeave logs the exception
				// under the "$exception" name rather than the original inputs.
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				// A bare throw rethrows the original exception with its stack trace intact, after
				// the leave trace has recorded it.
				throw;
			}

			// A null parameter name marks the single value as the method's return value for the
			// tracer.
			paramNames = new string[] { null };
			paramValues = new object[] { dtcMapping };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			// ShouldTrace is asked again because the arguments now describe the result rather than
			// the inputs. Entry and leave tracing are therefore gated separately.
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtcMapping;
		}

		/// <summary>
		/// Returns every tracked DTCMapping for one calculation header. When none match, the list
		/// is empty rather than null.
		/// </summary>
		public static System.Collections.Generic.List<DTCMapping> TrackDTCMappings(this IRenveFenDbContext db, int calcHeaderID)
		{
			const string methodName = "TrackDTCMappings(IRenveFenDbContext, Int32)";
			var paramNames = new string[] { "db", "calcHeaderID" };
			var paramValues = new object[] { db, calcHeaderID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			System.Collections.Generic.List<DTCMapping> dbTaxCalcResults;
			try
			{
				// ToList must stay inside the try. Without it the query would run later, when the
				// caller enumerates, and its errors would escape this method's exception trace.
				dbTaxCalcResults = db.DTCMapping.Where(x => x.CalcHeaderID == calcHeaderID).ToList();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dbTaxCalcResults };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dbTaxCalcResults;
		}

		/// <summary>
		/// Returns every tracked DTCMapping that points at one DTC item. It is the item-side
		/// counterpart to TrackDTCMappings, which filters by calculation header.
		/// </summary>
		public static System.Collections.Generic.List<DTCMapping> TrackDTCMappingsByDTCItem(this IRenveFenDbContext db, long dtcItemID)
		{
			const string methodName = "TrackDTCMappingsByDTCItem(IRenveFenDbContext, Int64)";
			var paramNames = new string[] { "db", "dtcItemID" };
			var paramValues = new object[] { db, dtcItemID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			System.Collections.Generic.List<DTCMapping> dtcMappings;
			try
			{
				// The result order is whatever the database returns, because no OrderBy is applied
				// here. Callers that need a stable order must sort the list themselves.
				dtcMappings = db.DTCMapping.Where(x => x.DTCItemID == dtcItemID).ToList();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtcMappings };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtcMappings;
		}

		/// <summary>
		/// Read-only lookup of the DTFCA row for a calculation header. Because of AsNoTracking,
		/// edits to the result are not seen by the context; use TrackDTFCAByCalculation when the
		/// row is to be changed and saved.
		/// </summary>
		public static DTFCA SelectDTFCAByCalculation(this IRenveFenDbContext db, int calcHeaderID)
		{
			const string methodName = "SelectDTFCAByCalculation(IRenveFenDbContext, Int32)";
			var paramNames = new string[] { "db", "calcHeaderID" };
			var paramValues = new object[] { db, calcHeaderID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			DTFCA dtFCA;
			try
			{
				// If two DTFCA rows share one CalcHeaderID, SingleOrDefault throws an
				// InvalidOperationException. That exception is traced and rethrown rather than
				// resolved to either row. A header with no row yields a fresh DTFCA.
				dtFCA = db.DTFCA.AsNoTracking().SingleOrDefault(x => x.CalcHeaderID == calcHeaderID) ?? new DTFCA();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtFCA };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtFCA;
		}

		/// <summary>
		/// Loads one tracked DTFCA by its own key rather than by calculation header. Otherwise it
		/// behaves the same as the other Track lookups.
		/// </summary>
		public static DTFCA TrackDTFCA(this IRenveFenDbContext db, int dtfcaID)
		{
			const string methodName = "TrackDTFCA(IRenveFenDbContext, Int32)";
			var paramNames = new string[] { "db", "dtfcaID" };
			var paramValues = new object[] { db, dtfcaID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			DTFCA dtFCA;
			try
			{
				// A missing key gives a new DTFCA that is not in the context. Callers should not
				// assume the result came from the database.
				dtFCA = db.DTFCA.SingleOrDefault(x => x.DTFCAID == dtfcaID) ?? new DTFCA();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtFCA };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtFCA;
		}

		/// <summary>
		/// Tracked form of SelectDTFCAByCalculation with the same filter. The result is attached to
		/// db, so property changes are picked up on save.
		/// </summary>
		public static DTFCA TrackDTFCAByCalculation(this IRenveFenDbContext db, int calcHeaderID)
		{
			const string methodName = "TrackDTFCAByCalculation(IRenveFenDbContext, Int32)";
			var paramNames = new string[] { "db", "calcHeaderID" };
			var paramValues = new object[] { db, calcHeaderID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			DTFCA dtFCA;
			try
			{
				// Same single-row rule as the read-only version: duplicates for one header throw,
				// and a miss yields an empty DTFCA.
				dtFCA = db.DTFCA.SingleOrDefault(x => x.CalcHeaderID == calcHeaderID) ?? new DTFCA();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtFCA };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtFCA;
		}

		/// <summary>
		/// Read-only history for one DTC item, in ascending Sequence order. For example, rows with
		/// Sequence 3, 1 and 2 come back as 1, 2, 3.
		/// </summary>
		public static List<DTCHistory> SelectDTCHistoryByDTCItem(this IRenveFenDbContext db, long dtCalculationItemID)
		{
			const string methodName = "SelectDTCHistoryByDTCItem(IRenveFenDbContext, Int64)";
			var paramNames = new string[] { "db", "dtCalculationItemID" };
			var paramValues = new object[] { db, dtCalculationItemID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			List<DTCHistory> dtCHistories;
			try
			{
				// The filter and ordering run in the database before ToList. AsNoTracking keeps
				// these rows out of the context's change tracker, so they cannot be saved back
				// through it.
				dtCHistories = db.DTCHistory.AsNoTracking().Where(x => x.DTCItemID == dtCalculationItemID).OrderBy(x => x.Sequence).ToList();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtCHistories };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtCHistories;
		}

		/// <summary>
		/// Loads one tracked DTCHistory row by key. A miss gives an empty DTCHistory rather than
		/// null.
		/// </summary>
		public static DTCHistory TrackDTCHistory(this IRenveFenDbContext db, long dtHistoryID)
		{
			const string methodName = "TrackDTCHistory(IRenveFenDbContext, Int64)";
			var paramNames = new string[] { "db", "dtHistoryID" };
			var paramValues = new object[] { db, dtHistoryID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			DTCHistory dtCHistory;
			try
			{
				// The key is a long, matching DTCHistoryID. SingleOrDefault throws if the key is
				// not unique in the data.
				dtCHistory = db.DTCHistory.SingleOrDefault(x => x.DTCHistoryID == dtHistoryID) ?? new DTCHistory();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtCHistory };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtCHistory;
		}

		/// <summary>
		/// Tracked twin of SelectDTCHistoryByDTCItem with the same filter and Sequence order. Use
		/// it when the history rows will be edited and saved.
		/// </summary>
		public static List<DTCHistory> TrackDTCHistoryByDTCItem(this IRenveFenDbContext db, long dtCalculationItemID)
		{
			const string methodName = "TrackDTCHistoryByDTCItem(IRenveFenDbContext, Int64)";
			var paramNames = new string[] { "db", "dtCalculationItemID" };
			var paramValues = new object[] { db, dtCalculationItemID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			List<DTCHistory> dtCHistories;
			try
			{
				// Rows come back ascending by Sequence. Rows with equal Sequence values have no
				// defined order between them.
				dtCHistories = db.DTCHistory.Where(x => x.DTCItemID == dtCalculationItemID).OrderBy(x => x.Sequence).ToList();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtCHistories };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtCHistories;
		}

		/// <summary>
		/// Read-only list of every DTC opening balance for one tax year. An unknown year gives an
		/// empty list.
		/// </summary>
		public static List<DTCOpeningBalance> SelectDTCOpeningBalancesByTaxYear(this IRenveFenDbContext db, int taxYearID)
		{
			const string methodName = "SelectDTCOpeningBalancesByTaxYear(IRenveFenDbContext, Int32)";
			var paramNames = new string[] { "db", "taxYearID" };
			var paramValues = new object[] { db, taxYearID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			List<DTCOpeningBalance> dtCOpeningBalances;
			try
			{
				// AsNoTracking means these rows cannot be saved back through db. Fetch them with
				// TrackDTCOpeningBalance to change one.
				dtCOpeningBalances = db.DTCOpeningBalance.AsNoTracking().Where(x => x.TaxYearID == taxYearID).ToList();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtCOpeningBalances };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtCOpeningBalances;
		}

		/// <summary>
		/// Loads one tracked opening balance by its int key. A miss yields an empty
		/// DTCOpeningBalance.
		/// </summary>
		public static DTCOpeningBalance TrackDTCOpeningBalance(this IRenveFenDbContext db, int dtOBID)
		{
			const string methodName = "TrackDTCOpeningBalance(IRenveFenDbContext, Int32)";
			var paramNames = new string[] { "db", "dtOBID" };
			var paramValues = new object[] { db, dtOBID };
			var traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			long startTime = 0L;
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues))
			{
				DatabaseSelectorTracer.TraceEnter(methodName, traceAttributes, paramNames, paramValues);
				startTime = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			DTCOpeningBalance dtCOpeningBalance;
			try
			{
				// The ?? fallback matches the other single-row lookups, so callers handle "not
				// found" the same way across this class.
				dtCOpeningBalance = db.DTCOpeningBalance.SingleOrDefault(x => x.DTCOpeningBalanceID == dtOBID) ?? new DTCOpeningBalance();
			}
			catch (Exception ex)
			{
				paramNames = new string[] { "$exception" };
				paramValues = new object[] { ex };
				traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
				if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				throw;
			}

			paramNames = new string[] { null };
			paramValues = new object[] { dtCOpeningBalance };
			traceAttributes = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
			if (DatabaseSelectorTracer.ShouldTrace(methodName, traceAttributes, paramNames, paramValues)) DatabaseSelectorTracer.TraceLeave(methodName, traceAttributes, startTime, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);

			return dtCOpeningBalance;
		}
	}
}
