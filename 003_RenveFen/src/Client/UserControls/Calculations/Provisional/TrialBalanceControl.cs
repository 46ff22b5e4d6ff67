/*
 * Adapts the shared trial balance control to provisional calculations. The constructor tags the
 * control with calculation type "PH", and the overrides add Go-menu entries, fill lock and
 * identity data, react to refresh broadcasts and report options taken from ThisCalcOptions. Each
 * menu click passes CurrentCompanyID and CalculationID to a matching Show method on
 * Program.MainTCForm and sends any exception to Program.HandleError. AddGoMenuItems creates the
 * royalties submenu that Workflow later shows or hides, so AddGoMenuItems must run before
 * Workflow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Provisional;

public class TrialBalanceControl : Base.TrialBalanceControl
{
    public TrialBalanceControl()
    {
        InitializeComponent();
        CalculationType = "PH";
    }

    protected override void AddGoMenuItems()
    {
        BarButtonItem btnSummaryItem, btnCtcItem, royaltiesRtcItem, btnWorkbookItem;
        // The base class adds its own Go-menu items before the provisional ones below.
        base.AddGoMenuItems();

        try
        {
            // BeginUpdate is paired with EndUpdate in the finally block, so the bar menu leaves
            // update mode even if adding an item throws.
            barMenu.BeginUpdate();

            // First add Summary Button
            btnSummaryItem = new BarButtonItem(bmMergedReport, "&Summary");
            btnSummaryItem.ItemClick += btnSummary_Click;
            btnGo.AddItem(btnSummaryItem);

            // Now add CTC Button
            btnCtcItem = new BarButtonItem(bmMergedReport, "&CTC");
            btnCtcItem.ItemClick += btnCTC_Click;
            btnGo.AddItem(btnCtcItem);

            // Now add Royalties Button
            royaltiesMenu = new BarSubItem(bmMergedReport, "&Royalties");
            btnGo.AddItem(royaltiesMenu);

            // Now add RTC Button
            royaltiesRtcItem = new BarButtonItem(bmMergedReport, "&RTC");
            royaltiesRtcItem.ItemClick += btnRTC_Click;
            royaltiesMenu.AddItem(royaltiesRtcItem);

            // Now add Workbook Button
            btnWorkbookItem = new BarButtonItem(bmMergedReport, "&Workbook");
            btnWorkbookItem.ItemClick += btnWorkbook_Click;
            btnGo.AddItem(btnWorkbookItem);
        }
        finally
        {
            barMenu.EndUpdate();
        }
    }

    private void btnSummary_Click(object? sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowProvHeader(CurrentCompanyID, CalculationID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void btnCTC_Click(object? sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowProvCTC(CurrentCompanyID, CalculationID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void btnRTC_Click(object? sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowProvRTC(CurrentCompanyID, CalculationID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void btnWorkbook_Click(object? sender, EventArgs e)
    {
        try
        {
            // Unlike the other three views, the workbook also receives the ID of the lock held by
            // this window.
            Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    #region ITaxCalcWindow Members

    public override string Title => ThisCalcOptions.Title;

    protected override void FormSetup()
    {
        base.FormSetup();

        // The lock is described as a company-level lock on the "PTB" screen for the current
        // company, separate from the "PH" calculation type set in the constructor.
        LockInfo.LockID = CurrentLockID;
        LockInfo.CalculationType = "Company";
        LockInfo.ItemID = CurrentCompanyID;
        LockInfo.Screen = "PTB";

        // The ProvHeaderID entry holds CalculationID as text, the same form RefreshForm compares
        // incoming messages against.
        _identity = new Dictionary<string, string>
        {
            { "CompanyID", CurrentCompanyID.ToString() },
            { "ProvHeaderID", CalculationID.ToString() },
            { "Window", "ProvTrialBalance" }
        };
    }

    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
    {
        try
        {
            base.RefreshForm(sender, e);

            var refresh = false;
            // A reload needs a broadcast carrying both a CALCULATION-STATE-CHANGED key and a
            // ProvHeaderID key. A null Objects map or any other message leaves the window as the
            // base refresh left it.
            if (e.Objects != null && e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("ProvHeaderID"))
            {
                // The comparison is by string. For example, CalculationID 42 matches only the
                // value "42", so an ID sent with padding or other formatting would not trigger a
                // reload.
                if (e.Objects["ProvHeaderID"] == CalculationID.ToString())
                {
                    refresh = true;
                }
            }

            if (refresh)
                DoRefresh();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    protected override void Workflow()
    {
        base.Workflow();
        // This line throws if royaltiesMenu is still null, which is the case when AddGoMenuItems
        // has not run yet.
        royaltiesMenu.Visibility = ThisCalcOptions.RoyaltyAvailable ? BarItemVisibility.Always : BarItemVisibility.Never;
    }

    #endregion

    public override GeneralCalcOptions GetCalcOptions()
    {
        return ThisCalcOptions;
    }

    public override CalculationSelection GetCalculationTypeSelection()
    {
        return CalculationSelection.ProvTrialBalance;
    }

    public override bool HasTrialBalance()
    {
        // Whether a trial balance is available comes straight from the loaded options, with no
        // further check.
        return ThisCalcOptions.TBAvailable;
    }

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// The field is created in AddGoMenuItems, not in InitializeComponent, so it stays null until
    /// the Go menu is built.
    /// </summary>
    private BarSubItem royaltiesMenu;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
    }

    #endregion
}
