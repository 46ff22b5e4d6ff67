using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010.Windows;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTreeList;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.EventManager;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Helpers;
using RenveFen.Data.Objects;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Serialization.JsonNet;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Client.UserControls.Calculations.TaxReturn;
namespace RenveFen.Client.Forms;

public partial class MainForm
{
    /// <summary>
    /// This overload passes itemID 0 and an empty qualifier, so no navigate request is sent.
    /// </summary>
    [SuppressMessage("General",
        "S4144:Methods should not have identical implementations",
        Justification = "By Design.")]
    public void ShowTRDTC(
        int companyID,
        int trYearID,
        Guid lockID,
        bool newGroup = false) =>
            this.ShowTRDTC(
                companyID, 
                trYearID, 
                lockID,
                itemID: 0,
                qualifier: string.Empty,
                newGroup: newGroup);

    public void ShowTRDTC(
        int companyID,
        int trYearID,
        Guid lockID,
        long itemID,
        string qualifier,
        bool newGroup = false)
    {
        Dictionary<string, string> attributes = new()
        {
            { "RequestedWindowType", "TRDTC" },
            { "TRYearID", trYearID.ToString() }
        };

        // An open window is matched on window type plus TRYearID. With newGroup true, an existing
        // window is not reused and a new one opens in its own group.
        if (!this.BringWindowToFront(attributes, newGroup))
        {
            // Not Already Open, so open a new one
            DTCControl dtcControl = new DTCControl()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CurrentTRYearID = trYearID
            };

            dtcControl.Initialise();

            if (!dtcControl.CanShow(this))
            {
                // If CanShow refuses, the method returns here, so no navigation request is sent
                // either.
                return;
            }

            this.AddDocument(dtcControl, newGroup);

            // CheckMapping runs only after the control has been added as a document.
            dtcControl.CheckMapping();
        }

