/*
 * Keeps the RTC calculation view in step with the rest of the application and sets up its print
 * and export choices. RefreshForm reads broadcast key/value messages and either reloads the data
 * through DoRefresh or moves the selection to a given cell. LoadLists posts the calculation's ID,
 * lock and roles to the server and passes the reply to ParseReceivedXML. It then reads
 * "CalcOptions" and "CBC Group" from LocalData, the keys ProcessUpdateLocalData writes, so
 * Workflow must run after that. Workflow sets toolbar and menu state from those options, the
 * calculation state and the user's roles.
 */
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Standard
{
  public partial class RTCControl : MappableControl
  {
    /// <summary>
    /// Handles a broadcast by turning its message keys into two flags, refresh and navigate, and
    /// acting on them only after every check has run.
    /// </summary>
    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
    {
      try
      {
        base.RefreshForm(sender, e);

        if (e.Objects != null)
        {
          bool doRefresh = false;
          bool doNavigate = false;

          if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
            doRefresh = true;

          // The tax period ID arrives as a string, so it is compared with CalculationID.ToString()
          // rather than as a number.
          if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID"))
            if (e.Objects["TaxPeriodID"] == CalculationID.ToString())
              doRefresh = true;

          if (e.Objects.ContainsKey("RTC-NAVIGATE") && IsMatch(e.Objects))
            doNavigate = true;

          string window = string.Empty;

          // This is specifically here to reload a CTC so the icons will update when back windows are used
          // The actual data involved in the CTC hasn't refreshed, but a CTC window still has the same ID so
          // later additions of actual elements into a CTC will be possible
          if (e.Objects.ContainsKey("Window"))
          {
            window = e.Objects["Window"];

            // Any "Window" value outside these four returns at once, which also drops a refresh or
            // navigate already flagged above by the mapping, state or navigate keys.
            if ((window != "CTC") &&
                (window != "AccGeneralComments") &&
                (window != "AccAttachments") &&
                (window != "AccReviewComments"))
              return;

            // Review comments are matched on calculation type and ID, not on tax period, so only
            // an "RTC" message for this calculation's ID refreshes the view.
            if (window == "AccReviewComments")
            {
              string calculationType = e.Objects["CalculationType"];
              string calculationID = e.Objects["CalculationID"];
              if ((calculationType == "RTC") && (calculationID == CalculationID.ToString()))
                doRefresh = true;
            }
            else if (e.Objects.ContainsKey("TaxPeriodID"))
            {
              // Here the window variable is reused to hold the tax period ID for the comparison.
              window = e.Objects["TaxPeriodID"];
              if (window == CalculationID.ToString())
                doRefresh = true;
            }
          } // if (e.Objects.ContainsKey("Window"))

          if (doRefresh)
            DoRefresh();

          // Navigation runs after any refresh, so the cell is selected in the reloaded grid.
          if (doNavigate)
          {
            // A non-numeric ItemID throws here and ends in the catch below, so no cell is
            // selected.
            long itemID = Convert.ToInt64(e.Objects["ItemID"]);
            string qualifier = e.Objects["Qualifier"];
            SelectCell(itemID, qualifier);
          }
        }
      }
      catch (Exception ex)
      {
        // Every failure in the handler is reported at medium severity and is not rethrown.
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
    {
      Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);

      if (data != null)
      {
        // Options and the income category list ("cicl" elements) are parsed from the whole reply.
        localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);

        localData["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");

        // The CBC element is found by the element name a new CBC instance reports, and both the
        // CBC record and its group are built from that one node.
        XPathNavigator ele = data.SelectSingleNode(new CBC().XmlElementName);
        localData["CBC"] = XmlHelpers.CreateFromXML<CBC>(ele);
        localData["CBC Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(ele);
      }

      return localData;
    }
    protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
    {
      Dictionary<string, object> localData = base.ProcessRowLocalData(rowIndex, data);

      if (data != null)
      {
        // Each row stores its annotation, move, add/delete and validation settings under fixed
        // keys for later lookup.
        localData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
        localData["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
        localData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
        localData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
      }

      return localData;
    }

    // Menus
    protected override object GetPrintExportOptions()
    {
      // An empty dictionary means this view offers no extra print or export options.
      var returnValue = new Dictionary<CalculationSelection, string>();
      return returnValue;
    }
    protected override CalculationSelection GetSelectPrintCalculations()
    {
      AccCalculationSelector calcSelector = new AccCalculationSelector
      {
        AllowRoyalty = true,
        AllowCBC =this.ThisCalcOptions.CBCAvailable
      };

      // Cancelling the dialog returns 0, which the caller receives as no calculations selected.
      return calcSelector.ShowDialog(this) == DialogResult.OK ? calcSelector.SelectedCalculations : 0;
    }

    protected override CalculationSelection GetSelectExportCalculations()
    {
      // Unlike printing, exporting also lets the user choose the workbook.
      AccCalculationSelector calcSelector = new AccCalculationSelector
      {
        AllowRoyalty = true,
        AllowWorkbook = true,
        AllowCBC = this.ThisCalcOptions.CBCAvailable
      };

      return calcSelector.ShowDialog(this) == DialogResult.OK ? calcSelector.SelectedCalculations : 0;
    }

    /// <summary>
    /// Underscores in the calculation type become spaces: company "Co", type "A_B", period "P1"
    /// give "Co - A B - P1.xlsx".
    /// </summary>
    protected override string GetIndividualExportFileName() => ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";

    protected override string GetWorkbookExportFileName() => ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";

    protected override string GetCombinedExportFileName() => ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";

    // Private functions
    private void LoadLists()
    {
      ParseReceivedXML(Utils.ServerPostCall<string>("RTC/GetRTCXML", new Dictionary<string, object>
        {
            { "TaxPeriodID", CalculationID },
            { "LockInfo", LockInfo },
            {
                "Roles",
                Program.Roles
            }
        }));

      // The lock ID is copied into LockInfo only after the server call returns.
      LockInfo.LockID = ThisLock.ID;

      // These casts throw if the keys are missing, so the parsed reply must contain the options
      // and CBC group.
      ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
      ThisCBCGroup = (Group)LocalData["CBC Group"];

      Workflow();
    }

    private void Workflow()
    {
      // Layout stays suspended while many items change, and the finally block resumes it even if a
      // step throws.
      tsMain.SuspendLayout();

      try
      {
        groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
        glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;

        cbcToolStripMenuItem.Visible = ThisCalcOptions.CBCAvailable;
        groupCBCToolStripMenuItem.Visible = ThisCalcOptions.CBCAvailable && ThisCalcOptions.GroupCBCAvailable;
        trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

        txtState.Text = ThisCalcOptions.State;

        // All editing and review buttons are hidden first, and the role blocks below only switch
        // them on, so a user with several roles gets the union of their buttons.
        btnAddNew.Visible = false;
        // Add, delete, up and down are disabled here and no role block enables them, so they stay
        // disabled until code elsewhere turns them on.
        btnAddNew.Enabled = false;
        btnDelete.Visible = false;
        btnDelete.Enabled = false;
        btnUp.Visible = false;
        btnUp.Enabled = false;
        btnDown.Visible = false;
        btnDown.Enabled = false;
        btnAddComment.Visible = false;
        btnAttachFile.Visible = false;
        btnCalculationDocuments.Visible = false;
        tssReview.Visible = false;
        btnReviewComments.Visible = false;
        tsbTryDeCalc.Visible = ThisCalcOptions.IsDesignatedEntity;

        Editable = ThisCalcOptions.Editable;

        if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
        {
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;

          if (ThisCalcOptions.AllowReviewComments)
          {
            tssReview.Visible = true;
            btnReviewComments.Visible = true;
          }
        }

        if (Program.Roles.Contains("Preparer") && Editable)
        {
          btnAddNew.Visible = true;
          btnDelete.Visible = true;
          btnUp.Visible = true;
          btnDown.Visible = true;
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;

          if (ThisCalcOptions.AllowReviewComments)
          {
            tssReview.Visible = true;
            btnReviewComments.Visible = true;
          }
        }

        if (Program.Roles.Contains("Reviewer") && Editable)
        {
          btnAddNew.Visible = true;
          btnDelete.Visible = true;
          btnUp.Visible = true;
          btnDown.Visible = true;
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
        }

        // An Approver sees review comments on a "Reviewed" calculation even when it is not
        // editable.
        if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
        {
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
        }

        if (Program.Roles.Contains("Approver") && Editable)
        {
          btnAddNew.Visible = true;
          btnDelete.Visible = true;
          btnUp.Visible = true;
          btnDown.Visible = true;
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
        }


        // An External Reviewer on an "Approved" calculation can comment, attach and open
        // documents, but gets no row-editing buttons.
        if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
        {
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
        }

        // This check runs last, so a rolled-back calculation hides the row-editing buttons
        // whatever roles granted them.
        if (ThisCalcOptions.RolledBack)
        {
          btnAddNew.Visible = false;
          btnDelete.Visible = false;
          btnUp.Visible = false;
          btnDown.Visible = false;
        }
      }
      finally
      {
        tsMain.ResumeLayout();
      }
    }

    private void PopulateGrid(bool doRedraw)
    {
      DrawGrid(dgvRTC, doRedraw, false);

      // A full redraw disables the row-editing buttons again, so they are never left enabled after
      // the grid is rebuilt.
      if (doRedraw)
      {
        btnAddNew.Enabled = false;
        btnDelete.Enabled = false;
        btnUp.Enabled = false;
        btnDown.Enabled = false;
      }
    }
  }
}
