/*
 * Adapts the base workbook control to tax returns (calculation type "TR") by overriding its setup,
 * data loading, refresh, workflow and menu hooks. FormSetup fills LockInfo and the identity map,
 * and GetXmlData sends LockInfo with the calculation to the server. The Go menu handlers and
 * SwitchToMapping open related windows through Program.MainTCForm for the current company and
 * calculation, passing the lock ID to all but CTC. Errors from menu clicks, refreshes and
 * spreadsheet recalculation go to Program.HandleError and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraSpreadsheet;
using SpreadsheetGear.Windows.Forms;
using Enums.NET;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;

using System.Runtime.CompilerServices;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class WorkbookControl : RenveFen.UserControls.Base.WorkbookControl
    {
#region Generated Component Code
/// <summary>
/// These menu items are created in AddGoMenuItems, not by the designer, so they stay null until
/// that method has run.
/// </summary>
private ToolStripMenuItem btnCTC;
private ToolStripMenuItem btnDTC;
private ToolStripMenuItem royaltiesMenu;
private ToolStripMenuItem btnRTC;
private ToolStripMenuItem btnJournal;
private ToolStripMenuItem btnTrialBalance;
private System.ComponentModel.IContainer components;
#endregion
 
	#region WorkbookControl Methods

    [TraceMethod()] [TraceArguments()]
	public WorkbookControl()
	{
		InitializeComponent();
		
        // Set after InitializeComponent; GetXmlData sends this value to the server as the
        // calculation type.
        this.CalculationType = "TR";
	}
	#endregion

	#region Workbook Template Methods


    [TraceMethod()] [TraceArguments()]
    protected override void AddGoMenuItems()
    {
        base.AddGoMenuItems();
        // The ampersand makes the following letter the item's keyboard mnemonic.
        btnCTC = new ToolStripMenuItem("&CTC");
        btnCTC.Click += new EventHandler(btnCTC_Click);
        btnGo.DropDownItems.Add(btnCTC);

        btnDTC = new ToolStripMenuItem("&DTC");
        btnDTC.Click += new EventHandler(btnDTC_Click);
        btnGo.DropDownItems.Add(btnDTC);

        // The Royalties item has no Click handler; it only holds the RTC item, and Workflow sets
        // its visibility.
        royaltiesMenu = new ToolStripMenuItem("&Royalties");
        btnGo.DropDownItems.Add(royaltiesMenu);
        
        // Without an ampersand this item has no mnemonic.
        btnRTC = new ToolStripMenuItem("RTC");
        btnRTC.Click += new EventHandler(btnRTC_Click);
        royaltiesMenu.DropDownItems.Add(btnRTC);

        btnJournal = new ToolStripMenuItem("&Journal");
        btnJournal.Click += new EventHandler(btnJournal_Click);
        btnGo.DropDownItems.Add(btnJournal);

        btnTrialBalance = new ToolStripMenuItem("&Trial Balance");
        btnTrialBalance.Click += new EventHandler(btnTrialBalance_Click);
        btnGo.DropDownItems.Add(btnTrialBalance);
    }

    [TraceMethod()] [TraceArguments()]
    private void btnCTC_Click(object sender, EventArgs e)
	{
        try
        {
            // CTC is opened without the lock ID, unlike the other Go menu targets.
            Program.MainTCForm.ShowTRCTC(CurrentCompanyId, CalculationID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    [TraceMethod()] [TraceArguments()]
    private void btnDTC_Click(object sender, EventArgs e)
	{
        try
        {
            Program.MainTCForm.ShowTRDTC(CurrentCompanyId, CalculationID, ThisLock.ID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    [TraceMethod()] [TraceArguments()]
    private void btnRTC_Click(object sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowTRRTC(CurrentCompanyId, CalculationID, ThisLock.ID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }
    [TraceMethod()] [TraceArguments()]
    private void btnJournal_Click(object sender, EventArgs e)
	{
        try
        {
            Program.MainTCForm.ShowTRJournal(CurrentCompanyId, CalculationID, ThisLock.ID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    [TraceMethod()] [TraceArguments()]
    private void btnTrialBalance_Click(object sender, EventArgs e)
	{
        try
        {
            Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyId, CalculationID, ThisLock.ID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }


    [TraceMethod()] [TraceArguments()]
    protected override void FormSetup()
    {
        base.FormSetup();
        // The lock is recorded against the company: CalculationType here is "Company" with ItemID
        // set to the company ID, unlike the control's own "TR" CalculationType.
        LockInfo.LockID = this.CurrentLockId;
        LockInfo.CalculationType = "Company";
        LockInfo.ItemID = this.CurrentCompanyId;
        LockInfo.Screen = "TWbk";
        // All values are strings; for company 12 and calculation 5 this holds CompanyID "12",
        // TRYearID "5" and Window "TRWorkbook".
        _identity = new Dictionary<string, string> {
            {"CompanyID", CurrentCompanyId.ToString()},
            {"TRYearID", CalculationID.ToString()},
            {"Window", "TRWorkbook"}
        };

    }
    
    
	public override string Title { [TraceMethod()][TraceArguments()] get => ThisCalcOptions.Title; }
    [TraceMethod()] [TraceArguments()]
    protected override void RefreshForm(object sender, [TraceParameter(ParameterType.Method)] RenveFen.Helpers.Events.RefreshWindowEventArgs e)
	{
        try
        {
            // The base refresh always runs; the check below only decides whether DoRefresh also
            // runs.
            base.RefreshForm(sender, e);
            var refresh = false;

            // Both keys must be present; a null Objects map or a missing key leaves refresh false.
            if (e.Objects != null && e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") && e.Objects.ContainsKey("TRYearID"))
            {
                // The match is a string comparison, so "5" matches calculation 5 but "05" does
                // not.
                if (e.Objects["TRYearID"] == CalculationID.ToString())
                    refresh = true;
            }

            if (refresh)
                DoRefresh();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
	}
    
    [TraceMethod()] [TraceArguments()]
    protected override Dictionary<string, object> ProcessUpdateLocalData([TraceParameter(ParameterType.Method)] XPathNavigator data)
    {
        // The TRYear entry is added only when XML data is given; with null data callers get the
        // base dictionary without it.
        var objects = base.ProcessUpdateLocalData(data);
        if (data != null)
        {
            objects["TRYear"] = XmlHelpers.ParseAndCreateFromXML<Data.TRYear>(data);
        }
        return objects;
    }

    [TraceMethod()] [TraceArguments()]
    protected override string GetXmlData()
    {
        // Relies on FormSetup having filled LockInfo, since the lock details are sent with the
        // request.
        return Helpers.Utils.ServerPostCall<string>("Workbook/GetWorkbookXML", 
            new Dictionary<string, object>()
            {
                { "CalculationType", CalculationType },
                { "CalculationID", CalculationID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            });
    }
    #endregion

    [TraceMethod()] [TraceArguments()]
    protected override void LoadLists()
    {
        // Adds nothing beyond the base lists.
        base.LoadLists();
    }

    [TraceMethod()] [TraceArguments()]
    protected override void Workflow()
    {
        base.Workflow();
        // Needs AddGoMenuItems to have run first, because royaltiesMenu is only assigned there.
        royaltiesMenu.Visible = ThisCalcOptions.RoyaltyAvailable;
        tssTaxReturn.Visible = true;
        tsslTaxReturn.Visible = true;

    }
    [TraceMethod()] [TraceArguments()]
    protected override void SwitchToMapping(Tuple<string, string> tagParts, long itemID)
    {
        // The tag's first part picks the target window and the second is the item code passed to
        // it.
        string itemCode = tagParts.Item2;

        // Any other tag prefix matches no case and does nothing.
        switch (tagParts.Item1)
        {
            // CTC gets only the item ID; the item code and lock ID are not passed.
            case "TRCTC":
                Program.MainTCForm.ShowTRCTC(CurrentCompanyId, CalculationID, itemID);
                break;
            case "TRRTC":
                Program.MainTCForm.ShowTRRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, itemCode);
                break;
            // TRRTCH opens the same RTC window with the same arguments as TRRTC.
            case "TRRTCH":
                Program.MainTCForm.ShowTRRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, itemCode);
                break;
            case "TRDTC":
                Program.MainTCForm.ShowTRDTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, itemCode);
                break;
        }
    }

    [TraceMethod()] [TraceArguments()]
    private void wbMain_Calculate(object sender, SpreadsheetGear.Windows.Forms.CalculateEventArgs e)
    {
        // Skipped in design mode so the designer does not run calculation handling.
        if (!DesignMode)
        {
            try
            {
                HandleCalculate(sender, e);
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }
    }


    [TraceMethod()] [TraceArguments()]
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    [TraceMethod()] [TraceArguments()]
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // Highlights are drawn after the base paint so they sit on top; this class's
        // RepaintHighlights is empty and is meant to be overridden.
        RepaintHighlights();
    }

    [TraceMethod()] [TraceArguments()]
    public virtual void RepaintHighlights()
    {

    }
}
}
