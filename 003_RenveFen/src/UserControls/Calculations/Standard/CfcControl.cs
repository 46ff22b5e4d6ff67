/*
 * Loads one CFC calculation from the server, turns the returned XML into typed objects in
 * LocalData, caches them in fields and shows the CFC and HTE results in labels. DoRefresh runs
 * LoadLists and then PopulateGrid(true), and LoadLists reads back the same LocalData keys that
 * ProcessUpdateLocalData writes. RefreshForm listens to broadcast events and decides from their
 * keys whether to reload or to move to a cell. It compares event values with the currency and CFC
 * fields cached by the last LoadLists. Before a reload it calls CanShow, which can prompt for
 * missing exchange rates and close the window if the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using Message = RenveFen.Data.TaskMessage;

namespace RenveFen.UserControls.Calculations.Standard
{
  /// <summary>
  /// Control class for CFC Calculation data entry screen
  /// </summary>
  public partial class CfcControl : CalculationWindowMappableControl
  {
    #region Overrides of MappableWindowsControl

    /// <summary>
    /// The same root is parsed twice, once as the left grid and once as the right grid, with the
    /// same row, column and cell callbacks. The style list is kept from the left-hand parse only.
    /// </summary>
    protected override void ParseXML(XPathNavigator root)
    {
      try
      {
        var thisStyles = GridViewHelper.ParseGridXML<GridLeft>(root, ProcessRowLocalData,
          ProcessColumnLocalData, ProcessCellLocalData);
        Grid = thisStyles.Item1;
        GridRight = GridViewHelper.ParseGridXML<GridRight>(root, ProcessRowLocalData,
          ProcessColumnLocalData, ProcessCellLocalData).Item1;
        StyleList = thisStyles.Item2;
      }
      catch (Exception e)
      {
        // Writes the message to debug output only, then rethrows so the caller still gets the
        // original exception.
        Debug.WriteLine(e.Message);
        throw;
      }

    }

    /// <summary>
    /// LoadLists must run first because it fills the cached fields, labels and LocalData that the
    /// grid is then populated from.
    /// </summary>
    public override void DoRefresh()
    {
      try
      {
        LoadLists();
        PopulateGrid(true);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e.Message);
        throw;
      }
    }
    #endregion

    #region Overrides of BagWindowsControl

    /// <summary>
    /// When the base check declines, the window is still offered if the request is for a "CFC"
    /// window with this calculation header id, compared as text. An error in that extra check is
    /// reported at medium severity and leaves the base result, while an error from the base call is
    /// rethrown.
    /// </summary>
    public override bool CanBringToFront(Dictionary<string, string> matchList)
    {
      bool result;
      try {
        result = base.CanBringToFront(matchList);
        try
        {
          if (result == false && matchList != null)
          {
            // ContainsKey is checked before each lookup so that a request without these keys is
            // not matched instead of throwing.
            if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CFC")
            {
              if (matchList.ContainsKey("CalcHeaderID") && matchList["CalcHeaderID"] == CurrentCalcHeaderId.ToString())
              {
                result = true;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex, Program.Severity.Medium);
        }
      }
      catch (Exception e)
      {
        Debug.WriteLine(e.Message);
        throw;
      }
      return result;
    }
    #endregion

    #region Implementation of IListener

    /// <summary>
    /// Gathers two flags from the event's keys, then reloads and/or selects a cell. Every exception
    /// is reported at medium severity rather than passed on.
    /// </summary>
    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
    {

      try
      {
        base.RefreshForm(sender, e);
        var doRefresh = false;
        var changeLocation = false;


        if (e.Objects != null)
        {
          if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
          {
            //An event has been fired that may have changed our calculation. Refresh to see if it has changed.
            if (IsMatch(e.Objects))
            {
              doRefresh = true;
            }
          }
          // Only records that navigation is wanted; the target ItemID is read after any reload has
          // finished.
          if (e.Objects.ContainsKey("CFC-NAVIGATE"))
          {
            if (e.Objects.ContainsKey("CalcHeaderID"))
            {
              if (e.Objects["CalcHeaderID"] == CurrentCalcHeaderId.ToString())
              {
                changeLocation = true;
              }
            }
          }
          
          if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED"))
          {
            if (e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == ThisTaxPeriod.ID.ToString())
            {
              doRefresh = true;
            }
          }

          //An event has been fired that may have changed our calculation. Refresh to see if it has changed.
          if (e.Objects.ContainsKey("Window"))
          {
            // An event naming any other window returns at once, which also drops flags set above
            // from the same event. For example, a matching CALCULATION-STATE-CHANGED event sent
            // with Window "Other" causes no reload.
            if (!(e.Objects["Window"] == "RTC" || e.Objects["Window"] == "AccGeneralComments" ||
                  e.Objects["Window"] == "AccAttachments" || e.Objects["Window"] == "AccReviewComments" ||
                  e.Objects["Window"] == "ExchangeRateManager" || e.Objects["Window"] == "ManageCfcs"))
            {
              return;
            }
            //Exchange rate manager can affect this if it deals with locals
            if (e.Objects["Window"] == "ExchangeRateManager")
            {
              // Either direction of the local/functional currency pair counts. With local id 5 and
              // functional id 7, both 5→7 and 7→5 trigger a reload. A missing or non-numeric id
              // throws and is reported by the outer catch.
              var newOrigin = int.Parse(e.Objects["OriginCurrencyID"]);
              var newDest = int.Parse(e.Objects["DestinationCurrencyID"]);
              if ((newOrigin == _thisLc.ID && newDest == _thisFc.ID) ||
                  (newOrigin == _thisFc.ID && newDest == _thisLc.ID))
              {
                doRefresh = true;
              }
            }
            else if (e.Objects["Window"] == "AccReviewComments")
            {
              string calcType = e.Objects["CalculationType"];
              string calcId = e.Objects["CalculationID"];
              // The calculation id sent by review comments is compared with the tax period id, not
              // the calculation header id.
              if (calcType == "CFC" && calcId == ThisTaxPeriod.ID.ToString())
              {
                doRefresh = true;
              }
            }
            else if (e.Objects["Window"] == "ManageCfcs")
            {
              var cfcId = int.Parse(e.Objects["CfcId"]);
              // This is a plain assignment, so a non-matching CFC id here sets the flag to false
              // even if an earlier key in the same event had set it.
              doRefresh = _thisCfc.ID == cfcId;
            }
            //Otherwise, see if the change belongs to our tax period
            else if (e.Objects.ContainsKey("TaxPeriodID"))
            {
              var otherCal = e.Objects["TaxPeriodID"];
              if (otherCal == ThisTaxPeriod.ID.ToString())
              {
                doRefresh = true;
              }
            }
          }
        }

        if (doRefresh)
        {
          // If the user cancels the missing-rates prompt, the window is closed and neither the
          // reload nor the navigation happens.
          if (!CanShow(this))
          {
            Program.MainTCForm.CloseWindowByID(ScreenId);
            return;
          }
          DoRefresh();
        }
        if(changeLocation)
        {
          var itemId = Convert.ToInt64(e.Objects["ItemID"]);
          SelectCell(itemId);
        }

       
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium);
      }
    }
    #endregion

    #region Implementation of ILocalDataParser
    /// <summary>
    /// Process XML data for original records and load them as Dictionary of key-value pairs into local data
    /// </summary>
    /// <param name="data">XML data to load as originals</param>
    /// <returns>Key-Value pair representation of data</returns>
    protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
    {
      // Starts from the base dictionary and adds one typed object for each section of the
      // calculation XML.
      try
      {
        var returnDict = base.ProcessUpdateLocalData(data);

        if (data != null)
        {
          // Options, both currencies, the fixed rebate, the task header and the task message
          // always get an object, whether or not their node is present.
          var calcOptNav = data.SelectSingleNode("cfcCalcOpt");
          var calcOptions = new CfcCalcOptions();
          calcOptions.AssignFromXML(calcOptNav);
          returnDict["CalcOptions"] = calcOptions;

          var localCurrencyNav = data.SelectSingleNode("lc");
          var localCurrency = new Currency();
          localCurrency.AssignFromXML(localCurrencyNav);
          returnDict["LocalCurrency"] = localCurrency;

          var functionalCurrencyNav = data.SelectSingleNode("fc");
          var functionalCurrency = new Currency();
          functionalCurrency.AssignFromXML(functionalCurrencyNav);
          returnDict["FunctionalCurrency"] = functionalCurrency;

          // Each cmpIncCat under cicl becomes one entry, in document order. With no matches the
          // list stays empty but is still stored.
          var icXml = data.Select("cicl/cmpIncCat");
          var cics = new List<CompanyIncomeCategory>();
          foreach (XPathNavigator cmpIncCatNav in icXml)
          {
            var ic = new CompanyIncomeCategory();
            ic.AssignFromXML(cmpIncCatNav);
            cics.Add(ic);
          }
          returnDict["CompanyIncomeCategories"] = cics;

          var fixedRebateNav = data.SelectSingleNode("fixReb");
          var fixedRebate = new FixedRebate();
          fixedRebate.AssignFromXML(fixedRebateNav);
          returnDict["FixedRebate"] = fixedRebate;

          var taskHeaderNav = data.SelectSingleNode("tskHdr");
          var taskHeader = new TaskHeader();
          taskHeader.AssignFromXML(taskHeaderNav);
          returnDict["TaskHeader"] = taskHeader;

          var taskMessageNav = data.SelectSingleNode("tskMsg");
          var taskMessage = new Message();
          taskMessage.AssignFromXML(taskMessageNav);
          returnDict["TaskMessage"] = taskMessage;

          // The CFC, tax return year and calculation entries are added only when their nodes
          // exist. LoadLists reads "TRYear" with a ContainsKey check but casts "CFC" and "CFC
          // Calc" directly.
          var cfcNav = data.SelectSingleNode("cfc");
          if (cfcNav != null)
          {
            var cfc = new ControlledForeignCompany();
            cfc.AssignFromXML(cfcNav);
            returnDict["CFC"] = cfc;
          }

          var trYearNav = data.SelectSingleNode("trYr");
          if (trYearNav != null)
          {
            var trYear = new TRYear();
            trYear.AssignFromXML(trYearNav);
            returnDict["TRYear"] = trYear;
          }

          var calcNav = data.SelectSingleNode("cfcc");
          if (calcNav != null)
          {
            var calc = new ControlledForeignCompanyCalculation();
            calc.AssignFromXML(calcNav);
            returnDict["CFC Calc"] = calc;
          }
        }
        return returnDict;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e.Message);
        throw;
      }
    }
    /// <summary>
    /// Used as the row callback for both grids in ParseXML. Each row gets annotation, move,
    /// add/delete and validation objects built from its child nodes.
    /// </summary>
    protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
    {
      try
      {
        var returnDict = base.ProcessRowLocalData(rowIndex, data);

        if (data != null)
        {
          var annotationNav = data.SelectSingleNode("ann");
          var annotation = new Annotation();
          annotation.AssignFromXML(annotationNav);
          returnDict["Annotation"] = annotation;


          var moveNav = data.SelectSingleNode("mov");
          var move = new Move();
          move.AssignFromXML(moveNav);
          returnDict["Move"] = move;


          var changedNav = data.SelectSingleNode("addDel");
          var changedInfo = new AddDelete();
          changedInfo.AssignFromXML(changedNav);

          returnDict["AddDelete"] = changedInfo;

          var validateNav = data.SelectSingleNode("valid");

          var validInfo = new Validate();
          validInfo.AssignFromXML(validateNav);

          returnDict["Validate"] = validInfo;
        }
        return returnDict;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e.Message);
        throw;
      }
    }
    #endregion

    #region Implementation of IHaveQueryField
    /// <summary>
    /// If we cannot proceed due to exchange rate pairs not having been defined, prompt the user to supply them.
    /// </summary>
    /// <param name="parent">Window requesting to be shown</param>
    /// <returns><c>True</c> if everything can proceed</returns>
    public bool CanShow(IWin32Window parent)
    {
      try
      {
        // Proceeds for any dialog result other than Cancel; whether the dialog is shown at all is
        // decided inside MaybeShow.
        bool result;

        var missingRates = new MissingExchangeRates
        {
          CurrentCalculationType = ERCalculationSelection.CFCCalc,
          CurrentCalculationID = CurrentCalcHeaderId,
          CurrentCompanyID = CurrentCompanyId
        };

        result = missingRates.MaybeShow(parent) != DialogResult.Cancel;
        return result;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e.Message);
        throw;
      }
    }

    #endregion

    private void LoadLists()
      {
        try
        {
          // The response is parsed into LocalData before the casts below read from it, so this
          // call must come first.
          ParseReceivedXML(Utils.ServerPostCall<string>("CFC/GetCFCXML",
            new Dictionary<string, object>
            {
              {"CalcHeaderID", CurrentCalcHeaderId},
              {"LockInfo", LockInfo},
              {"Roles", Program.Roles}
            }));
          //This is a special case for calcs. We're already locked, so avoid the extra trip back to the database to get the lockID
          LockInfo.LockID = ThisLock.ID;
          // The calculation id used by this control is the tax period id, which is also what
          // RefreshForm compares review-comment events against.
          CalculationID = ThisTaxPeriod.ID;

          _thisCtcCalcOptions = (CfcCalcOptions)LocalData["CalcOptions"];
          _thisLc = (Currency)LocalData["LocalCurrency"];
          _thisFc = (Currency)LocalData["FunctionalCurrency"];
          _thisICs = (List<CompanyIncomeCategory>)LocalData["CompanyIncomeCategories"];
          _thisCfc = (ControlledForeignCompany)LocalData["CFC"];
          _thisCfcCalc = (ControlledForeignCompanyCalculation)LocalData["CFC Calc"];
          _thisTrYear = LocalData.ContainsKey("TRYear") ? (TRYear)LocalData["TRYear"] : null;

          // Shows the functional currency code joined directly to the result formatted with two
          // decimals. For example, "USD" and 1234.5 give "USD1,234.50", with separators set by the
          // current culture.
          lblCFCResult.Text = _thisFc.Code + _thisCtcCalcOptions.CFCResult.ToString("N2");

          // A result of -1 marks an HTE calculation that could not be completed.
          if (_thisCtcCalcOptions.HTEResult == -1)
          {
            lblHTEResult.Text = "(incomplete)";
            lblExplanation.Text = "The result of the CFC Calculation will be used as there is not enough data " +
                                  "available to complete the HTE calculation.";
          }
          else
          {
            // The value 999999999999999 is shown as ∞. Any other result is shown as a two-decimal
            // percentage, so 12.345 becomes "12.35%".
            lblHTEResult.Text = _thisCtcCalcOptions.HTEResult ==
                                999999999999999 ? "∞" : string.Format("{0:N2}%", _thisCtcCalcOptions.HTEResult);

            // A result equal to the threshold qualifies. With a threshold of 15, a result of
            // exactly 15 gives the exemption message.
            lblExplanation.Text =
              _thisCtcCalcOptions.HTEResult >=
              _thisCtcCalcOptions.HTEThreshold ? "The HTE calculation results in a qualified exemption." :
              "The HTE calculation result is not enough to qualify for the exemption, therefore the result " +
              "of the CFC calculation will be carried through.";
          }

          // Called last, after the fields and labels have been set from the freshly loaded data.
          Workflow();
        }
        catch (Exception e)
        {
          Debug.WriteLine(e.Message);
          throw;
        }
      }
  }
}
