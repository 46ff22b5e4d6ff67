/*
 * Write operations for the logic layer. Most methods open their own RenveFenDbContext or take one
 * from the caller, load or map an entity, stamp creator or modifier user ID and time from the
 * LockInfo, and commit with SaveChanges. Incoming Data objects become entities through Mapper.Map
 * overloads whose callback fills the audit fields; in several places the same callback also adds
 * the entity and saves it, so the database-generated key is ready for dependent rows.
 * Exchange-rate and tax-year edits are partly routed through LogLogic.LogChange with the context's
 * TransactionID. Duplicate names and discontinuous tax years are rejected with ApprovalException,
 * SaveException or ConfirmDataException before the affected rows are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using IncomeCategory = RenveFen.Framework.Model.Entities.IncomeCategory;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;
using UserGroup = RenveFen.Framework.Model.Entities.UserGroup;
using UserSetting = RenveFen.Framework.Model.Entities.UserSetting;
using CompanyUserGroup = RenveFen.Framework.Model.Entities.CompanyUserGroup;
using UserUserGroup = RenveFen.Framework.Model.Entities.UserUserGroup;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region ERHeader

        /// <summary>
        /// Creates an exchange-rate header for a currency pair and one initial item for a period.
        /// thisCurrency is both the mapping source and the origin, and item supplies only the
        /// destination ID. dates needs at least two strings that DateTime.Parse accepts, start
        /// first and end second. The header is saved before the dates are read, so a short array or
        /// unparseable text throws only after the header is already committed.
        /// </summary>
        public static ERHeader AddERHeader(Currency thisCurrency, Currency item, string[] dates, LockInfo lockInfo)
        {
            using (var db = new RenveFenDbContext())
            {
                // The callback adds and saves the header at once, so its generated ERHeaderID
                // exists before the item below copies it.
                var erh = Mapper.Map<Currency, ERHeader>(thisCurrency, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.OriginCurrencyID = thisCurrency.CurrencyID;
                    x.DestinationCurrencyID = item.CurrencyID;
                    db.ERHeader.Add(x);
                    db.SaveChanges();
                });

                db.ERItem.Add(Mapper.Map<ERItem>(erh, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.StartDate = DateTime.Parse(dates[0]);
                    x.EndDate = DateTime.Parse(dates[1]);
                    // The new item starts with all three rates at zero and all swap flags false;
                    // the Save…Rate methods further down set the rates one at a time.
                    x.SwapOpening = false;
                    x.OpeningRate = 0;
                    x.SwapAverage = false;
                    x.AverageRate = 0;
                    x.SwapClosing = false;
                    x.ClosingRate = 0;
                    x.ERHeaderID = erh.ERHeaderID;
                }));

                // This second save commits only the item; the header was committed inside the
                // first callback.
                db.SaveChanges();
                return erh;
            }
        }

        #endregion

        #region TaxYear

        /// <summary>
        /// Adds a tax year for a company after checking that it joins on to the year before it. The
        /// rate is rounded to percentageDecimalPlaces using Math.Round's default banker's rounding,
        /// so with 2 places 0.125 becomes 0.12 and 0.135 becomes 0.14.
        /// </summary>
        public static TaxYear AddTaxYear(int companyID, Data.TaxYear ty, int percentageDecimalPlaces, LockInfo lockInfo)
        {
            using (var db = new RenveFenDbContext())
            {
                var existingYears = DatabaseSelector.FetchTaxYear(db, companyID);

                // The previous year is the latest-ending of the years that both start and end
                // before the new one. A year that starts earlier but ends after the new year's end
                // is not a candidate.
                var previousYear = existingYears.Where(py => py.StartDate < ty.StartDate && py.EndDate < ty.EndDate).OrderBy(py => py.EndDate).LastOrDefault();
                // The continuity check runs only when the numeric lock type is above
                // CalculationInProcessLock. A company with no earlier year skips it, because
                // previousYear is null. Otherwise the start must fall exactly one day after the
                // previous end, and both a gap and an overlap throw ConfirmDataException, whose
                // message asks the user to confirm.
                if (lockInfo.LockTypeID > (int)LogicLockLogic.WorkFlowLockType.CalculationInProcessLock && previousYear?.EndDate != null && ty.StartDate != previousYear.EndDate.AddDays(1))
                {
                    throw new ConfirmDataException("Warning! The start date of this financial year is not continous the end date of " + 
                        "the previous financial year.<br/><br/>(The start date of this year will be awkward.<br/><br/>Do you want to continue?)");
                }
                // Adding and saving inside the callback means the returned tax year already
                // carries its generated key.
                return Mapper.Map<TaxYear>(ty, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.Description = ty.Description;
                    x.StartDate = ty.StartDate;
                    x.EndDate = ty.EndDate;
                    x.TaxRate = Math.Round(ty.TaxRate, percentageDecimalPlaces);
                    x.CompanyID = companyID;
                    db.TaxYear.Add(x);
                    db.SaveChanges();
                });
            }
        }

        /// <summary>
        /// Updates a tax year and renames the calculation items tied to it. When context is null, a
        /// context is created here, saved at the end and disposed in the finally block. When the
        /// caller passes a context, nothing is saved or disposed here, and the caller must call
        /// SaveChanges for any of these edits to persist.
        /// </summary>
        public static TaxYear SaveTaxYear(Data.TaxYear ty, int percentageDecimalPlaces, LockInfo lockInfo, IRenveFenDbContext context = null)
        {
            var db = context ?? new RenveFenDbContext();
            try
            {
                var existingYears = DatabaseSelector.FetchTaxYear(ty.CompanyID, db);
                // Only the items from GetTRYearAndItems are used; their DisplayText is made to
                // follow the year's description below.
                var (_, items) = db.GetTRYearAndItems(ty);

                // Uses the same previous-year rule as AddTaxYear, but excludes the year being
                // edited by ID so that it cannot count as its own predecessor.
                var previousYear = existingYears.Where(py => py.StartDate < ty.StartDate
                                                             && py.EndDate < ty.EndDate && py.ID != ty.ID).OrderBy(py => py.EndDate)
                    .LastOrDefault();
                // Unlike AddTaxYear, this check compares the WorkFlowLockType enum value rather
                // than the numeric LockTypeID.
                if (lockInfo.WorkFlowLockType > WorkFlowLockType.CalculationInProcessLock
                    && previousYear?.EndDate != null
                    && ty.StartDate != previousYear.EndDate.AddDays(1))
                {
                    throw new ConfirmDataException("Warning! The start date of this financial year is not continous the end date of " + 
                        "the previous financial year.<br/><br/>(The start date of this year will be awkward.<br/><br/>Do you want to continue?)");
                }

                var taxYear = DatabaseSelector.TrackTaxYear(db, ty.ID);
                taxYear.ModifiedByUserID = lockInfo.UserID;
                taxYear.DateModified = DateTime.Now;
                taxYear.Description = ty.Description;
                taxYear.StartDate = ty.StartDate;
                taxYear.EndDate = ty.EndDate;
                taxYear.TaxRate = Math.Round(ty.TaxRate, percentageDecimalPlaces);

                // Each item is reloaded by ID through db. Its modifier, time and DisplayText are
                // assigned only inside the LogChange callback, together with db.TransactionID.
                var dbItems = items.Select(so => DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID)).ToList();

                dbItems.ForEach(pr =>
                    LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr, calculationItem =>
                    {
                        calculationItem.ModifiedByUserID = lockInfo.UserID;
                        calculationItem.DateModified = DateTime.Now;
                        calculationItem.DisplayText = ty.Description;
                    }));

                if (context == null)
                {
                    db.SaveChanges();
                }

                return taxYear;
            }
            finally
            {
                // Only a context created by this method is disposed, and that also happens when an
                // exception leaves the method.
                if (context == null)
                {
                    db.Dispose();
                }
            }
        }

        #endregion

        #region ReferenceCode

        /// <summary>
        /// Overwrites the code, description, value, type and hidden flag of the reference code with
        /// the matching ID, then returns the updated entity. No audit fields are stamped here.
        /// </summary>
        public static ReferenceCode SaveReferenceCode(Data.ReferenceCode rc)
        {
            using (var db = new RenveFenDbContext())
            {
                var dbRc = db.ReferenceCode.FirstOrDefault(x => x.ReferenceCodeID == rc.ReferenceCodeID);

                dbRc.Code = rc.Code;
                dbRc.Description = rc.Description;
                dbRc.Value = rc.Value;
                dbRc.ReferenceTypeID = rc.ReferenceTypeID;
                dbRc.IsHidden = rc.IsHidden;
                db.SaveChanges();

                return dbRc;
            }
        }

        /// <summary>
        /// Removes the first reference code whose Code equals the given string. An unknown code
        /// leaves nothing pending, so the SaveChanges call then writes nothing.
        /// </summary>
        public static void DeleteReferenceCode(string referenceCode)
        {
            using var db = new RenveFenDbContext();
            var objectToDelete = db.ReferenceCode.FirstOrDefault(x => x.Code.Equals(referenceCode));
            if (objectToDelete != null)
            {
                db.ReferenceCode.Remove(objectToDelete);
            }

            db.SaveChanges();
        }

        #endregion

        #region ERItem

        /// <summary>
        /// Toggles SwapOpening and passes the change through LogChange. The flag is flipped on the
        /// loaded item first, and the callback assigns that already-flipped value, so a single call
        /// turns false into true in both places.
        /// </summary>
        public static ERItem SwitchOpeningRate(ERItem so, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            // The old modification time is captured before the stamp below overwrites it.
            var originalDateModified = dbItem.DateModified;
            dbItem.ModifiedByUserID = lockInfo.UserID;
            dbItem.DateModified = DateTime.Now;

            dbItem.SwapOpening = !dbItem.SwapOpening;

            LogLogic.LogChange(db.TransactionID, dbItem.ERItemID, lockInfo.UserID, dbItem, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                x.SwapOpening = dbItem.SwapOpening;
            });

            // After logging, DateModified is put back to the value read before the edit, provided
            // that value is not null. The row keeps its earlier modification time, while
            // ModifiedByUserID still names the current user.
            originalDateModified.IfNotNull(d => dbItem.DateModified = d);
            db.SaveChanges();
            return Mapper.Map<ERItem>(dbItem);
        }

        /// <summary>
        /// Toggles SwapAverage directly, with no LogChange call and no restore of DateModified, so
        /// the row keeps the new modification time.
        /// </summary>
        public static ERItem SwitchAverageRate(ERItem so, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            dbItem.ModifiedByUserID = lockInfo.UserID;
            dbItem.DateModified = DateTime.Now;

            dbItem.SwapAverage = !dbItem.SwapAverage;

            db.SaveChanges();
            return Mapper.Map<ERItem>(dbItem);
        }

        /// <summary>
        /// Follows the same steps as SwitchOpeningRate, applied to SwapClosing, including restoring
        /// the earlier DateModified.
        /// </summary>
        public static ERItem SwitchClosingRate(ERItem so, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var thisItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            var originalDateModified = thisItem.DateModified;
            thisItem.ModifiedByUserID = lockInfo.UserID;
            thisItem.DateModified = DateTime.Now;

            thisItem.SwapClosing = !thisItem.SwapClosing;

            LogLogic.LogChange(db.TransactionID, thisItem.ERItemID, lockInfo.UserID, thisItem, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                x.SwapClosing = thisItem.SwapClosing;
            });

            originalDateModified.IfNotNull(d => thisItem.DateModified = d);
            db.SaveChanges();
            return Mapper.Map<ERItem>(thisItem);
        }

        /// <summary>
        /// Reverses the direction of the pair: the header's origin and destination IDs are
        /// exchanged through a temporary variable. On the item, each swap flag flips only when its
        /// rate is non-zero. For example, opening 1.5, average 0 and closing 1.6 flip SwapOpening
        /// and SwapClosing but leave SwapAverage. Only the item with the given ID is adjusted here.
        /// </summary>
        public static ERItem SwitchERHeaderCurrencies(ERItem so, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            var erHeader = DatabaseSelector.TrackERHeader(db, dbItem.ERHeaderID);

            var originCurrencyID = erHeader.OriginCurrencyID;
            erHeader.ModifiedByUserID = lockInfo.UserID;
            erHeader.DateModified = DateTime.Now;
            erHeader.OriginCurrencyID = erHeader.DestinationCurrencyID;
            erHeader.DestinationCurrencyID = originCurrencyID;

            // The flag flips exist only in this callback and are logged against the item's ID,
            // although the header was changed too.
            LogLogic.LogChange(db.TransactionID, dbItem.ERItemID, lockInfo.UserID, dbItem, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                if (x.OpeningRate != 0) x.SwapOpening = !x.SwapOpening;
                if (x.AverageRate != 0) x.SwapAverage = !x.SwapAverage;
                if (x.ClosingRate != 0) x.SwapClosing = !x.SwapClosing;
            });

            db.SaveChanges();
            return Mapper.Map<ERItem>(dbItem);
        }

        /// <summary>
        /// Sets the opening rate. value is assigned only inside the LogChange callback, and
        /// DateModified is then restored as in SwitchOpeningRate.
        /// </summary>
        public static ERItem SaveOpeningRate(ERItem so, decimal value, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            var originalDateModified = dbItem.DateModified;
            dbItem.ModifiedByUserID = lockInfo.UserID;
            dbItem.DateModified = DateTime.Now;

            LogLogic.LogChange(db.TransactionID, dbItem.ERItemID, lockInfo.UserID, dbItem, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                x.OpeningRate = value;
            });

            originalDateModified.IfNotNull(d => dbItem.DateModified = d);
            db.SaveChanges();
            return Mapper.Map<ERItem>(dbItem);
        }

        /// <summary>
        /// Assigns AverageRate directly, with no logging and no restore of the modification time.
        /// </summary>
        public static ERItem SaveAverageRate(ERItem so, decimal value, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            dbItem.ModifiedByUserID = lockInfo.UserID;
            dbItem.DateModified = DateTime.Now;

            dbItem.AverageRate = value;

            db.SaveChanges();
            return Mapper.Map<ERItem>(dbItem);
        }

        /// <summary>
        /// Follows the same pattern as SaveOpeningRate for ClosingRate: the value is set inside
        /// LogChange and the earlier DateModified is restored.
        /// </summary>
        public static ERItem SaveClosingRate(ERItem so, decimal value, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbItem = DatabaseSelector.TrackERItem(db, so.ERItemID);
            var originalDateModified = dbItem.DateModified;
            dbItem.ModifiedByUserID = lockInfo.UserID;
            dbItem.DateModified = DateTime.Now;

            LogLogic.LogChange(db.TransactionID, dbItem.ERItemID, lockInfo.UserID, dbItem, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                x.ClosingRate = value;
            });

            originalDateModified.IfNotNull(d => dbItem.DateModified = d);
            db.SaveChanges();
            return Mapper.Map<ERItem>(dbItem);
        }

        #endregion

        #region ReferenceType

        /// <summary>
        /// Creates a reference type from the code and description, stamping only the modifier
        /// fields. The entity returned by Add is returned after the save, carrying its generated
        /// key.
        /// </summary>
        public static ReferenceType AddReferenceType(Data.ReferenceType rt, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var reType = db.ReferenceType.Add(new ReferenceType
            {
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now,
                Code = rt.Code,
                Description = rt.Description
            });

            db.SaveChanges();
            return reType;
        }

        /// <summary>
        /// First throws InvalidOperationException when no reference type has rt.ID, so nothing is
        /// saved for unknown IDs. The callback then sets the stamps, Code and Description
        /// explicitly on the loaded row.
        /// </summary>
        public static ReferenceType SaveReferenceType(Data.ReferenceType rt, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var dbRt = db.ReferenceType.First(x => x.ReferenceTypeID == rt.ID);
            Mapper.Map(rt, dbRt, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                x.Code = rt.Code;
                x.Description = rt.Description;
            });

            db.SaveChanges();
            return dbRt;
        }

        #endregion

        #region IncomeCategory

        /// <summary>
        /// Adds an income category only when no category already has the same description;
        /// otherwise it throws SaveException without writing. Because icList is empty in the only
        /// branch that writes, Sequence is 0 + 1 = 1, and the list returned is that empty query
        /// result.
        /// </summary>
        public static List<IncomeCategory> AddIncomeCategory(Data.IncomeCategory ic, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var icList = db.IncomeCategory.Where(d => d.CategoryDescription == ic.Description).ToList();
            if (icList.Count == 0)
            {
                // The callback adds and saves the category immediately, before the company rows
                // are queried.
                Mapper.Map<IncomeCategory>(ic, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.CategoryCode = ic.Code;
                    x.CategoryDescription = ic.Description;
                    x.Sequence = icList.Count + 1;
                    db.IncomeCategory.Add(x);
                    db.SaveChanges();
                });

                // For each company category row with the same code and description, one more copy
                // of ic is added with the same stamps and Sequence. The matching rows only drive
                // the number of iterations; their values are not read. The save below commits
                // these copies.
                var cicList = db.CompanyIncomeCategory.Where(cic =>
                        cic.CategoryCode == ic.Code && cic.CategoryDescription == ic.Description).ToList();

                foreach (var continueResult in cicList.Select(_ => 0))
                    db.IncomeCategory.Add(Mapper.Map<IncomeCategory>(ic, x =>
                    {
                        x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified = DateTime.Now;
                        x.CategoryCode = ic.Code;
                        x.CategoryDescription = ic.Description;
                        x.Sequence = icList.Count + 1;
                    }));

                db.SaveChanges();
                return icList;
            }

            throw new SaveException();
        }

        /// <summary>
        /// Updates an income category. The duplicate check excludes the category's own ID, so
        /// resaving it with an unchanged description passes.
        /// </summary>
        public static List<IncomeCategory> SaveIncomeCategory(Data.IncomeCategory ic, LockInfo lockInfo)
        {
            using var db = new RenveFenDbContext();
            var icList = db.IncomeCategory.Where(d =>
                    d.CategoryDescription == ic.Description && !(d.IncomeCategoryID == ic.ID))
                .ToList();
            if (icList.Count == 0)
            {
                // For a non-zero ID, every company category whose code equals the incoming code
                // receives the new description and stamps.
                if (ic.ID is not 0)
                {
                    var dcicList = db.CompanyIncomeCategory.Where(cic => cic.CategoryCode == ic.Code).ToList();
                    dcicList.ForEach(x =>
                    {
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                        x.CategoryCode = ic.Code;
                        x.CategoryDescription = ic.Description;
                    });
                }

                // First throws when no category has ic.ID, and the company rows edited above are
                // still unsaved at that point, so nothing is committed.
                Mapper.Map(ic, db.IncomeCategory.First(x => x.IncomeCategoryID == ic.ID), x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    x.CategoryCode = ic.Code;
                    x.CategoryDescription = ic.Description;
                    x.Sequence = ic.Sequence;
                });

                db.SaveChanges();
                // On success this returns the empty duplicate list, not the saved category.
                return icList;
            }

            throw new SaveException();
        }

        #endregion

        #region UserSetting

        /// <summary>
        /// Inserts a new setting row owned by the lock user, with the given calculation display
        /// mode, and saves it through the caller's context. The entity that Add returns is the
        /// result.
        /// </summary>
        public static UserSetting AddNewUserSettings(string displayMode, LockInfo lockInfo, IRenveFenDbContext context)
        {
            var userSetting = context.UserSetting.Add(Mapper.Map<UserSetting>(new UserSetting(), x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                x.UserID = lockInfo.UserID;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.CalculationDisplayMode = displayMode;
            }));

            context.SaveChanges();
            return userSetting;
        }

        /// <summary>
        /// Clears IsActive on the lock user's active setting. When the user has none, IfNotNull
        /// skips the edit, SaveChanges still runs, and null is returned.
        /// </summary>
        public static UserSetting DeactivateUserSetting(LockInfo lockInfo, IRenveFenDbContext context)
        {
            var userSetting = context.UserSetting.FirstOrDefault(us => us.UserID == lockInfo.UserID && us.IsActive);
            userSetting.IfNotNull(u =>
            {
                u.ModifiedByUserID = lockInfo.UserID;
                u.DateModified = DateTime.Now;
                u.IsActive = false;
            });

            context.SaveChanges();
            return userSetting;
        }

        /// <summary>
        /// Looks up the lock user's active setting, stamps modifier and time, and sets IsActive to
        /// true. Returns null when the user has no active setting.
        /// </summary>
        public static UserSetting SaveActiveUserSetting(LockInfo lockInfo, IRenveFenDbContext context)
        {
            var userSetting = context.UserSetting.FirstOrDefault(us => us.UserID == lockInfo.UserID && us.IsActive);
            userSetting.IfNotNull(u =>
            {
                u.ModifiedByUserID = lockInfo.UserID;
                u.DateModified = DateTime.Now;
                u.IsActive = true;
            });

            context.SaveChanges();
            return userSetting;
        }

        /// <summary>
        /// Sets CalculationDisplayMode for userId, stamping the lock user as modifier. A
        /// CreatedByUserID of 0 is taken to mean FetchUserSetting returned an unsaved object, which
        /// is then added with userId as owner and the lock user as creator.
        /// </summary>
        public static UserSetting SaveCalculationDisplayMode(LockInfo lockInfo, IRenveFenDbContext db, int userId, string displayMode)
        {
            var userSetting = DatabaseSelector.FetchUserSetting(userId, db);

            userSetting = Mapper.Map<UserSetting>(userSetting, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                if (userSetting.CreatedByUserID == 0)
                {
                    db.UserSetting.Add(x);
                    x.UserID = userId;
                    x.CreatedByUserID = lockInfo.UserID;
                    // DateCreated is copied from DateModified, so a newly added row gets identical
                    // creation and modification times.
                    x.DateCreated = x.DateModified;
                }

                x.CalculationDisplayMode = displayMode;
            });

            db.SaveChanges();
            return userSetting;
        }

        /// <summary>
        /// Follows the same steps as SaveCalculationDisplayMode but sets
        /// LookupCalculationDisplayMode, and the setting always belongs to the lock user.
        /// </summary>
        public static UserSetting SaveLookupCalculationDisplayMode(string displayMode, LockInfo lockInfo, IRenveFenDbContext context)
        {
            var userSetting = DatabaseSelector.FetchUserSetting(lockInfo.UserID, context);

            userSetting = Mapper.Map<UserSetting>(userSetting, x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                if (userSetting.CreatedByUserID == 0)
                {
                    context.UserSetting.Add(x);
                    x.UserID = lockInfo.UserID;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                }

                x.LookupCalculationDisplayMode = displayMode;
            });

            context.SaveChanges();
            return userSetting;
        }

        /// <summary>
        /// Stores the expand-all flag with the same add-when-unsaved rule. Here DateCreated comes
        /// from a second DateTime.Now call, so it can differ slightly from DateModified.
        /// </summary>
        public static UserSetting SaveCalculationItemExpandAll(bool expanded, LockInfo lockInfo, IRenveFenDbContext context)
        {
            var us = DatabaseSelector.FetchUserSetting(lockInfo.UserID, context);

            us = Mapper.Map<UserSetting>(us, m =>
            {
                m.ModifiedByUserID = lockInfo.UserID;
                m.DateModified = DateTime.Now;
                if (us.CreatedByUserID == 0)
                {
                    context.UserSetting.Add(m);
                    m.UserID = lockInfo.UserID;
                    m.CreatedByUserID = lockInfo.UserID;
                    m.DateCreated = DateTime.Now;
                }

                m.CalculationItemExpandAll = expanded;
            });

            context.SaveChanges();
            return us;
        }

        #endregion

        #region AspNetMembership

        /// <summary>
        /// Renames a membership user and sets the email to the new user name, with the lowered
        /// fields from ToLowerInvariant. It throws FindException when the old name is absent. Work
        /// is done on the shared ApplicationServices.RenveFenDbContext, so its SaveChanges also
        /// commits any other changes pending there. The user is then reread under the new name.
        /// </summary>
        public static MembershipUser EditAspNetUser(string newUserName, string oldUserName)
        {
            var membershipUserRecord =
                ApplicationServices.RenveFenDbContext.aspnet_Users.FirstOrDefault(x => x.UserName == oldUserName) ??
                throw new FindException();

            membershipUserRecord.UserName = newUserName;
            membershipUserRecord.LoweredUserName = newUserName.ToLowerInvariant();

            membershipUserRecord.aspnet_Membership.Email = newUserName;
            membershipUserRecord.aspnet_Membership.LoweredEmail = newUserName.ToLowerInvariant();

            ApplicationServices.RenveFenDbContext.SaveChanges();
            var thisMembershipUser = ApplicationServices.GetAspNetUser(newUserName);

            return thisMembershipUser;
        }

        /// <summary>
        /// Changes only the email fields of an existing user, using the same shared context and the
        /// same FindException when the name is absent.
        /// </summary>
        public static MembershipUser EditAspNetUser(string userName, string emailAddress, string oldEmail)
        {
            var membershipUserRecord =
                ApplicationServices.RenveFenDbContext.aspnet_Users.FirstOrDefault(x => x.UserName == userName) ??
                throw new FindException();

            membershipUserRecord.aspnet_Membership.Email = emailAddress;
            membershipUserRecord.aspnet_Membership.LoweredEmail = emailAddress.ToLowerInvariant();

            ApplicationServices.RenveFenDbContext.SaveChanges();
            return ApplicationServices.GetAspNetUser(userName);
        }
        #endregion

        #region User

        /// <summary>
        /// Creates or updates an application user. ID 0 means a new User: creator fields are
        /// stamped, UserName is set and the entity is added. For an existing ID, names,
        /// AdditionalData and AllowedAuthentication are overwritten, while UserName stays as
        /// stored.
        /// </summary>
        public static void SaveUser(LockInfo lockInfo, Data.User u)
        {
            using (var db = new RenveFenDbContext())
            {
                var thisUser = u.ID == 0 ? new User() : DatabaseSelector.FetchUser(u.ID, db);

                // thisUser is mapped onto the row that has the same ID, which is queried
                // separately from the FetchUser result.
                Mapper.Map(thisUser, db.User.FirstOrDefault(x => x.UserID == u.ID), x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    if (u.ID == 0)
                    {
                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        x.UserName = u.UserName;
                        db.User.Add(x);
                    }

                    x.FirstName = u.FirstName;
                    x.LastName = u.LastName;
                    x.AdditionalData = u.AdditionalData;
                    x.AllowedAuthentication = u.AllowedAuthentication;
                });

                db.SaveChanges();
            }
        }

        #endregion

        #region UserGroup

        /// <summary>
        /// Creates a user group. Name and abbreviation are compared with every existing group
        /// ignoring case under the current culture, so "Admins" and "ADMINS" collide and raise
        /// ApprovalException before any write.
        /// </summary>
        public static List<UserGroup> AddUserGroup(Data.UserGroup userGroup, LockInfo lockInfo)
        {
            using (var db = new RenveFenDbContext())
            {
                var ugList = DatabaseSelector.FetchUserGroup(db);

                var existingName = ugList.FirstOrDefault(u => string.Equals(u.UserGroupName, userGroup.Name, StringComparison.CurrentCultureIgnoreCase));
                if (existingName != null)
                {
                    throw new ApprovalException("UserGroup Name Exists.");
                }

                var existingAbbreviation = ugList.FirstOrDefault(u => string.Equals(u.UserGroupAbbreviation, userGroup.Abbreviation, StringComparison.CurrentCultureIgnoreCase));
                if (existingAbbreviation != null)
                {
                    throw new ApprovalException("UserGroup Abbreviation Exists.");
                }

                // The three public lists are materialized before the group is inserted, so they
                // reflect the data as it stood before this call.
                var publicSA = DatabaseSelector.FetchPublicSecurityAdministrator(db).ToList();
                var publicRP = DatabaseSelector.FetchPublicRestrictedPermission(db).ToList();
                var publicFP = DatabaseSelector.FetchPublicFixedPermission(db).ToList();

                // The group is saved on its own first. The permission copies and company links
                // added below are then committed together by the final save.
                var thisUG = db.UserGroup.Add(Mapper.Map<UserGroup>(userGroup, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.UserGroupName = userGroup.Name;
                }));
                db.SaveChanges();

                foreach (var item in publicRP.Select(rp => Mapper.Map<UserGroupRestrictedPermission>(rp, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    // UserGroupID is copied from the new group, whose key was generated by the
                    // save above.
                    x.UserGroupID = thisUG.UserGroupID;
                })))
                {
                    db.UserGroupRestrictedPermission.Add(item);
                }

                foreach (var item in publicFP.Select(fp => Mapper.Map<UserGroupFixedPermission>(fp, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.UserGroupID = thisUG.UserGroupID;
                })))
                {
                    db.UserGroupFixedPermission.Add(item);
                }

                foreach (var item in publicSA.Select(sa => Mapper.Map<UserGroupSecurityAdministrator>(sa, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.UserGroupID = thisUG.UserGroupID;
                })))
                {
                    db.UserGroupSecurityAdministrator.Add(item);
                }

                // Each allowed company gets a CompanyUserGroup row linking it to the new group.
                foreach (var company in userGroup.AllowedCompanies)
                {
                    db.CompanyUserGroup.Add(Mapper.Map<CompanyUserGroup>(company, x =>
                    {
                        x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified = DateTime.Now;
                        x.CompanyID = company.ID;
                        x.UserGroupID = thisUG.UserGroupID;
                    }));
                }

                db.SaveChanges();

                // The result is the list fetched at the start with the new group appended.
                ugList.Add(thisUG);
                return ugList;
            }
        }

        /// <summary>
        /// Applies the same uniqueness rules but excludes the group being saved by ID. First throws
        /// when no group has ug.ID. The returned list is the one fetched before the update.
        /// </summary>
        public static List<UserGroup> SaveUserGroup(LockInfo lockInfo, Data.UserGroup ug)
        {
            using (var db = new RenveFenDbContext())
            {
                var ugList = DatabaseSelector.FetchUserGroup(db);

                var existingName = ugList.FirstOrDefault(u =>
                    string.Equals(u.UserGroupName, ug.Name, StringComparison.CurrentCultureIgnoreCase) &&
                    u.UserGroupID != ug.ID);
                if (existingName != null)
                {
                    throw new ApprovalException("UserGroup Name Exists.");
                }

                var existingAbbreviation = ugList.FirstOrDefault(u =>
                    string.Equals(u.UserGroupAbbreviation, ug.Abbreviation, StringComparison.CurrentCultureIgnoreCase) &&
                    u.UserGroupID != ug.ID);
                if (existingAbbreviation != null)
                {
                    throw new ApprovalException("UserGroup Abbreviation Exists.");
                }

                Mapper.Map(ug, db.UserGroup.First(u => u.UserGroupID == ug.ID), x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    x.UserGroupName = ug.Name;
                });

                db.SaveChanges();

                return ugList;
            }
        }

        #endregion

        #region UserUserGroup

        /// <summary>
        /// Grants the user membership in a group. The duplicate check searches the rights fetched
        /// for the lock user and company for an entry with this user's ID and the given group.
        /// </summary>
        public static Data.UserGroup AddUserUserGroup(Data.User user, LockInfo lockInfo, int userGroupID)
        {
            using (var db = new RenveFenDbContext())
            {
                var existingUUGList =
                    DatabaseSelector.FetchUserUserGroupRights(lockInfo.UserID, lockInfo.CompanyID, db).ToList();
                if (existingUUGList.Any(uug => uug.UserID == user.ID && uug.UserGroupID == userGroupID))
                {
                    throw new ApprovalException("User name has authorization to the selected company.");
                }

                db.UserUserGroup.Add(Mapper.Map<UserUserGroup>(user, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.UserID = user.ID;
                    x.UserGroupID = userGroupID;
                }));
                db.SaveChanges();

                // The null checks on the lock CompanyID and UserGroupID run after the save, so the
                // new link is already committed if they throw. The group returned is looked up for
                // the lock user, not for user.
                var auth = DatabaseSelector.FetchFirstUserGroupForUser(lockInfo.UserID,
                    lockInfo.CompanyID ?? throw new InvalidOperationException(),
                    lockInfo.UserGroupID ?? throw new InvalidOperationException(), db);
                return Mapper.Map<Data.UserGroup>(auth);
            }
        }

        /// <summary>
        /// Links a company to a group, using the same rights list as the duplicate check but
        /// matching on CompanyID. The returned group is the first company user group for the lock
        /// user, company.ID and the lock UserGroupID. A null lock UserGroupID throws only after the
        /// link has been saved.
        /// </summary>
        public static Data.UserGroup AddCompanyUserGroup(Data.Company company, LockInfo lockInfo, int userGroupID)
        {
            using (var db = new RenveFenDbContext())
            {
                var existingCUGList =
                    DatabaseSelector.FetchUserUserGroupRights(lockInfo.UserID, lockInfo.CompanyID, db).ToList();
                if (existingCUGList.Any(cug => cug.CompanyID == company.ID && cug.UserGroupID == userGroupID))
                {
                    throw new ApprovalException("Company already exists.");
                }

                db.CompanyUserGroup.Add(Mapper.Map<CompanyUserGroup>(company, x =>
                {
                    x.CreatedByUserID = x.ModifiedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified = DateTime.Now;
                    x.CompanyID = company.ID;
                    x.UserGroupID = userGroupID;
                }));
                db.SaveChanges();

                var auth = DatabaseSelector.FetchFirstCompanyUserGroup(lockInfo.UserID,
                    company.ID,
                    lockInfo.UserGroupID ?? throw new InvalidOperationException(), db);
                return Mapper.Map<Data.UserGroup>(auth);
            }
        }
        #endregion
    }
}
