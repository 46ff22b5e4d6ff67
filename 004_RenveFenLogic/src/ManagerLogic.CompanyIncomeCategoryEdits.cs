using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Web.Hosting;
using AutoMapper;
using AutoMapper.Internal;
using AutoMapper.QueryableExtensions;
using MoreLinq;
using Newtonsoft.Json;
using NJsonSchema;
using Serilog;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using Trace = System.Diagnostics.Trace;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using UserGroup = RenveFen.Framework.Model.Entities.UserGroup;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
#if OTHER_VERSION // the same field is built from ManagerLogic.UpdateRatesAndReferenceType.cs
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ManagerLogic));
#endif

        /// <summary>
        /// Adds one income category for a company under a screen lock. It rejects a duplicate
        /// description, appends the category to the end of the sequence and returns the new
        /// CompanyIncomeCategoryID.
        /// </summary>
        public static async Task<int> AddCompanyIncomeCategory(IRenveFenDbContext db, RenveFen.Data.CompanyIncomeCategory ic, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("AddCompanyIncomeCategory(IRenveFenDbContext, CompanyIncomeCategory, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "ic", "lockInfo" }, new object[] { db, ic, lockInfo });
            int result;
            try
            {
                // Validate, then add company income category and save
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    // 1 check if category description already exists
                    var categories = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, ic.CompanyID);
                    // The duplicate check compares descriptions in memory with C# string equality,
                    // so it is exact and case-sensitive. "Gold Mine" and "gold mine" count as two
                    // different descriptions.
                    if (categories.Any(d => d.CategoryDescription == ic.Description))
                    {
                        throw new ValidationException(
                            "You cannot have two income categories with the same description");
                    }

                    // 2 set new sequence number
                    ic.Sequence = categories.Count + 1;

                    // 3 force isolated flag to true if Mine type is Training
                    if (ic.MineType == MineTypeEnum.Training)
                    {
                        // Training mines are always stored as isolated, whatever value the caller
                        // sent. The passthrough below receives the overwritten flag.
                        ic.IsIsolated = true;
                    }

                    var so = AddCompanyIncomeCategoryPassthrough(db, ic, lockInfo);
                    result = so.CompanyIncomeCategoryID;
                }
                finally
                {
                    // The lock is released in the finally block, so a once-off lock is freed even
                    // when validation throws. Locks that are not once-off stay with the caller.
                    if (lockInfo.OnceOff)
                    {
                        await Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("AddCompanyIncomeCategory(IRenveFenDbContext, CompanyIncomeCategory, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });

                // Rethrow, preserving stack trace
                throw;
            }

            Logger.TraceLeave("AddCompanyIncomeCategory(IRenveFenDbContext, CompanyIncomeCategory, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }
        
        public static async Task UpdateCompanyIncomeCategory(IRenveFenDbContext db, RenveFen.Data.CompanyIncomeCategory ic,
            LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("UpdateCompanyIncomeCategory(IRenveFenDbContext, CompanyIncomeCategory, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "ic", "lockInfo" }, new object[] { db, ic, lockInfo });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    // 1 check if category description already exists
                    if (
                        db.SelectCompanyIncomeCategoriesByCompany(ic.CompanyID)
                            .Any(d => d.CategoryDescription == ic.Description && d.CompanyIncomeCategoryID != ic.ID))
                    {
                        throw new ValidationException(
                            "You cannot have two income categories with the same description");
                    }

                    // First throws InvalidOperationException when the ID does not belong to
                    // ic.CompanyID. A category cannot be moved to another company through this
                    // method.
                    CompanyIncomeCategory category = db.SelectCompanyIncomeCategoriesByCompany(ic.CompanyID)
                        .First(cic => cic.CompanyIncomeCategoryID == ic.ID);

                    // LogChange is given a tracking lookup and the edit to apply, so the audit log
                    // records the change against this category's ID and the acting user.
                    LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, lockInfo.UserID, category,
                        so => DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID),
                        so =>
                        {
                            so.CategoryCode = ic.Code;
                            so.CategoryDescription = ic.Description;
                            so.Sequence = ic.Sequence;
                            so.MineTypeID = ic.MineType;
                            so.MineNumber = ic.MineNumber;
                            so.IsNewMine = ic.IsNewMine;
                            so.IsIsolated = ic.IsIsolated;
                            so.IsRefined = ic.IsRefined;
                            so.ModifiedByUserID = lockInfo.UserID;
                            // Every field is copied from ic, including Sequence. A caller that
                            // passes a stale Sequence overwrites the current order.
                            so.DateModified = DateTime.Now;
                        });
                    await db.SaveChangesAsync().ConfigureAwait(false);
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("UpdateCompanyIncomeCategory(IRenveFenDbContext, CompanyIncomeCategory, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });

                // Rethrow, preserving stack trace
                throw;
            }

            Logger.TraceLeave("UpdateCompanyIncomeCategory(IRenveFenDbContext, CompanyIncomeCategory, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

#if NOT_YET_COMPILING // another program version: uint company/user IDs, UserGroupRole, Role.RoleID, UserGroup.GroupDescription, db.MarkForDeletion/DelayValidation/SelectTaxPeriodById/SelectTaxYearIncomeCategories, GetCapexaSupportedIncomeGroups and CompanyIncomeCategoriesEx exist nowhere; only UpdateCompanyIncomeCategory above and AddCurrency are built from this file
        /// <summary>
        /// Re-reads the IsNewMine flag for every category of one mine in a tax period and writes it
        /// back through LogChange, which puts an audit entry on each category. It takes no lock and
        /// uses no user ID.
        /// </summary>
        public static async Task UpdateCompanyIncomeCategoryIsNewMineFlag(IRenveFenDbContext db,
            uint taxPeriodID, uint mineNumber)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("UpdateCompanyIncomeCategoryIsNewMineFlag(IRenveFenDbContext, UInt32, UInt32)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "taxPeriodID", "mineNumber" }, new object[] { db, taxPeriodID, mineNumber });
            try
            {
                // The period supplies the company and the tax year. The categories are then
                // selected by year, not by period.
                TaxPeriod taxPeriodEntity = await db.SelectTaxPeriodById(taxPeriodID).ConfigureAwait(false);

                // get company income categories for mine number in tax period
                List<CompanyIncomeCategory> categories =
                    await
                        Task.Run(
                            () =>
                                db.SelectTaxPeriodCompanyIncomeCategoriesByMineNumber(taxPeriodEntity.CompanyID,
                                    taxPeriodEntity.TaxYearID,
                                    mineNumber)).ConfigureAwait(false);

                // The flag is set on the shared context and is not reset here, so it stays in
                // effect for later work done on the same db.
                db.DelayValidation = true;

                foreach (CompanyIncomeCategory category in categories)
                {
                    #region LogChange

                    CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) => 
                        DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);
                    
                    LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category, TrackCategory,
                        so =>
                        {
                            // The flag becomes true only if a fresh select still finds this
                            // category and its flag is true. A category that is not found gets
                            // false.
                            so.IsNewMine =
                                db.SelectTaxPeriodCompanyIncomeCategoriesByMineNumber(taxPeriodEntity.CompanyID,
                                        taxPeriodEntity.TaxYearID,
                                        mineNumber)
                                    .FirstOrDefault(cic => cic.CompanyIncomeCategoryID ==
                                                           category.CompanyIncomeCategoryID)?
                                    .IsNewMine == true;
                        });

                    #endregion
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("UpdateCompanyIncomeCategoryIsNewMineFlag(IRenveFenDbContext, UInt32, UInt32)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });

                // Rethrow, preserving stack trace
                throw;
            }

            Logger.TraceLeave("UpdateCompanyIncomeCategoryIsNewMineFlag(IRenveFenDbContext, UInt32, UInt32)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Recomputes IsNewMine for one mine's categories in a tax year. A category is new when its
        /// description did not exist for the company in the prior tax year.
        /// </summary>
        public static async Task FixIsNewMineFlag(IRenveFenDbContext db, uint companyId, int taxYearId, int mineNumber)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("FixIsNewMineFlag(IRenveFenDbContext, UInt32, Int32, Int32)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "companyId", "taxYearId", "mineNumber" },
                new object[] { db, companyId, taxYearId, mineNumber });
            try
            {
                // the categories that existed in the prior year, similar to the 2.3	Does company operates other business? towards the tick box criteria

                var taxYearEntity = await db.SelectTaxYearById(taxYearId).ConfigureAwait(false);
                // PriorTaxYearID is passed to the select unchecked. The shown code does not handle
                // a year that has no prior year.
                var priorYearId = taxYearEntity.PriorTaxYearID;

                var priorYearCategoryEntities =
                    await Task.Run(() => db.SelectTaxYearIncomeCategories(companyId, priorYearId)).ConfigureAwait(false);

                var currentYearCategoryEntities =
                    await
                        Task.Run(() => db.SelectTaxPeriodCompanyIncomeCategoriesByMineNumber(companyId, taxYearId, mineNumber))
                            .ConfigureAwait(false);

                var priorYearCategories = priorYearCategoryEntities
                    .Select(cic => cic.CategoryDescription).ToList();

                // Get the current mines in the group
                foreach (var category in currentYearCategoryEntities)
                {
                    // Set the isnewmine flag on any item whose name does not appear
                    // in the list of prior year categories
                    var isNewMine = !priorYearCategories.Contains(category.CategoryDescription);
                    
                    LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category,
                        so => DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID),
                        so =>
                        {
                            so.IsNewMine = isNewMine;
                            // No LockInfo reaches this method, so the change is stamped with user
                            // 0 rather than a signed-in user.
                            so.ModifiedByUserID = 0;
                            so.DateModified = DateTime.Now;
                        });
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("FixIsNewMineFlag(IRenveFenDbContext, UInt32, Int32, Int32)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });

                // Rethrow, preserving stack trace
                throw;
            }

            Logger.TraceLeave("FixIsNewMineFlag(IRenveFenDbContext, UInt32, Int32, Int32)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Renumbers a company's categories from the order of cicList. The company is taken from
        /// the first entry in the list.
        /// </summary>
        public static void ReorderCompanyIncomeCategories(IRenveFenDbContext db, List<CompanyIncomeCategory> cicList,
            LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("ReorderCompanyIncomeCategories(IRenveFenDbContext, List<CompanyIncomeCategory>, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "cicList", "lockInfo" }, new object[] { db, cicList, lockInfo });
            try
            {
                // A null list or a one-item list leaves every sequence untouched.
                if (cicList?.Count > 1)
                {
                    foreach (
                        CompanyIncomeCategory category in DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(
                            db, cicList.First().CompanyID))
                    {
                        CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                            DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);
                        
                        LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category, 
                            TrackCategory,
                            so =>
                            {
                                // The first pass sets every category of the company to 0.
                                // Categories that are missing from cicList end up with Sequence 0.
                                so.Sequence = 0;
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    }

                    int i = 1;
                    foreach (CompanyIncomeCategory company in cicList)
                    {
                        // List entries that arrive with Sequence 0 are skipped and do not advance
                        // the counter, so they also stay at 0.
                        if (company.Sequence != 0)
                        {
                            CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                                DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);

                            LogLogic.LogChange(db.TransactionID, company.CompanyIncomeCategoryID, default, company, 
                                TrackCategory,
                                so =>
                                {
                                    // The counter starts at 1, so the first kept entry gets 1,
                                    // the next gets 2, and so on.
                                    so.Sequence = i;
                                    so.ModifiedByUserID = lockInfo.UserID;
                                    so.DateModified = DateTime.Now;
                                });

                            i++;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("ReorderCompanyIncomeCategories(IRenveFenDbContext, List<CompanyIncomeCategory>, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });

                // Rethrow, preserving stack trace
                throw;
            }

            Logger.TraceLeave("ReorderCompanyIncomeCategories(IRenveFenDbContext, List<CompanyIncomeCategory>, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Compares the Mine No., Mine type and ring fences flag of existing income categories
        /// with the mines registered in CAPEXA for the supplied financial year. Mine(s) that
        /// are not registered are set to IsNewMine. If after this process a registered mine
        /// does not have an income category, one will be created.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="checkDescription">Flag telling whether to audit the category descriptions first.</param>
        /// <param name="companyID">The company being updated.</param>
        /// <param name="employeesCompanyID">The company whose mines are compared with CAPEXA.</param>
        /// <param name="taxYearID">The tax year being checked.</param>
        /// <param name="updateItems">Flag telling whether to update items</param>
        /// <param name="lockInfo">The lock information.</param>
        public static async Task<List<string>> ResyncWithCAPEXA(IRenveFenDbContext db, bool checkDescription,
            uint? companyID, uint? employeesCompanyID, uint taxYearID, bool updateItems, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("ResyncWithCAPEXA(IRenveFenDbContext, Boolean, Nullable<UInt32>, Nullable<UInt32>, UInt32, Boolean, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "checkDescription", "companyID", "employeesCompanyID", "taxYearID", "updateItems", "lockInfo" },
                new object[] { db, checkDescription, companyID, employeesCompanyID, taxYearID, updateItems, lockInfo });
            List<string> result;
            try
            {
                var changes = new List<string>();

                // This set of supported descriptions is used only by Part A. Part B fetches the
                // set again for every category.
                var capexGroups = await GetCapexaSupportedIncomeGroups(db);

                #region Part A: Run this portion only if we are checking full audit

                if (checkDescription)
                {
                    List<CompanyIncomeCategory> categories =
                        await
                            Task.Run(
                                () =>
                                    db.SelectTaxPeriodCompanyIncomeCategories(companyID.Value,
                                        taxYearID)).ConfigureAwait(false);

                    foreach (CompanyIncomeCategory category in categories)
                    {
                        // A description that is absent from the register is reported even when
                        // updateItems is false. In that case only the message is added.
                        if (!capexGroups.Contains(category.CategoryDescription))
                        {
                            if (updateItems)
                            {
                                CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                                    DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);
                                LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category,
                                    TrackCategory,
                                    x =>
                                    {
                                        x.IsNewMine = true;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });
                            }

                            changes.Add($"Your company income category \"{category.CategoryDescription}\" does not exist in CAPEXA. its \"New Mine?\" flag has been set to \"Yes\".");
                        }
                        else
                        {
                            // Description is valid so we can do some more audit checks and make changes
                            // IT 0022 Make sure Life of mine flag is set for collieries

                            if (category.MineTypeID == MineTypeEnum.Colliery && !category.IsNewMine)
                            {
                                CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                                    DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);

                                LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default,
                                    category, TrackCategory,
                                    x =>
                                    {
                                        x.IsColliery = true;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });

                                changes.Add($"Your company income category \"{category.CategoryDescription}\" has its \"Life Of Mine\" flag set to \"True\".");
                            }
                        }
                    }
                }

                #endregion

                #region Part B: Original Resync

                var employeesCategories =
                    await Task.Run(
                            () => db.SelectTaxPeriodCompanyIncomeCategories(employeesCompanyID.Value, taxYearID))
                        .ConfigureAwait(false);

                // The list is declared outside the loop. It keeps the mine data from the last
                // category that assigned it, and the add loop after this loop uses only that final
                // list.
                var items = new List<RenveFen.Data.CompanyIncomeCategory>();
                // Only mines will be supplied by CAPEXA
                foreach (CompanyIncomeCategory category in employeesCategories.Where(d =>
                    d.MineTypeID == MineTypeEnum.Colliery || d.MineTypeID == MineTypeEnum.Training ||
                    d.MineTypeID == MineTypeEnum.Flotation || d.MineTypeID == MineTypeEnum.Refinery))
                {
                    bool toggle = false;

                    var filtered = await GetCapexaSupportedIncomeGroups(db);

                    if (filtered.Contains(category.CategoryDescription))
                    {
                        items = CompanyIncomeCategoriesEx.GetMineData(db, category.CategoryDescription,
                            taxYearID, true);
                    }

                    // A second lookup runs only when the first lookup produced no rows. toggle
                    // records whether this second lookup found the description.
                    if (items.Count == 0)
                    {
                        toggle = await GetCapexaSupportedIncomeGroups(db).ContinueWith(task =>
                            task.Result.Contains(category.CategoryDescription)
                                ? Task.FromResult(true)
                                : Task.FromResult(false)).Unwrap();

                        if (toggle)
                        {
                            items = CompanyIncomeCategoriesEx.GetMineData(db, category.CategoryDescription,
                                taxYearID, true);
                        }
                    }

                    if (items.Count == 0)
                    {
                        if (updateItems)
                        {
                            CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                                DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);

                            LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category,
                                TrackCategory, 
                                x =>
                                {
                                    x.IsNewMine = true;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                        }

                        changes.Add("Your mine " + category.CategoryDescription +
                                    " is not registered in CAPEXA and the New Mine? flag has been set to Yes");
                    }
                    else
                    {
                        // Register rows are matched to the category by mine number, not by
                        // description.
                        RenveFen.Data.CompanyIncomeCategory item = items.FirstOrDefault(d => d.MineNumber == category.MineNumber);

                        if (item == null)
                        {
                            changes.Add("Your mine " + category.CategoryDescription +
                                        " is not registered in CAPEXA and the New Mine? flag has been set to Yes");

                            if (updateItems)
                            {
                                CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                                    DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);

                                LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category,
                                    TrackCategory,
                                    x =>
                                    {
                                        x.IsNewMine = true;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });
                            }
                        }
                        else if (toggle)
                        {
                            changes.Add("Mine number " + category.MineNumber +
                                        "'s description and type from CAPEXA was modified from " +
                                        category.CategoryDescription + " (" + category.MineTypeID + ") to " +
                                        item.Description + " (" + item.MineType + ")");

                            if (updateItems)
                            {
                                CompanyIncomeCategory TrackCategory(CompanyIncomeCategory so) =>
                                    DatabaseSelector.TrackCompanyIncomeCategory(db, so.CompanyIncomeCategoryID);

                                LogLogic.LogChange(db.TransactionID, category.CompanyIncomeCategoryID, default, category,
                                    TrackCategory, 
                                    x =>
                                    {
                                        x.CategoryDescription = item.Description;
                                        x.CategoryCode = item.Code;
                                        x.MineTypeID = item.MineType;
                                        x.IsIsolated = item.IsIsolated;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });
                            }
                        }
                    }
                }

                // Check for any CAPEXA mines that don't have a RTC income category and add them.
                foreach (RenveFen.Data.CompanyIncomeCategory item in items)
                {
                    // A register mine is skipped when any of the employees company's categories
                    // already carries its mine number.
                    if (employeesCategories.Any(category => category.MineNumber == item.MineNumber)) continue;

                    changes.Add("Mine number " + item.MineNumber + " (" + item.Description + ") added.");

                    if (updateItems)
                    {
                        // AddCompanyIncomeCategory takes the screen lock again. If a register
                        // description duplicates an existing description it throws a
                        // ValidationException, which ends the whole resync.
                        await AddCompanyIncomeCategory(db, item, lockInfo);
                    }
                }

                #endregion

                result = changes;
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("ResyncWithCAPEXA(IRenveFenDbContext, Boolean, Nullable<UInt32>, Nullable<UInt32>, UInt32, Boolean, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });

                // Rethrow, preserving stack trace
                throw;
            }

            Logger.TraceLeave("ResyncWithCAPEXA(IRenveFenDbContext, Boolean, Nullable<UInt32>, Nullable<UInt32>, UInt32, Boolean, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Builds unsaved category objects from the register mines, one per row. Nothing is written
        /// to the database.
        /// </summary>
        public static async Task<List<CompanyIncomeCategory>> GetCapexaCompanyIncomeCategories(IRenveFenDbContext db, uint employeesCompanyID, uint companyID, uint taxYearID)
        {
            var ret = new List<CompanyIncomeCategory>();

            var models = await GetCapexaMines(db);

            foreach (var row in models)
            {
                ret.Add(new CompanyIncomeCategory
                {
                    CategoryCode = "KI",
                    Sequence = 1,
                    CategoryDescription = row.s_mine_description,
                    CompanyID = companyID,
                    MineNumber = Convert.ToUInt32(row.i_id_no),
                    MineTypeID = CommonLogic.GetMineTypeAsEnum(row.i_mine_type),
                    IsIsolated = (decimal)row.i_mine_type == -1,
                    IsColliery = Convert.ToInt16(row.i_mine_type) == (int)MineTypeEnum.Colliery,
                });
            }

            return ret;
        }

#endif

        /// <summary>
        /// Adds a currency, then creates one exchange-rate header per currency that already exists,
        /// with one rate item for every distinct tax period date pair.
        /// </summary>
        public static async Task AddCurrency(IRenveFenDbContext db, RenveFen.Data.Currency currency, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("AddCurrency(IRenveFenDbContext, Currency, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "currency", "lockInfo" }, new object[] { db, currency, lockInfo });
            try
            {
                // Existing currencies are loaded before the new one is created, so the new
                // currency gets no header of its own in the loop below.
                List<Currency> currencies = await DatabaseSelector.SelectAllCurrencies(db);

                // Code and name are checked before any row is created, so a failed check leaves
                // nothing behind.
                if (string.IsNullOrWhiteSpace(currency.Code))
                {
                    throw new ValidationException("Currency code must have a value");
                }

                if (string.IsNullOrWhiteSpace(currency.Name))
                {
                    throw new ValidationException("Currency name must have a value");
                }

                List<string> periodDates = new List<string>();
                foreach (TaxYear taxYear in db.SelectAllTaxYears().OrderBy((TaxYear ty) => ty.StartDate).ToList())
                {
                    foreach (TaxPeriod taxPeriod in db.SelectTaxPeriodsForTaxYear(taxYear.TaxYearID).OrderBy((TaxPeriod tp) =>
                                 tp.StartDate))
                    {
                        // The "s" format is sortable and fixed-width. Each key is the year start
                        // and the period end joined by a pipe.
                        periodDates.Add(string.Format("{0:s}|{1:s}", taxYear.StartDate, taxPeriod.EndDate));
                    }
                }

                IEnumerable<string> distinctDates = periodDates.Distinct();
                // Because of the sortable format, ordering the strings by ordinal value gives
                // chronological order. Distinct removes pairs that repeat across periods.
                periodDates = distinctDates.OrderBy((string er) => er).ToList();
                Currency thisCurrency = db.Currency.Create();
                db.Currency.Add(thisCurrency);
                LogLogic.LogChange(db.TransactionID, (long)thisCurrency.CurrencyID, lockInfo.UserID, thisCurrency,
                    delegate(Currency so) { so.CurrencyCode = currency.Code; so.CurrencyName = currency.Name; so.IsReportingCurrency = currency.IsReportingCurrency; so.CreatedByUserID = so.ModifiedByUserID = lockInfo.UserID; });
                await db.SaveChangesAsync(); // the new currency's ID goes on its headers below
                foreach (Currency foreignCurrency in currencies)
                {
                    ERHeader erh = db.ERHeader.Create();
                    db.ERHeader.Add(erh);
                    LogLogic.LogChange(db.TransactionID, (long)erh.ERHeaderID, lockInfo.UserID, erh,
                        delegate(ERHeader so) { so.OriginCurrencyID = thisCurrency.CurrencyID; so.DestinationCurrencyID = foreignCurrency.CurrencyID; so.CreatedByUserID = so.ModifiedByUserID = lockInfo.UserID; });
                    await db.SaveChangesAsync(); // the header's ID goes on its items below
                    foreach (string periodDate in periodDates)
                    {
                        string[] dates = periodDate.Split('|');
                        ERItem item = db.ERItem.Create();
                        db.ERItem.Add(item);
                        LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item,
                            delegate(ERItem so)
                            {
                                // The rates start at zero: the screen sends no default rate.
                                // DateTime.Parse reads the "s" strings back regardless of culture,
                                // because they are in ISO 8601 form.
                                so.StartDate = DateTime.Parse(dates[0]);
                                so.EndDate = DateTime.Parse(dates[1]);
                                so.ERHeaderID = erh.ERHeaderID;
                                so.CreatedByUserID = lockInfo.UserID;
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    }

                    // Changes are saved once per existing currency. A failure partway through
                    // leaves the earlier currencies' rows saved.
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("AddCurrency(IRenveFenDbContext, Currency, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("AddCurrency(IRenveFenDbContext, Currency, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

#if NOT_YET_COMPILING // (continued) another program version, as above
        /// <summary>
        /// Only checks that a type-1 calculation header with a status exists for the period. The
        /// same message is raised for a missing header and for a missing status.
        /// </summary>
        public static async Task ConvertReportsToPDF(IRenveFenDbContext db, uint companyId, uint taxPeriodId, uint userId)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("ConvertReportsToPDF(IRenveFenDbContext, UInt32, UInt32, UInt32)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "companyId", "taxPeriodId", "userId" },
                new object[] { db, companyId, taxPeriodId, userId });
            try
            {
                CalcHeader calcHeader =
                    (from x in GetActiveOptionCalculationHeadersAsEnum(db, companyId, taxPeriodId)
                        where x.TaxPeriodId == taxPeriodId && x.CalculationTypeId == 1
                        select x).FirstOrDefault();

                if (calcHeader == null)
                {
                    throw new ValidationException(
                        "The calculations have not completed for this tax period. Please run the calculations and try again.");
                }

                if (calcHeader.CalcStatusHeader == null)
                {
                    throw new ValidationException(
                        "The calculations have not completed for this tax period. Please run the calculations and try again.");
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("ConvertReportsToPDF(IRenveFenDbContext, UInt32, UInt32, UInt32)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("ConvertReportsToPDF(IRenveFenDbContext, UInt32, UInt32, UInt32)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddTaxYearAndUserGroup.cs
        public static async Task<int> AddUserGroup(IRenveFenDbContext db, UserGroup userGroup, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("AddUserGroup(IRenveFenDbContext, UserGroup, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "userGroup", "lockInfo" },
                new object[] { db, userGroup?.GroupDescription, lockInfo });
            int result;
            try
            {
                string param = "userGroup";

                if (userGroup == null)
                {
                    throw new ArgumentNullException(param);
                }

                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    // Group descriptions must be unique across all groups, using exact string
                    // equality.
                    if (
                        (from ur in db.SelectAllUserGroups()
                            where ur.GroupDescription == userGroup.GroupDescription
                            select ur).Any())
                    {
                        throw new ValidationException(
                            "You cannot have two user groups with the same description");
                    }

                    UserGroup thisUserGroup = db.UserGroup.Create();
                    LogLogic.LogChange(db.TransactionID, thisUserGroup.UserGroupID, lockInfo.UserID, thisUserGroup,
                        delegate(UserGroup so)
                        {
                            so.GroupDescription = userGroup.GroupDescription;
                            so.ModifiedByUserID = lockInfo.UserID;
                            so.DateModified = DateTime.Now;
                        });
                    // The ID is read right after the group is created. A database-generated key
                    // may not be assigned until save.
                    result = (int)thisUserGroup.UserGroupID;
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("AddUserGroup(IRenveFenDbContext, UserGroup, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("AddUserGroup(IRenveFenDbContext, UserGroup, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }
#endif

        public static async Task ModifyUserGroup(IRenveFenDbContext db, UserGroup userGroup, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("ModifyUserGroup(IRenveFenDbContext, UserGroup, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "userGroup", "lockInfo" },
                new object[] { db, userGroup?.UserGroupID, lockInfo });
            try
            {
                string param = "userGroup";

                if (userGroup == null)
                {
                    throw new ArgumentNullException(param);
                }

                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    // 1 check if description already exists
                    if (
                        (from ur in db.SelectAllUserGroups()
                            where ur.GroupDescription == userGroup.GroupDescription &&
                                  ur.UserGroupID != userGroup.UserGroupID
                            select ur).Any())
                    {
                        throw new ValidationException(
                            "You cannot have two user groups with the same description");
                    }

                    // Only GroupDescription is changed. The modified user and date are not updated
                    // here.
                    LogLogic.LogChange(db.TransactionID, userGroup.UserGroupID, lockInfo.UserID, userGroup,
                        delegate(UserGroup o) { o.GroupDescription = userGroup.GroupDescription; });
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("ModifyUserGroup(IRenveFenDbContext, UserGroup, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("ModifyUserGroup(IRenveFenDbContext, UserGroup, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Brings a group's roles in line with the roles list. Roles missing from the group are
        /// added and rows absent from the list are deleted. An empty list removes every role.
        /// </summary>
        public static async Task ModifyUserGroupRoles(IRenveFenDbContext db, int userGroupID, List<Role> roles,
            LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("ModifyUserGroupRoles(IRenveFenDbContext, Int32, List<Role>, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "userGroupID", "roles", "lockInfo" },
                new object[] { db, userGroupID, roles, lockInfo });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    // This is a no-tracking snapshot, so the comparisons below are unaffected by
                    // rows added in this call.
                    List<UserGroupRole> source =
                        (from x in
                            db.UserGroupRole.AsNoTracking()
                                .Where((UserGroupRole ugr) => ugr.UserGroupID == userGroupID)
                            select x).ToList();

                    #region Add new roles not in db
                    // Only roles with a positive id are added to the group
                    var toAdd =
                        (from role in roles
                            where source.All((UserGroupRole d) => d.RoleID != role.RoleID) && role.RoleID > 0 
                            select role).ToList();

                    toAdd.ForEach(delegate(Role role)
                    {
                        UserGroupRole newRole = db.UserGroupRole.Create();
                        // The audit entry for a new role row is keyed on the group ID, not on the
                        // row's own ID.
                        LogLogic.LogChange(db.TransactionID, (long)userGroupID, lockInfo.UserID, newRole,
                            delegate(UserGroupRole so)
                            {
                                so.UserGroupID = (uint)userGroupID;
                                so.RoleID = (uint)role.RoleID;
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    });
                    #endregion;
                    #region Remove any roles that are not contained in the new set
                    
                    var toRemove = 
                        (from ugr in source 
                            where !roles.Any((Role d) => d.RoleID == ugr.RoleID) 
                            select ugr)
                            .ToList();
                        toRemove.ForEach(delegate(UserGroupRole existingRole)
                        {
                            LogLogic.LogChange(db.TransactionID, existingRole.UserGroupID, lockInfo.UserID, existingRole,
                                delegate(UserGroupRole so) { db.MarkForDeletion(so); });
                        });
                    #endregion
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("ModifyUserGroupRoles(IRenveFenDbContext, Int32, List<Role>, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("ModifyUserGroupRoles(IRenveFenDbContext, Int32, List<Role>, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task SetCompanyUserGroup(IRenveFenDbContext db, uint companyID, uint userGroupID,
            LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("SetCompanyUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "companyID", "userGroupID", "lockInfo" },
                new object[] { db, companyID, userGroupID, lockInfo });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    CompanyUserGroup currentCompanyUserGroup =
                        (from cug in db.CompanyUserGroup
                            where cug.CompanyID == companyID && cug.UserGroupID == userGroupID
                            select cug).FirstOrDefault();
                    // Repeating a call does not create a duplicate link. An existing pair only
                    // gets its modified user and date refreshed.
                    if (currentCompanyUserGroup == null)
                    {
                        CompanyUserGroup cug = db.CompanyUserGroup.Create();
                        LogLogic.LogChange(db.TransactionID, cug.CompanyUserGroupID, lockInfo.UserID, cug,
                            delegate(CompanyUserGroup so)
                            {
                                so.CompanyID = companyID;
                                so.UserGroupID = userGroupID;
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, currentCompanyUserGroup.CompanyUserGroupID,
                            lockInfo.UserID, currentCompanyUserGroup,
                            delegate(CompanyUserGroup so)
                            {
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("SetCompanyUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("SetCompanyUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task SetUserUserGroup(IRenveFenDbContext db, uint userID, uint userGroupID, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("SetUserUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "userID", "userGroupID", "lockInfo" },
                new object[] { db, userID, userGroupID, lockInfo });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    UserUserGroup currentUserUserGroup =
                        (from cug in db.UserUserGroup
                            where cug.UserID == userID && cug.UserGroupID == userGroupID
                            select cug).FirstOrDefault();
                    // The rule is the same as for company groups: one row per user and group pair,
                    // refreshed rather than duplicated.
                    if (currentUserUserGroup == null)
                    {
                        UserUserGroup cug = db.UserUserGroup.Create();
                        LogLogic.LogChange(db.TransactionID, cug.UserUserGroupID, lockInfo.UserID, cug,
                            delegate(UserUserGroup so)
                            {
                                so.UserID = userID;
                                so.UserGroupID = userGroupID;
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, currentUserUserGroup.UserUserGroupID,
                            lockInfo.UserID, currentUserUserGroup,
                            delegate(UserUserGroup so)
                            {
                                so.ModifiedByUserID = lockInfo.UserID;
                                so.DateModified = DateTime.Now;
                            });
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("SetUserUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("SetUserUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task UnsetCompanyUserGroup(IRenveFenDbContext db, uint companyID, uint userGroupID,
            LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("UnsetCompanyUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "companyID", "userGroupID", "lockInfo" },
                new object[] { db, companyID, userGroupID, lockInfo });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    CompanyUserGroup currentCompanyUserGroup =
                        (from cug in db.CompanyUserGroup
                            where cug.CompanyID == companyID && cug.UserGroupID == userGroupID
                            select cug).FirstOrDefault();
                    // Removing a link that does not exist does nothing and raises no error.
                    if (currentCompanyUserGroup != null)
                    {
                        LogLogic.LogChange(db.TransactionID, currentCompanyUserGroup.CompanyUserGroupID,
                            lockInfo.UserID, currentCompanyUserGroup,
                            delegate(CompanyUserGroup so) { db.MarkForDeletion(so); });
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("UnsetCompanyUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("UnsetCompanyUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        public static async Task UnsetUserUserGroup(IRenveFenDbContext db, uint userID, uint userGroupID, LockInfo lockInfo)
        {
            long startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter("UnsetUserUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "userID", "userGroupID", "lockInfo" },
                new object[] { db, userID, userGroupID, lockInfo });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
                try
                {
                    UserUserGroup currentUserUserGroup =
                        (from cug in db.UserUserGroup
                            where cug.UserID == userID && cug.UserGroupID == userGroupID
                            select cug).FirstOrDefault();
                    // A missing user and group link is a silent no-op.
                    if (currentUserUserGroup != null)
                    {
                        LogLogic.LogChange(db.TransactionID, currentUserUserGroup.UserUserGroupID,
                            lockInfo.UserID, currentUserUserGroup,
                            delegate(UserUserGroup so) { db.MarkForDeletion(so); });
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("UnsetUserUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger.TraceLeave("UnsetUserUserGroup(IRenveFenDbContext, UInt32, UInt32, LockInfo)",
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTicks, Stopwatch.GetTimestamp(), null, null);
        }
#endif
    }
}
