/*
 * Decides whether this open calculation window answers a window request, and reacts to broadcast
 * refresh messages by reloading or selecting a cell. It also adds calculation-specific objects
 * parsed from XML to the grid's local data at the update, column, row and cell level, and supplies
 * the print and export choices and file names. RefreshForm first collects flags from the message
 * keys, then refreshes at most once. A refresh first goes through CanShow, and cancelling its
 * exchange-rate dialog closes the window instead. Cell selection runs only after the refresh step,
 * and only if the window was not closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Events;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class ITLControl : MappableControl
	{
		#region methods
		//Interface methods
		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
			// The base match wins. The ITL-specific check runs only when the base class did not
			// already accept the request.
			bool ret = base.CanBringToFront(matchList);

			try
			{
				if (ret == false && matchList != null)
				{
					if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "ITL")
					{
						if (matchList.ContainsKey("TaxPeriodID"))
						{
							// Only TaxPeriodID is checked for presence. A missing CompanyID or a
							// non-numeric value throws, the catch reports it, and ret stays false.
							// Example: CompanyID "5" and TaxPeriodID "12" match only a window on
							// company 5, period 12.
							int compID = int.Parse(matchList["CompanyID"]);
							int tpID = int.Parse(matchList["TaxPeriodID"]);
							if (CurrentCompanyID == compID && CurrentTaxPeriodID == tpID)
							{
								ret = true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}

			return ret;
		}

		//Events
		protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
		{
			base.RefreshForm(sender, e);

			try
			{
				// Several message keys can each set these flags in one call, but the refresh and
				// the select below each run at most once.
				bool doRefresh = false;
				bool doSelect = false;

				if (e.Objects != null)
				{
					if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
					{
						doRefresh = true;
					}
					if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED"))
					{
						if (e.Objects.ContainsKey("TaxPeriodID"))
						{
							string tpidItem = e.Objects["TaxPeriodID"];
							// The IDs are compared as strings, so "012" does not match period 12.
							if (tpidItem == CurrentTaxPeriodID.ToString())
							{
								doRefresh = true;
							}
						}
					}
					if (e.Objects.ContainsKey("ITL-NAVIGATE"))
					{
						if (e.Objects.ContainsKey("TaxPeriodID"))
						{
							string tpidItem = e.Objects["TaxPeriodID"];
							if (tpidItem == CurrentTaxPeriodID.ToString())
							{
								doSelect = true;
							}
						}
					}

					#region Save the unmatched
					// Messages sent from other windows are identified by the Window key, and only
					// the three window types named here can trigger a refresh.
					string windowType = string.Empty;

					if (e.Objects.ContainsKey("Window"))
					{
						windowType = e.Objects["Window"];
						if (windowType == "CTC" || windowType == "AccReviewComments" || windowType == "ExchangeRateManager")
						{
							if (windowType == "ExchangeRateManager")
							{
								int originCurr = int.Parse(e.Objects["OriginCurrencyID"]);
								int destCurr = int.Parse(e.Objects["DestinationCurrencyID"]);
								// The rate pair matches in either direction between this
								// calculation's local and functional currencies.
								if ((originCurr == ThisLC.ID && destCurr == ThisFC.ID) || (originCurr == ThisFC.ID && destCurr == ThisLC.ID))
								{
									doRefresh = true;
								}
							}
							else if (windowType == "AccReviewComments")
							{
								string arCalcType = e.Objects["CalculationType"];
								string arCalcID = e.Objects["CalculationID"];
								if (arCalcType == "ITL" && arCalcID == CurrentTaxPeriodID.ToString())
								{
									doRefresh = true;
								}
							}
							else if (e.Objects.ContainsKey("TaxPeriodID"))
							{
								// For CTC messages, windowType is reused to hold the sender's tax
								// period ID.
								windowType = e.Objects["TaxPeriodID"];
								if (windowType == CurrentTaxPeriodID.ToString())
								{
									doRefresh = true;
								}
							}
						}
					}
					#endregion
				}

				#region Do Update
				if (doRefresh == true)
				{
					// CanShow may show a missing-exchange-rate dialog. A cancel closes this window
					// and returns early, which also skips any pending cell selection.
					if (CanShow(this) == false)
					{
						Program.MainTCForm.CloseWindowByID(ScreenId);
						return;
					}

					DoRefresh();
				}
				#endregion

				#region Do Select
				if (doSelect == true)
				{
					// An ITL-NAVIGATE message that matched the period must also carry ItemID, or
					// the lookup throws and the catch reports it.
					long cellItemID = System.Convert.ToInt64(e.Objects["ItemID"]);
					SelectCell(cellItemID);
				}
				#endregion
				
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			Dictionary<string, object> ret = base.ProcessUpdateLocalData(data);

			if (data != null)
			{
				// Each parser reads the same navigator, and its result is stored under a fixed
				// key. A key the base dictionary already holds is overwritten.
				ret["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
				ret["LastAcceptedYear"] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data);
				ret["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
				ret["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
			}

			return ret;
		}

		protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
		{
			Dictionary<string, object> ret = base.ProcessColumnLocalData(colIndex, data);

			if (data != null)
			{
				ret["TaxYear"] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data);
				ret["AddDeleteColumn"] = XmlHelpers.ParseAndCreateFromXML<AddDeleteColumn>(data);
			}
			
			return ret;
		}

		protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
		{
			Dictionary<string, object> ret = base.ProcessRowLocalData(rowIndex, data);

			if (data != null)
			{
				ret["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
				ret["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
				ret["CalculationItem"] = XmlHelpers.ParseAndCreateFromXML<CalculationItem>(data);
				ret["CompanyJournal"] = XmlHelpers.ParseAndCreateFromXML<CompanyJournal>(data);
				ret["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
				ret["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
			}

			return ret;
		}

		protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
		{
			Dictionary<string, object> ret = base.ProcessCellLocalData(rowIndex, columnIndex, data);

			if (data != null)
			{
				ret["ITLInfo"] = XmlHelpers.ParseAndCreateFromXML<ITLInfo>(data);
			}

			return ret;
		}

		protected override object GetPrintExportOptions()
		{
			// Print and export receive a single entry, keyed ITL, that carries the
			// foreign-currency display setting as text.
			Dictionary<CalculationSelection, string> opts = new Dictionary<CalculationSelection, string>
			{
				{ CalculationSelection.ITL, _showFC.ToString() }
			};

			return opts;
		}

		protected override CalculationSelection GetSelectPrintCalculations()
		{
			// A value of zero means no calculation was selected, which is also what a cancelled
			// dialog returns.
			CalculationSelection ret = 0;
			AccCalculationSelector accForm = new AccCalculationSelector
			{
				AllowCBC = ThisCalcOptions.CBCAvailable,
				AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
			};
			if (accForm.ShowDialog(this) != DialogResult.OK)
			{
				return (CalculationSelection)0;
			}
			ret = accForm.SelectedCalculations;
			return ret;
		}

		protected override CalculationSelection GetSelectExportCalculations()
		{
			CalculationSelection ret = 0;
			// Matches the print selector except that the workbook option is also offered.
			AccCalculationSelector accForm = new AccCalculationSelector
			{
				AllowCBC = ThisCalcOptions.CBCAvailable,
				AllowRoyalty =	ThisCalcOptions.RoyaltyAvailable,
				AllowWorkbook = true
			};
			if (accForm.ShowDialog(this) != DialogResult.OK)
			{
				return (CalculationSelection)0;
			}
			ret = accForm.SelectedCalculations;
			return ret;
		}

		//new methods
		/// <summary>
		/// Gets the file name for an individual export.
		/// </summary>
		/// <remarks>Format: Company Name - Calculation Type - Tax Period.xlsx</remarks>
		protected override string GetIndividualExportFileName()
		{
			// Underscores in the calculation type value become spaces, so "A_B" gives "Company - A
			// B - Period.xlsx".
			string ret = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";

			return ret;
		}

		protected override string GetWorkbookExportFileName()
		{
			string ret = ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";

			return ret;
		}

		protected override string GetCombinedExportFileName()
		{
			string ret = ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";

			return ret;
		}

		//Actions
		public bool CanShow(IWin32Window parent)
		{
			// Only a Cancel result from the dialog blocks the window. Any other result, or no
			// dialog at all, lets it show.
			bool ret = false;

			MissingExchangeRates missingErrors = new MissingExchangeRates
			{
				CurrentCalculationType = ERCalculationSelection.ITL,
				CurrentCalculationID = CurrentTaxPeriodID,
				CurrentCompanyID = CurrentCompanyID
			};
			if (missingErrors.MaybeShow(parent) == DialogResult.Cancel)
			{
				return false;
			}

			ret = true;

			return ret;
		}
		#endregion
	}
}
