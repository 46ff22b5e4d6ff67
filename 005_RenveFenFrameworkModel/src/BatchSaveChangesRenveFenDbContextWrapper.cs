using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;
using Z.BulkOperations;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// A wrapper for a DbContext.
    /// The internal DbContext is meant to be used as a temporary Unit of Work.
    /// For example, apply BeginTransaction before a batched group
    ///   of SaveChanges() calls to construct a larger atomic group of other
    ///   tasks.
    /// </summary>
    public class BatchSaveChangesRenveFenDbContextWrapper : IRenveFenWorkbookDbContext
    {
        /// <summary>
        /// One static logger is shared by every wrapper instance. Each member passes its own
        /// traceName so that trace lines can be told apart per method.
        /// </summary>
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(BatchSaveChangesRenveFenDbContextWrapper));

        /// <summary>
        /// The internal DbContext to use and cache.  This DbContext should be
        ///   a 'permanent' DbContext.  This cached DbContext can then be used for its DbSets
        ///   and other unit of work tasks, including the BatchSaveChanges() and
        ///   BatchSaveChangesAsync() method calls.
        /// </summary>
        private readonly RenveFenDbContext _renveFenDbContextImplementation;

        /// <summary>
        /// Construct the permanent BatchSaveChanges Wrapper for use in Unit of Work contexts.
        /// </summary>
        /// <param name="renveFenDbContextImplementation">Permanent DbContext for the wrapper instance to use.</param>
        public BatchSaveChangesRenveFenDbContextWrapper(RenveFenDbContext renveFenDbContextImplementation)
        {
            // The wrapper stores this reference for its whole lifetime and forwards every DbSet,
            // cache and save call to it. All state, including tracked entities and pending
            // rendered workbooks, lives in this one context.
            _renveFenDbContextImplementation = renveFenDbContextImplementation;
        }

        /// <summary>
        /// Implement IDisposable
        /// </summary>
        public void Dispose()
        {
            // Dispose is traced like every other member, so the end of the unit of work can be
            // timed against the calls made during it.
            const string traceName = "Dispose()";
            // Every member uses trace level "1". Filtering in ShouldTrace therefore treats all
            // calls on this wrapper alike.
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                // The stopwatch starts only when the enter trace is written. If tracing was off on
                // entry, startTimestamp stays 0, and any leave trace that ShouldTrace later allows
                // carries 0 as its start.
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The wrapper owns the wrapped context. Disposing the wrapper disposes the
                // context, so any other holder of that same RenveFenDbContext instance loses it at
                // this point. Only one owner should call Dispose.
                _renveFenDbContextImplementation.Dispose();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                // A failure while disposing is traced and then rethrown unchanged, not swallowed.
                // The caller's using block will see the exception.
                throw;
            }
            // ShouldTrace is asked again, not reused from the enter check. The leave decision can
            // differ from the enter decision because it is made with the result names and values,
            // or none.
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Get the transaction identifier (a DbContext-local, per instance
        ///   identifier different for each dbcontext).
        /// </summary>
        public string TransactionID => _renveFenDbContextImplementation.TransactionID;

        /// <summary>
        /// Get the workbook cache.
        /// </summary>
        public IWorkbookCache WorkbookCache => _renveFenDbContextImplementation.WorkbookCache;

        /// <inheritdoc/>
        public ICalcItemCache<TCalcItemType> GetCacheForItem<TCalcItemType>(int? provEstimationType = null)
            where TCalcItemType : ICalcItemWithIncomeCategory
        {
            // The trace name spells the parameter type as Nullable`1, the CLR name for int?. It
            // identifies this overload in the trace output.
            const string traceName = "GetCacheForItem(Nullable`1)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "provEstimationType" };
            // The nullable argument is boxed as-is, so a call without an estimation type is traced
            // as a null value.
            var argumentValues = new object[] { provEstimationType };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            ICalcItemCache<TCalcItemType> result;
            try
            {
                // The cache comes from the wrapped context, so two calls through the same wrapper
                // with the same type and estimation type reach the same context-level cache
                // lookup.
                result = _renveFenDbContextImplementation.GetCacheForItem<TCalcItemType>(provEstimationType);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            // A null entry in the result names marks the value as the method's return value rather
            // than a named out parameter. The trace layer relies on that position convention.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Get a SqlConnection
        /// </summary>
        /// <param name="reuseExisting">
        /// If true, will attempt to return an existing connection,
        ///   otherwise will always create a new connection that may or may not be pooled.
        /// </param>
        /// <returns>
        /// An open SqlConnection ready for executing commands.
        ///   Do not call Open() on this directly if reuseExisting is true,
        ///   because Open() will be synchronous and can cause deadlocks.
        /// </returns>
        public SqlConnection GetSqlConnection(bool reuseExisting = true)
        {
            const string traceName = "GetSqlConnection(Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "reuseExisting" };
            // The boolean is boxed into the trace arguments so that traces show which connection
            // mode was requested.
            var argumentValues = new object[] { reuseExisting };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            SqlConnection result;
            try
            {
                // The connection comes from the wrapped context. With reuseExisting true, the
                // caller must not call Open on it synchronously, as the doc comment warns, because
                // of the deadlock risk described there.
                result = _renveFenDbContextImplementation.GetSqlConnection(reuseExisting);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            // The wrapper does not dispose the connection it returns. How long it lives follows
            // the wrapped context's rules for reused or new connections.
            return result;
        }

        /// <inheritdoc/>
        public void RegisterPendingRenderedWorkbook(Workbook workbook, RenderedWorkbookContainer renderedWorkbook)
        {
            const string traceName = "RegisterPendingRenderedWorkbook(Workbook, RenderedWorkbookContainer)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "workbook", "renderedWorkbook" };
            // Both the workbook and its rendered container are passed to the tracer as objects, so
            // how they appear in the trace depends on how the logger formats them.
            var argumentValues = new object[] { workbook, renderedWorkbook };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Pending rendered workbooks are held by the wrapped context, so a registration
                // made here is visible to TryGet and Remove only through this same context
                // instance.
                _renveFenDbContextImplementation.RegisterPendingRenderedWorkbook(workbook, renderedWorkbook);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <inheritdoc/>
        public bool TryGetPendingRenderedWorkbook(Workbook workbook, out RenderedWorkbookContainer renderedWorkbook)
        {
            // The trace name carries the out parameter as a by-ref type, written with &, matching
            // the CLR signature of this overload.
            const string traceName = "TryGetPendingRenderedWorkbook(Workbook, out RenderedWorkbookContainer&)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            // Only the workbook is traced on entry, because the out value has not been assigned
            // yet.
            var argumentNames = new string[] { "workbook" };
            var argumentValues = new object[] { workbook };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            bool result;
            try
            {
                // The out parameter is assigned by the wrapped call. If that call throws, the
                // method exits through the rethrow, and the caller gets no value.
                result = _renveFenDbContextImplementation.TryGetPendingRenderedWorkbook(workbook, out renderedWorkbook);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            // The first, null entry names the bool return value, and the second entry carries the
            // out parameter under its own name. That way both the lookup outcome and the container
            // found are traced together.
            var resultNames = new string[] { null, "renderedWorkbook" };
            var resultValues = new object[] { result, renderedWorkbook };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <inheritdoc/>
        public void RemovePendingRenderedWorkbook(Workbook workbook)
        {
            const string traceName = "RemovePendingRenderedWorkbook(Workbook)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "workbook" };
            var argumentValues = new object[] { workbook };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Removal is delegated to the same context that registered the workbook. Calling
                // this for a workbook that was never registered does whatever the wrapped context
                // does in that case.
                _renveFenDbContextImplementation.RemovePendingRenderedWorkbook(workbook);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #region DbSets

        /// <summary>
        /// Get or set the AddressBook DbSet for the wrapper to use.
        /// </summary>
        public DbSet<AddressBook> AddressBook { get => _renveFenDbContextImplementation.AddressBook; set => _renveFenDbContextImplementation.AddressBook = value; }

        /// <summary>
        /// Get or set the aspnet_Membership DbSet for the wrapper to use.
        /// </summary>
        public DbSet<aspnet_Membership> aspnet_Membership { get => _renveFenDbContextImplementation.aspnet_Membership; set => _renveFenDbContextImplementation.aspnet_Membership = value; }

        /// <summary>
        /// Get or set the aspnet_Profile DbSet for the wrapper to use.
        /// </summary>
        public DbSet<aspnet_Profile> aspnet_Profile { get => _renveFenDbContextImplementation.aspnet_Profile; set => _renveFenDbContextImplementation.aspnet_Profile = value; }

        /// <summary>
        /// Get or set the aspnet_Roles DbSet for the wrapper to use.
        /// </summary>
        public DbSet<aspnet_Roles> aspnet_Roles { get => _renveFenDbContextImplementation.aspnet_Roles; set => _renveFenDbContextImplementation.aspnet_Roles = value; }

        /// <summary>
        /// Get or set the aspnet_Users DbSet for the wrapper to use.
        /// </summary>
        public DbSet<aspnet_Users> aspnet_Users { get => _renveFenDbContextImplementation.aspnet_Users; set => _renveFenDbContextImplementation.aspnet_Users = value; }

        /// <summary>
        /// Get or set the AuditLog DbSet for the wrapper to use.
        /// </summary>
        public DbSet<AuditLog> AuditLog { get => _renveFenDbContextImplementation.AuditLog; set => _renveFenDbContextImplementation.AuditLog = value; }

        /// <summary>
        /// Get or set the BusinessActivity DbSet for the wrapper to use.
        /// </summary>
        public DbSet<BusinessActivity> BusinessActivity { get => _renveFenDbContextImplementation.BusinessActivity; set => _renveFenDbContextImplementation.BusinessActivity = value; }

        /// <summary>
        /// Get or set the CalcComment DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalcComment> CalcComment { get => _renveFenDbContextImplementation.CalcComment; set => _renveFenDbContextImplementation.CalcComment = value; }

        /// <summary>
        /// Get or set the CalcDocument DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalcDocument> CalcDocument { get => _renveFenDbContextImplementation.CalcDocument; set => _renveFenDbContextImplementation.CalcDocument = value; }

        /// <summary>
        /// Get or set the CalcDocumentItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalcDocumentItem> CalcDocumentItem { get => _renveFenDbContextImplementation.CalcDocumentItem; set => _renveFenDbContextImplementation.CalcDocumentItem = value; }

        /// <summary>
        /// Get or set the CalcHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalcHeader> CalcHeader { get => _renveFenDbContextImplementation.CalcHeader; set => _renveFenDbContextImplementation.CalcHeader = value; }

        /// <summary>
        /// Get or set the CalcReviewComment DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalcReviewComment> CalcReviewComment { get => _renveFenDbContextImplementation.CalcReviewComment; set => _renveFenDbContextImplementation.CalcReviewComment = value; }

        /// <summary>
        /// Get or set the CalcReviewCommentItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalcReviewCommentItem> CalcReviewCommentItem { get => _renveFenDbContextImplementation.CalcReviewCommentItem; set => _renveFenDbContextImplementation.CalcReviewCommentItem = value; }

        /// <summary>
        /// Get or set the CalculationGroup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalculationGroup> CalculationGroup { get => _renveFenDbContextImplementation.CalculationGroup; set => _renveFenDbContextImplementation.CalculationGroup = value; }

        /// <summary>
        /// Get or set the CalculationItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalculationItem> CalculationItem { get => _renveFenDbContextImplementation.CalculationItem; set => _renveFenDbContextImplementation.CalculationItem = value; }

        /// <summary>
        /// Get or set the CalculationState DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalculationState> CalculationState { get => _renveFenDbContextImplementation.CalculationState; set => _renveFenDbContextImplementation.CalculationState = value; }

        /// <summary>
        /// Get or set the CalculationStateHistory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalculationStateHistory> CalculationStateHistory { get => _renveFenDbContextImplementation.CalculationStateHistory; set => _renveFenDbContextImplementation.CalculationStateHistory = value; }

        /// <summary>
        /// Get or set the CalculationTemplate DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalculationTemplate> CalculationTemplate { get => _renveFenDbContextImplementation.CalculationTemplate; set => _renveFenDbContextImplementation.CalculationTemplate = value; }

        /// <summary>
        /// Get or set the CalculationType DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CalculationType> CalculationType { get => _renveFenDbContextImplementation.CalculationType; set => _renveFenDbContextImplementation.CalculationType = value; }

        /// <summary>
        /// Get or set the carbonx_Activity DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_Activity> carbonx_Activity { get => _renveFenDbContextImplementation.carbonx_Activity; set => _renveFenDbContextImplementation.carbonx_Activity = value; }

        /// <summary>
        /// Get or set the carbonx_CompanyYear DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_CompanyYear> carbonx_CompanyYear { get => _renveFenDbContextImplementation.carbonx_CompanyYear; set => _renveFenDbContextImplementation.carbonx_CompanyYear = value; }

        /// <summary>
        /// Get or set the carbonx_DataProvider DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_DataProvider> carbonx_DataProvider { get => _renveFenDbContextImplementation.carbonx_DataProvider; set => _renveFenDbContextImplementation.carbonx_DataProvider = value; }

        /// <summary>
        /// Get or set the carbonx_Device DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_Device> carbonx_Device { get => _renveFenDbContextImplementation.carbonx_Device; set => _renveFenDbContextImplementation.carbonx_Device = value; }

        /// <summary>
        /// Get or set the carbonx_DeviceYearValues DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_DeviceYearValues> carbonx_DeviceYearValues { get => _renveFenDbContextImplementation.carbonx_DeviceYearValues; set => _renveFenDbContextImplementation.carbonx_DeviceYearValues = value; }

        /// <summary>
        /// Get or set the carbonx_Facility DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_Facility> carbonx_Facility { get => _renveFenDbContextImplementation.carbonx_Facility; set => _renveFenDbContextImplementation.carbonx_Facility = value; }

        /// <summary>
        /// Get or set the carbonx_Period DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_Period> carbonx_Period { get => _renveFenDbContextImplementation.carbonx_Period; set => _renveFenDbContextImplementation.carbonx_Period = value; }

        /// <summary>
        /// Get or set the carbonx_PeriodInput DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_PeriodInput> carbonx_PeriodInput { get => _renveFenDbContextImplementation.carbonx_PeriodInput; set => _renveFenDbContextImplementation.carbonx_PeriodInput = value; }

        /// <summary>
        /// Get or set the carbonx_ReferenceTableB1 DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_ReferenceTableB1> carbonx_ReferenceTableB1 { get => _renveFenDbContextImplementation.carbonx_ReferenceTableB1; set => _renveFenDbContextImplementation.carbonx_ReferenceTableB1 = value; }

        /// <summary>
        /// Get or set the carbonx_ReferenceTableEFCH4 DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_ReferenceTableEFCH4> carbonx_ReferenceTableEFCH4 { get => _renveFenDbContextImplementation.carbonx_ReferenceTableEFCH4; set => _renveFenDbContextImplementation.carbonx_ReferenceTableEFCH4 = value; }

        /// <summary>
        /// Get or set the carbonx_ReferenceTableEFCO2 DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_ReferenceTableEFCO2> carbonx_ReferenceTableEFCO2 { get => _renveFenDbContextImplementation.carbonx_ReferenceTableEFCO2; set => _renveFenDbContextImplementation.carbonx_ReferenceTableEFCO2 = value; }

        /// <summary>
        /// Get or set the carbonx_ReferenceTableEFN2O DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_ReferenceTableEFN2O> carbonx_ReferenceTableEFN2O { get => _renveFenDbContextImplementation.carbonx_ReferenceTableEFN2O; set => _renveFenDbContextImplementation.carbonx_ReferenceTableEFN2O = value; }

        /// <summary>
        /// Get or set the carbonx_ReferenceTableIPCCCodes DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_ReferenceTableIPCCCodes> carbonx_ReferenceTableIPCCCodes { get => _renveFenDbContextImplementation.carbonx_ReferenceTableIPCCCodes; set => _renveFenDbContextImplementation.carbonx_ReferenceTableIPCCCodes = value; }

        /// <summary>
        /// Get or set the carbonx_ReferenceTableNCV DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_ReferenceTableNCV> carbonx_ReferenceTableNCV { get => _renveFenDbContextImplementation.carbonx_ReferenceTableNCV; set => _renveFenDbContextImplementation.carbonx_ReferenceTableNCV = value; }

        /// <summary>
        /// Get or set the carbonx_Year DbSet for the wrapper to use.
        /// </summary>
        public DbSet<carbonx_Year> carbonx_Year { get => _renveFenDbContextImplementation.carbonx_Year; set => _renveFenDbContextImplementation.carbonx_Year = value; }

        /// <summary>
        /// Get or set the CBC DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CBC> CBC { get => _renveFenDbContextImplementation.CBC; set => _renveFenDbContextImplementation.CBC = value; }

        /// <summary>
        /// Get or set the CBCNote DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CBCNote> CBCNote { get => _renveFenDbContextImplementation.CBCNote; set => _renveFenDbContextImplementation.CBCNote = value; }

        /// <summary>
        /// Get or set the CICRate DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CICRate> CICRate { get => _renveFenDbContextImplementation.CICRate; set => _renveFenDbContextImplementation.CICRate = value; }

        /// <summary>
        /// Get or set the Classifier DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Classifier> Classifier { get => _renveFenDbContextImplementation.Classifier; set => _renveFenDbContextImplementation.Classifier = value; }

        /// <summary>
        /// Get or set the ClassifierTemplate DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ClassifierTemplate> ClassifierTemplate { get => _renveFenDbContextImplementation.ClassifierTemplate; set => _renveFenDbContextImplementation.ClassifierTemplate = value; }

        /// <summary>
        /// Get or set the ClassifierTree DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ClassifierTree> ClassifierTree { get => _renveFenDbContextImplementation.ClassifierTree; set => _renveFenDbContextImplementation.ClassifierTree = value; }

        /// <summary>
        /// Get or set the Client DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Client> Client { get => _renveFenDbContextImplementation.Client; set => _renveFenDbContextImplementation.Client = value; }

        /// <summary>
        /// Get or set the CommentStoreItems DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CommentStoreItems> CommentStoreItems { get => _renveFenDbContextImplementation.CommentStoreItems; set => _renveFenDbContextImplementation.CommentStoreItems = value; }

        /// <summary>
        /// Get or set the Company DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Company> Company { get => _renveFenDbContextImplementation.Company; set => _renveFenDbContextImplementation.Company = value; }

        /// <summary>
        /// Get or set the CompanyBusinessActivity DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyBusinessActivity> CompanyBusinessActivity { get => _renveFenDbContextImplementation.CompanyBusinessActivity; set => _renveFenDbContextImplementation.CompanyBusinessActivity = value; }

        /// <summary>
        /// Get or set the CompanyCurrency DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyCurrency> CompanyCurrency { get => _renveFenDbContextImplementation.CompanyCurrency; set => _renveFenDbContextImplementation.CompanyCurrency = value; }

        /// <summary>
        /// Get or set the CompanyDivisionEffectiveInfo DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyDivisionEffectiveInfo> CompanyDivisionEffectiveInfo { get => _renveFenDbContextImplementation.CompanyDivisionEffectiveInfo; set => _renveFenDbContextImplementation.CompanyDivisionEffectiveInfo = value; }

        /// <summary>
        /// Get or set the CompanyGroup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyGroup> CompanyGroup { get => _renveFenDbContextImplementation.CompanyGroup; set => _renveFenDbContextImplementation.CompanyGroup = value; }

        /// <summary>
        /// Get or set the CompanyIncomeCategory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyIncomeCategory> CompanyIncomeCategory { get => _renveFenDbContextImplementation.CompanyIncomeCategory; set => _renveFenDbContextImplementation.CompanyIncomeCategory = value; }

        /// <summary>
        /// Get or set the CompanyJournal DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyJournal> CompanyJournal { get => _renveFenDbContextImplementation.CompanyJournal; set => _renveFenDbContextImplementation.CompanyJournal = value; }

        /// <summary>
        /// Get or set the CompanyUserGroup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CompanyUserGroup> CompanyUserGroup { get => _renveFenDbContextImplementation.CompanyUserGroup; set => _renveFenDbContextImplementation.CompanyUserGroup = value; }

        /// <summary>
        /// Get or set the Contact DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Contact> Contact { get => _renveFenDbContextImplementation.Contact; set => _renveFenDbContextImplementation.Contact = value; }

        /// <summary>
        /// Get or set the ControlledForeignCompany DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ControlledForeignCompany> ControlledForeignCompany { get => _renveFenDbContextImplementation.ControlledForeignCompany; set => _renveFenDbContextImplementation.ControlledForeignCompany = value; }

        /// <summary>
        /// Get or set the ControlledForeignCompanyCalculation DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get => _renveFenDbContextImplementation.ControlledForeignCompanyCalculation; set => _renveFenDbContextImplementation.ControlledForeignCompanyCalculation = value; }

        /// <summary>
        /// Get or set the ControlledForeignCompanyHistory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory { get => _renveFenDbContextImplementation.ControlledForeignCompanyHistory; set => _renveFenDbContextImplementation.ControlledForeignCompanyHistory = value; }

        /// <summary>
        /// Get or set the CountryCode DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CountryCode> CountryCode { get => _renveFenDbContextImplementation.CountryCode; set => _renveFenDbContextImplementation.CountryCode = value; }

        /// <summary>
        /// Get or set the CTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CTCItem> CTCItem { get => _renveFenDbContextImplementation.CTCItem; set => _renveFenDbContextImplementation.CTCItem = value; }

        /// <summary>
        /// Get or set the Currency DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Currency> Currency { get => _renveFenDbContextImplementation.Currency; set => _renveFenDbContextImplementation.Currency = value; }

        /// <summary>
        /// Get or set the DataImportMapDefinition DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DataImportMapDefinition> DataImportMapDefinition { get => _renveFenDbContextImplementation.DataImportMapDefinition; set => _renveFenDbContextImplementation.DataImportMapDefinition = value; }

        /// <summary>
        /// Get or set the DataImportMappedColumn DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DataImportMappedColumn> DataImportMappedColumn { get => _renveFenDbContextImplementation.DataImportMappedColumn; set => _renveFenDbContextImplementation.DataImportMappedColumn = value; }

        /// <summary>
        /// Get or set the DDTHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DDTHeader> DDTHeader { get => _renveFenDbContextImplementation.DDTHeader; set => _renveFenDbContextImplementation.DDTHeader = value; }

        /// <summary>
        /// Get or set the DDTItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DDTItem> DDTItem { get => _renveFenDbContextImplementation.DDTItem; set => _renveFenDbContextImplementation.DDTItem = value; }

        /// <summary>
        /// Get or set the DDTMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DDTMapping> DDTMapping { get => _renveFenDbContextImplementation.DDTMapping; set => _renveFenDbContextImplementation.DDTMapping = value; }

        /// <summary>
        /// Get or set the DDTView DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DDTView> DDTView { get => _renveFenDbContextImplementation.DDTView; set => _renveFenDbContextImplementation.DDTView = value; }

        /// <summary>
        /// Get or set the DDEnumeration DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DDEnumeration> DDEnumeration { get => _renveFenDbContextImplementation.DDEnumeration; set => _renveFenDbContextImplementation.DDEnumeration = value; }

        /// <summary>
        /// Get or set the DDTViewGroupMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DDTViewGroupMapping> DDTViewGroupMapping { get => _renveFenDbContextImplementation.DDTViewGroupMapping; set => _renveFenDbContextImplementation.DDTViewGroupMapping = value; }

        /// <summary>
        /// Get or set the DISBSHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSHeader> DISBSHeader { get => _renveFenDbContextImplementation.DISBSHeader; set => _renveFenDbContextImplementation.DISBSHeader = value; }

        /// <summary>
        /// Get or set the DISBSItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSItem> DISBSItem { get => _renveFenDbContextImplementation.DISBSItem; set => _renveFenDbContextImplementation.DISBSItem = value; }

        /// <summary>
        /// Get or set the DISBSMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSMapping> DISBSMapping { get => _renveFenDbContextImplementation.DISBSMapping; set => _renveFenDbContextImplementation.DISBSMapping = value; }

        /// <summary>
        /// Get or set the DISBSSplitMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSSplitMapping> DISBSSplitMapping { get => _renveFenDbContextImplementation.DISBSSplitMapping; set => _renveFenDbContextImplementation.DISBSSplitMapping = value; }

        /// <summary>
        /// Get or set the DISBSSplitMappingItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSSplitMappingItem> DISBSSplitMappingItem { get => _renveFenDbContextImplementation.DISBSSplitMappingItem; set => _renveFenDbContextImplementation.DISBSSplitMappingItem = value; }

        /// <summary>
        /// Get or set the DISBSView DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSView> DISBSView { get => _renveFenDbContextImplementation.DISBSView; set => _renveFenDbContextImplementation.DISBSView = value; }

        /// <summary>
        /// Get or set the DISBSViewGroupMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DISBSViewGroupMapping> DISBSViewGroupMapping { get => _renveFenDbContextImplementation.DISBSViewGroupMapping; set => _renveFenDbContextImplementation.DISBSViewGroupMapping = value; }

        /// <summary>
        /// Get or set the DTCHistory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DTCHistory> DTCHistory { get => _renveFenDbContextImplementation.DTCHistory; set => _renveFenDbContextImplementation.DTCHistory = value; }

        /// <summary>
        /// Get or set the DTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DTCItem> DTCItem { get => _renveFenDbContextImplementation.DTCItem; set => _renveFenDbContextImplementation.DTCItem = value; }

        /// <summary>
        /// Get or set the DTCItemTotals DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DTCItemTotals> DTCItemTotals { get => _renveFenDbContextImplementation.DTCItemTotals; set => _renveFenDbContextImplementation.DTCItemTotals = value; }

        /// <summary>
        /// Get or set the DTCMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DTCMapping> DTCMapping { get => _renveFenDbContextImplementation.DTCMapping; set => _renveFenDbContextImplementation.DTCMapping = value; }

        /// <summary>
        /// Get or set the DTCOpeningBalance DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DTCOpeningBalance> DTCOpeningBalance { get => _renveFenDbContextImplementation.DTCOpeningBalance; set => _renveFenDbContextImplementation.DTCOpeningBalance = value; }

        /// <summary>
        /// Get or set the DTFCA DbSet for the wrapper to use.
        /// </summary>
        public DbSet<DTFCA> DTFCA { get => _renveFenDbContextImplementation.DTFCA; set => _renveFenDbContextImplementation.DTFCA = value; }

        /// <summary>
        /// Get or set the ERHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ERHeader> ERHeader { get => _renveFenDbContextImplementation.ERHeader; set => _renveFenDbContextImplementation.ERHeader = value; }

        /// <summary>
        /// Get or set the ERItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ERItem> ERItem { get => _renveFenDbContextImplementation.ERItem; set => _renveFenDbContextImplementation.ERItem = value; }

        /// <summary>
        /// Get or set the ExcelMeta DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ExcelMeta> ExcelMeta { get => _renveFenDbContextImplementation.ExcelMeta; set => _renveFenDbContextImplementation.ExcelMeta = value; }

        /// <summary>
        /// Get or set the FixedRebate DbSet for the wrapper to use.
        /// </summary>
        public DbSet<FixedRebate> FixedRebate { get => _renveFenDbContextImplementation.FixedRebate; set => _renveFenDbContextImplementation.FixedRebate = value; }

        /// <summary>
        /// Get or set the GLRHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<GLRHeader> GLRHeader { get => _renveFenDbContextImplementation.GLRHeader; set => _renveFenDbContextImplementation.GLRHeader = value; }

        /// <summary>
        /// Get or set the GLRItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<GLRItem> GLRItem { get => _renveFenDbContextImplementation.GLRItem; set => _renveFenDbContextImplementation.GLRItem = value; }

        /// <summary>
        /// Get or set the GLRJournal DbSet for the wrapper to use.
        /// </summary>
        public DbSet<GLRJournal> GLRJournal { get => _renveFenDbContextImplementation.GLRJournal; set => _renveFenDbContextImplementation.GLRJournal = value; }

        /// <summary>
        /// Get or set the GLRMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<GLRMapping> GLRMapping { get => _renveFenDbContextImplementation.GLRMapping; set => _renveFenDbContextImplementation.GLRMapping = value; }

        /// <summary>
        /// Get or set the Group DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Group> Group { get => _renveFenDbContextImplementation.Group; set => _renveFenDbContextImplementation.Group = value; }

        /// <summary>
        /// Get or set the GroupCompanyOrder DbSet for the wrapper to use.
        /// </summary>
        public DbSet<GroupCompanyOrder> GroupCompanyOrder { get => _renveFenDbContextImplementation.GroupCompanyOrder; set => _renveFenDbContextImplementation.GroupCompanyOrder = value; }

        /// <summary>
        /// Get or set the IncomeCategory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<IncomeCategory> IncomeCategory { get => _renveFenDbContextImplementation.IncomeCategory; set => _renveFenDbContextImplementation.IncomeCategory = value; }

        /// <summary>
        /// Get or set the IntegrationColumn DbSet for the wrapper to use.
        /// </summary>
        public DbSet<IntegrationColumn> IntegrationColumn { get => _renveFenDbContextImplementation.IntegrationColumn; set => _renveFenDbContextImplementation.IntegrationColumn = value; }

        /// <summary>
        /// Get or set the IntegrationDefinition DbSet for the wrapper to use.
        /// </summary>
        public DbSet<IntegrationDefinition> IntegrationDefinition { get => _renveFenDbContextImplementation.IntegrationDefinition; set => _renveFenDbContextImplementation.IntegrationDefinition = value; }

        /// <summary>
        /// Get or set the CTLHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CTLHeader> CTLHeader { get => _renveFenDbContextImplementation.CTLHeader; set => _renveFenDbContextImplementation.CTLHeader = value; }

        /// <summary>
        /// Get or set the CTLItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CTLItem> CTLItem { get => _renveFenDbContextImplementation.CTLItem; set => _renveFenDbContextImplementation.CTLItem = value; }

        /// <summary>
        /// Get or set the CTLOBHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CTLOBHeader> CTLOBHeader { get => _renveFenDbContextImplementation.CTLOBHeader; set => _renveFenDbContextImplementation.CTLOBHeader = value; }

        /// <summary>
        /// Get or set the CTLOBItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<CTLOBItem> CTLOBItem { get => _renveFenDbContextImplementation.CTLOBItem; set => _renveFenDbContextImplementation.CTLOBItem = value; }

        /// <summary>
        /// Get or set the JournalPushingDefinition DbSet for the wrapper to use.
        /// </summary>
        public DbSet<JournalPushingDefinition> JournalPushingDefinition { get => _renveFenDbContextImplementation.JournalPushingDefinition; set => _renveFenDbContextImplementation.JournalPushingDefinition = value; }

        /// <summary>
        /// Get or set the JournalPushingHistory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<JournalPushingHistory> JournalPushingHistory { get => _renveFenDbContextImplementation.JournalPushingHistory; set => _renveFenDbContextImplementation.JournalPushingHistory = value; }

        /// <summary>
        /// Get or set the JournalTemplate DbSet for the wrapper to use.
        /// </summary>
        public DbSet<JournalTemplate> JournalTemplate { get => _renveFenDbContextImplementation.JournalTemplate; set => _renveFenDbContextImplementation.JournalTemplate = value; }

        /// <summary>
        /// Get or set the License DbSet for the wrapper to use.
        /// </summary>
        public DbSet<License> License { get => _renveFenDbContextImplementation.License; set => _renveFenDbContextImplementation.License = value; }

        /// <summary>
        /// Get or set the Lock DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Lock> Lock { get => _renveFenDbContextImplementation.Lock; set => _renveFenDbContextImplementation.Lock = value; }

        /// <summary>
        /// Get or set the LoginRef DbSet for the wrapper to use.
        /// </summary>
        public DbSet<LoginRef> LoginRef { get => _renveFenDbContextImplementation.LoginRef; set => _renveFenDbContextImplementation.LoginRef = value; }

        /// <summary>
        /// Get or set the MergedReport DbSet for the wrapper to use.
        /// </summary>
        public DbSet<MergedReport> MergedReport { get => _renveFenDbContextImplementation.MergedReport; set => _renveFenDbContextImplementation.MergedReport = value; }

        /// <summary>
        /// Get or set the MergedReportClassifier DbSet for the wrapper to use.
        /// </summary>
        public DbSet<MergedReportClassifier> MergedReportClassifier { get => _renveFenDbContextImplementation.MergedReportClassifier; set => _renveFenDbContextImplementation.MergedReportClassifier = value; }

        /// <summary>
        /// Get or set the MineType DbSet for the wrapper to use.
        /// </summary>
        public DbSet<MineType> MineType { get => _renveFenDbContextImplementation.MineType; set => _renveFenDbContextImplementation.MineType = value; }

        /// <summary>
        /// Get or set the Organisation DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Organisation> Organisation { get => _renveFenDbContextImplementation.Organisation; set => _renveFenDbContextImplementation.Organisation = value; }

        /// <summary>
        /// Get or set the PDFReportData DbSet for the wrapper to use.
        /// </summary>
        public DbSet<PDFReportData> PDFReportData { get => _renveFenDbContextImplementation.PDFReportData; set => _renveFenDbContextImplementation.PDFReportData = value; }

        /// <summary>
        /// Get or set the ProvCTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvCTCItem> ProvCTCItem { get => _renveFenDbContextImplementation.ProvCTCItem; set => _renveFenDbContextImplementation.ProvCTCItem = value; }

        /// <summary>
        /// Get or set the ProvCTCLineMode DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvCTCLineMode> ProvCTCLineMode { get => _renveFenDbContextImplementation.ProvCTCLineMode; set => _renveFenDbContextImplementation.ProvCTCLineMode = value; }

        /// <summary>
        /// Get or set the ProvEstimationType DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvEstimationType> ProvEstimationType { get => _renveFenDbContextImplementation.ProvEstimationType; set => _renveFenDbContextImplementation.ProvEstimationType = value; }

        /// <summary>
        /// Get or set the ProvHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvHeader> ProvHeader { get => _renveFenDbContextImplementation.ProvHeader; set => _renveFenDbContextImplementation.ProvHeader = value; }

        /// <summary>
        /// Get or set the ProvHeaderCol DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvHeaderCol> ProvHeaderCol { get => _renveFenDbContextImplementation.ProvHeaderCol; set => _renveFenDbContextImplementation.ProvHeaderCol = value; }

        /// <summary>
        /// Get or set the ProvHeaderColValue DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvHeaderColValue> ProvHeaderColValue { get => _renveFenDbContextImplementation.ProvHeaderColValue; set => _renveFenDbContextImplementation.ProvHeaderColValue = value; }

        /// <summary>
        /// Get or set the ProvHeaderValue DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvHeaderValue> ProvHeaderValue { get => _renveFenDbContextImplementation.ProvHeaderValue; set => _renveFenDbContextImplementation.ProvHeaderValue = value; }

        /// <summary>
        /// Get or set the ProvRTCGlobalValue DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvRTCGlobalValue> ProvRTCGlobalValue { get => _renveFenDbContextImplementation.ProvRTCGlobalValue; set => _renveFenDbContextImplementation.ProvRTCGlobalValue = value; }

        /// <summary>
        /// Get or set the ProvRTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvRTCItem> ProvRTCItem { get => _renveFenDbContextImplementation.ProvRTCItem; set => _renveFenDbContextImplementation.ProvRTCItem = value; }

        /// <summary>
        /// Get or set the ProvRTCLineMode DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvRTCLineMode> ProvRTCLineMode { get => _renveFenDbContextImplementation.ProvRTCLineMode; set => _renveFenDbContextImplementation.ProvRTCLineMode = value; }

        /// <summary>
        /// Get or set the ProvTaxPeriod DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvTaxPeriod> ProvTaxPeriod { get => _renveFenDbContextImplementation.ProvTaxPeriod; set => _renveFenDbContextImplementation.ProvTaxPeriod = value; }

        /// <summary>
        /// Get or set the ProvTaxYear DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ProvTaxYear> ProvTaxYear { get => _renveFenDbContextImplementation.ProvTaxYear; set => _renveFenDbContextImplementation.ProvTaxYear = value; }

        /// <summary>
        /// Get or set the ReferenceCode DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ReferenceCode> ReferenceCode { get => _renveFenDbContextImplementation.ReferenceCode; set => _renveFenDbContextImplementation.ReferenceCode = value; }

        /// <summary>
        /// Get or set the ReferenceType DbSet for the wrapper to use.
        /// </summary>
        public DbSet<ReferenceType> ReferenceType { get => _renveFenDbContextImplementation.ReferenceType; set => _renveFenDbContextImplementation.ReferenceType = value; }

        /// <summary>
        /// Get or set the RTCHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<RTCHeader> RTCHeader { get => _renveFenDbContextImplementation.RTCHeader; set => _renveFenDbContextImplementation.RTCHeader = value; }

        /// <summary>
        /// Get or set the RTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<RTCItem> RTCItem { get => _renveFenDbContextImplementation.RTCItem; set => _renveFenDbContextImplementation.RTCItem = value; }

        /// <summary>
        /// Get or set the RTLHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<RTLHeader> RTLHeader { get => _renveFenDbContextImplementation.RTLHeader; set => _renveFenDbContextImplementation.RTLHeader = value; }

        /// <summary>
        /// Get or set the RTLItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<RTLItem> RTLItem { get => _renveFenDbContextImplementation.RTLItem; set => _renveFenDbContextImplementation.RTLItem = value; }

        /// <summary>
        /// Get or set the RTLOBHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<RTLOBHeader> RTLOBHeader { get => _renveFenDbContextImplementation.RTLOBHeader; set => _renveFenDbContextImplementation.RTLOBHeader = value; }

        /// <summary>
        /// Get or set the RTLOBItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<RTLOBItem> RTLOBItem { get => _renveFenDbContextImplementation.RTLOBItem; set => _renveFenDbContextImplementation.RTLOBItem = value; }

        /// <summary>
        /// Get or set the SupportedAuthentication DbSet for the wrapper to use.
        /// </summary>
        public DbSet<SupportedAuthentication> SupportedAuthentication { get => _renveFenDbContextImplementation.SupportedAuthentication; set => _renveFenDbContextImplementation.SupportedAuthentication = value; }

        /// <summary>
        /// Get or set the SystemAdminWebServiceSettings DbSet for the wrapper to use.
        /// </summary>
        public DbSet<SystemAdminWebServiceSettings> SystemAdminWebServiceSettings { get => _renveFenDbContextImplementation.SystemAdminWebServiceSettings; set => _renveFenDbContextImplementation.SystemAdminWebServiceSettings = value; }

        /// <summary>
        /// Get or set the TaskArchive DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaskArchive> TaskArchive { get => _renveFenDbContextImplementation.TaskArchive; set => _renveFenDbContextImplementation.TaskArchive = value; }

        /// <summary>
        /// Get or set the TaskHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaskHeader> TaskHeader { get => _renveFenDbContextImplementation.TaskHeader; set => _renveFenDbContextImplementation.TaskHeader = value; }

        /// <summary>
        /// Get or set the TaskMessage DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaskMessage> TaskMessage { get => _renveFenDbContextImplementation.TaskMessage; set => _renveFenDbContextImplementation.TaskMessage = value; }

        /// <summary>
        /// Get or set the TaskMessageAttachment DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaskMessageAttachment> TaskMessageAttachment { get => _renveFenDbContextImplementation.TaskMessageAttachment; set => _renveFenDbContextImplementation.TaskMessageAttachment = value; }

        /// <summary>
        /// Get or set the TaxJournalHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaxJournalHeader> TaxJournalHeader { get => _renveFenDbContextImplementation.TaxJournalHeader; set => _renveFenDbContextImplementation.TaxJournalHeader = value; }

        /// <summary>
        /// Get or set the TaxJournalItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaxJournalItem> TaxJournalItem { get => _renveFenDbContextImplementation.TaxJournalItem; set => _renveFenDbContextImplementation.TaxJournalItem = value; }

        /// <summary>
        /// Get or set the TaxPeriod DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaxPeriod> TaxPeriod { get => _renveFenDbContextImplementation.TaxPeriod; set => _renveFenDbContextImplementation.TaxPeriod = value; }

        /// <summary>
        /// Get or set the TaxPeriodER DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaxPeriodER> TaxPeriodER { get => _renveFenDbContextImplementation.TaxPeriodER; set => _renveFenDbContextImplementation.TaxPeriodER = value; }

        /// <summary>
        /// Get or set the TaxYear DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TaxYear> TaxYear { get => _renveFenDbContextImplementation.TaxYear; set => _renveFenDbContextImplementation.TaxYear = value; }

        /// <summary>
        /// Get or set the Template DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Template> Template { get => _renveFenDbContextImplementation.Template; set => _renveFenDbContextImplementation.Template = value; }

        /// <summary>
        /// Get or set the TemplateGroup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TemplateGroup> TemplateGroup { get => _renveFenDbContextImplementation.TemplateGroup; set => _renveFenDbContextImplementation.TemplateGroup = value; }

        /// <summary>
        /// Get or set the TemplateItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TemplateItem> TemplateItem { get => _renveFenDbContextImplementation.TemplateItem; set => _renveFenDbContextImplementation.TemplateItem = value; }

        /// <summary>
        /// Get or set the TemplateSystemCommentLookup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TemplateSystemCommentLookup> TemplateSystemCommentLookup { get => _renveFenDbContextImplementation.TemplateSystemCommentLookup; set => _renveFenDbContextImplementation.TemplateSystemCommentLookup = value; }

        /// <summary>
        /// Get or set the TemplateSystemInfoLookup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TemplateSystemInfoLookup> TemplateSystemInfoLookup { get => _renveFenDbContextImplementation.TemplateSystemInfoLookup; set => _renveFenDbContextImplementation.TemplateSystemInfoLookup = value; }

        /// <summary>
        /// Get or set the TemplateSystemInfoSimpleLookup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TemplateSystemInfoSimpleLookup> TemplateSystemInfoSimpleLookup { get => _renveFenDbContextImplementation.TemplateSystemInfoSimpleLookup; set => _renveFenDbContextImplementation.TemplateSystemInfoSimpleLookup = value; }

        /// <summary>
        /// Get or set the TRComment DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRComment> TRComment { get => _renveFenDbContextImplementation.TRComment; set => _renveFenDbContextImplementation.TRComment = value; }

        /// <summary>
        /// Get or set the TRCTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRCTCItem> TRCTCItem { get => _renveFenDbContextImplementation.TRCTCItem; set => _renveFenDbContextImplementation.TRCTCItem = value; }

        /// <summary>
        /// Get or set the TRDocument DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRDocument> TRDocument { get => _renveFenDbContextImplementation.TRDocument; set => _renveFenDbContextImplementation.TRDocument = value; }

        /// <summary>
        /// Get or set the TRDocumentItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRDocumentItem> TRDocumentItem { get => _renveFenDbContextImplementation.TRDocumentItem; set => _renveFenDbContextImplementation.TRDocumentItem = value; }

        /// <summary>
        /// Get or set the TRDTCHistory DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRDTCHistory> TRDTCHistory { get => _renveFenDbContextImplementation.TRDTCHistory; set => _renveFenDbContextImplementation.TRDTCHistory = value; }

        /// <summary>
        /// Get or set the TRDTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRDTCItem> TRDTCItem { get => _renveFenDbContextImplementation.TRDTCItem; set => _renveFenDbContextImplementation.TRDTCItem = value; }

        /// <summary>
        /// Get or set the TRDTCMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRDTCMapping> TRDTCMapping { get => _renveFenDbContextImplementation.TRDTCMapping; set => _renveFenDbContextImplementation.TRDTCMapping = value; }

        /// <summary>
        /// Get or set the TRFixedRebate DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRFixedRebate> TRFixedRebate { get => _renveFenDbContextImplementation.TRFixedRebate; set => _renveFenDbContextImplementation.TRFixedRebate = value; }

        /// <summary>
        /// Get or set the TRJournalItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRJournalItem> TRJournalItem { get => _renveFenDbContextImplementation.TRJournalItem; set => _renveFenDbContextImplementation.TRJournalItem = value; }

        /// <summary>
        /// Get or set the TRReviewComment DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRReviewComment> TRReviewComment { get => _renveFenDbContextImplementation.TRReviewComment; set => _renveFenDbContextImplementation.TRReviewComment = value; }

        /// <summary>
        /// Get or set the TRReviewCommentItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRReviewCommentItem> TRReviewCommentItem { get => _renveFenDbContextImplementation.TRReviewCommentItem; set => _renveFenDbContextImplementation.TRReviewCommentItem = value; }

        /// <summary>
        /// Get or set the TRRTCHeader DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRRTCHeader> TRRTCHeader { get => _renveFenDbContextImplementation.TRRTCHeader; set => _renveFenDbContextImplementation.TRRTCHeader = value; }

        /// <summary>
        /// Get or set the TRRTCItem DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRRTCItem> TRRTCItem { get => _renveFenDbContextImplementation.TRRTCItem; set => _renveFenDbContextImplementation.TRRTCItem = value; }

        /// <summary>
        /// Get or set the TRYear DbSet for the wrapper to use.
        /// </summary>
        public DbSet<TRYear> TRYear { get => _renveFenDbContextImplementation.TRYear; set => _renveFenDbContextImplementation.TRYear = value; }

        /// <summary>
        /// Get or set the Update DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Update> Update { get => _renveFenDbContextImplementation.Update; set => _renveFenDbContextImplementation.Update = value; }

        /// <summary>
        /// Get or set the User DbSet for the wrapper to use.
        /// </summary>
        public DbSet<User> User { get => _renveFenDbContextImplementation.User; set => _renveFenDbContextImplementation.User = value; }

        /// <summary>
        /// Get or set the UserExternalAuthentication DbSet for the wrapper to use.
        /// </summary>
        public DbSet<UserExternalAuthentication> UserExternalAuthentication { get => _renveFenDbContextImplementation.UserExternalAuthentication; set => _renveFenDbContextImplementation.UserExternalAuthentication = value; }

        /// <summary>
        /// Get or set the UserGroup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<UserGroup> UserGroup { get => _renveFenDbContextImplementation.UserGroup; set => _renveFenDbContextImplementation.UserGroup = value; }

        /// <summary>
        /// Get or set the UserSetting DbSet for the wrapper to use.
        /// </summary>
        public DbSet<UserSetting> UserSetting { get => _renveFenDbContextImplementation.UserSetting; set => _renveFenDbContextImplementation.UserSetting = value; }

        /// <summary>
        /// Get or set the UserUserGroup DbSet for the wrapper to use.
        /// </summary>
        public DbSet<UserUserGroup> UserUserGroup { get => _renveFenDbContextImplementation.UserUserGroup; set => _renveFenDbContextImplementation.UserUserGroup = value; }

        /// <summary>
        /// Get or set the Version DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Entities.Version> Version { get => _renveFenDbContextImplementation.Version; set => _renveFenDbContextImplementation.Version = value; }

        /// <summary>
        /// Get or set the Workbook DbSet for the wrapper to use.
        /// </summary>
        public DbSet<Workbook> Workbook { get => _renveFenDbContextImplementation.Workbook; set => _renveFenDbContextImplementation.Workbook = value; }

        /// <summary>
        /// Get or set the WorkbookActionLog DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorkbookActionLog> WorkbookActionLog { get => _renveFenDbContextImplementation.WorkbookActionLog; set => _renveFenDbContextImplementation.WorkbookActionLog = value; }

        /// <summary>
        /// Get or set the WorkbookAttachments DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorkbookAttachments> WorkbookAttachments { get => _renveFenDbContextImplementation.WorkbookAttachments; set => _renveFenDbContextImplementation.WorkbookAttachments = value; }

        /// <summary>
        /// Get or set the WorkbookAttachments_New DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorkbookAttachments_New> WorkbookAttachments_New { get => _renveFenDbContextImplementation.WorkbookAttachments_New; set => _renveFenDbContextImplementation.WorkbookAttachments_New = value; }

        /// <summary>
        /// Get or set the WorkbookAttachmentsLink DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorkbookAttachmentsLink> WorkbookAttachmentsLink { get => _renveFenDbContextImplementation.WorkbookAttachmentsLink; set => _renveFenDbContextImplementation.WorkbookAttachmentsLink = value; }

        /// <summary>
        /// Get or set the WorkbookAttachmentToWorkbook DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get => _renveFenDbContextImplementation.WorkbookAttachmentToWorkbook; set => _renveFenDbContextImplementation.WorkbookAttachmentToWorkbook = value; }

        /// <summary>
        /// Get or set the WorksheetAttachment DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorksheetAttachment> WorksheetAttachment { get => _renveFenDbContextImplementation.WorksheetAttachment; set => _renveFenDbContextImplementation.WorksheetAttachment = value; }

        /// <summary>
        /// Get or set the WorksheetMapping DbSet for the wrapper to use.
        /// </summary>
        public DbSet<WorksheetMapping> WorksheetMapping { get => _renveFenDbContextImplementation.WorksheetMapping; set => _renveFenDbContextImplementation.WorksheetMapping = value; }

        #endregion

        #region General purpose DbContext methods, use for testing purposes

        /// <inheritdoc/>
        public int SaveChanges()
        {
            // This keeps the interface's SaveChanges signature and tracing pattern, but the body
            // only sets the result to 0. The try/catch mirrors the other members so that every
            // member leaves the same enter/leave trace pair.
            const string traceName = "SaveChanges()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            int result;
            try
            {
                // Nothing is written to the database here, and the method always reports 0 rows.
                // Pending changes stay in the change tracker until BatchSaveChanges or
                // BatchSaveChangesAsync runs. Code that calls SaveChanges through the interface
                // and then expects rows to exist will see none.
                result = 0;
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Batch save any changes made in the context.  Should be faster than normal SaveChanges.
        /// </summary>
        public void BatchSaveChanges()
        {
            // This is the only synchronous path that writes to the database. Callers wanting one
            // atomic group of several batch saves open a transaction on Database first, as the
            // class summary describes.
            const string traceName = "BatchSaveChanges()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Every change tracked by the single long-lived context is flushed here in one
                // bulk operation. Because the context is never recreated between calls, everything
                // tracked since the last batch save goes out together. An exception leaves the
                // tracked state for the caller to deal with; this wrapper does not reset it.
                _renveFenDbContextImplementation.BulkSaveChanges();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        ///<inheritdoc/>
        public Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            // The token is recorded in the trace arguments but has no effect on the result. A
            // caller who cancels gets the same completed task as one who does not.
            const string traceName = "SaveChangesAsync(CancellationToken)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "cancellationToken" };
            var argumentValues = new object[] { cancellationToken };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Task<int> result;
            try
            {
                // This returns an already completed task holding 0, so awaiting it never touches
                // the database and never observes the cancellation token. Only the batch variants
                // persist changes.
                result = Task.FromResult(0);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Save the changes asynchronously using a cancellation token, allowing
        /// for the task to be paused and aborted.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to use.</param>
        /// <returns>An awaitable task.</returns>
        public async Task BatchSaveChangesAsync(CancellationToken cancellationToken)
        {
            const string traceName = "BatchSaveChangesAsync(CancellationToken)";
            // Unlike the synchronous members, this method does not ask ShouldTrace first. The
            // timestamp is taken and TraceEnter and TraceLeave are always called, leaving it to
            // the logger to drop them.
            var startTimestamp = Stopwatch.GetTimestamp();
            var argumentNames = new string[] { "cancellationToken" };
            var argumentValues = new object[] { cancellationToken };
            // The trace-level tuple array is built inline at each call instead of being held in a
            // local. The await can resume on another thread, and each trace call gets its own
            // array.
            _log.TraceEnter(traceName, new[] { Tuple.Create("traceLevel", "1") }, argumentNames, argumentValues);
            try
            {
                // The explicit cast to BulkOperationOptions is needed because a bare null would
                // not pick a single overload. It selects the overload that takes options plus a
                // token, so the cancellation token is passed through while the library's default
                // options are used.
                await _renveFenDbContextImplementation.BulkSaveChangesAsync((BulkOperationOptions)null, cancellationToken);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                // The exception is traced as the "$exception" pseudo-variable before being
                // rethrown with throw. This keeps the original stack trace for the caller, so a
                // failed bulk save shows up both in the trace and to the awaiting code.
                _log.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                throw;
            }
            // This line is reached only after the bulk save has completed, so the elapsed time
            // covers the whole awaited operation, including any time spent suspended.
            _log.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

        /// <inheritdoc/>
        public Task<int> SaveChangesAsync()
        {
            const string traceName = "SaveChangesAsync()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Task<int> result;
            try
            {
                // This is an already completed task with 0, the same as the token overload.
                // Nothing is saved and no database round trip happens.
                result = Task.FromResult(0);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Save the changes asynchronously, allowing
        /// for the task to be paused and aborted.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        public async Task BatchSaveChangesAsync()
        {
            const string traceName = "BatchSaveChangesAsync()";
            // As in the token overload, tracing here is unconditional and the start time is
            // captured before TraceEnter, so the logged duration also includes the enter trace
            // itself.
            var startTimestamp = Stopwatch.GetTimestamp();
            _log.TraceEnter(traceName, new[] { Tuple.Create("traceLevel", "1") }, null, null);
            try
            {
                // This uses the parameterless bulk save, so no cancellation token is involved.
                // Once started, the save runs to completion or failure.
                await _renveFenDbContextImplementation.BulkSaveChangesAsync();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                _log.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                // A rethrow with throw keeps the original stack; the leave trace has already
                // recorded the failure and its timing.
                throw;
            }
            _log.TraceLeave(traceName, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// The change tracker for the internal DbContext.
        /// </summary>
        public DbChangeTracker ChangeTracker => _renveFenDbContextImplementation.ChangeTracker;

        /// <summary>
        /// The DbConfiguration for the internal DbContext.
        /// </summary>
        public DbContextConfiguration Configuration => _renveFenDbContextImplementation.Configuration;

        /// <summary>
        /// The Database for the internal DbContext.
        /// </summary>
        public Database Database => _renveFenDbContextImplementation.Database;

        /// <summary>
        /// The script helper of the internal DbContext.
        /// </summary>
        public DatabaseScriptHelper Helper => _renveFenDbContextImplementation.Helper;

        /// <summary>
        /// Get an entry for the given entity.
        /// </summary>
        /// <typeparam name="TEntity">Entity type to retrieve.</typeparam>
        /// <param name="entity">An entity of that type to find an entry for.</param>
        /// <returns>An entry for the entity.</returns>
        public DbEntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class
        {
            const string traceName = "Entry(TEntity)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "entity" };
            var argumentValues = new object[] { entity };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            DbEntityEntry<TEntity> result;
            try
            {
                // Entry is delegated to the wrapped context, so the returned entry tracks state in
                // the shared unit of work. Changing its state affects what the next batch save
                // writes.
                result = _renveFenDbContextImplementation.Entry<TEntity>(entity);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Get an entry for the given entity.
        /// </summary>
        /// <param name="entity">Entity to find an entry for.</param>
        /// <returns>An entry for the given entity.</returns>
        public DbEntityEntry Entry(object entity)
        {
            const string traceName = "Entry(Object)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "entity" };
            var argumentValues = new object[] { entity };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            DbEntityEntry result;
            try
            {
                // The non-generic Entry works the same way as the generic one, for callers that
                // only know the entity as an object.
                result = _renveFenDbContextImplementation.Entry(entity);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Get any validation errors currently linked to the context.
        /// </summary>
        /// <returns>An IEnumerable of DbEntityValidationResult objects indiciating the errors in the context.</returns>
        public IEnumerable<DbEntityValidationResult> GetValidationErrors()
        {
            const string traceName = "GetValidationErrors()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            IEnumerable<DbEntityValidationResult> result;
            try
            {
                // Validation runs against the entities currently tracked by the long-lived
                // context. Because SaveChanges never saves, this is the way to inspect errors
                // before a batch save.
                result = _renveFenDbContextImplementation.GetValidationErrors();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            // The enumerable itself is traced, not its items, so the trace shows the result object
            // rather than each validation error.
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Get a DbSet with a runtime type to use for the generic argument.
        /// </summary>
        /// <param name="entityType">The type of object.</param>
        /// <returns>The DbSet for that type.</returns>
        public DbSet Set(Type entityType)
        {
            const string traceName = "Set(Type)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "entityType" };
            var argumentValues = new object[] { entityType };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            DbSet result;
            try
            {
                // Set(Type) resolves the DbSet at runtime through the wrapped context. An entity
                // type outside the model fails there, and the failure is traced and rethrown.
                result = _renveFenDbContextImplementation.Set(entityType);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Get a DbSet of a specific type to use for queries.
        /// </summary>
        /// <typeparam name="TEntity">The type of object to query.</typeparam>
        /// <returns>A query for that type.</returns>
        public DbSet<TEntity> Set<TEntity>() where TEntity : class
        {
            // The trace name omits the generic argument, so calls for different entity types share
            // one trace name, and the traces cannot tell them apart.
            const string traceName = "Set()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            DbSet<TEntity> result;
            try
            {
                // The returned set belongs to the wrapped context. Entities added to it are saved
                // only by a later batch save.
                result = _renveFenDbContextImplementation.Set<TEntity>();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        #endregion

        #region IRenveFenDbContext methods, mostly calling the implementation variant

        /// <inheritdoc/>
        public bool AutomaticIsDivisionUpdate { get => _renveFenDbContextImplementation.AutomaticIsDivisionUpdate; set => _renveFenDbContextImplementation.AutomaticIsDivisionUpdate = value; }

        /// <inheritdoc/>
        public IEnumerable<RenveFenHistoryRow> GetAllHistoryRows()
        {
            const string traceName = "GetAllHistoryRows()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            IEnumerable<RenveFenHistoryRow> result;
            try
            {
                // History rows are read through the wrapped context. The enumerable is returned
                // without being copied by this wrapper.
                result = _renveFenDbContextImplementation.GetAllHistoryRows();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <inheritdoc/>
        public IEnumerable<RenveFenHistoryRow> GetHistoryRowById(string migrationId)
        {
            const string traceName = "GetHistoryRowById(String)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "migrationId" };
            var argumentValues = new object[] { migrationId };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            IEnumerable<RenveFenHistoryRow> result;
            try
            {
                // The migration id is passed through unchanged, and a null id is whatever the
                // wrapped context makes of it.
                result = _renveFenDbContextImplementation.GetHistoryRowById(migrationId);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <inheritdoc/>
        public void AddPostSaveAction(Action action)
        {
            const string traceName = "AddPostSaveAction(Action)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argumentNames = new string[] { "action" };
            // The delegate object is traced, not invoked, so tracing never runs the action early.
            var argumentValues = new object[] { action };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, argumentNames, argumentValues))
            {
                _log.TraceEnter(traceName, traceLevel, argumentNames, argumentValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Post-save actions are queued on the wrapped context. Whether and when they run
                // is decided by that context, not by this wrapper's batch save methods.
                _renveFenDbContextImplementation.AddPostSaveAction(action);
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <inheritdoc/>
        public int GetNewTemporaryId()
        {
            const string traceName = "GetNewTemporaryId()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (_log.ShouldTrace(traceName, traceLevel, null, null))
            {
                _log.TraceEnter(traceName, traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            int result;
            try
            {
                // Temporary ids come from the wrapped context, so ids handed out through this
                // wrapper share one sequence with direct calls on the same context.
                result = _renveFenDbContextImplementation.GetNewTemporaryId();
            }
            catch (Exception ex)
            {
                var arrayExceptionVariables = new string[] { "$exception" };
                var arrayExceptionVariableValues = new object[] { ex };
                if (_log.ShouldTrace(traceName, traceLevel, arrayExceptionVariables, arrayExceptionVariableValues))
                {
                    _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), arrayExceptionVariables, arrayExceptionVariableValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            // The id is boxed into the result trace, so every handed-out temporary id can be
            // followed in the trace log.
            var resultValues = new object[] { result };
            if (_log.ShouldTrace(traceName, traceLevel, resultNames, resultValues))
            {
                _log.TraceLeave(traceName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        #endregion
    }
}
