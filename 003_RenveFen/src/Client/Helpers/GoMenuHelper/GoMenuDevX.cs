/*
 * Builds the DevExpress Go drop-down for one company calculation and sends each entry's click to
 * the matching screen on Program.MainTCForm. The constructor creates the buttons and wires their
 * handlers. It adds to the menu only the buttons that the chosen GoMenuTypes value and the flags
 * for groups, royalties, trial balance and CBC availability allow. Most click handlers pass
 * HandleClick a set of (menu type, action) pairs; HandleClick picks the pair for the current type,
 * runs it with the pressed mouse button and reports failures through Program.HandleError. Once
 * AddSpreadSheetNavigation links a WorkbookControl, a Worksheets submenu lists the visible sheets
 * and marks recon sheets as balanced or unbalanced; RebuildSheetNavigationMenu rebuilds that list
 * on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.DataIntegration;

using RenveFen.Data;
using RenveFen.Utilities;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using static RenveFen.Tracer.Serilog.Adapters.LoggerTraceSubject;
using static RenveFen.Tracer.Serilog.Adapters.LoggerTraceVerbosity;
using DevExpress.Spreadsheet;


namespace RenveFen.Client.Helpers.GoMenuHelper
{
    /// <summary>
    /// One instance owns one Go menu. Every field is set once by the constructor, except the three
    /// sheet-navigation fields, which stay empty until AddSpreadSheetNavigation runs.
    /// </summary>
    public class GoMenuDevX
    {
        #region Fields
        /// <summary>
        /// Shared by all instances. Each method opens a trace scope from it, logs any exception to
        /// it and then rethrows the exception.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = GetLogger(typeof(GoMenuDevX));

        /// <summary>
        /// Passed as the first argument to every Show call that the handlers make.
        /// </summary>
        private readonly int _currentCompanyId;
        /// <summary>
        /// Used by most handlers and as ProvHeaderID in DoesProvisionalHaveEstimatesSelected. The
        /// Standard CTC paths use _thisCalculation.ID instead.
        /// </summary>
        private readonly int _calculationId;
        /// <summary>
        /// Only its ID is read, and it goes to nearly every Show call.
        /// </summary>
        private readonly Lock _thisLock;
        private readonly CurrentCalculation _thisCalculation;
        /// <summary>
        /// The constructor reads Count on this list, so it must not be null. The group submenu is
        /// built only when the list has at least one entry. The group handlers pass the list itself
        /// to MainTCForm.
        /// </summary>
        private readonly List<Group> _thisCompanyGroups;
        private readonly TaxYear _thisTaxYear;
        private readonly TaxPeriod _thisTaxPeriod;
        /// <summary>
        /// Fixed at construction. It decides which buttons are added and which action HandleClick
        /// picks.
        /// </summary>
        private readonly GoMenuTypes _goMenuType;
        /// <summary>
        /// The caller's menu item. Every top-level entry and submenu is added to it.
        /// </summary>
        private readonly BarSubItem _btnGo;
        private readonly BarButtonItem _btnCtc;
        private readonly BarButtonItem _btnProvSummary;
        private readonly BarButtonItem _btnRtc;
        private readonly BarButtonItem _btnDtc;
        private readonly BarButtonItem _btnCtl;
        private readonly BarButtonItem _btnRtl;
        private readonly BarButtonItem _btnRecon;
        private readonly BarButtonItem _btnGlr;
        private readonly BarButtonItem _btnDisbs;
        private readonly BarButtonItem _btnDdt;
        private readonly BarButtonItem _btnCBcr;
        private readonly BarButtonItem _btnGroupDisbs;
        private readonly BarButtonItem _btnGroupDdt;
        private readonly BarButtonItem _btnGroupCtl;
        private readonly BarButtonItem _btnGroupCombinedRtc;
        private readonly BarButtonItem _btnGroupCombinedCtc;
        private readonly BarButtonItem _btnGroupCombinedCtl;
        private readonly BarButtonItem _btnJournal;
        private readonly BarButtonItem _btnTrialBalance;
        private readonly BarButtonItem _btnWorkbook;

        /// <summary>
        /// Created by the first AddSpreadSheetNavigation call and null before that. Sheet items are
        /// added to its ItemLinks.
        /// </summary>
        private BarSubItem _sheetNavigationMenu;
        /// <summary>
        /// Keeps every sheet item that RebuildSheetsMenuItems creates, so
        /// RebuildSheetNavigationMenu can dispose them before building new ones.
        /// </summary>
        private readonly List<BarButtonItem> _sheetNavLinks = new List<BarButtonItem>();
        /// <summary>
        /// Stays null until AddSpreadSheetNavigation runs. While it is null, the rebuild methods do
        /// nothing.
        /// </summary>
        private WorkbookControl _linkedWorkbook;
        #endregion

        #region Properties

        /// <summary>
        /// The menu kind chosen at construction. Handlers compare it against the types paired with
        /// their actions.
        /// </summary>
        public GoMenuTypes GoMenuType
        {
            get
            {
                using var trace = _logger.IfTrace();
                return _goMenuType;
            }
        }

        /// <summary>
        /// The root menu item passed into the constructor.
        /// </summary>
        public BarSubItem BtnGo
        {
            get
            {
                using var trace = _logger.IfTrace();
                return _btnGo;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the menu in a fixed order, so the order of the blocks below is the order users
        /// see. For Standard: CTC, DTC, CTL, Royalties, Recon, GLR, Disclosure, Group, Trial
        /// Balance, Journal, CBC, Workbook. For Provisional: Summary, CTC, Royalties (RTC only),
        /// Group, Workbook. For TaxReturn: CTC, DTC, Royalties (RTC only), Group, Trial Balance,
        /// Journal, Workbook. Optional entries appear only when their flag or condition holds. Most
        /// buttons are created and wired even when they are not added.
        /// </summary>
        public GoMenuDevX(BarSubItem mainButton, GoMenuTypes menuType, int currentCompanyId, int calculationId, Lock thisLock,
            CurrentCalculation thisCalculation, List<Group> thisCompanyGroups, TaxYear thisTaxYear,
            TaxPeriod thisTaxPeriod, bool showRoyalties, bool hasTrialBalance)
        {
            _btnGo = mainButton;
            // Sets this on the caller's item through the property, so the root caption does not
            // show inside the drop-down.
            BtnGo.ShowMenuCaption = false;

            _currentCompanyId = currentCompanyId;
            _calculationId = calculationId;
            _thisLock = thisLock;
            _thisCalculation = thisCalculation;
            _thisCompanyGroups = thisCompanyGroups;
            _thisTaxYear = thisTaxYear;
            _thisTaxPeriod = thisTaxPeriod;

            _goMenuType = menuType;
            // Only the CTC, DTC and RTC captions get this prefix. For TaxReturn the CTC entry
            // reads "Tax Return " followed by the looked-up CTC caption. For Standard the prefix
            // stays empty.
            var strPrefix = "";
            switch (menuType)
            {
                case GoMenuTypes.Provisional:
                    strPrefix = "Provisional ";
                    break;
                case GoMenuTypes.TaxReturn:
                    strPrefix = "Tax Return ";
                    break;
            }

            // The provisional summary button exists only for Provisional menus, so _btnProvSummary
            // stays null for the other types.
            if (GoMenuType == GoMenuTypes.Provisional)
            {
                _btnProvSummary = new BarButtonItem();
                _btnProvSummary.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.ProvSummary);
                _btnProvSummary.ItemClick += BtnProvSummary_ItemClick;
                BtnGo.AddItem(_btnProvSummary);
            }

            // Created for every type. The condition below lists all three enum values, so the
            // button is added in each case.
            _btnCtc = new BarButtonItem();
            _btnCtc.Caption = strPrefix + GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.CTC);
            _btnCtc.ItemClick += btnCTC_Click;
            // These three checks cover every current GoMenuTypes value, so CTC always appears. A
            // newly added enum value would drop the button from the menu.
            if (GoMenuType == GoMenuTypes.Standard || GoMenuType == GoMenuTypes.Provisional || GoMenuType == GoMenuTypes.TaxReturn)
            {
                BtnGo.AddItem(_btnCtc);
            }

            // DTC is created in every case but is left out of Provisional menus.
            _btnDtc = new BarButtonItem();
            _btnDtc.Caption = strPrefix + GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.DTC);
            _btnDtc.ItemClick += btnDTC_Click;
            if (GoMenuType == GoMenuTypes.Standard || GoMenuType == GoMenuTypes.TaxReturn)
            {
                BtnGo.AddItem(_btnDtc);
            }

            // CTL appears only in Standard menus. Its handler has a single action, which
            // HandleClick runs whatever the menu type.
            _btnCtl = new BarButtonItem();
            _btnCtl.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.CTL);
            _btnCtl.ItemClick += btnCTL_Click;
            if (GoMenuType == GoMenuTypes.Standard)
            {
                BtnGo.AddItem(_btnCtl);
            }

            // The royalties submenu is always added and starts a new group with a separator. It is
            // hidden further down when showRoyalties is false.
            var royaltiesSubMenu = new BarSubItem
            {
                Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.RoyaltiesSubMenu)
            };
            // AddItem returns the new link. Setting BeginGroup on that link draws a separator
            // above the submenu.
            BtnGo.AddItem(royaltiesSubMenu).BeginGroup = true;

            // RTC goes into the royalties submenu for every menu type and keeps the type prefix in
            // its caption.
            _btnRtc = new BarButtonItem();
            _btnRtc.Caption = strPrefix + GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.RTC);
            _btnRtc.ItemClick += btnRTC_Click;
            royaltiesSubMenu.ItemLinks.Add(_btnRtc);

            // RTL is listed under royalties only in Standard menus.
            _btnRtl = new BarButtonItem();
            _btnRtl.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.RTL);
            _btnRtl.ItemClick += btnRTL_Click;
            if (GoMenuType == GoMenuTypes.Standard)
            {
                royaltiesSubMenu.ItemLinks.Add(_btnRtl);
            }

            // Recon and GLR appear together, with a separator above Recon, only in Standard menus.
            _btnRecon = new BarButtonItem();
            _btnRecon.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.Recon);
            _btnRecon.ItemClick += btnRecon_Click;
            if (GoMenuType == GoMenuTypes.Standard)
            {
                BtnGo.AddItem(_btnRecon).BeginGroup = true;
            }

            _btnGlr = new BarButtonItem();
            _btnGlr.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GLR);
            _btnGlr.ItemClick += btnGLR_Click;
            if (GoMenuType == GoMenuTypes.Standard)
            {
                BtnGo.AddItem(_btnGlr);
            }

            // The disclosure buttons and the group buttons below get the root button's bar manager
            // directly, because they go into submenu ItemLinks.
            _btnDisbs = new BarButtonItem();
            _btnDisbs.Manager = mainButton.Manager;
            _btnDisbs.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.DISBS);
            _btnDisbs.ItemClick += btnDISBS_Click;

            _btnDdt = new BarButtonItem();
            _btnDdt.Manager = mainButton.Manager;
            _btnDdt.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.DDT);
            _btnDdt.ItemClick += btnDDT_Click;

            // Holds both disclosure reports. It is built for every type but added only to Standard
            // menus.
            var disclosureSubMenu = new BarSubItem
            {
                Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.Disclosure)
            };
            // Outside Standard, the disclosure submenu and its buttons are never shown, yet their
            // handlers stay attached.
            if (GoMenuType == GoMenuTypes.Standard)
            {
                disclosureSubMenu.ItemLinks.Add(_btnDisbs);
                disclosureSubMenu.ItemLinks.Add(_btnDdt);
                BtnGo.AddItem(disclosureSubMenu).BeginGroup = true;
            }

            // With an empty group list, none of the six group buttons exist and their fields stay
            // null.
            if (_thisCompanyGroups.Count > 0)
            {
                _btnGroupDisbs = new BarButtonItem();
                _btnGroupDisbs.Manager = mainButton.Manager;
                _btnGroupDisbs.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupDISBS);
                _btnGroupDisbs.ItemClick += btnGDISBS_Click;

                _btnGroupDdt = new BarButtonItem();
                _btnGroupDdt.Manager = mainButton.Manager;
                _btnGroupDdt.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupDDT);
                _btnGroupDdt.ItemClick += btnGDDT_Click;

                _btnGroupCtl = new BarButtonItem();
                _btnGroupCtl.Manager = mainButton.Manager;
                _btnGroupCtl.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCTL);
                _btnGroupCtl.ItemClick += btnGCTL_Click;

                _btnGroupCombinedCtc = new BarButtonItem();
                _btnGroupCombinedCtc.Manager = mainButton.Manager;
                _btnGroupCombinedCtc.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCombineCTC);
                _btnGroupCombinedCtc.ItemClick += BtnGCombinedCTC_ItemClick;

                _btnGroupCombinedRtc = new BarButtonItem();
                _btnGroupCombinedRtc.Manager = mainButton.Manager;
                _btnGroupCombinedRtc.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCombinedRTC);
                _btnGroupCombinedRtc.ItemClick += BtnGCombinedRTC_ItemClick;

                _btnGroupCombinedCtl = new BarButtonItem();
                _btnGroupCombinedCtl.Manager = mainButton.Manager;
                _btnGroupCombinedCtl.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCombinedCTL);
                _btnGroupCombinedCtl.ItemClick += BtnGCombinedCTL_ItemClick;

                // What goes into this submenu depends on the menu type. Standard gets the group
                // reports plus the combined CTC and RTC entries. TaxReturn gets only the combined
                // CTC and RTC. Provisional gets no entries, yet the submenu is still added below.
                var groupSubMenu = new BarSubItem
                {
                    Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupSubMenu)
                };
                // Standard-only group reports: disclosure, DDT, CTL and combined CTL.
                if (menuType == GoMenuTypes.Standard)
                {
                    groupSubMenu.ItemLinks.Add(_btnGroupDisbs);
                    groupSubMenu.ItemLinks.Add(_btnGroupDdt);
                    groupSubMenu.ItemLinks.Add(_btnGroupCtl);
                    groupSubMenu.ItemLinks.Add(_btnGroupCombinedCtl);
                }
                // The combined CTC and RTC entries are shared by Standard and TaxReturn. Their
                // handlers supply an action for both types.
                if (menuType == GoMenuTypes.Standard || menuType == GoMenuTypes.TaxReturn)
                {
                    groupSubMenu.ItemLinks.Add(_btnGroupCombinedCtc);
                    groupSubMenu.ItemLinks.Add(_btnGroupCombinedRtc);
                }
                if (menuType == GoMenuTypes.Standard)
                {
                    groupSubMenu.ItemLinks.Add(_btnGroupCombinedCtl);
                }
                BtnGo.AddItem(groupSubMenu).BeginGroup = true;
            }

            // The trial balance button exists only when hasTrialBalance is true. Even then it is
            // hidden from Provisional menus, although its handler also has a Provisional action.
            if (hasTrialBalance)
            {
                _btnTrialBalance = new BarButtonItem();
                _btnTrialBalance.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.TrialBalance);
                _btnTrialBalance.ItemClick += BtnTrialBalance_ItemClick;
                if (GoMenuType == GoMenuTypes.Standard || GoMenuType == GoMenuTypes.TaxReturn)
                {
                    BtnGo.AddItem(_btnTrialBalance).BeginGroup = true;
                }
            }

            // The Journal caption is used for Standard and Provisional, and the tax-return caption
            // for TaxReturn. Only Standard and TaxReturn menus add the button.
            _btnJournal = new BarButtonItem();
            if (GoMenuType == GoMenuTypes.Provisional || GoMenuType == GoMenuTypes.Standard)
            {
                _btnJournal.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.Journal);
            }
            else
            {
                _btnJournal.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.TaxReturnJournal);
            }
            _btnJournal.ItemClick += btnJournal_Click;
            // The journal starts its own separated group at the root level.
            if (GoMenuType == GoMenuTypes.Standard || GoMenuType == GoMenuTypes.TaxReturn)
            {
                BtnGo.AddItem(_btnJournal).BeginGroup = true;
            }

            // Reads CBCAvailable from the calculation passed in. When it is false, _btnCBcr stays
            // null.
            if (thisCalculation.CBCAvailable)
            {
                _btnCBcr = new BarButtonItem();
                _btnCBcr.Caption = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.CBcr);
                _btnCBcr.ItemClick += BtnCBcr_ItemClick;
                if (GoMenuType == GoMenuTypes.Standard)
                {
                    BtnGo.AddItem(_btnCBcr);
                }
            }

            // Hidden rather than left out, so the royalties submenu and its buttons still exist
            // and keep their place in the menu.
            if (!showRoyalties)
            {
                royaltiesSubMenu.Visibility = BarItemVisibility.Never;
            }

            // Always added last, with a literal caption instead of a lookup. HideWorkbookButton
            // can hide it afterwards.
            _btnWorkbook = new BarButtonItem();
            _btnWorkbook.Caption = "Workbook";
            _btnWorkbook.ItemClick += BtnWorkbook_ItemClick;
            BtnGo.AddItem(_btnWorkbook);
        }

        /// <summary>
        /// Hides the Workbook entry while leaving it in the menu and keeping its handler attached.
        /// </summary>
        public void HideWorkbookButton()
        {
            using var trace = _logger.IfTrace();
            try
            {
                _btnWorkbook.Visibility = BarItemVisibility.Never;
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Opens the type's CTC screen first and then its workbook. A failure in the first step
        /// goes to Program.HandleError and does not stop the second. A failure in the second step
        /// is logged and rethrown. The last Show argument is true when the right mouse button was
        /// used.
        /// </summary>
        private void BtnWorkbook_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                // Same three-way choice as the CTC actions in btnCTC_Click, including the 0
                // argument for Provisional and TaxReturn.
                try
                {
                    if (GoMenuType == GoMenuTypes.Standard)
                        Program.MainTCForm.ShowCTC(_currentCompanyId, _thisCalculation.ID, e.MouseButton == MouseButtons.Right);

                    if (GoMenuType == GoMenuTypes.Provisional)
                        Program.MainTCForm.ShowProvCTC(_currentCompanyId, _calculationId, 0, e.MouseButton == MouseButtons.Right);

                    if (GoMenuType == GoMenuTypes.TaxReturn)
                        Program.MainTCForm.ShowTRCTC(_currentCompanyId, _calculationId, 0, e.MouseButton == MouseButtons.Right);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }

                // The Standard workbook uses the tax period ID. Provisional and TaxReturn use
                // _calculationId.
                if (GoMenuType == GoMenuTypes.Standard)
                {
                    Program.MainTCForm.ShowWorkbook(_currentCompanyId, _thisTaxPeriod.ID, _thisLock.ID, e.MouseButton == MouseButtons.Right);
                }
                else if (GoMenuType == GoMenuTypes.Provisional)
                {
                    // Asks the server first. If it returns false, a message box is shown and the
                    // provisional workbook is not opened, although the CTC step above has already
                    // run.
                    if (DoesProvisionalHaveEstimatesSelected())
                        Program.MainTCForm.ShowProvWorkbook(_currentCompanyId, _calculationId, _thisLock.ID, e.MouseButton == MouseButtons.Right);
                }
                else if (GoMenuType == GoMenuTypes.TaxReturn)
                {
                    Program.MainTCForm.ShowTRWorkbook(_currentCompanyId, _calculationId, _thisLock.ID, e.MouseButton == MouseButtons.Right);
                }
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Has a single action, so HandleClick runs it without checking the menu type.
        /// </summary>
        private void BtnProvSummary_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                // The tuple pairs a menu type with an action that takes the pressed mouse button.
                // The action turns that button into the true/false flag that ShowProvHeader
                // expects.
                HandleClick(sender, e, (GoMenuTypes.Provisional, mouseButton => Program.MainTCForm.ShowProvHeader(_currentCompanyId, _calculationId, mouseButton == MouseButtons.Right)));
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Shows the CBC screen for the tax period and lock. This is the only action, so
        /// HandleClick runs it for any menu type.
        /// </summary>
        private void BtnCBcr_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                (GoMenuTypes.Standard,
                mouseButton => Program.MainTCForm.ShowCBC(_currentCompanyId, _thisTaxPeriod.ID, _thisLock.ID, mouseButton == MouseButtons.Right)));
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Combined group CTL covers the whole group list up to the date part of the tax period's
        /// end date.
        /// </summary>
        private void BtnGCombinedCTL_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard,
                     mouseButton => Program.MainTCForm.ShowCombinedCTL(_currentCompanyId, _thisTaxPeriod.ID, _thisCompanyGroups,
                                                                       _thisTaxPeriod.EndDate.Date, _thisLock.ID, mouseButton == MouseButtons.Right)));
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Two actions keyed by type. A Standard menu opens ShowCombinedRTC and a TaxReturn menu
        /// opens ShowTRCombinedRTC. Both receive the tax year's start date and the period's end
        /// date. In a Provisional menu no pair matches, so nothing opens.
        /// </summary>
        private void BtnGCombinedRTC_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard,
                     mouseButton => Program.MainTCForm.ShowCombinedRTC(_currentCompanyId, _thisTaxPeriod.ID, _thisCompanyGroups,
                                                                       _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                       _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn,
                     mouseButton => Program.MainTCForm.ShowTRCombinedRTC(_currentCompanyId, _thisTaxPeriod.ID, _thisCompanyGroups,
                                                                         _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                         _thisLock.ID, mouseButton == MouseButtons.Right)));
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Follows the same pattern as the combined RTC handler, with the CTC screens: one action
        /// for Standard and one for TaxReturn, over the same date range.
        /// </summary>
        private void BtnGCombinedCTC_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard,
                     mouseButton => Program.MainTCForm.ShowCombinedCTC(_currentCompanyId, _thisTaxPeriod.ID, _thisCompanyGroups,
                                                                       _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                       _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn,
                     mouseButton => Program.MainTCForm.ShowTRCombinedCTC(_currentCompanyId, _thisTaxPeriod.ID, _thisCompanyGroups,
                                                                         _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                         _thisLock.ID, mouseButton == MouseButtons.Right)));
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Has one action for each menu type. Standard passes the tax period ID, and Provisional
        /// and TaxReturn pass _calculationId.
        /// </summary>
        private void BtnTrialBalance_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard,
                     mouseButton => Program.MainTCForm.ShowTrialBalance(_currentCompanyId, _thisTaxPeriod.ID, _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.Provisional,
                     mouseButton => Program.MainTCForm.ShowProvTrialBalance(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn,
                     mouseButton => Program.MainTCForm.ShowTRTrialBalance(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right)
                        )
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Standard passes _thisCalculation.ID. Provisional and TaxReturn pass _calculationId and
        /// 0.
        /// </summary>
        private void btnCTC_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowCTC(_currentCompanyId, _thisCalculation.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.Provisional, mouseButton => Program.MainTCForm.ShowProvCTC(_currentCompanyId, _calculationId, 0, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRCTC(_currentCompanyId, _calculationId, 0, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Standard and TaxReturn pass the lock ID to their RTC screens, and the Provisional RTC
        /// call passes none.
        /// </summary>
        private void btnRTC_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowRTC(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.Provisional, mouseButton => Program.MainTCForm.ShowProvRTC(_currentCompanyId, _calculationId, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRRTC(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Picks the action to run. A single pair is used whatever its type. With several pairs,
        /// the one whose type equals GoMenuType is used. Any exception from the selection or the
        /// action, including SingleOrDefault's error on duplicate matches, goes to
        /// Program.HandleError and is not thrown to the caller.
        /// </summary>
        private void HandleClick(object sender, ItemClickEventArgs e, params (GoMenuTypes?, Action<MouseButtons>)[] clickActions)
        {
            using var trace = _logger.IfTrace();
            try
            {
                try
                {
                    // Example: btnDTC_Click passes (Standard, TaxReturn). In a Provisional menu
                    // nothing matches, so SingleOrDefault returns the default tuple with a null
                    // action.
                    var clickAction = clickActions.Length == 1
                        ? clickActions[0]
                        : clickActions.SingleOrDefault(x => x.Item1 == GoMenuType);
                    
                    // The null-conditional call makes the no-match case above do nothing.
                    clickAction.Item2?.Invoke(e.MouseButton);

                    // Runs after the action. It applies only to right clicks whose sender is a
                    // ToolStripMenuItem inside a ToolStripDropDown, and closes that drop-down.
                    if (e.MouseButton == MouseButtons.Right)
                    {
                        if (sender is ToolStripMenuItem tsItem && tsItem.Owner is ToolStripDropDown tdCtrl)
                        {
                            tdCtrl.Close();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Reports the error at medium severity and goes on; nothing is rethrown from
                    // here.
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// The Standard DTC screen also receives the calculation's OpeningBalancesEntered value.
        /// The TaxReturn screen does not.
        /// </summary>
        private void btnDTC_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowDTC(_currentCompanyId, _calculationId, _thisCalculation.OpeningBalancesEntered, 
                        _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRDTC(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Single Standard action, called with the tax period ID rather than the calculation ID.
        /// </summary>
        private void btnCTL_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowCTL(_currentCompanyId, _thisTaxPeriod.ID, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Single Standard action for RTL. It reaches only Standard menus, where the button is
        /// added.
        /// </summary>
        private void btnRTL_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowRTL(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Single Standard action for the recon screen, called with the calculation and lock IDs.
        /// </summary>
        private void btnRecon_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowRecon(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Single Standard action for GLR, called with the calculation and lock IDs.
        /// </summary>
        private void btnGLR_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowGLR(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Single Standard action for the disclosure screen. The button sits in the Standard-only
        /// disclosure submenu.
        /// </summary>
        private void btnDISBS_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowDISBS(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Single Standard action for DDT, listed next to DISBS in the disclosure submenu.
        /// </summary>
        private void btnDDT_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowDDT(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Group disclosure spans the group list from the date part of the tax year's start to the
        /// date part of the period's end.
        /// </summary>
        private void btnGDISBS_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard,
                     mouseButton => Program.MainTCForm.ShowGroupDISBS(_currentCompanyId, _thisCompanyGroups, _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                      _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Group DDT uses the same group list and date range as group disclosure.
        /// </summary>
        private void btnGDDT_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard,
                     mouseButton => Program.MainTCForm.ShowGroupDDT(_currentCompanyId, _thisCompanyGroups, _thisTaxYear.StartDate.Date,
                                                                    _thisTaxPeriod.EndDate.Date,
                                                                    _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Group CTL passes the group list with the tax year's start date and the period's end
        /// date, unlike the combined CTL, which passes only the end date.
        /// </summary>
        private void btnGCTL_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                (GoMenuTypes.Standard,
                mouseButton => Program.MainTCForm.ShowGroupCTL(_currentCompanyId, _thisCompanyGroups, _thisTaxYear.StartDate.Date,
                _thisTaxPeriod.EndDate.Date,
                _thisLock.ID, mouseButton == MouseButtons.Right))
                    );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Two actions keyed by type. In a Provisional menu neither matches, so nothing opens.
        /// </summary>
        private void btnJournal_Click(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                HandleClick(sender, e,
                    (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowJournal(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right)),
                    (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRJournal(_currentCompanyId, _calculationId, _thisLock.ID, mouseButton == MouseButtons.Right))
                        );
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Links a workbook and adds a Worksheets submenu at the end of the Go menu. It acts only
        /// on the first call; later calls are ignored even when they pass a different control.
        /// </summary>
        public void AddSpreadSheetNavigation(WorkbookControl workbookControl)
        {
            using var trace = _logger.IfTrace();
            try
            {
                // This check stops a second Worksheets submenu from being added to BtnGo.
                if (_linkedWorkbook is null)
                {
                    _linkedWorkbook = workbookControl;
                    _sheetNavigationMenu = new BarSubItem {Caption = "Worksheets"};
                    BtnGo.AddItem(_sheetNavigationMenu);
                    RebuildSheetsMenuItems();
                }
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Adds one button for each visible worksheet of the linked workbook's active workbook, in
        /// worksheet order. Hidden sheets are skipped. Recon sheets get a balanced or unbalanced
        /// icon. Each new button is also kept in _sheetNavLinks.
        /// </summary>
        private void RebuildSheetsMenuItems()
        {
            using var trace = _logger.IfTrace();
            try
            {
                if (_linkedWorkbook is not null)
                {
                    // Reads the live worksheet collection, so the list reflects the sheets present
                    // when this runs.
                    foreach(var sheet in _linkedWorkbook.wbMain.ActiveWorkbook.Worksheets)
                    {
                        if (sheet.Visible == SpreadsheetGear.SheetVisibility.Visible)
                        {
                            // Checks first for a legacy recon sheet. For such a sheet to count as
                            // balanced, WorkbookUtils must report it ready and its source cells
                            // must show no error.
                            var isReconSheet = sheet.IsReconSheet();
                            var isBalanced = false;

                            if (isReconSheet)
                            {
                                if (WorkbookUtils.IsReconSheetReady(sheet) && !sheet.DoesLegacyReconSheetHaveSourceCellError())
                                {
                                    isBalanced = true;
                                }
                            }
                            // not a legacy recon sheet, lets see if its a data recon sheet
                            else
                            {
                                // Otherwise the sheet's integration definition decides. A null
                                // definition, or one that is not a recon sheet, leaves the sheet
                                // without an icon.
                                var integrationDefinition = _linkedWorkbook.GetIntegrationDefinitionForWorksheet(sheet.Name);
                                
                                if (integrationDefinition is not null && integrationDefinition.IsReconSheet)
                                {
                                    isReconSheet = true;
                                    
                                    // A data recon sheet is balanced only when the workbook
                                    // reports it balanced and its source cells show no error.
                                    if (_linkedWorkbook.IsReconDataSheetBalanced(integrationDefinition, sheet) && !sheet.DoesDataReconSheetHaveSourceCellError())
                                    {
                                        isBalanced = true;
                                    }
                                }
                            }

                            // Takes the root button's bar manager because it is added to the
                            // submenu's ItemLinks.
                            var sheetItem = new BarButtonItem();
                            sheetItem.Manager = BtnGo.Manager;
                            sheetItem.Caption = sheet.Name;

                            // Plain sheets get no image. Recon sheets show one of the two 12-pixel
                            // recon bitmaps.
                            if (isReconSheet)
                            {
                                sheetItem.ImageOptions.Image = isBalanced ? global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.ReconBalancedCellBitmap12
                                                                            : global::RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.ReconUnbalancedCellBitmap12;
                            }

                            // The worksheet goes in Tag so the shared click handler knows which
                            // sheet to activate.
                            sheetItem.Tag = sheet;
                            sheetItem.ItemClick += SheetNavItem_ItemClick;
                            _sheetNavLinks.Add(sheetItem);
                            _sheetNavigationMenu.ItemLinks.Add(sheetItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }


        /// <summary>
        /// Switches the linked workbook to the clicked sheet. Items whose Tag is not an IWorksheet
        /// are ignored.
        /// </summary>
        private void SheetNavItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            using var trace = _logger.IfTrace();
            try
            {
                // The pattern match on e.Item already excludes a null Tag.
                if (e.Item is BarButtonItem item && item.Tag is not null && item.Tag is SpreadsheetGear.IWorksheet)
                {
                    // Activates the sheet before the next two calls, which read the active
                    // worksheet to pick its integration definition and redraw the toolbars.
                    _linkedWorkbook.wbMain.ActiveWorksheet = item.Tag as SpreadsheetGear.IWorksheet;
                    _linkedWorkbook.SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet();
                    _linkedWorkbook.RepaintToolbarsPostExternalChange();
                }

            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }

        }

        /// <summary>
        /// Replaces the sheet items after the workbook has changed, for example when sheets are
        /// added, renamed or hidden. It does nothing until a workbook is linked.
        /// </summary>
        public void RebuildSheetNavigationMenu()
        {
            using var trace = _logger.IfTrace();
            try
            {
                if (_linkedWorkbook is not null)
                {
                    // Walks backwards so that removals do not shift the indexes still to be
                    // visited. The condition x > 0 stops before index 0, so the first link is
                    // kept.
                    for (var x = _sheetNavigationMenu.Links.Count - 1; x > 0; x--)
                    {
                        _sheetNavigationMenu.Links.RemoveAt(x);
                    }

                    // Disposes every sheet item created so far before new ones are built.
                    foreach (var sheetLink in _sheetNavLinks)
                    {
                        sheetLink.Dispose();
                    }

                    // Builds a fresh set of items from the workbook's current visible sheets.
                    RebuildSheetsMenuItems();
                }
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Sends _calculationId as ProvHeaderID to the ProvHeader/GetProvSummaryHasCTC endpoint and
        /// returns the server's answer unchanged.
        /// </summary>
        public bool DoesProvisionalHaveEstimatesSelected(bool displayPopup=true)
        {
            using var trace = _logger.IfTrace();
            try
            {
                // The server's boolean is used directly. Despite the variable's name, true lets
                // the caller go on and false leads to the warning.
                var noSelectedEstimates = Utils.ServerPostCall<bool>("ProvHeader/GetProvSummaryHasCTC", new Dictionary<string, object>
                {
                    {"ProvHeaderID", _calculationId}
                });

                // A false answer shows a blocking message box, unless displayPopup is false.
                if (!noSelectedEstimates)
                {
                    if (displayPopup)
                    {
                        MessageBox.Show("You have no estimate methods selected. You must select at least one method before you can open provisional content.", "No Estimate Method(s) Selected:");
                    }
                }
                // The workbook handler opens the provisional workbook only when this is true.
                return noSelectedEstimates;
            }
            catch (Exception exception)
            {
                trace.Error(exception);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Numbered 0 to 2. Menu building and action selection compare against these values with
        /// ==.
        /// </summary>
        public enum GoMenuTypes
        {
            Standard = 0,
            Provisional = 1,
            TaxReturn = 2,
        }
    }
}
