using AutoMapper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Comments;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        public static List<CommentStoreItems> FetchAllCalcComments(IRenveFenDbContext db, int taxPeriodId)
        {
            var comments = db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodId).ToList();

            return comments;
        }

        public async static Task<List<CommentStoreItems>> FetchAllCalcComments(IRenveFenDbContext db)
        {
            var comments = await db.CommentStoreItems.ToListAsync();

            return comments;
        }

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.ValidateAllCommentsForCurrentState.cs
        /// <summary>
        /// Validation runs synchronously per comment; nothing here is awaited.
        /// </summary>
        public static async Task ValidateAllCommentsForCurrentState(IRenveFenDbContext db, int taxPeriodId)
        {
            var comments = FetchAllCalcComments(db, taxPeriodId);
            comments.ForEach(x => ValidateCommentItem(db, x));

        }
#endif

        /// <summary>
        /// Updates the comment with this ID in this tax period, or adds a new one when none
        /// matches, so an ID from another period creates a new row rather than moving the old one.
        /// Returns the stored ID, which for a new row is only known after SaveChangesAsync.
        /// </summary>
        public static async Task<int> SaveCalcComment(IRenveFenDbContext db, int id,
            int taxPeriodId, string section, int? groupId, string groupName,
            int? calcItemId, int? itemId, string itemName, int? colId, string colName,
            string colKey, string colGrpName, string colGrpKey,
            string comment, string commentType,
            string calcType, string calcState, string sourceType, string metaAddress,
            int userId, string checkList, bool rollForward, decimal valueWhenSet)
        {
            var cmt = db.CommentStoreItems.FirstOrDefault(x => x.TaxPeriodID == taxPeriodId && x.ID == id);

            if (cmt == null)
            {
                cmt = new CommentStoreItems();
                db.CommentStoreItems.Add(cmt);
            }

            cmt.AddressSection = section;

            cmt.CalculationGroupID = groupId;
            cmt.GroupName = groupName;

            cmt.CalculationItemID = calcItemId;
            cmt.ItemID = itemId;
            cmt.ItemName = itemName;

            cmt.CalculationColID = colId;
            cmt.ColumnName = colName;
            cmt.ColumnKey = colKey;
            cmt.ColumnGroupName = colGrpName;
            cmt.ColumnGroupKey = colGrpKey;

            cmt.Comment = comment;
            cmt.CommentType = commentType;

            cmt.CalculationType = calcType;

            cmt.CalculationState = calcState;
            cmt.SourceType = sourceType;
            cmt.MetaAddress = metaAddress;

            cmt.TaxPeriodID = taxPeriodId;

            // Creator and creation time are overwritten on every save, so an edited comment shows
            // the last editor and edit time.
            cmt.CreatedByUserID = userId;
            cmt.DateCreated = DateTime.Now;

            cmt.ItemValue = valueWhenSet;
            cmt.RollForward = rollForward;

            cmt.WorkflowLog = checkList;

            await db.SaveChangesAsync();

            return cmt.ID;
        }

        /// <summary>
        /// RollForward and ItemValue are read with .Value, so a stored null in either throws
        /// InvalidOperationException.
        /// </summary>
        public static CommentItemDto GetDTO(this CommentStoreItems item)
        {
            var itemDTO = new CommentItemDto
            {
                CalculationGroupID = item.CalculationGroupID,
                CalculationItemID = (int?) item.CalculationItemID,
                CalculationState = item.CalculationState,
                CalculationType = item.CalculationType,
                CalculationTypeName = item.CalculationTypeName,
                WorkflowLog = item.WorkflowLog,
                ColumnGroupKey = item.ColumnGroupKey,
                ColumnGroupName = item.ColumnGroupName,
                ColumnID = item.CalculationColID,
                ColumnKey = item.ColumnKey,
                ColumnName = item.ColumnName,
                Comment = item.Comment,
                CommentType = item.CommentType,
                CreatedByUserID = item.CreatedByUserID,
                DateCreated = item.DateCreated,
                GroupName = item.GroupName,
                ID = item.ID,
                ItemID = (int?)item.ItemID,
                ItemName = item.ItemName,
                MetaAddress = item.MetaAddress,
                RollForward = item.RollForward.Value,
                Section = item.AddressSection,
                SourceType = item.SourceType,
                TaxPeriodID = item.TaxPeriodID,
                ValueWhenSet = item.ItemValue.Value
            };

            return itemDTO;
        }

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.LookupsAndTemplateCodes.cs
        public async static Task<List<string>> GetUserNameList(IRenveFenDbContext db)
        {
            // Distinct user IDs are pulled first so the user lookup becomes one Contains query;
            // names come back in no set order.
            var commentUserIds = await db.CommentStoreItems.Select(x => x.CommentUserID).Distinct().ToArrayAsync();
            
            var users = await db.User.Where(x => commentUserIds.Contains(x.UserID)).
                Select(x => x.UserName).
                ToListAsync();

            return users;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.GetCommentItemValue.cs
        public async static Task<List<SystemTemplateColumnLookupDto>> GetColumnLookupList(IRenveFenDbContext db)
        {
            // Only columns referenced by at least one comment are returned.
            var commentCols = await db.CommentStoreItems.Select(x => x.CalculationColID).Distinct().ToArrayAsync();

            var cols = await db.SystemTemplateColumnLookup.Where(x => commentCols.Contains(x.ColumnID))
                .Select(x => new SystemTemplateColumnLookupDto
                {
                    columnDescription = x.ColumnDescription,
                    columnID = x.ColumnID,
                    columnKey = x.ColumnKey,
                    columnMeta = x.ColumnMeta,
                    columnType = x.ColumnType
                } ).ToListAsync();

            return cols;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.CheckValueChangeAndDelete.cs
        /// <summary>
        /// Returns false when no comment has this ID; nothing is saved in that case.
        /// </summary>
        public async static Task<bool> DeleteComment(IRenveFenDbContext db, int commentId)
        {
            var comment = await db.CommentStoreItems.ById(commentId);
            if (comment != null)
            {
                db.CommentStoreItems.Remove(comment);

                await db.SaveChangesAsync();

                return true;
            }
            else
            {
                return false;
            }

        }
#endif

        /// <summary>
        /// The query is never null, so this returns true even when the period has no comments.
        /// </summary>
        public static bool DeleteCommentPeriod(IRenveFenDbContext db, int taxPeriodId)
        {
            var comment = db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodId);

            if (comment != null)
            {
                db.CommentStoreItems.RemoveRange(comment);

                db.SaveChanges();

                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Maps an old item ID to the matching item ID in the new period by calculation type.
        /// Returns null for types not listed here and whenever the lookup throws; such misses are
        /// only logged at Verbose level.
        /// </summary>
        private static long? GetBridgeMapping(CommentItemRollforwardHelper commentItemRollforwardHelper, string calcType, long? oldID)
        {
            long? newID = null;
            try
            {
                switch (calcType)
                {
                    case "CTC":
                        var ctcItem = commentItemRollforwardHelper.GetNewItem<CTCItem>(calcType, oldID);
                        newID = ctcItem.CTCItemID;
                        break;

                    case "DTC":
                        var dtcItem = commentItemRollforwardHelper.GetNewItem<DTCItem>(calcType, oldID);
                        newID = dtcItem.DTCItemID;
                        break;

                    case "DISBS":
                        var dbsbItem = commentItemRollforwardHelper.GetNewItem<DISBSItem>(calcType, oldID);
                        newID = dbsbItem.DISBSItemID;
                        break;

                    case "GLR":
                        var glrItem = commentItemRollforwardHelper.GetNewItem<GLRItem>(calcType, oldID);
                        newID = glrItem.GLRItemID;
                        break;

                    case "RTC":
                        var rtcItem = commentItemRollforwardHelper.GetNewItem<RTCItem>(calcType, oldID);
                        newID = rtcItem.RTCItemID;
                        break;

                    case "RTL":
                        var rtlItem = commentItemRollforwardHelper.GetNewItem<RTLItem>(calcType, oldID);
                        newID = rtlItem.RTLItemID;
                        break;

                    case "CTL":
                        var ctlItem = commentItemRollforwardHelper.GetNewItem<CTLItem>(calcType, oldID);
                        newID = ctlItem.CTLItemID;
                        break;

                    case "PCTC":
                        var pctcItem = commentItemRollforwardHelper.GetNewItem<ProvCTCItem>(calcType, oldID);
                        newID = pctcItem.ProvCTCItemID;
                        break;
                }
            }
            catch
            {
                Serilog.Log.Verbose("comments roll forward > missed item:" + calcType);
            }

            return newID;
        }

        /// <summary>
        /// Copies every comment flagged RollForward from one tax period into another as new rows.
        /// Comments without the flag are left behind. Nothing is written until the single
        /// SaveChanges at the end.
        /// </summary>
        public static void RollComments(IRenveFenDbContext db, int fromTaxPeriodId, int toTaxPeriodId, CommentItemRollforwardHelper commentItemRollforwardHelper, bool newYear, int newYearNumber)
        {
            var comments = FetchAllCalcComments(db, fromTaxPeriodId);

            foreach (var cmtItem in comments)
            {
                if (cmtItem.RollForward == true)
                {
                    // Stays null when the comment has no ItemID or when no mapped item is found,
                    // so the copied comment loses its item link rather than pointing at an
                    // old-period item.
                    long? newID = null;
                    if (cmtItem.ItemID != null)
                    {
                        newID = GetBridgeMapping(commentItemRollforwardHelper, cmtItem.CalculationType, cmtItem.ItemID);
                    }

                    CommentStoreItems newComment = new CommentStoreItems();
                    newComment.AddressSection = cmtItem.AddressSection;
                    newComment.CalculationColID = cmtItem.CalculationColID;
                    newComment.CalculationGroupID = cmtItem.CalculationGroupID;
                    newComment.CalculationItemID = cmtItem.CalculationItemID;
                    newComment.ItemID = newID;
                    newComment.CalculationState = cmtItem.CalculationState;
                    newComment.CalculationType = cmtItem.CalculationType;
                    newComment.CalculationTypeName = cmtItem.CalculationTypeName;
                    newComment.ColumnName = cmtItem.ColumnName;
                    newComment.ColumnKey = cmtItem.ColumnKey;
                    newComment.ColumnGroupName = cmtItem.ColumnGroupName;
                    newComment.ColumnGroupKey = cmtItem.ColumnGroupKey;
                    newComment.Comment = cmtItem.Comment;
                    newComment.CommentType = cmtItem.CommentType;
                    newComment.CreatedByUserID = cmtItem.CreatedByUserID;
                    // The copy gets a fresh creation time but keeps the original author and the
                    // value recorded when the comment was set.
                    newComment.DateCreated = DateTime.Now;
                    newComment.GroupName = cmtItem.GroupName;
                    newComment.ItemName = cmtItem.ItemName;
                    newComment.ItemValue = cmtItem.ItemValue;
                    newComment.MetaAddress = cmtItem.MetaAddress;
                    newComment.SourceType = cmtItem.SourceType;
                    newComment.TaxPeriodID = toTaxPeriodId;
                    newComment.UserName = cmtItem.UserName;
                    newComment.RollForward = cmtItem.RollForward;

                    // WorkflowLog holds a JSON array of checklist items, or is empty when the comment
                    // has no checklist, in which case it is copied as is; a malformed value makes
                    // deserialization fail, which breaks this whole roll and skips the single
                    // SaveChanges below, so no comment is copied.
                    var wflog = string.IsNullOrWhiteSpace(cmtItem.WorkflowLog) ? null : JsonConvert.DeserializeObject<List<CommentItemDto.CheckListItemDef>>(cmtItem.WorkflowLog);

                    // Each copied checklist item keeps its definition but has Validated cleared
                    // and Notes emptied, so the new period starts with every check open.
                    foreach (var item in wflog ?? new List<CommentItemDto.CheckListItemDef>())
                    {
                        item.Validated = false;
                        item.Notes = "";
                    }

                    var newwflog = JsonConvert.SerializeObject(wflog);
                    newComment.WorkflowLog = wflog == null ? cmtItem.WorkflowLog : newwflog;

                    // Only on a new year are the year-labelled column names rewritten, e.g.
                    // newYearNumber 2025 gives "2025\nDr / (Cr)"; other column names are copied
                    // unchanged.
                    if (newYear)
                    {
                        if (newComment.ColumnKey == "-900" && newComment.CalculationType == "DISBS")
                        {
                            newComment.ColumnName = newYearNumber.ToString() + "\nDr / (Cr)";
                        }

                        if (newComment.ColumnKey == "-200" && newComment.CalculationType == "DDT")
                        {
                            newComment.ColumnName = newYearNumber.ToString() + "\nDr / (Cr)";
                        }
                    }

                    db.CommentStoreItems.Add(newComment);
                }
            }

            db.SaveChanges();
        }

        /// <summary>
        /// Moves every comment of one group in a tax period to a new group ID and display name,
        /// keeping the two fields in step.
        /// </summary>
        public static void RenameCommentItemGroup(IRenveFenDbContext db,int taxPeriodId, int groupId, int newGroupId, string newDisplayText)
        {
            var allItems = db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodId && x.CalculationGroupID == groupId).ToList();

            foreach (var item in allItems)
            {
                item.GroupName = newDisplayText;
                item.CalculationGroupID = newGroupId;
            }

            db.SaveChanges();
        }
    }

}
