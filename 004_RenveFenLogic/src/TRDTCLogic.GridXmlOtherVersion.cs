using DevExpress.XtraEditors;
using DevExpress.Spreadsheet;
using MoreLinq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
#if OTHER_VERSION // declared in TRDTCLogic.AddItemsAndMapping.cs
		static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRDTCLogic));
#endif

		/// <summary>
		/// Adds a status-change deferred-tax item for the year using the given opening CA, TB and
		/// rate, then returns the deferred-tax control XML for all items in the year. Each call
		/// adds another item.
		/// </summary>
		public static async Task<string> GetStatusChangeXML(IRenveFenDbContext db, int trYearID, long itemID, decimal openingCA, decimal openingTB, decimal rate, LockInfo lockInfo, string[] roles)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				sw.Checkpoint("database operations");
				var thisCompany = await DatabaseSelector.GetCompany(db, 0);

				var iyi = await db.ITaxYearInformation.FirstOrDefaultAsync(x => x.ITaxYearInformationID == thisCompany.ITaxYearInformationID);

				var cic = await db.CompanyIncomeCategory.Where(x => x.ITaxYearInformationID == iyi.ITaxYearInformationID && x.HasMiningIncome == true).ToListAsync();

				// When the company has no mining income category, nothing is created and an empty
				// string is returned.
				if (cic.Count > 0)
				{
					// The status-change item is attached to the mining income category with the
					// highest MiningIncomeSequence.
					var lastMiningCIC = cic.OrderBy(x => x.MiningIncomeSequence).Last();

					// Only the current opening and closing values are set; every Original* and
					// foreign-currency field starts at zero. Closing equals opening, because a
					// status change records a single position with no movement.
					var newItem = new TRDTCItem
					{
						TRYearID = trYearID,
						IsStatusChange = true,
						ItemID = lastMiningCIC.CompanyIncomeCategoryID,
						OpeningCA = openingCA,
						OriginalOpeningCA = 0,
						OpeningTB = openingTB,
						OriginalOpeningTB = 0,
						OpeningRate = rate,
						OriginalOpeningRate = 0,
						FCOpeningCA = 0,
						OriginalFCOpeningCA = 0,
						FCOpeningTB = 0,
						OriginalFCOpeningTB = 0,
						ClosingCA = openingCA,
						OriginalClosingCA = 0,
						ClosingTB = openingTB,
						OriginalClosingTB = 0,
						ClosingRate = rate,
						OriginalClosingRate = 0,
						FCClosingCA = 0,
						OriginalFCClosingCA = 0,
						FCClosingTB = 0,
						OriginalFCClosingTB = 0,
						DefaultJournal = "",
						CreatedByUserID = lockInfo.UserID,
						DateCreated = DateTime.Now,
						ModifiedByUserID = lockInfo.UserID,
						DateModified = DateTime.Now
					};
					db.TRDTCItem.Add(newItem);
					// The new item is saved before reloading, so the query below returns it
					// together with the year's existing items and it appears in the generated XML.
					await db.SaveChangesAsync();

					var items = await db.TRDTCItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.TRDTCItemID).ToListAsync();
					var itemIds = items.Select(x => x.TRDTCItemID).ToList();
					var historyItems = await db.TRDTCHistory.Where(x => itemIds.Contains(x.TRDTCItemID)).ToListAsync();

					// Passing a null second argument and false fills journal values on the loaded
					// items in memory. Nothing is saved after this call.
					PopulateTRJournalItemValues(db, null, items, false);

					sw.Checkpoint("XML generation");
					// The first argument is passed as true here, whereas GetDTXML passes the
					// caller's showFC.
					return GetDeferredTaxControlXML(true, items, historyItems, lockInfo.UserID);
				}
				else
				{
					return "";
				}
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch (Exception ex)
			{
				// The exception is logged and then rethrown unchanged, so callers still see the
				// failure.
				ExceptionLogic.LogException(ex);
				throw;
			}
		}

