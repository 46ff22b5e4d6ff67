/*
 * Provides a base for WinForms user controls that serve as journal push destinations, and finds
 * the concrete ones by reflection. Subclasses override Title, Icon, LoadSettings, SaveSettings,
 * IsValid and PushJournals, whose base versions throw NotImplementedException.
 * GetImplementingControls relies on that to drop any type whose Title is not overridden. It
 * creates an instance of each assignable type in the executing assembly, keeps those whose Title
 * answers, and sorts them by Title, and GetImplementingControlWithName picks one from that list by
 * simple type name. Each method and getter wraps its body in one tracing pattern: an enter trace
 * and timestamp when enabled, and a leave trace carrying the exception before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Forms.Integration.DataSources;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    /// <summary>
    /// Used both as a base type and as a discovery point, since the static lookups below return
    /// instances of its subclasses.
    /// </summary>
    public class JournalPushDestinationsUserControlBase: UserControl
    {
/// <summary>
/// One logger shared by every instance and by the static lookups, so all trace entries of this type
/// and its subclasses share one source type.
/// </summary>
static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(JournalPushDestinationsUserControlBase));
        
        /// <summary>
        /// Display name of the destination; overriding it also marks a subclass as usable, because
        /// GetImplementingControls skips any type whose Title throws NotImplementedException.
        /// </summary>
        public virtual String Title
        {
            get
            {
                var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                var _methodStart_1 = default(Int64);
                // The start timestamp is taken only when tracing is enabled at entry, so the leave
                // trace gets 0 as its start when tracing was off at entry.
                if (logger.ShouldTrace("get_Title()", _traceParams)) {
                    logger.TraceEnter("get_Title()", _traceParams);
                    _methodStart_1 = Stopwatch.GetTimestamp();
                }
                try {
                    // Intentional for the base: a subclass that does not override Title is treated
                    // as no destination by the discovery code.
                    throw new NotImplementedException();
                #pragma warning disable CS0168
                } catch (Exception ex) {
                    // The exception object is passed under the "$exception" name so the leave
                    // trace can record why the getter ended.
                    var _traceVars = new String[] { "$exception" };
                    var _traceVals = new Object[] { ex };
                    _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    if (logger.ShouldTrace("get_Title()", _traceParams, _traceVars, _traceVals))
                        logger.TraceLeave("get_Title()", _traceParams, _methodStart_1, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                    // A bare throw rethrows the same exception with its original stack, so callers
                    // such as GetImplementingControls can still catch NotImplementedException by
                    // type.
                    throw;
                    #pragma warning restore CS0168
                }
            }
        }
        
        /// <summary>
        /// Image shown for the destination; the base getter throws, so subclasses have to override
        /// it before callers read it.
        /// </summary>
        public virtual Image Icon
        {
            get
            {
                var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                var _methodStart_2 = default(Int64);
                if (logger.ShouldTrace("get_Icon()", _traceParams)) {
                    logger.TraceEnter("get_Icon()", _traceParams);
                    _methodStart_2 = Stopwatch.GetTimestamp();
                }
                try {
                    throw new NotImplementedException();
                #pragma warning disable CS0168
                } catch (Exception ex) {
                    var _traceVars = new String[] { "$exception" };
                    var _traceVals = new Object[] { ex };
                    _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    if (logger.ShouldTrace("get_Icon()", _traceParams, _traceVars, _traceVals))
                        logger.TraceLeave("get_Icon()", _traceParams, _methodStart_2, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                    throw;
                    #pragma warning restore CS0168
                }
            }
        }

        /// <summary>
        /// Raised through OnRaiseParametersUpdated when a subclass reports changed parameters;
        /// subscribers receive this control as sender.
        /// </summary>
        public event EventHandler<DataSourceParametersUpdatedEventArgs> ParametersUpdated;

        /// <summary>
        /// Subclasses call this to raise ParametersUpdated, or override it to act before or after
        /// the subscribers run.
        /// </summary>
        protected virtual void OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs e)
        {
            var _methodStart_3 = default(Int64);
            var _traceVars = new String[] { "e" };
            var _traceVals = new Object[] { e };
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", _traceParams, _traceVars, _traceVals)) {
                logger.TraceEnter("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", _traceParams, _traceVars, _traceVals);
                _methodStart_3 = Stopwatch.GetTimestamp();
            }
            try {
                // Copying the delegate to a local first means a subscriber removed on another
                // thread between the null check and the call cannot cause a null invocation.
                EventHandler<DataSourceParametersUpdatedEventArgs> handler = ParametersUpdated;

                // With no subscribers the event is silently skipped; an exception thrown by a
                // subscriber is traced and then rethrown to the caller.
                if (handler != null)
                    handler(this, e);
            #pragma warning disable CS0168
            } catch (Exception ex) {
                _traceVars = new String[] { "$exception" };
                _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", _traceParams, _methodStart_3, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
            // Reached only when no subscriber threw, so each call ends with exactly one leave
            // trace, either here or in the catch above.
            var _traceParams2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", _traceParams2))
                logger.TraceLeave("OnRaiseParametersUpdated(DataSourceParametersUpdatedEventArgs)", _traceParams2, _methodStart_3, Stopwatch.GetTimestamp());
        }
        
        /// <summary>
        /// Backing value for JournalProcessingMode; being readonly, it can only be assigned in a
        /// constructor of this class.
        /// </summary>
        private readonly JournalProcessingMode journalProcessingMode;
        
        /// <summary>
        /// Subclasses may override this to report another mode; the base returns the stored field.
        /// </summary>
        public virtual JournalProcessingMode JournalProcessingMode
        {
            get
            {
                var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                var _methodStart_4 = default(Int64);
                if (logger.ShouldTrace("get_JournalProcessingMode()", _traceParams)) {
                    logger.TraceEnter("get_JournalProcessingMode()", _traceParams);
                    _methodStart_4 = Stopwatch.GetTimestamp();
                }
                // The result is held outside the try so that the success trace below can log it
                // after the try block ends.
                JournalProcessingMode return_v;
                try {
                    return_v = journalProcessingMode;
                #pragma warning disable CS0168
                } catch (Exception ex) {
                    var _traceVars = new String[] { "$exception" };
                    var _traceVals = new Object[] { ex };
                    _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                    if (logger.ShouldTrace("get_JournalProcessingMode()", _traceParams, _traceVars, _traceVals))
                        logger.TraceLeave("get_JournalProcessingMode()", _traceParams, _methodStart_4, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                    throw;
                #pragma warning restore CS0168
                }
                // A null variable name marks the traced value as the return value, not a named
                // parameter.
                var _traceVars2 = new String[] { null };
                var _traceVals2 = new Object[] { return_v };
                var _traceParams2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
                if (logger.ShouldTrace("get_JournalProcessingMode()", _traceParams2, _traceVars2, _traceVals2))
                    logger.TraceLeave("get_JournalProcessingMode()", _traceParams2, _methodStart_4, Stopwatch.GetTimestamp(), _traceVars2, _traceVals2);
                return return_v;
            }
        }
        
        /// <summary>
        /// Restores the control's state from a settings string produced by SaveSettings; the base
        /// throws, so a destination must override it.
        /// </summary>
        public virtual void LoadSettings(String settings)
        {
            var _traceVars = new String[] { "settings" };
            var _traceVals = new Object[] { settings };
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            var _methodStart_5 = default(Int64);
            if (logger.ShouldTrace("LoadSettings(String)", _traceParams, _traceVars, _traceVals)) {
                logger.TraceEnter("LoadSettings(String)", _traceParams, _traceVars, _traceVals);
                _methodStart_5 = Stopwatch.GetTimestamp();
            }
            try {
                throw new NotImplementedException();
            #pragma warning disable CS0168
            } catch (Exception ex) {
                _traceVars = new String[] { "$exception" };
                _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("LoadSettings(String)", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("LoadSettings(String)", _traceParams, _methodStart_5, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
        }
        
        /// <summary>
        /// Serialises the control's current state to a string that LoadSettings can read back; the
        /// base throws NotImplementedException.
        /// </summary>
        public virtual String SaveSettings()
        {
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            var _methodStart_6 = default(Int64);
            if (logger.ShouldTrace("SaveSettings()", _traceParams)) {
                logger.TraceEnter("SaveSettings()", _traceParams);
                _methodStart_6 = Stopwatch.GetTimestamp();
            }
            try {
                throw new NotImplementedException();
            #pragma warning disable CS0168
            } catch (Exception ex) {
                var _traceVars = new String[] { "$exception" };
                var _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("SaveSettings()", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("SaveSettings()", _traceParams, _methodStart_6, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
        }
        
        /// <summary>
        /// Tells whether the current input is complete enough to use; the base throws, so callers
        /// can only rely on overridden versions.
        /// </summary>
        public virtual Boolean IsValid()
        {
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            var _methodStart_7 = default(Int64);
            if (logger.ShouldTrace("IsValid()", _traceParams)) {
                logger.TraceEnter("IsValid()", _traceParams);
                _methodStart_7 = Stopwatch.GetTimestamp();
            }
            try {
                throw new NotImplementedException();
            #pragma warning disable CS0168
            } catch (Exception ex) {
                var _traceVars = new String[] { "$exception" };
                var _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("IsValid()", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("IsValid()", _traceParams, _methodStart_7, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
        }
        
        /// <summary>
        /// Sends the given journals to this destination, with parentForm available as owner for any
        /// UI and dataObjects as extra arguments; the base throws NotImplementedException.
        /// </summary>
        public virtual void PushJournals(Form parentForm, JournalPushingDefinition definition,
            IEnumerable<Journal> journals, params Object[] dataObjects)
        {
            var _traceVars = new String[] { "parentForm", "definition", "journals", "dataObjects" };
            var _traceVals = new Object[] { parentForm, definition, journals, dataObjects };
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            var _methodStart_8 = default(Int64);
            if (logger.ShouldTrace("PushJournals(Form, JournalPushingDefinition, IEnumerable`1, Object[])", _traceParams, _traceVars, _traceVals)) {
                logger.TraceEnter("PushJournals(Form, JournalPushingDefinition, IEnumerable`1, Object[])", _traceParams, _traceVars, _traceVals);
                _methodStart_8 = Stopwatch.GetTimestamp();
            }
            try {
                throw new NotImplementedException();
            #pragma warning disable CS0168
            } catch (Exception ex) {
                _traceVars = new String[] { "$exception" };
                _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("PushJournals(Form, JournalPushingDefinition, IEnumerable`1, Object[])", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("PushJournals(Form, JournalPushingDefinition, IEnumerable`1, Object[])", _traceParams, _methodStart_8, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
        }

        /// <summary>
        /// Builds a fresh list on every call, creating new control instances each time, so callers
        /// must not expect the same objects across calls.
        /// </summary>
        public static IEnumerable<JournalPushDestinationsUserControlBase> GetImplementingControls()
        {
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            var _methodStart_9 = default(Int64);
            if (logger.ShouldTrace("GetImplementingControls()", _traceParams)) {
                logger.TraceEnter("GetImplementingControls()", _traceParams);
                _methodStart_9 = Stopwatch.GetTimestamp();
            }
            IEnumerable<JournalPushDestinationsUserControlBase> return_v;
            try {
                var list = new List<JournalPushDestinationsUserControlBase>();
                // IsAssignableFrom is true for this base type as well as for every subclass in the
                // assembly, so the base itself is instantiated and then dropped by the Title
                // check.
                foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(t => typeof(JournalPushDestinationsUserControlBase).IsAssignableFrom(t)).ToList())
                {
                    // A parameterless constructor is required, because Activator.CreateInstance is
                    // called with no arguments.
                    var instance = Activator.CreateInstance(type) as JournalPushDestinationsUserControlBase;
                    try
                    {
                        // Reading Title here only probes whether the type overrides it; the value
                        // is discarded.
                        var cChecker = instance.Title;
                    }
                    catch (NotImplementedException)
                    {
                        // Only NotImplementedException skips a type; any other exception from
                        // Title or a constructor propagates out and aborts the whole discovery.
                        continue;
                    }
                    list.Add(instance);
                }

                // Sorting reads Title again on each instance; for example, destinations titled
                // "Bank" and "Archive" come back as Archive then Bank, whatever their order in the
                // assembly.
                list = list.OrderBy(x => x.Title).ToList();
                return_v = list;
            #pragma warning disable CS0168
            } catch (Exception ex) {
                var _traceVars = new String[] { "$exception" };
                var _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetImplementingControls()", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("GetImplementingControls()", _traceParams, _methodStart_9, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
            // Logs the sorted list as the return value before handing it back.
            var _traceVars2 = new String[] { null };
            var _traceVals2 = new Object[] { return_v };
            var _traceParams2 = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetImplementingControls()", _traceParams2, _traceVars2, _traceVals2))
                logger.TraceLeave("GetImplementingControls()", _traceParams2, _methodStart_9, Stopwatch.GetTimestamp(), _traceVars2, _traceVals2);
            return return_v;
        }
        
        /// <summary>
        /// Returns a newly created destination whose simple type name equals controlName, or null
        /// when no discovered destination matches.
        /// </summary>
        public static JournalPushDestinationsUserControlBase GetImplementingControlWithName(String controlName)
        {
            var _traceVars = new String[] { "controlName" };
            var _traceVals = new Object[] { controlName };
            var _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            var _methodStart_10 = default(Int64);
            if (logger.ShouldTrace("GetImplementingControlWithName(String)", _traceParams, _traceVars, _traceVals)) {
                logger.TraceEnter("GetImplementingControlWithName(String)", _traceParams, _traceVars, _traceVals);
                _methodStart_10 = Stopwatch.GetTimestamp();
            }
            JournalPushDestinationsUserControlBase return_v;
            try {
                // The comparison uses the type's Name without namespace and is ordinal and
                // case-sensitive, so "MyDestination" does not match "mydestination"; if two types
                // share a name in different namespaces, the one whose Title sorts first wins.
                return_v = GetImplementingControls().FirstOrDefault(c => c.GetType().Name == controlName);
            #pragma warning disable CS0168
            } catch (Exception ex) {
                _traceVars = new String[] { "$exception" };
                _traceVals = new Object[] { ex };
                _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("GetImplementingControlWithName(String)", _traceParams, _traceVars, _traceVals))
                    logger.TraceLeave("GetImplementingControlWithName(String)", _traceParams, _methodStart_10, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
                throw;
            #pragma warning restore CS0168
            }
            // The trace arrays are reused here because the parameter values are no longer needed
            // once the result is known.
            _traceVars = new String[] { null };
            _traceVals = new Object[] { return_v };
            _traceParams = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("GetImplementingControlWithName(String)", _traceParams, _traceVars, _traceVals))
                logger.TraceLeave("GetImplementingControlWithName(String)", _traceParams, _methodStart_10, Stopwatch.GetTimestamp(), _traceVars, _traceVals);
            return return_v;
        }
    }
}
