using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using System.Xml.Linq;
using System.Xml;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using System.Data;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Claims;
using System.Data.Entity;
using System.IO;
using System.Runtime.Remoting.Messaging;
using RenveFen.Data.DTO;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DDTLogic));

        /// <summary>
        /// Sums the functional-currency prior-year values of the active items in one calculation
        /// group. A group ID of 0 returns 0 without querying. An item ID of 0 widens the sum to the
        /// whole group instead of one calculation item.
        /// </summary>
        public static decimal GetDDTGroupTotalPrevYearFC(IRenveFenDbContext db, int ddtCalculationGroupID, long ddtCalcItemID)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer(Log, "GetDDTGroupTotalPrevYearFC(IRenveFenDbContext, Int32, Int64)", new[] { Tuple.Create("traceLevel", "1") }, "db", db, "ddtCalculationGroupID", ddtCalculationGroupID, "ddtCalcItemID", ddtCalcItemID))
            {
                decimal ddtGroupSum = 0;

                if (ddtCalculationGroupID == 0)
                    return ddtGroupSum;

                if (ddtCalcItemID == 0)
                {
                    // Null FC prior-year values count as 0 and inactive items are left out. For
                    // example, active values 100, null and 40 give 140.
                    ddtGroupSum = db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.Active == true).Sum(x => (decimal?)(x.FCPreviousYearValue ?? 0)) ?? 0;
                }
                else
                {
                    // The same sum is narrowed to the rows linked to one calculation item.
                    // Inactive rows still don't count.
                    ddtGroupSum = db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.CalculationItemID == ddtCalcItemID && x.Active == true).Sum(x => (decimal?)(x.FCPreviousYearValue ?? 0)) ?? 0;
                }

                return ddtGroupSum;
            }
        }

        //get Deferred valuation allowance items
#if NOT_YET_COMPILING // written for another model (SharedConstants, DDTItem.ClassificationType/DDTCalculation exist nowhere); its other copy is DDTLogic.GetDdtVaItems.cs
        public static async Task<System.Collections.Generic.List<DDTItem>> GetDDT_VA_Items(IRenveFenDbContext db, int taxPeriodId)
        {
            // Only valuation-allowance items from calculations past Draft and InProgress are
            // returned. Unfinished calculations therefore never reach the allowance schedule.
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.Collections.Generic.List<RenveFen.Framework.Model.Entities.DDTItem>>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "taxPeriodId", taxPeriodId))
            {
                return await db.DDTItem.Where(x => x.DDTCalculation.TaxPeriodID == taxPeriodId && x.ClassificationType == (int)SharedConstants.CalculationClassificationType.DeferredValuationAllowance &&
                                                x.DDTCalculation.CalculationStatus != (int)SharedConstants.DDTCalculationStatuses.Draft &&
                                                x.DDTCalculation.CalculationStatus != (int)SharedConstants.DDTCalculationStatuses.InProgress).ToListAsync();
            }
        }
#endif

        //get Deferred valuation allowance totals
#if OTHER_VERSION // the copy built is DDTLogic.VaTotalsAndMapItems.cs (fits the model); this one reads SharedConstants, DDTItem.ClassificationType/DDTCalculation
        public static async Task<Tuple<decimal, decimal, decimal>> GetDDT_VA_Totals(IRenveFenDbContext db, int taxPeriodId)
        {
            // Returns (current, previous, change) for the period's valuation-allowance items. With
            // no qualifying items all three stay 0.
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.Tuple<decimal, decimal, decimal>>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "taxPeriodId", taxPeriodId))
            {
                decimal currentDDTAllocations = 0.0M;
                decimal previousDDTAllocations = 0.0M;
                decimal changeInDDTAllocations = 0.0M;

                //get items associated with current year, calculate totals
                var currentCalcs = await db.DDTItem.Where(x => x.DDTCalculation.TaxPeriodID == taxPeriodId && x.ClassificationType == (int)SharedConstants.CalculationClassificationType.DeferredValuationAllowance &&
                                                x.DDTCalculation.CalculationStatus != (int)SharedConstants.DDTCalculationStatuses.Draft &&
                                                x.DDTCalculation.CalculationStatus != (int)SharedConstants.DDTCalculationStatuses.InProgress).ToListAsync();

                if (currentCalcs.Count > 0)
                {
                    // Null current or prior values count as 0.
                    currentDDTAllocations = currentCalcs.Sum(x => (x.Value ?? 0.0M));
                    previousDDTAllocations = currentCalcs.Sum(x => (x.PreviousYearValue ?? 0.0M));
                    // The change is current minus previous. For example, 120 against 100 gives 20,
                    // and 80 against 100 gives -20.
                    changeInDDTAllocations = (currentDDTAllocations - previousDDTAllocations);
                }

                return new Tuple<decimal, decimal, decimal>(currentDDTAllocations, previousDDTAllocations, changeInDDTAllocations);
            }
        }
#endif

        //get deferred valuation allowance totals associated to a DTC
