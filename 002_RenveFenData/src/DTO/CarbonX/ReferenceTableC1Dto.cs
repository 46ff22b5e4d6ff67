/*
 * Holds one row of a reference table: an integer activity id and six optional per-tonne-of-product
 * quantities, each exposed as a property with DataAnnotations display metadata. Every accessor,
 * the Clone override and the parameterless constructor wrap a one-line body in the same tracing
 * envelope. The envelope asks the shared static logger whether to trace, records entry and a
 * Stopwatch timestamp, and runs the body. It then reports a leave with both timestamps, carrying
 * either the result or the exception, before returning or rethrowing. Property accessors and Clone
 * trace at level "4" and the constructor at level "5", and no accessor changes a value on its way
 * in or out.
 */
using System.ComponentModel.DataAnnotations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Derives from ReferenceTableDtoBase and overrides its Clone. Every member here reads or
    /// writes only its own backing field, so setting one quantity never changes another and there
    /// is no order in which properties must be assigned.
    /// </summary>
    public class ReferenceTableC1Dto : ReferenceTableDtoBase
    {
        
        /// <summary>
        /// Backing store for IPCCActivityId. As a non-nullable int it reads 0 on a freshly
        /// constructed instance until a value is assigned.
        /// </summary>
        int ipccActivityId;
        /// <summary>
        /// Backing stores for the six per-tonne quantities. Being decimal?, each starts as null and
        /// stays distinct from 0 all the way through the matching getter, so a reader can tell an
        /// unset quantity from a zero one.
        /// </summary>
        decimal? tonneCO2PerTonneProduct;
        decimal? tonneCH4PerTonneProduct;
        decimal? tonneN2OPerTonneProduct;
        decimal? tonneC2F6PerTonneProduct;
        decimal? tonneCF4PerTonneProduct;
        decimal? tonneSF6PerTonneProduct;

        /// <summary>
        /// Required and Display are DataAnnotations metadata read by whatever validates or renders
        /// this DTO. They do not run inside the accessors below, which assign any int without
        /// checks, including 0 or negatives. The display name string is kept exactly as written.
        /// </summary>
        [Required]
        [Display(Name = "Ipcca ctivity ID")]        
        public int IPCCActivityId
        {
            // Getter envelope, repeated by every other accessor in this class: decide on tracing,
            // read the field inside try, trace the leave with either the exception or the result,
            // then return.
            get
            {
                // A fresh one-element tuple array is built on each call and passed to both
                // ShouldTrace and TraceEnter. Its only setting is the level "4", and the leave
                // blocks below build their own identical arrays rather than reusing this one.
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                // Stays 0 when ShouldTrace declines the entry. A later TraceLeave that does fire
                // then receives 0 as its start, so only an entry that was traced gives the logger
                // a real start tick to measure from.
                long startTimestamp = 0;
                // The label uses the CLR accessor name form get_Property(), so trace output can be
                // matched to this accessor. The null name and value arrays are passed because a
                // getter has no parameters to report.
                if (logger.ShouldTrace("get_IPCCActivityId()", traceConfig, (string[]) null, (object[]) null))
                {
                    // Entry is recorded before the timestamp is taken, so the time spent inside
                    // TraceEnter itself falls outside the measured span.
                    logger.TraceEnter("get_IPCCActivityId()", traceConfig, (string[]) null, (object[]) null);
                    // Stopwatch.GetTimestamp returns raw ticks counted in Stopwatch.Frequency
                    // units, not DateTime ticks. The logger receives both raw readings, and any
                    // conversion to a duration happens there.
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                // Declared outside the try so the success block after the catch can both trace and
                // return it. The compiler accepts that later use because the catch always ends in
                // a rethrow.
                int result;
                try
                {
                    // A plain field read. The try/catch around it gives every accessor the same
                    // exit reporting whatever the body does.
                    result = ipccActivityId;
                }
                catch (System.Exception exception)
                {
                    // The exception travels as a one-element name/value pair under the fixed name
                    // "$exception". That keeps it apart from a return value, whose name slot is
                    // null.
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    // ShouldTrace is asked again at exit, this time with the exception attached,
                    // so the decision to log the leave can differ from the entry decision. Both
                    // the start and end timestamps are handed over rather than a computed
                    // duration.
                    if (logger.ShouldTrace("get_IPCCActivityId()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_IPCCActivityId()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    // A bare throw rethrows the same exception with its original stack trace.
                    // Tracing observes the failure without swallowing or replacing it.
                    throw;
                }

                {
                    // A null name marks this pair as the return value. The int result is boxed
                    // into the object array for the logger.
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    // Reached only when the try completed without throwing. The enclosing braces
                    // keep these locals out of the method scope that holds result and
                    // startTimestamp.
                    if (logger.ShouldTrace("get_IPCCActivityId()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_IPCCActivityId()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                // Returned after the leave is traced, so the logged value and the value the caller
                // receives are the same read of the field.
                return result;
            }
            // Setter envelope with the same shape as the getter. The difference is that the
            // incoming value is reported at entry and nothing is reported as a result at exit.
            set
            {
                // The parameter is reported under "value", the implicit setter parameter, with the
                // int boxed. These arrays are built on every call, even when ShouldTrace then
                // declines.
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                // The label set_IPCCActivityId(Int32) spells out the CLR type name of the
                // parameter. Renaming the property or changing its type therefore means editing
                // the label strings in every trace call of this setter by hand.
                if (logger.ShouldTrace("set_IPCCActivityId(Int32)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_IPCCActivityId(Int32)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Stores the value as given. No range or zero check happens here, so 0 or a
                    // negative id is accepted.
                    ipccActivityId = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_IPCCActivityId(Int32)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_IPCCActivityId(Int32)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    // Rethrowing keeps a failed assignment looking the same to the caller as it
                    // would without tracing.
                    throw;
                }

                {
                    // A setter returns nothing, so the leave carries null name and value arrays
                    // and reports only the two timestamps.
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_IPCCActivityId(Int32)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_IPCCActivityId(Int32)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Optional quantity with the same getter and setter envelopes as IPCCActivityId. The
        /// display name string is used as written.
        /// </summary>
        [Display(Name = "Tonne co 2 per tonne product")]        
        public decimal? TonneCO2PerTonneProduct
        {
            // Hands back the stored decimal? as it is, including null, so a caller reading an
            // unset quantity gets null rather than 0.
            get
            {
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_TonneCO2PerTonneProduct()", traceConfig, (string[]) null, (object[]) null))
                {
                    logger.TraceEnter("get_TonneCO2PerTonneProduct()", traceConfig, (string[]) null, (object[]) null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                // Boxing a decimal? that holds no value yields a null reference. In that case the
                // logger sees a null return value alongside the null name.
                decimal? result;
                try
                {
                    result = tonneCO2PerTonneProduct;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneCO2PerTonneProduct()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_TonneCO2PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneCO2PerTonneProduct()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_TonneCO2PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return result;
            }
            // Accepts null, which puts the quantity back into the unset state it had after
            // construction.
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                // Nullable`1 is the CLR name of the generic Nullable<T> with one type argument.
                // The label records the parameter as nullable without naming decimal, and all six
                // optional properties use this form.
                if (logger.ShouldTrace("set_TonneCO2PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_TonneCO2PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    tonneCO2PerTonneProduct = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneCO2PerTonneProduct(Nullable`1)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_TonneCO2PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneCO2PerTonneProduct(Nullable`1)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_TonneCO2PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Same envelopes again for another optional per-tonne quantity. Only the field and the
        /// label strings differ, so any change to the tracing pattern has to be repeated here and
        /// in each sibling property.
        /// </summary>
        [Display(Name = "Tonne ch 4 per tonne product")]        
        public decimal? TonneCH4PerTonneProduct
        {
            get
            {
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_TonneCH4PerTonneProduct()", traceConfig, (string[]) null, (object[]) null))
                {
                    logger.TraceEnter("get_TonneCH4PerTonneProduct()", traceConfig, (string[]) null, (object[]) null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                decimal? result;
                try
                {
                    result = tonneCH4PerTonneProduct;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneCH4PerTonneProduct()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_TonneCH4PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneCH4PerTonneProduct()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_TonneCH4PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return result;
            }
            // Setting null clears this quantity. Any decimal, including a negative one, is stored
            // without checks.
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_TonneCH4PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_TonneCH4PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    tonneCH4PerTonneProduct = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneCH4PerTonneProduct(Nullable`1)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_TonneCH4PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneCH4PerTonneProduct(Nullable`1)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_TonneCH4PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Another optional quantity whose display name string is used as written. Its label
        /// strings must track the property name exactly for trace output to be found under that
        /// name.
        /// </summary>
        [Display(Name = "Tonne n 2 op er tonne product")]        
        public decimal? TonneN2OPerTonneProduct
        {
            get
            {
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_TonneN2OPerTonneProduct()", traceConfig, (string[]) null, (object[]) null))
                {
                    logger.TraceEnter("get_TonneN2OPerTonneProduct()", traceConfig, (string[]) null, (object[]) null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                decimal? result;
                try
                {
                    result = tonneN2OPerTonneProduct;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneN2OPerTonneProduct()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_TonneN2OPerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneN2OPerTonneProduct()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_TonneN2OPerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return result;
            }
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_TonneN2OPerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_TonneN2OPerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    tonneN2OPerTonneProduct = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneN2OPerTonneProduct(Nullable`1)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_TonneN2OPerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneN2OPerTonneProduct(Nullable`1)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_TonneN2OPerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Optional quantity following the shared envelope. Its getter and setter touch only
        /// tonneC2F6PerTonneProduct.
        /// </summary>
        [Display(Name = "Tonne c 2 f 6 per tonne product")]        
        public decimal? TonneC2F6PerTonneProduct
        {
            get
            {
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_TonneC2F6PerTonneProduct()", traceConfig, (string[]) null, (object[]) null))
                {
                    logger.TraceEnter("get_TonneC2F6PerTonneProduct()", traceConfig, (string[]) null, (object[]) null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                decimal? result;
                try
                {
                    result = tonneC2F6PerTonneProduct;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneC2F6PerTonneProduct()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_TonneC2F6PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneC2F6PerTonneProduct()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_TonneC2F6PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return result;
            }
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_TonneC2F6PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_TonneC2F6PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    tonneC2F6PerTonneProduct = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneC2F6PerTonneProduct(Nullable`1)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_TonneC2F6PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneC2F6PerTonneProduct(Nullable`1)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_TonneC2F6PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Optional quantity. As with the others, null means unset and is both stored and returned
        /// unchanged.
        /// </summary>
        [Display(Name = "Tonne cf 4 per tonne product")]        
        public decimal? TonneCF4PerTonneProduct
        {
            get
            {
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_TonneCF4PerTonneProduct()", traceConfig, (string[]) null, (object[]) null))
                {
                    logger.TraceEnter("get_TonneCF4PerTonneProduct()", traceConfig, (string[]) null, (object[]) null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                decimal? result;
                try
                {
                    result = tonneCF4PerTonneProduct;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneCF4PerTonneProduct()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_TonneCF4PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneCF4PerTonneProduct()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_TonneCF4PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return result;
            }
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_TonneCF4PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_TonneCF4PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    tonneCF4PerTonneProduct = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneCF4PerTonneProduct(Nullable`1)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_TonneCF4PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneCF4PerTonneProduct(Nullable`1)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_TonneCF4PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Last of the six optional quantities. Its field is copied by Clone along with the rest.
        /// </summary>
        [Display(Name = "Tonne sf 6 per tonne product")]        
        public decimal? TonneSF6PerTonneProduct
        {
            get
            {
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_TonneSF6PerTonneProduct()", traceConfig, (string[]) null, (object[]) null))
                {
                    logger.TraceEnter("get_TonneSF6PerTonneProduct()", traceConfig, (string[]) null, (object[]) null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                decimal? result;
                try
                {
                    result = tonneSF6PerTonneProduct;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneSF6PerTonneProduct()", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_TonneSF6PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    string[] returnNames = { null };
                    object[] returnValues = { result };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("get_TonneSF6PerTonneProduct()", leaveConfig, returnNames, returnValues))
                        logger.TraceLeave("get_TonneSF6PerTonneProduct()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return result;
            }
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_TonneSF6PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_TonneSF6PerTonneProduct(Nullable`1)", traceConfig, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    tonneSF6PerTonneProduct = value;
                }
                catch (System.Exception exception)
                {
                    string[] exceptionNames = { "$exception" };
                    object[] exceptionValues = { exception };
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneSF6PerTonneProduct(Nullable`1)", leaveConfig, exceptionNames, exceptionValues))
                        logger.TraceLeave("set_TonneSF6PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }

                {
                    System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                    if (logger.ShouldTrace("set_TonneSF6PerTonneProduct(Nullable`1)", leaveConfig, (string[]) null, (object[]) null))
                        logger.TraceLeave("set_TonneSF6PerTonneProduct(Nullable`1)", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
                }
            }
        }
        /// <summary>
        /// Overrides the base Clone. Callers receive object and cast it back to
        /// ReferenceTableC1Dto, which succeeds because MemberwiseClone keeps the runtime type of
        /// the instance.
        /// </summary>
        public override object Clone()
        {
            // Traced at level "4" like the property accessors, using the same enter and leave
            // envelope.
            System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
            long startTimestamp = 0;
            if (logger.ShouldTrace("Clone()", traceConfig, (string[]) null, (object[]) null))
            {
                logger.TraceEnter("Clone()", traceConfig, (string[]) null, (object[]) null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            object result;
            try
            {
                // MemberwiseClone makes a shallow copy without running any constructor, so the
                // constructor's level "5" trace does not fire for clones. The seven fields
                // declared in this class are value types, so the copy's values are independent of
                // the original. Fields inherited from the base type are copied in the same shallow
                // way and share any objects they reference.
                result = MemberwiseClone();
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                if (logger.ShouldTrace("Clone()", leaveConfig, exceptionNames, exceptionValues))
                    logger.TraceLeave("Clone()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }

            {
                // The clone is reported as the unnamed return value, so the logger receives the
                // new instance itself.
                string[] returnNames = { null };
                object[] returnValues = { result };
                System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "4") };
                if (logger.ShouldTrace("Clone()", leaveConfig, returnNames, returnValues))
                    logger.TraceLeave("Clone()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }
        
        /// <summary>
        /// Parameterless constructor whose body only traces. The implicit base constructor runs
        /// before it, and the fields keep their defaults: 0 for the id and null for every quantity.
        /// </summary>
        public ReferenceTableC1Dto()
        {
            // Uses level "5" where the accessors and Clone use "4". Whether that changes what gets
            // logged is decided by ShouldTrace.
            System.Tuple<string, string>[] traceConfig = { System.Tuple.Create<string, string>("traceLevel", "5") };
            long startTimestamp = 0;
            if (logger.ShouldTrace(".ctor()", traceConfig, (string[]) null, (object[]) null))
            {
                logger.TraceEnter(".ctor()", traceConfig, (string[]) null, (object[]) null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // The try body is empty, because construction does nothing beyond the base constructor
            // and the field defaults. The envelope only brackets that step with entry and exit
            // traces.
            try
            {
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "5") };
                if (logger.ShouldTrace(".ctor()", leaveConfig, exceptionNames, exceptionValues))
                    logger.TraceLeave(".ctor()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }

            {
                // Exit trace with no value arrays, since a constructor returns nothing.
                System.Tuple<string, string>[] leaveConfig = { System.Tuple.Create<string, string>("traceLevel", "5") };
                if (logger.ShouldTrace(".ctor()", leaveConfig, (string[]) null, (object[]) null))
                    logger.TraceLeave(".ctor()", leaveConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[]) null, (object[]) null);
            }
        }
        /// <summary>
        /// One logger shared by all instances, obtained once for this type through
        /// LogManagerAdapter. As a static field initializer it runs before any member can read the
        /// field, even though it is declared last, so every accessor, Clone and the constructor can
        /// rely on it.
        /// </summary>
        static private LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ReferenceTableC1Dto));


    }
}