        // Zero means no target item. The navigate request is sent whether the window was just
        // opened or only brought to the front.
        if (itemID != 0)
        {
            RefreshData rData = new(nameof(MainForm) + "-" + nameof(MainForm.ShowTRDTC))
            {
                "TRDTC-NAVIGATE",
                { "TRYearID", trYearID.ToString() },
                { "ItemID", itemID.ToString() },
                { "Qualifier", qualifier }
            };

            Program.DoRefresh(rData);
        }
    }

    public void ShowTRJournal(
        int companyID, int trYearID, Guid lockID, bool newGroup = false)
    {
        Dictionary<string, string> attributes = new()
        {
            { "RequestedWindowType", "TRJournal" },
            { "TRYearID", trYearID.ToString() }
        };

        if (!this.BringWindowToFront(attributes, newGroup))
        {
            // Not Already Open, so open a new one
            JournalControl dtcControl = new JournalControl()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CurrentTRYearID = trYearID
            };

            dtcControl.Initialise();

            // If CanShow refuses, nothing is added and the user gets no message from this method.
            if (dtcControl.CanShow(this))
            {
                this.AddDocument(dtcControl, newGroup);
            }
        }
    }

    public void ShowTRTrialBalance(
        int companyID, int trYearID, Guid lockID, bool newGroup = false)
    {
        Dictionary<string, string> attributes = new()
        {
            { "RequestedWindowType", "TrialBalance" },
            { "CalculationType", "TR" },
            { "CalculationID", trYearID.ToString() }
        };

        // Trial balance windows are matched on calculation type "TR" and the tax-return year as
        // CalculationID. No CanShow check is made before adding.
        if (!this.BringWindowToFront(attributes, newGroup))
        {
            // Not Already Open, so open a new one
            TrialBalanceControl trialBalance = new TrialBalanceControl()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CalculationID = trYearID
            };

            trialBalance.Initialise();

            this.AddDocument(trialBalance, newGroup);
        }
    }

    public void ShowTRWorkbook(
        int companyID,
        int trYearID,
        Guid lockID,
        bool newGroup = false) =>
            this.ShowTRWorkbook(
                companyID,
                trYearID,
                lockID,
                sheetLocation: string.Empty,
                newGroup: newGroup);

    public void ShowTRWorkbook(
        int companyID,
        int trYearID,
        Guid lockID,
        string sheetLocation,
        bool newGroup = false)
    {
        Dictionary<string, string> attributes = new()
        {
            { "RequestedWindowType", "Workbook" },
            { "CalculationType", "TR" },
            { "CalculationID", trYearID.ToString() }
        };

        if (!this.BringWindowToFront(attributes, newGroup))
        {
            // Not Already Open, so open a new one
            WorkbookControl workbook = new WorkbookControl()
            {
                CurrentLockId = lockID,
                CurrentCompanyId = companyID,
                CalculationID = trYearID
            };

            workbook.Initialise();

            this.AddDocument(workbook, newGroup);
        }

        // Null, empty or whitespace locations skip navigation and only open or focus the workbook.
        if (!string.IsNullOrWhiteSpace(sheetLocation))
        {
            RefreshData rData = new(nameof(MainForm) + "-" + nameof(MainForm.ShowTRWorkbook))
            {
                "WORKBOOK-NAVIGATE",
                { "CalculationType", "TR" },
                { "CalculationID", trYearID.ToString() },
                { "Cell", sheetLocation }
            };

            Program.DoRefresh(rData);
        }
    }

    [SuppressMessage("Design", "S1144:Unused private types or members should be removed", Justification = "By Design, Set by Event")]
    void MenuItemOnItemClick_FileOpen(object sender, ItemClickEventArgs e)
    {
        try
        {
            NewTaxCalculationWizard tcw = new NewTaxCalculationWizard();
            _ = tcw.ShowDialog(this);
            // The dialog result is ignored, and only a new calculation ID decides whether to open
            // it. The company ID is assumed to be set whenever the ID is.
            if (tcw.NewCalculationID.HasValue)
            {
                Program.MainTCForm.ShowCTC(
                    tcw.NewCalculationCompanyID!.Value, 
                    tcw.NewCalculationID!.Value);
            }
        }
        catch (Exception exception)
        {
            // Errors are reported here rather than escaping the menu event handler.
            Program.HandleError(exception, Program.Severity.Medium, null);
        }
    }

    public void ShowOverview()
    {
        try
        {
            Dictionary<string, string> attributes = new()
            {
                { "RequestedWindowType", "Overview" }
            };

            if (!this.BringWindowToFront(attributes, false))
            {
                OverviewControl oc = new();

                var tab = this.AddDocument(oc, false) as Document;
                tab.Properties.ShowPinButton = DefaultBoolean.True;
                // Pinning, focusing, activating and selecting happen only when the tab is first
                // created, so an existing tab keeps its current state.
                tab.Pinned = true;

                tab.Form!.Focus();
                tab.Manager!.View!.ActivateDocument(oc);
                ((IBaseViewController)this.tvMain.Controller).Activate(tab);
                this.tvMain.Controller.Select(tab);
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium, null);
        }
    }

    void MenuItemOnItemClick_Overview(object sender, ItemClickEventArgs e)
    {
        this.ShowOverview();

        Dictionary<string, string> attributes = new()
        {
            { "RequestedWindowType", "Overview" }
        };
        // Once ShowOverview has run, the tab exists, so this call brings it to the front.
        _ = this.BringWindowToFront(attributes, false);
    }

