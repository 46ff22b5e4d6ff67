/*
 * Handles forced reloads, decides whether this DTC window reacts to broadcast refresh events, adds
 * extra XML-parsed objects to update, row and cell local data, and supplies print and export
 * choices and file names. Refresh events carry string dictionaries, and keys such as TaxPeriodID
 * are compared as strings with CurrentTaxPeriodID to decide whether DoRefresh runs or a cell is
 * selected. Before any refresh, CanShow runs the missing exchange rate check, and the window
 * closes itself if that dialog is cancelled. Export file names are built from ThisCompany,
 * ThisCalculationType and ThisTaxPeriod.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Xml;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Events;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class DTCControl : MappableControl
	{
		/// <summary>
		/// Runs three steps in sequence: lists and grid are reloaded with forceRefresh set, then
		/// DoRefresh runs.
		/// </summary>
		public void ForceRecalculateAndRefresh()
		{
			LoadLists(forceRefresh: true);
			PopulateGrid(forceRefresh: true);
			DoRefresh();
		}

		/// <summary>
		/// Only widens the base match: the result becomes true when RequestedWindowType is "DTC"
		/// and TaxPeriodID equals CurrentTaxPeriodID's text (for example "42" for period 42). On an
		/// exception the error is reported at medium severity and the base result is still
		/// returned.
		/// </summary>
		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
			bool result = base.CanBringToFront(matchList);
			try
			{
				if (!result && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "DTC" && matchList.ContainsKey("TaxPeriodID") && matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
				{
					result = true;
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
			return result;
		}

		/// <summary>
		/// Several triggers can set tryUpdate, and selectCell is decided separately, so one event
		/// can both refresh and select a cell.
		/// </summary>
		protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
		{
			try
			{
				base.RefreshForm(sender, e);
				bool tryUpdate = false;
				bool selectCell = false;
				if (e.Objects != null)
				{
					if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
					{
						tryUpdate = true;
					}
					if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
					{
						tryUpdate = true;
					}
					if (e.Objects.ContainsKey("DTC-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
					{
						selectCell = true;
					}
					// A Window value outside the five listed names ends handling at once,
					// discarding any flags already set above.
					string window = string.Empty;
					if (e.Objects.ContainsKey("Window"))
					{
						window = e.Objects["Window"];
						if (window != "CTC" && window != "DTCMapping" && window != "DTCJournalEditor" && window != "AccReviewComments" && window != "ExchangeRateManager")
						{
							return;
						}
						if (window == "ExchangeRateManager")
						{
							// int.Parse throws if either currency key is missing or not numeric,
							// which the catch below reports. A match in either direction between
							// the local and functional currency counts.
							int originCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
							int destinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);
							if ((originCurrencyID == ThisLC.ID && destinationCurrencyID == ThisFC.ID) || (originCurrencyID == ThisFC.ID && destinationCurrencyID == ThisLC.ID))
							{
								tryUpdate = true;
							}
						}
						else if (window == "AccReviewComments")
						{
							string calcType = e.Objects["CalculationType"];
							string calcID = e.Objects["CalculationID"];
							if (calcType == "DTC" && calcID == CurrentTaxPeriodID.ToString())
							{
								tryUpdate = true;
							}
						}
						else if (e.Objects.ContainsKey("TaxPeriodID"))
						{
							// The window variable is reused to hold the tax period ID text.
							window = e.Objects["TaxPeriodID"];
							if (window == CurrentTaxPeriodID.ToString())
							{
								tryUpdate = true;
							}
						}
					}
				}
				if (tryUpdate)
				{
					// If the missing exchange rate dialog is cancelled, the window closes by
					// ScreenId and the return also skips any pending cell selection.
					if (!CanShow(this))
					{
						Program.MainTCForm.CloseWindowByID(ScreenId);
						return;
					}
					DoRefresh();
				}
				if (selectCell)
				{
					// ItemID and Qualifier are read without key checks, so a DTC-NAVIGATE event
					// missing either ends in the catch.
					long itemID = Convert.ToInt64(e.Objects["ItemID"]);
					string qualifier = e.Objects["Qualifier"];
					SelectCell(itemID, qualifier);
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Extends the base dictionary with calculation options and both currencies under fixed
		/// keys; null data returns the base dictionary unchanged.
		/// </summary>
		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			Dictionary<string, object> dictionary = base.ProcessUpdateLocalData(data);
			if (data == null)
			{
				return dictionary;
			}
			dictionary["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<DTCCalcOptions>(data);
			dictionary["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
			dictionary["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
			return dictionary;
		}

		protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
		{
			Dictionary<string, object> dictionary = base.ProcessRowLocalData(rowIndex, data);
			if (data == null)
			{
				return dictionary;
			}
			// The same row XML is parsed into seven objects, each stored under its own key.
			dictionary["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
			dictionary["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);
			dictionary["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
			dictionary["DTFCAInfo"] = XmlHelpers.ParseAndCreateFromXML<DTFCAInfo>(data);
			dictionary["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
			dictionary["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
			dictionary["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
			return dictionary;
		}

		protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
		{
			Dictionary<string, object> dictionary = base.ProcessCellLocalData(rowIndex, columnIndex, data);
			if (data == null)
			{
				return dictionary;
			}
			dictionary["DTFCAInfo"] = XmlHelpers.ParseAndCreateFromXML<DTFCAInfo>(data);
			return dictionary;
		}

		/// <summary>
		/// Only CORPORATION_DTC is mapped, carrying _showFC as text.
		/// </summary>
		protected override object GetPrintExportOptions()
		{
			return new Dictionary<CalculationSelection, string>
			{
				{
					CalculationSelection.CORPORATION_DTC,
					_showFC.ToString()
				}
			};
		}

		protected override CalculationSelection GetSelectPrintCalculations()
		{
			AccCalculationSelector accCalculationSelector = new AccCalculationSelector
			{
				AllowCBC = ThisCalcOptions.CBCAvailable,
				AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
			};
			// Any result other than OK yields NONE.
			if (accCalculationSelector.ShowDialog(this) != DialogResult.OK)
			{
				return CalculationSelection.NONE;
			}
			return accCalculationSelector.SelectedCalculations;
		}

		protected override CalculationSelection GetSelectExportCalculations()
		{
			// Unlike printing, export always offers royalty and workbook, while CBC still follows
			// the calculation options.
			AccCalculationSelector accCalculationSelector = new AccCalculationSelector
			{
				AllowRoyalty = true,
				AllowWorkbook = true,
				AllowCBC = ThisCalcOptions.CBCAvailable
			};
			if (accCalculationSelector.ShowDialog(this) != DialogResult.OK)
			{
				return CalculationSelection.NONE;
			}
			return accCalculationSelector.SelectedCalculations;
		}

		protected override string GetIndividualExportFileName()
		{
			// Underscores in the calculation type become spaces, so a type value "A_B" gives
			// "Company - A B - Period.xlsx".
			return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
		}

		protected override string GetWorkbookExportFileName()
		{
			return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
		}

		protected override string GetCombinedExportFileName()
		{
			return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
		}

		/// <summary>
		/// Returns false only when the missing exchange rate dialog reports Cancel; any other
		/// result, including the dialog not being shown, allows display.
		/// </summary>
		public bool CanShow(IWin32Window parent)
		{
			MissingExchangeRates missingExchangeRates = new MissingExchangeRates
			{
				CurrentCalculationType = ERCalculationSelection.CORPORATION,
				CurrentCalculationID = CurrentTaxPeriodID,
				CurrentCompanyID = CurrentCompanyID
			};
			if (missingExchangeRates.MaybeShow(parent) == DialogResult.Cancel)
			{
				return false;
			}
			return true;
		}
	}
}
