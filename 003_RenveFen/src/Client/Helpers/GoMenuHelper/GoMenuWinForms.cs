/*
 * Builds and runs the drop-down of a WinForms toolbar button that moves between calculation
 * screens. The constructor creates the menu items, attaches MouseUp handlers, and adds only the
 * items that the menu type (Standard, Provisional or TaxReturn) and the flags allow. It then
 * gathers the items for a font reset, maps each CalculationSelection to its item, and disables and
 * italicises the item for the current screen. Click handlers pass (menu type, action) pairs to
 * HandleClick, which picks the action for the current GoMenuType, passes on the mouse button and
 * reports failures through Program.HandleError. Provisional actions first ask the server whether
 * any estimate method is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FluentDateTime;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Client.Helpers.GoMenuHelper
{
    /// <summary>
    /// One instance owns the items it adds to BtnGo. The handlers are closures over the readonly
    /// fields below, so every click uses the company, calculation, lock and period values given at
    /// construction.
    /// </summary>
    public class GoMenuWinForms
    {
        /// <summary>
        /// Selects which items the constructor builds and which action HandleClick runs. Because
        /// HandleClick reads GoMenuType on every click, a later change to that public field changes
        /// the chosen action, but not the items already in the menu.
        /// </summary>
        [Instrumented]
        public enum GoMenuTypes
        {
            /// <summary>
            /// Shows the fullest menu: CTL, RTL, reconciliation, GLR, disclosure, group submenu and
            /// journal are added only in this mode.
            /// </summary>
            Standard,
            /// <summary>
            /// Adds the provisional summary item and prefixes the CTC, DTC and RTC captions. Its
            /// actions are gated by a server check for selected estimates.
            /// </summary>
            Provisional,
            /// <summary>
            /// Prefixes the CTC, DTC and RTC captions and routes clicks to the tax-return variants
            /// of the screens, keyed by _calculationId.
            /// </summary>
            TaxReturn
        }


        
        /// <summary>
        /// Passed as the first argument to every Show call.
        /// </summary>
        private readonly int _currentCompanyId;
        /// <summary>
        /// Identifies the calculation for most screens. The Standard CTC and RTC actions use
        /// _thisCalculation.ID instead, and the provisional estimate check sends it to the server
        /// as ProvHeaderID.
        /// </summary>
        private readonly int _calculationId;
        /// <summary>
        /// The group CBC item does nothing when this is null, because its handler returns before
        /// HandleClick is called.
        /// </summary>
        private readonly int? _cbcGroupId;
        /// <summary>
        /// Passed to most screens. The provisional summary, Standard CTC and provisional RTC
        /// actions do not take it.
        /// </summary>
        private readonly Guid _thisLockId;
        private readonly CurrentCalculation _thisCalculation;
        /// <summary>
        /// Its Count decides whether the group submenu is built, so it must not be null. The same
        /// list is passed to the group and combined screens.
        /// </summary>
        private readonly List<Group> _thisCompanyGroups;
        /// <summary>
        /// Its StartDate begins the date range of the group and combined screens, and it supplies
        /// both dates for group CBC.
        /// </summary>
        private readonly TaxYear _thisTaxYear;
        /// <summary>
        /// Its ID keys the Standard workbook, trial balance and CBC screens, and its EndDate ends
        /// the group and combined date ranges.
        /// </summary>
        private readonly TaxPeriod _thisTaxPeriod;

        public GoMenuTypes GoMenuType;



        /// <summary>
        /// The button that owns the drop-down. Its DropDownItems order is what the separator scan
        /// at the end of the constructor walks.
        /// </summary>
        public ToolStripDropDownButton BtnGo;

        /// <summary>
        /// The item fields below stay null when their mode or flag skips creation. This applies to
        /// provisional summary, group items, trial balance and CBC, and CollectButtons and
        /// ResetFonts allow for it.
        /// </summary>
        private readonly ToolStripMenuItem _btnCtc;
        private readonly ToolStripMenuItem _btnProvSummary;
        private readonly ToolStripMenuItem _royaltiesMenuAnchor;
        private readonly ToolStripMenuItem _btnRtc;
        private readonly ToolStripMenuItem _btnDtc;
        private readonly ToolStripMenuItem _btnCtl;
        private readonly ToolStripMenuItem _btnRtl;
        private readonly ToolStripMenuItem _btnRecon;
        private readonly ToolStripMenuItem _btnGlr;
        private readonly ToolStripMenuItem _btnDisbs;
        private readonly ToolStripMenuItem _btnDdt;
        private readonly ToolStripMenuItem _btnCBcr;

        private readonly ToolStripMenuItem _btnDisclosure;
        private readonly ToolStripMenuItem _btnGroupDisbs;
        private readonly ToolStripMenuItem _btnGroupDdt;
        private readonly ToolStripMenuItem _btnGroupCtl;
        private readonly ToolStripMenuItem _btnGroupCBC;

        private readonly ToolStripMenuItem _btnGroupCombinedRtc;
        private readonly ToolStripMenuItem _btnGroupCombinedCtc;
        private readonly ToolStripMenuItem _btnGroupCombinedCtl;

        private readonly ToolStripMenuItem _btnGroupMenuAnchor;
        private readonly ToolStripMenuItem _btnJournal;

        private readonly ToolStripMenuItem _btnTrialBalance;

        private readonly ToolStripMenuItem _btnWorkbook;

        // These are all the buttons we'll need to reset their fonts between calls.
        List<ToolStripMenuItem> _allButtons = new();

        /// <summary>
        /// Built in AssignScreenLookup and used only in the constructor to find the current
        /// screen's item. Several selections share one item, so the Standard, provisional and
        /// tax-return variants of a screen all mark the same entry.
        /// </summary>
        Dictionary<CalculationSelection, ToolStripMenuItem> _calculationSelectionBridge;

        /// <summary>
        /// The items are added in a fixed order: provisional summary, CTC, DTC, CTL, combined CTL,
        /// royalties, reconciliation, disclosure, group, journal, CBC and workbook. Separators go
        /// between sections, and runs of adjacent separators are hidden at the end.
        /// currentSelection must be a key of the lookup whose item exists in this configuration,
        /// because it is indexed directly.
        /// </summary>
        public GoMenuWinForms(ToolStripDropDownButton mainButton, GoMenuTypes menuType,
                              Company currentCompany, int calculationId, Guid thisLock, CurrentCalculation thisCalculation,
                              List<Group> thisCompanyGroups, TaxYear thisTaxYear, TaxPeriod thisTaxPeriod, bool showRoyalties, bool hasTrialBalance,
                              CalculationSelection currentSelection, bool hasCBC, int? cbcGroupId)
        {
            BtnGo = mainButton;
            _currentCompanyId = currentCompany.ID;
            // Used only to decide whether the group-combined CTL item is shown.
            var isGroupCalculation = currentCompany.IsDivision;

            _calculationId = calculationId;
            _thisLockId = thisLock;
            _thisCalculation = thisCalculation;
            _thisCompanyGroups = thisCompanyGroups;
            _thisTaxYear = thisTaxYear;
            _thisTaxPeriod = thisTaxPeriod;
            GoMenuType = menuType;
            _cbcGroupId = cbcGroupId;

            // In Standard and TaxReturn modes these defaults mean no caption prefix. hasEstimates
            // is only read in Provisional mode.
            var hasEstimates = false;
            var captionPrefix = "";
            if (menuType == GoMenuTypes.Provisional)
            {
                // Calls the server during construction and suppresses the popup, so the menu opens
                // quietly with the gated items disabled rather than showing a warning.
                hasEstimates = DoesProvisionalHaveEstimatesSelected(false);
                // The prefix plus one space is put in front of only the CTC, DTC and RTC captions.
                // The other items keep their plain captions.
                captionPrefix = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup._ProvisionalPrefix) + " ";
                // Created only in Provisional mode and added first, so it sits above CTC. In other
                // modes the field stays null.
                _btnProvSummary = new ToolStripMenuItem();
                _btnProvSummary.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.ProvSummary);
                _btnProvSummary.MouseUp += BtnProvSummary_MouseUp;
                BtnGo.DropDownItems.Add(_btnProvSummary);
            }
            if (menuType == GoMenuTypes.TaxReturn)
            {
                captionPrefix = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup._TaxReturnPrefix) + " ";
            }
            
            //#Button1
            _btnCtc = new ToolStripMenuItem();
            // The handler is attached before the mode check, so items that are built but not added
            // still carry working handlers.
            _btnCtc.Text = captionPrefix + GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.CTC);
            _btnCtc.MouseUp += btnCTC_MouseUp;
            // This covers all three defined menu types, so CTC is added in every mode.
            if ((GoMenuType == GoMenuTypes.Standard) ||
                (GoMenuType == GoMenuTypes.Provisional) ||
                (GoMenuType == GoMenuTypes.TaxReturn))
            {
                BtnGo.DropDownItems.Add(_btnCtc);
            }

            _btnDtc = new ToolStripMenuItem();
            _btnDtc.Text = captionPrefix + GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.DTC);
            _btnDtc.MouseUp += btnDTC_MouseUp;
            // DTC is left out of the Provisional menu.
            if ((GoMenuType == GoMenuTypes.Standard) ||
                (GoMenuType == GoMenuTypes.TaxReturn))
            {
                BtnGo.DropDownItems.Add(_btnDtc);
            }

            //#Button3
            _btnCtl = new ToolStripMenuItem();
            _btnCtl.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.CTL);
            // The handler named for ITL opens the CTL screen.
            _btnCtl.MouseUp += btnITL_MouseUp;
            if ((GoMenuType == GoMenuTypes.Standard))
            {
                BtnGo.DropDownItems.Add(_btnCtl);
            }

            //#Group Combined ITL
            _btnGroupCombinedCtl = new ToolStripMenuItem();
            _btnGroupCombinedCtl.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCombinedCTL);
            _btnGroupCombinedCtl.MouseUp += BtnGCombinedITL_MouseUp;
            // Depends on the company being a division and on the current screen being CTL, not on
            // the menu type.
            if (isGroupCalculation &&
                currentSelection == CalculationSelection.CTL)
            {
                BtnGo.DropDownItems.Add(_btnGroupCombinedCtl);
            }

            //#Add royalties & titles 
            //#Line separator
            var tslRoyaltiesAndTitles = new ToolStripSeparator();
            // Always added. When showRoyalties is false it is hidden later rather than removed.
            BtnGo.DropDownItems.Add(tslRoyaltiesAndTitles);

            //#Button royalties & titles
            _royaltiesMenuAnchor = new ToolStripMenuItem();
            _royaltiesMenuAnchor.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.RoyaltiesSubMenu);
            // A submenu anchor with no click handler of its own. It holds RTC and, in Standard
            // mode, RTL.
            BtnGo.DropDownItems.Add(_royaltiesMenuAnchor);

            //#Button RTC
            _btnRtc = new ToolStripMenuItem();
            _btnRtc.Text = captionPrefix + GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.RTC);
            _btnRtc.MouseUp += btnRTC_MouseUp;
            // RTC is listed under the royalties submenu in every mode, not at the top level.
            _royaltiesMenuAnchor.DropDownItems.Add(_btnRtc);

            //#Button RTL
            _btnRtl = new ToolStripMenuItem();
            _btnRtl.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.RTL);
            _btnRtl.MouseUp += btnRTL_MouseUp;
            if ((GoMenuType == GoMenuTypes.Standard))
            {
                _royaltiesMenuAnchor.DropDownItems.Add(_btnRtl);
            }

            //#Add reconciliation, GLR 
            //#Line separator
            var tslRecon = new ToolStripSeparator();
            // Always added, even when reconciliation and GLR are not. The separator scan at the
            // end then hides it if it ends up adjacent to another separator.
            BtnGo.DropDownItems.Add(tslRecon);

            //#Button Recon
            _btnRecon = new ToolStripMenuItem();
            _btnRecon.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.Recon);
            _btnRecon.MouseUp += btnRecon_MouseUp;
            if ((GoMenuType == GoMenuTypes.Standard))
            {
                BtnGo.DropDownItems.Add(_btnRecon);
            }

            //#Button GLR
            _btnGlr = new ToolStripMenuItem();
            _btnGlr.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GLR);
            _btnGlr.MouseUp += btnGLR_MouseUp;
            if ((GoMenuType == GoMenuTypes.Standard))
            {
                BtnGo.DropDownItems.Add(_btnGlr);
            }

            //#Add disclosure 
            //#Button disbs
            _btnDisbs = new ToolStripMenuItem();
            // DISBS and DDT are always created, but they reach the menu only through the
            // disclosure submenu in Standard mode.
            _btnDisbs.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.DISBS);
            _btnDisbs.MouseUp += btnDISBS_MouseUp;

            //#Button ddt
            _btnDdt = new ToolStripMenuItem();
            _btnDdt.Text =GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.DDT);
            _btnDdt.MouseUp += btnDDT_MouseUp;

            var tslDisbsDdt = new ToolStripSeparator();

            _btnDisclosure = new ToolStripMenuItem();
            _btnDisclosure.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.Disclosure);
            // The separator and the disclosure anchor are added only when the anchor has its two
            // children, so the other modes get no empty disclosure entry.
            if ((GoMenuType == GoMenuTypes.Standard))
            {
                _btnDisclosure.DropDownItems.Add(_btnDisbs);
                _btnDisclosure.DropDownItems.Add(_btnDdt);
                BtnGo.DropDownItems.Add(tslDisbsDdt);
                BtnGo.DropDownItems.Add(_btnDisclosure);
            }

            // Group calculation (if exists)
            if (_thisCompanyGroups.Count > 0)
            {
                //#Button Group DISBS
                _btnGroupDisbs = new ToolStripMenuItem();
                _btnGroupDisbs.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupDISBS);
                _btnGroupDisbs.MouseUp += btnGroupDISBS_MouseUp;

                //#Button Group DDT
                _btnGroupDdt = new ToolStripMenuItem();
                _btnGroupDdt.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupDDT);
                _btnGroupDdt.MouseUp += btnGroupDDT_MouseUp;

                //#Button Group ITL
                _btnGroupCtl = new ToolStripMenuItem();
                _btnGroupCtl.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCTL);
                _btnGroupCtl.MouseUp += btnGroupITL_MouseUp;

                //#Button Group CBC
                _btnGroupCBC = new ToolStripMenuItem();
                _btnGroupCBC.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCBC);
                _btnGroupCBC.MouseUp += BtnGroup_CBC_MouseUp;

                //#Button Group Combine CTC
                _btnGroupCombinedCtc = new ToolStripMenuItem();
                _btnGroupCombinedCtc.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCombineCTC);
                _btnGroupCombinedCtc.MouseUp += BtnGCombinedCTC_MouseUp;

                //#Button Group Combine RTC
                _btnGroupCombinedRtc = new ToolStripMenuItem();
                _btnGroupCombinedRtc.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupCombinedRTC);
                _btnGroupCombinedRtc.MouseUp += BtnGCombinedRTC_MouseUp;

                //#Line separator
                var tslgroup = new ToolStripSeparator();
                BtnGo.DropDownItems.Add(tslgroup);

                //#Button Group 
                _btnGroupMenuAnchor = new ToolStripMenuItem();
                _btnGroupMenuAnchor.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.GroupSubMenu);
                // Group DISBS, DDT and CTL appear only in Standard mode. Group CBC also needs
                // hasCBC.
                if ((menuType == GoMenuTypes.Standard))
                {
                    _btnGroupMenuAnchor.DropDownItems.Add(_btnGroupDisbs);
                    _btnGroupMenuAnchor.DropDownItems.Add(_btnGroupDdt);
                    _btnGroupMenuAnchor.DropDownItems.Add(_btnGroupCtl);

                    if(hasCBC)
                    {
                        _btnGroupMenuAnchor.DropDownItems.Add(_btnGroupCBC);
                    }

                }

                // The combined CTC item appears in Standard and TaxReturn modes. Combined RTC
                // appears only when royalties are shown.
                if ((menuType == GoMenuTypes.Standard || 
                     menuType == GoMenuTypes.TaxReturn))
                {
                    _btnGroupMenuAnchor.DropDownItems.Add(_btnGroupCombinedCtc);
                    if (showRoyalties)
                    {
                        _btnGroupMenuAnchor.DropDownItems.Add(_btnGroupCombinedRtc);
                    }
                }

                // In Provisional mode nothing is added to the group submenu, so its anchor is left
                // out of the menu.
                if (_btnGroupMenuAnchor.DropDownItems.Count > 0)
                {
                    BtnGo.DropDownItems.Add(tslgroup);
                    BtnGo.DropDownItems.Add(_btnGroupMenuAnchor);
                }
            }

            // Created, with its handler, only when the company has a trial balance. Otherwise the
            // field stays null.
            if (hasTrialBalance)
            {
                //#Add separator and Trial Balance button
                _btnTrialBalance = new ToolStripMenuItem();
                _btnTrialBalance.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.TrialBalance);
                _btnTrialBalance.MouseUp += BtnTrialBalance_MouseUp;
            }
            //#Add journal 
            //#Line separator
            var tslJournal = new ToolStripSeparator();
           
            _btnJournal = new ToolStripMenuItem();
            // Standard and Provisional modes get the plain journal caption and TaxReturn gets its
            // own. The item is added only in Standard and TaxReturn modes.
            if (GoMenuType == GoMenuTypes.Provisional || (GoMenuType == GoMenuTypes.Standard))
            {
                _btnJournal.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.Journal);
            }
            else
            {
                _btnJournal.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.TaxReturnJournal);
            }
            _btnJournal.MouseUp += btnJournal_MouseUp;
            if ((GoMenuType == GoMenuTypes.Standard) ||
                (GoMenuType == GoMenuTypes.TaxReturn))
            {
                BtnGo.DropDownItems.Add(tslJournal);
                BtnGo.DropDownItems.Add(_btnJournal);
            }

            // The top-level CBC item is built when hasCBC is set, and shown only in Standard mode.
            if (hasCBC)
            {
                //#cBcr
                _btnCBcr = new ToolStripMenuItem();
                _btnCBcr.Text = GoMenuCaptionsLookup.Caption(GoMenuCaptionsLookup.GoMenuEndpointsLookup.CBcr);
                _btnCBcr.MouseUp += BtnCBcr_MouseUp;
                if ((GoMenuType == GoMenuTypes.Standard))
                {
                    BtnGo.DropDownItems.Add(_btnCBcr);
                }
            }


            // Hidden, not removed, so these items keep their positions in DropDownItems and still
            // count as neighbours in the separator scan below.
            if (!showRoyalties)
            {
                tslRoyaltiesAndTitles.Visible = false;
                _royaltiesMenuAnchor.Visible = false;
            }

            //#Add Workbook button
            _btnWorkbook = new ToolStripMenuItem();
            // The only caption set as a literal rather than taken from GoMenuCaptionsLookup.
            _btnWorkbook.Text = "Workbook";
            _btnWorkbook.MouseUp += BtnWorkbook_MouseUp;
            // Added last in every mode, so the workbook always ends the menu.
            BtnGo.DropDownItems.Add(_btnWorkbook);


            // The order matters. CollectButtons must fill _allButtons before ResetFonts walks it,
            // and ResetFonts must run before the italic font below, or it would overwrite it.
            CollectButtons();
            AssignScreenLookup();
            ResetFonts();

            // Disabling the item for the current screen stops it from being reopened from its own
            // menu. The italic font marks it as the current screen.
            _calculationSelectionBridge[currentSelection].Enabled = false;
            _calculationSelectionBridge[currentSelection].Font =
                new Font("Segoe UI", 8.5f, FontStyle.Italic);

            // Without selected estimates, the CTC, workbook and royalties entries are disabled.
            // The provisional summary stays usable.
            if (menuType == GoMenuTypes.Provisional)
            {
                if (!hasEstimates)
                {
                    _btnCtc.Enabled = false;
                    _btnWorkbook.Enabled = false;
                    _royaltiesMenuAnchor.Enabled = false;
                }
            }


            /* Now find consecutive separators and make all but the first invisible */
            var lastSeenAt = -10;
            for (var i = 0; i <= BtnGo.DropDownItems.Count - 1; i++)
            {
                // Non-separator items are skipped and leave lastSeenAt unchanged.
                if (!(BtnGo.DropDownItems[i] is ToolStripSeparator currentItem)) continue;
                if (i - 1 == lastSeenAt)
                    currentItem.Visible = false;
                lastSeenAt = i;
            }
        }

        /// <summary>
        /// Hides the Workbook entry (the workbook screen itself shows this menu) rather than removing it, so the item
        /// and its handler stay in place, as GoMenuDevX.HideWorkbookButton does.
        /// </summary>
        public void HideWorkbookButton()
        {
            _btnWorkbook.Visible = false;
        }

        /// <summary>
        /// Handles click events by executing the appropriate action based on the current context.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event data associated with the mouse click event.</param>
        /// <param name="clickActions">A tuple containing the action(s) to be executed based on specific contexts.</param>
        /// <remarks>
        /// Exceptions are passed to the application's error handler.
        /// </remarks>
        [Trace]
        [Instrumented]
        private void HandleClick(object sender, MouseEventArgs e, params (GoMenuTypes? context, Action<MouseButtons> action)[] clickActions)
        {
            // With exactly one pair, its action runs whatever the current GoMenuType and the
            // pair's context are. With several pairs, SingleOrDefault picks the one matching
            // GoMenuType. If none match, the default tuple has a null action and the click does
            // nothing. If two match, SingleOrDefault throws and the catch below handles it.
            try
            {
                (clickActions.Length != 1
                         ? clickActions.SingleOrDefault(x => x.context == GoMenuType)
                         : clickActions[0]
                ).action?.Invoke(e.Button);

                // After a right-button action, the owning drop-down is closed explicitly. The
                // drop-down is found through the sender's Owner, so a sender that is not a
                // ToolStripMenuItem skips this.
                if (e.Button == MouseButtons.Right)
                {
                    if ((sender as ToolStripMenuItem)?.Owner is ToolStripDropDown owner)
                        owner.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the selected action or in the close step is reported with medium
                // severity instead of propagating out of the MouseUp event.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }



        [Trace]
        [Instrumented]
        private void BtnGroup_CBC_MouseUp(object sender, MouseEventArgs e)
        {
            // When no CBC group id was given, HandleClick is not called, so neither the screen nor
            // the right-click close happens.
            if (_cbcGroupId.HasValue)
                HandleClick(sender, e, (GoMenuTypes.Standard, button =>
                    Program.MainTCForm.ShowGroupCBC(_cbcGroupId.Value, _thisTaxYear.StartDate, _thisTaxYear.EndDate, _thisLockId, button == MouseButtons.Right)));
        }

        [Trace]
        [Instrumented]
        private void BtnWorkbook_MouseUp(object sender, MouseEventArgs e)
        {
            // The Standard workbook is keyed by tax period ID, while the provisional and
            // tax-return workbooks use _calculationId. The Provisional branch asks the server
            // again with the popup on, so a change since the menu was built is seen.
            HandleClick(sender, e, (GoMenuTypes.Standard, button => Program.MainTCForm.ShowWorkbook(_currentCompanyId, _thisTaxPeriod.ID, _thisLockId, button == MouseButtons.Right)),
                                   (GoMenuTypes.Provisional, button =>
                                    {
                                        if (DoesProvisionalHaveEstimatesSelected())
                                            Program.MainTCForm.ShowProvWorkbook(_currentCompanyId, _calculationId, _thisLockId, e.Button == MouseButtons.Right);
                                    }),
                                   (GoMenuTypes.TaxReturn, button => Program.MainTCForm.ShowTRWorkbook(_currentCompanyId, _calculationId, _thisLockId, e.Button == MouseButtons.Right)));
        }

        /// <summary>
        /// Resets the fonts of all buttons in the collection to the default font ("Segoe UI" with size 8.5).
        /// </summary>
        [Trace]
        [Instrumented]
        private void ResetFonts()
        {
            // One Font instance is shared by every non-null item. The null filter is needed
            // because optional items are listed in _allButtons even when they were never created.
            var btnFont = new Font("Segoe UI", 8.5f);
            foreach (var item in _allButtons.Where(item => item != null))
                item.Font = btnFont;
            btnFont.Dispose();
        }

        /// <summary>
        /// Collects buttons and adds them to the list of all buttons.
        /// </summary>
        [Trace]
        [Instrumented]
        private void CollectButtons()
        {
            // Replaces the list from the field initializer. It lists every item field, whether or
            // not the item was created or added, so it may hold nulls.
            _allButtons = new List<ToolStripMenuItem>(new[]{_btnCtc,
                                                            _btnProvSummary, _royaltiesMenuAnchor, _btnRtc, _btnDtc,
                                                            _btnCtl, _btnRtl, _btnRecon, _btnGlr, _btnDisbs, _btnDdt, _btnCBcr,
                                                            _btnDisclosure, _btnGroupDisbs, _btnGroupDdt,
                                                            _btnGroupCtl,
                                                            _btnGroupCBC, _btnGroupCombinedRtc,
                                                            _btnGroupCombinedCtc, _btnGroupCombinedCtl,
                                                            _btnGroupMenuAnchor, _btnJournal, _btnTrialBalance, _btnWorkbook});
        }

        [Trace]
        [Instrumented]
        private void AssignScreenLookup()
        {
            // Values can be null when an item was not built for this configuration, for example
            // group items with no groups. Selections whose item is null cannot be used as the
            // constructor's currentSelection.
            _calculationSelectionBridge = new Dictionary<CalculationSelection, ToolStripMenuItem>
            {
                { CalculationSelection.CTC, _btnCtc },
                { CalculationSelection.ProvisionalCTC, _btnCtc },
                { CalculationSelection.TaxReturnCTC, _btnCtc },
                { CalculationSelection.GroupCombinedCTC, _btnGroupCombinedCtc },
                { CalculationSelection.ProvisionalSummary, _btnProvSummary },
                { CalculationSelection.RTC, _btnRtc },
                { CalculationSelection.ProvisionalRTC, _btnRtc },
                { CalculationSelection.TaxReturnRTC, _btnRtc },
                { CalculationSelection.GroupCombinedRTC, _btnGroupCombinedRtc },
                { CalculationSelection.DTC, _btnDtc },
                { CalculationSelection.CombinedDTC, _btnDtc },
                { CalculationSelection.TaxReturnDTC, _btnDtc },
                { CalculationSelection.CTL, _btnCtl },
                { CalculationSelection.GroupCombinedCTL, _btnGroupCombinedCtl },
                { CalculationSelection.GroupCTL, _btnGroupCtl },
                { CalculationSelection.RTL, _btnRtl },
                { CalculationSelection.Reconciliation, _btnRecon },
                { CalculationSelection.GLReconciliation, _btnGlr },
                { CalculationSelection.DISBS, _btnDisbs },
                { CalculationSelection.GroupDISBS, _btnGroupDisbs },
                { CalculationSelection.Additionality, _btnDdt },
                { CalculationSelection.DisclosureAdditionalityTB, _btnGroupDdt },
                { CalculationSelection.GeneralTernaryPlot, _btnCBcr },
                { CalculationSelection.GroupCBC, _btnGroupCBC },
                { CalculationSelection.TrialBalance, _btnTrialBalance },
                { CalculationSelection.Journal, _btnJournal },
                { CalculationSelection.ProvisionalJournal, _btnJournal },
                { CalculationSelection.TaxReturnJournal, _btnJournal }
            };
        }

        [Trace]
        [Instrumented]
        private void BtnProvSummary_MouseUp(object sender, MouseEventArgs e)
        {
            // A single pair, so it runs in any mode. The item exists only in Provisional mode.
            // This screen receives no lock id.
            HandleClick(sender, e, (GoMenuTypes.Provisional, button => Program.MainTCForm.ShowProvHeader(_currentCompanyId, _calculationId, e.Button == MouseButtons.Right)));
        }

        [Trace]
        [Instrumented]
        private void BtnCBcr_MouseUp(object sender, MouseEventArgs e)
        {
            // The pair is labelled Provisional, but as the only pair it runs regardless of
            // context, including in Standard mode, which is the only mode that adds this item.
            HandleClick(sender, e, (GoMenuTypes.Provisional, button => Program.MainTCForm.ShowCBC(_currentCompanyId, _thisTaxPeriod.ID, _thisLockId, e.Button == MouseButtons.Right)));
        }

        [Trace]
        [Instrumented]
        private void BtnGCombinedITL_MouseUp(object sender, MouseEventArgs e)
        {
            // Uses the tax period's end date with its time part removed by .Date. The item can be
            // shown in any mode, and as the only pair it runs in every mode.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowCombinedCTL(_currentCompanyId, _thisTaxPeriod.ID,
                            _thisCompanyGroups, _thisTaxPeriod.EndDate.Date,
                            _thisLockId, e.Button == MouseButtons.Right)));
        }

        [Trace]
        [Instrumented]
        private void BtnGCombinedRTC_MouseUp(object sender, MouseEventArgs e)
        {
            // The range runs from the tax-year start to the tax-period end, both truncated to
            // dates. In Provisional mode no pair matches and the click does nothing.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowCombinedRTC(_currentCompanyId, _thisTaxPeriod.ID,
                    _thisCompanyGroups, _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date, _thisLockId, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRCombinedRTC(_currentCompanyId, _calculationId,
                    _thisCompanyGroups, _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date, _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void BtnGCombinedCTC_MouseUp(object sender, MouseEventArgs e)
        {
            // Mirrors the combined RTC handler: Standard keys by tax period ID and TaxReturn by
            // _calculationId. Provisional has no pair.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowCombinedCTC(_currentCompanyId, _thisTaxPeriod.ID,
                                                                               _thisCompanyGroups, _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                               _thisLockId, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRCombinedCTC(_currentCompanyId, _calculationId,
                                                                                   _thisCompanyGroups, _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date,
                                                                                   _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void BtnTrialBalance_MouseUp(object sender, MouseEventArgs e)
        {
            // The Standard trial balance is keyed by tax period ID and the other modes by
            // _calculationId. The Provisional branch opens its screen only after the estimate
            // check passes.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowTrialBalance(_currentCompanyId, _thisTaxPeriod.ID , _thisLockId, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.Provisional, mouseButton =>
                                    {
                                        if(DoesProvisionalHaveEstimatesSelected())
                                            Program.MainTCForm.ShowProvTrialBalance(_currentCompanyId, _calculationId, _thisLockId, e.Button == MouseButtons.Right);
                                    }),
                                   (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRTrialBalance(_currentCompanyId, _calculationId, _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void btnCTC_MouseUp(object sender, MouseEventArgs e)
        {
            // Standard passes _thisCalculation.ID, not _calculationId. Provisional re-checks
            // estimates with the popup on, because the disabled state set at construction may be
            // out of date.
            HandleClick(sender, e, (GoMenuTypes.Standard, button => Program.MainTCForm.ShowCTC(_currentCompanyId, _thisCalculation.ID, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.Provisional, button =>
                                    {
                                        if (DoesProvisionalHaveEstimatesSelected())
                                            Program.MainTCForm.ShowProvCTC(_currentCompanyId, _calculationId, 0, e.Button == MouseButtons.Right);
                                    }),
                                   (GoMenuTypes.TaxReturn, button => Program.MainTCForm.ShowTRCTC(_currentCompanyId, _calculationId, 0, e.Button == MouseButtons.Right)));
        }

        /// <summary>
        /// Public, so callers outside the menu can use the same check. The constructor calls it
        /// with displayPopup false, and click handlers use the default, true.
        /// </summary>
        public bool DoesProvisionalHaveEstimatesSelected(bool displayPopup = true)
        {
            var arguments = new Dictionary<string, object>
            {
                {"ProvHeaderID", _calculationId}
            };  
            

            // A blocking server call, so on the UI thread each provisional click waits for this
            // reply before any screen opens.
            var canContinue = Utils.ServerPostCall<bool>("ProvHeader/GetProvSummaryHasCTC", arguments);

            // Only a false answer can lead to the message box, and it is shown only when
            // displayPopup is true.
            if (canContinue) return true;
            if (displayPopup)
                MessageBox.Show(
                    @"You have no estimate methods selected. You must select at least one method before you can open provisional content.",
                                @"No Estimate Method(s) Selected:");
            return false;
        }


        private void btnRTC_MouseUp(object sender, MouseEventArgs e)
        {
            // The provisional RTC screen is opened without the lock id, unlike the Standard and
            // TaxReturn variants.
            HandleClick(sender, e, (GoMenuTypes.Standard, button => Program.MainTCForm.ShowRTC(_currentCompanyId, _thisCalculation.ID, _thisLockId, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.Provisional, button =>
                                    {
                                        if(DoesProvisionalHaveEstimatesSelected())
                                            Program.MainTCForm.ShowProvRTC(_currentCompanyId, _calculationId, e.Button == MouseButtons.Right);
                                    }),
                                   (GoMenuTypes.TaxReturn, button => Program.MainTCForm.ShowTRRTC(_currentCompanyId, _calculationId, _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void btnDTC_MouseUp(object sender, MouseEventArgs e)
        {
            // The Standard DTC screen also receives the calculation's OpeningBalancesEntered flag.
            // Provisional has no pair, which matches DTC being left out of that menu.
            HandleClick(sender, e, (GoMenuTypes.Standard, button => Program.MainTCForm.ShowDTC(_currentCompanyId, _calculationId,
                                                                           _thisCalculation.OpeningBalancesEntered, _thisLockId, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.TaxReturn, button => Program.MainTCForm.ShowTRDTC(_currentCompanyId, _calculationId, _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void btnITL_MouseUp(object sender, MouseEventArgs e)
        {
            // A single Standard pair, so it runs whenever the item is shown. It is reachable only
            // from Standard mode.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowCTL(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void btnRTL_MouseUp(object sender, MouseEventArgs e)
        {
            // Like the CTL handler, this runs only from the Standard menu, which is the only one
            // that adds RTL.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowRTL(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void btnRecon_MouseUp(object sender, MouseEventArgs e)
        {
            // Reconciliation is added only in Standard mode, so the single pair is never reached
            // from another mode.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowRecon(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)));
        }

        private void btnGLR_MouseUp(object sender, MouseEventArgs e)
        {
            // Same pattern as reconciliation: the item is added only in Standard mode.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowGLR(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)));
        }

        [Trace]
        [Instrumented]
        private void btnDISBS_MouseUp(object sender, MouseEventArgs e)
        {
            // Reached through the disclosure submenu, which exists only in Standard mode.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowDISBS(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)));
        }


        private void btnDDT_MouseUp(object sender, MouseEventArgs e)
        {
            // The DDT item also lives only in the Standard disclosure submenu.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowDDT(_currentCompanyId, _calculationId,
                _thisLockId, e.Button == MouseButtons.Right)));
        }


        [Trace]
        [Instrumented]
        private void btnGroupDISBS_MouseUp(object sender, MouseEventArgs e)
        {
            // Group screens take the whole group list and a date range from the tax-year start to
            // the tax-period end, instead of a calculation id.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowGroupDISBS(_currentCompanyId, _thisCompanyGroups,
                                    _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date, _thisLockId,
                                    e.Button == MouseButtons.Right)));
        }

        private void btnGroupDDT_MouseUp(object sender, MouseEventArgs e)
        {
            // Uses the same group list and date range as group DISBS.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowGroupDDT(_currentCompanyId, _thisCompanyGroups,
                                                                _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date, _thisLockId,
                                                                e.Button == MouseButtons.Right)));
        }

        [Trace]
        [Instrumented]
        private void btnGroupITL_MouseUp(object sender, MouseEventArgs e)
        {
            // The group item named for ITL opens the group CTL screen, with the same arguments as
            // the other group screens.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowGroupCTL(_currentCompanyId, _thisCompanyGroups,
                                    _thisTaxYear.StartDate.Date, _thisTaxPeriod.EndDate.Date, _thisLockId,
                                    e.Button == MouseButtons.Right)));
        }


        private void btnJournal_MouseUp(object sender, MouseEventArgs e)
        {
            // The Standard and TaxReturn journals both take _calculationId and the lock.
            // Provisional has no pair, which matches the journal being left out of that menu.
            HandleClick(sender, e, (GoMenuTypes.Standard, mouseButton => Program.MainTCForm.ShowJournal(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)),
                                   (GoMenuTypes.TaxReturn, mouseButton => Program.MainTCForm.ShowTRJournal(_currentCompanyId, _calculationId,
                                    _thisLockId, e.Button == MouseButtons.Right)));
        }
    }
}
