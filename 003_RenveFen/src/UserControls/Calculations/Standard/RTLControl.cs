/*
 * Hosts a grid (dgvRTL) for a tax-provision calculation and holds the lock, company and tax-period
 * identifiers a caller assigns. On load it copies those identifiers into LockInfo and an identity
 * dictionary, refreshes the lists and grid, adds mapping and audit-log entries to the grid's
 * context menu, and registers the grid with the comments controller. Every member has the same
 * shape: it asks log.ShouldTrace whether this call is traced, and if so runs its body between
 * TraceEnter and TraceLeave with Stopwatch timestamps, logging and rethrowing any exception.
 * Otherwise it runs a second, untraced copy of the same body, so every change must be made to both
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;


namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        /// <summary>
        /// Lock identifier supplied by the caller. OnLoad copies it into LockInfo.LockID, so it has
        /// to be assigned before the control loads for the lock to carry the intended value. Beyond
        /// tracing, the accessors only read and write the backing field currentLockID.
        /// </summary>
        public Guid CurrentLockID 
        { 
            // Both branches return currentLockID. The traced branch only adds an enter record, a
            // timed leave record carrying the returned Guid, and a rethrow on failure.
            get
            {
                // Starts as an empty array and is replaced at once by a one-entry array, so
                // ShouldTrace and the trace calls always receive the traceLevel pair.
                global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                    global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    // Each member passes its own traceLevel string. The properties here use "3",
                    // the constructor "5", CreateMappingMenu, the audit handler and OnLoad "2",
                    // and DoRefresh "1".
                    traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    // This call decides which of the two copies runs. When it returns false,
                    // control falls through to the plain read at the end of the getter.
                    if (log.ShouldTrace("get_CurrentLockID()", traceSettings))
                    {
                        // A getter has no parameters, so TraceEnter gets only the member name and
                        // settings and no name or value arrays.
                        log.TraceEnter("get_CurrentLockID()", traceSettings);

                        /* Start the stopwatch just before the code block */
                        var debugTraceLogDuration_4bf6aaf939b64b238cc56921b68b7c47 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        // Declared before the try so the value read inside it is still in scope
                        // for the TraceLeave call and the return after the block.
                        global::System.Guid returnValue;

                        // Only the field read sits inside the try. The enter record and the start
                        // timestamp are taken before it, so a failing body still has a matching
                        // start time.
                        try
                        {
                            returnValue = this.@currentLockID;
                        }
                        catch (System.Exception debugTraceException_3598d8422d7e43c2a777979f7a9994af)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("get_CurrentLockID()", traceSettings))
                            {
                                // The failure is recorded under the name "$exception" with the
                                // exception object as its value. The start timestamp taken before
                                // the try is reused, so the logged duration covers the failed
                                // body.
                                log.TraceLeave(
                                    "get_CurrentLockID()",
                                    traceSettings,
                                    debugTraceLogDuration_4bf6aaf939b64b238cc56921b68b7c47,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { debugTraceException_3598d8422d7e43c2a777979f7a9994af });
                            }
                            // A bare throw rethrows the original exception with its stack trace
                            // intact, so tracing neither swallows nor replaces the error seen by
                            // the caller.
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("get_CurrentLockID()", traceSettings))
                        {
                            // ShouldTrace is asked again rather than reused, so if tracing is
                            // switched off while the body runs, no leave record is written. The
                            // returned Guid is logged under a null name.
                            log.TraceLeave(
                                "get_CurrentLockID()",
                                traceSettings,
                                debugTraceLogDuration_4bf6aaf939b64b238cc56921b68b7c47,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { returnValue });
                        }

                        // Returning here keeps the untraced read below from running a second time.
                        return returnValue;
                    }
                    
                }

                // Untraced path: the same read as in the try block, with no logging.
                return this.@currentLockID;
            }
            // Stores a new lock identifier. The traced branch logs the incoming value before the
            // field changes.
            set
            {
                var __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab = global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    if (log.ShouldTrace("set_CurrentLockID(Guid)", __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab))
                    {
                        // The "as object" cast boxes the Guid so it can sit in the object array
                        // beside the parameter name "value".
                        log.TraceEnter(
                            "set_CurrentLockID(Guid)",
                            __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab,
                            new [] { "value" },
                            new [] { (value as object) });

                        /* Start the stopwatch just before the code block */
                        var __debugTraceLogDuration_dfcb48720670468c9c73418237ab2514 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        try
                        {
                            // The setter's only real work. No check is made on the Guid, so any
                            // value, including the one already held, is stored as given.
                            this.@currentLockID = value;
                        }
                        catch (System.Exception __debugTraceException_5c55a56819fb418585a82a9a4b95a5b1)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("set_CurrentLockID(Guid)", __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab))
                            {
                                // A failed assignment is recorded like a failed read: "$exception"
                                // with the exception object, then the rethrow below.
                                log.TraceLeave(
                                    "set_CurrentLockID(Guid)",
                                    __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab,
                                    __debugTraceLogDuration_dfcb48720670468c9c73418237ab2514,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { __debugTraceException_5c55a56819fb418585a82a9a4b95a5b1 });
                            }
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("set_CurrentLockID(Guid)", __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab))
                        {
                            // A setter has no return value, so the leave record passes null name
                            // and value arrays instead of a result.
                            log.TraceLeave(
                                "set_CurrentLockID(Guid)",
                                __debugTraceSettings_6e472b83ef144027a1595bebfac3d6ab,
                                __debugTraceLogDuration_dfcb48720670468c9c73418237ab2514,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                (string[])null,
                                (object[])null);
                        }

                        // Ends the setter so the untraced assignment below does not run again.
                        return;
                    }
                    
                }

                // Untraced assignment; it must match the one inside the try.
                this.@currentLockID = value;
            }
        }
        
        /// <summary>
        /// Company identifier supplied by the caller. OnLoad uses it twice: as LockInfo.ItemID and
        /// as the "CompanyID" entry of the identity dictionary in string form, so 42 becomes "42".
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                    global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    // The getter gives ShouldTrace, TraceEnter and TraceLeave the same name,
                    // "get_CurrentCompanyID()".
                    if (log.ShouldTrace("get_CurrentCompanyID()", traceSettings))
                    {
                        log.TraceEnter("get_CurrentCompanyID()", traceSettings);

                        /* Start the stopwatch just before the code block */
                        var debugTraceLogDuration_20707c75a8ad4b09a400a2d79e414578 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        // Int32 matches the int property type. The value is boxed when it is put
                        // into the object array for TraceLeave.
                        global::System.Int32 returnValue;

                        try
                        {
                            // A plain field read; only the surrounding trace calls do anything
                            // beyond it.
                            returnValue = this.@currentCompanyID;
                        }
                        catch (System.Exception debugTraceException_84bebdca2b6b46cf84d52994d83d93fb)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("get_CurrentCompanyID()", traceSettings))
                            {
                                // If the read fails, the leave record carries the exception in
                                // place of a return value.
                                log.TraceLeave(
                                    "get_CurrentCompanyID()",
                                    traceSettings,
                                    debugTraceLogDuration_20707c75a8ad4b09a400a2d79e414578,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { debugTraceException_84bebdca2b6b46cf84d52994d83d93fb });
                            }
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("get_CurrentCompanyID()", traceSettings))
                        {
                            // Logs the integer just read, for example 42, together with the start
                            // and end timestamps.
                            log.TraceLeave(
                                "get_CurrentCompanyID()",
                                traceSettings,
                                debugTraceLogDuration_20707c75a8ad4b09a400a2d79e414578,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { returnValue });
                        }

                        // Leaves the getter so the untraced read below does not run as well.
                        return returnValue;
                    }
                    
                }

                // Untraced read of currentCompanyID.
                return this.@currentCompanyID;
            }
            set
            {
                var __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991 = global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991 = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    if (log.ShouldTrace("set_CurrentCompanyID(Int32)", __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991))
                    {
                        // The new int is logged before the field changes, so the enter record
                        // shows the incoming value rather than the old one.
                        log.TraceEnter(
                            "set_CurrentCompanyID(Int32)",
                            __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991,
                            new [] { "value" },
                            new [] { (value as object) });

                        /* Start the stopwatch just before the code block */
                        var __debugTraceLogDuration_31a8e926d3424bbdb9465013a7fe0cb8 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        try
                        {
                            // No range check is made: zero, negative numbers and repeats are all
                            // stored unchanged.
                            this.@currentCompanyID = value;
                        }
                        catch (System.Exception __debugTraceException_1866d09e4c774835a19d5ffd547c2333)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("set_CurrentCompanyID(Int32)", __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991))
                            {
                                log.TraceLeave(
                                    "set_CurrentCompanyID(Int32)",
                                    __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991,
                                    __debugTraceLogDuration_31a8e926d3424bbdb9465013a7fe0cb8,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { __debugTraceException_1866d09e4c774835a19d5ffd547c2333 });
                            }
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("set_CurrentCompanyID(Int32)", __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991))
                        {
                            // Null arrays again, because the setter returns nothing.
                            log.TraceLeave(
                                "set_CurrentCompanyID(Int32)",
                                __debugTraceSettings_2b399d3ce3df4bb6b4ae48c784f9e991,
                                __debugTraceLogDuration_31a8e926d3424bbdb9465013a7fe0cb8,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                (string[])null,
                                (object[])null);
                        }

                        return;
                    }
                    
                }

                // Untraced assignment; keep it the same as the traced one.
                this.@currentCompanyID = value;
            }
        }
        
        /// <summary>
        /// Tax period identifier supplied by the caller. OnLoad writes only its string form into
        /// the identity dictionary under "TaxPeriodID"; it is not copied into LockInfo.
        /// </summary>
        public int CurrentTaxPeriodID
        {
            get
            {
                global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                    global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    // Same per-call choice between the traced and untraced read, keyed by
                    // "get_CurrentTaxPeriodID()".
                    if (log.ShouldTrace("get_CurrentTaxPeriodID()", traceSettings))
                    {
                        log.TraceEnter("get_CurrentTaxPeriodID()", traceSettings);

                        /* Start the stopwatch just before the code block */
                        var debugTraceLogDuration_3fa9a9aaf9ec4688a15576bf3f17745b = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        global::System.Int32 returnValue;

                        try
                        {
                            // Reads the backing field currentTaxPeriodID; nothing is computed.
                            returnValue = this.@currentTaxPeriodID;
                        }
                        catch (System.Exception debugTraceException_b154e42a9a8846b48d6c5b18952f82e4)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("get_CurrentTaxPeriodID()", traceSettings))
                            {
                                log.TraceLeave(
                                    "get_CurrentTaxPeriodID()",
                                    traceSettings,
                                    debugTraceLogDuration_3fa9a9aaf9ec4688a15576bf3f17745b,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { debugTraceException_b154e42a9a8846b48d6c5b18952f82e4 });
                            }
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("get_CurrentTaxPeriodID()", traceSettings))
                        {
                            // A successful read logs the int it returns, for example 5.
                            log.TraceLeave(
                                "get_CurrentTaxPeriodID()",
                                traceSettings,
                                debugTraceLogDuration_3fa9a9aaf9ec4688a15576bf3f17745b,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { returnValue });
                        }

                        return returnValue;
                    }
                    
                }

                // Untraced read, identical in result to the traced one.
                return this.@currentTaxPeriodID;
            }
            set
            {
                var __debugTraceSettings_338543ae300d4be19df481d9f5c28bda = global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    __debugTraceSettings_338543ae300d4be19df481d9f5c28bda = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    if (log.ShouldTrace("set_CurrentTaxPeriodID(Int32)", __debugTraceSettings_338543ae300d4be19df481d9f5c28bda))
                    {
                        // Logs the incoming period value under the parameter name "value" before
                        // storing it.
                        log.TraceEnter(
                            "set_CurrentTaxPeriodID(Int32)",
                            __debugTraceSettings_338543ae300d4be19df481d9f5c28bda,
                            new [] { "value" },
                            new [] { (value as object) });

                        /* Start the stopwatch just before the code block */
                        var __debugTraceLogDuration_30047eb2e29f410fb99543684d50aaf4 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        try
                        {
                            // Stored as given, with no validation against any list of periods.
                            this.@currentTaxPeriodID = value;
                        }
                        catch (System.Exception __debugTraceException_fca5ad85a9dc4bbf9a754bb2b3a8e82f)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("set_CurrentTaxPeriodID(Int32)", __debugTraceSettings_338543ae300d4be19df481d9f5c28bda))
                            {
                                log.TraceLeave(
                                    "set_CurrentTaxPeriodID(Int32)",
                                    __debugTraceSettings_338543ae300d4be19df481d9f5c28bda,
                                    __debugTraceLogDuration_30047eb2e29f410fb99543684d50aaf4,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { __debugTraceException_fca5ad85a9dc4bbf9a754bb2b3a8e82f });
                            }
                            throw;
                        }

                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("set_CurrentTaxPeriodID(Int32)", __debugTraceSettings_338543ae300d4be19df481d9f5c28bda))
                        {
                            // The leave record for the setter has no values to report.
                            log.TraceLeave(
                                "set_CurrentTaxPeriodID(Int32)",
                                __debugTraceSettings_338543ae300d4be19df481d9f5c28bda,
                                __debugTraceLogDuration_30047eb2e29f410fb99543684d50aaf4,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                (string[])null,
                                (object[])null);
                        }

                        return;
                    }
                    
                }

                // Untraced assignment of the new period.
                this.@currentTaxPeriodID = value;
            }
        }
        
        /// <summary>
        /// Get the current calculation identity.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            // Both branches return the constant TaxProvision, so the result never depends on the
            // control's state. OnLoad turns it into the string "TaxProvision" with ToString when
            // registering the grid with comments.
            get
            {
                global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                    global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    // Traced under "get_CurrentCalculationType()" at the same level as the other
                    // properties.
                    if (log.ShouldTrace("get_CurrentCalculationType()", traceSettings))
                    {
                        log.TraceEnter("get_CurrentCalculationType()", traceSettings);

                        /* Start the stopwatch just before the code block */
                        var debugTraceLogDuration_acfc09bc3933407da294762b7ea18951 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        // Typed with the full RenveFen.Data name; it is the same
                        // CalculationSelection enum returned by the untraced branch.
                        global::RenveFen.Data.CalculationSelection returnValue;

                        try
                        {
                            // Assigning an enum constant cannot throw, so the catch below is not
                            // reached for this member.
                            returnValue = global::RenveFen.Data.CalculationSelection.TaxProvision;
                        }
                        catch (System.Exception debugTraceException_ba2f5e4191cb440394ea5e0106b92bc9)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("get_CurrentCalculationType()", traceSettings))
                            {
                                log.TraceLeave(
                                    "get_CurrentCalculationType()",
                                    traceSettings,
                                    debugTraceLogDuration_acfc09bc3933407da294762b7ea18951,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { debugTraceException_ba2f5e4191cb440394ea5e0106b92bc9 });
                            }
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("get_CurrentCalculationType()", traceSettings))
                        {
                            // Logs the enum value TaxProvision as the result.
                            log.TraceLeave(
                                "get_CurrentCalculationType()",
                                traceSettings,
                                debugTraceLogDuration_acfc09bc3933407da294762b7ea18951,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { returnValue });
                        }

                        return returnValue;
                    }
                    
                }

                // Untraced branch returning the same constant.
                return CalculationSelection.TaxProvision;
            }
        }
        
        /// <summary>
        /// Builds the controls, sets CalculationType to "TP" and binds the base class to dgvRTL.
        /// The order matters: dgvRTL is read only after InitializeComponent has run.
        /// </summary>
        public RTLControl()
        {
            global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
            
            /* Parameters Trace */
            {
                // The constructor passes traceLevel "5", a different value from the properties.
                traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                    global::System.Tuple.Create("traceLevel", "5"),
                };

                // The constructor is traced under the name ".ctor()".
                if (log.ShouldTrace(".ctor()", traceSettings))
                {
                    log.TraceEnter(".ctor()", traceSettings);

                    /* Start the stopwatch just before the code block */
                    var debugTraceLogDuration_9f53ec4bcef1471890e9870da33c7bc3 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                    // Construction failures are logged and rethrown, so the control is not created
                    // when any of these steps throws.
                    try
                    {
                        // Runs first; the next two lines use the controls it sets up, dgvRTL in
                        // particular.
                        this.InitializeComponent();
                        // CalculationType is a string property, separate from the
                        // CurrentCalculationType enum property above; here it is given "TP".
                        this.CalculationType = "TP";
                        // Hands the grid to the base class. The mapping menu does not exist yet at
                        // this point; CreateMappingMenu runs later, from OnLoad.
                        this.BindToDataGridView(this.dgvRTL);
                    }
                    catch (System.Exception debugTraceException_daf92a177ffc4567aaf1b48d394896ee)
                    {
                        /* Trace exceptions. Basically like a catch all */
                        if (log.ShouldTrace(".ctor()", traceSettings))
                        {
                            log.TraceLeave(
                                ".ctor()",
                                traceSettings,
                                debugTraceLogDuration_9f53ec4bcef1471890e9870da33c7bc3,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { "$exception" },
                                new object[] { debugTraceException_daf92a177ffc4567aaf1b48d394896ee });
                        }
                        // Rethrown so the caller creating the control sees the original exception.
                        throw;
                    }
                    
                    /* If you modify any of the variables within the protected code block they won't reflect
                    * into the Logger.TraceLeave method */
                    if (log.ShouldTrace(".ctor()", traceSettings))
                    {
                        // A constructor returns nothing, so only the timing is logged.
                        log.TraceLeave(
                            ".ctor()",
                            traceSettings,
                            debugTraceLogDuration_9f53ec4bcef1471890e9870da33c7bc3,
                            global::System.Diagnostics.Stopwatch.GetTimestamp(),
                            (string[])null,
                            (object[])null);
                    }

                    // Skips the untraced construction below so InitializeComponent does not run
                    // twice.
                    return;
                }
                
            }

            // Untraced copy of the three construction steps, in the same order.
            this.InitializeComponent();
            this.CalculationType = "TP";
            this.BindToDataGridView(this.dgvRTL);
        }


        /// <summary>
        /// Adds five entries to the grid's existing context menu and hooks its Opening event. It
        /// reads dgvRTL.ContextMenuStrip.Items directly, so the grid must already have a context
        /// menu. Each call creates a new set of items and adds another Opening handler; in this
        /// class it is called only from OnLoad.
        /// </summary>
        private void CreateMappingMenu()
        {
            global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
            
            /* Parameters Trace */
            {
                // Traced at level "2", as are OnLoad and the audit-log handler.
                traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                    global::System.Tuple.Create("traceLevel", "2"),
                };

                if (log.ShouldTrace("CreateMappingMenu()", traceSettings))
                {
                    // A method without parameters, so TraceEnter receives no argument arrays.
                    log.TraceEnter("CreateMappingMenu()", traceSettings);

                    /* Start the stopwatch just before the code block */
                    var debugTraceLogDuration_7873f980b8394ca6adcea7dca54b5e55 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                    // Everything that builds and inserts the menu items sits inside this try, so a
                    // failure part-way can leave some items already in the menu when the exception
                    // is rethrown.
                    try
                    {
                        //Set up the various items used for mappings
                        _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
                        // Each Click handler is attached as soon as its item is created, before
                        // the item is placed in the menu.
                        _MapItem.Click += MapItem_Click;

                        _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
                        // UnmapItem_Click handles the un-map entry; its item is kept in
                        // _UnmapItem.
                        _UnmapItem.Click += UnmapItem_Click;

                        _SwapSign = new ToolStripMenuItem("Swap Sign");
                        // The sign-swap entry uses SwapSign_Click.
                        _SwapSign.Click += SwapSign_Click;

                        _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
                        // The percentage entry uses SetPercentage_Click.
                        _SetPercentage.Click += SetPercentage_Click;

                        _viewAuditLog = new ToolStripMenuItem("View item audit log...");
                        // The audit-log entry is handled by _viewAuditLog_Click, defined just
                        // below.
                        _viewAuditLog.Click += _viewAuditLog_Click;

                        //insert these at the front - I don't want them to be at the end
                        dgvRTL.ContextMenuStrip.Items.Insert(0, _SetPercentage);
                        // Inserting each item at index 0, in reverse order, leaves them at the top
                        // in reading order. After these four calls the menu starts with Map
                        // Workbook Cell..., Un-map Workbook Cell..., Swap Sign and Set Mapping
                        // Percentage..., followed by whatever items were there before.
                        dgvRTL.ContextMenuStrip.Items.Insert(0, _SwapSign);
                        dgvRTL.ContextMenuStrip.Items.Insert(0, _UnmapItem);
                        dgvRTL.ContextMenuStrip.Items.Insert(0, _MapItem);

                        // The audit-log item is appended rather than inserted, so it ends up last,
                        // after any existing items.
                        dgvRTL.ContextMenuStrip.Items.Add(_viewAuditLog);

                        // ContextMenuStrip_Opening runs each time the menu is about to open. It is
                        // hooked only after all five items are in place.
                        dgvRTL.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
                    }
                    catch (System.Exception debugTraceException_5a3da59335e1468faeec846ec241914e)
                    {
                        /* Trace exceptions. Basically like a catch all */
                        if (log.ShouldTrace("CreateMappingMenu()", traceSettings))
                        {
                            log.TraceLeave(
                                "CreateMappingMenu()",
                                traceSettings,
                                debugTraceLogDuration_7873f980b8394ca6adcea7dca54b5e55,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { "$exception" },
                                new object[] { debugTraceException_5a3da59335e1468faeec846ec241914e });
                        }
                        // Rethrown after logging. Because OnLoad calls this method inside its own
                        // try, the exception then reaches Program.HandleError.
                        throw;
                    }
        
                    /* If you modify any of the variables within the protected code block they won't reflect
                     * into the Logger.TraceLeave method */
                    if (log.ShouldTrace("CreateMappingMenu()", traceSettings))
                    {
                        // Successful menu setup logs only its duration.
                        log.TraceLeave(
                            "CreateMappingMenu()",
                            traceSettings,
                            debugTraceLogDuration_7873f980b8394ca6adcea7dca54b5e55,
                            global::System.Diagnostics.Stopwatch.GetTimestamp(),
                            (string[])null,
                            (object[])null);
                    }

                    // Prevents the untraced copy below from adding a second set of items.
                    return;
                }
                
            }

            //Set up the various items used for mappings
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            // Untraced copy: the item texts, handlers and insertion order must match the traced
            // block above.
            _MapItem.Click += MapItem_Click;

            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += UnmapItem_Click;

            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += SwapSign_Click;

            _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += SetPercentage_Click;

            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            //insert these at the front - I don't want them to be at the end
            dgvRTL.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            // Same reverse-order insertion at index 0, giving the same top-of-menu order as the
            // traced branch.
            dgvRTL.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvRTL.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvRTL.ContextMenuStrip.Items.Insert(0, _MapItem);

            // Appended last, as in the traced branch.
            dgvRTL.ContextMenuStrip.Items.Add(_viewAuditLog);

            // Hooked once per call, after the items are added.
            dgvRTL.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Opens the audit viewer as a modal dialog owned by this control, filtered to the item
        /// behind the grid's current cell. It expects dgvRTL.CurrentCell to exist and its Tag to be
        /// a CellTag, because ItemID is read from it directly.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
            
            /* Parameters Trace */
            {
                // Click handlers share level "2" with the menu setup that attaches them.
                traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                    global::System.Tuple.Create("traceLevel", "2"),
                };

                if (log.ShouldTrace("_viewAuditLog_Click(Object, EventArgs)", traceSettings))
                {
                    // Both the sender and the event arguments are logged as the handler's
                    // parameters.
                    log.TraceEnter(
                        "_viewAuditLog_Click(Object, EventArgs)",
                        traceSettings,
                        new [] { "sender", "e" },
                        new [] { (sender as object), (e as object) });

                    /* Start the stopwatch just before the code block */
                    var debugTraceLogDuration_78b3e7c79a334e8986cd741a541f0300 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                    try
                    {
                        // The third argument is a one-element list holding "RTLItem", produced by
                        // nameof. The fifth is a one-entry dictionary mapping "RTLItemId" to the
                        // current cell's ItemID, and the other three arguments are null.
                        // ShowDialog blocks until the viewer closes, so the traced duration
                        // includes the time the dialog is open.
                        new Forms.Dialogs.AuditViewer(new Data.DTO.AuditLogSearchParameters(
                            null,
                            null,
                            new List<string>() { nameof(RTLItem) },
                            null,
                            new Dictionary<string, object>()
                            {
                                { "RTLItemId", (dgvRTL.CurrentCell.Tag as CellTag).ItemID },
                            }

                        )).ShowDialog(this);

                    }
                    catch (System.Exception debugTraceException_4f73dfcfe9d747fea071a5a579466821)
                    {
                        /* Trace exceptions. Basically like a catch all */
                        if (log.ShouldTrace("_viewAuditLog_Click(Object, EventArgs)", traceSettings))
                        {
                            // Any failure, for example while reading the current cell or showing
                            // the dialog, is logged and rethrown to the menu's click dispatch.
                            log.TraceLeave(
                                "_viewAuditLog_Click(Object, EventArgs)",
                                traceSettings,
                                debugTraceLogDuration_78b3e7c79a334e8986cd741a541f0300,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { "$exception" },
                                new object[] { debugTraceException_4f73dfcfe9d747fea071a5a579466821 });
                        }
                        throw;
                    }

                    /* If you modify any of the variables within the protected code block they won't reflect
                     * into the Logger.TraceLeave method */
                    if (log.ShouldTrace("_viewAuditLog_Click(Object, EventArgs)", traceSettings))
                    {
                        // The handler returns nothing, so the leave record has no values.
                        log.TraceLeave(
                            "_viewAuditLog_Click(Object, EventArgs)",
                            traceSettings,
                            debugTraceLogDuration_78b3e7c79a334e8986cd741a541f0300,
                            global::System.Diagnostics.Stopwatch.GetTimestamp(),
                            (string[])null,
                            (object[])null);
                    }

                    // Skips the untraced dialog call so the viewer opens only once.
                    return;
                }
                
            }

            // Untraced copy of the same dialog call. The item ID comes from whichever cell is
            // current when the menu item is clicked.
            new Forms.Dialogs.AuditViewer(new Data.DTO.AuditLogSearchParameters(
                null,
                null,
                new List<string>() { nameof(RTLItem) },
                null,
                new Dictionary<string, object>()
                {
                    { "RTLItemId", (dgvRTL.CurrentCell.Tag as CellTag).ItemID },
                }

            )).ShowDialog(this);
        }

        #region Properties
        /// <summary>
        /// Gets the calc title.
        /// </summary>
        public override string Title
        {
            // Both branches read Title from ThisCalcOptions viewed as BaseCalcOptions. The cast is
            // made on every read, so the title follows whatever options object the field holds at
            // that moment.
            get
            {
                global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                    global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
                
                /* Parameters Trace */
                {
                    // Property reads, including Title, trace at level "3".
                    traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                        global::System.Tuple.Create("traceLevel", "3"),
                    };

                    if (log.ShouldTrace("get_Title()", traceSettings))
                    {
                        log.TraceEnter("get_Title()", traceSettings);

                        /* Start the stopwatch just before the code block */
                        var debugTraceLogDuration_6b29818b6165494c9fe2268272ea79c4 = global::System.Diagnostics.Stopwatch.GetTimestamp();

                        // Holds the string read inside the try so it can be logged and returned
                        // after it.
                        global::System.String returnValue;

                        try
                        {
                            // An exception from the cast or the read is logged here and rethrown
                            // to whoever asked for Title.
                            returnValue = ((RenveFen.Data.CalcOptions.BaseCalcOptions)this.ThisCalcOptions).Title;
                        }
                        catch (System.Exception debugTraceException_ec855818297e4ed685a3033f0b43fa91)
                        {
                            /* Trace exceptions. Basically like a catch all */
                            if (log.ShouldTrace("get_Title()", traceSettings))
                            {
                                log.TraceLeave(
                                    "get_Title()",
                                    traceSettings,
                                    debugTraceLogDuration_6b29818b6165494c9fe2268272ea79c4,
                                    global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                    new string[] { "$exception" },
                                    new object[] { debugTraceException_ec855818297e4ed685a3033f0b43fa91 });
                            }
                            throw;
                        }
                        
                        /* If you modify any of the variables within the protected code block they won't reflect
                        * into the Logger.TraceLeave method */
                        if (log.ShouldTrace("get_Title()", traceSettings))
                        {
                            // The title string is logged as the result.
                            log.TraceLeave(
                                "get_Title()",
                                traceSettings,
                                debugTraceLogDuration_6b29818b6165494c9fe2268272ea79c4,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { null },
                                new object[] { returnValue });
                        }

                        return returnValue;
                    }
                    
                }

                // Untraced read, identical to the traced one.
                return ((RenveFen.Data.CalcOptions.BaseCalcOptions)this.ThisCalcOptions).Title;
            }
        }
        #endregion

        /// <summary>
        /// Runs the base load handling, then fills LockInfo, refreshes data, builds the identity
        /// dictionary and the mapping menu, and registers the grid with comments. An exception in
        /// any of these steps is passed to Program.HandleError with medium severity and not
        /// rethrown, so a failure skips the remaining steps but does not fail the load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
            
            /* Parameters Trace */
            {
                // OnLoad traces at level "2" and logs its EventArgs on entry.
                traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                    global::System.Tuple.Create("traceLevel", "2"),
                };

                if (log.ShouldTrace("OnLoad(EventArgs)", traceSettings))
                {
                    log.TraceEnter(
                        "OnLoad(EventArgs)",
                        traceSettings,
                        new [] { "e" },
                        new [] { (e as object) });

                    /* Start the stopwatch just before the code block */
                    var debugTraceLogDuration_165af538a5b6437e856f90f5dc9dcfcc = global::System.Diagnostics.Stopwatch.GetTimestamp();

                    // The outer try belongs to tracing. The inner try below does the real error
                    // handling, so the outer catch sees only exceptions that escape
                    // Program.HandleError itself.
                    try
                    {
                        try
                        {
                            // The base class's own load handling runs before any of this control's
                            // setup.
                            base.OnLoad(e);

                            // LockInfo is filled from the properties the caller set before load:
                            // the lock ID, the fixed type "Company", the company ID as item ID,
                            // and the screen name "RTL".
                            this.LockInfo.LockID = CurrentLockID;
                            this.LockInfo.CalculationType = "Company";
                            this.LockInfo.ItemID = CurrentCompanyID;
                            this.LockInfo.Screen = "RTL";

                            // DoRefresh runs after LockInfo is filled and before the menu is
                            // built. It has no catch of its own, so its exceptions land in the
                            // catch below and skip everything after it.
                            DoRefresh();

                            // groupId stays empty when the company belongs to no groups.
                            string groupId = string.Empty;
                            // The query is lazy and is enumerated twice, once by Any and once by
                            // Aggregate.
                            IEnumerable<string> groups = this.ThisCompanyGroups.Select(g => g.ID.ToString());
                            // Aggregate without a seed throws on an empty sequence, so Any is
                            // checked first.
                            if (groups.Any())
                            {
                                // Joins the IDs with commas: groups with IDs 3, 7 and 12 give
                                // "3,7,12", and a single group gives just its ID with no comma.
                                groupId = groups.Aggregate((a, b) => a + "," + b );
                            }

                            // The identity holds four string entries. GroupID may be empty,
                            // CompanyID and TaxPeriodID are the ToString forms of the current
                            // properties (42 and 5 give "42" and "5"), and Window is always "RTL".
                            this._identity = new Dictionary<string, string>
                        {
                            { "GroupID", groupId },
                            { "CompanyID", CurrentCompanyID.ToString() },
                            { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                            { "Window", "RTL" },
                        };

                            // The menu is built after the refresh and before registration with
                            // comments, and only on this path, so the items are added once for
                            // each load.
                            CreateMappingMenu();

                            //Register with comments
                            Helpers.Comments.CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvRTL, CurrentCalculationType.ToString(), "Template", Grid, this);
                        }
                        catch (Exception ex)
                        {
                            // Errors are reported, not propagated. Since nothing is rethrown, the
                            // traced run still ends with a normal leave record even after a
                            // failure.
                            Program.HandleError(ex, Program.Severity.Medium, null);
                        }
                    }
                    catch (System.Exception debugTraceException_2e8d41c7a5f94b0c9d3a6e1b7f02c58d)
                    {
                        /* Trace exceptions. Basically like a catch all */
                        if (log.ShouldTrace("OnLoad(EventArgs)", traceSettings))
                        {
                            // Reached only if something escapes the inner catch, such as an
                            // exception raised by Program.HandleError.
                            log.TraceLeave(
                                "OnLoad(EventArgs)",
                                traceSettings,
                                debugTraceLogDuration_165af538a5b6437e856f90f5dc9dcfcc,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { "$exception" },
                                new object[] { debugTraceException_2e8d41c7a5f94b0c9d3a6e1b7f02c58d });
                        }
                        throw;
                    }

                    /* If you modify any of the variables within the protected code block they won't reflect
                    * into the Logger.TraceLeave method */
                    if (log.ShouldTrace("OnLoad(EventArgs)", traceSettings))
                    {
                        // Written whether or not the inner catch reported an error.
                        log.TraceLeave(
                            "OnLoad(EventArgs)",
                            traceSettings,
                            debugTraceLogDuration_165af538a5b6437e856f90f5dc9dcfcc,
                            global::System.Diagnostics.Stopwatch.GetTimestamp(),
                            (string[])null,
                            (object[])null);
                    }

                    // Stops the untraced load sequence from running a second time.
                    return;
                }
                
            }

            // Untraced copy of the load sequence; its steps and their order must match the traced
            // copy.
            try
            {
                base.OnLoad(e);

                // Same LockInfo values as the traced branch: the lock ID, "Company", the company
                // ID and "RTL".
                this.LockInfo.LockID = CurrentLockID;
                this.LockInfo.CalculationType = "Company";
                this.LockInfo.ItemID = CurrentCompanyID;
                this.LockInfo.Screen = "RTL";

                // Refresh comes after LockInfo here too.
                DoRefresh();

                string groupId = string.Empty;
                IEnumerable<string> groups = this.ThisCompanyGroups.Select(g => g.ID.ToString());
                // Guards the unseeded Aggregate against an empty group list.
                if (groups.Any())
                {
                    // Comma-joined group IDs, for example "3,7,12".
                    groupId = groups.Aggregate((a, b) => a + "," + b );
                }

                // Same four identity entries as the traced branch.
                this._identity = new Dictionary<string, string>
            {
                { "GroupID", groupId },
                { "CompanyID", CurrentCompanyID.ToString() },
                { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                { "Window", "RTL" },
            };

                // Mapping menu built once, after the refresh.
                CreateMappingMenu();

                //Register with comments
                Helpers.Comments.CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvRTL, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                // Reported with medium severity and not rethrown, exactly as in the traced branch.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        
        /// <summary>
        /// Reloads the lists, repopulates the grid and then lets the base class refresh. There is
        /// no catch here, so errors reach the caller; when called from OnLoad, that means
        /// Program.HandleError.
        /// </summary>
        public override void DoRefresh()
        {
            global::System.Tuple<global::System.String, global::System.String>[] traceSettings = 
                global::System.Array.Empty<global::System.Tuple<global::System.String, global::System.String>>();
            
            /* Parameters Trace */
            {
                // DoRefresh passes traceLevel "1", the lowest value used in this class.
                traceSettings = new global::System.Tuple<global::System.String, global::System.String>[] {
                    global::System.Tuple.Create("traceLevel", "1"),
                };

                if (log.ShouldTrace("DoRefresh()", traceSettings))
                {
                    // No parameters, so only the name and settings are logged on entry.
                    log.TraceEnter("DoRefresh()", traceSettings);

                    /* Start the stopwatch just before the code block */
                    var debugTraceLogDuration_94e830f2f23c411fa76bf910622a7f6d = global::System.Diagnostics.Stopwatch.GetTimestamp();

                    try
                    {
                        // The order is lists, then grid (called with true), then the base refresh,
                        // so the base refresh runs after this control's data is in place.
                        LoadLists();
                        PopulateGrid(true);
                        
                        base.DoRefresh();
                    }
                    catch (System.Exception debugTraceException_033359e24a8e44b7bef5412ca82c341c)
                    {
                        /* Trace exceptions. Basically like a catch all */
                        if (log.ShouldTrace("DoRefresh()", traceSettings))
                        {
                            // A failure in any of the three steps is logged here before the
                            // rethrow.
                            log.TraceLeave(
                                "DoRefresh()",
                                traceSettings,
                                debugTraceLogDuration_94e830f2f23c411fa76bf910622a7f6d,
                                global::System.Diagnostics.Stopwatch.GetTimestamp(),
                                new string[] { "$exception" },
                                new object[] { debugTraceException_033359e24a8e44b7bef5412ca82c341c });
                        }
                        throw;
                    }

                    /* If you modify any of the variables within the protected code block they won't reflect
                    * into the Logger.TraceLeave method */
                    if (log.ShouldTrace("DoRefresh()", traceSettings))
                    {
                        // Logs the duration of the whole refresh, which includes the base class
                        // refresh.
                        log.TraceLeave(
                            "DoRefresh()",
                            traceSettings,
                            debugTraceLogDuration_94e830f2f23c411fa76bf910622a7f6d,
                            global::System.Diagnostics.Stopwatch.GetTimestamp(),
                            (string[])null,
                            (object[])null);
                    }

                    // Skips the untraced copy so the data is not loaded twice.
                    return;
                }
                
            }

            // Untraced copy of the three refresh steps, in the same order.
            LoadLists();
            PopulateGrid(true);

            base.DoRefresh();
        }

        #region Member Variables
        /// <summary>
        /// Backing fields for the three public ID properties. They keep their default values until
        /// a caller assigns the properties, and OnLoad reads whatever they hold at that moment.
        /// </summary>
        private Guid currentLockID;
        private int currentCompanyID;
        private int currentTaxPeriodID;

        /// <summary>
        /// Options object read by Title and passed to CommentsController.RegisterGrid in OnLoad.
        /// </summary>
        private RenveFen.Data.CalcOptions.GeneralCalcOptions ThisCalcOptions;
        private RenveFen.Data.RTL ThisRTL;
        private RenveFen.Data.TaxYear ThisLastAcceptedYear;
        private bool Editable;

        /// <summary>
        /// The four mapping items and the audit-log item, kept as fields once CreateMappingMenu has
        /// built them and put them into dgvRTL's context menu.
        /// </summary>
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        private System.ComponentModel.IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem reconToolStripMenuItem;
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem deferredTaxToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupITLToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripDropDownButton btnAdd;
        private ToolStripMenuItem btnAddTaxYear;
        private ToolStripSeparator tssAddTaxYear;
        private ToolStripMenuItem btnAddItem;
        private ToolStripDropDownButton btnDelete;
        private ToolStripMenuItem btnDeleteTaxYear;
        private ToolStripSeparator tssDeleteTaxYear;
        private ToolStripMenuItem btnDeleteItem;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssReview;
        private ToolStripButton btnReviewComment;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator tssAccept;
        private ToolStripButton btnAccept;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        /// <summary>
        /// The grid the control is built around. It is bound to the base class in the constructor,
        /// given the mapping menu in CreateMappingMenu, read for its current cell in the audit
        /// handler, and registered with comments in OnLoad.
        /// </summary>
        private Helpers.GridView.OneClickEditSpanningDataGridView dgvRTL;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem cbcToolStripMenuItem;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        #endregion
    }
}
