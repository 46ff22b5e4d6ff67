/*
 * Exposes the identifiers, dates and flag of the calculation that a control is bound to, as
 * read-only properties. Each property reads one inherited member, such as LockInfo, ThisCompany or
 * ThisTaxYear. Thirteen getters wrap that single read in the same tracing envelope: they build a
 * trace-level-3 argument list, ask the shared logger whether to trace, log entry with a Stopwatch
 * timestamp, read the value, then log the leave with either the result or the caught exception.
 * Apart from the static logger the class keeps no state, so each value reflects the inherited
 * members at the moment of the call.
 */
using System;
using System.Collections.Generic;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using Data = RenveFen.Data;
using Resources = RenveFen.Client.Properties.Resources;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// Adds no fields or setters to MappableControl. Each property forwards a member the base
    /// control already holds, so changing what a window reports means changing those inherited
    /// members. CurrentCalculationHeaderId is the only virtual member here and the only getter
    /// without the tracing envelope.
    /// </summary>
    public class CalculationWindowMappableControl : MappableControl, IActiveCalculationWindow
    {
        /// <summary>
        /// Static, so one logger is created when the type is initialised and shared by every
        /// instance, including instances of derived windows. It is requested for this class, not
        /// for the runtime type of the control.
        /// </summary>
        private static LoggerAdapter tracer = LogManagerAdapter.GetLogger(typeof(CalculationWindowMappableControl));

        /// <summary>
        /// Reads LockInfo.LockID. If LockInfo is null, the member access throws a
        /// NullReferenceException, which the catch block traces and rethrows, so the caller sees
        /// the failure rather than Guid.Empty.
        /// </summary>
        public Guid LockId
        {
            get
            {
                // Starts at the type default, but the catch block rethrows. The default therefore
                // comes back only when the read itself yields it; a failed read cannot turn into a
                // returned Guid.Empty.
                var _methodResult = default(Guid);
                {
                    // Built on every call, even when tracing ends up off. The same array goes to
                    // every ShouldTrace, TraceEnter and TraceLeave call in this getter, and the
                    // level "3" is the same in all thirteen traced getters.
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    // Stays 0 unless the entry check allows tracing. If the entry check declines
                    // but a later exit check accepts, TraceLeave is given 0 as its start
                    // timestamp.
                    var longrunStart = default(long);
                    // The entry gate passes only the method name and arguments. The two exit gates
                    // below also pass a value name and value, so whether the leave is logged is
                    // decided separately from the entry.
                    if (tracer.ShouldTrace("get_LockId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_LockId()", getAllArgs);
                        // Taken after TraceEnter, so the entry logging itself lies outside the
                        // measured span. Stopwatch timestamps are raw ticks of
                        // Stopwatch.Frequency: with a frequency of 10,000,000 and stamps of
                        // 5,000,000 and 5,020,000, the 20,000-tick gap is 2 ms.
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    // The try covers only the value read, so only a failure of that read reaches
                    // the exception trace; the enter trace above runs outside it.
                    try
                    {
                        {
                            _methodResult = LockInfo.LockID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        // The two leave paths differ only by this name and the object passed with
                        // it. Here the slot is labelled "$exception" and holds the thrown
                        // exception; the success path uses a null name and the returned value.
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        // A second, independent gate, so an exception can be logged even when the
                        // entry was not, or the reverse, depending on what ShouldTrace decides for
                        // these arguments.
                        if (tracer.ShouldTrace("get_LockId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            // Passes the start stamp and a fresh end stamp, so the leave record
                            // spans the time spent up to the failure.
                            tracer.TraceLeave("get_LockId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        // A bare throw rethrows the same exception with its original stack trace.
                        // Without it, control would fall through to the success trace and return
                        // the default value as if the read had worked.
                        throw;
                    }
                    // Reached only when the read succeeded. The null name labels the value as the
                    // getter's result; a value type such as Guid or int is boxed into the object
                    // array.
                    if (tracer.ShouldTrace("get_LockId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_LockId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    // Returned after the leave trace, so the trace records the exact value the
                    // caller receives.
                    return _methodResult;
                }
            }
        }
        /// <summary>
        /// Forwards the inherited CalculationID. CurrentCalculationHeaderId returns the same number
        /// on this class, so the two differ only where a subclass overrides that member.
        /// </summary>
        public int CalculationId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_CalculationId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_CalculationId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            // Unlike the other getters, this reads a value directly rather than
                            // the ID of another object. No member of a possibly null object is
                            // dereferenced on this line.
                            _methodResult = CalculationID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_CalculationId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_CalculationId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_CalculationId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_CalculationId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }

        /// <summary>
        /// Same trace pattern. The ID is read from ThisGLR.
        /// </summary>
        /// <summary>
        /// The calculation header the window shows; for most calculation windows that is the calculation itself.
        /// </summary>
        public virtual int CurrentCalculationHeaderId => CalculationID;

        /// <summary>
        /// Forwards ThisGLR.ID. A null ThisGLR throws here and is traced, then rethrown, the same
        /// failure path as LockId.
        /// </summary>
        public int GLRId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_GLRId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_GLRId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisGLR.ID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_GLRId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_GLRId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_GLRId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_GLRId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }

        /// <summary>
        /// Reads ThisDISBS.ID with the same envelope. The identifier passes through unchanged, so 0
        /// or any other stored value reaches the caller as is.
        /// </summary>
        public int DISBSId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_DISBSId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_DISBSId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisDISBS.ID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_DISBSId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_DISBSId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_DISBSId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_DISBSId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }

        /// <summary>
        /// Reads ThisDDT.ID. Each call goes back to the inherited member, so replacing ThisDDT on
        /// the control changes what the next call returns, with no cache here to clear.
        /// </summary>
        public int DDTId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_DDTId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_DDTId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisDDT.ID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_DDTId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_DDTId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_DDTId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_DDTId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }
     
        /// <summary>
        /// Reads ThisCTL.ID in the same traced way. Like every property here it has no setter, so
        /// the identifier changes only through the inherited member.
        /// </summary>
        public int CTLId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_CTLId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_CTLId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisCTL.ID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_CTLId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_CTLId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_CTLId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_CTLId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }

         /// <summary>
         /// Returns the list obtained from ThisCompanyGroups, with no copy or null check here. A
         /// caller that edits the result edits whatever list ThisCompanyGroups gave back, and a
         /// null is handed back unchanged.
         /// </summary>
         public List<Group> CompanyGroups
        {
            get
            {
                var _methodResult = default(List<Group>);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_CompanyGroups()", getAllArgs))
                    {
                        tracer.TraceEnter("get_CompanyGroups()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisCompanyGroups;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_CompanyGroups()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_CompanyGroups()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    // The whole list object is passed as the traced result, so what the leave
                    // record shows of it depends on how the logger formats a List<Group>.
                    if (tracer.ShouldTrace("get_CompanyGroups()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_CompanyGroups()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }
        /// <summary>
        /// Reads ThisCompany.ID. The unqualified names in these getters are not declared in this
        /// class, so they resolve to members the control inherits.
        /// </summary>
        public int CompanyId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_CompanyId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_CompanyId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisCompany.ID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_CompanyId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_CompanyId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_CompanyId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_CompanyId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }

        /// <summary>
        /// Returns ThisTaxYear.StartDate as stored, including its time of day and DateTimeKind;
        /// nothing here trims it to a date.
        /// </summary>
        public DateTime TaxYearStartDate
        {
            get
            {
                var _methodResult = default(DateTime);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_TaxYearStartDate()", getAllArgs))
                    {
                        tracer.TraceEnter("get_TaxYearStartDate()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisTaxYear.StartDate;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_TaxYearStartDate()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_TaxYearStartDate()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_TaxYearStartDate()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_TaxYearStartDate()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }
        /// <summary>
        /// Reads ThisTaxYear again rather than sharing a read with TaxYearStartDate. If ThisTaxYear
        /// is replaced between two calls, the start and end dates a caller gets can come from
        /// different objects.
        /// </summary>
        public DateTime TaxYearEndDate
        {
            get
            {
                var _methodResult = default(DateTime);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_TaxYearEndDate()", getAllArgs))
                    {
                        tracer.TraceEnter("get_TaxYearEndDate()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisTaxYear.EndDate;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_TaxYearEndDate()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_TaxYearEndDate()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_TaxYearEndDate()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_TaxYearEndDate()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }
        /// <summary>
        /// Reads ThisTaxPeriod.ID. TaxPeriodStartDate below reads the same inherited object, so
        /// both reflect whichever tax period the control holds at call time.
        /// </summary>
        public int CurrentTaxPeriodId
        {
            get
            {
                var _methodResult = default(int);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_CurrentTaxPeriodId()", getAllArgs))
                    {
                        tracer.TraceEnter("get_CurrentTaxPeriodId()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisTaxPeriod.ID;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_CurrentTaxPeriodId()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_CurrentTaxPeriodId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_CurrentTaxPeriodId()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_CurrentTaxPeriodId()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }
        /// <summary>
        /// The only flag here, read from ThisCalculation. A false result is a real value from that
        /// object, because a failed read rethrows instead of returning the default false.
        /// </summary>
        public bool OpeningBalancesEntered
        {
            get
            {
                var _methodResult = default(bool);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_OpeningBalancesEntered()", getAllArgs))
                    {
                        tracer.TraceEnter("get_OpeningBalancesEntered()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisCalculation.OpeningBalancesEntered;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_OpeningBalancesEntered()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_OpeningBalancesEntered()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_OpeningBalancesEntered()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_OpeningBalancesEntered()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    return _methodResult;
                }
            }
        }

        /// <summary>
        /// Comes from ThisTaxPeriod, not from ThisTaxYear as TaxYearStartDate does. A null
        /// ThisTaxPeriod throws here just as in CurrentTaxPeriodId.
        /// </summary>
        public DateTime TaxPeriodStartDate
        {
            get
            {
                var _methodResult = default(DateTime);
                {
                    var getAllArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    var longrunStart = default(long);
                    if (tracer.ShouldTrace("get_TaxPeriodStartDate()", getAllArgs))
                    {
                        tracer.TraceEnter("get_TaxPeriodStartDate()", getAllArgs);
                        longrunStart = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    try
                    {
                        {
                            _methodResult = ThisTaxPeriod.StartDate;
                        }
                    }
                    catch (Exception tracer_ex)
                    {
                        var tracer_mc = "$exception";
                        var tracer_info = tracer_ex;
                        if (tracer.ShouldTrace("get_TaxPeriodStartDate()", getAllArgs, new string[] { tracer_mc }, new object[] { tracer_info }))
                        {
                            tracer.TraceLeave("get_TaxPeriodStartDate()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { tracer_mc }, new object[] { tracer_info });
                        }
                        throw;
                    }
                    if (tracer.ShouldTrace("get_TaxPeriodStartDate()", getAllArgs, new string[] { null }, new object[] { _methodResult }))
                    {
                        tracer.TraceLeave("get_TaxPeriodStartDate()", getAllArgs, longrunStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { _methodResult });
                    }
                    // Same leave-then-return order as every other traced getter. A new getter
                    // should copy the whole envelope and keep its method-name string identical in
                    // all five trace calls.
                    return _methodResult;
                }
            }
        }
    }
}
