/*
 * Holds per-request header values (instance, machine, session, database version, user, token,
 * authentication provider, flag and two keys) as get/set properties backed by private fields. No
 * accessor validates or transforms its value. Every constructor and accessor wraps its one read or
 * assignment in the same tracing frame: ask the shared static logger whether to trace, call
 * TraceEnter and take a Stopwatch timestamp, do the work inside a try, then call TraceLeave with
 * both timestamps on success or on exception. The full constructor fills five properties through
 * their setters, so those assignments are traced as well. Token and both keys reach the logger
 * only as a fixed mask.
 */
using System;
using System.Diagnostics;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    /// <summary>
    /// Mutable holder with no validation, so null strings, any decimal and any enum value are
    /// stored as given. All instances share the static logger declared at the end, and its
    /// initializer runs before any constructor body of this type.
    /// </summary>
    public class RenveFenRequestHeaders
    {
        /// <summary>
        /// Sets five values through the property setters rather than the fields. With tracing
        /// enabled, one construction emits the constructor's enter/leave pair plus an enter/leave
        /// pair for each setter. sessionId becomes the string "0" when omitted. Token, UserId,
        /// AuthenticationProviderFlag and both keys keep their defaults: null, 0, the enum's zero
        /// value and null.
        /// </summary>
        public RenveFenRequestHeaders(string instanceID, string machineName, decimal dBVersion, AuthenticationProviders authenticationProvider, string sessionId = "0")
        {
            // startTicks stays 0 unless the entry check decides to trace. TraceLeave receives
            // whatever it holds, so a leave record written without a matching enter gets 0 as its
            // start.
            long startTicks = 0;
            {
                //--> SCOPE.ON
                if (logger.ShouldTrace(".ctor(String, String, Decimal, AuthenticationProviders, String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, new string[] { "instanceID", "machineName", "dBVersion", "authenticationProvider", "sessionId" }, new object[] { instanceID, machineName, dBVersion, authenticationProvider, sessionId }))
                {
                    // Parameter names and values travel as two parallel arrays in the same order.
                    // A new parameter must go at the same position in both arrays, and in the
                    // matching ShouldTrace call just above.
                    logger.TraceEnter(".ctor(String, String, Decimal, AuthenticationProviders, String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, new string[] { "instanceID", "machineName", "dBVersion", "authenticationProvider", "sessionId" }, new object[] { instanceID, machineName, dBVersion, authenticationProvider, sessionId });
                    // The timestamp is taken after TraceEnter returns, so time spent writing the
                    // enter record is not part of the measured span.
                    startTicks = Stopwatch.GetTimestamp();
                }
            };
            // The try covers only the assignments. If any setter throws, the catch records the
            // exception and rethrows, construction fails and no instance reaches the caller.
            try
            {
                {
                    {
                        // Assignment order is InstanceID, MachineName, DBVersion, SessionId,
                        // AuthenticationProvider. It differs from the parameter order only in
                        // putting SessionId before AuthenticationProvider, and that affects only
                        // the order of the setter trace records.
                        InstanceID = instanceID;
                    }
                    {
                        MachineName = machineName;
                    }
                    {
                        DBVersion = dBVersion;
                    }
                    {
                        // When the caller omits sessionId this stores "0", a non-null string.
                        // SessionId is therefore null after this constructor only if null is
                        // passed explicitly.
                        SessionId = sessionId;
                    }
                    {
                        AuthenticationProvider = authenticationProvider;
                    }
                };
            }
            catch (Exception exception)
            {
                // On failure the leave record carries the exception under the name "$exception"
                // instead of a result. ShouldTrace is asked again with these arguments, so it may
                // decide differently than it did at entry.
                if (logger.ShouldTrace(".ctor(String, String, Decimal, AuthenticationProviders, String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, new string[] { "$exception" }, new object[] { exception }))
                    logger.TraceLeave(".ctor(String, String, Decimal, AuthenticationProviders, String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                // A bare throw rethrows the same exception with its original stack trace. The
                // catch adds a trace record and never swallows the error.
                throw;
            }
            //===>SCOPE.EXITING
            if (logger.ShouldTrace(".ctor(String, String, Decimal, AuthenticationProviders, String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, null, null))
                logger.TraceLeave(".ctor(String, String, Decimal, AuthenticationProviders, String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Leaves every field at its default: strings null, DBVersion and UserId 0, both enums at
        /// underlying value 0. SessionId is null here, unlike the "0" the other constructor
        /// supplies. Values are filled afterwards through the traced setters.
        /// </summary>
        public RenveFenRequestHeaders()
        {
            // Same frame as the full constructor, with no arguments to record.
            long startTicks = 0;
            {
                //--> SCOPE.ON
                if (logger.ShouldTrace(".ctor()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, null, null))
                {
                    // Constructor records are tagged traceLevel "5" and every accessor record "4".
                    // Each tag string is repeated in every call of its member, so a change must be
                    // made in all of them.
                    logger.TraceEnter(".ctor()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
            };
            try
            {
                {
                }
            }
            catch (Exception exception)
            {
                // The exception path mirrors the full constructor: record under "$exception", then
                // rethrow.
                if (logger.ShouldTrace(".ctor()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, new string[] { "$exception" }, new object[] { exception }))
                    logger.TraceLeave(".ctor()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                throw;
            }
            //===>SCOPE.EXITING
            if (logger.ShouldTrace(".ctor()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, null, null))
                logger.TraceLeave(".ctor()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "5") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Backed by m_InstanceID. The getter returns and traces the stored value unchanged, null
        /// included.
        /// </summary>
        public string InstanceID
        {
            get
            {
                // Getter frame used by every property: enter check, timestamp, read into result,
                // then a leave record that carries result under a null name, in the slot where the
                // exception path puts "$exception".
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_InstanceID()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_InstanceID()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                // result is declared before the try so it stays in scope for the leave record and
                // the return. Definite assignment holds because the catch always rethrows.
                string result;
                try
                {
                    result = m_InstanceID;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_InstanceID()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_InstanceID()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_InstanceID()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_InstanceID()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                // The returned value is the same local that was traced. Trace and caller therefore
                // see a single read of the field, even if another thread sets it in between.
                return result;
            }
            // Setter frame: the incoming value is recorded under the name "value" on entry. The
            // leave record passes null names and values because a setter returns nothing.
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_InstanceID(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        // TraceEnter receives exactly the arguments the ShouldTrace check above
                        // was given, including the new value.
                        logger.TraceEnter("set_InstanceID(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Plain field store with no check. Null or an empty string is kept as
                            // given and read back unchanged by the getter.
                            m_InstanceID = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    // Records the exception against this setter's own member name before
                    // rethrowing, so a failure is attributed to set_InstanceID rather than to a
                    // caller.
                    if (logger.ShouldTrace("set_InstanceID(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_InstanceID(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_InstanceID(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_InstanceID(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Session identifier kept as a string. The full constructor stores "0" when none is given;
        /// the parameterless constructor leaves it null.
        /// </summary>
        public string SessionId
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_SessionId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_SessionId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        // GetTimestamp returns Stopwatch ticks, not DateTime ticks. Converting a
                        // difference to time needs Stopwatch.Frequency: a difference of 20,000 at
                        // a frequency of 10,000,000 is 2 ms.
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                string result;
                try
                {
                    result = m_SessionId;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_SessionId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_SessionId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_SessionId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_SessionId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                // A null session reads back as null here. Nothing substitutes the constructor's
                // "0".
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_SessionId(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        logger.TraceEnter("set_SessionId(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Replaces the session identifier with no format or range check, so a
                            // value set here overrides the constructor's default.
                            m_SessionId = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_SessionId(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_SessionId(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_SessionId(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_SessionId(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Backed by m_MachineName. The full constructor sets it once, and nothing stops later
        /// reassignment through this setter.
        /// </summary>
        public string MachineName
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_MachineName()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_MachineName()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                string result;
                try
                {
                    // Reads the field as it stands at this moment. No copy or normalisation is
                    // made.
                    result = m_MachineName;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_MachineName()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_MachineName()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_MachineName()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_MachineName()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_MachineName(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        logger.TraceEnter("set_MachineName(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Any string, including null, replaces the previous machine name.
                            m_MachineName = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_MachineName(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_MachineName(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_MachineName(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_MachineName(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Stored as decimal, so a value such as 12.5 is kept exactly as given. Both accessors box
        /// it into the object array when traced.
        /// </summary>
        public decimal DBVersion
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_DBVersion()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_DBVersion()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                // Unlike the string properties, this result is never null. DBVersion reads 0 when
                // no constructor argument or setter call supplied a value.
                decimal result;
                try
                {
                    result = m_DBVersion;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_DBVersion()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_DBVersion()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_DBVersion()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_DBVersion()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_DBVersion(Decimal)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        logger.TraceEnter("set_DBVersion(Decimal)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Any decimal is accepted, zero and negative values included.
                            m_DBVersion = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_DBVersion(Decimal)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_DBVersion(Decimal)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_DBVersion(Decimal)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_DBVersion(Decimal)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Read and written like the other string properties, but its getter's leave record and its
        /// setter's enter record pass MaskedValue in place of the real string. Traces show "***"
        /// whatever the token holds, null included.
        /// </summary>
        public string Token
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_Token()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_Token()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                string result;
                try
                {
                    // The real token is read here. Only the leave record further down swaps in the
                    // mask.
                    result = m_Token;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_Token()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_Token()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_Token()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { MaskedValue }))
                    logger.TraceLeave("get_Token()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { MaskedValue });
                // The caller still receives the real token. Masking applies only to the arguments
                // handed to the logger.
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_Token(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { MaskedValue }))
                    {
                        // The incoming token is replaced by the mask in both the ShouldTrace check
                        // and TraceEnter, so neither call receives the value.
                        logger.TraceEnter("set_Token(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { MaskedValue });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // The real value is stored unchanged.
                            m_Token = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_Token(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_Token(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_Token(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_Token(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Neither constructor sets UserId, so it reads 0 until a setter call supplies an id. A
        /// default 0 cannot be told apart from an explicitly set 0.
        /// </summary>
        public int UserId
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_UserId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_UserId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                int result;
                try
                {
                    // A value-type read. The int is boxed when placed in the trace array.
                    result = m_UserId;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_UserId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_UserId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_UserId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_UserId()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_UserId(Int32)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        // The new id is recorded unmasked, unlike Token and the keys.
                        logger.TraceEnter("set_UserId(Int32)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Any int is accepted, negative values and 0 included.
                            m_UserId = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_UserId(Int32)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_UserId(Int32)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_UserId(Int32)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_UserId(Int32)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Holds one AuthenticationProviders value, set by the full constructor. Any integer cast
        /// to the enum is stored too, because nothing checks it against the defined members.
        /// </summary>
        public AuthenticationProviders AuthenticationProvider
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_AuthenticationProvider()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_AuthenticationProvider()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                AuthenticationProviders result;
                try
                {
                    // The value is returned exactly as stored, even if it matches no named member.
                    result = m_AuthenticationProvider;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_AuthenticationProvider()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_AuthenticationProvider()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_AuthenticationProvider()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_AuthenticationProvider()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_AuthenticationProvider(AuthenticationProviders)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        logger.TraceEnter("set_AuthenticationProvider(AuthenticationProviders)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Setting this leaves AuthenticationProviderFlag untouched.
                            m_AuthenticationProvider = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_AuthenticationProvider(AuthenticationProviders)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_AuthenticationProvider(AuthenticationProviders)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_AuthenticationProvider(AuthenticationProviders)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_AuthenticationProvider(AuthenticationProviders)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// A separate AuthenticationProviderFlags value kept beside AuthenticationProvider. The two
        /// are stored and traced independently, and this class never derives one from the other or
        /// keeps them in step.
        /// </summary>
        public AuthenticationProviderFlags AuthenticationProviderFlag
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_AuthenticationProviderFlag()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_AuthenticationProviderFlag()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                // Defaults to underlying value 0 when never set, since neither constructor assigns
                // it.
                AuthenticationProviderFlags result;
                try
                {
                    result = m_AuthenticationProviderFlag;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_AuthenticationProviderFlag()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_AuthenticationProviderFlag()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_AuthenticationProviderFlag()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { result }))
                    logger.TraceLeave("get_AuthenticationProviderFlag()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_AuthenticationProviderFlag(AuthenticationProviderFlags)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value }))
                    {
                        logger.TraceEnter("set_AuthenticationProviderFlag(AuthenticationProviderFlags)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { value });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Stored as given, so any bit pattern cast to the enum is kept
                            // unchanged.
                            m_AuthenticationProviderFlag = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_AuthenticationProviderFlag(AuthenticationProviderFlags)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_AuthenticationProviderFlag(AuthenticationProviderFlags)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_AuthenticationProviderFlag(AuthenticationProviderFlags)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_AuthenticationProviderFlag(AuthenticationProviderFlags)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Masked in trace records the same way as Token: the getter's leave record and the
        /// setter's entry record pass "***", while the real string is stored and returned.
        /// </summary>
        public string AuthenticationKey
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_AuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_AuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                string result;
                try
                {
                    // The real key is read here. The mask is substituted only in the leave record
                    // below.
                    result = m_AuthenticationKey;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_AuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_AuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_AuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { MaskedValue }))
                    logger.TraceLeave("get_AuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { MaskedValue });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_AuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { MaskedValue }))
                    {
                        // The mask replaces the value in the enter record, so the incoming key
                        // never reaches TraceEnter.
                        logger.TraceEnter("set_AuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { MaskedValue });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // The real key is stored unchanged. Null clears it.
                            m_AuthenticationKey = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_AuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_AuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_AuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_AuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Second key, independent of AuthenticationKey and masked the same way. Neither
        /// constructor sets it, so it is null until assigned.
        /// </summary>
        public string AlternativeAuthenticationKey
        {
            get
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("get_AlternativeAuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    {
                        logger.TraceEnter("get_AlternativeAuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null);
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                string result;
                try
                {
                    // Returns null when no setter call has assigned a value.
                    result = m_AlternativeAuthenticationKey;
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("get_AlternativeAuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("get_AlternativeAuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("get_AlternativeAuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { MaskedValue }))
                    logger.TraceLeave("get_AlternativeAuthenticationKey()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { MaskedValue });
                return result;
            }
            set
            {
                long startTicks = 0;
                {
                    //--> SCOPE.ON
                    if (logger.ShouldTrace("set_AlternativeAuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { MaskedValue }))
                    {
                        logger.TraceEnter("set_AlternativeAuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "value" }, new object[] { MaskedValue });
                        startTicks = Stopwatch.GetTimestamp();
                    }
                };
                try
                {
                    {
                        {
                            // Stores the real string. Setting it does not touch AuthenticationKey.
                            m_AlternativeAuthenticationKey = value;
                        }
                    };
                }
                catch (Exception exception)
                {
                    if (logger.ShouldTrace("set_AlternativeAuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, new string[] { "$exception" }, new object[] { exception }))
                        logger.TraceLeave("set_AlternativeAuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                    throw;
                }
                //===>SCOPE.EXITING
                if (logger.ShouldTrace("set_AlternativeAuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, null, null))
                    logger.TraceLeave("set_AlternativeAuthenticationKey(String)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "4") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The single mask string used for Token, AuthenticationKey and
        /// AlternativeAuthenticationKey. It never depends on the masked value, so the trace
        /// arguments carry nothing of that value's length or whether it is null.
        /// </summary>
        private const string MaskedValue = "***";

        /// <summary>
        /// Backing fields. Each is read and written only by its own property's accessors, the
        /// constructors included, since they assign through the properties.
        /// </summary>
        private string m_InstanceID;
        /// <summary>
        /// Null until set; "0" after the full constructor when no sessionId is passed.
        /// </summary>
        private string m_SessionId;
        private string m_MachineName;
        /// <summary>
        /// 0m until the full constructor or the setter assigns a value.
        /// </summary>
        private decimal m_DBVersion;
        /// <summary>
        /// Holds the real token. Only the trace arguments for it are masked.
        /// </summary>
        private string m_Token;
        /// <summary>
        /// 0 until assigned, since neither constructor sets it.
        /// </summary>
        private int m_UserId;
        /// <summary>
        /// Default is underlying value 0 whether or not the enum defines a member for it.
        /// </summary>
        private AuthenticationProviders m_AuthenticationProvider;
        /// <summary>
        /// Independent of m_AuthenticationProvider; it also defaults to underlying value 0.
        /// </summary>
        private AuthenticationProviderFlags m_AuthenticationProviderFlag;
        /// <summary>
        /// Real key text. Masked only in trace arguments.
        /// </summary>
        private string m_AuthenticationKey;
        /// <summary>
        /// Real alternative key text, null until assigned.
        /// </summary>
        private string m_AlternativeAuthenticationKey;

        /// <summary>
        /// One logger per type, shared by all instances and created once when the type is
        /// initialized. Every member checks ShouldTrace on it before writing a record, but the
        /// argument arrays for that check are built on every call, whether or not tracing is
        /// enabled.
        /// </summary>
        private static LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFenRequestHeaders));
    }
}