#if RENVEFEN_OTHER_VERSION // another version of the provider-linking members (AdService/GlobalBusyForm); the built copies are in MainForm.AuthenticationLinking.cs and MainForm.AuthenticationMenuUpdates.cs
    /// <summary>
    /// This is an async void event handler, so every exception is caught here. Anything escaping
    /// would reach the synchronisation context rather than a caller.
    /// </summary>
    async void MenuItemOnItemClick_LinkActiveDirectory(object sender, ItemClickEventArgs e)
    {
        logger.Trace("Linking to Active Directory");

        GlobalBusyForm gbf = null;
        try
        {
            gbf = GlobalBusyForm.ShowGlobalBusy(Program.MainTCForm);

            AdService ldapService = new AdService();
            ldapService.ProvidedAccount =
                AccountMaintenanceDAP.SlimUserAccount(Program.ActiveAccount);

            // When hasAccount is true, the issue handler runs and this flow stops; the handler
            // restarts the link flow or shows the message.
            bool hasAccount = await ldapService.HasAccountAsync();
            if (hasAccount)
            {
                // The busy form is hidden before the linking-issue handler runs, because that
                // handler can show a modal message box and a new login. A busy form is shown again
                // afterwards.
                GlobalBusyForm.HideGlobalBusy(gbf);
                await this.HandleAuthenticationLinkingIssue(
                    "Selected user's AD account not unique",
                    AuthenticationProviders.ActiveDirectory);

                GlobalBusyForm.ShowGlobalBusy(Program.MainTCForm, "Re-displaying links form...");
                return;
            }

            string adUsername = await ldapService.GetAccountNameAsync();
            bool hasPassword = await ldapService.AccountHasPasswordAsync();

            if (!hasPassword)
            {
                GlobalBusyForm.HideGlobalBusy(gbf);
                await this.HandleAuthenticationLinkingIssue(
                    "Selected user's AD account does not have a password",
                    AuthenticationProviders.ActiveDirectory);

                GlobalBusyForm.ShowGlobalBusy(Program.MainTCForm, "Re-displaying links form...");
                return;
            }

            bool linkedSuccessfully =
                await AccountMaintenanceDAP.LinkActiveDirectoryAccount(
                    Program.ActiveAccount.ID, adUsername);

            if (linkedSuccessfully)
            {
                await this.DisplayAndUpdateSuccessfulLink(AuthenticationProviders.ActiveDirectory);
            }
            else
            {
                this.DisplayAndUpdateUnsuccessfulLink(AuthenticationProviders.ActiveDirectory);
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex);

            Program.HandleError(ex, Program.Severity.Medium, null);
        }
        finally
        {
            // Runs on every path, including early failures where gbf is still null.
            GlobalBusyForm.HideGlobalBusy(gbf);
        }
    }

    async Task UpdateMenuStripAndPublishLinkedEvent(AuthenticationProviders authProviderLinked, bool isLinked = true)
    {
        this.UpdateMenuStripAuthenticationProviders(authProviderLinked);

        ActiveAuthenticationProvidersChangedEvent aapcEvent =
            new ActiveAuthenticationProvidersChangedEvent(
                authProviderLinked,
                isLinked: isLinked);

        logger.Debug("Publishing Link update ...");

        await Program.PublishEvent(aapcEvent);

        logger.Debug("Link update published ...");
    }

    async void MenuItemOnItemClick_LinkEntraID(object sender, ItemClickEventArgs e)
    {
        GlobalBusyForm gbf = null;
        try
        {
            gbf = GlobalBusyForm.ShowGlobalBusy(Program.MainTCForm);

            AuthenticationWindowForm awForm = new AuthenticationWindowForm();

            string selectedUser =
                await awForm.IPCAdapter.ObtainAccessToken(
                    Program.ActiveAccount.UPN);

            // An empty result or the active account's own UPN counts as the same user. Any other
            // UPN is handled as a non-unique account.
            if (selectedUser == string.Empty ||
                selectedUser == Program.ActiveAccount.UPN)
            {
                bool linkedSuccessfully =
                    await AccountMaintenanceDAP.LinkMicrosoftIDAccount(
                        Program.ActiveAccount.ID,
                        awForm.M365Info.UserObjectID);

                if (linkedSuccessfully)
                {
                    await this.DisplayAndUpdateSuccessfulLink(AuthenticationProviders.EntraID);
                }
                else
                {
                    this.DisplayAndUpdateUnsuccessfulLink(AuthenticationProviders.EntraID);
                }
            }
            else
            {
                await this.HandleAuthenticationLinkingIssue(
                    "Selected user's Entra Id account not unique",
                    AuthenticationProviders.EntraID);

                GlobalBusyForm.ShowGlobalBusy(Program.MainTCForm, "Re-displaying links form...");
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex);

            Program.HandleError(ex, Program.Severity.Medium, null);
        }
        finally
        {
            GlobalBusyForm.HideGlobalBusy(gbf);
        }
    }

    async Task HandleAuthenticationLinkingIssue(
        string exceptionMessage, AuthenticationProviders authProvider)
    {
        // Clear Active Account
        string originalActiveAccount = Program.ActiveAccount.UPN;
        // The UPN is captured before ActiveAccount is cleared, because the link clearing below and
        // the later relink check both need it.
        Program.ActiveAccount = null;
        // This flag stays true through link clearing, the three publishes and the login request,
        // and is reset only after RequestLogin completes.
        Program.IsAccountUnlinking = true;

        GlobalBusyForm.ShowGlobalBusy(
            Program.MainTCForm, "Clearing AD Links");
        await AccountMaintenanceDAP.ClearAllLinkedAccounts(
            originalActiveAccount);
        GlobalBusyForm.ShowGlobalBusy(
            Program.MainTCForm, "Logging out of Tax|Bravelin");

        // The menu is refreshed and an event saying the provider is no longer linked is published
        // for each of the three providers, in this order, before login is requested.
        await this.UpdateMenuStripAndPublishLinkedEvent(
            AuthenticationProviders.ActiveDirectory, isLinked: false);

        await this.UpdateMenuStripAndPublishLinkedEvent(
            AuthenticationProviders.EntraID, isLinked: false);

        await this.UpdateMenuStripAndPublishLinkedEvent(
            AuthenticationProviders.GoogleSso, isLinked: false);

        // Trigger Login Process
        await Program.RequestLogin();
        Program.IsAccountUnlinking = false;

        // When the cleared account had a UPN, the Active Directory link flow is restarted instead
        // of showing the message, even for an Entra ID issue. That handler is async void, so this
        // method returns without waiting for it; the null sender and args are unused there.
        if (string.IsNullOrWhiteSpace(originalActiveAccount) == false)
        {
            GlobalBusyForm.ShowGlobalBusy(Program.MainTCForm, "Linking AD");

            this.MenuItemOnItemClick_LinkActiveDirectory(null, null);
        }
        else
        {
            DevExpress.XtraEditors.XtraMessageBox.Show(this, exceptionMessage,
                authProvider.GetEnumDescription() + " Link Error",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    async Task DisplayAndUpdateSuccessfulLink(AuthenticationProviders authProvider)
    {
        // The message box is modal, so the menu refresh and the event publish run only after the
        // user dismisses it.
        DevExpress.XtraEditors.XtraMessageBox.Show(
            this,
            authProvider.GetEnumDescription() + " successfully linked to account",
            authProvider.GetEnumDescription() + " Link Success",
            MessageBoxButtons.OK, MessageBoxIcon.Information);

        this.UpdateMenuStripAuthenticationProviders(authProvider);

        ActiveAuthenticationProvidersChangedEvent aapcEvent =
            new(authProvider, isLinked: true);

        logger.Debug("Publishing Link update ...");

        await Program.PublishEvent(aapcEvent);

        logger.Debug("Link update published ...");
    }

#endif
    void DisplayAndUpdateUnsuccessfulLink(AuthenticationProviders authProvider)
    {
        DevExpress.XtraEditors.XtraMessageBox.Show(
            this,
            "Unable to link " +
            authProvider.GetEnumDescription() +
            " to account",
            authProvider.GetEnumDescription() +
            " Link Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Asterisk);
    }

#if RENVEFEN_OTHER_VERSION // another version of the provider-linking members (AdService/GlobalBusyForm); the built copies are in MainForm.AuthenticationLinking.cs and MainForm.AuthenticationMenuUpdates.cs
    async void UpdateMenuStripAuthenticationProviders(
        ActiveAuthenticationProvidersChangedEvent e)
    {
        this.riAPs_Modules_PelbeNex.Columns.Clear();

        this.BeginUpdate();
        // ToList takes a snapshot so the loop never enumerates the collection it is removing from.
        foreach (string s in this.riAPs_Modules.Items.ToList())
        {
            this.riAPs_Modules.Items.Remove(o: s);
        }
        this.EndUpdate();

        if (Program.ActiveAccount.HasPassword == false)
        {
            this.locatePasswordMenuItem.Visible = false;
            this.setPasswordMenuItem.Visible = true;
        }
        else
        {
            this.locatePasswordMenuItem.Visible = true;
            this.setPasswordMenuItem.Visible = false;
        }
        // The modules group is enabled when the account has a password, or when it has none but
        // Active Directory or Entra ID has just been linked. A Google SSO link alone leaves it
        // disabled.
        this.modulesRibbonPageGroup.Enabled =
            Program.ActiveAccount.HasPassword ||
            (!Program.ActiveAccount.HasPassword && e.IsLinked &&
                (e.AuthenticationProvider is
                    AuthenticationProviders.ActiveDirectory or
                    AuthenticationProviders.EntraID));
    }

    void UpdateMenuStripAuthenticationProviders(
        AuthenticationProviderUnlinkedEvent e)
    {
        // The loop below then removes every remaining entry as well, so the list ends up empty
        // whichever provider was unlinked.
        this.riAPs_Modules.Items.Remove(item: e.AuthenticationProvider);

        this.BeginUpdate();
        foreach (string s in this.riAPs_Modules.Items.ToList())
        {
            this.riAPs_Modules.Items.Remove(o: s);
        }
        this.EndUpdate();
    }
#endif
}