#if OTHER_VERSION // the copy built is DDTLogic.GetDDTXML.cs; this one reads SharedConstants, DDTItem.ClassificationType/DDTCalculation
        public static async Task<Tuple<decimal, decimal, decimal>> GetDDT_VA_Item(IRenveFenDbContext db, int taxPeriodId, DDTItem item)
        {
            // Same totals as GetDDT_VA_Totals, but limited to rows that share the given item's
            // CalculationItemID. The item's own ID is not used.
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.Tuple<decimal, decimal, decimal>>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "taxPeriodId", taxPeriodId, "item", item))
            {
                decimal currentDDTAllocations = 0.0M;
                decimal previousDDTAllocations = 0.0M;
                decimal changeInDDTAllocations = 0.0M;

                // A null item yields zeros instead of a query.
                if (item == null)
                {
                    return new Tuple<decimal, decimal, decimal>(currentDDTAllocations, previousDDTAllocations, changeInDDTAllocations);
                }
                //get items associated with current year, calculate totals
                var currentCalcs = await db.DDTItem.Where(x => x.DDTCalculation.TaxPeriodID == taxPeriodId &&
                                                x.ClassificationType == (int)SharedConstants.CalculationClassificationType.DeferredValuationAllowance &&
                                                x.CalculationItemID == item.CalculationItemID &&
                                                x.DDTCalculation.CalculationStatus != (int)SharedConstants.DDTCalculationStatuses.Draft &&
                                                x.DDTCalculation.CalculationStatus != (int)SharedConstants.DDTCalculationStatuses.InProgress).ToListAsync();

                if (currentCalcs.Count > 0)
                {
                    currentDDTAllocations = currentCalcs.Sum(x => (x.Value ?? 0.0M));
                    previousDDTAllocations = currentCalcs.Sum(x => (x.PreviousYearValue ?? 0.0M));
                    changeInDDTAllocations = (currentDDTAllocations - previousDDTAllocations);
                }

                return new Tuple<decimal, decimal, decimal>(currentDDTAllocations, previousDDTAllocations, changeInDDTAllocations);
            }
        }
#endif

        /// <summary>
        /// Creates one mapping row that links a deferred item to either the current-year or the
        /// prior-year DTC item, never both.
        /// </summary>
        public static DDTMapping AddDDTMappingPassthrough(IRenveFenDbContext db, int ddtViewId, long ddtItemID, long dtcItemID, bool forPreviousYear, LockInfo lockInfo)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<RenveFen.Framework.Model.Entities.DDTMapping>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "ddtViewId", ddtViewId, "ddtItemID", ddtItemID, "dtcItemID", dtcItemID, "forPreviousYear", forPreviousYear, "lockInfo", lockInfo))
            {
                DDTMapping item = default(DDTMapping);

                item = db.DDTMapping.Create();

                item.DDTItemID = ddtItemID;
                item.DDTViewID = ddtViewId;

                // The flag decides which column is set. A prior-year mapping leaves DTCItemID
                // unset, and a current-year one leaves PreviousDTCItemID unset.
                if (forPreviousYear)
                    item.PreviousDTCItemID = dtcItemID;
                else
                    item.DTCItemID = dtcItemID;

                db.DDTMapping.Add(item);

                // Saved at once, so the returned entity carries its database-generated values.
                db.SaveChanges();

                return item;
            }
        }