#if OTHER_VERSION // the copy built is TRDTCLogic.CreateDTCMappingXML.cs
		/// <summary>
		/// Builds the mapping grid for the year: fixed Line No, Name and AC? columns, then columns
		/// for each calculation item taken in Sequence order.
		/// </summary>
		internal static async Task<GridResult> CreateDTCMappingXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, string[] roles)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				sw.Checkpoint("grid data combination");
				var currentThisTRYear = await db.TRYear.FirstOrDefaultAsync(x => x.TRYearID == trYearID);
				var listTabs = await CalculationLogic.GetCalculationItemForCalculationGroup(db, currentThisTRYear.CalculationGroupID, currentThisTRYear, true, false, roles);

				var itemIds = listTabs.Select(x => x.CalculationItemID).ToList();
				var cis = await db.CalculationItem.Where(x => itemIds.Contains(x.CalculationItemID)).ToListAsync();

				var linkedItemIds = cis.Where(x => x.LinkedCalculationItemID != null).Select(x => x.LinkedCalculationItemID.Value).ToList();
				var linkedCalculationItems = await db.CalculationItem.Where(x => linkedItemIds.Contains(x.CalculationItemID)).ToListAsync();

				// Only groups of linked items that are themselves linked onward are loaded. The
				// header lookup at the adjusting-entry columns relies on finding the group there.
				var linkedCgIds = linkedCalculationItems.Where(x => x.LinkedCalculationItemID != null).Select(x => x.CalculationGroupID).Distinct().ToList();
				var linkedCalcGroups = await db.CalculationGroup.Where(x => linkedCgIds.Contains(x.CalculationGroupID)).ToListAsync();

				// CalculationItemID.Value inside the query is translated to SQL, so rows with a
				// null CalculationItemID simply do not match.
				var dtClms = await db.TRDTCItem.Where(x => itemIds.Contains(x.CalculationItemID.Value)).ToListAsync();

				var dtcItemIds = dtClms.Select(x => x.TRDTCItemID).ToList();
				var dtcItems = await db.TRDTCMapping.Where(x => dtcItemIds.Contains(x.TRDTCItemID) && x.TRYearID == trYearID).ToListAsync();

				sw.Checkpoint("grid data preparation");
				GridResult result = new GridResult();
				DataGridColumn line = new DataGridColumn { DataPropertyName = "lineNumber", Header = "Line No", IsReadOnly = true };
				result.Columns.Add(line);
				DataGridColumn prop = new DataGridColumn { DataPropertyName = "name", Header = "Name", IsReadOnly = false, Width = 450 };
				result.Columns.Add(prop);
				DataGridColumn ac = new DataGridColumn { DataPropertyName = "ac", Header = "AC?", IsReadOnly = false };
				result.Columns.Add(ac);

				foreach (var item in listTabs.OrderBy(x => x.Sequence).ToList())
				{
					// An item gets a single TAX (after FE) column when its linked item is not
					// among the loaded linked items (this includes items with no link) and its
					// group has closing CAs. Otherwise it gets a merged column followed by one
					// column per linked item flagged for adjusting entries.
					if (linkedCalculationItems.Any(x => x.CalculationItemID == item.LinkedCalculationItemID) == false && CalculationLogic.GetDoesCalculationGroupHaveClosingCAs(item.CalculationGroupID, roles, false) == true)
					{
						// Columns that belong to a calculation group other than this year's are
						// read-only and narrower: 180 wide instead of 250.
						DataGridColumn dc = new DataGridColumn { DataPropertyName = "clm_" + item.CalculationItemID.ToString(), Header = item.DisplayText + " - TAX (after FE)", IsReadOnly = item.CalculationGroupID != currentThisTRYear.CalculationGroupID, Width = (item.CalculationGroupID != currentThisTRYear.CalculationGroupID) ? 180 : 250 }; // NEW COLUMN
						result.Columns.Add(dc);
					}
					else
					{
						if (CalculationLogic.GetDoesCalculationGroupHaveClosingCAs(item.CalculationGroupID, roles, false) == true)
						{
							List<CalculationItem> linkedCalculationItemsFiltered = linkedCalculationItems.Where(x => x.LinkedCalculationItemID == item.LinkedCalculationItemID).OrderBy(x => x.Sequence).ToList();
							// The merged column is widened to 600 when any linked item contributes
							// adjusting-entry columns, and is 350 otherwise.
							DataGridColumn lc = new DataGridColumn { DataPropertyName = "clm_" + item.CalculationItemID.ToString(), Header = item.DisplayText, IsReadOnly = false, Width = (linkedCalculationItemsFiltered.Any(x => x.AdjustingEntriesDTCYN == true) == true) ? 600 : 350 }; // MERGED COLUMN
							result.Columns.Add(lc);

							// Only linked items flagged AdjustingEntriesDTCYN get their own
							// clm_adj column. A null flag counts as not flagged.
							linkedCalculationItemsFiltered.RemoveAll(x => x.AdjustingEntriesDTCYN.GetValueOrDefault() == false);
							if (linkedCalculationItemsFiltered.Count > 0)
							{
								linkedCalculationItemsFiltered.ForEach(x =>
								{
									var linkedCalculationGroup = linkedCalcGroups.FirstOrDefault(lcg => lcg.CalculationGroupID == x.CalculationGroupID);
									DataGridColumn dc = new DataGridColumn { DataPropertyName = "clm_adj" + x.CalculationItemID.ToString(), Header = x.DisplayText + " (A/E: " + linkedCalculationGroup.DisplayText + ")", IsReadOnly = x.CalculationGroupID != currentThisTRYear.CalculationGroupID, Width = (x.CalculationGroupID != currentThisTRYear.CalculationGroupID) ? 180 : 250 }; // NEW COLUMN
									result.Columns.Add(dc);
								});
							}
						}
					}

					// Items that have a linked calculation item take case 2: they add only the
					// utilisation columns and no line, name or AC? row. Unlinked items take case
					// 1.
					switch (item.LinkedCalculationItemID != null ? 2 : (1))
					{
						case 1:
							{
								if (CalculationLogic.GetDoesCalculationGroupHaveClosingCAs(item.CalculationGroupID, roles, false) == true)
								{
									// The row is read-only when the item belongs to another
									// calculation group, or when its text names the buildings DTLA
									// correction.
									DataGridCell cell = new DataGridCell { Value = $"{item.DisplayText} - TAX (after FE)", forTemplate = false, isCalcItem = true, isReadOnly = item.CalculationGroupID != currentThisTRYear.CalculationGroupID || item.DisplayText.Contains("(-) Correction Of DTLA On Buildings"), Hyperlink = item, backColor = Color.LightGoldenrodYellow };
									line.Value.Add(cell);
									prop.Value.Add(new DataGridCell { Value = $"CALC_ITEM_{item.CalculationItemID}", forTemplate = false, isCalcItem = true, clickable = true, isReadOnly = true, isHeader = true, Hyperlink = item, backColor = Color.PapayaWhip });
									// The derivedFrom index and the number at the front of Value
									// both point back to the row just added to line and prop. The
									// AC? cell must therefore be added after those two cells, or
									// the indexes shift by one. For example, with three rows
									// already present, both indexes are 3.
									ac.Value.Add(new DataGridCell { derivedFrom = line.Value.Count - 1, Value = string.Format("{0}Chg{1}", prop.Value.Count - 1, "VersusOriginal={0}"), forTemplate = false, isCalcItem = false, isReadOnly = true, isHeader = false });

									result.Columns.AddRange(GetDTCUtilisationsColumns(currentThisTRYear.CalculationGroupID, currentThisTRYear.TRYearID, roles, (line.Value.Count - 1), item.DisplayText, item, "", linkedCalculationItems, dtcItems, true, linkedCalcGroups));
								}
								else
								{
									DataGridCell cell = new DataGridCell { Value = $"{item.DisplayText} - TAX (after FE)", forTemplate = false, isCalcItem = true, isReadOnly = item.CalculationGroupID != currentThisTRYear.CalculationGroupID || item.DisplayText.Contains("(-) Correction Of DTLA On Buildings"), Hyperlink = item, backColor = Color.LightGoldenrodYellow };
									line.Value.Add(cell);
									prop.Value.Add(new DataGridCell { Value = $"{item.DisplayText} AND ADJUSTING ENTRIES", forTemplate = false, isCalcItem = true, clickable = true, isReadOnly = true, isHeader = true, Hyperlink = item, backColor = Color.PapayaWhip });
									// The doubled braces come out as a literal {0} and {1}, so
									// this cell carries two placeholders for later formatting. The
									// cell in the other branch carries only one, {0}.
									ac.Value.Add(new DataGridCell { derivedFrom = line.Value.Count - 1, Value = $"{prop.Value.Count - 1}Chg{{0}}____VersusOriginal={{1}}", forTemplate = false, isCalcItem = false, isReadOnly = true, isHeader = false });
								}
							}
							break;
						case 2:
							{
								result.Columns.AddRange(GetDTCUtilisationsColumns(currentThisTRYear.CalculationGroupID, currentThisTRYear.TRYearID, roles, (line.Value.Count - 1), item.DisplayText, item, "", linkedCalculationItems, dtcItems, true, linkedCalcGroups));
							}
							break;
					}
				}
				sw.Checkpoint("GridResult return");
				return result;
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch (Exception ex)
			{
				ExceptionLogic.LogException(ex);
				throw;
			}
		}
