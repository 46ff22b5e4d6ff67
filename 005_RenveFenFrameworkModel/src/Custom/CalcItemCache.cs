/*
 * Caches lists of calculation item entities so repeated lookups by calculation identifier, group
 * code and display text hit the database only once. Find and FindAll both delegate to
 * FindInternal, which looks in a two-level dictionary keyed first by identifier and then by group
 * code. Inside a group it holds either the group-level list, used when display text is blank, or
 * one list per display text. On a miss it queries the entity set matching the generic type, stores
 * every row regardless of income category, and then filters by income category in memory. The
 * constructor calls Clear, which creates the store that every lookup reads.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Custom
{
    /// <summary>
    /// The generic constraint supplies CompanyIncomeCategoryID for the in-memory filter. Only six
    /// entity types have queries in FindInternal; any other type argument still constructs, but its
    /// first lookup throws NotSupportedException.
    /// </summary>
    public class CalcItemCache<TCalcItemType> : ICalcItemCache<TCalcItemType> where TCalcItemType : ICalcItemWithIncomeCategory
    {
        /// <summary>
        /// The data store.
        /// </summary>
        private Dictionary<int, Dictionary<string, CalcGroupCacheItem<TCalcItemType>>> _dataStore;

        /// <summary>
        /// The database context.
        /// </summary>
        private readonly IRenveFenDbContext _db;

        /// <summary>
        /// The provisional estimation type if TCalcItemType is <see cref="ProvCTCItem"/>.
        /// </summary>
        public int? ProvisionalEstimationType { get; }

        #region [props - Calc item type]

        /// <summary>
        /// Exposes the closed generic argument at runtime, for example typeof(CTCItem) for a
        /// CalcItemCache&lt;CTCItem&gt;.
        /// </summary>
        public Type CalcItemType => typeof(TCalcItemType);

        #endregion [props - Calc item type]

        #region [ctor]

        public CalcItemCache(IRenveFenDbContext db, int? provisionalEstimationType = null)
        {
            this._db = db;
            // The check runs before any state is set, so a ProvCTCItem cache cannot exist without
            // an estimation type. The ProvRTCItem queries also compare against this value, but
            // nothing here requires it for that type.
            if (typeof(TCalcItemType) == typeof(ProvCTCItem) && !provisionalEstimationType.HasValue)
            {
                throw new ArgumentNullException(nameof(provisionalEstimationType));
            }
            this.ProvisionalEstimationType = provisionalEstimationType;
            // Creates the store; without this call FindInternal would dereference a null
            // dictionary on the first lookup.
            this.Clear();
        }

        #endregion [ctor]

        #region [methods]

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void Clear()
        {
            LoggerAdapter cacheTracer = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalcItemCache<TCalcItemType>));
            using (cacheTracer.EnterMethod(traceLevel:1))
            {
                // Replaces the store rather than emptying it. Lists handed out earlier are
                // unaffected, because FindInternal always returns a new list and never a cached
                // one.
                this._dataStore = new Dictionary<int, Dictionary<string, CalcGroupCacheItem<TCalcItemType>>>();
            }
        }

        /// <summary>
        /// Returns all the <typeparamref name="TCalcItemType"/> records with given <paramref name="calcIdentifierId"/> and <paramref name="groupCode"/>.
        /// </summary>
        /// <param name="calcIdentifierId">Calculation identifier.</param>
        /// <param name="groupCode">Group code.</param>
        /// <param name="displayText">Display text of the calculation item.</param>
        /// <returns>The <typeparamref name="TCalcItemType"/> records found.</returns>
        public IEnumerable<TCalcItemType> FindAll(int calcIdentifierId, string groupCode, string displayText)
        {
            LoggerAdapter cacheTracer = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalcItemCache<TCalcItemType>));
            using (cacheTracer.EnterMethod(traceLevel:1))
            {
                // Passing null for the income category disables filtering, so every cached row for
                // the key is returned. The result is never null: a miss either loads a list,
                // possibly empty, or throws.
                IEnumerable<TCalcItemType> oRet = FindInternal(calcIdentifierId, groupCode, displayText, null);
                return cacheTracer.LeaveMethod(oRet, traceLevel:1);
            }
        }

        /// <summary>
        /// Finds the corresponding <see cref="TCalcItemType"/> record, and returns the first record if more than one record exist.
        /// </summary>
        /// <param name="calcIdentifierId">Calculation identifier.</param>
        /// <param name="groupCode">Group code.</param>
        /// <param name="displayText">Display text of the calculation item.</param>
        /// <returns>The found <typeparamref name="TCalcItemType"/> record, or <c>null</c> if not found.</returns>
        public TCalcItemType Find(int calcIdentifierId, string groupCode, string displayText)
        {
            LoggerAdapter cacheTracer = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalcItemCache<TCalcItemType>));
            using (cacheTracer.EnterMethod(traceLevel:1))
            {
                // The first element follows the order of the cached list, which is the order the
                // database returned. None of the queries sort their rows.
                TCalcItemType oRet = FindInternal(calcIdentifierId, groupCode, displayText, null).FirstOrDefault();
                return cacheTracer.LeaveMethod(oRet, traceLevel:1);
            }
        }

        /// <summary>
        /// Finds the corresponding <see cref="TCalcItemType"/> record, and returns the first record if more than one record exist.
        /// </summary>
        /// <param name="calcIdentifierId">Calculation identifier.</param>
        /// <param name="groupCode">Group code.</param>
        /// <param name="displayText">Display text of the calculation item.</param>
        /// <param name="incomeCategoryId">Income category identifier.</param>
        /// <returns>The found <typeparamref name="TCalcItemType"/> record, or <c>null</c> if not found.</returns>
        public TCalcItemType Find(int calcIdentifierId, string groupCode, string displayText, int? incomeCategoryId)
        {
            LoggerAdapter cacheTracer = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalcItemCache<TCalcItemType>));
            using (cacheTracer.EnterMethod(traceLevel:1))
            {
                // Example: if the cached rows have categories 3, 5 and 5, an incomeCategoryId of 5
                // keeps two rows and returns the first. A value of 7 keeps none and returns
                // default. Null skips the filter entirely.
                TCalcItemType oRet = FindInternal(calcIdentifierId, groupCode, displayText, incomeCategoryId).FirstOrDefault();
                return cacheTracer.LeaveMethod(oRet, traceLevel:1);
            }
        }

        /// <summary>
        /// Finds all the <see cref="TCalcItemType"/> records.
        /// First check if the keys exist in the data store, if don't then load from database and cache before checking.
        /// </summary>
        /// <param name="calcIdentifierId">Calculation identifier.</param>
        /// <param name="groupCode">Group code.</param>
        /// <param name="displayText">Blank if whole group item. Else display text of the calculation item.</param>
        /// <param name="incomeCategoryId">Income category identifier.</param>
        private IEnumerable<TCalcItemType> FindInternal(int calcIdentifierId, string groupCode, string displayText, int? incomeCategoryId)
        {
            LoggerAdapter cacheTracer = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalcItemCache<TCalcItemType>));
            using (cacheTracer.EnterMethod(traceLevel:2))
            {
                IEnumerable<TCalcItemType> oRet = null;

                // Check if already cached
                if (this._dataStore.TryGetValue(calcIdentifierId, out Dictionary<string, CalcGroupCacheItem<TCalcItemType>> dictByGroupCode))
                {
                    // Check if already got the calculation group, no need to load again
                    if (dictByGroupCode.TryGetValue(groupCode, out CalcGroupCacheItem<TCalcItemType> calcGroupCacheItem))
                    {
                        // Null, empty and whitespace-only display text all select the group-level
                        // list.
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // Search in group level list
                            if (calcGroupCacheItem.GroupLevelItem != null)
                            {
                                // Both branches build a new list, so callers can modify the result
                                // without altering the cache.
                                oRet = incomeCategoryId != null ? calcGroupCacheItem.GroupLevelItem.Where(x => x.CompanyIncomeCategoryID == incomeCategoryId).ToList() : new List<TCalcItemType>(calcGroupCacheItem.GroupLevelItem);
                            }
                        }
                        else
                        {
                            // Search in item level dictionary
                            if (calcGroupCacheItem.CalcItemsByDisplayText.TryGetValue(displayText, out List<TCalcItemType> itemList))
                            {
                                // The list reached here holds rows for every income category,
                                // because the database load does not filter by category.
                                oRet = incomeCategoryId != null ? itemList.Where(x => x.CompanyIncomeCategoryID == incomeCategoryId).ToList() : new List<TCalcItemType>(itemList);
                            }
                        }
                    }
                }
                // A null result means the identifier, the group or the display-text entry was
                // absent, or the group-level list was never loaded. A group entry can exist only
                // because item-level lookups created it. An empty list counts as found, so a
                // lookup that returned no rows is not queried again until Clear.
                if (oRet == null)
                {
                    // Don't have in cache, load from database
                    List<TCalcItemType> calcItemList = null;
                    // Each branch reads its own entity set and matches calcIdentifierId against
                    // that set's header column. Group-level rows are those whose CalculationItemID
                    // is null. Item-level rows are matched through CalculationItem.DisplayText.
                    // Cast converts the concrete entity sequence to the generic element type.
                    if (typeof(TCalcItemType) == typeof(RTCItem))
                    {
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // For RTCItem the identifier is RTCHeaderID.
                            calcItemList = new List<TCalcItemType>(_db.RTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.RTCHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                        else
                        {
                            calcItemList = new List<TCalcItemType>(_db.RTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItem.DisplayText == displayText && x.RTCHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                    }
                    else if (typeof(TCalcItemType) == typeof(CTCItem))
                    {
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // For CTCItem the identifier is CalcHeaderID.
                            calcItemList = new List<TCalcItemType>(_db.CTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.CalcHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                        else
                        {
                            calcItemList = new List<TCalcItemType>(_db.CTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItem.DisplayText == displayText && x.CalcHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                    }
                    else if (typeof(TCalcItemType) == typeof(ProvCTCItem))
                    {
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // Provisional rows are narrowed further to the estimation type given
                            // at construction, so separate caches are needed for different
                            // estimation types.
                            calcItemList = new List<TCalcItemType>(_db.ProvCTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.ProvEstimationTypeID == this.ProvisionalEstimationType && x.ProvHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                        else
                        {
                            calcItemList = new List<TCalcItemType>(_db.ProvCTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItem.DisplayText == displayText && x.ProvEstimationTypeID == this.ProvisionalEstimationType && x.ProvHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                    }
                    else if (typeof(TCalcItemType) == typeof(ProvRTCItem))
                    {
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // Same rule as ProvCTCItem: matched on ProvHeaderID and the estimation
                            // type fixed at construction.
                            calcItemList = new List<TCalcItemType>(_db.ProvRTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.ProvEstimationTypeID == this.ProvisionalEstimationType && x.ProvHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                        else
                        {
                            calcItemList = new List<TCalcItemType>(_db.ProvRTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItem.DisplayText == displayText && x.ProvEstimationTypeID == this.ProvisionalEstimationType && x.ProvHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                    }
                    else if (typeof(TCalcItemType) == typeof(TRCTCItem))
                    {
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // For TRCTCItem the identifier is TRYearID.
                            calcItemList = new List<TCalcItemType>(_db.TRCTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.TRYearID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                        else
                        {
                            calcItemList = new List<TCalcItemType>(_db.TRCTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItem.DisplayText == displayText && x.TRYearID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                    }
                    else if (typeof(TCalcItemType) == typeof(TRRTCItem))
                    {
                        if (string.IsNullOrWhiteSpace(displayText))
                        {
                            // For TRRTCItem the identifier is TRRTCHeaderID.
                            calcItemList = new List<TCalcItemType>(_db.TRRTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.TRRTCHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                        else
                        {
                            calcItemList = new List<TCalcItemType>(_db.TRRTCItem.Where(x => x.CalculationGroup.GroupCode == groupCode && x.CalculationItem.DisplayText == displayText && x.TRRTCHeaderID == calcIdentifierId).Cast<TCalcItemType>().ToList());
                        }
                    }
                    else
                    {
                        // Thrown before anything is written to the store, so a failed lookup
                        // leaves the cache unchanged.
                        throw new NotSupportedException(typeof(TCalcItemType).ToString());
                    }

                    // Save to cache
                    if (!this._dataStore.TryGetValue(calcIdentifierId, out Dictionary<string, CalcGroupCacheItem<TCalcItemType>> dictByGroupCode1))
                    {
                        // The chained assignment stores the new inner dictionary and keeps a
                        // reference to it in a single step.
                        dictByGroupCode1 = this._dataStore[calcIdentifierId] = new Dictionary<string, CalcGroupCacheItem<TCalcItemType>>();
                    }
                    if (!dictByGroupCode1.TryGetValue(groupCode, out CalcGroupCacheItem<TCalcItemType> calcGroupCacheItem))
                    {
                        // A group entry may already exist from earlier lookups at the other level,
                        // and it is reused so its loaded lists are kept.
                        calcGroupCacheItem = dictByGroupCode1[groupCode] = new CalcGroupCacheItem<TCalcItemType>();
                    }
                    if (string.IsNullOrWhiteSpace(displayText))
                    {
                        // Reaching this point means the group-level list was null before, so this
                        // fills it rather than replacing loaded data.
                        calcGroupCacheItem.GroupLevelItem = calcItemList;

                        // Return
                        oRet = incomeCategoryId != null ? calcGroupCacheItem.GroupLevelItem.Where(x => x.CompanyIncomeCategoryID == incomeCategoryId).ToList() : new List<TCalcItemType>(calcGroupCacheItem.GroupLevelItem);
                    }
                    else
                    {
                        // The display-text key was absent in the lookup above, so this branch runs
                        // on every item-level miss and oRet is always set.
                        if (!calcGroupCacheItem.CalcItemsByDisplayText.TryGetValue(displayText, out List<TCalcItemType> itemList))
                        {
                            itemList = calcGroupCacheItem.CalcItemsByDisplayText[displayText] = calcItemList;
                            
                            // Return
                            oRet = incomeCategoryId != null ? itemList.Where(x => x.CompanyIncomeCategoryID == incomeCategoryId).ToList() : new List<TCalcItemType>(itemList);
                        }
                    }
                }

                return cacheTracer.LeaveMethod(oRet, traceLevel:2);
            }
        }

        #endregion [methods]
    }
}
