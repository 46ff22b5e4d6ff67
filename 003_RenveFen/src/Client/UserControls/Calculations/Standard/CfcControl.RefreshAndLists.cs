/*
 * Loads and refreshes a CFC calculation window. LoadLists posts the calc header id, lock info and
 * roles to "CFC/GetCFCXML" and parses the reply. It then reads back LocalData entries under the
 * keys that ProcessUpdateLocalData writes, and fills the result labels before running Workflow.
 * DoRefresh reloads these lists and then repopulates the grid. RefreshForm inspects broadcast
 * message keys to decide whether this window is affected. It then closes the window when the
 * exchange-rate check is cancelled, refreshes it, or selects an item in both grids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection.Emit;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using System.Xml.XPath;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using Label = System.Windows.Forms.Label;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl

    {
		#region GridView Data Layout and Population
		/// <summary>
		/// Parse the received grid XML
		/// </summary>
		/// <param name="root">The root element document of the XML</param>
		protected override void ParseXML(XPathNavigator root)
		{
			// Both grids are read from the same "/u/g" path with the same row, column and cell
			// callbacks; only the left parse keeps its style list.
			try
			{
				(Grid, StyleList) = GridViewHelper.ParseGridXml<GridLeft>(root, ProcessRowLocalData, ProcessColumnLocalData, ProcessCellLocalData, "/u/g");

				(GridRight, _) = GridViewHelper.ParseGridXml<GridRight>(root, ProcessRowLocalData, ProcessColumnLocalData, ProcessCellLocalData, "/u/g");
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void DoRefresh()
		{
			try
			{
				// LoadLists runs first so the fields and labels it sets are current before the
				// grid is populated.
				LoadLists();

				PopulateGrid(true);
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Widens the base match: a request for window type "CFC" whose CalcHeaderID string equals
		/// this window's id also brings it to front. Both keys must be present and the comparison
		/// is exact.
		/// </summary>
		public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            var ret = base.CanBringToFront(matchList);

            try
            {
                if (!ret && matchList != null && matchList.ContainsKey("RequestedWindowType") &&
	                matchList["RequestedWindowType"] == "CFC" && matchList.ContainsKey("CalcHeaderID") &&  matchList["CalcHeaderID"] == CurrentCalcHeaderId.ToString())
	                ret = true;
            }
            catch( Exception ex )
            {
                // On error the base result is still returned.
                Program.HandleError( ex );
            }

            return ret;
        }
		#endregion

		#region Process Form Control Messages
		protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
	        try
			{
				base.RefreshForm( sender, e );

				// Flags are gathered across all keys of one message, so a single message can both
				// refresh and navigate.
				bool refreshWindow = false; bool navigate = false;

				if ( e.Objects != null )
				{
					if ( e.Objects.ContainsKey( "UPDATE-MAPPING-VALUES" ) && IsMatch( e.Objects ) )
					{
						refreshWindow = true;
					}

					if ( e.Objects.ContainsKey( "CFC-NAVIGATE" ) && e.Objects.ContainsKey( "CalcHeaderID" ) && e.Objects["CalcHeaderID"] == CurrentCalcHeaderId.ToString() )
					{
						navigate = true;
					}

					if ( e.Objects.ContainsKey( "CALCULATION-STATE-CHANGED" ) && e.Objects.ContainsKey( "TaxPeriodID" ) && e.Objects["TaxPeriodID"] == ThisTaxPeriod.ID.ToString() )
					{
						refreshWindow = true;
					}
					
					// Only the listed window names continue; any other "Window" value returns
					// here, skipping refresh and navigation even if earlier keys set their flags.
					if ( e.Objects.ContainsKey( "Window" ) )
					{
						if ( e.Objects["Window"] == "RTC" || e.Objects["Window"] == "AccGeneralComments" || e.Objects["Window"] == "AccAttachments" || e.Objects["Window"] == "AccReviewComments" || 
						     e.Objects["Window"] == "ExchangeRateManager" || e.Objects["Window"] == "ManageCfcs")
						{
							if (e.Objects["Window"] == "ExchangeRateManager")
							{
								// int.Parse throws on a missing or non-numeric id; the outer catch
								// passes that to Program.HandleError and nothing is refreshed.
								int originCurrencyId = int.Parse(e.Objects["OriginCurrencyID"]);
								int destinationCurrencyId = int.Parse(e.Objects["DestinationCurrencyID"]);

								// Matches the pair in either direction, e.g. with local id 5 and
								// functional id 7, both 5→7 and 7→5 refresh.
								if ((originCurrencyId == _thisLc.ID && destinationCurrencyId == _thisFc.ID) || (originCurrencyId == _thisFc.ID && destinationCurrencyId == _thisLc.ID))
									refreshWindow = true;
							}
							else if (e.Objects["Window"] == "AccReviewComments")
							{
								string CalculationType = e.Objects["CalculationType"];
								string CalculationID = e.Objects["CalculationID"];

								// CalculationID is compared with the tax period id, not the calc
								// header id.
								if (CalculationType == "CFC" && CalculationID == ThisTaxPeriod.ID.ToString())
									refreshWindow = true;
							}
							else if (e.Objects["Window"] == "ManageCfcs")
							{
								int cfcId = int.Parse(e.Objects["CfcId"]);

								// This assigns rather than sets, so a different CfcId clears a
								// refresh flag raised by earlier keys in the same message.
								refreshWindow = _thisCfc.ID == cfcId;
							}
							else if (e.Objects.ContainsKey("TaxPeriodID"))
							{
								// RTC, AccGeneralComments and AccAttachments land here; with no
								// TaxPeriodID key the flag is left unchanged.
								string value = e.Objects["TaxPeriodID"];

								if (value == ThisTaxPeriod.ID.ToString())
									refreshWindow = true;
							}
						}
						else
						{
							return;
						}
					}
				}

				if ( refreshWindow )
				{
					// The missing-exchange-rates check runs before reloading; cancelling closes
					// this window by ScreenId and skips both refresh and navigation.
					if ( CanShow( this ) == false )
					{
						Program.MainTCForm.CloseWindowByID( ScreenId );
						return;
					}

					DoRefresh();
				}

				if ( navigate )
				{
					// ItemID must be present whenever CFC-NAVIGATE matches; the same id is
					// selected in the left and the right grid.
					var id = Convert.ToInt64( e.Objects["ItemID"] );

					SelectCell( id );

					SelectCellRight( id );
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}



        /// <summary>
        /// Builds the window-level entries that LoadLists later casts by key.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData( XPathNavigator data )
        {
            var ret = base.ProcessUpdateLocalData( data );

			if ( data != null )
			{
				// Options, both currencies, fixed rebate, task header and task message objects are
				// created and stored whatever the node lookup returns.
				var options = data.SelectSingleNode("cfcCalcOpt" );
				var thisCtcCalcOptions = new CfcCalcOptions();
				thisCtcCalcOptions.AssignFromXML(options);
				ret["CalcOptions"] = thisCtcCalcOptions;

				var lc = data.SelectSingleNode("lc" );
				var lcLocal = new Currency();
				lcLocal.AssignFromXML(lc);
				ret["LocalCurrency"] = lcLocal;

				var fc = data.SelectSingleNode("fc");
				var fcLocal = new Currency();
				fcLocal.AssignFromXML(fc);
				ret["FunctionalCurrency"] = fcLocal;

				var incomes = new List<CompanyIncomeCategory>();
				// Each cmpIncCat under cicl adds one category in document order; with none, an
				// empty list is stored.
				foreach (var vB in data.Select("cicl/cmpIncCat"))
				{
					var thisIncome = new CompanyIncomeCategory();
					thisIncome.AssignFromXML( vB as XPathNavigator );
					incomes.Add(thisIncome);
				}

				ret["CompanyIncomeCategories"] = incomes;

				var fixedRebate = data.SelectSingleNode("fixReb");
				var thisFixedRebate = new FixedRebate();
				thisFixedRebate.AssignFromXML(fixedRebate);
				ret["FixedRebate"] = thisFixedRebate;

				var taskHeader = data.SelectSingleNode( "tskHdr" );
				var thisTaskHeader = new TaskHeader();
				thisTaskHeader.AssignFromXML(taskHeader );
				ret["TaskHeader"] = thisTaskHeader;

				var taskMsg = data.SelectSingleNode( "tskMsg" );
				var thisTaskMsg = new TaskMessage();
				thisTaskMsg.AssignFromXML(taskMsg );
				ret["TaskMessage"] = thisTaskMsg;

				// cfc, trYr and cfcc are stored only when their node exists. LoadLists checks only
				// TRYear with ContainsKey and reads "CFC" and "CFC Calc" directly.
				var cfc = data.SelectSingleNode("cfc");
				if( cfc != null )
				{
					var thisCfc = new ControlledForeignCompany();
					thisCfc.AssignFromXML( cfc );
					ret["CFC"] = thisCfc;
				}

				var trYear = data.SelectSingleNode("trYr");
				if (trYear != null)
				{
					var thisTrYear = new TRYear();
					thisTrYear.AssignFromXML(trYear);
					ret["TRYear"] = thisTrYear;
				}

				var node = data.SelectSingleNode( "cfcc" );
				if( node != null )
				{
					var thisCfcCalc = new ControlledForeignCompanyCalculation();
					thisCfcCalc.AssignFromXML( node );
					ret["CFC Calc"] = thisCfcCalc;
				}
			}

			return ret;
		}

        /// <summary>
        /// Adds per-row annotation, move, add/delete and validation objects under fixed keys, on
        /// top of the base row data.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData( int rowIndex, XPathNavigator data )
        {
            var ret = base.ProcessRowLocalData( rowIndex, data );

            if ( data != null )
            {
                var node = data.SelectSingleNode( "ann" );
                var annotation = new Annotation();
                annotation.AssignFromXML( node );
                ret["Annotation"] = annotation;

                node = data.SelectSingleNode( "mov" );
                var move = new Move();
                move.AssignFromXML( node );
                ret["Move"] = move;

                node = data.SelectSingleNode( "addDel" );
                var addDelete = new AddDelete();
                addDelete.AssignFromXML( node );
                ret["AddDelete"] = addDelete;

                node = data.SelectSingleNode( "valid" );
                var validate = new Validate();
                validate.AssignFromXML( node );
                ret["Validate"] = validate;
            }

            return ret;
        }
		#endregion

		#region Workflow Actions
        /// <summary>
        /// Returns false only when the MissingExchangeRates dialog result is Cancel; any other
        /// result lets the caller proceed.
        /// </summary>
        public bool CanShow( IWin32Window parent )
        {
	        var showForm = new MissingExchangeRates() { CurrentCalculationType = ERCalculationSelection.Cfc, CurrentCalculationID = CurrentCalcHeaderId, CurrentCompanyID = CurrentCompanyId };
	        var dlgShow = showForm.MaybeShow( parent );

	        return dlgShow != DialogResult.Cancel;
		}

		#endregion

		#region Private Methods

		private void LoadLists()
        {
            try
            {
	            // _loading stays true for the whole load; it is cleared only after Workflow, so an
	            // exception before that leaves it set.
	            _loading = true;

	            var strCfc = Utils.ServerPostCall<String>("CFC/GetCFCXML",
		            new Dictionary<string, object>
		            {
			            { "CalcHeaderID", CurrentCalcHeaderId }, 
			            { "LockInfo", LockInfo }, 
			            { "Roles", Program.Roles }
		            });

	            ParseReceivedXML(strCfc);

	            // Lock id and calculation id are taken from the objects just parsed from the
	            // reply.
	            LockInfo.LockID = ThisLock.ID;
	            CalculationID = ThisTaxPeriod.ID;

	            _thisCtcCalcOptions = (CfcCalcOptions)LocalData["CalcOptions"];
	            _thisLc = (Currency)LocalData["LocalCurrency"];
	            _thisFc = (Currency)LocalData["FunctionalCurrency"];
	            _thisICs = (List<CompanyIncomeCategory>) LocalData["CompanyIncomeCategories"];
	            _thisCfc = (ControlledForeignCompany)LocalData["CFC"];
	            _thisCfcCalc = (ControlledForeignCompanyCalculation)LocalData["CFC Calc"];
	            _thisTrYear = LocalData.ContainsKey("TRYear") ? (TRYear) LocalData["TRYear"] : null;

                // The currency code is prefixed with no separator, e.g. code "EUR" and 1234.5 give
                // "EUR1,234.50" under a culture using those separators.
                lblCFCResult.Text = _thisFc.Code + _thisCtcCalcOptions.CFCResult.ToString("N2");
                // -1 means the HTE calculation could not be completed, so the CFC result applies.
                if (_thisCtcCalcOptions.HTEResult == -1)
                {
                    lblHTEResult.Text = "(incomplete)";
                    lblExplanation.Text = "The result of the CFC Calculation will be used as there is not enough data available to complete the HTE calculation.";
                }
                else
                {
                    // 999999999999999 is shown as "∞"; any other value is shown with two decimals
                    // and a percent sign, e.g. 12.345 gives "12.35%".
                    lblHTEResult.Text = _thisCtcCalcOptions.HTEResult == 999999999999999 ? "∞" : $"{_thisCtcCalcOptions.HTEResult:N2}%";
                    // A result equal to the threshold counts as a qualified exemption.
                    lblExplanation.Text = _thisCtcCalcOptions.HTEResult >= _thisCtcCalcOptions.HTEThreshold ? "The HTE calculation results in a qualified exemption." : "The HTE calculation result is not enough to qualify for the exemption, therefore the result of the CFC calculation will be carried through.";
                }

                // Workflow runs while _loading is still true.
                Workflow();

                _loading = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
		#endregion
	}
}
