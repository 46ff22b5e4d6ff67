/*
 * Supplies the DISBS-specific pieces that the generic calculation instance context helper base
 * needs. These are where DISBSItem value rows live in the database, on a calculation group and on
 * a calculation item, how to filter them to one DISBS header, how to read that header's tax period
 * and company, and when renaming a calculation item clashes. Each override only builds and returns
 * one value. Every member is wrapped in enter/leave tracing that records arguments, the return
 * value or the thrown exception with timestamps, and rethrows any exception unchanged.
 */
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic.Calculations.Migrations {
    /// <summary>
    /// The inherited CalculationIdentifier is compared with DISBSHeaderID throughout this class.
    /// </summary>
    public class DisbsHeaderCalculationInstanceContextHelper : CalculationInstanceContextHelper<DISBSItem> {
        /// <summary>
        /// One logger shared by all instances, used by the static trace helpers at the bottom and
        /// directly by LoadTaxPeriodInfo.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(DisbsHeaderCalculationInstanceContextHelper));

        public DisbsHeaderCalculationInstanceContextHelper(MigrationHelper migrationHelper, int calculationIdentifier): base(migrationHelper, calculationIdentifier) {
            // Traced at level "3", while the other members use "2"; the constructor only forwards
            // both arguments to the base.
            long startTicks = TraceEnter(".ctor(MigrationHelper, Int32)", "3", new[] { "migrationHelper", "calculationIdentifier" }, new object[] { migrationHelper, calculationIdentifier });
            TraceLeave(".ctor(MigrationHelper, Int32)", "3", startTicks, null, null); }

        protected override IQueryable<DISBSItem> GetAllValueItemsQuery() {
            long startTicks = TraceEnter("GetAllValueItemsQuery()", "2", null, null); IQueryable<DISBSItem> _returnValue = default;
            try {
            // This query is not narrowed to the current header;
            // GetNativeCalculationIdentifierPredicate supplies the condition that does that.
            _returnValue = DbContext.DISBSItem;
            } catch (Exception loggerException) { TraceLeave("GetAllValueItemsQuery()", "2", startTicks, new[] { "$exception" }, new object[] { loggerException }); throw; }
            TraceLeave("GetAllValueItemsQuery()", "2", startTicks, new string[] { null }, new object[] { _returnValue }); return _returnValue; }

        protected override ICollection<DISBSItem> GroupValueItemsCollection(CalculationGroup calculationGroup) {
            long startTicks = TraceEnter("GroupValueItemsCollection(CalculationGroup)", "2", new[] { "calculationGroup" }, new object[] { calculationGroup }); ICollection<DISBSItem> _returnValue = default;
            try {
            // A null calculationGroup throws NullReferenceException here, which is traced as
            // "$exception" and rethrown.
            _returnValue = calculationGroup.DISBSItem;
            } catch (Exception loggerException) { TraceLeave("GroupValueItemsCollection(CalculationGroup)", "2", startTicks, new[] { "$exception" }, new object[] { loggerException }); throw; }
            TraceLeave("GroupValueItemsCollection(CalculationGroup)", "2", startTicks, new string[] { null }, new object[] { _returnValue }); return _returnValue; }

        protected override ICollection<DISBSItem> GroupItemValueItemsCollection(CalculationItem calculationGroupItem) {
            long startTicks = TraceEnter("GroupItemValueItemsCollection(CalculationItem)", "2", new[] { "calculationGroupItem" }, new object[] { calculationGroupItem }); ICollection<DISBSItem> _returnValue = default;
            try {
            // Same pattern as the group version, reading the DISBSItem navigation property of a
            // single calculation item.
            _returnValue = calculationGroupItem.DISBSItem;
            } catch (Exception loggerException) { TraceLeave("GroupItemValueItemsCollection(CalculationItem)", "2", startTicks, new[] { "$exception" }, new object[] { loggerException }); throw; }
            TraceLeave("GroupItemValueItemsCollection(CalculationItem)", "2", startTicks, new string[] { null }, new object[] { _returnValue }); return _returnValue; }

        protected override async Task<TaxPeriodInfo> LoadTaxPeriodInfo() {
            // Unlike the other members, this method takes its start timestamp and writes the enter
            // trace directly through Log, without the ShouldTrace check that the TraceEnter helper
            // applies.
            long startTicks = Stopwatch.GetTimestamp(); Log.TraceEnter("LoadTaxPeriodInfo()", new[] { Tuple.Create("traceLevel", "2") }, null, null); TaxPeriodInfo _returnValue = default;
            try {
            // Include loads the tax period, tax year and company in the same query, so the
            // property chain below can be read without further loads. SingleAsync throws if no
            // header, or more than one, has this ID.
            var disbsHeader = await DbContext.DISBSHeader.Include(x => x.TaxPeriod.TaxYear.Company).SingleAsync(x => x.DISBSHeaderID == CalculationIdentifier); _returnValue = new TaxPeriodInfo(disbsHeader.TaxPeriod.TaxYear.Company.CompanyName, disbsHeader.TaxPeriodID, disbsHeader.TaxPeriod.Description);
            } catch (Exception loggerException) { Log.TraceLeave("LoadTaxPeriodInfo()", new[] { Tuple.Create("traceLevel", "2") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { loggerException }); throw; }
            Log.TraceLeave("LoadTaxPeriodInfo()", new[] { Tuple.Create("traceLevel", "2") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _returnValue }); return _returnValue; }

        protected override Expression<Func<DISBSItem, bool>> GetNativeCalculationIdentifierPredicate() {
            long startTicks = TraceEnter("GetNativeCalculationIdentifierPredicate()", "2", null, null); Expression<Func<DISBSItem, bool>> _returnValue = default;
            try {
            // An expression tree rather than a delegate, so a LINQ provider can translate it into
            // the query; it reaches the header through the item's DISBSView.
            _returnValue = item => item.DISBSView.DISBSHeaderID == CalculationIdentifier;
            } catch (Exception loggerException) { TraceLeave("GetNativeCalculationIdentifierPredicate()", "2", startTicks, new[] { "$exception" }, new object[] { loggerException }); throw; }
            TraceLeave("GetNativeCalculationIdentifierPredicate()", "2", startTicks, new string[] { null }, new object[] { _returnValue }); return _returnValue; }

        protected override Func<IEnumerable<CalculationItem>, bool> GetCalculationItemRenameClashPredicate(string newDisplayText) {
            long startTicks = TraceEnter("GetCalculationItemRenameClashPredicate(String)", "2", new[] { "newDisplayText" }, new object[] { newDisplayText }); Func<IEnumerable<CalculationItem>, bool> _returnValue = default;
            try {
            // The returned function reports a clash when any item has exactly the new display text
            // (case-sensitive) and its group code is not "DISBS_E". For example, an item named
            // "Fees" in group "DISBS_E" does not block renaming to "Fees", but one in any other
            // group does.
            _returnValue = items => items.Any(x => x.DisplayText == newDisplayText && x.CalculationGroup.GroupCode != "DISBS_E");
            } catch (Exception loggerException) { TraceLeave("GetCalculationItemRenameClashPredicate(String)", "2", startTicks, new[] { "$exception" }, new object[] { loggerException }); throw; }
            TraceLeave("GetCalculationItemRenameClashPredicate(String)", "2", startTicks, new string[] { null }, new object[] { _returnValue }); return _returnValue; }

        private static long TraceEnter(string methodInfo, string traceLevel, string[] paramNames, object[] paramValues) {
            var configParameters = new[] { Tuple.Create("traceLevel", traceLevel) };
            // Returning 0 when tracing is off is harmless, because TraceLeave only uses startTicks
            // after its own ShouldTrace check passes.
            if (!Log.ShouldTrace(methodInfo, configParameters, paramNames, paramValues)) return 0;
            Log.TraceEnter(methodInfo, configParameters, paramNames, paramValues);
            return Stopwatch.GetTimestamp(); }

        private static void TraceLeave(string methodInfo, string traceLevel, long startTicks, string[] paramNames, object[] paramValues) {
            var configParameters = new[] { Tuple.Create("traceLevel", traceLevel) };
            // ShouldTrace is asked again with the leave-side names and values, so this decision
            // can differ from the one made on entry.
            if (Log.ShouldTrace(methodInfo, configParameters, paramNames, paramValues)) {
                Log.TraceLeave(methodInfo, configParameters, startTicks, Stopwatch.GetTimestamp(), paramNames, paramValues); } }

    }
}
