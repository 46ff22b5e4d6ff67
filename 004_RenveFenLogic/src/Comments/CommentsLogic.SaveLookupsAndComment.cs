/*
 * Saves records through the Entity Framework context as upserts: one method writes a batch of
 * template lookup records, the other writes a single calculation comment. Each looks up the
 * existing row by ID, copies the incoming values onto it, adds it to its set only when it is new,
 * and then commits with one SaveChangesAsync call. Both wrap their work in tracing enter and leave
 * calls that share the class's static logger. On an exception they trace it and rethrow, so
 * callers see the failure rather than a false or zero result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Comments;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        /// <summary>
        /// One logger instance is created for the class and used by both methods for their trace
        /// calls.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CommentsLogic));

        /// <summary>
        /// Returns true only after the commit succeeds; any failure is rethrown instead. For an
        /// empty list the loop does nothing, SaveChangesAsync is still called, and the result is
        /// true.
        /// </summary>
        public static async Task<bool> SaveSystemTemplateLookups(IRenveFenDbContext db, List<SystemTemplateInfoLookupDto> items)
        {
            if (logger.IsTracing()) logger.TraceEnter("SaveSystemTemplateLookups(IRenveFenDbContext, List`1)", ("traceLevel", "1"));

            var retval = false;
            try
            {
                foreach (var item in items)
                {
                    // Runs one query per item, matched on ID. The DTO's ID is used only for this
                    // match and is not copied onto a newly created record.
                    var itemRecord = await db.TemplateSystemInfoSimpleLookup.FirstOrDefaultAsync(x => x.ID == item.ID);
                    var isInsert = false;
                    if (itemRecord == null)
                    {
                        itemRecord = new TemplateSystemInfoSimpleLookup();
                        isInsert = true;
                    }
                    itemRecord.ScreenCode = item.ScreenCode;
                    itemRecord.GroupCode = item.GroupCode;
                    itemRecord.Text = item.Text;
                    itemRecord.ColumnKey = item.ColumnKey;
                    itemRecord.ColumnGroupKey = item.ColumnGroupKey;
                    itemRecord.RowSequence = item.RowSequence;
                    itemRecord.MetaData = item.MetaData;
                    // The flag value is stored as its int value.
                    itemRecord.Flags = (int)item.FlagData;
                    itemRecord.Text = item.Text;
                    // Only new records need Add; records loaded by the query above are already
                    // tracked by the context, so their changed fields are written on save.
                    if (isInsert) db.TemplateSystemInfoSimpleLookup.Add(itemRecord);
                }

                // One save covers the whole batch, so every added and changed item is committed in
                // a single call.
                await db.SaveChangesAsync();
                retval = true;
            }
            catch (Exception ex)
            {
                // The exception is traced and then rethrown with a bare throw, which keeps its
                // original stack trace.
                if (logger.IsTracing()) logger.TraceLeave("SaveSystemTemplateLookups(IRenveFenDbContext, List`1)", ("traceLevel", "1"), ("$exception", ex));
                throw;
            }

            if (logger.IsTracing()) logger.TraceLeave("SaveSystemTemplateLookups(IRenveFenDbContext, List`1)", ("traceLevel", "1"), ("ret ", retval));
            return retval;
        }

        /// <summary>
        /// Returns the ID of the saved comment row. An id of -1 asks for a new row; any other value
        /// updates the row with that ID.
        /// </summary>
        public static async Task<int> SaveCalcComment(IRenveFenDbContext db, int id, int? groupId, string section, int? calcItemId, string commentType, int? itemId, int? colId, string calcState,
            string colName, string colKey, string colGrpName, string colGrpKey, string itemName, string groupName, string comment, string calcType, string sourceType,
            string metaAddress, int userId, string checkList, bool rollForward, int taxPeriodId)
        {
            if (logger.IsTracing()) logger.TraceEnter("SaveCalcComment(IRenveFenDbContext, Int32, Int32, String, Nullable`1, String, Nullable`1, Nullable`1, String, Nullable`1, String, String, String, String, String, String, String, String, String, String, Int32, String, Boolean, Decimal)", ("traceLevel", "1"));

            var retval = 0;
            try
            {
                var isInsert = false;
                CommentStoreItems item = null;
                if (id == -1)
                {
                    isInsert = true;
                    item = new CommentStoreItems();
                }
                else
                {
                    item = db.CommentStoreItems.FirstOrDefault(x => x.ID == id);
                }

                item.CalculationGroupID = groupId;
                item.TaxPeriodID = taxPeriodId;
                // Widens the nullable int to a nullable long, and a null stays null.
                item.CalculationItemID = calcItemId == null ? null : (long?)calcItemId;
                item.AddressSection = section;
                item.ItemID = itemId == null ? null : (long?)itemId;
                item.CommentType = commentType;
                item.Comment = comment;
                item.CalculationType = calcType;
                item.CreatedByUserID = userId;
                item.CalculationTypeName = calcType;
                item.CalculationType = calcType;
                // The creation time and creator are set on every call, so an update also
                // overwrites them with the current local time and the saving user.
                item.DateCreated = DateTime.Now;
                item.SourceType = sourceType;
                item.MetaAddress = metaAddress;
                item.GroupName = groupName;
                item.ItemName = itemName;
                item.CalculationState = calcState;
                item.ItemName = itemName;
                item.GroupName = groupName;
                item.ColumnName = colName;
                item.ColumnKey = colKey;
                item.ColumnGroupName = colGrpName;
                item.ColumnGroupKey = colGrpKey;
                item.CalculationColID = colId;
                item.WorkflowLog = checkList;
                item.RollForward = rollForward;
                // This runs after all the fields above are set, so the item passed in already
                // carries the new values.
                item.ItemValue = await CommentsLogic.GetCommentItemValue(db, item);

                var user = await DatabaseSelector.SelectUser(db, userId);
                // The display name is the user's first name, a space, then the last name.
                item.UserName = user.FirstName + " " + user.LastName;

                if (isInsert)
                {
                    db.CommentStoreItems.Add(item);
                }

                await db.SaveChangesAsync();
                // ID is read after the save, so for an insert it holds the key as it stands after
                // the commit.
                retval = item.ID;
            }
            catch (Exception ex)
            {
                if (logger.IsTracing()) logger.TraceLeave("SaveCalcComment(IRenveFenDbContext, Int32, Int32, String, Nullable`1, String, Nullable`1, Nullable`1, String, Nullable`1, String, String, String, String, String, String, String, String, String, String, Int32, String, Boolean, Decimal)", ("traceLevel", "1"), ("$exception", ex));
                throw;
            }

            // This leave trace is reached only on success, because the catch block always
            // rethrows.
            if (logger.IsTracing()) logger.TraceLeave("SaveCalcComment(IRenveFenDbContext, Int32, Int32, String, Nullable`1, String, Nullable`1, Nullable`1, String, Nullable`1, String, String, String, String, String, String, String, String, String, String, Int32, String, Boolean, Decimal)", ("traceLevel", "1"), ("ret ", retval));
            return retval;
        }
    }
}
