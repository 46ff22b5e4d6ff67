using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using Serilog;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
	/// <summary>
	/// Provides an API to all tasks associated with performing company calculations
	/// </summary>
	public static partial class CalculationLogic
	{
#if OTHER_VERSION // the logger field built is the one in CalculationLogic.OptionPackAndClosestAccrual.cs
		private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
#endif

		/// <summary>
		/// Returns the item document grid in xml format
		/// </summary>
		/// <param name="db">The db context to use</param>
		/// <param name="taxPeriodId">The primary key of the calc header</param>
		/// <param name="calculationType">Calculation code for which the grid is to be displayed</param>
		/// <param name="calculationGroupId">Identifies the calculation group to filter</param>
		/// <param name="calculationItemId">Identifies the itemID to filter</param>
		/// <param name="lockInfo">The optional additional info needed to obtain a lock</param>
		/// <param name="roles">User group for viewing specific worksheet rows based on role id</param>
		/// <returns>The xml representing the resulting information</returns>
		public static async Task<string> GetItemDocumentXml(IRenveFenDbContext db, int taxPeriodId, string calculationType, int calculationGroupId, long? calculationItemId, LockInfo lockInfo, string[] roles)
		{
			const string methodName = "GetItemDocumentXml(IRenveFenDbContext, Int32, String, Int32, Nullable`1, LockInfo, String[])";
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			logger.TraceEnter(methodName, traceConfig,
				new[] { "db", "taxPeriodId", "calculationType", "calculationGroupId", "calculationItemId", "lockInfo", "roles" },
				new object[] { db, taxPeriodId, calculationType, calculationGroupId, calculationItemId, lockInfo, roles });
			long startTicks = Stopwatch.GetTimestamp();
			// The result is held as an object so the same value can be passed to the trace call
			// before it is cast back and returned.
			object result;
			try
			{
				var (colList, grid) = await CreateItemDocumentXml(db, taxPeriodId, calculationType, calculationGroupId, calculationItemId, lockInfo, roles);
				// The column list must be added before the grid, because element order in the "u"
				// root follows the order of Add.
				XmlList doc = new XmlList("u");
				doc.Add(colList);
				doc.Add(grid);
				// The XML is returned as a single line with no added whitespace.
				result = doc.ToXML().ToString(SaveOptions.DisableFormatting);
			}
			catch (Exception exception)
			{
				// Leave is traced before rethrowing, so failed calls still record their elapsed
				// time and the exception.
				logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
				//Rethrow without altering stacktrace:
				throw;
			}
			logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
			return (string)result;
		}

		/// <summary>
		/// Gets the functional currency disbs income split.
		/// </summary>
		/// <param name="db">The database connection context</param>
		/// <param name="taxPeriodId">The tax period containing the calculation to work with</param>
		/// <param name="disbsViewId">The DISBS view containing the split mapping definitions</param>
		/// <returns>The income split for each of the header columns determined by <paramref name="disbsViewId"/> expressed in the functional currency</returns>
		public static async Task<Dictionary<int, decimal>> GetFunctionalCurrencyDisbsIncomeSplit(IRenveFenDbContext db, int taxPeriodId, int disbsViewId)
		{
			const string methodName = "GetFunctionalCurrencyDisbsIncomeSplit(IRenveFenDbContext, Int32, Int32)";
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			logger.TraceEnter(methodName, traceConfig,
				new[] { "db", "taxPeriodId", "disbsViewId" },
				new object[] { db, taxPeriodId, disbsViewId });
			long startTicks = Stopwatch.GetTimestamp();
			object result;
			try
			{
    			Dictionary<int, decimal> dictionary = new Dictionary<int, decimal>();
    			List<DISBSSplitMapping> disbsSplitMappings = (from x in db.DISBSSplitMapping
				where x.DISBSViewID == disbsViewId
				select x).ToList();
    			List<DISBSSplitMappingItem> disbsSplitMappingItems = (from x in db.DISBSSplitMappingItem
				where x.DISBSViewID == disbsViewId
				select x).ToList();
    			CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodId);
    			List<CompanyIncomeCategory> companyIncomeCategories = db.SelectIncomeCategoriesByCalculation(calcHeader.Id);
    			List<CTCItem> ctcItems = db.SelectCTCItems(calcHeader.Id);
    			List<CalculationGroup> ctcCalculationGroups = db.SelectCalculationGroupsCTCByHeader(calcHeader.Id);
    			// The column with Sequence -1 takes the whole amount whenever no split applies. If
    			// that column is missing, a default-constructed item stands in, so its default ID
    			// becomes the key.
    			DISBSSplitMappingItem oilTotalColumn = disbsSplitMappingItems.SingleOrDefault((DISBSSplitMappingItem m) => m.Sequence == -1) ?? new DISBSSplitMappingItem();
    			CTCItem ctcNTotal = ctcItems.FilterGroupLevelTotalItem(ctcCalculationGroups.FilterByCode("CTC_N").CalculationGroupID);
    			// With no income categories or no mappings, nothing can be split, so the full
    			// CTC_N total is returned under the total column alone.
    			if (companyIncomeCategories.Count == 0 || disbsSplitMappings.Count == 0)
    			{
    				dictionary.Add(oilTotalColumn.DISBSSplitMappingItemID, ctcNTotal.FCCalculationValue);
    			}
    			else
    			{
    				CTCItem ctcFTotal = ctcItems.FilterGroupLevelTotalItem(ctcCalculationGroups.FilterByCode("CTC_F").CalculationGroupID);
    				List<CTCItem> ctcFIncomeCategoryRowList = ctcItems.FilterGroupLevelIncomeCategoryRowItems(ctcFTotal.CalculationGroupID);
    				CTCItem ctcHTotal = ctcItems.FilterGroupLevelTotalItem(ctcCalculationGroups.FilterByCode("CTC_H").CalculationGroupID);
    				List<CTCItem> ctcHIncomeCategoryRowList = ctcItems.FilterGroupLevelIncomeCategoryRowItems(ctcHTotal.CalculationGroupID);
    				Dictionary<int, decimal> dictionary2 = new Dictionary<int, decimal>();
    				foreach (CompanyIncomeCategory item2 in companyIncomeCategories)
    				{
    					CTCItem ctcNCategory = ctcFIncomeCategoryRowList.FilterGroupLevelIncomeCategoryItem(ctcFTotal.CalculationGroupID, item2.CompanyIncomeCategoryID);
    					CTCItem cTCItem = ctcHIncomeCategoryRowList.FilterGroupLevelIncomeCategoryItem(ctcHTotal.CalculationGroupID, item2.CompanyIncomeCategoryID);
    					// The category amount is the sum of its CTC_F and CTC_H row values in the
    					// functional currency.
    					decimal num = ctcNCategory.FCCalculationValue + cTCItem.FCCalculationValue;
    					// Only categories with a positive combined value take part. This keeps
    					// every ratio between 0 and 1, and it means num2 is above zero whenever
    					// dictionary3 is filled, so the division below cannot divide by zero.
    					if (num > default(decimal))
    					{
    						dictionary2[item2.CompanyIncomeCategoryID] = num;
    					}
    				}
    				decimal num2 = default(decimal);
    				foreach (KeyValuePair<int, decimal> item3 in dictionary2)
    				{
    					num2 += item3.Value;
    				}
    				Dictionary<int, decimal> dictionary3 = new Dictionary<int, decimal>();
    				foreach (KeyValuePair<int, decimal> item4 in dictionary2)
    				{
    					// Each category's share of the positive total. For example, category sums
    					// of 30 and 10 give shares of 0.75 and 0.25.
    					dictionary3[item4.Key] = item4.Value / num2;
    				}
    				// There is no category with positive income, so the whole CTC_N total goes to
    				// the total column instead of being split.
    				if (dictionary3.Count == 0)
    				{
    					dictionary.Add(oilTotalColumn.DISBSSplitMappingItemID, ctcNTotal.FCCalculationValue);
    				}
    				else
    				{
    					// Mappings whose category has no positive share are skipped. When several
    					// mappings point to the same column, their amounts are added together.
    					// With a CTC_N total of 200 and shares of 0.75 and 0.25 mapped to two
    					// columns, the result is 150 and 50.
    					foreach (DISBSSplitMapping item5 in disbsSplitMappings)
    					{
    						if (dictionary3.ContainsKey(item5.CompanyIncomeCategoryID))
    						{
    							decimal num3 = dictionary3[item5.CompanyIncomeCategoryID];
    							// Seed the column at zero so the += below can accumulate across
    							// mappings.
    							if (!dictionary.ContainsKey(item5.DISBSSplitMappingItemID))
    							{
    								dictionary.Add(item5.DISBSSplitMappingItemID, default(decimal));
    							}
    							dictionary[item5.DISBSSplitMappingItemID] += ctcNTotal.FCCalculationValue * num3;
    						}
    					}
    				}
    			}
    			result = dictionary;
			}
			catch (Exception exception)
			{
				logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
				//Rethrow without altering stacktrace:
				throw;
			}
			logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
			return (Dictionary<int, decimal>)result;
		}

        /// <summary>
        /// Returns the review comment document in xml format
        /// </summary>
        /// <param name="db">The db context to use</param>
        /// <param name="taxPeriodID">The primary key of the calc header</param>
        /// <param name="calculationType">Calculation code for which the grid is to be displayed</param>
        /// <param name="calculationGroupID">Identifies the calculation group to filter</param>
        /// <param name="calculationItemID">Identifies the itemID to filter</param>
        /// <param name="calcHeaderId">Used if user passes prior year calcheader calcheaderId</param>
        /// <param name="lockInfo">The optional additional info needed to obtain a lock</param>
        /// <param name="roles">User group for viewing specific worksheet rows based on role id</param>
        /// <returns>The xml representing the resulting information</returns>
        public static async Task<string> GetReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, long? calculationItemID, int? calcHeaderId, LockInfo lockInfo, string[] roles)
        {
            const string methodName = "GetReviewCommentXML(IRenveFenDbContext, Int32, String, Int32, Nullable`1, Nullable`1, LockInfo, String[])";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            logger.TraceEnter(methodName, traceConfig,
                new[] { "db", "taxPeriodID", "calculationType", "calculationGroupID", "calculationItemID", "calcHeaderId", "lockInfo", "roles" },
                new object[] { db, taxPeriodID, calculationType, calculationGroupID, calculationItemID, calcHeaderId, lockInfo, roles });
            long startTicks = Stopwatch.GetTimestamp();
            object result;
            try
            {
                var (colList, grid) = await CreateReviewCommentXML(db, taxPeriodID, calculationType, calculationGroupID, calcHeaderId, calculationItemID, lockInfo, roles);
                XmlList doc = new XmlList("u");
                doc.Add(colList);
                doc.Add(grid);
                result = doc.ToXML().ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception exception)
            {
                logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                //Rethrow without altering stacktrace:
                throw;
            }
            logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return (string)result;
        }

		/// <summary>
		/// Obtains a lock for the specified collection of <see cref="TaxPeriod"/> instances
		/// </summary>
		/// <param name="db">The database connection context</param>
		/// <param name="periods">The items to obtain locks for</param>
		/// <param name="lockInfo">The <see cref="LockInfo"/> to use on every period</param>
		/// <returns>All of the locks that were able to be obtained</returns>
		public static async Task<Dictionary<TaxPeriod, (LockInfo lockInfo, Lock @lock)>> GetLocksForMultiplePeriods(IRenveFenDbContext db, IEnumerable<TaxPeriod> periods, LockInfo lockInfo)
        {
			const string methodName = "GetLocksForMultiplePeriods(IRenveFenDbContext, IEnumerable`1, LockInfo)";
			// This method traces at level 2, while the XML and split methods trace at level 1.
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "2") };
			logger.TraceEnter(methodName, traceConfig,
				new[] { "db", "periods", "lockInfo" },
				new object[] { db, periods, lockInfo });
			long startTicks = Stopwatch.GetTimestamp();
			object result;
			try
			{
    			// Materialise once, so periods is enumerated a single time for both the ID log and
    			// the locking loop.
    			List<TaxPeriod> inPeriods = periods.ToList();
    			List<int> list = inPeriods.Select((TaxPeriod x) => x.TaxPeriodID).ToList();
    			// The ID list is written with a trailing ", " after the last ID.
    			Serilog.Log.Debug("Bulk locking periods {periods}", list.Aggregate(string.Empty, (string current, int id) => current + id + ", "));
    			Dictionary<TaxPeriod, (LockInfo, Lock)> dictionary = new Dictionary<TaxPeriod, (LockInfo, Lock)>();
    			foreach (TaxPeriod period in inPeriods)
    			{
    				// Each period gets its own copy, so setting ItemID does not change the
    				// caller's lockInfo or the LockInfo stored for earlier periods.
    				LockInfo lockInfo2 = new LockInfo().CopyValuesFrom(lockInfo);
    				// The lock is taken on the company that owns the period's tax year. Periods of
    				// the same company therefore compete for the same lock item.
    				lockInfo2.ItemID = period.TaxYear.CompanyID;
    				var (flag, lock2) = await AccessLogic.TryGetLock(db, lockInfo2);
    				// Periods whose lock could not be obtained are left out without an error.
    				// Callers must process only the keys of the returned dictionary.
    				if (flag)
    				{
    					// Add throws if the same TaxPeriod instance appears twice in periods. By
    					// then the lock for its first occurrence has already been taken.
    					dictionary.Add(period, (lockInfo2, lock2));
    				}
    			}
    			Serilog.Log.Debug("Locked {count} calculations for processing", dictionary.Count);
    			result = dictionary;
			}
			catch (Exception exception)
			{
				logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
				//Rethrow without altering stacktrace:
				throw;
			}
			logger.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
			return (Dictionary<TaxPeriod, (LockInfo, Lock)>)result;
		}
	}
}
