/*
 * Inserts a new group row built from a Group model, stamping creator, modifier and times from the
 * lock holder, then saves it; a second CbC group is refused.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        public static async Task AddGroup(IRenveFenDbContext db, RenveFen.Data.Group group, LockInfo lockInfo)
        {
            // The check runs only when the incoming group is flagged CbC, and any existing CbC
            // group raises the error before anything is created.
            if (group.IsCBCGroup && db.SelectAllGroups().Where(g => g.IsCBCGroup).ToList().Count > 0)
                throw new ValidationException("Only one group may be marked as used for CbC reporting.");

            var grp = db.Group.Create();
            grp.CreatedByUserID = lockInfo.UserID;
            grp.DateCreated = DateTime.Now;
            grp.ModifiedByUserID = lockInfo.UserID;
            // Reuses the creation time so both timestamps match exactly.
            grp.DateModified = grp.DateCreated;
            grp.GroupName = group.Name;
            grp.ShowForeignTax = group.ForeignCompanyTax;
            grp.ReportingCurrencyID = 1;
            grp.ExcludeFromAllCompaniesList =  group.ExcludeFromAllCompaniesList;
            grp.SortMode = (byte)group.SortMode;
            grp.IsTaxPayer = group.IsTaxPayer;
            grp.IsCBCGroup = group.IsCBCGroup;
            db.Group.Add(grp);
            // Nothing is written until this save completes.
            await db.SaveChangesAsync();
        }
    }
}
