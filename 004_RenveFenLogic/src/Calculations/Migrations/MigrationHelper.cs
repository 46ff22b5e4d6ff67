/*
 * Supports data migrations that run outside any web request. It holds a database context, builds a
 * lock description tied to the super-admin user only when first needed, hands out negative
 * temporary ids, fills in creator, modifier and sequence fields, caches calculation reference
 * data, and finds the latest tax period per company. The temporary id counter and the reference
 * data cache are static, so every instance shares them, each behind its own lock. The super-admin
 * id is queried once per instance, on first use by LockInfo or by the FixEntityBasics overloads
 * that take no user id. Tax period queries load the reference data themselves before filtering on
 * it.
 */
using JetBrains.Annotations;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class MigrationHelper
    {
        private static readonly ILogger Logger = Log.ForContext<MigrationHelper>();

        #region Constructors

        public MigrationHelper([NotNull] IRenveFenDbContext dbContext)
        {
            // On no account may this constructor do anything that will fail and we didn't expect
            // because it is used during migrations and if it fails then migrations will not work
            // The best way to ensure this is to only copy params into class variables and do
            // nothing else

            DbContext = dbContext;

            // Lazy so that the constructor never touches the database; the first read of LockInfo
            // calls SuperAdminUserId, which may query the User table. Each instance gets its own
            // InstanceID.
            _lockInfo = new Lazy<LockInfo>(
                () => new LockInfo
                      {
                          CalculationType = "Company",
                          UserID = SuperAdminUserId,
                          OnceOff = false,
                          InstanceID = Guid.NewGuid(),
                          MachineName = Environment.MachineName,
                          Screen = "Migrations"
                      });


            Logger.Debug("Created MigrationHelper with DbContext");
        }

        #endregion Constructors

        #region Properties

        [CanBeNull]
        public IRenveFenDbContext DbContext { get; }

        private readonly Lazy<LockInfo> _lockInfo;

        [NotNull]
        public LockInfo LockInfo
        {
            get
            {
                return _lockInfo.Value;
            }
        }

        #endregion Properties

        #region Global Locking

        /// <summary>
        /// We have to release the locks ourselves because the migrations are executed outside of any Web Request.
        /// By preference -  WE SHOULD BE USING THE LOCKING TO PROTECT SITUATIONS AS THEY OCCUR
        /// </summary>
        private async Task ReleaseLock()
        {
            // Removes the screen lock matching this instance's LockInfo, building that LockInfo
            // first if it has not been read yet.
            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(DbContext, LockInfo);
        }

        #endregion Global Locking

        #region SUPERADMIN

        private int? _userIdForObjects;

        public int SuperAdminUserId
        {
            get
            {
                if (_userIdForObjects != null)
                {
                    return _userIdForObjects.Value;
                }

                Logger.Debug("Superadmin id not available, querying from database");

                // Single throws if no user name, or more than one, starts with "superadmin"
                // ignoring case, so exactly one such user must exist.
                _userIdForObjects =
                    DbContext.User.Single(x => x.UserName.ToLower().StartsWith("superadmin")).UserID;

                Logger.Debug("Superadmin id is [{superadminId}]", _userIdForObjects.Value);

                return _userIdForObjects.Value;
            }
        }

        #endregion SUPERADMIN

        #region Temporary Ids

        /// <summary>
        /// Starts at 0 and is shared by all instances and threads; every assignment decrements
        /// before use, so the first id handed out is -1, then -2, and so on.
        /// </summary>
        private static int _temporaryId;

        private static readonly object TemporaryIdLock = new object();

        public static T AssignNewTemporaryId<T>([NotNull] T idItem)
            where T : IWritableIdItem
        {
            AssignNewTemporaryId((IWritableIdItem) idItem);
            return idItem;
        }

        public static int AssignNewTemporaryId([NotNull] IWritableIdItem idItem)
        {
            // Decrement, assignment and return happen under one lock, so two items can never
            // receive the same temporary id.
            lock (TemporaryIdLock)
            {
                _temporaryId--;

                Logger.Debug("Assigning temporary id [{temporaryId}] to [{objectType}] object",
                             _temporaryId,
                             idItem.GetType().Name);

                idItem.Id = _temporaryId;

                return _temporaryId;
            }
        }

        public static void ResetTemporaryId(int? newBaseValue = null)
        {
            // Null means a reset to 0. For example, ResetTemporaryId(-100) makes the next assigned
            // id -101.
            newBaseValue = newBaseValue ?? 0;

            if (newBaseValue > 0)
            {
                throw new ArgumentException("Temporary ids must be negative so newBaseValue cannot be greater than 0");
            }

            lock (TemporaryIdLock)
            {
                Log.Debug("Reseting temporary id base value to [{newBaseValue}]",
                          newBaseValue.Value);

                _temporaryId = newBaseValue.Value;
            }
        }

        #endregion Temporary Ids

        #region Fix Entity Basics

        /// <summary>
        /// Only fields still at 0 are filled in, so a user id already set on the entity is kept.
        /// </summary>
        private static T FixEntityBasics<T>(T entity, int userId)
            where T : IModifiedFieldsObject
        {
            if (entity.CreatedByUserID == 0)
            {
                entity.CreatedByUserID = userId;
            }

            if (entity.ModifiedByUserID == 0)
            {
                entity.ModifiedByUserID = userId;
            }

            return entity;
        }

        public void FixEntityBasics<T>([NotNull] IEnumerable<T> entities)
            where T : class, IModifiedFieldsObject, ISequencedObject
        {
            FixEntityBasics(entities, SuperAdminUserId);
        }


        public void FixEntityBasics<T>([NotNull] IEnumerable<T> entities, int userId)
            where T : class, IModifiedFieldsObject, ISequencedObject
        {
            // Entities are numbered in enumeration order. A non-zero Sequence is kept and the
            // counter continues after it. For example, 0, 0, 3 becomes 1, 2, 3.
            var seqNum = 1;
            foreach (var entity in entities)
            {
                FixEntityBasics(entity, userId);

                if (entity.Sequence != 0)
                {
                    // A kept Sequence restarts the counter from itself even when it is lower. For
                    // example, 5, 0, 2, 0 becomes 5, 6, 2, 3.
                    seqNum = entity.Sequence + 1;
                }
                else
                {
                    entity.Sequence = seqNum;
                    seqNum++;
                }
            }
        }

        public T FixEntityBasics<T>([NotNull] T entity) where T : IModifiedFieldsObject
        {
            return FixEntityBasics(entity, SuperAdminUserId);
        }

        #endregion Fix Entity Basics

        #region Reference Data Helpers

        /// <summary>
        /// Static cache, filled once and then shared by all instances until
        /// ForceReferenceDataReload clears it.
        /// </summary>
        private static CalculationReferenceData _referenceData;

        private static readonly SemaphoreLocker ReferenceDataLock = new SemaphoreLocker();

        public async Task EnsureReferenceDataLoaded()
        {
            await GetReferenceData();
        }

        public async Task<CalculationReferenceData> GetReferenceData()
        {
            // The semaphore lets only one caller load at a time; callers that wait get the
            // instance loaded by the first.
            return await ReferenceDataLock.LockAsync(
                       async () =>
                       {
                           if (_referenceData == null)
                           {
                               var calcTypes = await DbContext.CalculationType.ToListAsync();
                               var calcStates = await DbContext.CalculationState.ToListAsync();
                               // Loads templates together with their groups and each group's
                               // items, so the reference data holds the whole tree.
                               var templates =
                                   await DbContext.Template.Include(
                                                      x => x.TemplateGroup.Select(y => y.TemplateItem))
                                                  .ToListAsync();

                               _referenceData = new CalculationReferenceData(calcTypes,
                                                                             calcStates,
                                                                             templates);
                           }

                           return _referenceData;
                       });
        }

        protected async Task ForceReferenceDataReload()
        {
            // Clears the cache under the same lock the loader uses, then GetReferenceData reloads
            // it from the database through this instance's DbContext.
            ReferenceDataLock.Lock<CalculationReferenceData>(
                () =>
                {
                    _referenceData = null;

                    return null;
                });

            await GetReferenceData();
        }

        #endregion Reference Data Helpers

        #region Tax Period Helpers

        /// <summary>
        /// Returns the latest tax period for each company, whatever the state of its calculation.
        /// </summary>
        public Task<List<TaxPeriod>> GetLastTaxPeriodsForEachCompany([CanBeNull] Func<IQueryable<TaxPeriod>, IQueryable<TaxPeriod>> additionalIncludes = null)
        {
            return GetLastTaxPeriodsForEachCompanyInternal(additionalIncludes, false);
        }

        /// <summary>
        /// Returns, per company, the latest tax period whose calculation state is active; this can
        /// be older than the company's latest period overall.
        /// </summary>
        public Task<List<TaxPeriod>> GetLastOpenTaxPeriodsForEachCompany([CanBeNull] Func<IQueryable<TaxPeriod>, IQueryable<TaxPeriod>> additionalIncludes = null)
        {
            return GetLastTaxPeriodsForEachCompanyInternal(additionalIncludes, true);
        }

        private async Task<List<TaxPeriod>> GetLastTaxPeriodsForEachCompanyInternal([CanBeNull] Func<IQueryable<TaxPeriod>, IQueryable<TaxPeriod>> additionalIncludes = null, bool openPeriodsOnly = false)
        {
            var referenceData = await GetReferenceData();

            // Keeps only tax periods that have a calculation header of the CTC calculation type,
            // so companies without one are absent from the result.
            var result = (from taxPeriod in DbContext.TaxPeriod
                          join calcHeader in DbContext.CalcHeader on taxPeriod.TaxPeriodID equals calcHeader.TaxPeriodId
                          join company in DbContext.Company on calcHeader.CompanyId equals company.CompanyID
                          where calcHeader.CalculationTypeId == referenceData.CTCCalculationTypeId
                          select new
                                 {
                                     taxPeriod,
                                     calcHeader,
                                     company
                                 });

            if (openPeriodsOnly)
            {
                // Reads the static cache directly; the GetReferenceData call above has already
                // filled it.
                result = result.Where(x => _referenceData.ActiveCalculationStateIds.Contains(x.calcHeader.CalculationStateId));
            }

            // One row per company: the period with the latest StartDate. If two periods share that
            // date, which one is returned is not fixed.
            var resultWithTaxPeriods = result.GroupBy(tcc => tcc.company.CompanyID)
                                             .Select(x => x.OrderByDescending(y => y.taxPeriod.StartDate).FirstOrDefault())
                                             .Select(y => y.taxPeriod);

            if (additionalIncludes != null)
            {
                // Applied after grouping, for example to add Include calls on the tax periods;
                // nothing runs against the database until ToListAsync.
                resultWithTaxPeriods = additionalIncludes(resultWithTaxPeriods);
            }

            return await resultWithTaxPeriods.ToListAsync();
        }

        #endregion Tax Period Helpers
    }
}
