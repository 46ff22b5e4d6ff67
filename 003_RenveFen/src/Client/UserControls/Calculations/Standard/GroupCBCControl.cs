/*
 * Shows a grid of group-level CBC results for one group and one start-to-end period, loaded from
 * the server as XML. DoRefresh drives each reload. LoadLists posts the group ID, the dates, the
 * current CBC type and the roles to Group/GetGroupCBCXML, passes the reply to ParseReceivedXML,
 * and copies entries out of LocalData under the same keys that ProcessUpdateLocalData writes;
 * PopulateGrid then redraws dgvCBC. The Show menu handlers change _cbcType and reload, so the
 * server is asked again for the chosen layout. RefreshForm filters refresh broadcasts from other
 * windows, and both it and the currency change run the missing exchange rate check before
 * reloading. CurrentGroupID and the dates must be set before the control loads, because OnLoad
 * refreshes at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GroupCBCControl : ExportableControl
    {
        #region Local Properties

        /// <summary>
        /// One logger shared by every instance; each method traces entry and exit through it, and
        /// the designer half uses it too.
        /// </summary>
        private static LoggerAdapter Tracer = LogManagerAdapter.GetLogger(typeof(GroupCBCControl));

        /// <summary>
        /// Passed on to ShowCBC when a row is double-clicked; nothing else in this control reads
        /// it.
        /// </summary>
        public Guid CurrentLockID { get; set; }

        /// <summary>
        /// Group whose CBC data is loaded. It is sent to the server, stored in the identity, and
        /// passed to print, export and the exchange rate checks.
        /// </summary>
        public int CurrentGroupID { get; set; }

        /// <summary>
        /// Together with CurrentEndDate, bounds the period sent to the server and to the print,
        /// export and exchange rate calls.
        /// </summary>
        public DateTime CurrentStartDate { get; set; }

        public DateTime CurrentEndDate { get; set; }

        /// <summary>
        /// Tells the base control which calculation this window shows.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.GroupCBC;

        /// <summary>
        /// Filled from LocalData by LoadLists on every refresh, so it holds whatever the latest
        /// server reply carried.
        /// </summary>
        private StartDate ThisStartDate;

        private EndDate ThisEndDate;

        private Group ThisGroup;

        private Currency ThisRC;

        /// <summary>
        /// Searched by RefreshForm to decide whether a CompanyID in a refresh event belongs to this
        /// window.
        /// </summary>
        private List<Company> ThisCompanies;

        /// <summary>
        /// Searched by RefreshForm to match a TaxPeriodID in a refresh event against the loaded
        /// CBCs.
        /// </summary>
        private List<CBC> ThisCBCs;

        /// <summary>
        /// Layout requested from the server and returned by GetGroupPrintExportOptions. Only the
        /// three Show menu handlers change it, and each change is followed by a full reload.
        /// </summary>
        private CBCType _cbcType;

        #endregion

        #region Constructor

        public GroupCBCControl()
        {
            InitializeComponent();
            
            // Hands the grid to the base control; this must follow InitializeComponent because
            // dgvCBC is created there.
            BindToDataGridView(dgvCBC);
        }

        /// <summary>
        /// Errors here are reported through Program.HandleError instead of being rethrown, since
        /// this runs from the load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, e);

            try
            {
                base.OnLoad(e);

                // Data is fetched before the identity is built, so a failed load leaves _identity
                // unset.
                DoRefresh();

                #region Update the identity
                
                // Identifies this window by its period, group and window name. In .NET custom
                // formats "/" is the current culture's date separator, so the date text follows
                // that culture.
                _identity = new Dictionary<string, string>
                {
                    {"StartDate", CurrentStartDate.ToString("yyyy/MM/dd")},
                    {"EndDate", CurrentEndDate.ToString("yyyy/MM/dd")},
                    {"GroupID", CurrentGroupID.ToString()},
                    {"Window", "GroupCBC"}
                };

                #endregion

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        #endregion

        #region Local Methods

        /// <summary>
        /// The order matters: LoadLists must fill LocalData and the fields before PopulateGrid
        /// draws from them, and the base refresh runs last. Exceptions are traced and rethrown so
        /// the caller (OnLoad or a handler) reports them.
        /// </summary>
        public override void DoRefresh()
        {
            Tracer.TraceEnter(TraceLevel.Info);
            
            try
            {
                LoadLists();
                PopulateGrid(true);
                base.DoRefresh();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Reacts to refresh events raised elsewhere, and reloads only when the event concerns data
        /// shown here.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);
            
            try
            {
                base.RefreshForm(sender, e);

                var activate = false;
                // An event with no Objects never triggers a reload.
                if (e.Objects != null)
                {
                    var type = string.Empty;

                    // A Window value outside the four listed ends the method with no reload. With
                    // no Window key, type stays empty and the ID checks below still run.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        type = e.Objects["Window"];
                        switch (type)
                        {
                            case "CTC":
                            case nameof(CBC):
                            case nameof(CTL):
                            case "ExchangeRateManager":
                                break;
                            default:
                                return;
                        }
                    }
                    // An exchange rate change always counts as relevant, whatever IDs come with
                    // it.
                    if (type == "ExchangeRateManager")
                    {
                        activate = true;
                    }
                    if (e.Objects.ContainsKey("CompanyID") || e.Objects.ContainsKey("TaxPeriodID"))
                    {
                        if (e.Objects.ContainsKey("TaxPeriodID"))
                        {
                            // type is reused to hold the ID text, and a match against any loaded
                            // CBC's tax period is enough. Example: TaxPeriodID "12" triggers a
                            // reload if some CBC in ThisCBCs has TaxPeriodID 12.
                            type = e.Objects["TaxPeriodID"];
                            foreach (var cbc in ThisCBCs)
                            {
                                if (type != cbc.TaxPeriodID.ToString()) continue;
                                activate = true;
                                break;
                            }
                        }
                        if (e.Objects.ContainsKey("CompanyID"))
                        {
                            // The same test for companies: any loaded company whose ID text equals
                            // the event's CompanyID triggers the reload.
                            type = e.Objects["CompanyID"];
                            foreach (var company in ThisCompanies)
                            {
                                if (type != company.ID.ToString()) continue;
                                activate = true;
                                break;
                            }
                        }
                    }
                }
                if (!activate) return;
                // Before reloading, the missing exchange rate check may show. If the user cancels
                // it, the window is closed instead of refreshed.
                if (!CanShow(this))
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Turns the update XML into LocalData entries; the six keys written here are the ones
        /// LoadLists casts back into fields.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Tracer.TraceEnter(TraceLevel.Info, data);
            
            try
            {
                var result = base.ProcessUpdateLocalData(data);
                // With no XML the base result is returned unchanged, so none of the six keys is
                // added.
                if (data == null)
                {
                    return result;
                }
                result["StartDate"] = XmlHelpers.ParseAndCreateFromXML<StartDate>(data, "dl");
                result["EndDate"] = XmlHelpers.ParseAndCreateFromXML<EndDate>(data, "dl");
                result["Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(data);
                result["ReportingCurrency"] = XmlHelpers.ParseAndCreateFromXML<ReportingCurrency>(data);
                // The Companies and CBCs entries are lists, which LoadLists reads back as
                // List<Company> and List<CBC>.
                result["Companies"] = XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.Company>(data, "col");
                result["CBCs"] = XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.CBC>(data, "cbcl");
                return result;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Builds each grid row's LocalData; dgvGCBC_CellDoubleClick reads the Company and CBC
        /// entries set here.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Tracer.TraceEnter(TraceLevel.Info, rowIndex, data);
            
            try
            {
                var result = base.ProcessRowLocalData(rowIndex, data);
                if (data == null)
                {
                    return result;
                }
                result["Company"] = XmlHelpers.ParseAndCreateFromXML<Company>(data);
                result["Calculation"] = XmlHelpers.ParseAndCreateFromXML<CurrentCalculation>(data);
                result["CBC"] = XmlHelpers.ParseAndCreateFromXML<CBC>(data);
                return result;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        protected override object GetGroupPrintExportOptions()
        {
            Tracer.TraceEnter(TraceLevel.Info);
            
            try
            {
                // Turns the current layout into its enum name, so print and export follow the
                // layout selected under Show.
                var cbcType = _cbcType.ToString();
                return new Dictionary<CalculationSelection, string> { { CalculationSelection.GroupCBC, cbcType } };
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Lets the user pick calculations to print, with the group CBC option enabled. Any dialog
        /// result other than OK yields CalculationSelection.None.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            Tracer.TraceEnter(TraceLevel.Info);
            
            try
            {
                var result = new GroupCalculationSelector
                {
                    AllowGroupCBC = true
                };
                return result.ShowDialog(this) != DialogResult.OK ? CalculationSelection.None : result.SelectedCalculations;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// The same selection dialog for export, with the same OK-or-None rule.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            Tracer.TraceEnter(TraceLevel.Info);
            
            try
            {
                var result = new GroupCalculationSelector
                {
                    AllowGroupCBC = true
                };
                return result.ShowDialog(this) != DialogResult.OK ? CalculationSelection.None : result.SelectedCalculations;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }
        
        #endregion

        #region Those things that are part of the implementation, but do not need to be protected

        /// <summary>
        /// Runs the missing exchange rate check for this group and period. It returns false only
        /// when that dialog ends with Cancel.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            Tracer.TraceEnter(TraceLevel.Info, parent);
            
            try
            {
                var countrySelector = new MissingExchangeRates
                {
                    CurrentCalculationType = ERCalculationSelection.Group,
                    CurrentGroupID = CurrentGroupID,
                    CurrentStartDate = CurrentStartDate,
                    CurrentEndDate = CurrentEndDate
                };
                return countrySelector.MaybeShow(parent) != DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        private void LoadLists()
        {
            Tracer.TraceEnter(TraceLevel.Info);
            
            try
            {
                // The request carries the current _cbcType, so the reply matches the layout
                // checked under Show.
                ParseReceivedXML(
                    receivedXML: Utils.ServerPostCall<string>(
                        path: $"{nameof(Group)}/GetGroupCBCXML",
                        data: new Dictionary<string, object>
                        {
                            { $"{nameof(Group)}ID", CurrentGroupID },
                            { $"{nameof(StartDate)}", CurrentStartDate},
                            { $"{nameof(EndDate)}", CurrentEndDate },
                            { nameof(CBCType), _cbcType },
                            { "Roles", Program.Roles }
                        }
                    )
                );
                // These casts rely on ProcessUpdateLocalData having stored each key with a
                // matching type. StartDate, EndDate and Group are read through nameof, which
                // yields the same strings that were written.
                ThisStartDate = (StartDate)LocalData[nameof(StartDate)];
                ThisEndDate = (EndDate)LocalData[nameof(EndDate)];
                ThisGroup = (Group)LocalData[nameof(Group)];
                // The ReportingCurrency entry is read back as a Currency.
                ThisRC = (Currency)LocalData[nameof(ReportingCurrency)];
                ThisCompanies = (List<Company>)LocalData["Companies"];
                ThisCBCs = (List<CBC>)LocalData["CBCs"];
                // Runs only after every field has been filled from the reply.
                Workflow();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Only suspends and resumes the main toolstrip layout; resuming in finally keeps the
        /// toolstrip from staying suspended if an exception is raised.
        /// </summary>
        private void Workflow()
        {
            Tracer.TraceEnter(TraceLevel.Info);
            
            try
            {
                tsMain.SuspendLayout();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                tsMain.ResumeLayout();
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Draws dgvCBC through the base DrawGrid; DoRefresh always passes true.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            Tracer.TraceEnter(TraceLevel.Info, doRedraw);

            try
            {
                DrawGrid(dgvCBC, doRedraw);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }
        #endregion
       

        /// <summary>
        /// Prints the calculation for the current group and period through the base control; errors
        /// are shown to the user instead of being rethrown.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                PrintCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }
        
        /// <summary>
        /// Prints a user-chosen set of calculations for the current group and period.
        /// </summary>
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                PrintSelectedGroupCalculations(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }
        
        /// <summary>
        /// Exports the current calculation for the group and period; errors are shown, not
        /// rethrown.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                ExportCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }
        
        /// <summary>
        /// Exports a user-chosen set of calculations for the group and period.
        /// </summary>
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                ExportSelectedGroupCalculations(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// The three layout items act as one choice. Clicking the checked item does nothing;
        /// otherwise the clicked item becomes the only checked one, _cbcType changes and the data
        /// is fetched again.
        /// </summary>
        private void collapsedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                if (collapsedToolStripMenuItem.Checked) return;
                collapsedToolStripMenuItem.Checked = true;
                fullToolStripMenuItem.Checked = false;
                report2ToolStripMenuItem.Checked = false;
                _cbcType = CBCType.Collapsed;
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// The same one-choice rule, for the Full layout.
        /// </summary>
        private void fullToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                if (fullToolStripMenuItem.Checked) return;
                collapsedToolStripMenuItem.Checked = false;
                fullToolStripMenuItem.Checked = true;
                report2ToolStripMenuItem.Checked = false;
                _cbcType = CBCType.Full;
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// The same one-choice rule for Report 2, which sits beside Report 1 in the Show menu
        /// rather than under it.
        /// </summary>
        private void report2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                if (report2ToolStripMenuItem.Checked) return;
                collapsedToolStripMenuItem.Checked = false;
                fullToolStripMenuItem.Checked = false;
                report2ToolStripMenuItem.Checked = true;
                _cbcType = CBCType.Report2;
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Changes the group's reporting currency on the server, then rechecks exchange rates and
        /// reloads.
        /// </summary>
        private void btnChangeRC_Click(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                var currencySelector = new CurrencySelector();
                // Cancelling the currency dialog leaves everything as it is.
                if (currencySelector.ShowDialog(this) == DialogResult.OK)
                {
                    // Lock details for the group, sent along with the change.
                    var lockInfo = Utils.CreateLockInfo(Guid.Empty, nameof(Group), CurrentGroupID, "GCBC", true);

                    Utils.ServerPostCall<string>(
                        $"{nameof(Group)}/ChangeReportingCurrency",
                        new Dictionary<string, object>
                        {
                            {$"{nameof(Group)}ID", CurrentGroupID},
                            {$"{nameof(Currency)}ID", currencySelector.SelectedCurrency.ID},
                            {$"{nameof(LockInfo)}", lockInfo}
                        }
                    );

                    // The new currency may lack exchange rates, so the check runs again.
                    // Cancelling it closes the window; otherwise the grid reloads.
                    var missingExchangeRates = new MissingExchangeRates
                    {
                        CurrentCalculationType = ERCalculationSelection.Group,
                        CurrentGroupID = CurrentGroupID,
                        CurrentStartDate = CurrentStartDate,
                        CurrentEndDate = CurrentEndDate
                    };
                    if (missingExchangeRates.MaybeShow(this) == DialogResult.Cancel)
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                    }
                    else
                    {
                        DoRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Keeps SetNumOp in step with the grid selection. Unlike the click handlers, this one
        /// traces and rethrows exceptions.
        /// </summary>
        private void dgvGCBC_SelectionChanged(object sender, EventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                SetNumOp(dgvCBC);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, AppScope.UserInterface);
                throw;
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }

        /// <summary>
        /// Opens the CBC for the double-clicked row's company and tax period.
        /// </summary>
        private void dgvGCBC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            Tracer.TraceEnter(TraceLevel.Info, sender, e);

            try
            {
                // The row comes from CurrentCell, not from e. Each guard returns silently: when
                // there is no current cell, when the row's Tag is not a Row, or when the Company
                // or CBC is missing or has ID 0.
                if (dgvCBC.CurrentCell == null) return;
                if (dgvCBC.Rows[dgvCBC.CurrentCell.RowIndex].Tag is not Row currentRow) return;
                Company thisCompany = null;
                if (currentRow.LocalData.ContainsKey(nameof(Company)))
                {
                    thisCompany = currentRow.LocalData[nameof(Company)] as Company;
                }
                if (thisCompany == null || thisCompany.ID == 0) return;
                CBC thisCBC = null;
                if (currentRow.LocalData.ContainsKey(nameof(CBC)))
                {
                    thisCBC = currentRow.LocalData[nameof(CBC)] as CBC;
                }
                if (thisCBC == null || thisCBC.ID == 0) return;
                // CurrentLockID is passed through unchanged.
                Program.MainTCForm.ShowCBC(thisCompany.ID, thisCBC.TaxPeriodID, CurrentLockID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            finally
            {
                Tracer.TraceExit(TraceLevel.Info);
            }
        }
    }
}
