/*
 * Shows one group's combined RTC grid for a single tax period and lets the user print, export,
 * re-sort companies and open a company's own RTC window. DoRefresh posts the group and tax period
 * IDs to the server, turns the returned XML into LocalData entries through the
 * ProcessUpdateLocalData and ProcessColumnLocalData overrides, copies those entries into the This*
 * fields, syncs the sort menu, then redraws the grid. CurrentGroupID, CurrentTaxPeriodID and the
 * two dates must be set before the control loads, because OnLoad refreshes at once using them.
 * Each sort action posts a change to the server and then runs a full DoRefresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
   public partial class CombRTCControl : ExportableControl
   {
      #region ILockable Members

      public Guid CurrentLockID
      {
         get { return _CurrentLockID; }
         set { _CurrentLockID = value; }
      }

      #endregion

      #region Members

      private Guid _CurrentLockID;
      /// <summary>
      /// Group and tax period IDs are sent to the server in LoadLists and used to match windows in
      /// CanBringToFront.
      /// </summary>
      private int _CurrentGroupID;
      private int _CurrentTaxPeriodID;
      /// <summary>
      /// The start and end dates drive the missing exchange rate check in CanShow, and the end date
      /// is also matched in CanBringToFront.
      /// </summary>
      private DateTime _CurrentStartDate, _CurrentEndDate;

      /// <summary>
      /// Snapshots of the parsed server data, replaced on each LoadLists; Title reads
      /// ThisCalcOptions, so it has a value only after the first load.
      /// </summary>
      private GeneralCalcOptions ThisCalcOptions;
      private StartDate ThisStartDate;
      private EndDate ThisEndDate;
      private Group ThisGroup;
      private List<Company> ThisCompanies;
      private List<RTCHeader> ThisRTCs;

      #endregion

      #region Properties

      public int CurrentGroupID
      {
         get { return _CurrentGroupID; }
         set { _CurrentGroupID = value; }
      }

      public int CurrentTaxPeriodID
      {
         get { return _CurrentTaxPeriodID; }
         set { _CurrentTaxPeriodID = value; }
      }

      public DateTime CurrentStartDate
      {
         get { return _CurrentStartDate; }
         set { _CurrentStartDate = value; }
      }

      public DateTime CurrentEndDate
      {
         get { return _CurrentEndDate; }
         set { _CurrentEndDate = value; }
      }

      /// <summary>
      /// Fixed to CombinedRTC; its string form is also passed when the grid is registered for
      /// comments in OnLoad.
      /// </summary>
      protected override CalculationSelection CurrentCalculationType
      {
         get { return CalculationSelection.CombinedRTC; }
      }

      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="CombRTCControl"/> class.
      /// </summary>
      [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
      public CombRTCControl()
      {
         InitializeComponent();
         // Runs after InitializeComponent, because dgvGRTC only exists once that method has
         // created it.
         BindToDataGridView(dgvGRTC);
      }
      #endregion

      #region Properties
      public override string Title
      {
         get { return ThisCalcOptions.Title; }
      }
      #endregion

      #region Events
      protected override void OnLoad(EventArgs e)
      {
         try
         {
            base.OnLoad(e);
            DoRefresh();
            _identity = new Dictionary<string, string> { { "GroupID", CurrentGroupID.ToString() }, { "TaxPeriodID", CurrentTaxPeriodID.ToString() }, { "Window", "CombinedRTC" } };
            // Runs after DoRefresh so that ThisCalcOptions and the drawn grid are available to the
            // comments registration.
            RenveFen.Client.Helpers.Comments.CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvGRTC, CurrentCalculationType.ToString(), "Template", Grid, this); 
         }
         catch (Exception ex)
         {
            // Errors are reported at medium severity instead of being thrown out of the load.
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      #endregion

      #region Base Methods
      public override void DoRefresh()
      {
         // LoadLists must come first, because PopulateGrid draws from the data it has just parsed.
         LoadLists();
         PopulateGrid(true);
         base.DoRefresh();
      }

      public override bool CanBringToFront(Dictionary<string, string> matchList)
      {
         bool retValue = base.CanBringToFront(matchList);

         try
         {
            // True only if the base declines and every check matches. For example, GroupID "42"
            // matches CurrentGroupID 42 but "042" does not, and TaxPeriodEndDate must equal the
            // end date in round-trip "O" format exactly.
            if (!retValue)
               if (matchList != null)
                  if (matchList.ContainsKey("RequestedWindowType"))
                     if (matchList["RequestedWindowType"] == "CombinedRTC")
                        if ((matchList.ContainsKey("GroupID")) && (matchList["GroupID"] == CurrentGroupID.ToString()))
                           if (matchList.ContainsKey("TaxPeriodEndDate"))
                              if (matchList["TaxPeriodEndDate"] == CurrentEndDate.ToString("O"))
                                 retValue = true;
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }

         return retValue;
      }

      protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
      {
         try
         {
            base.RefreshForm(sender, e);

            // Stays false when e.Objects is null, and also when the SELECTED-CALCID-CHANGED key is
            // present, so those updates never redraw this window. Updates with no Window key skip
            // the CTC/RTC filter.
            bool refresh = false;

            if (e.Objects != null)
            {
               string windowType = string.Empty;

               if (e.Objects.ContainsKey("Window"))
               {
                  windowType = e.Objects["Window"];

                  //Only CTC and RTC updates matter here
                  if (windowType != "CTC" && windowType != "RTC")
                  {
                     return;
                  }
               }

               //Update if this is an XML update or not a selction boxed changed. 
               if (!e.Objects.ContainsKey("SELECTED-CALCID-CHANGED")) refresh = true;
            }

            //Do refresh
            if (refresh)
            {
               // Before reloading, the exchange rate check runs again; if the user cancels it, the
               // window is closed by ScreenId and nothing is redrawn.
               if (!CanShow(this))
               {
                  Program.MainTCForm.CloseWindowByID(ScreenId);
                  return;
               }
               DoRefresh();
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      #endregion

      #region Processing Methods
      protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
      {
         // The keys added here are read back by exact name and cast in LoadLists, so renaming one
         // breaks that lookup. When data is null, none of them are added.
         Dictionary<string, object> retValue = base.ProcessUpdateLocalData(data);

         if (data != null)
         {
            // The string arguments choose where in the XML each object or list is read from;
            // StartDate and EndDate share "dl".
            retValue["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            retValue["StartDate"] = data.ParseAndCreateFromXML<StartDate>("dl");
            retValue["EndDate"] = data.ParseAndCreateFromXML<EndDate>("dl");
            retValue["Group"] = data.ParseAndCreateFromXML<Group>();
            retValue["Companies"] = data.ParseAndCreateListFromXML<Company>("col");
            retValue["RTCs"] = data.ParseAndCreateListFromXML<RTCHeader>("rtcl");
         }

         return retValue;
      }

      protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
      {
         Dictionary<string, object> retValue = base.ProcessColumnLocalData(colIndex, data);

         if (data != null)
         {
            // Stored per grid column; dgvGRTC_CellDoubleClick reads these two entries to decide
            // which company window to open.
            retValue["Company"] = data.ParseAndCreateFromXML<Company>();
            retValue["TaxPeriod"] = data.ParseAndCreateFromXML<TaxPeriod>();
         }

         return retValue;
      }
      #endregion

      #region Printing/Export/Import

      protected override object GetGroupPrintExportOptions()
      {
         // Keyed by calculation type, with the tax period ID passed as a string.
         return new Dictionary<CalculationSelection, string> { { CalculationSelection.CombinedRTC, CurrentTaxPeriodID.ToString() } };
      }

      protected override string GetIndividualExportFileName()
      {
         // Underscores in the calculation type become spaces, so a value "A_B" appears as "A B"
         // between the group name and the tax period description.
         return ThisGroup.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
      }
      #endregion

      #region Window Management

      public bool CanShow(IWin32Window parent)
      {
         // Checks this group's date range for missing exchange rates before the window is shown.
         MissingExchangeRates missingEr = new MissingExchangeRates
            {
               CurrentCalculationType = ERCalculationSelection.CombinedRTC,
               CurrentGroupID = CurrentGroupID,
               CurrentStartDate = CurrentStartDate,
               CurrentEndDate = CurrentEndDate
            };

         // Only a Cancel result blocks showing; any other dialog result counts as allowed.
         bool retValue = missingEr.MaybeShow(parent) != System.Windows.Forms.DialogResult.Cancel;

         return retValue;
      }
      #endregion

      #region Helper Methods
      private void LoadLists()
      {
         //get XML
         var group_options = new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "TaxPeriodID", CurrentTaxPeriodID } };
         // The returned XML string is parsed into LocalData before the casts below read it.
         var xml_data = Utils.ServerPostCall<string>("Group/GetCombinedRTCXML", group_options);
         ParseReceivedXML(xml_data);

         // A missing key or wrong type throws here. Every DoRefresh caller in this class catches
         // exceptions and reports them through Program.HandleError.
         ThisCalcOptions = (GeneralCalcOptions) LocalData["CalcOptions"];
         ThisStartDate = (StartDate) LocalData["StartDate"];
         ThisEndDate = (EndDate) LocalData["EndDate"];
         ThisGroup = (Group) LocalData["Group"];
         ThisCompanies = (List<Company>) LocalData["Companies"];
         ThisRTCs = (List<RTCHeader>) LocalData["RTCs"];

         // Called last, because it reads ThisGroup.SortMode.
         Workflow();
      }

      private void Workflow()
      {
         try
         {
            tsMain.SuspendLayout();

            // All three are cleared first so at most one is checked afterwards; a sort mode
            // outside these three leaves none checked.
            alphaSortToolStripMenuItem.Checked = false;
            coNumSortToolStripMenuItem.Checked = false;
            userSortToolStripMenuItem.Checked = false;

            if (ThisGroup.SortMode == GroupSortMode.Alphabetical)
               alphaSortToolStripMenuItem.Checked = true;
            else if (ThisGroup.SortMode == GroupSortMode.CompanyReference)
               coNumSortToolStripMenuItem.Checked = true;
            else if (ThisGroup.SortMode == GroupSortMode.CompanyOrder)
               userSortToolStripMenuItem.Checked = true;

            // Enabled when the user holds any of the Reviewer, Preparer or Approver roles;
            // otherwise it stays disabled.
            setCompanyOrderToolStripMenuItem.Enabled = false;
            if (Program.Roles.Contains("Reviewer"))
               setCompanyOrderToolStripMenuItem.Enabled = true;
            if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
               setCompanyOrderToolStripMenuItem.Enabled = true;
         }
         finally
         {
            // Runs even if ThisGroup is null and the checks above throw, so the toolstrip layout
            // is always resumed.
            tsMain.ResumeLayout();
         }
      }

      private void PopulateGrid(bool doRedraw)
      {
         DrawGrid(dgvGRTC, doRedraw, false);
      }
      #endregion

      #region Control Events
      private void btnPrint_ButtonClick(object sender, EventArgs e)
      {
         try
         {
            // Uses the inherited ThisTaxPeriod dates, not CurrentStartDate and CurrentEndDate.
            PrintCurrentGroupCalculation(CurrentGroupID, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate);
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      private void btnExport_ButtonClick(object sender, EventArgs e)
      {
         try
         {
            // Same date source as printing: the inherited ThisTaxPeriod start and end dates.
            ExportCurrentGroupCalculation(CurrentGroupID, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate);
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            // Each sort handler builds a group lock with an empty Guid and "CRTC", posts the new
            // mode, then reloads everything so the menu checkmarks reflect the mode the server has
            // stored.
            LockInfo newLock = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CRTC", true);
            var options = new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.Alphabetical }, { "LockInfo", newLock } };
            Utils.ServerPostCall<string>("Group/ChangeSortMode", options);
            DoRefresh();
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            LockInfo newLock = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CRTC", true);
            // Same steps as the alphabetical handler, sending CompanyReference as the mode.
            var options = new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.CompanyReference }, { "LockInfo", newLock } };
            Utils.ServerPostCall<string>("Group/ChangeSortMode", options);
            DoRefresh();
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            LockInfo newLock = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CRTC", true);
            // Same steps again, sending CompanyOrder so the order set through Set Company Order is
            // used.
            var options = new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.CompanyOrder }, { "LockInfo", newLock } };
            Utils.ServerPostCall<string>("Group/ChangeSortMode", options);
            DoRefresh();
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            // Only an OK result posts the new company order; closing the dialog any other way
            // changes nothing on the server.
            GroupCompanyOrder gco = new GroupCompanyOrder { CurrentGroupID = CurrentGroupID };
            if (gco.ShowDialog(this) == DialogResult.OK)
            {
               LockInfo newLock = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CRTC", true);
               var options = new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "CompanyOrder", gco.CompanyOrder }, { "LockInfo", newLock } };
               Utils.ServerPostCall<string>("Group/SetSortOrder", options);
               DoRefresh();
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      private void dgvGRTC_SelectionChanged(object sender, EventArgs e)
      {
         // Called on every selection change, so the inherited SetNumOp always acts on the current
         // selection.
         SetNumOp(dgvGRTC);
      }

      private void dgvGRTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
      {
         try
         {
            // Reads the grid's current cell instead of the event arguments.
            var cell = dgvGRTC.CurrentCell;

            // Columns 0 and 1 are skipped; only later columns carry per-company data. For example,
            // double-clicking a cell in column 3 whose Company and TaxPeriod are both populated
            // opens that company's RTC for that tax period.
            if (cell.ColumnIndex > 1)
            {
               var col = Grid.Columns[cell.ColumnIndex];
               var comp = col.LocalData.ContainsKey("Company") ? col.LocalData["Company"] as Company : null;

               if (comp != null && comp.IsPopulated)
               {
                  var taxPeriod = col.LocalData.ContainsKey("TaxPeriod") ? col.LocalData["TaxPeriod"] as TaxPeriod : null;

                  if (taxPeriod != null && taxPeriod.IsPopulated)
                     Program.MainTCForm.ShowRTC(comp.ID, taxPeriod.ID, Guid.Empty, false);
               }
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
      }
      #endregion

      #region IDispose implement
      /// <summary>
      /// Releases unmanaged and - optionally - managed resources.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
      protected override void Dispose(bool disposing)
      {
         // Frees the components container created in InitializeComponent before the base class
         // disposes the rest.
         if (disposing && (components != null))
         {
            components.Dispose();
         }

         base.Dispose(disposing);
      }
      #endregion
   }
}
