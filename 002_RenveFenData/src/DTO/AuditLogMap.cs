/*
 * Defines a fixed set of audit-log mappings, each pairing an integer value and display name (both
 * handed to the base class) with a type name, a SQL expression that builds a readable description
 * of the audited record, and the LEFT OUTER JOIN text that expression needs. The join text links
 * each audited table to AuditLog through AuditLog.TablePK, so it has to be placed in a query where
 * AuditLog is in scope, and the description expression has to follow those joins. Each of the four
 * property reads, and every construction, runs between TraceEnter and TraceLeave. Those two
 * methods ask the shared Logger whether to trace, at level 4 for getters and 5 for the
 * constructor, and time the call with Stopwatch timestamps.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO
{
    public class AuditLogMap : EnumerationWithDisplayName
    {
        /// <summary>
        /// Names the constructor in trace output and lists its six parameter types in the same
        /// order as the names and values arrays built in the constructor.
        /// </summary>
        private const string CtorTraceName = ".ctor(Int32, String, String, String, String, Boolean)";
        /// <summary>
        /// Trace levels travel as strings inside the tuple from TraceConfig, so ShouldTrace sees
        /// "4" for property reads and "5" for construction and can treat them differently.
        /// </summary>
        private const string GetterTraceLevel = "4";
        private const string CtorTraceLevel = "5";

        /// <summary>
        /// This has to stay above the static map instances. Static fields initialize in textual
        /// order, and each instance's constructor calls Logger.ShouldTrace, so moving this below
        /// them would leave Logger null while they are built.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(AuditLogMap));

        /// <summary>
        /// All four fields are set once in the constructor and are read only through the traced
        /// properties below.
        /// </summary>
        private readonly string _typeName;
        private readonly string _sqlDescriptionCaseStatement;
        private readonly string _sqlJoinStatement;
        private readonly bool _editableCheck;

        public string TypeName
        {
            get
            {
                // The field read is wrapped in a lambda so TraceGet can time it and log the value
                // it returns.
                return TraceGet("get_TypeName()", () => _typeName);
            }
        }

        
        public string SqlDescriptionCaseStatement
        {
            get
            {
                return TraceGet("get_SqlDescriptionCaseStatement()", () => _sqlDescriptionCaseStatement);
            }
        }

        
        public string SqlJoinStatement
        {
            get
            {
                return TraceGet("get_SqlJoinStatement()", () => _sqlJoinStatement);
            }
        }

        
        public bool EditableCheck
        {
            get
            {
                return TraceGet("get_EditableCheck()", () => _editableCheck);
            }
        }

        public static AuditLogMap CTCItemLogMap = new AuditLogMap(10, "CTCItem", "CTC Template Item", "(tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + CTCCalcGroup.DisplayText + IIF(tbl_CTCItem.CalculationItemID IS NULL, '', ' - ' + CTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_CTCItem ON AuditLog.TablePK = CAST(tbl_CTCItem.CTCItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup CTCCalcGroup ON tbl_CTCItem.CalculationGroupID = CTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem CTCCalcItem ON tbl_CTCItem.CalculationItemID = CTCCalcItem.CalculationItemID\r\nLEFT OUTER JOIN tbl_CalcHeader ON tbl_CTCItem.CalcHeaderID = tbl_CalcHeader.CalcHeaderID\r\nLEFT OUTER JOIN tbl_TaxPeriod ON tbl_CalcHeader.TaxPeriodID = tbl_TaxPeriod.TaxPeriodID\r\nLEFT OUTER JOIN tbl_TaxYear ON tbl_TaxPeriod.TaxYearID = tbl_TaxYear.TaxYearID", true);
        /// <summary>
        /// The description is first name, a space, then last name. The numeric UserID is cast to
        /// nvarchar so it is compared with TablePK as text, and the outer join keeps audit rows
        /// with no matching user, leaving the joined columns null.
        /// </summary>
        public static AuditLogMap UserLogMap = new AuditLogMap(20, "User", "User", "tbl_User.FirstName + ' ' + tbl_User.LastName", "LEFT OUTER JOIN tbl_User ON AuditLog.TablePK = CAST(tbl_User.UserID as nvarchar)");
        /// <summary>
        /// This description leaves out tax year and period and uses only the group text plus the
        /// optional item text. editableCheck keeps its default of false, as in the user map.
        /// </summary>
        public static AuditLogMap DISBSItemLogMap = new AuditLogMap(30, "DISBSItem", "Disclosure Income Statement/Balance Sheet Item", "(DISBSCalcGroup.DisplayText + IIF(tbl_DISBSItem.CalculationItemID IS NULL, '', ' - ' + DISBSCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_DISBSItem ON AuditLog.TablePK = CAST(tbl_DISBSItem.DISBSItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup DISBSCalcGroup ON tbl_DISBSItem.CalculationGroupID = DISBSCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem DISBSCalcItem ON tbl_DISBSItem.CalculationItemID = DISBSCalcItem.CalculationItemID");
        /// <summary>
        /// Follows the same group-plus-optional-item pattern as the CTC map, with aliases that
        /// carry the type prefix (DTCCalcGroup, DTCCalcItem), so each map's join text uses its own
        /// alias names.
        /// </summary>
        public static AuditLogMap DTCItemLogMap = new AuditLogMap(40, "DTCItem", "DTC Template Item", "( (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + DTCCalcGroup.DisplayText + IIF(tbl_DTCItem.CalculationItemID IS NULL, '', ' - ' + DTCCalcItem.DisplayText)))", "LEFT OUTER JOIN tbl_DTCItem ON AuditLog.TablePK = CAST(tbl_DTCItem.DTCItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup DTCCalcGroup ON tbl_DTCItem.CalculationGroupID = DTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem DTCCalcItem ON tbl_DTCItem.CalculationItemID = DTCCalcItem.CalculationItemID", true);
        public static AuditLogMap RTCItemLogMap = new AuditLogMap(50, "RTCItem", "RTC Template Item", " (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + RTCCalcGroup.DisplayText + IIF(tbl_RTCItem.CalculationItemID IS NULL, '', ' - ' + RTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_RTCItem ON AuditLog.TablePK = CAST(tbl_RTCItem.RTCItemID as nvarchar) \r\nLEFT OUTER JOIN tbl_CalculationGroup RTCCalcGroup ON tbl_RTCItem.CalculationGroupID = RTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem RTCCalcItem ON tbl_RTCItem.CalculationItemID = RTCCalcItem.CalculationItemID", true);
        public static AuditLogMap CTLItemlogMap = new AuditLogMap(60, "CTLItem", "CTL Template Item", "(tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + CTLCalcGroup.DisplayText + IIF(tbl_CTLItem.CalculationItemID IS NULL, '', ' - ' + CTLCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_CTLItem ON AuditLog.TablePK = CAST(tbl_CTLItem.CTLItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup CTLCalcGroup ON tbl_CTLItem.CalculationGroupID = CTLCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem CTLCalcItem ON tbl_CTLItem.CalculationItemID = CTLCalcItem.CalculationItemID", true);
        /// <summary>
        /// Values rise by ten from 10 to 70 and then from 90 to 140; no map here uses 80.
        /// </summary>
        public static AuditLogMap RTLItemLogMap = new AuditLogMap(70, "RTLItem", "RTL Template Item", " (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + RTLCalcGroup.DisplayText + IIF(tbl_RTLItem.CalculationItemID IS NULL, '', ' - ' + RTLCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_RTLItem ON AuditLog.TablePK = CAST(tbl_RTLItem.RTLItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup RTLCalcGroup ON tbl_RTLItem.CalculationGroupID = RTLCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem RTLCalcItem ON tbl_RTLItem.CalculationItemID = RTLCalcItem.CalculationItemID", true);
        public static AuditLogMap CTLOBItemLogMap = new AuditLogMap(90, "CTLOBItem", "CTLOB Tamplate Item", "(tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + CTLOBCalcGroup.DisplayText + IIF(tbl_CTLOBItem.CalculationItemID IS NULL, '', ' - ' + CTLOBCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_CTLOBItem ON AuditLog.TablePK =  CAST(tbl_CTLOBItem.CTLOBItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup CTLOBCalcGroup ON tbl_CTLOBItem.CalculationGroupID = CTLOBCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem CTLOBCalcItem ON tbl_CTLOBItem.CalculationItemID = CTLOBCalcItem.CalculationItemID", true);
        public static AuditLogMap ProvCTCItemLogMap = new AuditLogMap(100, "ProvCTCItem", "ProvCTC Template", " (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + ProvCTCCalcGroup.DisplayText + IIF(tbl_ProvCTCItem.CalculationItemID IS NULL, '', ' - ' + ProvCTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_ProvCTCItem ON AuditLog.TablePK = CAST(tbl_ProvCTCItem.ProvCTCItemID as nvarchar) \r\nLEFT OUTER JOIN tbl_CalculationGroup ProvCTCCalcGroup ON tbl_ProvCTCItem.CalculationGroupID = ProvCTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem ProvCTCCalcItem ON tbl_ProvCTCItem.CalculationItemID = ProvCTCCalcItem.CalculationItemID", true);
        public static AuditLogMap ProvRTCItemLogMap = new AuditLogMap(110, "ProvRTCItem", "ProvRTC Template", " (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + ProvRTCCalcGroup.DisplayText + IIF(tbl_ProvRTCItem.CalculationItemID IS NULL, '', ' - ' + ProvRTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_ProvRTCItem ON AuditLog.TablePK = CAST(tbl_ProvRTCItem.ProvRTCItemID as nvarchar)\r\nLEFT OUTER JOIN tbl_CalculationGroup ProvRTCCalcGroup ON tbl_ProvRTCItem.CalculationGroupID = ProvRTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem ProvRTCCalcItem ON tbl_ProvRTCItem.CalculationItemID = ProvRTCCalcItem.CalculationItemID", true);
        public static AuditLogMap TRCTCItemLogMap = new AuditLogMap(120, "TRCTCItem", "TRCTC Template", "(tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + TRCTCCalcGroup.DisplayText + IIF(tbl_TRCTCItem.CalculationItemID IS NULL, '', ' - ' +  TRCTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_TRCTCItem ON AuditLog.TablePK = CAST(tbl_TRCTCItem.TRCTCItemID as nvarchar) \r\nLEFT OUTER JOIN tbl_CalculationGroup TRCTCCalcGroup ON tbl_TRCTCItem.CalculationGroupID = TRCTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem TRCTCCalcItem ON tbl_TRCTCItem.CalculationItemID = TRCTCCalcItem.CalculationItemID", true);
        public static AuditLogMap TRDTCItemLogMap = new AuditLogMap(130, "TRDTCItem", "TRDTC Template", " (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + TRDTCCalcGroup.DisplayText + IIF(tbl_TRDTCItem.CalculationItemID IS NULL, '', ' - ' + TRDTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_TRDTCItem ON AuditLog.TablePK = CAST(tbl_TRDTCItem.TRDTCItemID as nvarchar) \r\nLEFT OUTER JOIN tbl_CalculationGroup TRDTCCalcGroup ON tbl_TRDTCItem.CalculationGroupID = TRDTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem TRDTCCalcItem ON tbl_TRDTCItem.CalculationItemID = TRDTCCalcItem.CalculationItemID", true);
        /// <summary>
        /// A new map would follow the same pattern: a value not used above, a type name, a
        /// description expression, and join text with its own aliases for the calculation group and
        /// item tables.
        /// </summary>
        public static AuditLogMap TRRTCItemLogMapm = new AuditLogMap(140, "TRRTCItem", "TRRTC Template", " (tbl_TaxYear.Description + ' - ' + tbl_TaxPeriod.Description + ' - ' + TRRTCCalcGroup.DisplayText + IIF(tbl_TRRTCItem.CalculationItemID IS NULL, '', ' - ' + TRRTCCalcItem.DisplayText))", "LEFT OUTER JOIN tbl_TRRTCItem ON AuditLog.TablePK = CAST(tbl_TRRTCItem.TRRTCItemID as nvarchar) \r\nLEFT OUTER JOIN tbl_CalculationGroup TRRTCCalcGroup ON tbl_TRRTCItem.CalculationGroupID = TRRTCCalcGroup.CalculationGroupID\r\nLEFT OUTER JOIN tbl_CalculationItem TRRTCCalcItem ON tbl_TRRTCItem.CalculationItemID = TRRTCCalcItem.CalculationItemID", true);

        /// <summary>
        /// value and displayName go to the base constructor before this body runs. editableCheck
        /// defaults to false, which the user and DISBS maps rely on.
        /// </summary>
        public AuditLogMap(int value, string typeName, string displayName, string sqlDescriptionCaseStatement, string sqlJoinStatement, bool editableCheck = false) : base(value, displayName)
        {
            // names and values are parallel arrays in parameter order, so the trace pairs each
            // name with its argument. A new parameter must be added to both arrays at the same
            // index.
            string[] names = { nameof(value), nameof(typeName), nameof(displayName), nameof(sqlDescriptionCaseStatement), nameof(sqlJoinStatement), nameof(editableCheck) };
            object[] values = { value, typeName, displayName, sqlDescriptionCaseStatement, sqlJoinStatement, editableCheck };
            // start is 0 when tracing is declined, otherwise a Stopwatch timestamp that TraceLeave
            // uses as the start of the timed interval.
            long start = TraceEnter(CtorTraceName, CtorTraceLevel, names, values);
            try
            {
                _typeName = typeName;
                _sqlDescriptionCaseStatement = sqlDescriptionCaseStatement;
                _sqlJoinStatement = sqlJoinStatement;
                _editableCheck = editableCheck;
            }
            catch (Exception ex)
            {
                // On failure the exception is logged under the name "$exception". The bare throw
                // then rethrows it with its original stack trace.
                TraceLeave(CtorTraceName, CtorTraceLevel, start, new[] { "$exception" }, new object[] { ex });
                throw;
            }
            // The success path passes no names or values, because a constructor has no result to
            // log.
            TraceLeave(CtorTraceName, CtorTraceLevel, start, null, null);
        }

        /// <summary>
        /// Helper behind all four property getters: it runs the getter between TraceEnter and
        /// TraceLeave at the getter level and logs no arguments on entry.
        /// </summary>
        private static T TraceGet<T>(string method, Func<T> getter)
        {
            long start = TraceEnter(method, GetterTraceLevel, null, null);
            T result;
            try
            {
                result = getter();
            }
            catch (Exception ex)
            {
                TraceLeave(method, GetterTraceLevel, start, new[] { "$exception" }, new object[] { ex });
                throw;
            }
            // Logs the returned value under a single null name, giving one name slot for the one
            // result.
            TraceLeave(method, GetterTraceLevel, start, new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Wraps the level in a one-element array keyed "traceLevel". A new array is built on every
        /// call, once for entry and once for exit.
        /// </summary>
        private static Tuple<string, string>[] TraceConfig(string level)
        {
            return new[] { Tuple.Create("traceLevel", level) };
        }

        private static long TraceEnter(string method, string level, string[] names, object[] values)
        {
            Tuple<string, string>[] config = TraceConfig(level);
            // When ShouldTrace declines, nothing is logged and 0 is returned, so the Stopwatch is
            // not read.
            if (!Logger.ShouldTrace(method, config, names, values))
            {
                return 0;
            }
            Logger.TraceEnter(method, config, names, values);
            // Returns the raw Stopwatch tick count. TraceLeave reads a second count so the logger
            // receives both ends of the interval.
            return Stopwatch.GetTimestamp();
        }

        private static void TraceLeave(string method, string level, long start, string[] names, object[] values)
        {
            Tuple<string, string>[] config = TraceConfig(level);
            // ShouldTrace is asked again here with the exit names and values, so the decisions to
            // log entry and exit are made separately.
            if (Logger.ShouldTrace(method, config, names, values))
            {
                Logger.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
        }
    }
}
