using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Data.Entity;
using System.Linq;

namespace RenveFen.Logic.Comments
{
    using RenveFen.Utilities.Comments;
    using RenveFen.Utilities.Extensions;

    public static partial class CommentsLogic
    {
        /// <summary>
        /// Delete all the comments stored for the worksheet in the tax period
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="worksheetName"></param>
        /// <returns></returns>
        public static async Task<bool> DeleteCommentsFromWorksheet(IRenveFenDbContext db, int taxPeriodID, string worksheetName)
        {
            // This deletes on the database side without loading the rows, so the context does not
            // track them and no SaveChanges call is needed.
            var affected = await db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodID && x.CalculationType == "Workbook" && x.GroupName == worksheetName).DeleteFromQueryAsync();
            // Returns false when nothing matched, such as an unknown worksheet name or a period
            // with no comments.
            var success = affected > 0;
            return success;
        }
#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.cs
        /// <summary>
        /// get all the comment items that are in the store
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<List<CommentStoreItems>> FetchAllCalcComments(IRenveFenDbContext db)
        {
            var result = await db.CommentStoreItems.ToListAsync();
            return result;
        }
#endif

        /// <summary>
        /// get the list of system tempalte column lookjup
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<List<SystemTemplateColumnLookupDto>> GetColumnLookupList(IRenveFenDbContext db)
        {
            var dtoList = new List<SystemTemplateColumnLookupDto>();
            var list = await db.TemplateSystemCommentLookup.ToListAsync();
            foreach (var item in list)
            {
                var dto = new SystemTemplateColumnLookupDto
                {
                    ID = item.ID,
                    ScreenCode = item.ScreenCode,
                    Description = item.Details,
                    ColumnCode = item.ColumnKey ?? 0
                };
                dtoList.Add(dto);
            }
            return dtoList;
        }
        /// <summary>
        /// delete the system template lookup
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public static async Task<bool> DeleteSystemTemplateLookup(IRenveFenDbContext db, int id)
        {
            // This deletes from TemplateSystemInfoSimpleLookup, while GetColumnLookupList reads
            // TemplateSystemCommentLookup.
            var lookup = await db.TemplateSystemInfoSimpleLookup.FirstOrDefaultAsync(x => x.ID == id);
            if (lookup != null)
            {
                db.TemplateSystemInfoSimpleLookup.Remove(lookup);
                await db.SaveChangesAsync();
            }
            // Returns true even when no lookup has that id, so a repeated delete also reports
            // success.
            return true;
        }
        /// <summary>
        /// Get the value of the comment item according to its calculation type
        /// </summary>
        /// <param name="db"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static async Task<decimal?> GetCommentItemValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            int removePrecision = 9;
            // The getter is wrapped in a delegate so the database lookup runs once, after the
            // switch has picked it.
            Func<Task<decimal?>> getValue = () => Task.FromResult((decimal?)0);

            // Every branch truncates to 9 places, PCTC and the PRTCGV and TR cases included, since
            // they keep the initial precision of 9.
            switch (item.CalculationType)
            {
                case "CTC":
                    getValue = () => GetCTCValue(db, item);
                    removePrecision = 9;
                    break;
                case "DISBS":
                    getValue = () => GetDisbursementValue(db, item);
                    removePrecision = 9;
                    break;
                case "DDT":
                    getValue = () => GetDDTValue(db, item);
                    removePrecision = 9;
                    break;
                case "DTC":
                    getValue = () => GetDTCValue(db, item);
                    removePrecision = 9;
                    break;
                case "GLRecon":
                    removePrecision = 9;
                    getValue = () => GetGlReconValue(db, item);
                    break;
                case "RTC":
                    getValue = () => GetRTCValue(db, item);
                    removePrecision = 9;
                    break;
                case "RTL":
                    getValue = () => GetRTLValue(db, item);
                    removePrecision = 9;
                    break;
                case "CTL":
                    getValue = () => GetCTLValue(db, item);
                    removePrecision = 9;
                    break;
                case "PCTC":
                    getValue = () => GetPCTCValue(db, item);
                    break;
                // These listed types keep the initial getter and so yield 0, while an unlisted
                // type falls to the default and yields null before the conversion to 0.
                case "PRTCGV:PRTCGV_TCR_AA":
                    break;
                case "PRTCGV:PRTCGV_TCR_BF":
                    break;
                case "PRTCGV:PRTCGV_TCR_APB":
                    break;
                // This label has a trailing colon, so a type of exactly "TRCTC" does not match it
                // and goes to the default.
                case "TRCTC:":
                    break;
                case "TRDTC:CCA":
                    break;
                case "TRDTC:CTB":
                    break;
                default:
                    getValue = () => Task.FromResult((decimal?)null);
                    break;
            }

            var value = await getValue();
            // A null value, including the default case's null, becomes 0 here, so callers never
            // receive null even though the return type allows it.
            var result = value.GetValueOrDefault().TruncateDecimal(removePrecision);
            return result;
        }
    }
}