#if OTHER_VERSION // the copy built is DDTLogic.VaTotalsAndMapItems.cs; this one calls TableTypes, db.ExecuteStoredProcedureNonQueryAsync/GetConnectionString (exist nowhere)
        /// <summary>
        /// Links the given DTC items to one deferred item through spDDTMappings. The lock details
        /// let the procedure check or take record locks under this user's session.
        /// </summary>
        public static async Task MapItems(IRenveFenDbContext db, int viewId, bool forPreviousYear, long ddtItemID, List<DTCInfo> dtItems, LockInfo lockInfo)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "viewId", viewId, "forPreviousYear", forPreviousYear, "ddtItemID", ddtItemID, "dtItems", dtItems, "lockInfo", lockInfo))
            {
                var conn = new System.Data.SqlClient.SqlConnection(db.GetConnectionString());

                System.Data.SqlClient.SqlCommand getGridCmd = new System.Data.SqlClient.SqlCommand("spDDTMappings");
                getGridCmd.Parameters.Add("DDTViewID", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DDTViewID"].Value = viewId;

                getGridCmd.Parameters.Add("ForPreviousYear", System.Data.SqlDbType.Bit);

                // The procedure expects a bit, so the flag is sent as 1 or 0.
                if (forPreviousYear)
                    getGridCmd.Parameters["ForPreviousYear"].Value = 1;
                else
                    getGridCmd.Parameters["ForPreviousYear"].Value = 0;

                getGridCmd.Parameters.Add("ProcessDTCs", System.Data.SqlDbType.Structured);

                // The table-valued parameter is built with the same year flag. Its rows must match
                // the column that ForPreviousYear selects.
                getGridCmd.Parameters["ProcessDTCs"].Value = TableTypes.ConvertDTCInfo(dtItems, forPreviousYear);

                getGridCmd.Parameters.Add("DDTItemID", System.Data.SqlDbType.BigInt);
                getGridCmd.Parameters["DDTItemID"].Value = ddtItemID;

                // The six lock parameters describe the caller's session. They are repeated in
                // UnmapItems and the display commands, so keep all of them in the same order and
                // with the same types.
                getGridCmd.Parameters.Add("CurrentUsername", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentUsername"].Value = lockInfo.CreatedBy;

                getGridCmd.Parameters.Add("CurrentIP", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentIP"].Value = lockInfo.IPAddress;

                getGridCmd.Parameters.Add("LockMachine", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockMachine"].Value = lockInfo.MachineName;

                getGridCmd.Parameters.Add("LockSessionID", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockSessionID"].Value = lockInfo.HttpSessionId;

                getGridCmd.Parameters.Add("LockType", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["LockType"].Value = (int)lockInfo.LockType;

                // The DTC lock expiry reuses the general lock expiry from lockInfo.
                getGridCmd.Parameters.Add("DTCLockExpireInMinutes", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DTCLockExpireInMinutes"].Value = lockInfo.ExpiryInMinutes;

                getGridCmd.Connection = conn;

                await db.ExecuteStoredProcedureNonQueryAsync(getGridCmd);
            }
        }
#endif

#if OTHER_VERSION // the copy built is DDTLogic.UnmapAndPriorYearMapping.cs; this one is written for another model (TableTypes, UnmapInfo, db.ExecuteStoredProcedureNonQueryAsync exist nowhere)
        /// <summary>
        /// Removes mappings through spDDTMappingsDelete, under the same locking parameters as
        /// MapItems.
        /// </summary>
        public static async Task UnmapItems(IRenveFenDbContext db, int viewId, bool forPreviousYear, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "viewId", viewId, "forPreviousYear", forPreviousYear, "mapItems", mapItems, "lockInfo", lockInfo))
            {
                var conn = new System.Data.SqlClient.SqlConnection(db.GetConnectionString());

                System.Data.SqlClient.SqlCommand getGridCmd = new System.Data.SqlClient.SqlCommand("spDDTMappingsDelete");
                getGridCmd.Parameters.Add("DDTViewID", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DDTViewID"].Value = viewId;

                getGridCmd.Parameters.Add("ForPreviousYear", System.Data.SqlDbType.Bit);

                if (forPreviousYear)
                    getGridCmd.Parameters["ForPreviousYear"].Value = 1;
                else
                    getGridCmd.Parameters["ForPreviousYear"].Value = 0;

                getGridCmd.Parameters.Add("ProcessMaps", System.Data.SqlDbType.Structured);
                // Each mapping is reduced to a pair of deferred item and DTC item. The DTC side
                // comes from the prior-year or the current-year column to match ForPreviousYear,
                // and a null ID is sent as 0.
                getGridCmd.Parameters["ProcessMaps"].Value = (forPreviousYear ? TableTypes.ConvertDDTMappings(mapItems.Select(m => new UnmapInfo { DDTItemID = m.DDTItemID, DTCItemID = m.PreviousDTCItemID ?? 0 }).ToList()) : TableTypes.ConvertDDTMappings(mapItems.Select(m => new UnmapInfo { DDTItemID = m.DDTItemID, DTCItemID = m.DTCItemID ?? 0 }).ToList()));

                getGridCmd.Parameters.Add("CurrentUsername", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentUsername"].Value = lockInfo.CreatedBy;

                getGridCmd.Parameters.Add("CurrentIP", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentIP"].Value = lockInfo.IPAddress;

                getGridCmd.Parameters.Add("LockMachine", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockMachine"].Value = lockInfo.MachineName;

                getGridCmd.Parameters.Add("LockSessionID", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockSessionID"].Value = lockInfo.HttpSessionId;

                getGridCmd.Parameters.Add("LockType", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["LockType"].Value = (int)lockInfo.LockType;

                getGridCmd.Parameters.Add("DTCLockExpireInMinutes", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DTCLockExpireInMinutes"].Value = lockInfo.ExpiryInMinutes;

                getGridCmd.Connection = conn;

                await db.ExecuteStoredProcedureNonQueryAsync(getGridCmd);
            }
        }
#endif

#if NOT_YET_COMPILING // written for another DDTMappingDataDto (DTCMappings/PreviousYearDTCMappings); its other copies are DDTLogic.SaveMappings.cs and DDTLogic.DeleteViewAndItem.cs
        /// <summary>
        /// Loads both current-year and prior-year DTC mappings for a view in two separate queries.
        /// </summary>
        public static async Task<DDTMappingDataDto> GetDDTMappingData(IRenveFenDbContext db, int viewId)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<RenveFen.Data.DTO.DDTMappingDataDto>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "viewId", viewId))
            {
                DDTMappingDataDto viewMap = new DDTMappingDataDto();

                viewMap.DTCMappings = await db.DTCMapping.Where(x => x.DDTViewID == viewId).ToListAsync();
                viewMap.PreviousYearDTCMappings = await db.PreviousYearDTCMapping.Where(x => x.DDTViewID == viewId).ToListAsync();

                return viewMap;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DDTLogic.CreateDDTXML.cs; this one calls NewDDTDisplayColumns/NewUIDataHandler (exist nowhere)
        /// <summary>
        /// Runs the mapping-view display procedure and parses its XML into grid results, using the
        /// shared DDT column set.
        /// </summary>
        internal static async Task<GridResult> CreateDDTMappingXML(IRenveFenDbContext db, int viewId, bool mapFromPreviousDTC, LockInfo lockInfo, string[] roles)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<GridResult>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "viewId", viewId, "mapFromPreviousDTC", mapFromPreviousDTC, "lockInfo", lockInfo, "roles", roles))
            {
                string mXML = await GetDDTMappingXML(db, viewId, mapFromPreviousDTC, lockInfo, roles);

                NewUIDataHandler dataHandler = new NewUIDataHandler(NewDDTDisplayColumns.GridColumns, mXML);

                dataHandler.Parse();

                return dataHandler.Results;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DDTLogic.GetDDTXML.cs; this one calls SharedConstants, db.ExecuteStoredProcedureCommandXMLAsync (exist nowhere)
        /// <summary>
        /// Returns raw XML from spDDTDisplay in mapping mode. No tax period is sent here, unlike
        /// GetDDTXML.
        /// </summary>
        public static async Task<string> GetDDTMappingXML(IRenveFenDbContext db, int viewId, bool mapFromPreviousDTC, LockInfo lockInfo, string[] roles)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.String>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "viewId", viewId, "mapFromPreviousDTC", mapFromPreviousDTC, "lockInfo", lockInfo, "roles", roles))
            {
                var conn = new System.Data.SqlClient.SqlConnection(db.GetConnectionString());

                // The role list drives the display flags. A missing role simply sends false.
                bool calcUIDefault = roles.Contains(SharedConstants.UiDefaults.NewUI);

                System.Data.SqlClient.SqlCommand getGridCmd = new System.Data.SqlClient.SqlCommand("spDDTDisplay");
                // 180 seconds allows for a slow display procedure. The usual ADO.NET default is
                // 30.
                getGridCmd.CommandTimeout = 180;
                getGridCmd.Parameters.Add("CalcSummary", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["CalcSummary"].Value = false;

                getGridCmd.Parameters.Add("DDTViewID", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DDTViewID"].Value = viewId;

                getGridCmd.Parameters.Add("MappingView", System.Data.SqlDbType.Bit);
                // MappingView true switches the procedure to the mapping layout that
                // CreateDDTMappingXML parses.
                getGridCmd.Parameters["MappingView"].Value = true;

                getGridCmd.Parameters.Add("MapFromPreviousDTC", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["MapFromPreviousDTC"].Value = mapFromPreviousDTC;

                getGridCmd.Parameters.Add("CalcUIDefault", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["CalcUIDefault"].Value = calcUIDefault;

                getGridCmd.Parameters.Add("CurrentUsername", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentUsername"].Value = lockInfo.CreatedBy;

                getGridCmd.Parameters.Add("CurrentIP", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentIP"].Value = lockInfo.IPAddress;

                getGridCmd.Parameters.Add("LockMachine", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockMachine"].Value = lockInfo.MachineName;

                getGridCmd.Parameters.Add("LockSessionID", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockSessionID"].Value = lockInfo.HttpSessionId;

                getGridCmd.Parameters.Add("LockType", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["LockType"].Value = (int)lockInfo.LockType;

                // Both lock expiry parameters take the same lockInfo value.
                getGridCmd.Parameters.Add("LockExpireInMinutes", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["LockExpireInMinutes"].Value = lockInfo.ExpiryInMinutes;

                getGridCmd.Parameters.Add("DTCLockExpireInMinutes", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DTCLockExpireInMinutes"].Value = lockInfo.ExpiryInMinutes;

                getGridCmd.Parameters.Add("ReturnXML", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["ReturnXML"].Value = true;

                getGridCmd.Parameters.Add("UseRowBackColor", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["UseRowBackColor"].Value = roles.Contains(SharedConstants.RoleNames.DDTUseRowBackColor);

                getGridCmd.Parameters.Add("DisplayFCAmounts", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["DisplayFCAmounts"].Value = roles.Contains(SharedConstants.RoleNames.DDTDisplayFCAmounts);

                getGridCmd.Connection = conn;

                return await db.ExecuteStoredProcedureCommandXMLAsync(getGridCmd);
            }
        }
#endif

        /// <summary>
        /// Compares prior-year values with null treated as a value of its own. Both null means
        /// unchanged, exactly one null means changed, and otherwise the decimals are compared.
        /// </summary>
        private static bool _prevYearValueChanged(DDTItem current, DDTItem previous)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.Boolean>(Log, new[] { Tuple.Create("traceLevel", "2") }, "current", current, "previous", previous))
            {
                if (previous.PreviousYearValue == null && current.PreviousYearValue == null)
                    return false;

                if (previous.PreviousYearValue == null || current.PreviousYearValue == null)
                    return true;

                return previous.PreviousYearValue.Value != current.PreviousYearValue.Value;
            }
        }

        /// <summary>
        /// Same null rules as _prevYearValueChanged, applied to the functional-currency prior-year
        /// value.
        /// </summary>
        private static bool _fcPrevYearValueChanged(DDTItem current, DDTItem previous)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.Boolean>(Log, new[] { Tuple.Create("traceLevel", "2") }, "current", current, "previous", previous))
            {
                if (previous.FCPreviousYearValue == null && current.FCPreviousYearValue == null)
                    return false;

                if (previous.FCPreviousYearValue == null || current.FCPreviousYearValue == null)
                    return true;

                return previous.FCPreviousYearValue.Value != current.FCPreviousYearValue.Value;
            }
        }

#if OTHER_VERSION // the copy built is DDTLogic.CreateDDTXML.cs; this one is another program: it parses the XML of this file's stored-procedure GetDDTXML with NewUIDataHandler/NewDDTDisplayColumns (declared nowhere)
        /// <summary>
        /// Builds the schedule grid for one period and view, then parses the XML with the same
        /// column set as the mapping grid.
        /// </summary>
        internal static async Task<GridResult> CreateDDTXML(IRenveFenDbContext db, int taxPeriodId, int viewId, bool showValuationAllowance, CurrencyType curType, int? reportingCurrencyID, LockInfo lockInfo, string[] roles)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<GridResult>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "taxPeriodId", taxPeriodId, "viewId", viewId, "showValuationAllowance", showValuationAllowance, "curType", curType, "reportingCurrencyID", reportingCurrencyID, "lockInfo", lockInfo, "roles", roles))
            {
                string mXML = await GetDDTXML(db, taxPeriodId, viewId, showValuationAllowance, curType, reportingCurrencyID, lockInfo, roles);

                NewUIDataHandler dataHandler = new NewUIDataHandler(NewDDTDisplayColumns.GridColumns, mXML);

                dataHandler.Parse();

                return dataHandler.Results;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DDTLogic.GetDDTXML.cs; this one is written for another model (SharedConstants, TPTypeCodes, XMLCommon exist nowhere; runs stored procedure dbo.SpDDTDisplay)
        /// <summary>
        /// Runs the display procedure in schedule mode and rebuilds its rows as grid XML. Amount
        /// cells are formatted for the chosen currency, and the source data set is attached as an
        /// attribute.
        /// </summary>
        public static async Task<string> GetDDTXML(IRenveFenDbContext db, int taxPeriodID, int viewId, bool showValuationAllowance, CurrencyType curType, int? reportingCurrencyID, LockInfo lockInfo, string[] roles)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<System.String>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "taxPeriodID", taxPeriodID, "viewId", viewId, "showValuationAllowance", showValuationAllowance, "curType", curType, "reportingCurrencyID", reportingCurrencyID, "lockInfo", lockInfo, "roles", roles))
            {
                // Contains always returns a value, so .Value further down has something to read.
                bool? showAllCurrencies = roles.Contains(SharedConstants.RoleNames.DDTDisplayAllCurrencies);
                bool? calcUIDefault = roles.Contains(SharedConstants.UiDefaults.NewUI);

                DataSet ds = new DataSet();
                string mXML = "";

                var conn = new System.Data.SqlClient.SqlConnection(db.GetConnectionString());

                System.Data.SqlClient.SqlCommand getGridCmd = new System.Data.SqlClient.SqlCommand("dbo.SpDDTDisplay");
                getGridCmd.CommandTimeout = 180;
                getGridCmd.Parameters.Add("CalcSummary", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["CalcSummary"].Value = false;

                getGridCmd.Parameters.Add("TaxPeriodID", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["TaxPeriodID"].Value = taxPeriodID;

                getGridCmd.Parameters.Add("DDTViewID", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DDTViewID"].Value = viewId;

                getGridCmd.Parameters.Add("MappingView", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["MappingView"].Value = false;

                getGridCmd.Parameters.Add("MapFromPreviousDTC", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["MapFromPreviousDTC"].Value = false;

                getGridCmd.Parameters.Add("CalcUIDefault", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["CalcUIDefault"].Value = calcUIDefault;

                getGridCmd.Parameters.Add("CurrentUsername", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentUsername"].Value = lockInfo.CreatedBy;

                getGridCmd.Parameters.Add("CurrentIP", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["CurrentIP"].Value = lockInfo.IPAddress;

                getGridCmd.Parameters.Add("LockMachine", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockMachine"].Value = lockInfo.MachineName;

                getGridCmd.Parameters.Add("LockSessionID", System.Data.SqlDbType.NVarChar);
                getGridCmd.Parameters["LockSessionID"].Value = lockInfo.HttpSessionId;

                getGridCmd.Parameters.Add("LockType", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["LockType"].Value = (int)lockInfo.LockType;

                getGridCmd.Parameters.Add("LockExpireInMinutes", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["LockExpireInMinutes"].Value = lockInfo.ExpiryInMinutes;

                getGridCmd.Parameters.Add("DTCLockExpireInMinutes", System.Data.SqlDbType.Int);
                getGridCmd.Parameters["DTCLockExpireInMinutes"].Value = lockInfo.ExpiryInMinutes;

                getGridCmd.Parameters.Add("NewUI", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["NewUI"].Value = true;

                getGridCmd.Parameters.Add("ReturnXML", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["ReturnXML"].Value = true;

                // Functional currency sends no ReturnFormat and relies on the procedure's default.
                // Recording and Reporting both send format 2, and only Reporting passes
                // ReportingCurrencyID, which may be null.
                switch (curType)
                {
                    case CurrencyType.Recording:
                        getGridCmd.Parameters.Add("ReturnFormat", System.Data.SqlDbType.Int);
                        getGridCmd.Parameters["ReturnFormat"].Value = 2;
                        break;
                    case CurrencyType.Reporting:
                        getGridCmd.Parameters.Add("ReportingCurrencyID", System.Data.SqlDbType.Int);
                        getGridCmd.Parameters["ReportingCurrencyID"].Value = reportingCurrencyID;

                        getGridCmd.Parameters.Add("ReturnFormat", System.Data.SqlDbType.Int);
                        getGridCmd.Parameters["ReturnFormat"].Value = 2;

                        break;
                    default:
                        break;
                }

                getGridCmd.Parameters.Add("GroupTranslationAvailable", System.Data.SqlDbType.Bit);

                // Users with the all-currencies role are told that group translation is available.
                if (showAllCurrencies.Value)
                    getGridCmd.Parameters["GroupTranslationAvailable"].Value = 1;
                else
                    getGridCmd.Parameters["GroupTranslationAvailable"].Value = 0;

                getGridCmd.Parameters.Add("UseRowBackColor", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["UseRowBackColor"].Value = roles.Contains(SharedConstants.RoleNames.DDTUseRowBackColor);

                getGridCmd.Parameters.Add("DisplayFCAmounts", System.Data.SqlDbType.Bit);
                getGridCmd.Parameters["DisplayFCAmounts"].Value = roles.Contains(SharedConstants.RoleNames.DDTDisplayFCAmounts);

                getGridCmd.Connection = conn;

                mXML = await db.ExecuteStoredProcedureCommandXMLAsync(getGridCmd);

                xmlRoot xmlGrid = new xmlRoot();

                int decimalPlaces = 0;

                // Only these amount columns can become editable input cells, and only on rows
                // flagged UserInputValue.
                List<string> userEditableAmountColumns = new List<string>() { "Amount", "PrevYearAmount", "ActualAmount", "PrevYearActualAmount", "FCAmount", "FCPrevYearAmount" };

                // The procedure can return an empty root in any of these spellings. Each one leads
                // to the single blank row below instead of parsing.
                if (mXML != null && mXML != "<root />" && mXML != "<root></root>" && mXML != "<root/>")
                {
                    // DTD processing is prohibited while the returned XML is loaded.
                    var addQueryXml = XDocument.Load(new XmlTextReader(new StringReader(mXML)) { DtdProcessing = DtdProcessing.Prohibit });
                    ds = XMLCommon.DataSetFromXml(addQueryXml.ToString());

                    // The column types read from the root are applied to the data set. The default
                    // branch further down depends on those types through the tpType extended
                    // property.
                    XMLCommon.VerifyColumnDataTypes(ds, addQueryXml.Root);

                    // Functional amounts show 5 decimal places, and recording and reporting
                    // amounts show 2.
                    switch (curType)
                    {
                        case CurrencyType.Functional:
                            decimalPlaces = 5;
                            break;
                        case CurrencyType.Recording:
                            decimalPlaces = 2;
                            break;
                        case CurrencyType.Reporting:
                            decimalPlaces = 2;
                            break;
                    }

                    XmlDocument rowsXml = new XmlDocument();
                    rowsXml.LoadXml(addQueryXml.ToString());
                    XmlNodeList nodelistRows = rowsXml.DocumentElement.ChildNodes;

                    // One entry is added per row and indexed by RowID. Because RowID equals the
                    // running counter, the index always stays within the list.
                    List<string> userInputColumns = new List<string>() { };

                    int counter = 0;

                    foreach (XmlNode node in nodelistRows)
                    {
                        XDataRow newlyInsertedRow;

                        newlyInsertedRow = xmlGrid[0].AddDataRow();

                        newlyInsertedRow.RowID = counter;
                        counter += 1;

                        // Every row must carry both header flags, because a missing element here
                        // ends in an exception instead of a default.
                        newlyInsertedRow.IsClassHeaderInViewMode = XmlConvert.ToBoolean(node.SelectSingleNode("Text[@name='IsClassHeaderInViewMode']").InnerText);

                        newlyInsertedRow.IsCategoryHeaderInViewMode = XmlConvert.ToBoolean(node.SelectSingleNode("Text[@name='IsCategoryHeaderInViewMode']").InnerText);
                        userInputColumns.Add("");

                        int colIndex = 0;

                        // colIndex counts child elements, so each row's elements must arrive in
                        // the same order as the columns of the first data table.
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            XmlElement xe = (XmlElement)child;

                            string colName = xe.Attributes["name"].InnerText;

                            // Apostrophes can arrive still escaped in column names, and matching
                            // below needs the plain character.
                            if (colName.Contains("&#39;"))
                            {
                                colName = colName.Replace("&#39;", "'");
                            }

                            dynamic cell;

                            switch (colName)
                            {
                                case "PDTCFieldName":
                                    // Field names are cut to 85 characters and an empty element
                                    // gives "".
                                    newlyInsertedRow.PDTCFieldName = child.FirstChild != null ? Utilities.TruncateString(child.InnerText, 85).Trim() : "";
                                    break;

                                case "Description":

                                    if (child.FirstChild != null)
                                    {
                                        string value = child.InnerText;

                                        decimal floatCol = 0;

                                        // A numeric description is kept whole, and only text
                                        // descriptions are cut to 85 characters.
                                        if (decimal.TryParse(value, out floatCol))
                                        {
                                            newlyInsertedRow.Description = value;
                                        }
                                        else
                                        {
                                            newlyInsertedRow.Description = Utilities.TruncateString(value, 85).Trim();
                                        }
                                    }
                                    else
                                    {
                                        newlyInsertedRow.Description = "";
                                    }
                                    break;

                                case "CurrentYearLabel":
                                    if (child.FirstChild != null)
                                    {
                                        // Year labels are capped at 35 characters, for example a
                                        // 40-character label keeps its first 35.
                                        newlyInsertedRow.CurrentYearLabel = child.InnerText.ToString().Length <= 35 ? child.InnerText.ToString().Trim() : child.InnerText.Substring(0, 35).ToString().Trim();
                                    }
                                    else
                                    {
                                        newlyInsertedRow.CurrentYearLabel = "";
                                    }
                                    break;

                                case "PrevYearLabel":
                                    newlyInsertedRow.PrevYearLabel = child.FirstChild != null ? child.InnerText.ToString().Length <= 35 ? child.InnerText.ToString().Trim() : child.InnerText.Substring(0, 35).ToString().Trim() : "";
                                    break;

                                case "UserInputValue":
                                    newlyInsertedRow.UserInputValue = XmlConvert.ToBoolean(child.InnerText.ToString());
                                    if (newlyInsertedRow.UserInputValue)
                                    {
                                        // Only rows flagged true record the flag text, and all
                                        // other rows keep "".
                                        userInputColumns[(int)(newlyInsertedRow.RowID)] = child.InnerText.ToString();
                                    }
                                    break;

                                case "IsLocked":
                                    newlyInsertedRow.isLocked = XmlConvert.ToBoolean(child.InnerText.ToString());
                                    break;

                                case "LockedBy":
                                    // Lock owner and machine are capped at 152 characters.
                                    newlyInsertedRow.LockedBy = child.FirstChild != null ? child.InnerText.ToString().Length <= 152 ? child.InnerText.ToString().Trim() : child.InnerText.Substring(0, 152).ToString().Trim() : "";
                                    break;

                                case "LockedByMachine":
                                    newlyInsertedRow.LockedByMachine = child.FirstChild != null ? child.InnerText.ToString().Length <= 152 ? child.InnerText.ToString().Trim() : child.InnerText.Substring(0, 152).ToString().Trim() : "";
                                    break;

                                case "LockDate":
                                    newlyInsertedRow.LockDate = child.InnerText.ToString();
                                    break;

                                case "LockType":
                                    newlyInsertedRow.LockType = child.InnerText.ToString();
                                    break;

                                case "PDTCFieldID":
                                case "CetoSeq":
                                    // Both columns must contain text, because an empty element
                                    // throws here.
                                    newlyInsertedRow[colName] = Int64.Parse(child.FirstChild.Value.Trim());
                                    break;

                                case "PrevYearActualAmount":
                                case "ActualAmount":
                                case "PrevYearAmount":
                                case "Amount":
                                case "FCAmount":
                                case "FCPrevYearAmount":
                                    // An empty amount element is shown as 0 instead of failing.
                                    decimal dAmount = child.FirstChild != null ? decimal.Parse(child.FirstChild.Value.Trim()) : decimal.Parse("0");
                                    bool userEditable = false;
                                    string mformat = "NoBorder_Indent3TextBox_MoneyNumeric";

                                    if (userEditableAmountColumns.Contains(colName))
                                    {
                                        // Editability comes from the row's own UserInputValue
                                        // element, whatever order the columns arrive in.
                                        userEditable = XmlConvert.ToBoolean(node.SelectSingleNode("Text[@name='UserInputValue']").InnerText);

                                        if (userEditable)
                                            mformat = "UserInput";
                                    }

                                    cell = newlyInsertedRow.AddCellToRow(new StyledXmlString("", mformat));
                                    cell.formatString = XMLCommon.CurrencyFormatMinusSign(decimalPlaces);
                                    cell.Value = dAmount;
                                    cell.ToolTip = dAmount.ToString();
                                    // Editable cells get a grey background so input fields stand
                                    // apart from computed ones.
                                    cell.BackColor = userEditable ? System.Drawing.Color.Gainsboro : System.Drawing.Color.White;

                                    break;

                                case "IsHeaderRow":
                                case "IsImportedHeader":
                                case "IsClassHeaderInViewMode":
                                case "IsCategoryHeaderInViewMode":
                                    cell = newlyInsertedRow.AddCellToRow(new StyledXmlString("", "NoBorder_Indent3TextBox_MoneyNumeric"));
                                    // An empty flag element reads as false.
                                    cell.Value = child.FirstChild != null ? XmlConvert.ToBoolean(child.InnerText.ToString()) : false;
                                    break;

                                case "RecordingCurrencyID":
                                case "FunctionalCurrencyID":
                                case "ReportingCurrencyID":
                                    cell = newlyInsertedRow.AddCellToRow(child.InnerText.ToString());
                                    // Currency IDs are shown with at most 5 characters.
                                    cell.Value = child.FirstChild != null ? Utilities.TruncateString(child.InnerText.ToString(), 5).Trim() : "";
                                    break;

                                case "SectionType":
                                    cell = newlyInsertedRow.AddCellToRow(XmlConvert.ToInt32(child.InnerText.ToString()));
                                    // The incoming value only seeds the cell and is then replaced.
                                    // With valuation allowance shown, Functional maps to the
                                    // functional section and every other currency to the reporting
                                    // section. Otherwise the section is All.
                                    cell.Value = showValuationAllowance ? (curType == CurrencyType.Functional ? (int)XMLCommon.e2o_SectionType.FunctionalCurrency : (int)XMLCommon.e2o_SectionType.ReportingCurrency) : (int)XMLCommon.e2o_SectionType.All;
                                    break;

                                default:

                                    //colName = colname in the table to the xml output file.  We need to know the column to determine its datatype a bit down
                                    DataColumn thisCol = ds.Tables[0].Columns[colIndex];

                                    if ((thisCol != null) && (thisCol.ExtendedProperties["tpType"] != null))
                                    {
                                        switch ((TPTypeCodes)thisCol.ExtendedProperties["tpType"])
                                        {
                                            case (TPTypeCodes.Int):
                                            case (TPTypeCodes.Long):
                                                cell = newlyInsertedRow.AddCellToRow(XmlConvert.ToInt64(child.InnerText.Trim()));
                                                cell.Value = child.FirstChild != null ? Int64.Parse(child.FirstChild.Value.Trim()) : 0;
                                                break;

                                            case (TPTypeCodes.Float):
                                            case (TPTypeCodes.Decimal):
                                                // The format comes from the element's first text
                                                // node. Anything but the DOLLAR code keeps only its
                                                // first space-separated word, so "N2 USD" becomes
                                                // "N2".
                                                string format = child.SelectNodes("text()").Item(0).Value;

                                                if (format != SharedConstants.CurrencyCodes.DOLLAR)
                                                {
                                                    char[] formatSplitter = new char[] { ' ' };
                                                    string[] arrayFormats = format.Split(formatSplitter);
                                                    format = arrayFormats[0].Trim();
                                                }

                                                cell = newlyInsertedRow.AddCellToRow(new StyledXmlString("", "NoBorder_Indent3TextBox_MoneyNumeric"));
                                                cell.formatString = format;
                                                cell.Value = child.FirstChild != null ? Decimal.Parse(child.FirstChild.Value.Trim()) : 0;
                                                break;

                                            case (TPTypeCodes.Bool):
                                                cell = newlyInsertedRow.AddCellToRow(new StyledXmlString("", "NoBorder_Indent3TextBox_MoneyNumeric"));
                                                cell.Value = child.FirstChild != null ? XmlConvert.ToBoolean(child.InnerText.ToString()) : false;
                                                break;

                                            default:
                                                //non numeric, all strings get the graph paper treatment
                                                int maxLen;
                                                string align = "Left";
                                                long cetoSeq;

                                                // Label and description columns reach here only
                                                // under a spelling other than the cases above. They
                                                // get 25 characters, whole numbers get 5 characters
                                                // centred, and other text gets 50.
                                                if (colName == "PrevYearLabel" || colName == "CurrentYearLabel" || colName == "Description")
                                                {
                                                    maxLen = 25;
                                                }
                                                else if (Int64.TryParse(child.InnerText.ToString().Trim(), out cetoSeq))
                                                {
                                                    maxLen = 5;
                                                    align = "Center";
                                                }
                                                else
                                                {
                                                    maxLen = 50;
                                                }

                                                if (child.FirstChild != null)
                                                {
                                                    cell = newlyInsertedRow.AddCellToRow(child.InnerText.ToString());
                                                    cell.Value = Utilities.TruncateString(child.InnerText.ToString(), maxLen).Trim();
                                                    // The tooltip keeps up to 1024 characters of the
                                                    // full text, so the truncated cell text can still be
                                                    // read in full.
                                                    cell.ToolTip = child.InnerText.ToString().Length <= 1024 ? child.InnerText.ToString().Trim() : child.InnerText.Substring(0, 1024).ToString().Trim();
                                                    cell.Alignment = align;
                                                }
                                                else
                                                {
                                                    cell = newlyInsertedRow.AddCellToRow("");
                                                    cell.Value = "";
                                                    cell.ToolTip = "";
                                                    cell.Alignment = align;
                                                }

                                                break;
                                        }
                                    }

                                    break;
                            }

                            colIndex += 1;
                        }
                    }

                    // Root attributes from the procedure are copied to the grid so that grid-level
                    // settings survive.
                    foreach (XmlAttribute att in rowsXml.DocumentElement.Attributes)
                    {
                        xmlGrid[0].SetAttribute(att.Name, att.Value);
                    }

                    // The parsed data set is exported into an attribute for consumers that need
                    // the raw results.
                    xmlGrid[0].SetAttribute("ResultsDataSet", RenveFen.ExpImp.DataSetExportXml.ExportXml.Export(ds));
                }
                else
                {
                    // An empty result still yields one blank row, so the grid always has at least
                    // one row to render.
                    xmlGrid[0].AddDataRow();
                }

                return (xmlGrid[0].OwnerDocument.InnerXml);
            }
        }
#endif

        public static async Task<CalculationApprovalDto> DDTCalculationApproval(IRenveFenDbContext db, int taxPeriodID)
        {
            using (RenveFen.Tracer.Serilog.Adapters.LogHelperAdapter.NewTracer<RenveFen.Data.CalculationApprovalDto>(Log, new[] { Tuple.Create("traceLevel", "1") }, "db", db, "taxPeriodID", taxPeriodID))
            {
                CalculationApprovalDto result = new CalculationApprovalDto();

                await Task.Yield();

                return result;
            }
        }
    }
}
