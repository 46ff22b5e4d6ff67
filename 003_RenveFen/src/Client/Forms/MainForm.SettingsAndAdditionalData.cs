/*
 * Menu handlers on the main form that open tax-year managers, settings dialogs and "additional
 * data" schema editors. The tax-year handlers first ask BringWindowToFront to find an open window
 * by a "RequestedWindowType" key, and create and dock a new control only when none is found. The
 * four additional-data handlers each pass a reference code, a default title and a property
 * selector to EditAdditionalDataSchema. That method reads the stored schema from the server, lets
 * the user edit it, writes it back and registers it for the target type. When it reports success,
 * the handler asks Program.DoRefresh to update the windows that show that data.
 */
using DevExpress.Docs.Extensions;
using DevExpress.Docs.Presenter.Services;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Client.Forms.Base.Dialogs;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using MoreLinq;
using DevExpress.Utils;
namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {
        #region Window Openers

        void MenuItemOnItemClick_TaxYears(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The window-type key is how an already open manager is found; "TaxYearManager"
                // identifies this one.
                Dictionary<string, string> args_Find = new Dictionary<string, string> { { "RequestedWindowType", "TaxYearManager" } };
                bool bFound = BringWindowToFront(args_Find);
                // When a matching window was brought forward, returning here keeps a second
                // tax-year manager from being docked.
                if (bFound) { return; }

                TaxYearControl newControl = new TaxYearControl();
                AddDocument(newControl);
            }
            catch (Exception exception)
            { Program.HandleError(exception, Program.Severity.Medium); }
        }

        void MenuItemOnItemClick_ProvisionalTaxYears(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Uses its own key, "ProvTaxYearManager", so the provisional manager and the
                // regular tax-year manager are tracked separately.
                Dictionary<string, string> args_Find = new Dictionary<string, string> { { "RequestedWindowType", "ProvTaxYearManager" } };
                bool bFound = BringWindowToFront(args_Find);
                if (bFound) { return; }

                ProvTaxYearControl newControl = new ProvTaxYearControl();
                AddDocument(newControl);
            }
            catch (Exception exception)
            { Program.HandleError(exception, Program.Severity.Medium); }
        }

        void MenuItemOnItemClick_Usersettings(object sender, ItemClickEventArgs e)
        {
            UserSettingsEditDialog edit = new UserSettingsEditDialog();
            // Passing this form as owner makes the dialog modal over the main window.
            edit.ShowDialog(this);
        }

        void MenuItemOnItemClick_Preferences(object sender, ItemClickEventArgs e)
        {
            UserSettingsEditDialog edit = new UserSettingsEditDialog();
            edit.ShowDialog(this);
        }


        void MenuItemOnItemClick_SystemAdminWebServiceSettings(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The current user is handed to the editor in an object array, the form's argument
                // convention.
                object[] args = new object[]
                    { Program.CurrentUser };
                // The named argument turns on system-admin settings mode in the service editor.
                AdvServiceEditorForm advForm = new AdvServiceEditorForm(args, new Helpers.Integration.AdvancedHttpRequestSettings("URL Here"),
                    isInSystemAdminSettingsMode: true);
                advForm.ShowDialog();
            }
            catch (Exception exception)
            { Program.HandleError(exception, Program.Severity.Medium); }
        }


        void MenuItemOnItemClick_EmailServer(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Any exception from building or showing the email server dialog is passed to
                // Program.HandleError with medium severity rather than escaping the menu click.
                EmailServer emailServer = new EmailServer();
                emailServer.ShowDialog();
            }
            catch (Exception exception)
            { Program.HandleError(exception, Program.Severity.Medium); }
        }


        void MenuItemOnItemClick_AdditionalDataUsers(object sender, ItemClickEventArgs e)
        {
            // The selector and the property name "AdditionalData" name the same member and are
            // registered together, so a rename must change both.
            bool result = EditAdditionalDataSchema<User>(
                "UserJsonSchemaData",
                "User Data",
                x => x.AdditionalData,
                "AdditionalData"
            );
            // Refreshes only the user manager window, and only when the edit was saved.
            if (result)
                Program.DoRefresh(new Helpers.Objects.RefreshData(
                    new Dictionary<string, string>
                    { { "Window", "UserManager" }
                    }));
        }

        void MenuItemOnItemClick_AdditionalDataAccounts(object sender, ItemClickEventArgs e)
        {
            bool result = EditAdditionalDataSchema<Helpers.Integration.AccountDetails>(
                "AccountJsonSchemaData",
                "Account Data",
                x => x.AdditionalJsonData,
                "AdditionalJsonData"
            );
            // Asks for a refresh with both the "Window" and "SELF" keys set to "GLR".
            if (result)
                Program.DoRefresh(new Helpers.Objects.RefreshData(
                    new Dictionary<string, string>
                    {
                        { "Window", "GLR" },
                        { "SELF", "GLR" }
                    }
                ));
        }


        void MenuItemOnItemClick_AdditionalDataJournalsCredit(object sender, ItemClickEventArgs e)
        {
            // Credits and debits use separate reference codes, so the same Journal type carries
            // two independent schemas.
            bool result = EditAdditionalDataSchema<Helpers.Integration.Journal>(
                "JournalJsonSchemaDataCredit",
                "Journal Data - Credits",
                x => x.AdditionalJsonDataCredit,
                "AdditionalJsonDataCredit"
            );
            if (result)
                Program.DoRefresh(new Helpers.Objects.RefreshData(
                    new Dictionary<string, string>
                    {
                        { "Window", "GLR" },
                        { "SELF", "GLR" }
                    }
                ));
        }

        void MenuItemOnItemClick_AdditionalDataJournalsDebit(object sender, ItemClickEventArgs e)
        {
            bool result = EditAdditionalDataSchema<Helpers.Integration.Journal>(
                "JournalJsonSchemaDataDebit",
                "Journal Data - Debits",
                x => x.AdditionalJsonDataDebit,
                "AdditionalJsonDataDebit"
            );
            if (result)
                Program.DoRefresh(new Helpers.Objects.RefreshData(
                    new Dictionary<string, string>
                    {
                        { "Window", "GLR" },
                        { "SELF", "GLR" }
                    }
                ));
        }

        /// <summary>
        /// Returns false if the user cancels and true after saving and registering. Failures from
        /// the server calls are not caught here, and the calling handlers do not catch them either.
        /// </summary>
        bool EditAdditionalDataSchema<T>(
            string referenceCode,
            string defaultFormTitle,
            Func<T, string> dataAccessor,
            string targetProperty) where T : class
        {
            // 1) Fetch or initialize your structure
            var url = "Manager/GetReferenceCodeValue";
            // The reference code is the only lookup key, so each caller's code selects its own
            // stored schema.
            var request = new Dictionary<string, object>
        {
            { "ReferenceCode", referenceCode },
        };

            // When the deserializer yields null, for example for a JSON "null" payload, an empty
            // store is used, so a first-time edit starts from a blank schema.
            var storeData = JsonConvert
                                .DeserializeObject<Data.JsonSchemas.JsonSchemaStoreData>(
                                    Helpers.Utils.ServerPostCall<string>(url, request)
                                )
                            ?? new Data.JsonSchemas.JsonSchemaStoreData();

            // A stored title is kept. Only a missing or empty one is replaced, so a new user
            // schema opens titled "User Data".
            if (string.IsNullOrEmpty(storeData.FormTitle))
                storeData.FormTitle = defaultFormTitle;

            // 2) Show the editor
            var editResult = Client.UserControls.JsonSchemaEditors.JsonSchemaEditor
                                 .ShowEditorDialog(storeData, null);

            // Cancelling returns before anything is written or registered, so the server value and
            // the registry stay unchanged and callers skip the refresh.
            if (editResult.Cancelled)
                return false;

            // 3) Serialize & persist
            var instanceStr = JsonConvert.SerializeObject(editResult.Result);
            // Saves under the same reference code that was read above, so the next edit loads this
            // result.
            Helpers.Utils.ServerPostCall<string>(
                "Manager/AddOrUpdateHiddenReferenceCodeValue",
                new Dictionary<string, object>
                {
            { "ReferenceCode", referenceCode },
            { "NewValue", instanceStr }
                }
            );

            // 4) Convert and register template in the integration schema
            Helpers.Integration.Parameters.IntegrationSystemParameterRegistry.Instance.RegisterOrUpdateJsonSchema(
                new Helpers.Integration.Parameters.JsonSchemaRegistration<T>(
                    editResult.Result.GetSchema(),
                    dataAccessor,
                    targetProperty));

            // Reaching this point means the new value was posted and a registration for T was sent
            // to IntegrationSystemParameterRegistry, built from the edited schema, the selector
            // and the property name.
            return true;
        }
        #endregion
    }
}
