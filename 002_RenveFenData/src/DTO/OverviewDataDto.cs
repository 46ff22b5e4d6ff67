using System;
using AdapterLoggerAdapter = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using AdapterLoggerAdapter1 = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Data.DTO {
    /// <summary>
    /// Plain data row for the overview. It has no validation and no cross-field rules, so callers
    /// must keep start and end dates ordered themselves. Every constructor, getter and setter is
    /// wrapped in the same enter/leave tracing pattern, and a change to that pattern should be
    /// repeated in every member.
    /// </summary>
    public class OverviewDataDto {
        /// <summary>
        /// One logger is shared by all instances of this type. All trace calls below go through it,
        /// and it is created once when the type is first used.
        /// </summary>
        private static AdapterLoggerAdapter1 traceSourceBec996bde9234fbdb0d94d76ef54f30e = AdapterLoggerAdapter.GetLogger(typeof(OverviewDataDto));

        /// <summary>
        /// Guid.Empty until it is set, because nothing in this class assigns a row id.
        /// </summary>
        Guid field_ROWID;

        /// <summary>
        /// Reference-type fields such as this one stay null until their setter runs, and getters
        /// return that null unchanged.
        /// </summary>
        string field_GroupName;

        string field_CompanyName;

        string field_TaxYear;

        /// <summary>
        /// The DateTime fields default to DateTime.MinValue, so a row whose dates were never set
        /// reads as that value rather than failing.
        /// </summary>
        DateTime field_TaxYearStartDate;

        DateTime field_TaxYearEndDate;

        string field_TaxPeriod;

        DateTime field_TaxPeriodStartDate;

        DateTime field_TaxPeriodEndDate;

        /// <summary>
        /// The int fields default to zero until they are set.
        /// </summary>
        int field_CalculationHeaderId;

        string field_CalculationTypeCode;

        string field_CalculationTypeDescription;

        string field_CalculationStateName;

        int field_UserID;

        /// <summary>
        /// Construction is traced with the tag value "5", while every property uses "4". Keep the
        /// two apart if trace filtering depends on the tag.
        /// </summary>
        public OverviewDataDto() {
            // Built before the ShouldTrace check because the check itself takes the tags.
            System.Tuple<string, string>[] traceTags464eca7cabac4f22ae0ed90410b3678c = new System.Tuple<string, string>[] {
                System.Tuple.Create<string, string>("traceLevel", "5")
            };

            // Stays zero when entry was not traced. TraceLeave then receives zero as its start
            // timestamp.
            long traceId2256ca5683804f99ab397e9781f27abc = default(long);
            // Both the enter trace and the timer start are skipped when this returns false, so
            // tracing costs only the check.
            if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace(".ctor()", traceTags464eca7cabac4f22ae0ed90410b3678c, null, null)) {
                traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter(".ctor()", traceTags464eca7cabac4f22ae0ed90410b3678c, null, null);
                // Taken after TraceEnter, so the time spent writing the enter trace is not counted
                // in the measured duration.
                traceId2256ca5683804f99ab397e9781f27abc = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {}
            catch (System.Exception traceException) {
                // Captured first, so the recorded leave time does not include building the arrays
                // below.
                long traceTimestampef16ef1e953e419c8c3cbe17dc5c5170 = System.Diagnostics.Stopwatch.GetTimestamp();
                // The exception is reported under the member name "$exception" so that it can be
                // told apart from ordinary arguments.
                string[] traceMembersef16ef1e953e419c8c3cbe17dc5c5170 = new string[] {
                    "$exception"
                };

                object[] traceValuesef16ef1e953e419c8c3cbe17dc5c5170 = new object[] {
                    traceException
                };

                // A fresh tags array is passed, so this check never sees an array handed to an
                // earlier call.
                traceTags464eca7cabac4f22ae0ed90410b3678c = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "5")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace(".ctor()", traceTags464eca7cabac4f22ae0ed90410b3678c, traceMembersef16ef1e953e419c8c3cbe17dc5c5170, traceValuesef16ef1e953e419c8c3cbe17dc5c5170)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave(".ctor()", traceTags464eca7cabac4f22ae0ed90410b3678c, traceId2256ca5683804f99ab397e9781f27abc, traceTimestampef16ef1e953e419c8c3cbe17dc5c5170, traceMembersef16ef1e953e419c8c3cbe17dc5c5170, traceValuesef16ef1e953e419c8c3cbe17dc5c5170);
                }

                // A bare throw keeps the original stack trace after the failure has been traced.
                throw;
            }
            traceTags464eca7cabac4f22ae0ed90410b3678c = new System.Tuple<string, string>[] {
                System.Tuple.Create<string, string>("traceLevel", "5")
            };

            // Normal leave carries no members or values, because the constructor returns nothing.
            if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace(".ctor()", traceTags464eca7cabac4f22ae0ed90410b3678c, null, null)) {
                traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave(".ctor()", traceTags464eca7cabac4f22ae0ed90410b3678c, traceId2256ca5683804f99ab397e9781f27abc, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Row identifier. Reads and writes are traced and the stored value is otherwise passed
        /// through unchanged.
        /// </summary>
        public Guid ROWID {
            get {
                System.Tuple<string, string>[] traceTags45174ad933f741878962f37ebfc8fbda = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId0fda88b81635480ab397796ce1117e37 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_ROWID()", traceTags45174ad933f741878962f37ebfc8fbda, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_ROWID()", traceTags45174ad933f741878962f37ebfc8fbda, null, null);
                    traceId0fda88b81635480ab397796ce1117e37 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                // The result is held in a local so it can be traced after the read and before it
                // is returned.
                System.Guid traceReturnValue41753e5123ee48c3ab232db28402bb2b;
                try {
                    traceReturnValue41753e5123ee48c3ab232db28402bb2b = this.field_ROWID;
                }
                catch (System.Exception traceException) {
                    long traceTimestampee1a1b04c55b42e18e19624af04360b5 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembersee1a1b04c55b42e18e19624af04360b5 = new string[] {
                        "$exception"
                    };

                    object[] traceValuesee1a1b04c55b42e18e19624af04360b5 = new object[] {
                        traceException
                    };

                    traceTags45174ad933f741878962f37ebfc8fbda = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_ROWID()", traceTags45174ad933f741878962f37ebfc8fbda, traceMembersee1a1b04c55b42e18e19624af04360b5, traceValuesee1a1b04c55b42e18e19624af04360b5)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_ROWID()", traceTags45174ad933f741878962f37ebfc8fbda, traceId0fda88b81635480ab397796ce1117e37, traceTimestampee1a1b04c55b42e18e19624af04360b5, traceMembersee1a1b04c55b42e18e19624af04360b5, traceValuesee1a1b04c55b42e18e19624af04360b5);
                    }

                    throw;
                }
                // A null member name marks this entry as the return value rather than a named
                // argument.
                string[] traceMembersa1579310f6d349c78ceb5d0d7869b0b5 = new string[] {
                    null
                };

                // Value types such as Guid are boxed here, and this allocation happens even when
                // tracing is off.
                object[] traceValuesa1579310f6d349c78ceb5d0d7869b0b5 = new object[] {
                    traceReturnValue41753e5123ee48c3ab232db28402bb2b
                };

                traceTags45174ad933f741878962f37ebfc8fbda = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                // The check is repeated at leave time, so enter and leave can be filtered
                // independently on the values passed.
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_ROWID()", traceTags45174ad933f741878962f37ebfc8fbda, traceMembersa1579310f6d349c78ceb5d0d7869b0b5, traceValuesa1579310f6d349c78ceb5d0d7869b0b5)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_ROWID()", traceTags45174ad933f741878962f37ebfc8fbda, traceId0fda88b81635480ab397796ce1117e37, System.Diagnostics.Stopwatch.GetTimestamp(), traceMembersa1579310f6d349c78ceb5d0d7869b0b5, traceValuesa1579310f6d349c78ceb5d0d7869b0b5);
                }

                return traceReturnValue41753e5123ee48c3ab232db28402bb2b;
            }
            // The incoming value is traced on entry. The leave trace after a successful write
            // sends no values, so the value appears only once.
            set {
                // Built before the check because ShouldTrace may filter on the argument being set.
                string[] tracevalue_Membersdc54c22513e348fab40920cad1cd501f = new string[] {
                    "value"
                };

                object[] tracevalue_Valuesdc54c22513e348fab40920cad1cd501f = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags60e40ec217e64705b771a73e52e36a72 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId70f5687dd6f644fa8061e4c8cfcaaecb = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_ROWID(Guid)", traceTags60e40ec217e64705b771a73e52e36a72, tracevalue_Membersdc54c22513e348fab40920cad1cd501f, tracevalue_Valuesdc54c22513e348fab40920cad1cd501f)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_ROWID(Guid)", traceTags60e40ec217e64705b771a73e52e36a72, tracevalue_Membersdc54c22513e348fab40920cad1cd501f, tracevalue_Valuesdc54c22513e348fab40920cad1cd501f);
                    traceId70f5687dd6f644fa8061e4c8cfcaaecb = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    // Assignment happens only after the enter trace, so a trace that throws leaves
                    // the field unchanged.
                    this.field_ROWID = value;
                }
                catch (System.Exception traceException) {
                    long tracetimestamp2c970c61b7e948ecbf4f3efb40d1802f = System.Diagnostics.Stopwatch.GetTimestamp();
                    // On failure the argument arrays are replaced, so the leave trace reports the
                    // exception instead of the value.
                    tracevalue_Membersdc54c22513e348fab40920cad1cd501f = new string[] {
                        "$exception"
                    };

                    tracevalue_Valuesdc54c22513e348fab40920cad1cd501f = new object[] {
                        traceException
                    };

                    traceTags60e40ec217e64705b771a73e52e36a72 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_ROWID(Guid)", traceTags60e40ec217e64705b771a73e52e36a72, tracevalue_Membersdc54c22513e348fab40920cad1cd501f, tracevalue_Valuesdc54c22513e348fab40920cad1cd501f)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_ROWID(Guid)", traceTags60e40ec217e64705b771a73e52e36a72, traceId70f5687dd6f644fa8061e4c8cfcaaecb, tracetimestamp2c970c61b7e948ecbf4f3efb40d1802f, tracevalue_Membersdc54c22513e348fab40920cad1cd501f, tracevalue_Valuesdc54c22513e348fab40920cad1cd501f);
                    }

                    throw;
                }
                traceTags60e40ec217e64705b771a73e52e36a72 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                // Null members and values mean the success leave trace carries no payload.
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_ROWID(Guid)", traceTags60e40ec217e64705b771a73e52e36a72, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_ROWID(Guid)", traceTags60e40ec217e64705b771a73e52e36a72, traceId70f5687dd6f644fa8061e4c8cfcaaecb, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Same traced pass-through as ROWID. A null value is stored and returned as is.
        /// </summary>
        public string GroupName {
            get {
                System.Tuple<string, string>[] traceTags4832348421a04964b908bda61f4a9d12 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId62f2349225604a9f9e2c1058426d218b = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_GroupName()", traceTags4832348421a04964b908bda61f4a9d12, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_GroupName()", traceTags4832348421a04964b908bda61f4a9d12, null, null);
                    traceId62f2349225604a9f9e2c1058426d218b = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                // Held locally so a null name can still be traced as the return value.
                string traceReturnValue4fb12d63acef4b0faeee4255b29c4eb2;
                try {
                    traceReturnValue4fb12d63acef4b0faeee4255b29c4eb2 = this.field_GroupName;
                }
                catch (System.Exception traceException) {
                    long traceTimestamp880f823de7e1444a9653573c4cb9b719 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembers880f823de7e1444a9653573c4cb9b719 = new string[] {
                        "$exception"
                    };

                    object[] traceValues880f823de7e1444a9653573c4cb9b719 = new object[] {
                        traceException
                    };

                    traceTags4832348421a04964b908bda61f4a9d12 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_GroupName()", traceTags4832348421a04964b908bda61f4a9d12, traceMembers880f823de7e1444a9653573c4cb9b719, traceValues880f823de7e1444a9653573c4cb9b719)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_GroupName()", traceTags4832348421a04964b908bda61f4a9d12, traceId62f2349225604a9f9e2c1058426d218b, traceTimestamp880f823de7e1444a9653573c4cb9b719, traceMembers880f823de7e1444a9653573c4cb9b719, traceValues880f823de7e1444a9653573c4cb9b719);
                    }

                    throw;
                }
                string[] tracea499be57c73543f69dc38876f135482b = new string[] {
                    null
                };

                object[] tracea499be57c73543f69dc38876f135482b1 = new object[] {
                    traceReturnValue4fb12d63acef4b0faeee4255b29c4eb2
                };

                traceTags4832348421a04964b908bda61f4a9d12 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_GroupName()", traceTags4832348421a04964b908bda61f4a9d12, tracea499be57c73543f69dc38876f135482b, tracea499be57c73543f69dc38876f135482b1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_GroupName()", traceTags4832348421a04964b908bda61f4a9d12, traceId62f2349225604a9f9e2c1058426d218b, System.Diagnostics.Stopwatch.GetTimestamp(), tracea499be57c73543f69dc38876f135482b, tracea499be57c73543f69dc38876f135482b1);
                }

                return traceReturnValue4fb12d63acef4b0faeee4255b29c4eb2;
            }
            // A null or empty group name is accepted without checks.
            set {
                string[] tracevalue_Members2fef7c6fc01142eb897c56184e5db147 = new string[] {
                    "value"
                };

                object[] tracevalue_Values2fef7c6fc01142eb897c56184e5db147 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags94c83197f4cd47e1a0c416be71f8d772 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId27ae87e67cc2451eaffbeb572d77a551 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_GroupName(String)", traceTags94c83197f4cd47e1a0c416be71f8d772, tracevalue_Members2fef7c6fc01142eb897c56184e5db147, tracevalue_Values2fef7c6fc01142eb897c56184e5db147)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_GroupName(String)", traceTags94c83197f4cd47e1a0c416be71f8d772, tracevalue_Members2fef7c6fc01142eb897c56184e5db147, tracevalue_Values2fef7c6fc01142eb897c56184e5db147);
                    traceId27ae87e67cc2451eaffbeb572d77a551 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_GroupName = value;
                }
                catch (System.Exception traceException) {
                    long tracetimestamp4ae86bb593b249cd8749f6fb12cc9649 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members2fef7c6fc01142eb897c56184e5db147 = new string[] {
                        "$exception"
                    };

                    tracevalue_Values2fef7c6fc01142eb897c56184e5db147 = new object[] {
                        traceException
                    };

                    traceTags94c83197f4cd47e1a0c416be71f8d772 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_GroupName(String)", traceTags94c83197f4cd47e1a0c416be71f8d772, tracevalue_Members2fef7c6fc01142eb897c56184e5db147, tracevalue_Values2fef7c6fc01142eb897c56184e5db147)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_GroupName(String)", traceTags94c83197f4cd47e1a0c416be71f8d772, traceId27ae87e67cc2451eaffbeb572d77a551, tracetimestamp4ae86bb593b249cd8749f6fb12cc9649, tracevalue_Members2fef7c6fc01142eb897c56184e5db147, tracevalue_Values2fef7c6fc01142eb897c56184e5db147);
                    }

                    throw;
                }
                traceTags94c83197f4cd47e1a0c416be71f8d772 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_GroupName(String)", traceTags94c83197f4cd47e1a0c416be71f8d772, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_GroupName(String)", traceTags94c83197f4cd47e1a0c416be71f8d772, traceId27ae87e67cc2451eaffbeb572d77a551, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced pass-through for the company name. Null is allowed.
        /// </summary>
        public string CompanyName {
            get {
                System.Tuple<string, string>[] traceTagsfc0d90dc3abc417f8e964a4fbd5e9244 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdd911d496d24b479ca32233ef4748c7fd = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CompanyName()", traceTagsfc0d90dc3abc417f8e964a4fbd5e9244, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_CompanyName()", traceTagsfc0d90dc3abc417f8e964a4fbd5e9244, null, null);
                    traceIdd911d496d24b479ca32233ef4748c7fd = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue6c0235f4da8c430d89e4db88be2cc0de;
                try {
                    traceReturnValue6c0235f4da8c430d89e4db88be2cc0de = this.field_CompanyName;
                }
                catch (System.Exception traceException) {
                    long traceTimestampc246de641a4a4afa8c5c854484b2fe04 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembersc246de641a4a4afa8c5c854484b2fe04 = new string[] {
                        "$exception"
                    };

                    object[] traceValuesc246de641a4a4afa8c5c854484b2fe04 = new object[] {
                        traceException
                    };

                    traceTagsfc0d90dc3abc417f8e964a4fbd5e9244 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CompanyName()", traceTagsfc0d90dc3abc417f8e964a4fbd5e9244, traceMembersc246de641a4a4afa8c5c854484b2fe04, traceValuesc246de641a4a4afa8c5c854484b2fe04)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CompanyName()", traceTagsfc0d90dc3abc417f8e964a4fbd5e9244, traceIdd911d496d24b479ca32233ef4748c7fd, traceTimestampc246de641a4a4afa8c5c854484b2fe04, traceMembersc246de641a4a4afa8c5c854484b2fe04, traceValuesc246de641a4a4afa8c5c854484b2fe04);
                    }

                    throw;
                }
                string[] tracead963c04f1e248e3b70fe5c29bab97ae = new string[] {
                    null
                };

                object[] tracead963c04f1e248e3b70fe5c29bab97ae1 = new object[] {
                    traceReturnValue6c0235f4da8c430d89e4db88be2cc0de
                };

                traceTagsfc0d90dc3abc417f8e964a4fbd5e9244 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CompanyName()", traceTagsfc0d90dc3abc417f8e964a4fbd5e9244, tracead963c04f1e248e3b70fe5c29bab97ae, tracead963c04f1e248e3b70fe5c29bab97ae1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CompanyName()", traceTagsfc0d90dc3abc417f8e964a4fbd5e9244, traceIdd911d496d24b479ca32233ef4748c7fd, System.Diagnostics.Stopwatch.GetTimestamp(), tracead963c04f1e248e3b70fe5c29bab97ae, tracead963c04f1e248e3b70fe5c29bab97ae1);
                }

                return traceReturnValue6c0235f4da8c430d89e4db88be2cc0de;
            }
            // No trimming or validation is applied before the value is stored.
            set {
                string[] tracevalue_Members373f0056a15547d7ba168d40f38f514b = new string[] {
                    "value"
                };

                object[] tracevalue_Values373f0056a15547d7ba168d40f38f514b = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags6bbf78002cb94c6f919fb69c365f9e20 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId0a1af1b8fdda4eed94cefc5b6e4ce1df = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CompanyName(String)", traceTags6bbf78002cb94c6f919fb69c365f9e20, tracevalue_Members373f0056a15547d7ba168d40f38f514b, tracevalue_Values373f0056a15547d7ba168d40f38f514b)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_CompanyName(String)", traceTags6bbf78002cb94c6f919fb69c365f9e20, tracevalue_Members373f0056a15547d7ba168d40f38f514b, tracevalue_Values373f0056a15547d7ba168d40f38f514b);
                    traceId0a1af1b8fdda4eed94cefc5b6e4ce1df = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CompanyName = value;
                }
                catch (System.Exception traceException) {
                    long timestampf6c6cc8d6ce44bc1a740e9b43306cdf6 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members373f0056a15547d7ba168d40f38f514b = new string[] {
                        "$exception"
                    };

                    tracevalue_Values373f0056a15547d7ba168d40f38f514b = new object[] {
                        traceException
                    };

                    traceTags6bbf78002cb94c6f919fb69c365f9e20 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CompanyName(String)", traceTags6bbf78002cb94c6f919fb69c365f9e20, tracevalue_Members373f0056a15547d7ba168d40f38f514b, tracevalue_Values373f0056a15547d7ba168d40f38f514b)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CompanyName(String)", traceTags6bbf78002cb94c6f919fb69c365f9e20, traceId0a1af1b8fdda4eed94cefc5b6e4ce1df, timestampf6c6cc8d6ce44bc1a740e9b43306cdf6, tracevalue_Members373f0056a15547d7ba168d40f38f514b, tracevalue_Values373f0056a15547d7ba168d40f38f514b);
                    }

                    throw;
                }
                traceTags6bbf78002cb94c6f919fb69c365f9e20 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CompanyName(String)", traceTags6bbf78002cb94c6f919fb69c365f9e20, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CompanyName(String)", traceTags6bbf78002cb94c6f919fb69c365f9e20, traceId0a1af1b8fdda4eed94cefc5b6e4ce1df, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Tax year is kept as a string. It is not parsed and it is not checked against the start
        /// and end dates.
        /// </summary>
        public string TaxYear {
            get {
                System.Tuple<string, string>[] traceTags87fae81f97f342ed8261c8ba1da0a3c6 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId81ed14640b41497dbbabdcb97e80b093 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYear()", traceTags87fae81f97f342ed8261c8ba1da0a3c6, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_TaxYear()", traceTags87fae81f97f342ed8261c8ba1da0a3c6, null, null);
                    traceId81ed14640b41497dbbabdcb97e80b093 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue1d326f18c7e44dc391ff81aa4d3c2f17;
                try {
                    traceReturnValue1d326f18c7e44dc391ff81aa4d3c2f17 = this.field_TaxYear;
                }
                catch (System.Exception traceException) {
                    long traceTimestampd07c788d591748c1bc41c729cfc20318 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembersd07c788d591748c1bc41c729cfc20318 = new string[] {
                        "$exception"
                    };

                    object[] traceValuesd07c788d591748c1bc41c729cfc20318 = new object[] {
                        traceException
                    };

                    traceTags87fae81f97f342ed8261c8ba1da0a3c6 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYear()", traceTags87fae81f97f342ed8261c8ba1da0a3c6, traceMembersd07c788d591748c1bc41c729cfc20318, traceValuesd07c788d591748c1bc41c729cfc20318)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxYear()", traceTags87fae81f97f342ed8261c8ba1da0a3c6, traceId81ed14640b41497dbbabdcb97e80b093, traceTimestampd07c788d591748c1bc41c729cfc20318, traceMembersd07c788d591748c1bc41c729cfc20318, traceValuesd07c788d591748c1bc41c729cfc20318);
                    }

                    throw;
                }
                string[] traced764d2aac0b54b7883e1e61ccfc67e70 = new string[] {
                    null
                };

                object[] traced764d2aac0b54b7883e1e61ccfc67e71 = new object[] {
                    traceReturnValue1d326f18c7e44dc391ff81aa4d3c2f17
                };

                traceTags87fae81f97f342ed8261c8ba1da0a3c6 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYear()", traceTags87fae81f97f342ed8261c8ba1da0a3c6, traced764d2aac0b54b7883e1e61ccfc67e70, traced764d2aac0b54b7883e1e61ccfc67e71)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxYear()", traceTags87fae81f97f342ed8261c8ba1da0a3c6, traceId81ed14640b41497dbbabdcb97e80b093, System.Diagnostics.Stopwatch.GetTimestamp(), traced764d2aac0b54b7883e1e61ccfc67e70, traced764d2aac0b54b7883e1e61ccfc67e71);
                }

                return traceReturnValue1d326f18c7e44dc391ff81aa4d3c2f17;
            }
            set {
                string[] tracevalue_Members00ec98da1a8c4fb894b13f882004fdb0 = new string[] {
                    "value"
                };

                object[] tracevalue_Values00ec98da1a8c4fb894b13f882004fdb0 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTagsb6651ce1e4eb411f9da08b7aa7c471db = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdbff1337da9b8402f983ce54db5e48c0a = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYear(String)", traceTagsb6651ce1e4eb411f9da08b7aa7c471db, tracevalue_Members00ec98da1a8c4fb894b13f882004fdb0, tracevalue_Values00ec98da1a8c4fb894b13f882004fdb0)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_TaxYear(String)", traceTagsb6651ce1e4eb411f9da08b7aa7c471db, tracevalue_Members00ec98da1a8c4fb894b13f882004fdb0, tracevalue_Values00ec98da1a8c4fb894b13f882004fdb0);
                    traceIdbff1337da9b8402f983ce54db5e48c0a = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxYear = value;
                }
                catch (System.Exception traceException) {
                    long timestampdc29d25464de4693b64c3c699fe3d590 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members00ec98da1a8c4fb894b13f882004fdb0 = new string[] {
                        "$exception"
                    };

                    tracevalue_Values00ec98da1a8c4fb894b13f882004fdb0 = new object[] {
                        traceException
                    };

                    traceTagsb6651ce1e4eb411f9da08b7aa7c471db = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYear(String)", traceTagsb6651ce1e4eb411f9da08b7aa7c471db, tracevalue_Members00ec98da1a8c4fb894b13f882004fdb0, tracevalue_Values00ec98da1a8c4fb894b13f882004fdb0)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxYear(String)", traceTagsb6651ce1e4eb411f9da08b7aa7c471db, traceIdbff1337da9b8402f983ce54db5e48c0a, timestampdc29d25464de4693b64c3c699fe3d590, tracevalue_Members00ec98da1a8c4fb894b13f882004fdb0, tracevalue_Values00ec98da1a8c4fb894b13f882004fdb0);
                    }

                    throw;
                }
                traceTagsb6651ce1e4eb411f9da08b7aa7c471db = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYear(String)", traceTagsb6651ce1e4eb411f9da08b7aa7c471db, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxYear(String)", traceTagsb6651ce1e4eb411f9da08b7aa7c471db, traceIdbff1337da9b8402f983ce54db5e48c0a, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Start of the tax year. The date's Kind is kept as given, with no conversion.
        /// </summary>
        public System.DateTime TaxYearStartDate {
            get {
                System.Tuple<string, string>[] traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdf9f92cfc9b8c4dcb8347b6961a2288df = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYearStartDate()", traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_TaxYearStartDate()", traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a, null, null);
                    traceIdf9f92cfc9b8c4dcb8347b6961a2288df = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue88ed9888658147f4aab737ab6c0a411f;
                try {
                    traceReturnValue88ed9888658147f4aab737ab6c0a411f = this.field_TaxYearStartDate;
                }
                catch (System.Exception traceException) {
                    long traceTimestamp389b4d2ff9bc4b40aaf5f16db896f7a8 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembers389b4d2ff9bc4b40aaf5f16db896f7a8 = new string[] {
                        "$exception"
                    };

                    object[] traceValues389b4d2ff9bc4b40aaf5f16db896f7a8 = new object[] {
                        traceException
                    };

                    traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYearStartDate()", traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a, traceMembers389b4d2ff9bc4b40aaf5f16db896f7a8, traceValues389b4d2ff9bc4b40aaf5f16db896f7a8)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxYearStartDate()", traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a, traceIdf9f92cfc9b8c4dcb8347b6961a2288df, traceTimestamp389b4d2ff9bc4b40aaf5f16db896f7a8, traceMembers389b4d2ff9bc4b40aaf5f16db896f7a8, traceValues389b4d2ff9bc4b40aaf5f16db896f7a8);
                    }

                    throw;
                }
                string[] tracef53bd1777a2d46d5838d42b34c38faa7 = new string[] {
                    null
                };

                object[] tracef53bd1777a2d46d5838d42b34c38faa71 = new object[] {
                    traceReturnValue88ed9888658147f4aab737ab6c0a411f
                };

                traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYearStartDate()", traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a, tracef53bd1777a2d46d5838d42b34c38faa7, tracef53bd1777a2d46d5838d42b34c38faa71)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxYearStartDate()", traceTagsfcc95dd2ed4c43cfbf4fe2fa85a9a85a, traceIdf9f92cfc9b8c4dcb8347b6961a2288df, System.Diagnostics.Stopwatch.GetTimestamp(), tracef53bd1777a2d46d5838d42b34c38faa7, tracef53bd1777a2d46d5838d42b34c38faa71);
                }

                return traceReturnValue88ed9888658147f4aab737ab6c0a411f;
            }
            // Nothing here checks this date against TaxYearEndDate.
            set {
                string[] tracevalue_Membersd02d97dc4ef2404b9271e0e873a75c57 = new string[] {
                    "value"
                };

                object[] tracevalue_Valuesd02d97dc4ef2404b9271e0e873a75c57 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags65accb99a82e41e69edec70d1840fb63 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId62b9cd14b9be48d6ab2166c51f1402fa = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYearStartDate(DateTime)", traceTags65accb99a82e41e69edec70d1840fb63, tracevalue_Membersd02d97dc4ef2404b9271e0e873a75c57, tracevalue_Valuesd02d97dc4ef2404b9271e0e873a75c57)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_TaxYearStartDate(DateTime)", traceTags65accb99a82e41e69edec70d1840fb63, tracevalue_Membersd02d97dc4ef2404b9271e0e873a75c57, tracevalue_Valuesd02d97dc4ef2404b9271e0e873a75c57);
                    traceId62b9cd14b9be48d6ab2166c51f1402fa = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxYearStartDate = value;
                }
                catch (System.Exception traceException) {
                    long traceTimestampbebf1289b67145868f68a55cca685780 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Membersd02d97dc4ef2404b9271e0e873a75c57 = new string[] {
                        "$exception"
                    };

                    tracevalue_Valuesd02d97dc4ef2404b9271e0e873a75c57 = new object[] {
                        traceException
                    };

                    traceTags65accb99a82e41e69edec70d1840fb63 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYearStartDate(DateTime)", traceTags65accb99a82e41e69edec70d1840fb63, tracevalue_Membersd02d97dc4ef2404b9271e0e873a75c57, tracevalue_Valuesd02d97dc4ef2404b9271e0e873a75c57)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxYearStartDate(DateTime)", traceTags65accb99a82e41e69edec70d1840fb63, traceId62b9cd14b9be48d6ab2166c51f1402fa, traceTimestampbebf1289b67145868f68a55cca685780, tracevalue_Membersd02d97dc4ef2404b9271e0e873a75c57, tracevalue_Valuesd02d97dc4ef2404b9271e0e873a75c57);
                    }

                    throw;
                }
                traceTags65accb99a82e41e69edec70d1840fb63 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYearStartDate(DateTime)", traceTags65accb99a82e41e69edec70d1840fb63, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxYearStartDate(DateTime)", traceTags65accb99a82e41e69edec70d1840fb63, traceId62b9cd14b9be48d6ab2166c51f1402fa, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// End of the tax year. It defaults to DateTime.MinValue until set.
        /// </summary>
        public System.DateTime TaxYearEndDate {
            get {
                System.Tuple<string, string>[] traceTags9692e9794c994233b1e9557a92b3fecf = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId0b186c7720de461a8d3c78cd50a1067f = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYearEndDate()", traceTags9692e9794c994233b1e9557a92b3fecf, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_TaxYearEndDate()", traceTags9692e9794c994233b1e9557a92b3fecf, null, null);
                    traceId0b186c7720de461a8d3c78cd50a1067f = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue8a01b6e337c94bedad1429038db5e5ca;
                try {
                    traceReturnValue8a01b6e337c94bedad1429038db5e5ca = this.field_TaxYearEndDate;
                }
                catch (System.Exception traceException) {
                    long timestampee7b438b13ed4b5a9f3394e3d8f264f4 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembersee7b438b13ed4b5a9f3394e3d8f264f4 = new string[] {
                        "$exception"
                    };

                    object[] tracevalue_Valuesee7b438b13ed4b5a9f3394e3d8f264f4 = new object[] {
                        traceException
                    };

                    traceTags9692e9794c994233b1e9557a92b3fecf = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYearEndDate()", traceTags9692e9794c994233b1e9557a92b3fecf, traceMembersee7b438b13ed4b5a9f3394e3d8f264f4, tracevalue_Valuesee7b438b13ed4b5a9f3394e3d8f264f4)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxYearEndDate()", traceTags9692e9794c994233b1e9557a92b3fecf, traceId0b186c7720de461a8d3c78cd50a1067f, timestampee7b438b13ed4b5a9f3394e3d8f264f4, traceMembersee7b438b13ed4b5a9f3394e3d8f264f4, tracevalue_Valuesee7b438b13ed4b5a9f3394e3d8f264f4);
                    }

                    throw;
                }
                string[] tracead47c098bd0a48d7b3903b6cb550bb1c = new string[] {
                    null
                };

                object[] tracead47c098bd0a48d7b3903b6cb550bb1c1 = new object[] {
                    traceReturnValue8a01b6e337c94bedad1429038db5e5ca
                };

                traceTags9692e9794c994233b1e9557a92b3fecf = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxYearEndDate()", traceTags9692e9794c994233b1e9557a92b3fecf, tracead47c098bd0a48d7b3903b6cb550bb1c, tracead47c098bd0a48d7b3903b6cb550bb1c1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxYearEndDate()", traceTags9692e9794c994233b1e9557a92b3fecf, traceId0b186c7720de461a8d3c78cd50a1067f, System.Diagnostics.Stopwatch.GetTimestamp(), tracead47c098bd0a48d7b3903b6cb550bb1c, tracead47c098bd0a48d7b3903b6cb550bb1c1);
                }

                return traceReturnValue8a01b6e337c94bedad1429038db5e5ca;
            }
            // Any DateTime is accepted, including one earlier than the start date.
            set {
                string[] tracevalue_Members8bd4ba57576546caa2520e0a141aaf54 = new string[] {
                    "value"
                };

                object[] tracevalue_Values8bd4ba57576546caa2520e0a141aaf54 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTagsaa776c3ae3c34d59a568c8d759d7e609 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId9747a4c49c3e4e4b9e613dfd2e362472 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYearEndDate(DateTime)", traceTagsaa776c3ae3c34d59a568c8d759d7e609, tracevalue_Members8bd4ba57576546caa2520e0a141aaf54, tracevalue_Values8bd4ba57576546caa2520e0a141aaf54)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_TaxYearEndDate(DateTime)", traceTagsaa776c3ae3c34d59a568c8d759d7e609, tracevalue_Members8bd4ba57576546caa2520e0a141aaf54, tracevalue_Values8bd4ba57576546caa2520e0a141aaf54);
                    traceId9747a4c49c3e4e4b9e613dfd2e362472 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxYearEndDate = value;
                }
                catch (System.Exception traceException) {
                    long traceTimestampabbd5ab1b5c74b71ace32cbcc43db09e = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members8bd4ba57576546caa2520e0a141aaf54 = new string[] {
                        "$exception"
                    };

                    tracevalue_Values8bd4ba57576546caa2520e0a141aaf54 = new object[] {
                        traceException
                    };

                    traceTagsaa776c3ae3c34d59a568c8d759d7e609 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYearEndDate(DateTime)", traceTagsaa776c3ae3c34d59a568c8d759d7e609, tracevalue_Members8bd4ba57576546caa2520e0a141aaf54, tracevalue_Values8bd4ba57576546caa2520e0a141aaf54)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxYearEndDate(DateTime)", traceTagsaa776c3ae3c34d59a568c8d759d7e609, traceId9747a4c49c3e4e4b9e613dfd2e362472, traceTimestampabbd5ab1b5c74b71ace32cbcc43db09e, tracevalue_Members8bd4ba57576546caa2520e0a141aaf54, tracevalue_Values8bd4ba57576546caa2520e0a141aaf54);
                    }

                    throw;
                }
                traceTagsaa776c3ae3c34d59a568c8d759d7e609 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxYearEndDate(DateTime)", traceTagsaa776c3ae3c34d59a568c8d759d7e609, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxYearEndDate(DateTime)", traceTagsaa776c3ae3c34d59a568c8d759d7e609, traceId9747a4c49c3e4e4b9e613dfd2e362472, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Period label is kept as a string and is not tied to the period dates.
        /// </summary>
        public string TaxPeriod {
            get {
                System.Tuple<string, string>[] traceTagsdd02e045c2e648be8e875c6ad7e8e26c = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdc9c4ab7b7ac74e58acf56faab6a551d5 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriod()", traceTagsdd02e045c2e648be8e875c6ad7e8e26c, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_TaxPeriod()", traceTagsdd02e045c2e648be8e875c6ad7e8e26c, null, null);
                    traceIdc9c4ab7b7ac74e58acf56faab6a551d5 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue9b84814d619e4e8f8d57a55bdabfca4a;
                try {
                    traceReturnValue9b84814d619e4e8f8d57a55bdabfca4a = this.field_TaxPeriod;
                }
                catch (System.Exception traceException) {
                    long traceTimestamp503f85cbc5ea46fd90f495280f84858f = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] tracemembers503f85cbc5ea46fd90f495280f84858f = new string[] {
                        "$exception"
                    };

                    object[] traceValues503f85cbc5ea46fd90f495280f84858f = new object[] {
                        traceException
                    };

                    traceTagsdd02e045c2e648be8e875c6ad7e8e26c = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriod()", traceTagsdd02e045c2e648be8e875c6ad7e8e26c, tracemembers503f85cbc5ea46fd90f495280f84858f, traceValues503f85cbc5ea46fd90f495280f84858f)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxPeriod()", traceTagsdd02e045c2e648be8e875c6ad7e8e26c, traceIdc9c4ab7b7ac74e58acf56faab6a551d5, traceTimestamp503f85cbc5ea46fd90f495280f84858f, tracemembers503f85cbc5ea46fd90f495280f84858f, traceValues503f85cbc5ea46fd90f495280f84858f);
                    }

                    throw;
                }
                string[] traceMembersa0381b3ac3fa400394730645457a2899 = new string[] {
                    null
                };

                object[] traceValuesa0381b3ac3fa400394730645457a28991 = new object[] {
                    traceReturnValue9b84814d619e4e8f8d57a55bdabfca4a
                };

                traceTagsdd02e045c2e648be8e875c6ad7e8e26c = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriod()", traceTagsdd02e045c2e648be8e875c6ad7e8e26c, traceMembersa0381b3ac3fa400394730645457a2899, traceValuesa0381b3ac3fa400394730645457a28991)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxPeriod()", traceTagsdd02e045c2e648be8e875c6ad7e8e26c, traceIdc9c4ab7b7ac74e58acf56faab6a551d5, System.Diagnostics.Stopwatch.GetTimestamp(), traceMembersa0381b3ac3fa400394730645457a2899, traceValuesa0381b3ac3fa400394730645457a28991);
                }

                return traceReturnValue9b84814d619e4e8f8d57a55bdabfca4a;
            }
            set {
                string[] tracevalue_Membersc9da6a5d2d06417fb086ee2b3b5f141c = new string[] {
                    "value"
                };

                object[] tracevalue_Valuesc9da6a5d2d06417fb086ee2b3b5f141c = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags1bad06cf2ba14d2987771fcf81f11a4b = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdcde0bbc52c6d40ca8e7690c2845a3830 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriod(String)", traceTags1bad06cf2ba14d2987771fcf81f11a4b, tracevalue_Membersc9da6a5d2d06417fb086ee2b3b5f141c, tracevalue_Valuesc9da6a5d2d06417fb086ee2b3b5f141c)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_TaxPeriod(String)", traceTags1bad06cf2ba14d2987771fcf81f11a4b, tracevalue_Membersc9da6a5d2d06417fb086ee2b3b5f141c, tracevalue_Valuesc9da6a5d2d06417fb086ee2b3b5f141c);
                    traceIdcde0bbc52c6d40ca8e7690c2845a3830 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxPeriod = value;
                }
                catch (System.Exception traceException) {
                    long timestamp85ba4ebff070436c8480d7437b6804fc = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Membersc9da6a5d2d06417fb086ee2b3b5f141c = new string[] {
                        "$exception"
                    };

                    tracevalue_Valuesc9da6a5d2d06417fb086ee2b3b5f141c = new object[] {
                        traceException
                    };

                    traceTags1bad06cf2ba14d2987771fcf81f11a4b = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriod(String)", traceTags1bad06cf2ba14d2987771fcf81f11a4b, tracevalue_Membersc9da6a5d2d06417fb086ee2b3b5f141c, tracevalue_Valuesc9da6a5d2d06417fb086ee2b3b5f141c)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxPeriod(String)", traceTags1bad06cf2ba14d2987771fcf81f11a4b, traceIdcde0bbc52c6d40ca8e7690c2845a3830, timestamp85ba4ebff070436c8480d7437b6804fc, tracevalue_Membersc9da6a5d2d06417fb086ee2b3b5f141c, tracevalue_Valuesc9da6a5d2d06417fb086ee2b3b5f141c);
                    }

                    throw;
                }
                traceTags1bad06cf2ba14d2987771fcf81f11a4b = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriod(String)", traceTags1bad06cf2ba14d2987771fcf81f11a4b, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxPeriod(String)", traceTags1bad06cf2ba14d2987771fcf81f11a4b, traceIdcde0bbc52c6d40ca8e7690c2845a3830, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Start of the tax period. It is not checked to fall inside the tax year.
        /// </summary>
        public System.DateTime TaxPeriodStartDate {
            get {
                System.Tuple<string, string>[] traceTags61d108e0e4964a4f877e7ce1e37f003d = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId18f1d48c1c954f4f87d06773ca4493f2 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriodStartDate()", traceTags61d108e0e4964a4f877e7ce1e37f003d, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_TaxPeriodStartDate()", traceTags61d108e0e4964a4f877e7ce1e37f003d, null, null);
                    traceId18f1d48c1c954f4f87d06773ca4493f2 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValuea552f319de824a149f6b6032b211bb61;
                try {
                    traceReturnValuea552f319de824a149f6b6032b211bb61 = this.field_TaxPeriodStartDate;
                }
                catch (System.Exception traceException) {
                    long traceTimestampdae284865f184033a35963b57c50f111 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] tracemembersdae284865f184033a35963b57c50f111 = new string[] {
                        "$exception"
                    };

                    object[] traceValuesdae284865f184033a35963b57c50f111 = new object[] {
                        traceException
                    };

                    traceTags61d108e0e4964a4f877e7ce1e37f003d = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriodStartDate()", traceTags61d108e0e4964a4f877e7ce1e37f003d, tracemembersdae284865f184033a35963b57c50f111, traceValuesdae284865f184033a35963b57c50f111)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxPeriodStartDate()", traceTags61d108e0e4964a4f877e7ce1e37f003d, traceId18f1d48c1c954f4f87d06773ca4493f2, traceTimestampdae284865f184033a35963b57c50f111, tracemembersdae284865f184033a35963b57c50f111, traceValuesdae284865f184033a35963b57c50f111);
                    }

                    throw;
                }
                string[] tracemembersae92e9bb564445ac9632ec23b39c9f83 = new string[] {
                    null
                };

                object[] tracevalue_Valuesae92e9bb564445ac9632ec23b39c9f83 = new object[] {
                    traceReturnValuea552f319de824a149f6b6032b211bb61
                };

                traceTags61d108e0e4964a4f877e7ce1e37f003d = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriodStartDate()", traceTags61d108e0e4964a4f877e7ce1e37f003d, tracemembersae92e9bb564445ac9632ec23b39c9f83, tracevalue_Valuesae92e9bb564445ac9632ec23b39c9f83)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxPeriodStartDate()", traceTags61d108e0e4964a4f877e7ce1e37f003d, traceId18f1d48c1c954f4f87d06773ca4493f2, System.Diagnostics.Stopwatch.GetTimestamp(), tracemembersae92e9bb564445ac9632ec23b39c9f83, tracevalue_Valuesae92e9bb564445ac9632ec23b39c9f83);
                }

                return traceReturnValuea552f319de824a149f6b6032b211bb61;
            }
            // The value is boxed for tracing before it is stored.
            set {
                string[] tracevalue_Members67a5144f876246668d95af9da9aac18b = new string[] {
                    "value"
                };

                object[] tracevalue_Values67a5144f876246668d95af9da9aac18b = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTagsfc06268acf8040418ed4358ef3b16f27 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId147ff7d990cb46bc9e2b6dd698f18ff8 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriodStartDate(DateTime)", traceTagsfc06268acf8040418ed4358ef3b16f27, tracevalue_Members67a5144f876246668d95af9da9aac18b, tracevalue_Values67a5144f876246668d95af9da9aac18b)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_TaxPeriodStartDate(DateTime)", traceTagsfc06268acf8040418ed4358ef3b16f27, tracevalue_Members67a5144f876246668d95af9da9aac18b, tracevalue_Values67a5144f876246668d95af9da9aac18b);
                    traceId147ff7d990cb46bc9e2b6dd698f18ff8 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxPeriodStartDate = value;
                }
                catch (System.Exception traceException) {
                    long timestamp12e1bc51552d4608b3d6c1fe102a904a = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members67a5144f876246668d95af9da9aac18b = new string[] {
                        "$exception"
                    };

                    tracevalue_Values67a5144f876246668d95af9da9aac18b = new object[] {
                        traceException
                    };

                    traceTagsfc06268acf8040418ed4358ef3b16f27 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriodStartDate(DateTime)", traceTagsfc06268acf8040418ed4358ef3b16f27, tracevalue_Members67a5144f876246668d95af9da9aac18b, tracevalue_Values67a5144f876246668d95af9da9aac18b)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxPeriodStartDate(DateTime)", traceTagsfc06268acf8040418ed4358ef3b16f27, traceId147ff7d990cb46bc9e2b6dd698f18ff8, timestamp12e1bc51552d4608b3d6c1fe102a904a, tracevalue_Members67a5144f876246668d95af9da9aac18b, tracevalue_Values67a5144f876246668d95af9da9aac18b);
                    }

                    throw;
                }
                traceTagsfc06268acf8040418ed4358ef3b16f27 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriodStartDate(DateTime)", traceTagsfc06268acf8040418ed4358ef3b16f27, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxPeriodStartDate(DateTime)", traceTagsfc06268acf8040418ed4358ef3b16f27, traceId147ff7d990cb46bc9e2b6dd698f18ff8, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// End of the tax period. It defaults to DateTime.MinValue until set.
        /// </summary>
        public System.DateTime TaxPeriodEndDate {
            get {
                System.Tuple<string, string>[] traceTags2d44b1edfbc94bdc8e855f8923a04b49 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId603fa858e6cf4b9b9f1a9fa5ec81553c = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriodEndDate()", traceTags2d44b1edfbc94bdc8e855f8923a04b49, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_TaxPeriodEndDate()", traceTags2d44b1edfbc94bdc8e855f8923a04b49, null, null);
                    traceId603fa858e6cf4b9b9f1a9fa5ec81553c = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                System.DateTime traceReturnValue95f781a03b38446483070f5302da52a3;
                try {
                    traceReturnValue95f781a03b38446483070f5302da52a3 = this.field_TaxPeriodEndDate;
                }
                catch (System.Exception traceException) {
                    long timestamp240956ce8802487abfec6b3e591f0965 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] members240956ce8802487abfec6b3e591f0965 = new string[] {
                        "$exception"
                    };

                    object[] traceValues240956ce8802487abfec6b3e591f0965 = new object[] {
                        traceException
                    };

                    traceTags2d44b1edfbc94bdc8e855f8923a04b49 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriodEndDate()", traceTags2d44b1edfbc94bdc8e855f8923a04b49, members240956ce8802487abfec6b3e591f0965, traceValues240956ce8802487abfec6b3e591f0965)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxPeriodEndDate()", traceTags2d44b1edfbc94bdc8e855f8923a04b49, traceId603fa858e6cf4b9b9f1a9fa5ec81553c, timestamp240956ce8802487abfec6b3e591f0965, members240956ce8802487abfec6b3e591f0965, traceValues240956ce8802487abfec6b3e591f0965);
                    }

                    throw;
                }
                string[] traceMembers202f8c953c1c40db9132fa40f9e4bfea = new string[] {
                    null
                };

                object[] traceValues202f8c953c1c40db9132fa40f9e4bfea1 = new object[] {
                    traceReturnValue95f781a03b38446483070f5302da52a3
                };

                traceTags2d44b1edfbc94bdc8e855f8923a04b49 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_TaxPeriodEndDate()", traceTags2d44b1edfbc94bdc8e855f8923a04b49, traceMembers202f8c953c1c40db9132fa40f9e4bfea, traceValues202f8c953c1c40db9132fa40f9e4bfea1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_TaxPeriodEndDate()", traceTags2d44b1edfbc94bdc8e855f8923a04b49, traceId603fa858e6cf4b9b9f1a9fa5ec81553c, System.Diagnostics.Stopwatch.GetTimestamp(), traceMembers202f8c953c1c40db9132fa40f9e4bfea, traceValues202f8c953c1c40db9132fa40f9e4bfea1);
                }

                return traceReturnValue95f781a03b38446483070f5302da52a3;
            }
            // No ordering check against TaxPeriodStartDate is made.
            set {
                string[] tracevalue_Members855a759de03d419bae5f459a82a596cf = new string[] {
                    "value"
                };

                object[] tracevalue_Values855a759de03d419bae5f459a82a596cf = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags171a933db6534d77b74071c09600d0f4 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId19824c2ffce341d2a578ecc396652259 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriodEndDate(DateTime)", traceTags171a933db6534d77b74071c09600d0f4, tracevalue_Members855a759de03d419bae5f459a82a596cf, tracevalue_Values855a759de03d419bae5f459a82a596cf)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_TaxPeriodEndDate(DateTime)", traceTags171a933db6534d77b74071c09600d0f4, tracevalue_Members855a759de03d419bae5f459a82a596cf, tracevalue_Values855a759de03d419bae5f459a82a596cf);
                    traceId19824c2ffce341d2a578ecc396652259 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_TaxPeriodEndDate = value;
                }
                catch (System.Exception traceException) {
                    long tracetimestampa77f517a2f104cce93e4afa2ea707c07 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members855a759de03d419bae5f459a82a596cf = new string[] {
                        "$exception"
                    };

                    tracevalue_Values855a759de03d419bae5f459a82a596cf = new object[] {
                        traceException
                    };

                    traceTags171a933db6534d77b74071c09600d0f4 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriodEndDate(DateTime)", traceTags171a933db6534d77b74071c09600d0f4, tracevalue_Members855a759de03d419bae5f459a82a596cf, tracevalue_Values855a759de03d419bae5f459a82a596cf)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxPeriodEndDate(DateTime)", traceTags171a933db6534d77b74071c09600d0f4, traceId19824c2ffce341d2a578ecc396652259, tracetimestampa77f517a2f104cce93e4afa2ea707c07, tracevalue_Members855a759de03d419bae5f459a82a596cf, tracevalue_Values855a759de03d419bae5f459a82a596cf);
                    }

                    throw;
                }
                traceTags171a933db6534d77b74071c09600d0f4 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_TaxPeriodEndDate(DateTime)", traceTags171a933db6534d77b74071c09600d0f4, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_TaxPeriodEndDate(DateTime)", traceTags171a933db6534d77b74071c09600d0f4, traceId19824c2ffce341d2a578ecc396652259, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Header id defaults to zero. Zero and negative values are stored as given.
        /// </summary>
        public int CalculationHeaderId {
            get {
                System.Tuple<string, string>[] traceTags9cc73f739c1e4d59b99892398d59865c = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId1b2ce67a1ad64fb7aeed75e058274482 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationHeaderId()", traceTags9cc73f739c1e4d59b99892398d59865c, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_CalculationHeaderId()", traceTags9cc73f739c1e4d59b99892398d59865c, null, null);
                    traceId1b2ce67a1ad64fb7aeed75e058274482 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                int traceReturnValuef8bf4d63662340b8a2a04b109a39498b;
                try {
                    traceReturnValuef8bf4d63662340b8a2a04b109a39498b = this.field_CalculationHeaderId;
                }
                catch (System.Exception traceException) {
                    long traceTimestamp095b23ce99f5414f99f04b68e27e3d54 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] tracemembers095b23ce99f5414f99f04b68e27e3d54 = new string[] {
                        "$exception"
                    };

                    object[] tracevalue_Values095b23ce99f5414f99f04b68e27e3d54 = new object[] {
                        traceException
                    };

                    traceTags9cc73f739c1e4d59b99892398d59865c = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationHeaderId()", traceTags9cc73f739c1e4d59b99892398d59865c, tracemembers095b23ce99f5414f99f04b68e27e3d54, tracevalue_Values095b23ce99f5414f99f04b68e27e3d54)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationHeaderId()", traceTags9cc73f739c1e4d59b99892398d59865c, traceId1b2ce67a1ad64fb7aeed75e058274482, traceTimestamp095b23ce99f5414f99f04b68e27e3d54, tracemembers095b23ce99f5414f99f04b68e27e3d54, tracevalue_Values095b23ce99f5414f99f04b68e27e3d54);
                    }

                    throw;
                }
                string[] tracemembers055d52993a3a4c7f85bfde471bf20165 = new string[] {
                    null
                };

                object[] traceValues055d52993a3a4c7f85bfde471bf201651 = new object[] {
                    traceReturnValuef8bf4d63662340b8a2a04b109a39498b
                };

                traceTags9cc73f739c1e4d59b99892398d59865c = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationHeaderId()", traceTags9cc73f739c1e4d59b99892398d59865c, tracemembers055d52993a3a4c7f85bfde471bf20165, traceValues055d52993a3a4c7f85bfde471bf201651)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationHeaderId()", traceTags9cc73f739c1e4d59b99892398d59865c, traceId1b2ce67a1ad64fb7aeed75e058274482, System.Diagnostics.Stopwatch.GetTimestamp(), tracemembers055d52993a3a4c7f85bfde471bf20165, traceValues055d52993a3a4c7f85bfde471bf201651);
                }

                return traceReturnValuef8bf4d63662340b8a2a04b109a39498b;
            }
            // The int is boxed into the value array for the enter trace.
            set {
                string[] tracevalue_Membersc6b5977c8c834ab98fd209db2111193f = new string[] {
                    "value"
                };

                object[] tracevalue_Valuesc6b5977c8c834ab98fd209db2111193f = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags718b7369f84145c990aec42f7e48eaf3 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIddbc2adaa61024cc780d81dc740c858df = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationHeaderId(Int32)", traceTags718b7369f84145c990aec42f7e48eaf3, tracevalue_Membersc6b5977c8c834ab98fd209db2111193f, tracevalue_Valuesc6b5977c8c834ab98fd209db2111193f)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_CalculationHeaderId(Int32)", traceTags718b7369f84145c990aec42f7e48eaf3, tracevalue_Membersc6b5977c8c834ab98fd209db2111193f, tracevalue_Valuesc6b5977c8c834ab98fd209db2111193f);
                    traceIddbc2adaa61024cc780d81dc740c858df = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationHeaderId = value;
                }
                catch (System.Exception traceException) {
                    long timestamp6b4592329f304b42b17ab7a839becfc8 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Membersc6b5977c8c834ab98fd209db2111193f = new string[] {
                        "$exception"
                    };

                    tracevalue_Valuesc6b5977c8c834ab98fd209db2111193f = new object[] {
                        traceException
                    };

                    traceTags718b7369f84145c990aec42f7e48eaf3 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationHeaderId(Int32)", traceTags718b7369f84145c990aec42f7e48eaf3, tracevalue_Membersc6b5977c8c834ab98fd209db2111193f, tracevalue_Valuesc6b5977c8c834ab98fd209db2111193f)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationHeaderId(Int32)", traceTags718b7369f84145c990aec42f7e48eaf3, traceIddbc2adaa61024cc780d81dc740c858df, timestamp6b4592329f304b42b17ab7a839becfc8, tracevalue_Membersc6b5977c8c834ab98fd209db2111193f, tracevalue_Valuesc6b5977c8c834ab98fd209db2111193f);
                    }

                    throw;
                }
                traceTags718b7369f84145c990aec42f7e48eaf3 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationHeaderId(Int32)", traceTags718b7369f84145c990aec42f7e48eaf3, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationHeaderId(Int32)", traceTags718b7369f84145c990aec42f7e48eaf3, traceIddbc2adaa61024cc780d81dc740c858df, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Type code is stored as given. Case and length are not checked.
        /// </summary>
        public string CalculationTypeCode {
            get {
                System.Tuple<string, string>[] traceTags6d4ea7e972834528b925792f68df7049 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdf5b6bc23f57941ce9c66a7d4f1c375c0 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationTypeCode()", traceTags6d4ea7e972834528b925792f68df7049, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_CalculationTypeCode()", traceTags6d4ea7e972834528b925792f68df7049, null, null);
                    traceIdf5b6bc23f57941ce9c66a7d4f1c375c0 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue96c11fa735a948379d572950898b70a9;
                try {
                    traceReturnValue96c11fa735a948379d572950898b70a9 = this.field_CalculationTypeCode;
                }
                catch (System.Exception traceException) {
                    long tracetimestamp50ee666993fc403f9c364960e5492d4c = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] tracemembers50ee666993fc403f9c364960e5492d4c = new string[] {
                        "$exception"
                    };

                    object[] traceValues50ee666993fc403f9c364960e5492d4c = new object[] {
                        traceException
                    };

                    traceTags6d4ea7e972834528b925792f68df7049 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationTypeCode()", traceTags6d4ea7e972834528b925792f68df7049, tracemembers50ee666993fc403f9c364960e5492d4c, traceValues50ee666993fc403f9c364960e5492d4c)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationTypeCode()", traceTags6d4ea7e972834528b925792f68df7049, traceIdf5b6bc23f57941ce9c66a7d4f1c375c0, tracetimestamp50ee666993fc403f9c364960e5492d4c, tracemembers50ee666993fc403f9c364960e5492d4c, traceValues50ee666993fc403f9c364960e5492d4c);
                    }

                    throw;
                }
                string[] traceMembers50068b7c1b9148a4819473800a26bb5b = new string[] {
                    null
                };

                object[] traceValues50068b7c1b9148a4819473800a26bb5b1 = new object[] {
                    traceReturnValue96c11fa735a948379d572950898b70a9
                };

                traceTags6d4ea7e972834528b925792f68df7049 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationTypeCode()", traceTags6d4ea7e972834528b925792f68df7049, traceMembers50068b7c1b9148a4819473800a26bb5b, traceValues50068b7c1b9148a4819473800a26bb5b1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationTypeCode()", traceTags6d4ea7e972834528b925792f68df7049, traceIdf5b6bc23f57941ce9c66a7d4f1c375c0, System.Diagnostics.Stopwatch.GetTimestamp(), traceMembers50068b7c1b9148a4819473800a26bb5b, traceValues50068b7c1b9148a4819473800a26bb5b1);
                }

                return traceReturnValue96c11fa735a948379d572950898b70a9;
            }
            set {
                string[] tracevalue_Members6e9f0fed7a5d4d0e8cdded8c4e1cb278 = new string[] {
                    "value"
                };

                object[] tracevalue_Values6e9f0fed7a5d4d0e8cdded8c4e1cb278 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags50b367c439d841cd828113ac02fbd169 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId4b6030e7f4e04ca484d51b0cc6a35882 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationTypeCode(String)", traceTags50b367c439d841cd828113ac02fbd169, tracevalue_Members6e9f0fed7a5d4d0e8cdded8c4e1cb278, tracevalue_Values6e9f0fed7a5d4d0e8cdded8c4e1cb278)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_CalculationTypeCode(String)", traceTags50b367c439d841cd828113ac02fbd169, tracevalue_Members6e9f0fed7a5d4d0e8cdded8c4e1cb278, tracevalue_Values6e9f0fed7a5d4d0e8cdded8c4e1cb278);
                    traceId4b6030e7f4e04ca484d51b0cc6a35882 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationTypeCode = value;
                }
                catch (System.Exception traceException) {
                    long timestampdb4aad34875c43b6af25ef9787f81899 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members6e9f0fed7a5d4d0e8cdded8c4e1cb278 = new string[] {
                        "$exception"
                    };

                    tracevalue_Values6e9f0fed7a5d4d0e8cdded8c4e1cb278 = new object[] {
                        traceException
                    };

                    traceTags50b367c439d841cd828113ac02fbd169 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationTypeCode(String)", traceTags50b367c439d841cd828113ac02fbd169, tracevalue_Members6e9f0fed7a5d4d0e8cdded8c4e1cb278, tracevalue_Values6e9f0fed7a5d4d0e8cdded8c4e1cb278)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationTypeCode(String)", traceTags50b367c439d841cd828113ac02fbd169, traceId4b6030e7f4e04ca484d51b0cc6a35882, timestampdb4aad34875c43b6af25ef9787f81899, tracevalue_Members6e9f0fed7a5d4d0e8cdded8c4e1cb278, tracevalue_Values6e9f0fed7a5d4d0e8cdded8c4e1cb278);
                    }

                    throw;
                }
                traceTags50b367c439d841cd828113ac02fbd169 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationTypeCode(String)", traceTags50b367c439d841cd828113ac02fbd169, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationTypeCode(String)", traceTags50b367c439d841cd828113ac02fbd169, traceId4b6030e7f4e04ca484d51b0cc6a35882, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Description is free text, and null is allowed.
        /// </summary>
        public string CalculationTypeDescription {
            get {
                System.Tuple<string, string>[] traceTags4b77f31c10b848aabbd5e7a83a19bd7d = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdc51a67aa62174844bbdb1a3b33f7e982 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationTypeDescription()", traceTags4b77f31c10b848aabbd5e7a83a19bd7d, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_CalculationTypeDescription()", traceTags4b77f31c10b848aabbd5e7a83a19bd7d, null, null);
                    traceIdc51a67aa62174844bbdb1a3b33f7e982 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValuea9c26ffc1f454308a5091d4c2a052f1c;
                try {
                    traceReturnValuea9c26ffc1f454308a5091d4c2a052f1c = this.field_CalculationTypeDescription;
                }
                catch (System.Exception traceException) {
                    long traceTimestampc159f62b909f47dcbb4bdf0776e4e162 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] traceMembersc159f62b909f47dcbb4bdf0776e4e162 = new string[] {
                        "$exception"
                    };

                    object[] traceValuesc159f62b909f47dcbb4bdf0776e4e162 = new object[] {
                        traceException
                    };

                    traceTags4b77f31c10b848aabbd5e7a83a19bd7d = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationTypeDescription()", traceTags4b77f31c10b848aabbd5e7a83a19bd7d, traceMembersc159f62b909f47dcbb4bdf0776e4e162, traceValuesc159f62b909f47dcbb4bdf0776e4e162)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationTypeDescription()", traceTags4b77f31c10b848aabbd5e7a83a19bd7d, traceIdc51a67aa62174844bbdb1a3b33f7e982, traceTimestampc159f62b909f47dcbb4bdf0776e4e162, traceMembersc159f62b909f47dcbb4bdf0776e4e162, traceValuesc159f62b909f47dcbb4bdf0776e4e162);
                    }

                    throw;
                }
                string[] tracea79296f715c74c2e9845dfd0a3c6cd9d = new string[] {
                    null
                };

                object[] tracea79296f715c74c2e9845dfd0a3c6cd9d1 = new object[] {
                    traceReturnValuea9c26ffc1f454308a5091d4c2a052f1c
                };

                traceTags4b77f31c10b848aabbd5e7a83a19bd7d = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationTypeDescription()", traceTags4b77f31c10b848aabbd5e7a83a19bd7d, tracea79296f715c74c2e9845dfd0a3c6cd9d, tracea79296f715c74c2e9845dfd0a3c6cd9d1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationTypeDescription()", traceTags4b77f31c10b848aabbd5e7a83a19bd7d, traceIdc51a67aa62174844bbdb1a3b33f7e982, System.Diagnostics.Stopwatch.GetTimestamp(), tracea79296f715c74c2e9845dfd0a3c6cd9d, tracea79296f715c74c2e9845dfd0a3c6cd9d1);
                }

                return traceReturnValuea9c26ffc1f454308a5091d4c2a052f1c;
            }
            set {
                string[] tracevalue_Members10a737f2571b4ca7a458a59fccb4a9c0 = new string[] {
                    "value"
                };

                object[] tracevalue_Values10a737f2571b4ca7a458a59fccb4a9c0 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId4e47cf5a7bdd4c249a91738916903bb5 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationTypeDescription(String)", traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf, tracevalue_Members10a737f2571b4ca7a458a59fccb4a9c0, tracevalue_Values10a737f2571b4ca7a458a59fccb4a9c0)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_CalculationTypeDescription(String)", traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf, tracevalue_Members10a737f2571b4ca7a458a59fccb4a9c0, tracevalue_Values10a737f2571b4ca7a458a59fccb4a9c0);
                    traceId4e47cf5a7bdd4c249a91738916903bb5 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationTypeDescription = value;
                }
                catch (System.Exception traceException) {
                    long timestamp810bf1a5c85243069914548b9b509e46 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members10a737f2571b4ca7a458a59fccb4a9c0 = new string[] {
                        "$exception"
                    };

                    tracevalue_Values10a737f2571b4ca7a458a59fccb4a9c0 = new object[] {
                        traceException
                    };

                    traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationTypeDescription(String)", traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf, tracevalue_Members10a737f2571b4ca7a458a59fccb4a9c0, tracevalue_Values10a737f2571b4ca7a458a59fccb4a9c0)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationTypeDescription(String)", traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf, traceId4e47cf5a7bdd4c249a91738916903bb5, timestamp810bf1a5c85243069914548b9b509e46, tracevalue_Members10a737f2571b4ca7a458a59fccb4a9c0, tracevalue_Values10a737f2571b4ca7a458a59fccb4a9c0);
                    }

                    throw;
                }
                traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationTypeDescription(String)", traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationTypeDescription(String)", traceTagsf70860ad95dc457ba7f3fd7d31a7f8bf, traceId4e47cf5a7bdd4c249a91738916903bb5, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// State name is stored as a string. No set of allowed states is enforced here.
        /// </summary>
        public string CalculationStateName {
            get {
                System.Tuple<string, string>[] traceTags1103b0422e0147ac974228c68de82c08 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdd092a09bfa1e42ad89586f50272e9c8f = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationStateName()", traceTags1103b0422e0147ac974228c68de82c08, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_CalculationStateName()", traceTags1103b0422e0147ac974228c68de82c08, null, null);
                    traceIdd092a09bfa1e42ad89586f50272e9c8f = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string traceReturnValue0dc9ef46ab2349409c070ed2f812a534;
                try {
                    traceReturnValue0dc9ef46ab2349409c070ed2f812a534 = this.field_CalculationStateName;
                }
                catch (System.Exception traceException) {
                    long timestampbf96588c1a37413b996f81a1a3105e5c = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] membersbf96588c1a37413b996f81a1a3105e5c = new string[] {
                        "$exception"
                    };

                    object[] traceValuesbf96588c1a37413b996f81a1a3105e5c = new object[] {
                        traceException
                    };

                    traceTags1103b0422e0147ac974228c68de82c08 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationStateName()", traceTags1103b0422e0147ac974228c68de82c08, membersbf96588c1a37413b996f81a1a3105e5c, traceValuesbf96588c1a37413b996f81a1a3105e5c)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationStateName()", traceTags1103b0422e0147ac974228c68de82c08, traceIdd092a09bfa1e42ad89586f50272e9c8f, timestampbf96588c1a37413b996f81a1a3105e5c, membersbf96588c1a37413b996f81a1a3105e5c, traceValuesbf96588c1a37413b996f81a1a3105e5c);
                    }

                    throw;
                }
                string[] traceMembersd85dfbcf1f6847249d419be4240c4f12 = new string[] {
                    null
                };

                object[] traceValuesd85dfbcf1f6847249d419be4240c4f121 = new object[] {
                    traceReturnValue0dc9ef46ab2349409c070ed2f812a534
                };

                traceTags1103b0422e0147ac974228c68de82c08 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_CalculationStateName()", traceTags1103b0422e0147ac974228c68de82c08, traceMembersd85dfbcf1f6847249d419be4240c4f12, traceValuesd85dfbcf1f6847249d419be4240c4f121)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_CalculationStateName()", traceTags1103b0422e0147ac974228c68de82c08, traceIdd092a09bfa1e42ad89586f50272e9c8f, System.Diagnostics.Stopwatch.GetTimestamp(), traceMembersd85dfbcf1f6847249d419be4240c4f12, traceValuesd85dfbcf1f6847249d419be4240c4f121);
                }

                return traceReturnValue0dc9ef46ab2349409c070ed2f812a534;
            }
            set {
                string[] tracevalue_Membersd125601cbbc2411fa72ef0e08ec9a776 = new string[] {
                    "value"
                };

                object[] tracevalue_Valuesd125601cbbc2411fa72ef0e08ec9a776 = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdb3f4a1552bb9488dbd428c9c7f8c993a = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationStateName(String)", traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4, tracevalue_Membersd125601cbbc2411fa72ef0e08ec9a776, tracevalue_Valuesd125601cbbc2411fa72ef0e08ec9a776)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_CalculationStateName(String)", traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4, tracevalue_Membersd125601cbbc2411fa72ef0e08ec9a776, tracevalue_Valuesd125601cbbc2411fa72ef0e08ec9a776);
                    traceIdb3f4a1552bb9488dbd428c9c7f8c993a = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_CalculationStateName = value;
                }
                catch (System.Exception traceException) {
                    long tracetimestamp2bd0b0c9ba9a4448b57fca025db639c3 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Membersd125601cbbc2411fa72ef0e08ec9a776 = new string[] {
                        "$exception"
                    };

                    tracevalue_Valuesd125601cbbc2411fa72ef0e08ec9a776 = new object[] {
                        traceException
                    };

                    traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationStateName(String)", traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4, tracevalue_Membersd125601cbbc2411fa72ef0e08ec9a776, tracevalue_Valuesd125601cbbc2411fa72ef0e08ec9a776)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationStateName(String)", traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4, traceIdb3f4a1552bb9488dbd428c9c7f8c993a, tracetimestamp2bd0b0c9ba9a4448b57fca025db639c3, tracevalue_Membersd125601cbbc2411fa72ef0e08ec9a776, tracevalue_Valuesd125601cbbc2411fa72ef0e08ec9a776);
                    }

                    throw;
                }
                traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_CalculationStateName(String)", traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_CalculationStateName(String)", traceTags717eb4a15e774a6fa4ef8c2d4f65f3f4, traceIdb3f4a1552bb9488dbd428c9c7f8c993a, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// User id defaults to zero until set.
        /// </summary>
        public int UserID {
            get {
                System.Tuple<string, string>[] traceTagsc3a24242355540e38563061aea44ff36 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceIdbbdba0fbd98e43b78b98c94b8f0ab90d = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_UserID()", traceTagsc3a24242355540e38563061aea44ff36, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("get_UserID()", traceTagsc3a24242355540e38563061aea44ff36, null, null);
                    traceIdbbdba0fbd98e43b78b98c94b8f0ab90d = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                int traceReturnValue8624f6ac89504346b411e10591821cb3;
                try {
                    traceReturnValue8624f6ac89504346b411e10591821cb3 = this.field_UserID;
                }
                catch (System.Exception traceException) {
                    long traceTimestamp31d829bbc58a43b4a0d62ac780fd7d96 = System.Diagnostics.Stopwatch.GetTimestamp();
                    string[] tracemembers31d829bbc58a43b4a0d62ac780fd7d96 = new string[] {
                        "$exception"
                    };

                    object[] tracevalue_Values31d829bbc58a43b4a0d62ac780fd7d96 = new object[] {
                        traceException
                    };

                    traceTagsc3a24242355540e38563061aea44ff36 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_UserID()", traceTagsc3a24242355540e38563061aea44ff36, tracemembers31d829bbc58a43b4a0d62ac780fd7d96, tracevalue_Values31d829bbc58a43b4a0d62ac780fd7d96)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_UserID()", traceTagsc3a24242355540e38563061aea44ff36, traceIdbbdba0fbd98e43b78b98c94b8f0ab90d, traceTimestamp31d829bbc58a43b4a0d62ac780fd7d96, tracemembers31d829bbc58a43b4a0d62ac780fd7d96, tracevalue_Values31d829bbc58a43b4a0d62ac780fd7d96);
                    }

                    throw;
                }
                string[] tracemembers8ff4622ff5864c38a65af80b707b212d = new string[] {
                    null
                };

                object[] traceValues8ff4622ff5864c38a65af80b707b212d1 = new object[] {
                    traceReturnValue8624f6ac89504346b411e10591821cb3
                };

                traceTagsc3a24242355540e38563061aea44ff36 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("get_UserID()", traceTagsc3a24242355540e38563061aea44ff36, tracemembers8ff4622ff5864c38a65af80b707b212d, traceValues8ff4622ff5864c38a65af80b707b212d1)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("get_UserID()", traceTagsc3a24242355540e38563061aea44ff36, traceIdbbdba0fbd98e43b78b98c94b8f0ab90d, System.Diagnostics.Stopwatch.GetTimestamp(), tracemembers8ff4622ff5864c38a65af80b707b212d, traceValues8ff4622ff5864c38a65af80b707b212d1);
                }

                return traceReturnValue8624f6ac89504346b411e10591821cb3;
            }
            // Any int is accepted, and the value is traced on entry like every other setter.
            set {
                string[] tracevalue_Members6632cd995e5f4046bab478778dd4c75f = new string[] {
                    "value"
                };

                object[] tracevalue_Values6632cd995e5f4046bab478778dd4c75f = new object[] {
                    value
                };

                System.Tuple<string, string>[] traceTags7e708402e51b4d75a08189fd0d1b3e58 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                long traceId54ab3b883d414a35a3b128834c8a2ee7 = default(long);
                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_UserID(Int32)", traceTags7e708402e51b4d75a08189fd0d1b3e58, tracevalue_Members6632cd995e5f4046bab478778dd4c75f, tracevalue_Values6632cd995e5f4046bab478778dd4c75f)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceEnter("set_UserID(Int32)", traceTags7e708402e51b4d75a08189fd0d1b3e58, tracevalue_Members6632cd995e5f4046bab478778dd4c75f, tracevalue_Values6632cd995e5f4046bab478778dd4c75f);
                    traceId54ab3b883d414a35a3b128834c8a2ee7 = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    this.field_UserID = value;
                }
                catch (System.Exception traceException) {
                    long tracetimestampb758b4b960e247bf8f31e4d262fefb25 = System.Diagnostics.Stopwatch.GetTimestamp();
                    tracevalue_Members6632cd995e5f4046bab478778dd4c75f = new string[] {
                        "$exception"
                    };

                    tracevalue_Values6632cd995e5f4046bab478778dd4c75f = new object[] {
                        traceException
                    };

                    traceTags7e708402e51b4d75a08189fd0d1b3e58 = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "4")
                    };

                    if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_UserID(Int32)", traceTags7e708402e51b4d75a08189fd0d1b3e58, tracevalue_Members6632cd995e5f4046bab478778dd4c75f, tracevalue_Values6632cd995e5f4046bab478778dd4c75f)) {
                        traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_UserID(Int32)", traceTags7e708402e51b4d75a08189fd0d1b3e58, traceId54ab3b883d414a35a3b128834c8a2ee7, tracetimestampb758b4b960e247bf8f31e4d262fefb25, tracevalue_Members6632cd995e5f4046bab478778dd4c75f, tracevalue_Values6632cd995e5f4046bab478778dd4c75f);
                    }

                    throw;
                }
                traceTags7e708402e51b4d75a08189fd0d1b3e58 = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "4")
                };

                if (traceSourceBec996bde9234fbdb0d94d76ef54f30e.ShouldTrace("set_UserID(Int32)", traceTags7e708402e51b4d75a08189fd0d1b3e58, null, null)) {
                    traceSourceBec996bde9234fbdb0d94d76ef54f30e.TraceLeave("set_UserID(Int32)", traceTags7e708402e51b4d75a08189fd0d1b3e58, traceId54ab3b883d414a35a3b128834c8a2ee7, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
    }
}
