/*
 * Opens the main form's standard calculation screens as documents, with one method family for each
 * calculation kind. Each method builds a string dictionary that identifies the requested window
 * and passes it to BringWindowToFront. Only when that returns false does it create the matching
 * user control, set its identifiers, call Initialise, usually check CanShow, and pass the control
 * to AddDocument. Combined calculations first settle on a single group, asking the user through
 * GroupSelector unless the list holds exactly one. Overloads that take an item ID then send a
 * navigate request through Program.DoRefresh, so the screen can move to that item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DevExpress.XtraBars;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraPdfViewer;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Import.Xls;
using DevExpress.XtraSpreadsheet.Utils;

using EnumsNET;

using FluentDateTime;

using MoreLinq;
using MoreLinq.Extensions;

using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;

using Syroot.KnownFolders;

using RenveFen.Data;
using RenveFen.Helpers.Objects;
using RenveFen.Utilities;

using Logger = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;


namespace RenveFen.Forms
{
    public partial class MainForm
    {
        #region Calc UCs

        #region CFC
        /// <summary>
        /// Opens the CFC screen for one calculation header, reusing an open window for the same
        /// header when BringWindowToFront finds one.
        /// </summary>
        public void ShowCFC(int parentCompanyId, int cfcCalcHeaderId)
        {
            try
            {
                // The key identifies the window by type and header ID only. Two calls with the
                // same header but different parent company IDs therefore resolve to the same
                // window.
                Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                         { "RequestedWindowType", "CFC" },
                                                                                         { "CalcHeaderID", cfcCalcHeaderId.ToString() },
                                                                                     };

                // A false result is the only case that builds a new control; on true nothing else
                // happens in this method.
                if (this.BringWindowToFront(calcTypeAndId) == false)
                {
                    var calcControl = new UserControls.Calculations.Standard.CfcControl
                                      {
                                          CurrentCompanyId = parentCompanyId,
                                          CurrentCalcHeaderId = cfcCalcHeaderId
                                      };
                    // Initialise runs before CanShow, so CanShow judges a control whose
                    // identifiers are already loaded. When CanShow returns false, the method
                    // returns and the control is never added.
                    calcControl.Initialise();
                    if (calcControl.CanShow(this) == false)
                    {
                        return;
                    }

                    this.AddDocument(calcControl);
                }
            }
            catch
            {
                // A bare throw rethrows the caught exception with its original stack trace, so
                // callers see the same failure as without the try block; every method below
                // follows the same pattern.
                throw;
            }
        }
        #endregion

        #region Combined CTC
        /// <summary>
        /// Opens the combined CTC screen for one group over the given tax period dates. taxPeriodID
        /// and lockID are handed to the control but are not part of the window key.
        /// </summary>
        public void ShowCombinedCTC(int companyID, int taxPeriodID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID)
        {
            try
            {
                int? groupID = null;
                // A list of exactly one group is used directly. An empty list or one with several
                // groups goes to the selector dialog. A null list throws here and the exception
                // propagates.
                if (groups.Count == 1)
                {
                    groupID = groups[0].ID;
                }
                else
                {
                    // The selector is scoped to companyID and offers all groups. The constructor
                    // argument is passed through unchanged.
                    Forms.Dialogs.GroupSelector groupSelector = new Dialogs.GroupSelector(true)
                                                                {
                                                                    CurrentCompanyID = companyID,
                                                                    SelectionType = Forms.Dialogs.GroupSelector.GroupSelectionType.All
                                                                };
                    // Any result other than OK, such as cancelling, leaves groupID null, so the
                    // method ends without opening anything.
                    if (groupSelector.ShowDialog(this) == DialogResult.OK)
                    {
                        groupID = groupSelector.SelectedGroup.ID;
                    }
                }

                if (groupID != null)
                {
                    // Dates use the "O" round-trip format, which keeps full precision and the
                    // DateTime kind. Two calls match the same window only if their dates serialise
                    // to identical strings.
                    Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                             { "RequestedWindowType", "CombinedCTC" },
                                                                                             { "GroupID", groupID.Value.ToString() },
                                                                                             { "TaxPeriodStartDate", startDate.ToString("O") },
                                                                                             { "TaxPeriodEndDate", endDate.ToString("O") }
                                                                                         };

                    if (this.BringWindowToFront(calcTypeAndId) == false)
                    {
                        // The control receives the resolved group rather than the incoming list.
                        // The lock ID is carried along so the control works under the caller's
                        // lock.
                        var calcControl = new UserControls.Calculations.Standard.CombCTCControl
                                          {
                                              CurrentLockID = lockID,
                                              CurrentGroupID = groupID.Value,
                                              CurrentTaxPeriodID = taxPeriodID,
                                              CurrentStartDate = startDate,
                                              CurrentEndDate = endDate
                                          };
                        calcControl.Initialise();
                        if (calcControl.CanShow(this) == false)
                        {
                            return;
                        }

                        this.AddDocument(calcControl);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region RTC
        /// <summary>
        /// Convenience overload that opens the RTC screen with no target item. Item ID 0 and an
        /// empty qualifier make the full overload skip navigation.
        /// </summary>
        public void ShowRTC(int companyID, int taxPeriodID, Guid lockID)
        {
            try
            {
                this.ShowRTC(companyID, taxPeriodID, lockID, 0L, string.Empty);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens or reuses the RTC screen for a tax period, then optionally asks it to move to an
        /// item. For example, ShowRTC(5, 12, lock) arrives here with itemID 0 and only opens the
        /// window. ShowRTC(5, 12, lock, 40, "x") also sends RTC-NAVIGATE for item 40.
        /// </summary>
        public void ShowRTC(int companyID, int taxPeriodID, Guid lockID, long itemID, string qualifier)
        {
            try
            {
                // The key fixes CalculationType to "TP" and uses the tax period as CalculationID,
                // so one RTC window exists per tax period whatever the company ID.
                Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                             { "RequestedWindowType", "RTC" },
                                                                                             { "CalculationType", "TP" },
                                                                                             { "CalculationID", taxPeriodID.ToString() }
                                                                                         };

                if (this.BringWindowToFront(calcTypeAndId) == false)
                {
                    // Unlike the CanShow-guarded paths in this file, this control goes straight
                    // from Initialise to AddDocument.
                    var calcControl = new UserControls.Calculations.Standard.RTCControl()
                                      {
                                          CurrentLockID = lockID,
                                          CurrentCompanyID = companyID,
                                          CalculationID = taxPeriodID
                                      };

                    calcControl.Initialise();
                    this.AddDocument(calcControl);
                }

                // Navigation runs whether the window was just created or brought forward. Zero is
                // the sentinel for "no item".
                if (itemID != 0L)
                {
                    // The refresh payload repeats the calculation type and ID. This lets the
                    // listener that handles RTC-NAVIGATE pick out which open RTC window the item
                    // belongs to.
                    Program.DoRefresh(
                              new RefreshData("MainForm-ShowRTC")
                                  {
                                      "RTC-NAVIGATE",
                                      { "CalculationType", "TP" },
                                      { "CalculationID", taxPeriodID.ToString() },
                                      { "ItemID", itemID.ToString() },
                                      { "Qualifier", qualifier }
                                  }
                             );
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Combined RTC
        /// <summary>
        /// Same flow as ShowCombinedCTC, but with a CombinedRTC key and a CombRTCControl. Because
        /// the key types differ, CTC and RTC windows for the same group and dates are tracked
        /// separately.
        /// </summary>
        public void ShowCombinedRTC(int companyID, int taxPeriodID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID)
        {
            try
            {
                int? groupID = null;
                if (groups.Count == 1)
                {
                    groupID = groups[0].ID;
                }
                else
                {
                    Forms.Dialogs.GroupSelector groupSelector = new Dialogs.GroupSelector(true)
                                                                {
                                                                    CurrentCompanyID = companyID,
                                                                    SelectionType = Forms.Dialogs.GroupSelector.GroupSelectionType.All
                                                                };
                    // Cancelling the selector leaves groupID null, and the method then does
                    // nothing.
                    if (groupSelector.ShowDialog(this) == DialogResult.OK)
                    {
                        groupID = groupSelector.SelectedGroup.ID;
                    }
                }

                if (groupID != null)
                {
                    Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                                 { "RequestedWindowType", "CombinedRTC" },
                                                                                                 { "GroupID", groupID.Value.ToString() },
                                                                                                 { "TaxPeriodStartDate", startDate.ToString("O") },
                                                                                                 { "TaxPeriodEndDate", endDate.ToString("O") }
                                                                                             };

                    if (this.BringWindowToFront(calcTypeAndId) == false)
                    {
                        var calcControl = new UserControls.Calculations.Standard.CombRTCControl
                                          {
                                              CurrentLockID = lockID,
                                              CurrentGroupID = groupID.Value,
                                              CurrentTaxPeriodID = taxPeriodID,
                                              CurrentStartDate = startDate,
                                              CurrentEndDate = endDate
                                          };
                        calcControl.Initialise();
                        if (calcControl.CanShow(this) == false)
                        {
                            return;
                        }

                        this.AddDocument(calcControl);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region DTC
        /// <summary>
        /// Convenience overload that opens the DTC screen without navigating. It passes item ID 0
        /// and an empty qualifier.
        /// </summary>
        public void ShowDTC(int companyID, int taxPeriodID, bool openingBalancesEntered, Guid lockID)
        {
            try
            {
                this.ShowDTC(companyID, taxPeriodID, openingBalancesEntered, lockID, 0L, string.Empty);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Chooses between the DTC screen and the opening-balance entry screen, depending on
        /// whether opening balances have been entered, then optionally navigates to an item.
        /// </summary>
        public void ShowDTC(int companyID, int taxPeriodID, bool openingBalancesEntered, Guid lockID, long itemID, string qualifier)
        {
            try
            {
                // The first lookup is always for a DTC window. An already open DTC window is
                // brought forward even when openingBalancesEntered is false.
                Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                         { "RequestedWindowType", "DTC" },
                                                                                         { "TaxPeriodID", taxPeriodID.ToString() }
                                                                                     };
                if (this.BringWindowToFront(calcTypeAndId) == false)
                {
                    // With balances entered, the full DTC control is built. Otherwise the
                    // opening-balance screen is opened so balances can be entered first.
                    if (openingBalancesEntered == true)
                    {
                        var calcControl = new UserControls.Calculations.Standard.DTCControl
                                          {
                                              CurrentLockID = lockID,
                                              CurrentCompanyID = companyID,
                                              CurrentTaxPeriodID = taxPeriodID
                                          };
                        calcControl.Initialise();
                        if (calcControl.CanShow(this) == false)
                        {
                            return;
                        }

                        this.AddDocument(calcControl);
                        // CheckMapping is called only after AddDocument, so it runs on a control
                        // already placed as a document. When CanShow is false, the return above
                        // skips it.
                        calcControl.CheckMapping();
                    }
                    else
                    {
                        // The dictionary is replaced with a DTCOB key, so the opening-balance
                        // screen has its own reuse lookup for the same tax period.
                        calcTypeAndId = new Dictionary<string, string> {
                                                                         { "RequestedWindowType", "DTCOB" },
                                                                         { "TaxPeriodID", taxPeriodID.ToString() }
                                                                     };

                        // When an opening-balance window is already open it is just brought
                        // forward. When a new one is built, it is added without a CanShow check.
                        if (this.BringWindowToFront(calcTypeAndId) == false)
                        {
                            var calcControl = new UserControls.Calculations.Standard.DTCOBControl
                                              {
                                                  CurrentLockID = lockID,
                                                  CurrentCompanyID = companyID,
                                                  CurrentTaxPeriodID = taxPeriodID
                                              };
                            calcControl.Initialise();
                            this.AddDocument(calcControl);
                        }
                    }
                }
                // DTC-NAVIGATE is sent whenever itemID is nonzero, including when the window shown
                // is the opening-balance screen. It is skipped only when the CanShow return above
                // ends the method early.
                if (itemID != 0L)
                {
                    Program.DoRefresh(
                              new RefreshData("MainForm-ShowDTC")
                                  {
                                      "DTC-NAVIGATE",
                                      { "TaxPeriodID", taxPeriodID.ToString() },
                                      { "ItemID", itemID.ToString() },
                                      { "Qualifier", qualifier }
                                  }
                             );
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the opening-balance view screen for a tax period under the given lock, guarded by
        /// CanShow like the other view paths.
        /// </summary>
        public void ShowDTCOB(int companyID, int taxPeriodID, Guid lockID)
        {
            try
            {
                // The DTCVOB key differs from the DTCOB key used in ShowDTC, so the view screen
                // and the entry screen for the same tax period are looked up independently.
                Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                         { "RequestedWindowType", "DTCVOB" },
                                                                                         { "TaxPeriodID", taxPeriodID.ToString() }
                                                                                     };
                if (this.BringWindowToFront(calcTypeAndId) == false)
                {
                    var calcControl = new UserControls.Calculations.Standard.DTCViewOB
                                      {
                                          CurrentLockID = lockID,
                                          CurrentCompanyID = companyID,
                                          CurrentTaxPeriodID = taxPeriodID
                                      };
                    calcControl.Initialise();
                    if (calcControl.CanShow(this) == false)
                    {
                        return;
                    }

                    this.AddDocument(calcControl);
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ITL
        /// <summary>
        /// Convenience overload that opens the ITL screen with item ID 0, so no navigate request is
        /// sent.
        /// </summary>
        public void ShowITL(int companyID, int taxPeriodID, Guid lockID)
        {
            try
            {
                this.ShowITL(companyID, taxPeriodID, lockID, 0L);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens or reuses the ITL screen, then sends ITL-NAVIGATE when itemID is nonzero. If
        /// CanShow refuses a new control, the early return also skips navigation.
        /// </summary>
        public void ShowITL(int companyID, int taxPeriodID, Guid lockID, long itemID)
        {
            try
            {
                // Unlike the DTC and RTC keys, this key includes the company ID, so the same tax
                // period under different companies gets separate ITL windows.
                Dictionary<string, string> calcTypeAndId = new Dictionary<string, string> {
                                                                                               { "RequestedWindowType", "ITL" },
                                                                                               { "CompanyID", companyID.ToString() },
                                                                                               { "TaxPeriodID", taxPeriodID.ToString() }
                                                                                           };

                if (this.BringWindowToFront(calcTypeAndId) == false)
                {
                    var calcControl = new UserControls.Calculations.Standard.ITLControl
                                      {
                                          CurrentLockID = lockID,
                                          CurrentCompanyID = companyID,
                                          CurrentTaxPeriodID = taxPeriodID
                                      };
                    calcControl.Initialise();
                    if (calcControl.CanShow(this) == false)
                    {
                        return;
                    }

                    this.AddDocument(calcControl);
                }

                // No qualifier is carried here; the payload holds only the tax period and the item
                // ID.
                if (itemID != 0L)
                {
                    Program.DoRefresh(
                              new RefreshData("MainForm-ShowITL")
                                  {
                                      "ITL-NAVIGATE",
                                      { "TaxPeriodID", taxPeriodID.ToString() },
                                      { "ItemID", itemID.ToString() }
                                  }
                             );
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Convenience overload that forwards to the four-argument ShowRTL with item ID 0, meaning
        /// no target item.
        /// </summary>
        public void ShowRTL(int companyID, int taxPeriodID, Guid lockID)
        {
            try
            {
                this.ShowRTL(companyID, taxPeriodID, lockID, 0L);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #endregion
    }
}
