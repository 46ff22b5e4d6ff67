/*
 * Reorders one income category within its company's category list, either to the front or one
 * place earlier. Both methods share the same flow: take the lock, load the category to find its
 * company, load that company's categories, move the entry in the in-memory list, pass the new
 * order to RenumberCompanyIncomeCategoriesPassthrough, then save. A once-off lock is released at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region Company Income Categories

        public static async Task MoveCompanyIncomeCategoryToTop(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            // This call sits outside the try, so if it throws, the finally block does not run and
            // no lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CompanyIncomeCategory _companyIncomeCategory = db.SelectCompanyIncomeCategory(companyIncomeCategoryID);
                List<CompanyIncomeCategory> _companyIncomeCategories = db.TrackCompanyIncomeCategoriesByCompany(_companyIncomeCategory.CompanyID);

                int idx = _companyIncomeCategories.FindIndex(c => c.CompanyIncomeCategoryID == companyIncomeCategoryID);
                // If the ID is not in the company's list, nothing is renumbered or saved, but the
                // finally block still runs.
                if (idx == -1)
                    return;

                // The entry from the list is used rather than the one from the first lookup, so
                // the object moved is the one that gets renumbered.
                _companyIncomeCategory = _companyIncomeCategories[idx];
                _companyIncomeCategories.Remove(_companyIncomeCategory);
                _companyIncomeCategories.Insert(0, _companyIncomeCategory);

                RenumberCompanyIncomeCategoriesPassthrough(db, _companyIncomeCategories, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            finally
            {
                // Runs on an early return or an exception too, but only for once-off locks.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task MoveCompanyIncomeCategoryUp(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CompanyIncomeCategory _companyIncomeCategory = db.SelectCompanyIncomeCategory(companyIncomeCategoryID);
                List<CompanyIncomeCategory> _companyIncomeCategories = db.TrackCompanyIncomeCategoriesByCompany(_companyIncomeCategory.CompanyID);

                int idx = _companyIncomeCategories.FindIndex(c => c.CompanyIncomeCategoryID == companyIncomeCategoryID);
                if (idx == -1)
                    return;

                // A category already at index 0 is left unchanged and nothing is saved.
                if (idx > 0)
                {
                    _companyIncomeCategory = _companyIncomeCategories[idx];
                    _companyIncomeCategories.Remove(_companyIncomeCategory);
                    // Example: in [A,B,C,D] with C at index 2, removing it gives [A,B,D], and
                    // inserting at 1 gives [A,C,B,D].
                    _companyIncomeCategories.Insert(idx - 1, _companyIncomeCategory);

                    RenumberCompanyIncomeCategoriesPassthrough(db, _companyIncomeCategories, lockInfo.UserID);

                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion
    }
}
