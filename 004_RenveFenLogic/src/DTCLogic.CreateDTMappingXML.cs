/*
 * Collects the DT items for the calculation header of one tax period, along with the CTC items
 * that can be mapped to them. It packs them, together with lock, period, year and company details,
 * into an XML detail list for a mapping screen. DT items are ordered by group and sequence, and
 * each one lists the CTC items its stored mappings point to. Each CTC item placed under a DT item
 * is taken out of a working copy of the CTC list, so the items that remain form the unmapped list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;


namespace RenveFen.Logic
{
	public static partial class DTCLogic
	{
		#region Reports

		/// <summary>
		/// lockInfo is passed straight to AccessLogic.TryGetLock, and roles only matter once that
		/// lock is obtained, because they feed the editability check.
		/// </summary>
		public static async Task<GridResult> CreateDTMappingXML(IRenveFenDbContext db, Int32 taxPeriodID, LockInfo lockInfo = null, string[] roles = null)
		{
			var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

			var state = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);

			var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);

			var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

			var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

			var dtItemsToMap = FetchHelper.FetchDTItemsToMap(db, calcHeader.Id);
			var calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeader.Id);
			var ctcItems = FetchHelper.SelectCTCItemsForDTCMappingByCalcHeader(db, calcHeader.Id);
			var designatedCompany = CompanyLogic.IsADesignatedEntity(db, company.CompanyID);



			var dtMappings = DatabaseSelector.SelectDTCMappings(db, calcHeader.Id);

			var editable = false;
			var locked = false;
			RenveFen.Framework.Model.Entities.Lock dbLock = null;
			// Item1 tells whether the lock was obtained and Item2 is the lock record; the lock
			// owner's name below is read from that record in both cases.
			var tuple = await AccessLogic.TryGetLock(db, lockInfo);
			locked = tuple.Item1;
			dbLock = tuple.Item2;

			var lockedBy = await DatabaseSelector.SelectUser(db, dbLock.CreatedByUserID);

			// The calculation is reported as editable only when the lock is held and
			// IsCalculationEditable agrees; otherwise editable stays false.
			if (locked)
			{
				editable = DTCLogic.IsCalculationEditable(db, calcHeader.Id, roles);
			}

			var calcType = new CalcType
			{
				Value = "DTC_Mapping",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
			};

			// When the lock is held, LockInfo is left empty; otherwise it carries GetLockInfo's
			// description of the existing lock.
			var lockData = new Data.Lock
			{
				UserName = string.Format("{0} {1}", lockedBy.FirstName, lockedBy.LastName),
				LockInfo = locked 
					? string.Empty
					: await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, dbLock),
				LockExpiry = LockLogic.GetLockExpiry(dbLock)
			};

			// Initialise the data
			var lockInfoData = InitHelper.CopyFrom(lockData, dbLock);
			
			var currentCalculation = InitHelper.CopyFrom(
				new CurrentCalculation
				{
					StateName = state.StateName,
					Editable = editable
				},
				calcHeader);
			var taxPeriodData = InitHelper.CopyFrom(new Data.TaxPeriod(), taxPeriod);
			var taxYearData = InitHelper.CopyFrom(new Data.TaxYear(), taxYear);
			var companyData = InitHelper.CopyFrom(new Data.Company(), company);

			var dtSort = new SortedDictionary<string, DTCItem>();

			foreach (var dtItem in dtItemsToMap)
			{
				var calcItem = calcItems.FilterItem(dtItem.CalculationItemID);
				// The zero-padded key makes the dictionary order by group and then by sequence;
				// for example, group 3 with sequence 12 gives "030012", which sorts before group 3
				// with sequence 105 ("030105").
				var key = string.Format("{0:D2}{1:D4}", dtItem.CalculationGroupID, calcItem.Sequence);

				// Assigning through the indexer means that when two DT items produce the same key,
				// only the last one is kept.
				dtSort[key] = dtItem;
			}

			// Matched CTC items are removed from this copy rather than from ctcItems.
			var ctcItemsToRemove = new List<CTCItem>(ctcItems);


			#region DT Records
			var dtil = new XmlList("dtil");

			foreach (var dtItem in dtSort)
			{
				var dtValue = dtItem.Value;

				var dtil_dtil = new DTCInfo
				{
					ID = dtValue.DTCItemID,
					Name = DatabaseSelector.SelectCalculationItem(db, dtValue.CalculationItemID.Value).DisplayText
				};

				// mil
				var mil = new XmlList("mil");
				// A mapping whose CTC item is no longer in the working list adds nothing, so each
				// CTC item appears under at most one DT item.
				var mappingItemsToSelect = dtMappings.FilterByDTCItem(dtValue.DTCItemID);
				if (mappingItemsToSelect.Count > 0)
				{
					foreach (var dtcMapping in mappingItemsToSelect)
					{
						foreach (var cit in ctcItemsToRemove)
						{
							if (cit.CTCItemID == dtcMapping.CTCItemID)
							{
								// The break below is required, because continuing to enumerate a
								// List after Remove makes the foreach throw
								// InvalidOperationException.
								ctcItemsToRemove.Remove(cit);

								// The name is the item's display text, or the group's when there
								// is no item, followed by the income category in brackets when one
								// is set, as in "Name [Category]".
								var ctcItemName = string.Empty;
								if (cit.CalculationItemID != null)
								{
									ctcItemName = DatabaseSelector.SelectCalculationItem(db, cit.CalculationItemID.Value).DisplayText;
								}
								else
								{
									ctcItemName = DatabaseSelector.SelectCalculationGroup(db, cit.CalculationGroupID).DisplayText;
								}

								if (cit.CompanyIncomeCategoryID != null)
								{
									var cic = DatabaseSelector.SelectCompanyIncomeCategory(db, cit.CompanyIncomeCategoryID.Value).CategoryDescription;
									ctcItemName = ctcItemName + " [" + cic + "]";
								}

								var mapRecord = new MapInfo
								{
									ID = dtcMapping.DTCMappingID,
									Name = ctcItemName
								};
								mil.Add(mapRecord);
								break;
							}
						}
					}
				}
					
				// The mil child is added even when no mapping matched, giving an empty list.
				dtil_dtil.Children.Add(mil);
				dtil.Add(dtil_dtil);

			}
			#endregion
			#region CT Records
			var ctil = new XmlList("ctil");

			foreach (var cit in ctcItemsToRemove)
			{
				var ctcItemName = string.Empty;
				if (cit.CalculationItemID != null)
				{
					ctcItemName = DatabaseSelector.SelectCalculationItem(db, cit.CalculationItemID.Value).DisplayText;
				}
				else
				{
					ctcItemName = DatabaseSelector.SelectCalculationGroup(db, cit.CalculationGroupID).DisplayText;
				}

				if (cit.CompanyIncomeCategoryID != null)
				{
					var cic = DatabaseSelector.SelectCompanyIncomeCategory(db, cit.CompanyIncomeCategoryID.Value).CategoryDescription;
					ctcItemName = ctcItemName + " [" + cic + "]";
				}

				// Unmapped entries use the CTCItemID as their ID, while mapped entries under a DT
				// item use the DTCMappingID.
				var mapRecord = new MapInfo
				{
					ID = cit.CTCItemID,
					Name = ctcItemName
				};
				ctil.Add(mapRecord);
				
			}
			#endregion

			var columns = new ColumnList();
			var rows = new RowList();


			var printData = new PrintData();
			var styles = new RenveFenStyleList();



			// The order of the children here sets the order of the sections in the detail list,
			// with ctil placed before dtil.
			var detailXML = new XmlList("d");
			detailXML.Add(calcType);
			detailXML.Add(lockInfoData);
			detailXML.Add(currentCalculation);
			detailXML.Add(taxPeriodData);
			detailXML.Add(taxYearData);
			detailXML.Add(companyData);
			detailXML.Add(ctil);
			detailXML.Add(dtil);

			// The grid is built with empty columns, rows, print data and styles; all of the
			// mapping content travels in detailXML.
			var grid = new Grid
			{
				PrintData = printData,
				Styles = styles,
				Columns = columns,
				Rows = rows
			};

			var dComp = new GridResult(detailXML, grid);
			return dComp;
		}

		#endregion
	}
}
