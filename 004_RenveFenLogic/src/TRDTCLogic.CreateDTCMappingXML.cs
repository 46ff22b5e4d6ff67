/*
 * Builds the XML payload and an empty grid for a tax return year's screen that maps DTC items to
 * CTC items. It loads the year, its company and calculation state, the DTC and CTC items with
 * their display texts, and the existing mappings. It then tries to take the edit lock, and the
 * screen is marked editable only when the lock is held and the return is editable for the given
 * roles. DTC items are sorted by group and item sequence, and each one carries its mapped CTC
 * entries as children. CTC items that no shown DTC item's mapping consumes go into a separate
 * list, and everything is gathered under a root list "d".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using RenveFen.Utilities;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Data.Grid;
using RenveFen.Logic.Global;

using Lock = RenveFen.Framework.Model.Entities.Lock;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		public static async Task<GridResult> CreateDTCMappingXML(IRenveFenDbContext db, Int32 trYearID, LockInfo lockInfo, params string[] roles)
		{
			List<CalculationState> calcStates = DatabaseSelector.SelectAllCalculationStates(db);
			TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);

			CalculationState calcState = EnumerableFilter.FilterItem(calcStates, trYear.CalculationStateID);

			Company company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);

			List<TRDTCItem> TRDTCItems = FetchHelper.FetchTRDTItemsToMap(db, trYearID);
			List<CalculationItem> calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);

			List<TRCTCItem> TRCTCItems = FetchHelper.SelectTRCTCItemsForDTCMappingByTaxReturn(db, trYearID);

			Boolean isLloydsDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, company.CompanyID);

			List<CalculationItem> calcItemsCTC = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);
			List<CalculationGroup> calcGroupsCTC = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);

			List<TRDTCMapping> TRDTCMappings = DatabaseSelector.SelectTRDTCMappings(db, trYearID);

			Boolean isTaxReturnEditable = false;

			// Item1 tells whether the lock was obtained, but Item2 is used either way. The lock
			// creator's name and the expiry are sent even when someone else holds the lock.
			Tuple<Boolean, Lock> lockInfo2 = await AccessLogic.TryGetLock(db, lockInfo);
			Boolean isLock = lockInfo2.Item1;
			Lock @lock = lockInfo2.Item2;

			User createdByUser = await DatabaseSelector.SelectUser(db, @lock.CreatedByUserID);
			if (isLock)
			{
				// When the lock was not obtained, this check is skipped and the screen stays
				// read-only whatever the roles allow.
				isTaxReturnEditable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
			}

			// NumberFormat
			CalcType calcType = new CalcType
			{
				Value = "TR_DTC_Mapping",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat =
				await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat =
				await GlobalLogic.CreateExchangeRateFormat(db)
			};

			// lock data
			Data.Lock lockData = new Data.Lock
			{
				UserName = String.Format("{0} {1}", createdByUser.FirstName, createdByUser.LastName),
				LockInfo = isLock ? String.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, @lock),
				LockExpiry = LockLogic.GetLockExpiry(@lock)
			};

			// data to send - part 1
			Data.Lock lockDataToSend = InitHelper.CopyFrom(lockData, @lock);

			CurrentCalculation currentCalculation = new CurrentCalculation
			{
				StateName = calcState.StateName,
				Editable = isTaxReturnEditable
			};

			Data.TRYear trYearToSend = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYear);
			Data.Company companyToSend = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

			// data to send - part 2
			// prepare data for DTC section
			SortedDictionary<String, TRDTCItem> sortedTRDTCItems = new SortedDictionary<String, TRDTCItem>();
			foreach (TRDTCItem TRDTCItem in TRDTCItems)
			{
				CalculationItem calcItem = EnumerableFilter.FilterItem(calcItems, TRDTCItem.CalculationItemID);
				// The key is the group ID padded to two digits followed by the sequence padded to
				// four. For example, group 3 and sequence 12 give "030012", so string order
				// matches group-then-sequence order only while groups stay below 100 and sequences
				// below 10000. If two items produce the same key, the later one replaces the
				// earlier.
				String indexKey = String.Format("{0:D2}{1:D4}", TRDTCItem.CalculationGroupID, calcItem.Sequence);
				sortedTRDTCItems[indexKey] = TRDTCItem;
			}

			XmlList dtcItemListToSend = new XmlList("dtil");

			// let's deal with CTC mappings
			List<TRCTCItem> listTRCTCItems = new List<TRCTCItem>(TRCTCItems);

			foreach (KeyValuePair<String, TRDTCItem> keyValuePair in sortedTRDTCItems)
			{
				TRDTCItem TRDTCItem = keyValuePair.Value;

				// first child
				DTCInfo dtcItemToSend = new DTCInfo
				{
					ID = TRDTCItem.TRDTCItemID,
					Name = EnumerableFilter.FilterItem(calcItems,
					(Int64)TRDTCItem.CalculationItemID).DisplayText
				};

				// get CTC Mappings for this DTC
				XmlList mapItemListToSend = new XmlList("mil");
				// If a DTC item has no mappings, it is still sent, with an empty "mil" child list.
				List<TRDTCMapping> TRDTCMappingFilteredList = EnumerableFilter.FilterByTRDTCItem(TRDTCMappings,
				TRDTCItem.TRDTCItemID);
				if (TRDTCMappingFilteredList.Count > 0)
				{
					foreach (TRDTCMapping mapping in TRDTCMappingFilteredList)
					{
						// Each mapping matches at most one CTC item. If a mapping's CTC item was
						// already removed by an earlier match, that mapping adds no child.
						foreach (TRCTCItem item in listTRCTCItems)
						{
							if (item.TRCTCItemID == mapping.TRCTCItemID)
							{
								// we don't need this item anymore
								listTRCTCItems.Remove(item);

								// create second child
								String name = String.Empty;
								// A CTC item without its own calculation item is named after its
								// calculation group instead.
								if (item.CalculationItemID != null)
								{
									name = EnumerableFilter.FilterItem(calcItemsCTC, (Int64)item.CalculationItemID).DisplayText;
								}
								else
								{
									name = EnumerableFilter.FilterItem(calcGroupsCTC, item.CalculationGroupID).DisplayText;
								}

								if (item.CompanyIncomeCategoryID != null)
								{
									String category =
									DatabaseSelector.SelectCompanyIncomeCategory(db, (Int32)item.CompanyIncomeCategoryID).CategoryDescription;
									// A category turns a name such as "Dividends" into "Dividends
									// [Foreign]", with one database lookup per mapped item.
									name += " [" + category + "]";
								}

								MapInfo mapItemToSend = new MapInfo
								{
									ID = mapping.TRDTCMappingID,
									Name = name
								};

								mapItemListToSend.Add(mapItemToSend);
								break;
							}
						}
					}
				}

				// end first child
				dtcItemToSend.Children.Add(mapItemListToSend);
				dtcItemListToSend.Add(dtcItemToSend);
			}

			// data to send - part 3
			XmlList ctcItemListToSend = new XmlList("ctil");
			// These entries are named the same way as mapped ones, but they get no income category
			// suffix.
			foreach (TRCTCItem item in listTRCTCItems)
			{
				String name = String.Empty;
				if (item.CalculationItemID != null)
				{
					name = EnumerableFilter.FilterItem(calcItemsCTC, (Int64)item.CalculationItemID).DisplayText;
				}
				else
				{
					name = EnumerableFilter.FilterItem(calcGroupsCTC, item.CalculationGroupID).DisplayText;
				}

				MapInfo mapItemToSend = new MapInfo
				{
					ID = item.TRCTCItemID,
					Name = name
				};

				ctcItemListToSend.Add(mapItemToSend);
			}

			// Columns and rows stay empty, so the grid only delivers the print data and the global
			// styles.
			ColumnList columnList = new ColumnList();
			RowList rowList = new RowList();

			PrintData printData = new PrintData();
			RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

			// Children are added in a fixed order: calculation type, lock, state, year, company,
			// unmatched CTC items, then DTC items.
			XmlList xmlList = new XmlList("d");
			xmlList.Add(calcType);
			xmlList.Add(lockDataToSend);
			xmlList.Add(currentCalculation);
			xmlList.Add(trYearToSend);
			xmlList.Add(companyToSend);
			xmlList.Add(ctcItemListToSend);
			xmlList.Add(dtcItemListToSend);

			Grid grid = new Grid()
			{
				PrintData = printData,
				Styles = styles,
				Columns = columnList,
				Rows = rowList
			};

			return new GridResult(xmlList, grid);
		}
	}
}
