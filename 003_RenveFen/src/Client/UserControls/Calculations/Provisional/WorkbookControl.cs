/*
 * A provisional-calculation workbook view built on the base workbook control. Setup sets the
 * calculation type and the lock and identity details, and GetXmlData posts them to the server to
 * fetch the workbook XML. ProcessUpdateLocalData parses that XML into header, header values, tax
 * period and tax year entries, and LoadLists then caches the header values. Workflow relies on
 * that cache to decide menu visibility, so LoadLists must run first. Menu clicks and mapping tags
 * open screens on the main form using the current company and calculation IDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
  public class WorkbookControl : Base.WorkbookControl
  {
    /// <summary>
    /// Set by LoadLists; Workflow reads its count to hide the CTC and Royalties items.
    /// </summary>
    private List<ProvHeaderValue> ThisProvHeaderValues;
    private ToolStripMenuItem btnSummary;
    private ToolStripMenuItem btnCTC;
    private ToolStripMenuItem royaltiesMenu;
    private ToolStripMenuItem btnRTC;
    private ToolStripMenuItem btnTrialBalance;
    private IContainer components;

    public WorkbookControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// RTC and Trial Balance are nested under Royalties, which has no click handler and only groups
    /// them.
    /// </summary>
    protected override void AddGoMenuItems()
    {
      base.AddGoMenuItems();

      btnSummary = new ToolStripMenuItem("&Summary");
      btnSummary.Click += btnSummary_Click;

      btnCTC = new ToolStripMenuItem("&CTC");
      btnCTC.Click += btnCTC_Click;

      royaltiesMenu = new ToolStripMenuItem("&Royalties");

      btnRTC = new ToolStripMenuItem("&RTC");
      btnRTC.Click += btnRTC_Click;
      royaltiesMenu.DropDownItems.Add(btnRTC);

      btnTrialBalance = new ToolStripMenuItem("&Trial Balance");
      btnTrialBalance.Click += btnTrialBalance_Click;
      royaltiesMenu.DropDownItems.Add(btnTrialBalance);
    }

    /// <summary>
    /// Each click handler passes the current company and calculation IDs to the main form, and any
    /// exception goes to Program.HandleError instead of leaving the event handler.
    /// </summary>
    private void btnSummary_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowProvHeader(CurrentCompanyId, CalculationID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void btnCTC_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowProvCTC(CurrentCompanyId, CalculationID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void btnRTC_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowProvRTC(CurrentCompanyId, CalculationID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void btnTrialBalance_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowProvRTC(CurrentCompanyId, CalculationID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    public override string Title
    {
      get
      {
        // Returns an empty title rather than failing while the options are still unloaded.
        return this.ThisCalcOptions == null ? "" : this.ThisCalcOptions.Title;
      }
    }

    protected override void FormSetup()
    {
      base.FormSetup();
      // GetXmlData sends this value to the server as CalculationType.
      CalculationType = "PH";

      // The same LockInfo object is posted with every XML request, so it carries a company-level
      // lock for this screen.
      LockInfo.LockID = this.CurrentLockId;
      LockInfo.CalculationType = "Company";
      LockInfo.ItemID = CurrentCompanyId;
      LockInfo.Screen = "PWbk";

      _identity = new Dictionary<string, string> {
        { "CompanyID", CurrentCompanyId.ToString() },
        { "ProvHeaderID", CalculationID.ToString() },
        { "Window", "ProvWorkbook" }
      };
    }

    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
    {
      try
      {
        base.RefreshForm(sender, e);

        bool done = false;

        // Only a refresh that carries the state-changed key and this header's ID triggers a
        // reload; the ID is compared as a string, so calculation 42 matches "42". Any other event
        // gets only the base refresh.
        if (e.Objects != null && e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") && e.Objects.ContainsKey("ProvHeaderID") && e.Objects["ProvHeaderID"] == CalculationID.ToString())
          done = true;
        
        if (done)
        {
          DoRefresh();
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
    {
      Dictionary<string, object> local_data = base.ProcessUpdateLocalData(data);

      if (data != null)
      {
        // The header and its "phvl" values are read from the header element, while period and year
        // are read from the root; with null data only the base entries are returned.
        XPathNavigator new_data = data.SelectSingleNode(new ProvHeader().XmlElementName);

        local_data["ProvHeader"] = XmlHelpers.CreateFromXML<ProvHeader>(new_data);
        local_data["ProvHeaderValues"] = XmlHelpers.ParseAndCreateListFromXML<ProvHeaderValue>(new_data, "phvl");
        local_data["ProvTaxPeriod"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxPeriod>(data);
        local_data["ProvTaxYear"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxYear>(data);
      }

      return local_data;
    }

    protected override string GetXmlData()
    {
      return Utils.ServerPostCall<String>("Workbook/GetWorkbookXML", new Dictionary<string, object>() { { "CalculationType", CalculationType }, { "CalculationID", CalculationID }, { "LockInfo", LockInfo },  { "Roles", Program.Roles } });
    }

    protected override void LoadLists()
    {
      base.LoadLists();

      // The cast assumes ProcessUpdateLocalData stored a List<ProvHeaderValue> under this key.
      ThisProvHeaderValues = (List<ProvHeaderValue>)this.LocalData["ProvHeaderValues"];
    }

    protected override void Workflow()
    {
      // The Go menu is built only on the first Workflow call, so the royalty, TB and CBC flags
      // passed here come from the first load; CBCGroup?.ID passes null when there is no CBC group.
      if (myGoMenu == null)
      {
        myGoMenu = new Helpers.GoMenuHelper.GoMenuWinForms(GetBaseGoMenuAnchor(), Helpers.GoMenuHelper.GoMenuWinForms.GoMenuTypes.Provisional, ThisCompany, CalculationID, ThisLock.ID, ThisCalculation, ThisCompanyGroups, ThisTaxYear, ThisTaxPeriod, ThisCalcOptions.RoyaltyAvailable, ThisCalcOptions.TBAvailable, CalculationSelection.Workbook, ThisCalcOptions.CBCAvailable, CBCGroup?.ID);
        myGoMenu.HideWorkbookButton();
      }

      base.Workflow();

      royaltiesMenu.Visible = ThisCalcOptions.RoyaltyAvailable;

      // With no header values, CTC and Royalties are hidden even when the options allow royalties.
      if (ThisProvHeaderValues.Count == 0)
      {
        btnCTC.Visible = false;
        royaltiesMenu.Visible = false;
      }
    }

    protected override void SwitchToMapping(Tuple<string, string> tagParts, long itemID)
    {
      // The tag prefix picks the screen, and Item2 is forwarded for "PH", "PRTC" and "PRTCGV"; an
      // unknown prefix does nothing.
      switch (tagParts.Item1)
      {
        case "PH":
            Program.MainTCForm.ShowProvHeader(CurrentCompanyId, CalculationID, itemID, tagParts.Item2, false);

          break;
        case "PCTC":
          Program.MainTCForm.ShowProvCTC(CurrentCompanyId, CalculationID, itemID, false);

          break;
        case "PRTC":
        case "PRTCGV":
          Program.MainTCForm.ShowProvRTC(CurrentCompanyId, CalculationID, itemID, tagParts.Item2, false);

          break;
      };
    }

    protected override void Dispose(bool disposing)
    {
      // Designer components are disposed only on an explicit Dispose, not during finalization.
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets font-based autoscaling from a 6x13 base and a default size of 1143x733, with layout
    /// suspended while these are set.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(RenveFen.Client.UserControls.Calculations.Provisional.WorkbookControl));

      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "WorkbookControl";
      this.Size = new System.Drawing.Size(1143, 733);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
