/*
 * Menu handlers on the main form that open settings dialogs, open manager documents, and edit the
 * JSON schemas behind the additional-data fields of users, accounts and journals. The manager
 * handlers (provisional tax years, tax return years, currencies) first ask BringWindowToFront for
 * an open window of the requested type, and only add a new control as a document when none was
 * brought forward. The settings handlers show modal dialogs. The additional-data handlers pass
 * their type, reference code, default title and property accessor to EditAdditionalDataSchema.
 * That method loads the stored schema from the server, lets the user edit it, saves it back and
 * registers it. It returns true only after a save, which tells the caller to send a refresh
 * request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using AutoMapper;
using DevExpress.Data.Filtering;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using ReflectionHelpers = RenveFen.Helpers.Utils.ReflectionHelpers;
using RenveFen.Forms.Base.Dialogs;
using RenveFen.Framework;
using RenveFen.Framework.Schemas;
using RenveFen.Framework.UserEntities;
using RenveFen.Data;
using RenveFen.Data.BR;
using RenveFen.Data.Common;
using RenveFen.Data.JsonSchemas;
using RenveFen.Data.Logging;
using RenveFen.Data.Projects;
using RenveFen.DataProviders.Database.Common;
using RenveFen.DataProviders.XpoProviders.Objects;
using RenveFen.Financial;
using RenveFen.Helpers.Integration;
using RenveFen.Helpers.Integration.Model;
using RenveFen.Helpers.Integration.Parameters;
using RenveFen.Helpers.Lang;
using RenveFen.Helpers.Managers;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.Security;
using RenveFen.Helpers.Thread;
using RenveFen.Helpers.Utils;
using RenveFen.Helpers.Van;
using RenveFen.Logic.Base.BusinessObjects;
using RenveFen.Logic.Managers;
using RenveFen.Logic.Objects;
using RenveFen.Reporting;
using RenveFen.Reporting.Objects;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Documents;
using RenveFen.UserControls.Editors.Base;
using RenveFen.UserControls.Editors.Dialogs;
using RenveFen.UserControls.General;
using RenveFen.UserControls.JsonSchemaEditors;
using RenveFen.UserControls.Managers;
using RenveFen.Utilities;
using RenveFen.Utilities.JsonSchema.Translation;
using RenveFen.Utilities.Win32;
using Tracer.Serilog.Attributes;
using Util = RenveFen.Helpers.Utils;
using Activator = System.Activator;
using AdvancedHttpRequestSettings = RenveFen.Helpers.Integration.AdvancedHttpRequestSettings;
using Environment = System.Environment;
using File = RenveFen.Helpers.Utils.File;
using Settings = RenveFen.Helpers.Properties.Settings;
using Timer = System.Windows.Forms.Timer;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Reuses an open provisional tax year manager if there is one, so repeated clicks do not
        /// stack duplicate documents.
        /// </summary>
        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_ProvisionalTaxYears(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Describes the wanted window for the lookup. A false result from
                // BringWindowToFront means nothing was brought forward, which is the cue to create
                // the control.
                Dictionary<string, string> WindowTypeData = new Dictionary<string, string>()
                {
                    {"RequestedWindowType", "ProvTaxYearManager"}
                };

                if (!BringWindowToFront(WindowTypeData))
                {
                    var newEntry = new UserControls.Managers.ProvTaxYearControl();
                    AddDocument(newEntry);
                }
            }
            catch (Exception ex)
            {
                // Failures go to HandleError rather than escaping the click event.
                ex.HandleError();
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_Usersettings(object sender, ItemClickEventArgs e)
        {
            try
            {
                UserSettingsEditDialog newSettingsPopUp = new UserSettingsEditDialog();
                // The main form is the owner, so the dialog is modal over it and this call blocks
                // until the dialog closes.
                newSettingsPopUp.ShowDialog(this);
            }
            catch (Exception ex)
            {
                // The exception is rethrown unchanged, so unlike most handlers here an error
                // leaves the click event.
                throw;
            }

        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_Preferences(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Opens the same dialog as the user settings entry, so both menu items lead to one
                // editor.
                UserSettingsEditDialog newSettingsPopUp = new UserSettingsEditDialog();
                newSettingsPopUp.ShowDialog(this);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_SystemAdminWebServiceSettings(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The editor receives an array holding only the current user and a new
                // AdvancedHttpRequestSettings built from a fixed string.
                var targetInstance = new RenveFen.Forms.Integration.AdvServiceEditorForm(new[] { Program.CurrentUser }, new AdvancedHttpRequestSettings("URL Here"));
                targetInstance.ShowDialog();
            }
            catch (Exception ex)
            {
                ex.HandleError();
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_EmailServer(object sender, ItemClickEventArgs e)
        {
            try
            {
                EmailServer newEmailServerSettingsWindow = new EmailServer();
                // Shown modally without an owner, so it blocks until closed.
                newEmailServerSettingsWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                ex.HandleError();
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_AdditionalDataUsers(object sender, ItemClickEventArgs e)
        {
            // Users keep their schema under "UserJsonSchemaData", and their data is read through
            // User.AdditionalData. A true result means a schema was saved, so a refresh tagged for
            // the user manager is sent.
            if (this.EditAdditionalDataSchema<User>("UserJsonSchemaData", "User Data", (x) => x.AdditionalData, nameof(User.AdditionalData)))
            {
                Program.DoRefresh(new RefreshData(new Dictionary<string, string>()
                { { "Window", "UserManager" } }));
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_AdditionalDataAccounts(object sender, ItemClickEventArgs e)
        {
            if (this.EditAdditionalDataSchema<AccountDetails>("AccountJsonSchemaData", "Account Data", (x) => x.AdditionalJsonData, nameof(AccountDetails.AdditionalJsonData)))
            {
                // Account and journal edits send the same refresh, carrying both a Window and a
                // SELF entry for "GLR".
                Program.DoRefresh(new RefreshData(new Dictionary<string, string>()
                { { "Window", "GLR"} ,{ "SELF", "GLR"} }));
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_AdditionalDataJournalsCredit(object sender, ItemClickEventArgs e)
        {
            // Credit and debit journal data use separate reference codes and properties, so each
            // side keeps its own schema.
            if (this.EditAdditionalDataSchema<Journal>("JournalJsonSchemaDataCredit", "Journal Data - Credits", (x) => x.AdditionalJsonDataCredit, nameof(Journal.AdditionalJsonDataCredit)))
            {
                Program.DoRefresh(new RefreshData(new Dictionary<string, string>()
                { { "Window", "GLR"} ,{ "SELF", "GLR"} }));
            }
        }

        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_AdditionalDataJournalsDebit(object sender, ItemClickEventArgs e)
        {
            if (this.EditAdditionalDataSchema<Journal>("JournalJsonSchemaDataDebit", "Journal Data - Debits", (x) => x.AdditionalJsonDataDebit, nameof(Journal.AdditionalJsonDataDebit)))
            {
                Program.DoRefresh(new RefreshData(new Dictionary<string, string>()
                { { "Window", "GLR"} ,{ "SELF", "GLR"} }));
            }
        }

        /// <summary>
        /// Round-trips one schema by reference code. It fetches, edits and saves the schema, then
        /// registers it against T. It returns false on cancel and true after a save, and rethrows
        /// any failure to the calling handler.
        /// </summary>
        [Trace(TraceLevel.Low)]
        private bool EditAdditionalDataSchema<T>(string referenceCode, string defaultFormTitle, Func<T, string> dataAccessor, string targetProperty) where T : class
        {
            try
            {
                var getReferenceCodeData = "Manager/GetReferenceCodeValue";
                var getReferenceCodeKeyValues = new Dictionary<string, object>();
                getReferenceCodeKeyValues.Add("ReferenceCode", referenceCode);
                // A server reply of JSON "null" deserializes to null, and the coalesce swaps in an
                // empty store. The editor therefore always gets an object, even for a reference
                // code that has never been saved.
                var referenceCodeValueData = JsonConvert.DeserializeObject<JsonSchemaStoreData>(Util.ServerPostCall<string>(getReferenceCodeData, getReferenceCodeKeyValues)) ?? new JsonSchemaStoreData();

                // A stored title takes priority. For example, an empty stored title with
                // defaultFormTitle "Journal Data - Debits" makes the editor show "Journal Data -
                // Debits".
                if (string.IsNullOrEmpty(referenceCodeValueData.FormTitle))
                {
                    referenceCodeValueData.FormTitle = defaultFormTitle;
                }

                var jsonSchemaData = JsonSchemaEditor.ShowEditorDialog(referenceCodeValueData);

                // On cancel nothing is posted or registered, and the caller skips its refresh.
                if (jsonSchemaData.Cancelled)
                {
                    return false;
                }

                // The edited result is serialized to a JSON string and posted as NewValue under
                // the same reference code, so the next fetch loads this version.
                var transmitData = JsonConvert.SerializeObject(jsonSchemaData.Result);

                //  Save Schema
                Util.ServerPostCall<string>("Manager/AddOrUpdateHiddenReferenceCodeValue", new Dictionary<string, object>()
                    {
                        {"ReferenceCode", referenceCode},
                        {"NewValue", transmitData}
                    });

                // Registration happens only after the save call returns. If the post throws, the
                // registry keeps its previous schema for T. The accessor and property name tell
                // the registry where the JSON for this schema is found on T.
                IntegrationSystemParameterRegistry.Instance.RegisterOrUpdateJsonSchema(
                    new JsonSchemaRegistration<T>(jsonSchemaData.Result.GetSchema(), dataAccessor, targetProperty));

                return true;
            }
            catch (Exception ex)
            {
                // Server, editor and registry errors are rethrown unchanged to the menu handler
                // that called this method.
                throw;
            }
        }

        /// <summary>
        /// Same reuse-or-create pattern as provisional tax years, for the tax return year manager.
        /// </summary>
        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_TaxReturnYears(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> WindowTypeData = new Dictionary<string, string>()
                {
                    {"RequestedWindowType", "TRYearManager"}
                };

                if (!BringWindowToFront(WindowTypeData))
                {
                    var newEntry = new UserControls.Managers.TRYearControl();
                    AddDocument(newEntry);
                }

            }
            catch (Exception ex)
            {
                ex.HandleError();
            }
        }

        #region Bravelin Settings
        /// <summary>
        /// Same reuse-or-create pattern, keyed by "CurrencyManager", opening a CurrencyControl when
        /// no currency manager is brought forward.
        /// </summary>
        [Trace(TraceLevel.Low)]
        private void MenuItemOnItemClick_Currencies(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> WindowTypeData = new Dictionary<string, string>()
                {
                    {"RequestedWindowType", "CurrencyManager"}
                };

                if (!BringWindowToFront(WindowTypeData))
                {
                    var newEntry = new UserControls.Managers.CurrencyControl();
                    AddDocument(newEntry);
                }
            }
            catch (Exception ex)
            {
                ex.HandleError();
            }
        }
        #endregion

    }
}
