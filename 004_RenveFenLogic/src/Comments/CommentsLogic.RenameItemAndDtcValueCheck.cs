using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.OleDb;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Comments;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {

        /// <summary>
        /// Bulk update comment store item names for rename operation
        /// </summary>
        public static void RenameCommentItemName(IRenveFenDbContext db, int taxPeriodId, long itemId, long newItemId, string newDisplayText, int groupID, string oldDisplayText)
        {
            // Any failure rethrows unchanged. Nothing here calls SaveChanges, so both passes are
            // only tracked edits until the caller saves the context.
            try
            {
                // Update comments linked by CalculationItemID
                var commentsToUpdate = db.CommentStoreItems
                    .Where(c => c.TaxPeriodID == taxPeriodId && c.CalculationItemID == itemId)
                    .ToList();

                // An empty result leaves nothing to change; the loop would also do nothing on an
                // empty list.
                if (commentsToUpdate.Count > 0)
                {
                    foreach (var comment in commentsToUpdate)
                    {
                        // Both the name and the item link move together, so later lookups by
                        // either the new ID or the new display text find the same comments.
                        comment.ItemName = newDisplayText;
                        comment.CalculationItemID = newItemId;
                    }
                }

                // Update comments in same group with matching names
                var commentsToMigrate = db.CommentStoreItems
                    .Where(c => c.TaxPeriodID == taxPeriodId
                             && c.CalculationItemID != itemId
                             && c.CalculationGroupID == groupID
                             && c.ItemName == oldDisplayText)
                    .ToList();

                if (commentsToMigrate.Count > 0)
                {
                    foreach (var comment in commentsToMigrate)
                    {
                        comment.ItemName = newDisplayText;
                        comment.CalculationItemID = newItemId;
                    }
                }
            }
            catch (Exception)
            {           
                throw;
            }
        }

        #region System Template
        
#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.LookupsAndTemplateCodes.cs
        public static async Task<List<SystemTemplateInfoLookupDto>> GetSystemTemplateLookups(IRenveFenDbContext db)
        {
            return await db.SystemTemplateInfoLookup
                .OrderBy(s => s.OrderBy).ThenBy(s => s.SystemTemplateInfoLookupID)
                .Select(s => new SystemTemplateInfoLookupDto
                {
                    Id = s.SystemTemplateInfoLookupID,
                    Description = s.Description,
                    SystemTemplateYear = s.SystemTemplateInfoLookupType,
                    TemplateCode = s.TemplateCode,
                    CellRef = s.CellRef,
                    FilterType = s.FilterType,
                    FilterCode = s.FilterCode,
                    OrderBy = s.OrderBy,
                    IsActive = s.IsActive,
                    ValueKey = s.ValueKey,
                })
                .ToListAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.SaveLookupsAndComment.cs
        public static async Task<bool> SaveSystemTemplateLookups(IRenveFenDbContext db, List<SystemTemplateInfoLookupDto> items)
        {
            // Each DTO Id is used as the key. A DTO whose Id matches an existing row updates that
            // row; any other Id inserts a new row with that explicit key.
            var ids = items.Select(i => i.Id).ToList();
            var existing = await db.SystemTemplateInfoLookup
                .Where(s => ids.Contains(s.SystemTemplateInfoLookupID))
                .ToDictionaryAsync(s => s.SystemTemplateInfoLookupID);

            foreach (var dto in items)
            {
                SystemTemplateInfoLookup entity;
                // Two DTOs with the same Id both update the one tracked entity, and the later one
                // wins. An unmatched Id that repeats adds two entities with the same key, and the
                // save then fails.
                if (existing.TryGetValue(dto.Id, out entity))
                {
                    entity.Description = dto.Description;
                    entity.SystemTemplateInfoLookupType = dto.SystemTemplateYear;
                    entity.TemplateCode = dto.TemplateCode;
                    entity.CellRef = dto.CellRef;
                    entity.FilterType = dto.FilterType;
                    entity.FilterCode = dto.FilterCode;
                    entity.OrderBy = dto.OrderBy;
                    entity.IsActive = dto.IsActive;
                    entity.ValueKey = dto.ValueKey;                    
                }
                else
                {
                    db.SystemTemplateInfoLookup.Add(new SystemTemplateInfoLookup
                    {
                        SystemTemplateInfoLookupID = dto.Id,
                        Description = dto.Description,
                        SystemTemplateInfoLookupType = dto.SystemTemplateYear,
                        TemplateCode = dto.TemplateCode,
                        CellRef = dto.CellRef,
                        FilterType = dto.FilterType,
                        FilterCode = dto.FilterCode,
                        OrderBy = dto.OrderBy,
                        IsActive = dto.IsActive,
                        ValueKey = dto.ValueKey,                        
                    });
                }
            }

            // Updates and inserts go in a single SaveChanges call, so they are committed together
            // or not at all.
            await db.SaveChangesAsync();
            return true;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.LookupsAndTemplateCodes.cs
        public static async Task<List<string>> GetTemplateCodes(IRenveFenDbContext db)
        {
            return await db.SystemTemplateLookup
                .Where(t => t.IsActive)
                .OrderBy(t => t.SystemTemplateLookUpID)
                .Select(t => t.Code)
                .ToListAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.GetCommentItemValue.cs
        public static async Task<bool> DeleteSystemTemplateLookup(IRenveFenDbContext db, int id)
        {
            // Returns false when no row has this key. Otherwise the row is removed and saved at
            // once.
            var entity = await db.SystemTemplateInfoLookup.FindAsync(id);
            if (entity == null) return false;
            db.SystemTemplateInfoLookup.Remove(entity);
            await db.SaveChangesAsync();
            return true;
        }
#endif

        #endregion


        #region Comment Deletion Methods

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.CheckValueChangeAndDelete.cs
        /// <summary>
        /// Delete all CommentStoreItems for a specific TaxPeriodID
        /// </summary>
        /// <param name="db">Entity Framework DbContext</param>
        /// <param name="taxPeriodID">The TaxPeriodID of the comments to delete</param>
        /// <param name="SaveTransaction">Whether to save changes immediately (default: false)</param>
        /// <returns>True when the deletion has completed</returns>
        public static async Task<bool> DeleteCommentsFromWorkbook(IRenveFenDbContext db, int taxPeriodID, bool SaveTransaction = false)
        {
            // A period with no comments returns true without touching the database.
            var query = db.CommentStoreItems.Where(c => c.TaxPeriodID == taxPeriodID);

            var commentsToDelete = await query.ToListAsync();

            if (commentsToDelete.Count == 0)
            {
                return true;
            }

            // The batch delete runs straight against the database and does not go through the
            // change tracker. SaveTransaction only commits other pending changes on the context;
            // the delete happens whether or not it is set.
            await db.CommentStoreItems.Where(c => commentsToDelete.Select(x => x.CommentStoreItemsID).Contains(c.CommentStoreItemsID)).BatchDeleteAsync();

            if (SaveTransaction == true)
            {
                await db.SaveChangesAsync();
            }

            return true;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.GetCommentItemValue.cs
        /// <summary>
        /// Delete all CommentStoreItems for a specific worksheet
        /// </summary>
        /// <param name="db">Entity Framework DbContext</param>
        /// <param name="taxPeriodID">The TaxPeriodID of the comments to delete</param>
        /// <param name="worksheetName">Worksheet name to delete</param>
        public static async Task<bool> DeleteCommentsFromWorksheet(IRenveFenDbContext db, int taxPeriodID, string worksheetName)
        {
            // Both the period and the worksheet name must match exactly, so comments for other
            // sheets in the same period are left alone.
            var query = db.CommentStoreItems.Where(c => c.TaxPeriodID == taxPeriodID && c.WorksheetName == worksheetName);

            var commentsToDelete = await query.ToListAsync();

            if (commentsToDelete.Count == 0)
            {
                return true;
            }

            // Unlike the workbook-wide delete, this one goes through the change tracker and is
            // committed by the SaveChanges below.
            db.CommentStoreItems.RemoveRange(commentsToDelete);

            await db.SaveChangesAsync();

            return true;
        }
#endif

        #endregion

        #region CheckValueChange

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.CheckValueChangeAndDelete.cs
        public static async Task CheckValueChange(IRenveFenDbContext db, int taxPeriodId, string filterTemplateType)
        {
            var commentItems = await db.CommentStoreItems.Where(e => e.TaxPeriodID == taxPeriodId).ToListAsync();
            // This filter runs in memory on the loaded rows. A comment with a null Code would
            // throw here.
            commentItems = commentItems.Where(e => e.Code.Contains(filterTemplateType)).ToList();
            if (commentItems.Count <= 0)
                return;
        }
#endif

        private static decimal getDTCCTCMovement(IRenveFenDbContext db, CommentStoreItems citem)
        {
            decimal value = 0;

            // The comment's ItemID is taken as a DTCItem key. When no such item exists, the
            // movement is zero.
            var item = db.DTCItem.Include(x => x.CalcHeader).FirstOrDefault(x => x.DTCItemID == citem.ItemID);

            if (item == null)
                return value;

            var dtcMappings = db.DTCMapping.Where(x => x.DTCItemID == item.DTCItemID).ToList();

            int cID = item.CalcHeaderID;

            var ctcItems = db.CTCItem.Where(x => x.CalcHeaderID == cID).ToList();

            // First throws if the item's CalcHeader row is missing.
            var companyID = db.CalcHeader.First(x => x.Id == cID).CompanyId;

            // When the company has any income categories, mapped CTC items that belong to a
            // calculation item add their item-level total instead of their own value.
            bool distinctCat = db.CompanyIncomeCategory.Any(x => x.CompanyID == companyID);

            foreach (var dtc in dtcMappings)
            {
                // A mapping can point at the same CTC item more than once. In that case its value
                // is added once per mapping.
                var ctcItem = ctcItems.FilterItem(dtc.CTCItemID);

                // Rows with no CalculationItemID always add their own CalculationValue, whether or
                // not the company has income categories.
                if (ctcItem.CalculationItemID == null)
                {
                    value += ctcItem.CalculationValue;
                }
                else if (distinctCat)
                {
                    value += ctcItems.FilterItemLevelTotal(ctcItem.CalculationGroupID, ctcItem.CalculationItemID);
                }
                else
                {
                    value += ctcItem.CalculationValue;
                }
            }

            return value;
        }

        private static decimal GetDTCTotalOrSubTotal(IRenveFenDbContext db, CommentStoreItems commentItem, string groupCode, string columnKey)
        {
            decimal value = 0;

                // This sums ClosingCA over DTC items whose CalcHeaderID equals the comment's
                // TaxPeriodID. The groupCode and columnKey arguments do not affect the result.
                var list = db.DTCItem.Where(x => x.CalcHeaderID== commentItem.TaxPeriodID).Sum(x => (decimal?)x.ClosingCA) ?? 0;

            return list;
        }
        
        private static bool DoDtcValueCheck(decimal? itemValue, string columnKey, decimal closingCa, decimal closingTb, decimal closingTd, decimal closingDt, decimal closingRate, decimal movementTd, decimal movementCtc, decimal calculatedOb, decimal openingCa, decimal openingTb, decimal openingTd, decimal openingDt, decimal openingRate)
        {
            bool doChange = false;

            // Each column key from "-800" to "-812" picks one figure to compare with the stored
            // value, and only one key can match. For example, key "-805" with movementTd 150 and a
            // stored value of 120 gives true.
            if (columnKey == "-800")
            {
                // A null itemValue never equals a decimal, so any recognised key reports a change
                // when the stored value is null.
                doChange = !(closingCa == itemValue);
            }
            if (columnKey == "-801")
            {
                doChange = !(closingTb == itemValue);
            }
            if (columnKey == "-802")
            {
                doChange = !(closingTd == itemValue);
            }
            if (columnKey == "-803")
            {
                doChange = !(closingRate == itemValue);
            }
            if (columnKey == "-804")
            {
                doChange = !(closingDt == itemValue);
            }
            if (columnKey == "-805")
            {
                doChange = !(movementTd == itemValue);
            }
            if (columnKey == "-806")
            {
                doChange = !(movementCtc == itemValue);
            }
            if (columnKey == "-807")
            {
                doChange = !(calculatedOb == itemValue);
            }
            if (columnKey == "-808")
            {
                doChange = !(openingCa == itemValue);
            }
            if (columnKey == "-809")
            {
                doChange = !(openingTb == itemValue);
            }
            if (columnKey == "-810")
            {
                doChange = !(openingTd == itemValue);
            }
            if (columnKey == "-811")
            {
                doChange = !(openingRate == itemValue);
            }
            if (columnKey == "-812")
            {
                doChange = !(openingDt == itemValue);
            }
            // An unrecognised key leaves the result false.
            return doChange;
        }
        #endregion
    }
}