#endif

		/// <summary>
		/// Loads the same data as CreateDTCMappingXML but returns the mapping as XML through the
		/// overload that takes the loaded lists.
		/// </summary>
		public static async Task<string> GetDTCMappingXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, string[] roles)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				sw.Checkpoint("database operations");
				var currentThisTRYear = await db.TRYear.FirstOrDefaultAsync(x => x.TRYearID == trYearID);
				var listTabs = await CalculationLogic.GetCalculationItemForCalculationGroup(db, currentThisTRYear.CalculationGroupID, currentThisTRYear, true, false, roles);

				var itemIds = listTabs.Select(x => x.CalculationItemID).ToList();
				var cis = await db.CalculationItem.Where(x => itemIds.Contains(x.CalculationItemID)).ToListAsync();

				var linkedItemIds = cis.Where(x => x.LinkedCalculationItemID != null).Select(x => x.LinkedCalculationItemID.Value).ToList(); 
				var linkedCalculationItems = await db.CalculationItem.Where(x => linkedItemIds.Contains(x.CalculationItemID)).ToListAsync();

				var linkedCgIds = linkedCalculationItems.Where(x => x.LinkedCalculationItemID != null).Select(x => x.CalculationGroupID).Distinct().ToList(); 
				var linkedCalcGroups = await db.CalculationGroup.Where(x => linkedCgIds.Contains(x.CalculationGroupID)).ToListAsync();

				var dtClms = await db.TRDTCItem.Where(x => itemIds.Contains(x.CalculationItemID.Value)).ToListAsync();

				var dtcItemIds = dtClms.Select(x => x.TRDTCItemID).ToList();
				var dtcItems = await db.TRDTCMapping.Where(x => dtcItemIds.Contains(x.TRDTCItemID) && x.TRYearID == trYearID).ToListAsync();

				sw.Checkpoint("XML generation");
				return GetDTCMappingXML(currentThisTRYear.CalculationGroupID, currentThisTRYear.TRYearID, roles, listTabs, linkedCalculationItems, dtClms, dtcItems, linkedCalcGroups);
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch (Exception ex)
			{
				ExceptionLogic.LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Builds the deferred-tax control grid. showFC switches between local Closing columns and
		/// FC Closing columns. Returns null when there is no mining income category, whereas the
		/// XML methods return an empty string.
		/// </summary>
		internal static async Task<GridResult> CreateDTXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, string[] roles)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				sw.Checkpoint("this company & iyi lookups");
				var thisCompany = await DatabaseSelector.GetCompany(db, 0);

				var iyi = await db.ITaxYearInformation.FirstOrDefaultAsync(x => x.ITaxYearInformationID == thisCompany.ITaxYearInformationID);

				var cic = await db.CompanyIncomeCategory.Where(x => x.ITaxYearInformationID == iyi.ITaxYearInformationID && x.HasMiningIncome == true).ToListAsync();

				if (cic.Count > 0)
				{
					sw.Checkpoint("TRDTC items & history queries");
					var lastMiningCIC = cic.OrderBy(x => x.MiningIncomeSequence).Last();
					var items = await db.TRDTCItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.TRDTCItemID).ToListAsync();
					var itemIds = items.Select(x => x.TRDTCItemID).ToList();
					var historyItems = await db.TRDTCHistory.Where(x => itemIds.Contains(x.TRDTCItemID)).ToListAsync();

					sw.Checkpoint("populate TRJournalItem values");
					PopulateTRJournalItemValues(db, null, items, false);

					sw.Checkpoint("GridResult data preparation");
					GridResult result = new GridResult();
					DataGridColumn line = new DataGridColumn { DataPropertyName = "lineNumber", Header = "Line No", IsReadOnly = true };
					result.Columns.Add(line);
					// The name column is narrower when foreign-currency columns are shown.
					DataGridColumn prop = new DataGridColumn { DataPropertyName = "name", Header = "Name", IsReadOnly = true, Width = showFC ? 350 : 450 };
					result.Columns.Add(prop);

					var fields = new List<string>();

					if (showFC == false)
					{
						fields = GetGridXMLForDeferredTaxControl(1, result, showFC, null, "Closing", "", line, prop, lastMiningCIC, items, historyItems, lockInfo.UserID, lastMiningCIC.OpeningExchangeRate.ToString("N6"), "Closing CA", "Closing TB", "Opening CA", "Opening TB");
						fields.ForEach(x =>
						{
							// Columns named with a nullCA_ or nullTB_ prefix are placeholders with
							// no backing value, so they are read-only. Every other returned field
							// can be edited.
							DataGridColumn dc = new DataGridColumn { DataPropertyName = x, Header = x, IsReadOnly = x.StartsWith("nullCA_") || x.StartsWith("nullTB_") };
							result.Columns.Add(dc);
							// Reassigning fields inside its own ForEach does not change the list
							// being iterated, because ForEach runs over the original list. Every
							// name returned by GetGridXMLForDeferredTaxControl still becomes a
							// column, and fields ends up holding only the names that start with
							// CALC_ITEM_ (case-insensitive), with nulls dropped.
							fields = fields.Where(xx => xx != null && xx.ToUpperInvariant().StartsWith("CALC_ITEM_")).ToList();
						});
					}
					else
					{
						// In FC mode there is no TB header and no opening headers, so only FC
						// Closing CA is labelled.
						fields = GetGridXMLForDeferredTaxControl(1, result, showFC, null, "FCClosing", "", line, prop, lastMiningCIC, items, historyItems, lockInfo.UserID, lastMiningCIC.OpeningExchangeRate.ToString("N6"), "FC Closing CA", null);
						fields.ForEach(x =>
						{
							DataGridColumn dc = new DataGridColumn { DataPropertyName = x, Header = x, IsReadOnly = x.StartsWith("nullCA_") || x.StartsWith("nullTB_") };
							result.Columns.Add(dc);
							fields = fields.Where(xx => xx != null && xx.ToUpperInvariant().StartsWith("CALC_ITEM_")).ToList();
						});
					}

					sw.Checkpoint("GridResult return");
					return result;
				}
				else
				{
					return null;
				}
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch (Exception ex)
			{
				ExceptionLogic.LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Same data path as CreateDTXML, but returns XML through GetDeferredTaxControlXML.
		/// </summary>
		public static async Task<string> GetDTXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, string[] roles)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				sw.Checkpoint("database operations");
				var thisCompany = await DatabaseSelector.GetCompany(db, 0);

				var iyi = await db.ITaxYearInformation.FirstOrDefaultAsync(x => x.ITaxYearInformationID == thisCompany.ITaxYearInformationID);

				var cic = await db.CompanyIncomeCategory.Where(x => x.ITaxYearInformationID == iyi.ITaxYearInformationID && x.HasMiningIncome == true).ToListAsync();

				if (cic.Count > 0)
				{
					var lastMiningCIC = cic.OrderBy(x => x.MiningIncomeSequence).Last();

					var items = await db.TRDTCItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.TRDTCItemID).ToListAsync();
					var itemIds = items.Select(x => x.TRDTCItemID).ToList();
					var historyItems = await db.TRDTCHistory.Where(x => itemIds.Contains(x.TRDTCItemID)).ToListAsync();

					PopulateTRJournalItemValues(db, null, items, false);

					sw.Checkpoint("XML generation");
					return GetDeferredTaxControlXML(showFC, items, historyItems, lockInfo.UserID);
				}
				else
				{
					return "";
				}
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch (Exception ex)
			{
				ExceptionLogic.LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns the XML that links return line items to calculation totals, using the year's
		/// line items, its TRYear rows and its DTC mappings.
		/// </summary>
		public static async Task<string> GetLinkXML(IRenveFenDbContext db, int trYearID, int calculationGroupID)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				sw.Checkpoint("query lists (lineItem, taxComputation, DTL)");
				var lineItem = await db.IBTItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.Sequence).ToListAsync();
				var taxComputation = await db.TRYear.Where(x => x.TRYearID == trYearID).OrderBy(x => x.Sequence).ToListAsync();
				var dtl = await db.TRDTCMapping.Where(x => x.TRYearID == trYearID).OrderBy(x => x.TRDTCMappingID).ToListAsync();
				sw.Checkpoint("UDQ: Timing Difference Tb");
				// The list is requested with the fixed identifier 999 for the given TRYear rows.
				var UTQList = await CalculationLogic.GetList(db, 999, taxComputation);
				sw.Checkpoint("UDQ: Timing Difference Tb return");
				// A null list or a null result is logged as zero entries.
				sw.Checkpoint($"XML generation with {UTQList?.Result?.Count ?? 0} UTQ entries");
				return GetLinkXML(calculationGroupID, lineItem, taxComputation, dtl, UTQList);
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch (Exception ex)
			{
				ExceptionLogic.LogException(ex);
				throw;
			}
		}
	}
}
