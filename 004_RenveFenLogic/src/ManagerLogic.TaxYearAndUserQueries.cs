using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region logger implementation
#if OTHER_VERSION // the same field is built from ManagerLogic.LinkToUserGroup.cs
        /// <summary>
        /// Shared by every method in this class; each public method brackets its body with
        /// TraceEnter and TraceLeave so entry, duration and outcome are logged in one consistent
        /// shape.
        /// </summary>
        private static Tracer.Serilog.Adapters.LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ManagerLogic));
#endif
        #endregion

        #region Metadata

        /// <summary>
        /// Builds the tax year grid for the given user and returns its metadata and rows as one XML
        /// string.
        /// </summary>
        public async static Task<string> GetTaxYearXML(IRenveFenDbContext db, int currentUserID)
        {
            const string methodInfo = "GetTaxYearXML(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db", "currentUserID" }, new object[] { db, currentUserID });
            string result;
            try
            {
                GridResult gridResult = await CreateTaxYearXML(db, currentUserID);

                // The deconstruction needs a matching Deconstruct on GridResult that yields the
                // metadata part first and the grid part second; the order they are added below
                // depends on it.
                var (metadataXML, gridXML) = gridResult;

                // Both parts are wrapped under one "u" root so the caller gets a single XML
                // document, metadata first, then grid rows.
                XmlList xmlList = new XmlList("u");
                xmlList.Add(metadataXML);
                xmlList.Add(gridXML);

                // DisableFormatting leaves out indentation and line breaks, so the string carries
                // no whitespace that was not in the data.
                result = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception exception)
            {
                // On failure the exception is traced under the "$exception" name and then rethrown
                // with "throw;" so the caller still sees the original stack trace; the success
                // TraceLeave below is skipped.
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            // The null name marks the return value in the trace. Because this sits after the try
            // block, it only runs when no exception was thrown.
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Same wrapping as GetTaxYearXML, but for user groups; there is no user parameter, so the
        /// content does not vary by caller here.
        /// </summary>
        public async static Task<string> GetUserGroupXML(IRenveFenDbContext db)
        {
            const string methodInfo = "GetUserGroupXML(IRenveFenDbContext)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db" }, new object[] { db });
            string result;
            try
            {
                GridResult gridResult = await CreateUserGroupXML(db);

                var (metadataXML, gridXML) = gridResult;

                XmlList xmlList = new XmlList("u");
                xmlList.Add(metadataXML);
                xmlList.Add(gridXML);

                result = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Same wrapping as GetTaxYearXML, for the user grid requested by requestingUserID.
        /// </summary>
        public async static Task<string> GetUserXML(IRenveFenDbContext db, int requestingUserID)
        {
            const string methodInfo = "GetUserXML(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db", "requestingUserID" }, new object[] { db, requestingUserID });
            string result;
            try
            {
                GridResult gridResult = await CreateUserXML(db, requestingUserID);

                var (metadataXML, gridXML) = gridResult;

                XmlList xmlList = new XmlList("u");
                xmlList.Add(metadataXML);
                xmlList.Add(gridXML);

                result = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }
        #endregion

        public async static Task<IEnumerable<Data.User>> GetUsers(IRenveFenDbContext db)
        {
            const string methodInfo = "GetUsers(IRenveFenDbContext)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db" }, new object[] { db });
            IEnumerable<Data.User> result;
            try
            {
                // ToListAsync loads every User row first. The copy into new Data.User objects then
                // runs in memory, because EF6 cannot translate InitHelper.CopyFrom into SQL. An
                // empty table gives an empty list, not null.
                var userList = (await db.User
                    .ToListAsync())
                    .Select(x => InitHelper.CopyFrom(new Data.User(), x))
                    .ToList();
                result = userList;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Returns the groups that FetchHelper.SelectGroupsAccessibleByUser reports as reachable by
        /// UserID, materialised into a list before the trace is written.
        /// </summary>
        public async static Task<List<Framework.Model.Entities.Group>> GetUsersGroupMemberships(IRenveFenDbContext db, int UserID)
        {
            const string methodInfo = "GetUsersGroupMemberships(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db", "UserID" }, new object[] { db, UserID });
            List<Framework.Model.Entities.Group> result;
            try
            {
                var userList = (await FetchHelper.SelectGroupsAccessibleByUser(db, UserID)).ToList();
                result = userList;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Checks the "CBC Valid From" reference code against the local server clock
        /// (DateTime.Now), so the result can change across a day boundary and between time zones.
        /// </summary>
        public async static Task<bool> IsCBCCurrentlyAvailable(IRenveFenDbContext db)
        {
            const string methodInfo = "IsCBCCurrentlyAvailable(IRenveFenDbContext)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db" }, new object[] { db });
            bool result;
            try
            {
                // This literal key must match the one in IsCBCValid; if it is renamed in one place
                // only, the two checks will disagree.
                result = await IsDateForSystemRefCodeValid(db, DateTime.Now, "CBC Valid From");
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Same check as IsCBCCurrentlyAvailable, but for a date the caller supplies. It is traced
        /// at level 2 rather than 1.
        /// </summary>
        public async static Task<bool> IsCBCValid(IRenveFenDbContext db, DateTime date)
        {
            const string methodInfo = "IsCBCValid(IRenveFenDbContext, DateTime)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "2") };
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, traceConfig, new[] { "db", "date" }, new object[] { db, date });
            bool result;
            try
            {
                result = await IsDateForSystemRefCodeValid(db, date, "CBC Valid From");
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            logger.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }
    }
}
