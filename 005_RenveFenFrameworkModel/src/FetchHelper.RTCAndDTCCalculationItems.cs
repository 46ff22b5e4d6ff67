/*
 * Four extension methods on IRenveFenDbContext each return the calculation items referenced by one
 * link table: RTCItem, TRRTCItem, DTCItem or TRDTCItem. Every method joins CalculationItem to its
 * link table on CalculationItemID and filters the link rows by the given id. It then removes
 * duplicates, sorts by CalculationGroupID and then Sequence, and materializes the rows into a
 * List. The query is wrapped in the same FetchHelperTracer pattern at traceLevel 1: it traces
 * entry, then traces leave with either the result or the caught exception before rethrowing. The
 * methods share no state apart from that tracer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Diagnostics;

using Tpm = RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
	public static partial class FetchHelper
	{
		/// <summary>
		/// Returns the distinct calculation items that have at least one RTCItem row whose
		/// RTCHeaderID equals rtcHeaderID. If no link row matches, the result is an empty list
		/// rather than null.
		/// </summary>
		public static List<Tpm.CalculationItem> SelectCalculationItemsRTCByHeader(this IRenveFenDbContext db, int rtcHeaderID)
		{
			const string traceName = "SelectCalculationItemsRTCByHeader(IRenveFenDbContext, Int32)";
			// The entry timestamp is taken only when the entry is traced, so otherwise this stays
			// 0 and TraceLeave receives 0 as the start time.
			long __traceEnterTime = 0;
			string[] argNames = new string[] { "db", "rtcHeaderID" };
			object[] argValues = new object[] { db, rtcHeaderID };
			// ShouldTrace is asked separately for entry, exception and result, each time with that
			// point's names and values, so each trace point can be switched on or off
			// independently.
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues))
			{
				FetchHelperTracer.TraceEnter(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues);
				__traceEnterTime = Stopwatch.GetTimestamp();
			}

			List<Tpm.CalculationItem> result;
			try
			{
				// The database is queried only at ToList, which is inside the try, so connection
				// and SQL errors reach the catch below. Distinct is needed because the join yields
				// one row per link: an item linked by two RTCItem rows under header 3 would
				// otherwise appear twice. Distinct comes before the ordering, so the sort applies
				// to the deduplicated rows.
				result = db.CalculationItem
							.Join(
								db.RTCItem,
								ci => ci.CalculationItemID,
								rti => rti.CalculationItemID,
								(ci, rti) => new { ci, rti })
							.Where(t => t.rti.RTCHeaderID == rtcHeaderID)
							.Select(h => h.ci).Distinct()
							.OrderBy(ci => ci.CalculationGroupID)
							.ThenBy(ci => ci.Sequence).ToList();
			}
			catch (Exception caughtException)
			{
				// The exception is traced under the name "$exception", using the same entry
				// timestamp as a normal leave.
				string[] exNames = new string[] { "$exception" };
				object[] exValues = new object[] { caughtException };
				if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, exNames, exValues))
				{
					FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), exNames, exValues);
				}
				// A bare throw rethrows the original exception with its stack trace, so callers
				// see the database error unchanged.
				throw;
			}

			// A null name marks this value as the return value rather than a named argument.
			string[] resultNames = new string[] { null };
			object[] resultValues = new object[] { result };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, resultNames, resultValues))
			{
				FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Same join, dedupe and sort as the RTC method, but the items come through TRRTCItem rows
		/// filtered on TRRTCHeaderID.
		/// </summary>
		public static List<Tpm.CalculationItem> SelectCalculationItemsTRRTCByHeader(this IRenveFenDbContext db, int trrtcHeaderID)
		{
			const string traceName = "SelectCalculationItemsTRRTCByHeader(IRenveFenDbContext, Int32)";
			long __traceEnterTime = 0;
			string[] argNames = new string[] { "db", "trrtcHeaderID" };
			object[] argValues = new object[] { db, trrtcHeaderID };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues))
			{
				FetchHelperTracer.TraceEnter(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues);
				__traceEnterTime = Stopwatch.GetTimestamp();
			}

			List<Tpm.CalculationItem> result;
			try
			{
				// Only the link table and the filter column differ from the RTC query; the
				// CalculationItem side and the ordering are identical.
				result = db.CalculationItem
							.Join(
								db.TRRTCItem,
								ci => ci.CalculationItemID,
								trrti => trrti.CalculationItemID,
								(ci, trrti) => new { ci, trrti })
							.Where(t => t.trrti.TRRTCHeaderID == trrtcHeaderID)
							.Select(h => h.ci).Distinct()
							.OrderBy(ci => ci.CalculationGroupID)
							.ThenBy(ci => ci.Sequence).ToList();
			}
			catch (Exception caughtException)
			{
				string[] exNames = new string[] { "$exception" };
				object[] exValues = new object[] { caughtException };
				if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, exNames, exValues))
				{
					FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), exNames, exValues);
				}
				throw;
			}

			string[] resultNames = new string[] { null };
			object[] resultValues = new object[] { result };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, resultNames, resultValues))
			{
				FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Same pattern over DTCItem, where the parameter calcHeaderID is compared with the link
		/// row's CalcHeaderID column.
		/// </summary>
		public static List<Tpm.CalculationItem> SelectCalculationItemsDTCByHeader(this IRenveFenDbContext db, int calcHeaderID)
		{
			const string traceName = "SelectCalculationItemsDTCByHeader(IRenveFenDbContext, Int32)";
			long __traceEnterTime = 0;
			string[] argNames = new string[] { "db", "calcHeaderID" };
			object[] argValues = new object[] { db, calcHeaderID };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues))
			{
				FetchHelperTracer.TraceEnter(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues);
				__traceEnterTime = Stopwatch.GetTimestamp();
			}

			List<Tpm.CalculationItem> result;
			try
			{
				// Every DTCItem row for the header contributes one joined row, so Distinct
				// collapses items linked more than once.
				result = db.CalculationItem
							.Join(
								db.DTCItem,
								ci => ci.CalculationItemID,
								dti => dti.CalculationItemID,
								(ci, dti) => new { ci, dti })
							.Where(t => t.dti.CalcHeaderID == calcHeaderID)
							.Select(h => h.ci).Distinct()
							.OrderBy(ci => ci.CalculationGroupID)
							.ThenBy(ci => ci.Sequence).ToList();
			}
			catch (Exception caughtException)
			{
				string[] exNames = new string[] { "$exception" };
				object[] exValues = new object[] { caughtException };
				if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, exNames, exValues))
				{
					FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), exNames, exValues);
				}
				throw;
			}

			string[] resultNames = new string[] { null };
			object[] resultValues = new object[] { result };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, resultNames, resultValues))
			{
				FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Unlike the other three methods, this one filters TRDTCItem rows by TRYearID, so its
		/// result covers a tax-return year id rather than a header id.
		/// </summary>
		public static List<Tpm.CalculationItem> SelectCalculationItemsDTCByTaxReturn(this IRenveFenDbContext db, int trYearID)
		{
			const string traceName = "SelectCalculationItemsDTCByTaxReturn(IRenveFenDbContext, Int32)";
			long __traceEnterTime = 0;
			string[] argNames = new string[] { "db", "trYearID" };
			object[] argValues = new object[] { db, trYearID };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues))
			{
				FetchHelperTracer.TraceEnter(traceName, new[] { Tuple.Create("traceLevel", "1") }, argNames, argValues);
				__traceEnterTime = Stopwatch.GetTimestamp();
			}

			List<Tpm.CalculationItem> result;
			try
			{
				// An item linked by several TRDTCItem rows in the same year is returned once,
				// sorted by group and then by sequence within the group.
				result = db.CalculationItem
							.Join(
								db.TRDTCItem,
								ci => ci.CalculationItemID,
								trdti => trdti.CalculationItemID,
								(ci, trdti) => new { ci, trdti })
							.Where(t => t.trdti.TRYearID == trYearID)
							.Select(h => h.ci).Distinct()
							.OrderBy(ci => ci.CalculationGroupID)
							.ThenBy(ci => ci.Sequence).ToList();
			}
			catch (Exception caughtException)
			{
				string[] exNames = new string[] { "$exception" };
				object[] exValues = new object[] { caughtException };
				if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, exNames, exValues))
				{
					FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), exNames, exValues);
				}
				throw;
			}

			// The leave trace here gets the full materialized list, so a tracer that logs values
			// sees every returned item.
			string[] resultNames = new string[] { null };
			object[] resultValues = new object[] { result };
			if (FetchHelperTracer.ShouldTrace(traceName, new[] { Tuple.Create("traceLevel", "1") }, resultNames, resultValues))
			{
				FetchHelperTracer.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, __traceEnterTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

	}
}
