/*
 * Extension methods on the database context that look up user settings, calculation states and
 * company income categories. Single-row lookups use SingleOrDefault, so they throw when more than
 * one row matches and return a newly constructed entity instead of null when none does, giving
 * callers a non-null object either way. Queries with AsNoTracking return detached entities for
 * reading, while the rest leave results tracked by the context so that edits can be saved through
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region User Setting
        public static UserSetting SelectUserSettingByUser(this IRenveFenDbContext db, int userID)
        {
            // Without AsNoTracking, a found row stays tracked by the context, as in
            // TrackUserSettingByUser. The fallback is a new object that the context does not know
            // about, so saving changes writes it only if it is added first.
            UserSetting Item = db.UserSetting.SingleOrDefault(x => x.UserID == userID) ?? new UserSetting();

            return Item;
        }

        public static UserSetting TrackUserSetting(this IRenveFenDbContext db, int userSettingID)
        {
            // Looks up by the setting's own key rather than by user, and the row stays tracked so
            // that changes to it can be saved.
            UserSetting Item = db.UserSetting.SingleOrDefault(x => x.UserSettingID == userSettingID) ?? new UserSetting();

            return Item;
        }

        public static UserSetting TrackUserSettingByUser(this IRenveFenDbContext db, int userID)
        {
            UserSetting Item = db.UserSetting.SingleOrDefault(x => x.UserID == userID) ?? new UserSetting();

            return Item;
        }
        #endregion

        #region Calculation State
        public static List<CalculationState> SelectAllCalculationStates(this IRenveFenDbContext db)
        {
            // Returns an empty list, not null, when the table has no rows.
            List<CalculationState> Items = db.CalculationState
                .AsNoTracking()
                .ToList();

            return Items;
        }

        public static CalculationState SelectCalculationState(this IRenveFenDbContext db, int calculationStateID)
        {
            CalculationState Item = db.CalculationState
                .AsNoTracking()
                .SingleOrDefault(x => x.CalculationStateID == calculationStateID) ?? new CalculationState();

            return Item;
        }

        public static CalculationState SelectCalculationStateByName(this IRenveFenDbContext db, string stateName)
        {
            CalculationState Item = db.CalculationState
                .AsNoTracking()
                .SingleOrDefault(x => x.StateName == stateName) ?? new CalculationState();

            return Item;
        }
        #endregion

        #region Company Income Category
        public static CompanyIncomeCategory SelectCompanyIncomeCategory(this IRenveFenDbContext db, int companyIncomeCategoryID)
        {
            CompanyIncomeCategory Item = db.CompanyIncomeCategory
                .AsNoTracking()
                .SingleOrDefault(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID) ?? new CompanyIncomeCategory();

            return Item;
        }

        public static List<CompanyIncomeCategory> SelectCompanyIncomeCategoriesByCompany(this IRenveFenDbContext db, int companyID)
        {
            List<CompanyIncomeCategory> Items = db.CompanyIncomeCategory
                .AsNoTracking()
                .Where(x => x.CompanyID == companyID)
                .OrderBy(x => x.Sequence)
                .ToList();

            return Items;
        }

        public static CompanyIncomeCategory SelectCompanyIncomeCategoryByCompanyCodeDescription(this IRenveFenDbContext db, int companyID, string code, string description)
        {
            CompanyIncomeCategory Item = db.CompanyIncomeCategory
                .AsNoTracking()
                .SingleOrDefault(x => x.CompanyID == companyID
                    && x.CategoryCode == code
                    && x.CategoryDescription == description) ?? new CompanyIncomeCategory();

            return Item;
        }

        public static CompanyIncomeCategory TrackCompanyIncomeCategory(this IRenveFenDbContext db, int companyIncomeCategoryID)
        {
            // This is the same key lookup as SelectCompanyIncomeCategory but tracked, so edits to
            // the returned row can be persisted.
            CompanyIncomeCategory Item = db.CompanyIncomeCategory
                .SingleOrDefault(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID) ?? new CompanyIncomeCategory();

            return Item;
        }

        public static List<CompanyIncomeCategory> TrackCompanyIncomeCategoriesByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Tracked counterpart of SelectCompanyIncomeCategoriesByCompany, with every returned
            // category attached to the context.
            List<CompanyIncomeCategory> Items = db.CompanyIncomeCategory
                .Where(x => x.CompanyID == companyID)
                .OrderBy(x => x.Sequence)
                .ToList();

            return Items;
        }
        #endregion
    }
}
