/*
 * Loads three tables from the database context and flattens each into a list for callers. System
 * template rows become DTOs, while template groups and users become strings that join a code and
 * its display text with a pipe. Each method reads its whole table with one awaited ToListAsync
 * before mapping, and the methods share no state.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        public static async Task<List<RenveFen.Utilities.Comments.SystemTemplateInfoLookupDto>> GetSystemTemplateLookups(IRenveFenDbContext db)
        {
            List<RenveFen.Utilities.Comments.SystemTemplateInfoLookupDto> ret = new List<Utilities.Comments.SystemTemplateInfoLookupDto>();
            // The whole lookup is read with no filter or ordering, so the list follows whatever
            // order the query returns.
            var retItems = await db.TemplateSystemInfoSimpleLookup.ToListAsync();
            foreach (var retItem in retItems)
            {
                RenveFen.Utilities.Comments.SystemTemplateInfoLookupDto item = new Utilities.Comments.SystemTemplateInfoLookupDto()
                {
                    ID = retItem.ID,
                    ScreenCode = retItem.ScreenCode,
                    MetaData = retItem.MetaData,
                    GroupCode = retItem.GroupCode,
                    ColumnKey = retItem.ColumnKey,
                    ColumnGroupKey = retItem.ColumnGroupKey,
                    FlagData = (RenveFen.Utilities.Comments.SystemCommentFlags)(retItem.Flags.Value),
                    RowSequence = retItem.RowSequence,
                    Text = retItem.Text,
                };
                ret.Add(item);
            }

            return ret;
        }

        public static async Task<List<string>> GetTemplateCodes(IRenveFenDbContext db) 
        {
            List<string> ret = new List<string>();

            var item = await db.TemplateGroup.Distinct().ToListAsync();
            // A group with code "A1" and text "Main" yields "A1|Main".
            foreach (var item2 in item) ret.Add(item2.GroupCode + "|" + item2.DisplayText);

            return ret;
        }

        public static async Task<List<string>> GetUserNameList(IRenveFenDbContext db)
        {
            List<string> ret = new List<string>();

            var items = await db.User.ToListAsync();
            foreach (var item in items)
            {
                // A user with ID 7 named Ann Lee yields "7|Ann Lee".
                ret.Add(item.UserID + "|" + item.FirstName + " " + item.LastName);
            }

            return ret;
        }
    }
}
