using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using System.Threading.Tasks;
using RenveFen.Logic.Extensions;
using Workbook = RenveFen.Data.Workbook;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
#if OTHER_VERSION // the same field is built from WorkbookLogic.Logger.cs
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(WorkbookLogic));
#endif
        /// <summary>
        /// Every public method follows the same pattern: trace entry with its arguments, trace the
        /// result or the exception on leave with start and end timestamps, and rethrow so callers
        /// still see the failure.
        /// </summary>
        public static async Task<Workbook> GetWorkbookForDownload(IRenveFenDbContext db, string calculationType, int calculationId)
        {
            {
                var @params = new[] { Tuple.Create("traceLevel", "1") };
                logger.TraceEnter("GetWorkbookForDownload(IRenveFenDbContext, String, Int32)", @params,
                    new[] { "db", "calculationType", "calculationId" }, new object[] { db, calculationType, calculationId });
                long sw = Stopwatch.GetTimestamp();
                try
                {
                    var container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationId);
                    // The cached container is copied into a new Workbook so the caller receives
                    // its own instance rather than the cached one.
                    var workbook = await InitHelper.CopyFrom(new Workbook(), container);
                    var __result = workbook;
                    logger.TraceLeave("GetWorkbookForDownload(IRenveFenDbContext, String, Int32)", @params, sw, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __result });
                    return __result;
                }
                catch (Exception exception)
                {
                    logger.TraceLeave("GetWorkbookForDownload(IRenveFenDbContext, String, Int32)", @params, sw, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                    throw;
                }
            }
        }

        public static async Task<string> GetWorkbookMappableCellListXML(IRenveFenDbContext db, string calculationType, int calculationID, int stateId)
        {
            {
                var @params = new[] { Tuple.Create("traceLevel", "1") };
                logger.TraceEnter("GetWorkbookMappableCellListXML(IRenveFenDbContext, String, Int32, Int32)", @params,
                    new[] { "db", "calculationType", "calculationID", "stateId" }, new object[] { db, calculationType, calculationID, stateId });
                long sw = Stopwatch.GetTimestamp();
                try
                {
                    var cache = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID);
                    // Cells are read from the hidden mapping worksheet of the cached rendered
                    // workbook, not from the visible sheets.
                    var wbRows = cache.RenderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows();
                    var list = new XmlList("wcl");
                    for (int i = 0; i < wbRows.Count; i++)
                    {
                        var row = wbRows[i];
                        // Rows whose special cells are empty are skipped, so the output holds one
                        // entry per populated mapping row in worksheet order.
                        if (!row.IsSpecialRowEmpty())
                        {
                            var __tmp4 = row.GetMappingInfo();
                            var id = __tmp4.Item1;
                            var isInvalid = __tmp4.Item2;
                            var locationName = __tmp4.Item4;
                            var sheetLocation = __tmp4.Item5;
                            var metadata = "";
                            // The formula of the row's first cell decides whether the cell is a
                            // lookup; its calculated value is taken from the mapping info instead.
                            var johFormula = row[0, 0].Formula;
                            bool isLookup = false;
                            bool lookupWasFound = false;

                            // Only formulas beginning exactly with "=SUMIF" are treated as
                            // lookups; the comparison is culture-sensitive and case-sensitive, so
                            // any other prefix leaves the cell as a plain mapping with empty
                            // metadata.
                            if (johFormula.StartsWith("=SUMIF"))
                            {
                                isLookup = true;
                                // Metadata is a pipe-separated string in the fixed order lookup,
                                // sheet name, key, status, where status is "Located" or
                                // "NotFound"; consumers that split on the pipe depend on this
                                // order.
                                metadata = "lookup|";
                                metadata += WorkbookUtils.GetWorksheetNameToLookupFromSumIFFormula(johFormula) + "|";
                                var dsLocation = johFormula.LookupLinkedCellFromDatasheet(cache.RenderedWorkbook);
                                metadata += new SumIfFormulaParts(johFormula).KeyToLookup + "|";

                                // An empty linked location means the lookup key was not matched on
                                // the datasheet; the cell is then flagged invalid only when the
                                // looked-up sheet is a recon data sheet, otherwise it keeps the
                                // validity reported by the mapping row.
                                if (dsLocation.Length == 0)
                                {
                                    metadata += "NotFound";

                                    // The formula is parsed a second time here only to get the
                                    // sheet name; if that name is not a worksheet in the rendered
                                    // workbook, the indexer result is used directly by the next
                                    // call.
                                    var parts = new SumIfFormulaParts(johFormula, "GetWorkbookMappableCellListXML");
                                    var ds = cache.RenderedWorkbook.Worksheets[parts.ValueLookupSheetName];
                                    if (ds.IsReconDataSheet())
                                    {
                                        isInvalid = true;
                                    }
                                }
                                else
                                {
                                    lookupWasFound = true;
                                    metadata += "Located";
                                }
                            }

                            var cell = new WorksheetCell()
                            {
                                ID = id,
                                SheetLocation = sheetLocation,
                                LocationName = locationName,
                                IsInvalid = isInvalid,
                                Value = __tmp4.Item3,
                                Metadata = metadata,
                                IsLookup = isLookup,
                                LookupWasFound = lookupWasFound
                            };
                            list.Add(cell);
                        }
                    }
                    // Formatting is disabled so the XML string carries no added whitespace or
                    // indentation.
                    var __result = list.ToXML().ToString(SaveOptions.DisableFormatting);
                    logger.TraceLeave("GetWorkbookMappableCellListXML(IRenveFenDbContext, String, Int32, Int32)", @params, sw, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __result });
                    return __result;
                }
                catch (Exception exception)
                {
                    logger.TraceLeave("GetWorkbookMappableCellListXML(IRenveFenDbContext, String, Int32, Int32)", @params, sw, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                    throw;
                }
            }
        }

        public static async Task<string> GetWorkbookAttachmentXML(IRenveFenDbContext db, string calculationType, int calculationID,
            string sheetAddress, LockInfo lockInfo, params string[] roles)
        {
            {
                var @params = new[] { Tuple.Create("traceLevel", "1") };
                logger.TraceEnter("GetWorkbookAttachmentXML(IRenveFenDbContext, String, Int32, String, LockInfo, String[])", @params,
                    new[] { "db", "calculationType", "calculationID", "sheetAddress", "lockInfo", "roles" },
                    new object[] { db, calculationType, calculationID, sheetAddress, lockInfo, roles });
                long sw = Stopwatch.GetTimestamp();
                try
                {
                    GridResult result = await WorkbookLogic.CreateWorkbookAttachmentXML(db, sheetAddress, calculationID, calculationType, lockInfo, roles);
                    // The grid result is split into two parts, which are wrapped in a single "u"
                    // element in that order.
                    var (uXml, gXml) = result;
                    XmlList xml = new XmlList("u");
                    xml.Add(uXml);
                    xml.Add(gXml);
                    var __result = xml.ToXML().ToString(SaveOptions.DisableFormatting);
                    logger.TraceLeave("GetWorkbookAttachmentXML(IRenveFenDbContext, String, Int32, String, LockInfo, String[])", @params, sw, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __result });
                    return __result;
                }
                catch (Exception exception)
                {
                    logger.TraceLeave("GetWorkbookAttachmentXML(IRenveFenDbContext, String, Int32, String, LockInfo, String[])", @params, sw, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                    throw;
                }
            }
        }

        public static async Task<string> GetWorkbookLogBlock(IRenveFenDbContext db, int blockID)
        {
            {
                var @params = new[] { Tuple.Create("traceLevel", "1") };
                logger.TraceEnter("GetWorkbookLogBlock(IRenveFenDbContext, Int32)", @params,
                    new[] { "db", "blockID" }, new object[] { db, blockID });
                long sw = Stopwatch.GetTimestamp();
                try
                {
                    // A missing log entry yields an empty string rather than null or an exception.
                    var block = await db.WorkbookActionLog.FirstOrDefaultAsync(x => x.ID == blockID);
                    var sB = "";
                    if (block != null)
                    {
                        sB = block.DataBlock;
                    }
                    var __result = sB;
                    logger.TraceLeave("GetWorkbookLogBlock(IRenveFenDbContext, Int32)", @params, sw, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __result });
                    return __result;
                }
                catch (Exception exception)
                {
                    logger.TraceLeave("GetWorkbookLogBlock(IRenveFenDbContext, Int32)", @params, sw, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                    throw;
                }
            }
        }

        public static async Task<Dictionary<int, string>> GetWorkbookLogHistory(IRenveFenDbContext db, int workbookID)
        {
            {
                var @params = new[] { Tuple.Create("traceLevel", "1") };
                logger.TraceEnter("GetWorkbookLogHistory(IRenveFenDbContext, Int32)", @params,
                    new[] { "db", "workbookID" }, new object[] { db, workbookID });
                long sw = Stopwatch.GetTimestamp();
                try
                {
                    var dict = new Dictionary<int, string>();
                    // Entries are ordered newest first by ID; the returned dictionary is keyed by
                    // log ID, so enumeration order is not guaranteed by its contract.
                    var logs = await (from x in db.WorkbookActionLog
                                      where x.WorkbookID == workbookID
                                      orderby x.ID descending
                                      select x).ToListAsync();
                    foreach (var item in logs)
                    {
                        // One user query runs per log entry, so history for a workbook with N
                        // entries issues N extra synchronous queries.
                        var user = (from x in db.User where x.UserID == item.SavedByUser select x).FirstOrDefault();
                        // Entries whose saving user no longer exists are still listed, with "not
                        // found" in place of the name.
                        var name = "not found";
                        if (user != null)
                        {
                            name = user.FirstAndLastName();
                        }
                        // Each value is the save date and the user's name joined by a semicolon,
                        // with the date formatted by the current culture.
                        dict[item.ID] = item.DateSaved + ";" + name;
                    }
                    var __result = dict;
                    logger.TraceLeave("GetWorkbookLogHistory(IRenveFenDbContext, Int32)", @params, sw, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __result });
                    return __result;
                }
                catch (Exception exception)
                {
                    logger.TraceLeave("GetWorkbookLogHistory(IRenveFenDbContext, Int32)", @params, sw, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                    throw;
                }
            }
        }
    }
}
