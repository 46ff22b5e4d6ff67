using DevExpress.XtraBars;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations.Standard;
using TrialBalanceControl = RenveFen.Client.UserControls.Calculations.Standard.TrialBalanceControl;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        public void ShowGLR(int companyID, int taxPeriodID, Guid lockID, long itemID, string qualifier, bool newGroup = false)
        {
            try
            {
                // The open window is matched by type, tax period and company, so each company gets
                // its own ledger for the same period.
                Dictionary<string, string> State = new Dictionary<string, string>
                {
                    { _FormWindowState.RequestedWindowType, "GLR" },
                    { _FormWindowState.TaxPeriodID, taxPeriodID.ToString() },
                    { _FormWindowState.CompanyID, companyID.ToString() }
                };

                if (!BringWindowToFront(State, newGroup))
                {
                    GLRControl GLR = new GLRControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    GLR.Initialise();

                    // CanShow is checked after Initialise and before AddDocument. If it returns
                    // false, nothing is added and the navigation below is skipped as well.
                    if (!GLR.CanShow(this)) return;
                    AddDocument(GLR, newGroup);

                    // Mapping is checked only for a newly created control, and only after it has
                    // been added as a document. A window that is brought forward is not checked
                    // again.
                    GLR.CheckMapping();
                }

                // Navigation runs for a window that was just opened and for one that was brought
                // forward. An itemID of 0 means open only.
                if (itemID != 0)
                {
                    // The sender name is "MainForm-ShowGLR", which tells the receivers of this
                    // refresh where the request came from.
                    Program.DoRefresh(new RefreshData(nameof(MainForm) + "-" + nameof(ShowGLR))
                    {
                        RefreshData._Keys._GLR_NAVIGATE,
                        { RefreshData._ArgumentKeys._TaxPeriodID, taxPeriodID.ToString() },
                        { RefreshData._ArgumentKeys._ItemID, itemID.ToString() },
                        { RefreshData._ArgumentKeys._Qualifier, qualifier }
                    });
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowJournal(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            try
            {
                // Matched only by type and tax period, so a journal already open for that period
                // is brought forward even when it belongs to another company.
                Dictionary<string, string> State = new Dictionary<string, string>
                {
                    { _FormWindowState.RequestedWindowType, "Journal" },
                    { _FormWindowState.TaxPeriodID, taxPeriodID.ToString() }
                };

                if (!BringWindowToFront(State, newGroup))
                {
                    JournalControl Journal = new JournalControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    Journal.Initialise();

                    if (!Journal.CanShow(this)) return;
                    AddDocument(Journal, newGroup);
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowDDT(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            try
            {
                Dictionary<string, string> State = new Dictionary<string, string>
                {
                    { _FormWindowState.RequestedWindowType, "DDT" },
                    { _FormWindowState.CompanyID, companyID.ToString() },
                    { _FormWindowState.TaxPeriodID, taxPeriodID.ToString() }
                };

                if (!BringWindowToFront(State, newGroup))
                {
                    DDTControl DDT = new DDTControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    DDT.Initialise();

                    if (!DDT.CanShow(this)) return;
                    AddDocument(DDT, newGroup);

                    DDT.CheckMapping();
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        public void ShowDISBS(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            try
            {
                // An itemID of 0 opens the view without navigating to an item.
                ShowDISBS(companyID, taxPeriodID, lockID, 0, newGroup);
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowDISBS(int companyID, int taxPeriodID, Guid lockID, long itemID, bool newGroup = false)
        {
            try
            {
                Dictionary<string, string> State = new Dictionary<string, string>
                {
                    { _FormWindowState.RequestedWindowType, "DISBS" },
                    { _FormWindowState.CompanyID, companyID.ToString() },
                    { _FormWindowState.TaxPeriodID, taxPeriodID.ToString() }
                };

                if (!BringWindowToFront(State, newGroup))
                {
                    DISBSControl DISBS = new DISBSControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    DISBS.Initialise();

                    if (!DISBS.CanShow(this)) return;
                    AddDocument(DISBS, newGroup);

                    DISBS.CheckMapping();
                }

                if (itemID != 0)
                {
                    Program.DoRefresh(new RefreshData(nameof(MainForm) + "-" + nameof(ShowDISBS))
                    {
                        RefreshData._Keys._DISBS_NAVIGATE,
                        { RefreshData._ArgumentKeys._TaxPeriodID, taxPeriodID.ToString() },
                        { RefreshData._ArgumentKeys._ItemID, itemID.ToString() }
                    });
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowTrialBalance(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            try
            {
                // Matched by calculation type "TP" and the tax period ID used as CalculationID,
                // not by the TaxPeriodID key. The company is not part of the match.
                Dictionary<string, string> State = new Dictionary<string, string>
                {
                    { _FormWindowState.RequestedWindowType, "TrialBalance" },
                    { _FormWindowState.CalculationType, "TP" },
                    { _FormWindowState.CalculationID, taxPeriodID.ToString() }
                };

                if (!BringWindowToFront(State, newGroup))
                {
                    // This control takes the tax period as CalculationID and does not use
                    // CurrentTaxPeriodID.
                    TrialBalanceControl TrialBalance = new TrialBalanceControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CalculationID = taxPeriodID
                    };

                    TrialBalance.Initialise();

                    AddDocument(TrialBalance, newGroup);
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowWorkbook(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            try
            {
                // An empty sheet location opens the workbook without jumping to a cell.
                ShowWorkbook(companyID, taxPeriodID, lockID, string.Empty, newGroup);
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowWorkbook(int companyID, int taxPeriodID, Guid lockID, string sheetLocation, bool newGroup = false)
        {
            try
            {
#if RENVEFEN_OTHER_VERSION // the server-side loader (TaxPeriodStateManager/TaxPeriodWorkbookManager on a DbContext); the client opens the workbook control, which loads it from the server
                WorkBookHelper loadedWorkbook;

                // Any failure while finding, loading or navigating the workbook ends here with a
                // message box, so callers of this overload never see that exception.
                try
                {
                    // Uses the same "TP" and CalculationID key as the trial balance. The
                    // navigation refresh below is addressed the same way.
                    Dictionary<string, string> State = new Dictionary<string, string>
                    {
                        { _FormWindowState.RequestedWindowType, "Workbook" },
                        { _FormWindowState.CalculationType, "TP" },
                        { _FormWindowState.CalculationID, taxPeriodID.ToString() }
                    };

                    if (!BringWindowToFront(State, newGroup))
                    {
                        // Fire off blocking loader until our GetWorkbookLoader() async call is complete.
                        loadedWorkbook = null;
                        WaitOperationManager.Instance.StartBlockingWaitOperation(this,
                                                                                new IndeterminateWaitOperationTask("Opening workbook...", string.Empty),
                                                                                delegate(WaitOperationManager.BlockingWaitOperationController controller)
                                                                                {
                                                                                    TaxPeriodStateManager TaxPeriodStateManager = new TaxPeriodStateManager(_DataContext);
                                                                                    // The user recorded as editing this tax period is
                                                                                    // passed to both the loader and AddWorkbook, so both
                                                                                    // are given the same user.
                                                                                    string SafeUser = TaxPeriodStateManager.GetTaxPeriodEditedByUser(taxPeriodID);

                                                                                    loadedWorkbook = TaxPeriodWorkbookManager.GetWorkbookLoader(_DataContext, taxPeriodID, SafeUser);

                                                                                    // The workbook is added from inside the wait
                                                                                    // delegate, so it is in place before the wait ends.
                                                                                    AddWorkbook(null, taxPeriodID, SafeUser, loadedWorkbook, newGroup);
                                                                                });

                        // Set only inside the wait delegate. It stays null when the workbook
                        // window was brought forward or the loader returned nothing, and then
                        // post-load actions are skipped. They run only after the blocking wait has
                        // returned.
                        if (loadedWorkbook != null)
                        {
                            loadedWorkbook.ExecutePostLoadActions();
                        }
                    }

#else
                try
                {
                    Dictionary<string, string> State = new Dictionary<string, string>
                    {
                        { _FormWindowState.RequestedWindowType, "Workbook" },
                        { _FormWindowState.CalculationType, "TP" },
                        { _FormWindowState.CalculationID, taxPeriodID.ToString() }
                    };

                    if (!BringWindowToFront(State, newGroup))
                    {
                        UserControls.Calculations.Standard.WorkbookControl workbook = new UserControls.Calculations.Standard.WorkbookControl()
                        {
                            CurrentLockId = lockID,
                            CurrentCompanyId = companyID,
                            CalculationID = taxPeriodID
                        };

                        workbook.Initialise();

                        AddDocument(workbook, newGroup);
                    }

#endif
                    // Empty or whitespace-only locations mean open only. Otherwise the cell is
                    // sent after the window is open or brought forward.
                    if (!string.IsNullOrWhiteSpace(sheetLocation))
                    {
                        Program.DoRefresh(new RefreshData(nameof(MainForm) + "-" + nameof(ShowWorkbook))
                        {
                            RefreshData._Keys._WORKBOOK_NAVIGATE,
                            { RefreshData._ArgumentKeys._CalculationType, "TP" },
                            { RefreshData._ArgumentKeys._CalculationID, taxPeriodID.ToString() },
                            { RefreshData._ArgumentKeys._Cell, sheetLocation }
                        });
                    }
                }
                catch
                {
                    MessageBox.Show(@"Error opening workbook", @"Load Failed:");
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowCBC(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            try
            {
                // An itemID of 0 with an empty qualifier opens the view without navigating.
                ShowCBC(companyID, taxPeriodID, lockID, 0, string.Empty, newGroup);
            }
            catch (Exception Error)
            {
                throw;
            }
        }

        public void ShowCBC(int companyID, int taxPeriodID, Guid lockID, long itemID, string qualifier, bool newGroup = false)
        {
            try
            {
                // As with the journal, the company is not part of the match. Asking for another
                // company's CBC for the same period brings the existing window forward.
                Dictionary<string, string> State = new Dictionary<string, string>
                {
                    { _FormWindowState.RequestedWindowType, "CBC" },
                    { _FormWindowState.TaxPeriodID, taxPeriodID.ToString() }
                };

                if (!BringWindowToFront(State, newGroup))
                {
                    CBCControl CBC = new CBCControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    CBC.Initialise();
                    AddDocument(CBC, newGroup);
                }

                // Navigation is requested only for a non-zero itemID. The qualifier is passed on
                // as given and may be empty.
                if (itemID != 0)
                {
                    Program.DoRefresh(new RefreshData(nameof(MainForm) + "-" + nameof(ShowCBC))
                    {
                        RefreshData._Keys._CBC_NAVIGATE,
                        { RefreshData._ArgumentKeys._TaxPeriodID, taxPeriodID.ToString() },
                        { RefreshData._ArgumentKeys._ItemID, itemID.ToString() },
                        { RefreshData._ArgumentKeys._Qualifier, qualifier }
                    });
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }
    }
}
