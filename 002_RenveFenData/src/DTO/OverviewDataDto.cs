/*
 * Holds one overview record in fourteen plain fields covering row identity, company, tax year, tax
 * period, calculation and user data. Each field is exposed through a get/set property whose real
 * work is one field read or one field write. Every accessor, and the parameterless constructor,
 * wraps that work in the same sequence: build a one-entry tag array, ask the shared static tracer
 * through ShouldTrace whether to trace, and if so call TraceEnter and take a Stopwatch timestamp.
 * The body then runs in a try; on exception the accessor calls TraceLeave with the exception and
 * rethrows, and on success it checks ShouldTrace again and calls TraceLeave with the start and end
 * timestamps. Getters pass their return value to the leave calls, while setters pass their
 * argument only at entry. No property validates, converts or links its value to another, and the
 * only state shared between instances is the static tracer.
 */
using System;
using AdapterLoggerAdapter = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using AdapterLoggerAdapter1 = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Data.DTO {
    /// <summary>
    /// Every instance shares the one static tracer below and otherwise carries only its fourteen
    /// backing fields. No property reads or writes any field but its own, so properties can be set
    /// in any order, and one that is never set keeps its type's default.
    /// </summary>
    public class OverviewDataDto {
        /// <summary>
        /// Created once, when the type is first initialised, by asking the AdapterLoggerAdapter
        /// alias for a logger keyed on typeof(OverviewDataDto). Every accessor and the constructor
        /// of every instance route their ShouldTrace, TraceEnter and TraceLeave calls through this
        /// one object. If GetLogger throws here, the type initializer fails and no instance can be
        /// created.
        /// </summary>
        private static AdapterLoggerAdapter1 OverviewDataDtoTracer = AdapterLoggerAdapter.GetLogger(typeof(OverviewDataDto));

        /// <summary>
        /// Backing value for ROWID; it holds Guid.Empty until the setter runs, and nothing in this
        /// class rejects Guid.Empty or the same Guid on two instances.
        /// </summary>
        Guid field_ROWID;

        /// <summary>
        /// Backing value for GroupName; it starts null, and the setter stores null or empty strings
        /// unchanged.
        /// </summary>
        string field_GroupName;

        /// <summary>
        /// Backing value for CompanyName; it is null until set, and assignment applies no trimming
        /// or length check.
        /// </summary>
        string field_CompanyName;

        /// <summary>
        /// Backing value for TaxYear, kept as a string rather than a number, so whatever text the
        /// caller supplies is stored and returned without parsing.
        /// </summary>
        string field_TaxYear;

        /// <summary>
        /// Backing value for TaxYearStartDate; it defaults to DateTime.MinValue and keeps whatever
        /// DateTimeKind the assigned value carries.
        /// </summary>
        DateTime field_TaxYearStartDate;

        /// <summary>
        /// Backing value for TaxYearEndDate; nothing compares it with field_TaxYearStartDate, so an
        /// end earlier than the start is stored as given.
        /// </summary>
        DateTime field_TaxYearEndDate;

        /// <summary>
        /// Backing value for TaxPeriod, a free string like TaxYear and independent of it; it is
        /// null until set.
        /// </summary>
        string field_TaxPeriod;

        /// <summary>
        /// Backing value for TaxPeriodStartDate; it is DateTime.MinValue until assigned, and
        /// nothing ties it to the tax-year range.
        /// </summary>
        DateTime field_TaxPeriodStartDate;

        /// <summary>
        /// Backing value for TaxPeriodEndDate; as with the tax-year pair, nothing enforces its
        /// order against the period start date.
        /// </summary>
        DateTime field_TaxPeriodEndDate;

        /// <summary>
        /// Backing value for CalculationHeaderId; it is 0 until set, and any int, negatives
        /// included, is accepted.
        /// </summary>
        int field_CalculationHeaderId;

        /// <summary>
        /// Backing value for CalculationTypeCode; it is not checked against
        /// CalculationTypeDescription, so the two can disagree.
        /// </summary>
        string field_CalculationTypeCode;

        /// <summary>
        /// Backing value for CalculationTypeDescription; it is null until set and is filled only
        /// through its own setter.
        /// </summary>
        string field_CalculationTypeDescription;

        /// <summary>
        /// Backing value for CalculationStateName, held as free text, so no set of allowed states
        /// is enforced here.
        /// </summary>
        string field_CalculationStateName;

        /// <summary>
        /// Backing value for UserID; it is 0 until set, and any int is stored as given.
        /// </summary>
        int field_UserID;

        /// <summary>
        /// The constructor does no work of its own. Its body wraps an empty try in the same
        /// enter/leave tracing the properties use, so creating an instance may emit a trace pair
        /// but never assigns a field, and all fourteen fields keep their defaults.
        /// </summary>
        public OverviewDataDto() {
            // The constructor tags its trace calls with traceLevel "5", while every property
            // accessor uses "4". The tag goes to ShouldTrace on each check, so the logger sees a
            // different tag value for construction than for property access.
            System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                System.Tuple.Create<string, string>("traceLevel", "5")
            };

            // This stays 0 unless the entry check passes. TraceLeave receives it as the start
            // time, so if the entry check declines but a later leave check accepts, the leave call
            // gets a start of 0 rather than a real timestamp.
            long traceStartTimestamp = default(long);
            if (OverviewDataDtoTracer.ShouldTrace(".ctor()", traceTags, null, null)) {
                // Null members and values are passed because the constructor takes no arguments.
                OverviewDataDtoTracer.TraceEnter(".ctor()", traceTags, null, null);
                // The timestamp is taken after TraceEnter returns, so the time spent writing the
                // entry trace is not counted in the span later reported to TraceLeave.
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {}
            catch (System.Exception traceException) {
                long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                string[] traceExceptionMembers = new string[] {
                    "$exception"
                };

                object[] traceExceptionValues = new object[] {
                    traceException
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "5")
                };

                if (OverviewDataDtoTracer.ShouldTrace(".ctor()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                    OverviewDataDtoTracer.TraceLeave(".ctor()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                }

                throw;
            }
            // A fresh one-entry tag array is built for the leave check instead of reusing the
            // entry array, so the logger receives a separate array instance on each call.
            traceTags = new System.Tuple<string, string>[] {
                System.Tuple.Create<string, string>("traceLevel", "5")
            };

            if (OverviewDataDtoTracer.ShouldTrace(".ctor()", traceTags, null, null)) {
                // The end timestamp is read inline as an argument, just after ShouldTrace has
                // agreed, so the span closes before TraceLeave does its own work.
                OverviewDataDtoTracer.TraceLeave(".ctor()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Exposes field_ROWID with tracing around both accessors. The property's own logic is a
        /// single field read or write; the rest of each accessor is the trace sequence that every
        /// later property repeats with its own name and type.
        /// </summary>
        public Guid ROWID {
            get {
                // The tag array holds one pair, traceLevel = "4", the value every property
                // accessor uses. It is built before the entry check because ShouldTrace takes it
                // as an argument.
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                // ShouldTrace is the gate: TraceEnter runs, and the start timestamp is taken, only
                // when it returns true for "get_ROWID()". That name follows the runtime's
                // get_/set_ accessor naming and is a literal, so renaming the property leaves the
                // trace name unchanged until the string is edited too.
                if (OverviewDataDtoTracer.ShouldTrace("get_ROWID()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_ROWID()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                // Declared outside the try so the value read inside it can be traced and returned
                // after the block. The later use is allowed because the catch below ends in throw
                // and never falls through.
                System.Guid traceReturnValue;
                // Only the field read sits inside the try; the trace calls around it are outside.
                // An exception raised by TraceEnter or by the leave-side tracing is therefore not
                // caught here and propagates without an exception trace.
                try {
                    traceReturnValue = this.field_ROWID;
                }
                catch (System.Exception traceException) {
                    // The exception time is read first, before the arrays are built, so the
                    // reported span ends at the failure rather than after the trace bookkeeping.
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    // "$exception" is the member name under which the caught exception is handed
                    // to ShouldTrace and TraceLeave, in place of an argument or return name.
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    // On this path TraceLeave gets the exception timestamp as the end time, so a
                    // failing call is reported with the same start/end shape as a successful one.
                    if (OverviewDataDtoTracer.ShouldTrace("get_ROWID()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_ROWID()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    // A bare throw rethrows the original exception with its stack trace intact.
                    // Tracing never swallows or replaces a failure, so callers see exactly what
                    // the field access raised.
                    throw;
                }
                // A single null member name marks the one traced value as the return value rather
                // than a named argument. The getter passes this pair to both the leave check and
                // TraceLeave.
                string[] traceReturnMembers = new string[] {
                    null
                };

                // Guid is a value type, so placing it in an object[] boxes a copy; a later write
                // to the field does not alter the traced value.
                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                // Unlike the entry check, this check receives the return members and values
                // instead of nulls, so its answer may differ from the entry check's for the same
                // call.
                if (OverviewDataDtoTracer.ShouldTrace("get_ROWID()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_ROWID()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                // Returns the value captured inside the try, so the caller gets field_ROWID as it
                // was read even if the field is written during the leave trace; no lock is taken.
                return traceReturnValue;
            }
            // The setter mirrors the getter but traces the incoming value at entry and nothing at
            // leave, since a setter has no return value.
            set {
                // Built before the entry check. For example, assigning a new Guid sends members
                // ["value"] and values [that Guid, boxed] to both ShouldTrace and TraceEnter under
                // "set_ROWID(Guid)", whose parameter part uses the runtime type name.
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_ROWID(Guid)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    // Unlike the getter's TraceEnter, this call carries the argument, so an entry
                    // trace shows the value about to be stored.
                    OverviewDataDtoTracer.TraceEnter("set_ROWID(Guid)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_ROWID = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    // The argument variables are reused for the failure: the member array becomes
                    // ["$exception"] and the value array holds the caught exception, replacing the
                    // "value" entry for the exception trace.
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_ROWID(Guid)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_ROWID(Guid)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                // On success the leave check gets null members and values, so the stored value
                // appears in the trace only through the entry call.
                if (OverviewDataDtoTracer.ShouldTrace("set_ROWID(Guid)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_ROWID(Guid)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_GroupName, a string reference. Get returns the stored
        /// reference, which is null until set; set stores whatever reference it is given, null
        /// included.
        /// </summary>
        public string GroupName {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_GroupName()", traceTags, null, null)) {
                    // Getters hand TraceEnter null members and values because a getter has no
                    // arguments, so only the name and tags identify the call.
                    OverviewDataDtoTracer.TraceEnter("get_GroupName()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    // A null field is read and returned as null; the getter does not substitute an
                    // empty string.
                    traceReturnValue = this.field_GroupName;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_GroupName()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_GroupName()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                // For a null GroupName the value array holds one null element, so the logger still
                // receives a one-length array paired with the single null member name.
                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_GroupName()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_GroupName()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                // Returns the captured reference, not a copy of the text; strings are immutable,
                // so the caller cannot change the stored value through it.
                return traceReturnValue;
            }
            set {
                // The argument is named "value", the implicit parameter of every C# setter, so the
                // trace label matches the language's own name for it.
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                // The trace name is "set_GroupName(String)", where String is the runtime name of
                // the C# string type; anything matching these names must use that spelling.
                if (OverviewDataDtoTracer.ShouldTrace("set_GroupName(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_GroupName(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_GroupName = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_GroupName(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_GroupName(String)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_GroupName(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_GroupName(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_CompanyName. It behaves like GroupName, and neither property
        /// reads or affects the other.
        /// </summary>
        public string CompanyName {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_CompanyName()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_CompanyName()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    traceReturnValue = this.field_CompanyName;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_CompanyName()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_CompanyName()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_CompanyName()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_CompanyName()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_CompanyName(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_CompanyName(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CompanyName = value;
                }
                catch (System.Exception traceException) {
                    // Here the exception time is held in timestampf6c6cc8d6ce44bc1a740e9b43306cdf6
                    // instead of traceExceptionTimestamp. It is read at the same point and passed
                    // to TraceLeave as the end time, so the resulting trace has the same shape as
                    // in the other setters.
                    long timestampf6c6cc8d6ce44bc1a740e9b43306cdf6 = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_CompanyName(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_CompanyName(String)", traceTags, traceStartTimestamp, timestampf6c6cc8d6ce44bc1a740e9b43306cdf6, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_CompanyName(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_CompanyName(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_TaxYear. The string is returned exactly as stored, with no
        /// parsing, so any year format the caller chooses passes through.
        /// </summary>
        public string TaxYear {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_TaxYear()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_TaxYear()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    traceReturnValue = this.field_TaxYear;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_TaxYear()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_TaxYear()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_TaxYear()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_TaxYear()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_TaxYear(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_TaxYear(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxYear = value;
                }
                catch (System.Exception traceException) {
                    // timestampdc29d25464de4693b64c3c699fe3d590 holds this setter's exception
                    // time; it is the end value given to TraceLeave on the failure path.
                    long timestampdc29d25464de4693b64c3c699fe3d590 = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_TaxYear(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_TaxYear(String)", traceTags, traceStartTimestamp, timestampdc29d25464de4693b64c3c699fe3d590, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_TaxYear(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_TaxYear(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_TaxYearStartDate. A read before any assignment returns
        /// DateTime.MinValue, which callers cannot tell apart from an explicitly stored MinValue.
        /// </summary>
        public System.DateTime TaxYearStartDate {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_TaxYearStartDate()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_TaxYearStartDate()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue;
                try {
                    traceReturnValue = this.field_TaxYearStartDate;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_TaxYearStartDate()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_TaxYearStartDate()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_TaxYearStartDate()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_TaxYearStartDate()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                // The returned DateTime is a struct copy of the value read in the try. A caller
                // deriving a new date from it, for instance with AddDays, which returns a new
                // value, never alters field_TaxYearStartDate.
                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_TaxYearStartDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_TaxYearStartDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    // The value is stored with its Kind, so a Utc value and a Local value with the
                    // same ticks remain distinct; no conversion to a common kind happens here.
                    this.field_TaxYearStartDate = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_TaxYearStartDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_TaxYearStartDate(DateTime)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_TaxYearStartDate(DateTime)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_TaxYearStartDate(DateTime)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_TaxYearEndDate. The setter does not look at TaxYearStartDate,
        /// so start and end can be assigned in either order without any intermediate check failing.
        /// </summary>
        public System.DateTime TaxYearEndDate {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_TaxYearEndDate()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_TaxYearEndDate()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue;
                try {
                    traceReturnValue = this.field_TaxYearEndDate;
                }
                catch (System.Exception traceException) {
                    // In this getter the exception time is held in
                    // timestampee7b438b13ed4b5a9f3394e3d8f264f4. It is read first in the catch and
                    // passed as TraceLeave's end time, the role traceExceptionTimestamp has
                    // elsewhere.
                    long timestampee7b438b13ed4b5a9f3394e3d8f264f4 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_TaxYearEndDate()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_TaxYearEndDate()", traceTags, traceStartTimestamp, timestampee7b438b13ed4b5a9f3394e3d8f264f4, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_TaxYearEndDate()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_TaxYearEndDate()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_TaxYearEndDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_TaxYearEndDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxYearEndDate = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_TaxYearEndDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_TaxYearEndDate(DateTime)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_TaxYearEndDate(DateTime)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_TaxYearEndDate(DateTime)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_TaxPeriod. Like TaxYear it is a string, and nothing checks
        /// that the period falls within the tax year held in the same object.
        /// </summary>
        public string TaxPeriod {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriod()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_TaxPeriod()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    traceReturnValue = this.field_TaxPeriod;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriod()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_TaxPeriod()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriod()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_TaxPeriod()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriod(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_TaxPeriod(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxPeriod = value;
                }
                catch (System.Exception traceException) {
                    // timestamp85ba4ebff070436c8480d7437b6804fc holds the exception time for this
                    // setter and reaches TraceLeave below as the end of the failed call's span.
                    long timestamp85ba4ebff070436c8480d7437b6804fc = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriod(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_TaxPeriod(String)", traceTags, traceStartTimestamp, timestamp85ba4ebff070436c8480d7437b6804fc, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriod(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_TaxPeriod(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_TaxPeriodStartDate, a DateTime read and written without any
        /// comparison to the tax-year dates or the period end date.
        /// </summary>
        public System.DateTime TaxPeriodStartDate {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriodStartDate()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_TaxPeriodStartDate()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue;
                try {
                    traceReturnValue = this.field_TaxPeriodStartDate;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriodStartDate()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_TaxPeriodStartDate()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriodStartDate()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_TaxPeriodStartDate()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriodStartDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_TaxPeriodStartDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxPeriodStartDate = value;
                }
                catch (System.Exception traceException) {
                    // timestamp12e1bc51552d4608b3d6c1fe102a904a is this setter's exception time.
                    // It is read before the argument arrays are reassigned and passed to
                    // TraceLeave as the end.
                    long timestamp12e1bc51552d4608b3d6c1fe102a904a = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriodStartDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_TaxPeriodStartDate(DateTime)", traceTags, traceStartTimestamp, timestamp12e1bc51552d4608b3d6c1fe102a904a, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriodStartDate(DateTime)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_TaxPeriodStartDate(DateTime)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_TaxPeriodEndDate. As with the other date properties, a read
        /// before any assignment returns DateTime.MinValue.
        /// </summary>
        public System.DateTime TaxPeriodEndDate {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriodEndDate()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_TaxPeriodEndDate()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue;
                try {
                    traceReturnValue = this.field_TaxPeriodEndDate;
                }
                catch (System.Exception traceException) {
                    // This getter names both its exception time and its member array with the
                    // 240956ce8802487abfec6b3e591f0965 suffix. The array still holds only the
                    // "$exception" name and is passed to both the check and TraceLeave.
                    long timestamp240956ce8802487abfec6b3e591f0965 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] members240956ce8802487abfec6b3e591f0965 = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriodEndDate()", traceTags, members240956ce8802487abfec6b3e591f0965, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_TaxPeriodEndDate()", traceTags, traceStartTimestamp, timestamp240956ce8802487abfec6b3e591f0965, members240956ce8802487abfec6b3e591f0965, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_TaxPeriodEndDate()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_TaxPeriodEndDate()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriodEndDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_TaxPeriodEndDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxPeriodEndDate = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriodEndDate(DateTime)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_TaxPeriodEndDate(DateTime)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_TaxPeriodEndDate(DateTime)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_TaxPeriodEndDate(DateTime)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_CalculationHeaderId, an int with no range check. 0 is both the
        /// unset default and a value a caller can store, and the two cannot be told apart.
        /// </summary>
        public int CalculationHeaderId {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationHeaderId()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_CalculationHeaderId()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                int traceReturnValue;
                try {
                    traceReturnValue = this.field_CalculationHeaderId;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_CalculationHeaderId()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_CalculationHeaderId()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                // The int is boxed into the value array. For example, a stored id of 1234 reaches
                // ShouldTrace and TraceLeave as values [1234] paired with members [null].
                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationHeaderId()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_CalculationHeaderId()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                // Returns the int read in the try; with nothing assigned, the caller gets 0.
                return traceReturnValue;
            }
            // The incoming int is boxed once into traceArgumentValues, and that same box is passed
            // to both the entry check and TraceEnter.
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                // The trace name reads "set_CalculationHeaderId(Int32)"; the C# int appears under
                // its runtime name Int32.
                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationHeaderId(Int32)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_CalculationHeaderId(Int32)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationHeaderId = value;
                }
                catch (System.Exception traceException) {
                    // timestamp6b4592329f304b42b17ab7a839becfc8 holds this setter's exception
                    // time, captured before the arrays are rebuilt and used as TraceLeave's end
                    // time.
                    long timestamp6b4592329f304b42b17ab7a839becfc8 = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_CalculationHeaderId(Int32)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_CalculationHeaderId(Int32)", traceTags, traceStartTimestamp, timestamp6b4592329f304b42b17ab7a839becfc8, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationHeaderId(Int32)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_CalculationHeaderId(Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_CalculationTypeCode. The code is stored as given, with no case
        /// folding or lookup, so two codes that differ only by case stay distinct.
        /// </summary>
        public string CalculationTypeCode {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationTypeCode()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_CalculationTypeCode()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    traceReturnValue = this.field_CalculationTypeCode;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_CalculationTypeCode()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_CalculationTypeCode()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationTypeCode()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_CalculationTypeCode()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationTypeCode(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_CalculationTypeCode(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationTypeCode = value;
                }
                catch (System.Exception traceException) {
                    // timestampdb4aad34875c43b6af25ef9787f81899 holds the exception time here; it
                    // is the end value TraceLeave receives when the assignment throws.
                    long timestampdb4aad34875c43b6af25ef9787f81899 = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_CalculationTypeCode(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_CalculationTypeCode(String)", traceTags, traceStartTimestamp, timestampdb4aad34875c43b6af25ef9787f81899, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationTypeCode(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_CalculationTypeCode(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_CalculationTypeDescription. It is not derived from
        /// CalculationTypeCode, so code that fills the object must set both.
        /// </summary>
        public string CalculationTypeDescription {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationTypeDescription()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_CalculationTypeDescription()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    traceReturnValue = this.field_CalculationTypeDescription;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_CalculationTypeDescription()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_CalculationTypeDescription()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationTypeDescription()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_CalculationTypeDescription()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationTypeDescription(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_CalculationTypeDescription(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationTypeDescription = value;
                }
                catch (System.Exception traceException) {
                    // timestamp810bf1a5c85243069914548b9b509e46 records when the exception was
                    // caught, before the trace arrays are reassigned.
                    long timestamp810bf1a5c85243069914548b9b509e46 = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_CalculationTypeDescription(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_CalculationTypeDescription(String)", traceTags, traceStartTimestamp, timestamp810bf1a5c85243069914548b9b509e46, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationTypeDescription(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_CalculationTypeDescription(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_CalculationStateName. The state is plain text, and setting it
        /// triggers no transition logic and no check of the previous state.
        /// </summary>
        public string CalculationStateName {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationStateName()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_CalculationStateName()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue;
                try {
                    traceReturnValue = this.field_CalculationStateName;
                }
                catch (System.Exception traceException) {
                    // Both the exception time and the member array here carry the
                    // bf96588c1a37413b996f81a1a3105e5c suffix. The array still holds only
                    // "$exception", paired with the exception in traceExceptionValues.
                    long timestampbf96588c1a37413b996f81a1a3105e5c = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] membersbf96588c1a37413b996f81a1a3105e5c = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_CalculationStateName()", traceTags, membersbf96588c1a37413b996f81a1a3105e5c, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_CalculationStateName()", traceTags, traceStartTimestamp, timestampbf96588c1a37413b996f81a1a3105e5c, membersbf96588c1a37413b996f81a1a3105e5c, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_CalculationStateName()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_CalculationStateName()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                // ShouldTrace receives the state name being assigned, alongside the method name
                // and tags, before the field changes.
                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationStateName(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_CalculationStateName(String)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationStateName = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_CalculationStateName(String)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        OverviewDataDtoTracer.TraceLeave("set_CalculationStateName(String)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("set_CalculationStateName(String)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_CalculationStateName(String)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper over field_UserID, an int kept as given; the class does not look the user
        /// up or relate it to the other fields.
        /// </summary>
        public int UserID {
            get {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                if (OverviewDataDtoTracer.ShouldTrace("get_UserID()", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceEnter("get_UserID()", traceTags, null, null);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                int traceReturnValue;
                try {
                    traceReturnValue = this.field_UserID;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceExceptionMembers = new string[] {
                        "$exception"
                    };

                    object[] traceExceptionValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("get_UserID()", traceTags, traceExceptionMembers, traceExceptionValues)) {
                        OverviewDataDtoTracer.TraceLeave("get_UserID()", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceExceptionMembers, traceExceptionValues);
                    }

                    throw;
                }
                string[] traceReturnMembers = new string[] {
                    null
                };

                object[] traceReturnValues = new object[] {
                    traceReturnValue
                };

                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (OverviewDataDtoTracer.ShouldTrace("get_UserID()", traceTags, traceReturnMembers, traceReturnValues)) {
                    OverviewDataDtoTracer.TraceLeave("get_UserID()", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), traceReturnMembers, traceReturnValues);
                }

                return traceReturnValue;
            }
            set {
                string[] traceArgumentMembers = new string[] {
                    "value"
                };

                object[] traceArgumentValues = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceStartTimestamp = default(long);
                // For example, setting UserID to 42 calls ShouldTrace("set_UserID(Int32)", tags
                // with traceLevel "4", ["value"], [42]). If that returns true, TraceEnter gets the
                // same name and arrays and the start timestamp is taken.
                if (OverviewDataDtoTracer.ShouldTrace("set_UserID(Int32)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                    OverviewDataDtoTracer.TraceEnter("set_UserID(Int32)", traceTags, traceArgumentMembers, traceArgumentValues);
                    traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_UserID = value;
                }
                catch (System.Exception traceException) {
                    long traceExceptionTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    traceArgumentMembers = new string[] {
                        "$exception"
                    };

                    traceArgumentValues = new object[] {
                        traceException
                    };

                    traceTags = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (OverviewDataDtoTracer.ShouldTrace("set_UserID(Int32)", traceTags, traceArgumentMembers, traceArgumentValues)) {
                        // On failure TraceLeave receives ["$exception"] and the exception instead
                        // of ["value"] and [42], with the catch time as the end.
                        OverviewDataDtoTracer.TraceLeave("set_UserID(Int32)", traceTags, traceStartTimestamp, traceExceptionTimestamp, traceArgumentMembers, traceArgumentValues);
                    }

                    throw;
                }
                traceTags = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                // On success the leave check gets null members and values, so a trace of this call
                // shows 42 only at entry.
                if (OverviewDataDtoTracer.ShouldTrace("set_UserID(Int32)", traceTags, null, null)) {
                    OverviewDataDtoTracer.TraceLeave("set_UserID(Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
    }
}
