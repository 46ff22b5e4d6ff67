/*
 * Ribbon menu click handlers on the main form that open management windows as documents, and one
 * that rolls back a company's calculation for a chosen tax period. Most handlers build a
 * dictionary whose "RequestedWindowType" entry names the window wanted and pass it to
 * BringWindowToFront. Only when that returns false is a new control created and handed to
 * AddDocument, so a second click looks for an open window before making another. Every handler
 * except the system comments editor wraps its work in try/catch and passes any exception to
 * Program.HandleError. The rollback handler chains two modal dialogs and a confirmation before
 * posting to the server and asking for a refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using RenveFen.Forms.Comments;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Dialogs.General;
using RenveFen.Helpers;
using RenveFen.Helpers.Attributes;
using RenveFen.Helpers.Controls.Button;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Excel;
using RenveFen.UserControls.Managers;
using RenveFen.UserControls.Reports;
using RenveFen.Utilities;
using Utils = RenveFen.Helpers.Utils;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Asks for an exchange rate header first; if the selector closes with anything other than
        /// OK, nothing is opened.
        /// </summary>
        private void MenuItemOnItemClick_ExchangeRates(object sender, ItemClickEventArgs e)
        {
            try
            {
                ERSelector erSelectorDlg = new ERSelector();

                if (erSelectorDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The header ID is part of the lookup key, so a search for header 5 differs
                    // from one for header 7, and each header's window is looked for on its own.
                    Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "ExchangeRateManager"},
                    {"ERHeaderID", erSelectorDlg.SelectedExchangeRate.ID.ToString()}
                    };

                    if (!BringWindowToFront(additionalParameters))
                    {
                        // The control is given the same header ID that was placed in the lookup
                        // dictionary above.
                        var ctrl = new ExchangeRateControl { CurrentERHeaderID = erSelectorDlg.SelectedExchangeRate.ID };
                        AddDocument(ctrl);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the dialog, the window lookup or control construction end here
                // rather than escaping the ribbon click event.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The key holds only the window type, so the lookup is for the classifier manager as a
        /// whole, with no per-record entry.
        /// </summary>
        private void MenuItemOnItemClick_Classifiers(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "ClassifierManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new ClassifierControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs three steps in order: pick a company, pick a period for that company, then confirm.
        /// A cancel at any step ends the handler with no server call.
        /// </summary>
        private void MenuItemOnItemClick_Rollback(object sender, ItemClickEventArgs e)
        {
            try
            {
                var companySelectorDlg = new CompanySelector(0);

                if (companySelectorDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The period selector is given the company ID from the first dialog before it
                    // is shown.
                    var taxPeriodSelectorDlg = new RollbackPeriodSelector
                    {
                        CurrentCompanyID = companySelectorDlg.SelectedCompany.ID
                    };

                    if (taxPeriodSelectorDlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Dates use "d-MMM-yyyy": day with no leading zero, abbreviated month name
                        // and four-digit year, shown in brackets after the period description.
                        var message = new StringBuilder()
                            .AppendLine("Are you sure that you want to edit the calculation:")
                            .AppendLine()
                            .AppendFormattedLine(
                                "{0} ({1} - {2})",
                                taxPeriodSelectorDlg.SelectedTaxPeriod.Description,
                                taxPeriodSelectorDlg.SelectedTaxPeriod.StartDate.ToString("d-MMM-yyyy"),
                                taxPeriodSelectorDlg.SelectedTaxPeriod.EndDate.ToString("d-MMM-yyyy")
                            );

                        // The third button, Cancel, is the default, so pressing Enter does not
                        // confirm. Only Yes goes on; No and Cancel both leave the calculation as
                        // it is.
                        if (XtraMessageBox.Show(this, message.ToString(), $"Edit previous calculation - {companySelectorDlg.SelectedCompany.Name}", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                        {
                            // Lock details for the Company entity of the selected company, under
                            // the "Main" name, are built here and sent in the request below.
                            var lockInfo = Utils.CreateLockInfo(
                                Guid.Empty,
                                nameof(Data.Company),
                                companySelectorDlg.SelectedCompany.ID,
                                "Main",
                                true
                            );

                            // The request carries the company, the period, the lock details and
                            // the current user's roles. If the call throws, control jumps to the
                            // catch block and the refresh below does not run.
                            Utils.ServerPostCall<string>("Global/RollbackCalculation",
                                new Dictionary<string, object>
                                {
                                    ["CompanyID"] = companySelectorDlg.SelectedCompany.ID,
                                    ["TaxPeriodID"] = taxPeriodSelectorDlg.SelectedTaxPeriod.ID,
                                    ["LockInfo"] = lockInfo,
                                    ["Roles"] = Program.Roles
                                }
                            );

                            // Reached only after the server call returns without an exception, so
                            // other views are asked to refresh with the "REFRESH" item only after
                            // a rollback request has gone through.
                            Program.DoRefresh(new RefreshData("Rollback") { "REFRESH" });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Same lookup-then-create steps as the other managers, keyed on the reference type
        /// manager.
        /// </summary>
        private void MenuItemOnItemClick_ReferenceTypes(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "ReferenceTypeManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new ReferenceTypeControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keyed on the reference code manager; a new ReferenceCodeControl is built only when the
        /// lookup finds no open window.
        /// </summary>
        private void MenuItemOnItemClick_ReferenceCodes(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "ReferenceCodeManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new ReferenceCodeControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keyed on the income category manager, with the same lookup-then-create steps.
        /// </summary>
        private void MenuItemOnItemClick_IncomeCategories(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "IncomeCategoryManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new IncomeCategoryControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keyed on the calculation template manager; the control is added as a document only when
        /// the lookup returns false.
        /// </summary>
        private void MenuItemOnItemClick_CalculationTemplates(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "CalculationTemplateManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new CalculationTemplateControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keyed on the company journal manager, with the same lookup-then-create steps.
        /// </summary>
        private void MenuItemOnItemClick_CompanyJournals(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "CompanyJournalManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new CompanyJournalControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keyed on the classifier template manager, with the same lookup-then-create steps.
        /// </summary>
        private void MenuItemOnItemClick_ClassifierTemplates(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "ClassifierTemplateManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new ClassifierTemplateControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Has no try/catch and no window lookup. Each click builds and shows a new non-modal form,
        /// outside the document area used by the other handlers.
        /// </summary>
        private void MenuItemOnItemClick_SystemCommentsLookupEditor(object sender, ItemClickEventArgs e)
        {
            EditSystemTemplateInfoLookup systemInfoForm = new EditSystemTemplateInfoLookup();

            systemInfoForm.Show();
        }

        /// <summary>
        /// The "UserManager" window type is opened as a UserDetailControl when the lookup finds no
        /// open window.
        /// </summary>
        private void MenuItemOnItemClick_Users(object sender, ItemClickEventArgs e)
        {
            try
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string> {
                    {"RequestedWindowType", "UserManager"}
                };

                if (!BringWindowToFront(additionalParameters))
                {
                    var ctrl = new UserDetailControl();
                    AddDocument(ctrl);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
