/*
 * Decides which items of a shared popup menu a right-click on the overview grid shows, and opens
 * the clicked item's view from the View submenu. The right-click handler looks up the tax-year
 * block under the mouse and then takes one of two branches. A cell without a calculation tag can
 * offer "create period". A calculation cell rebuilds the View submenu and can offer "new tax
 * year", "delete" and "update period date". Both branches use lock states fetched from the server.
 * The handler stores the clicked calculation tag in _rightClickTag, which the View item handlers
 * later read through SetQuickViewProps.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using SourceGrid;
using SourceGrid.Cells;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GoMenuHelper;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using Group = RenveFen.Data.Group;
using Point = System.Drawing.Point;

#endregion

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        private void gOverview_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Recorded for the double-click controller on every click, left or right, before
                // the button check.
                _doubleClickController.LastPosClick = gOverview.MouseCellPosition;

                if (e.Button == MouseButtons.Right)
                {
                    gOverview.ShowCell(gOverview.MouseCellPosition, false);
                    // Each item starts hidden except View, so the branches below only switch on
                    // what applies; any early return skips ShowPopup at the end, so no menu
                    // appears at all.
                    createNewPeriodToolStripMenuItem.Visibility = BarItemVisibility.Never;
                    updatePeriodDateToolStripMenuItem.Visibility = BarItemVisibility.Never;
                    createNewTaxYearAndPeriodToolStripMenuItem.Visibility = BarItemVisibility.Never;
                    viewToolStripMenuItem.Visibility = BarItemVisibility.Always;
                    deleteCalculationToolStripMenuItem.Visibility = BarItemVisibility.Never;

                    // Resetting first leaves the right-clicked cell as the only selected cell.
                    gOverview.Selection.ResetSelection(false);
                    gOverview.Selection.SelectCell(gOverview.MouseCellPosition, true);

                    // Null when the click falls outside every tax-year block; the empty-cell
                    // branch then returns without a popup.
                    var x = FindTaxYearbyCellPosition(gOverview.MouseCellPosition);
                    // Positions that do not hold a Cell end the handler before any tooltip or menu
                    // change.
                    if (!(gOverview.GetCell(gOverview.MouseCellPosition) is Cell cell))
                    {
                        return;
                    }

                    // A pending tooltip is dropped, and hidden if it is showing, before the menu
                    // opens.
                    if (_nextToolTip != null)
                    {
                        if (_toolTipDisplayed)
                        {
                            tTipController.HideHint();
                        }

                        _nextToolTip = null;
                    }

                    //Selected Items
                    if (!(cell.Tag is CalcTag rightClickedCalc))
                    {
                        // A cell inside a block with no calculation tag is an empty slot where a
                        // new period can be created.
                        if (x == null)
                        {
                            return;
                        }

                        popupHeader.Caption = x.company.Name + ":";
                        //Find how many - if any tax periods exist for the Tax Year
                        if (x.taxPeriods.Count > 0)
                        {
                            //Get last tax period ID
                            var id = x.taxPeriods.OrderBy(p => p.EndDate)
                                .LastOrDefault().ID;
                            //Call method to get calculation status - used to stop user from creating Period before Approval
                            var Parameters = new Dictionary<string, object>
                            {
                                {"TaxPeriodID", id},
                                {"UserID", Program.CurrentUser.ID}
                            };
                            // The check uses the block's period with the latest EndDate; if that
                            // calculation is not locked by approval the handler returns and no
                            // menu opens.
                            var calcLocks = Utils.ServerPostCall<CalculationEditableState>(
                                "Global/GetCalculationLockState", Parameters);

                            //Do not Show create period option if calc not Approved
                            if (!calcLocks.LockedByApprovedState)
                            {
                                return;
                            }
                        }
                        else
                        {
                            //Get previous years last period
                            var Parameters = new Dictionary<string, object>
                            {
                                {"CompanyID", x.company.ID},
                                {"UserID", Program.CurrentUser.ID}
                            };
                            //Call method to get calculation status - used to allow user to create period if last period not created post Approval
                            var calcLocks = Utils.ServerPostCall<CalculationEditableState>(
                                "Global/GetPreviousTaxYearCalculationLockStateOnTheLastPeriod", Parameters);

                            // A null state from the previous-year call does not block the menu;
                            // only a returned state that is not approved does.
                            if (calcLocks != null)
                            {
                                //Do not Show create period option if calc not Approved
                                if (!calcLocks.LockedByApprovedState)
                                {
                                    return;
                                }
                            }
                        }

                        // Select key(s) at the clicked cell row
                        var col = dateToColumn.FirstOrDefault(pair => pair.Value == gOverview.MouseCellPosition.Column).Key;
                        // Reverse lookup in dateToColumn: the first key whose column equals the
                        // clicked column, or the key type's default if none does. If some key maps
                        // to column 5 and the user clicks column 5, that key is stored on the
                        // block.
                        x.userRightClickedPeriodToCreate = col;

                        // Only the create item is offered here, with the matched block attached
                        // through its Tag.
                        createNewPeriodToolStripMenuItem.Visibility = BarItemVisibility.Always;
                        viewToolStripMenuItem.Visibility = BarItemVisibility.Never;
                        createNewPeriodToolStripMenuItem.Tag = x;
                    }
                    else
                    {
                        // Stored before the checks below, so it changes even when they end the
                        // handler without a popup.
                        _rightClickTag = rightClickedCalc;

                        // Needs a calculation, a block and at least one period in it; otherwise no
                        // menu opens.
                        if (rightClickedCalc.Calculation == null || x == null || !x.taxPeriods.Any() ||
                            x.taxPeriods.OrderBy(p => p.EndDate).LastOrDefault() == null)
                        {
                            return;
                        }

                        //Find out if the last calc you right click on is Approved or not - if not the create new tax year button is disabled.
                        var data = x.taxPeriods.OrderBy(p => p.EndDate).LastOrDefault();

                        //Call method to get calculation status - used to stop user from creating Tax Year before Approval
                        var Parameters = new Dictionary<string, object>
                        {
                            {"TaxPeriodID", data.ID},
                            {"UserID", Program.CurrentUser.ID}
                        };
                        // The lock state comes from the block's latest period, not necessarily the
                        // clicked one, and is reused further down to decide whether the period
                        // date can be updated.
                        var calcLocks = Utils.ServerPostCall<CalculationEditableState>(
                            "Global/GetCalculationLockState", Parameters);
                        var newtaxYear = new NewTaxCalculationWizard();

                        //Enable new Tax Year form right click
                        if (newtaxYear.isTaxYearFinised(_rightClickTag.Company.ID,
                                _rightClickTag.TaxPeriod.ID))
                        {
                            // Shown only when isTaxYearFinised returns true for the clicked
                            // company and period; otherwise it stays hidden from the reset above.
                            // Once shown, it is enabled or disabled according to the approval
                            // lock.
                            createNewTaxYearAndPeriodToolStripMenuItem.Enabled = true;
                            createNewTaxYearAndPeriodToolStripMenuItem.Visibility = BarItemVisibility.Always;


                            if (!calcLocks.LockedByApprovedState)
                            {
                                // Lets the disabled item's screen tip appear inside the menu, so
                                // the user can read why it cannot be clicked.
                                barManager1.ShowScreenTipsInMenus = true;
                                createNewTaxYearAndPeriodToolStripMenuItem.Enabled = false;

                                SuperToolTip t = new SuperToolTip();
                                ToolTipTitleItem tilteItem = new ToolTipTitleItem();
                                tilteItem.Text = "Create New Tax Year";
                                ToolTipItem item = new ToolTipItem();
                                item.Text =
                                    "The calculation must be approved before creating the new financial tax year.";
                                t.Items.Add(tilteItem);
                                t.Items.Add(item);
                                createNewTaxYearAndPeriodToolStripMenuItem.SuperTip = t;
                            }
                            else
                            {
                                createNewTaxYearAndPeriodToolStripMenuItem.Enabled = true;
                                SuperToolTip t = new SuperToolTip();
                                ToolTipTitleItem tilteItem = new ToolTipTitleItem();
                                tilteItem.Text = "Create New Tax Year";
                                ToolTipItem item = new ToolTipItem();
                                item.Text = "Click here to create a new tax year and its corresponding period.";
                                t.Items.Add(tilteItem);
                                t.Items.Add(item);
                                createNewTaxYearAndPeriodToolStripMenuItem.SuperTip = t;

                            }

                        }

                        //Get menu options
                        var parameters = new Dictionary<string, object>
                            {
                                {"calculationID", rightClickedCalc.Calculation.ID}
                            };
                        // Calculation-specific options come from the server.
                        var menuOptions =
                           Utils.ServerPostCall<string>("Calculation/GetCalculationOverviewMenuOptions", parameters);
                        popupHeader.Caption = rightClickedCalc.Company.Name + " [" + rightClickedCalc.TaxPeriod.Description + "]";
                        //Find CBCR record - if link is missing - do not enable click
                        foreach (var result in menuOptions.Split('|'))
                        {
                            // The CBCR item is enabled from the calculation's CBCAvailable flag.
                            cbCRToolStripMenuItem1.Enabled = rightClickedCalc.Calculation.CBCAvailable;
                        }

                        //Clear Menu
                        var links = new List<BarItemLink>();
                        // The links are copied to a list first, because removing them while
                        // enumerating ItemLinks would alter the collection being walked. They are
                        // then removed in reverse order and disposed, so the submenu is empty
                        // before it is rebuilt.
                        foreach (BarItemLink link in viewToolStripMenuItem.ItemLinks)
                        {
                            links.Add(link);
                        }

                        for (var index = links.Count - 1; index >= 0; index--)
                        {
                            var link = links[index];
                            viewToolStripMenuItem.RemoveLink(link);
                            link.Dispose();
                        }

                        //End Clear Menu
                        var goMenuType = Helpers.GoMenuHelper.GoMenuDevX.GoMenuTypes.Standard;
                        // A provisional year takes precedence over a tax-return year when both are
                        // set; with neither, the standard menu is used.
                        if (rightClickedCalc.ProvTaxYear != null)
                        {
                            goMenuType = Helpers.GoMenuHelper.GoMenuDevX.GoMenuTypes.Provisional;
                        }
                        else if (rightClickedCalc.TaxReturnYear != null)
                        {
                            goMenuType = Helpers.GoMenuHelper.GoMenuDevX.GoMenuTypes.TaxReturn;
                        }


                        // The lock passed to the menu carries only the current user's ID.
                        var savedInclupdeCalc = new Lock();
                        savedInclupdeCalc.UserID = Program.CurrentUser.ID;

                        List<Group> groupsToView = _companyGroups[rightClickedCalc.Company.ID];
                        // Receives the View submenu cleared above, together with the menu type and
                        // the clicked calculation's company, period, year and groups.
                        var goMenu = new Helpers.GoMenuHelper.GoMenuDevX(viewToolStripMenuItem, goMenuType,
                            rightClickedCalc.Company.ID, rightClickedCalc.TaxPeriod.ID, savedInclupdeCalc,
                            rightClickedCalc.Calculation, groupsToView, rightClickedCalc.TaxYear,
                            rightClickedCalc.TaxPeriod, rightClickedCalc.Company.UseRoyalty, false);

                        var mousePosition = MousePosition;
                        PointToClient(mousePosition);
                        deleteCalculationToolStripMenuItem.Visibility = BarItemVisibility.Never;
                        updatePeriodDateToolStripMenuItem.Visibility = BarItemVisibility.Never;
                        // Delete and update-period-date are only considered on the company's last
                        // accrual period; elsewhere both stay hidden.
                        var lastAccrualPeriod = IsLastAccrualPeriodForCompany(cell);
                        if (lastAccrualPeriod)
                        {
                            if (x == null)
                            {
                                return;
                            }

                            // Delete additionally depends on the user's permission; its Tag is set
                            // below either way.
                            if (Program.CurrentUser.CanDeleteCalculations())
                            {
                                deleteCalculationToolStripMenuItem.Visibility = BarItemVisibility.Always;
                            }

                            var lastTaxPeriod = x.taxPeriods.OrderByDescending(p => p.EndDate).FirstOrDefault();
                            if (lastTaxPeriod != null)
                            {
                                // The update item is hidden when the latest period starts where
                                // this method puts it and ends on the year end, i.e. when it is
                                // the final month of the year. For a year ending on day 31 of a
                                // 31-day month, that start is day 1 of the same month.
                                var taxYearEndDate = SubtractOneMonthSafely(x.taxYear.EndDate);
                                if (taxYearEndDate == lastTaxPeriod.StartDate && lastTaxPeriod.EndDate == x.taxYear.EndDate)
                                {
                                    updatePeriodDateToolStripMenuItem.Visibility = BarItemVisibility.Never;
                                }
                                else
                                {
                                    // Otherwise the period date can be updated only if the latest
                                    // period's calculation is not locked by state.
                                    if (calcLocks.LockedByState == false)
                                    {
                                        updatePeriodDateToolStripMenuItem.Visibility = BarItemVisibility.Always;
                                    }
                                }
                            }
                            else
                            {
                                // With no periods, the same lock rule alone decides.
                                if (calcLocks.LockedByState == false)
                                {
                                    updatePeriodDateToolStripMenuItem.Visibility = BarItemVisibility.Always;
                                }
                            }
                        }

                        // Set on every calculation right-click, whether or not the delete item is
                        // visible.
                        deleteCalculationToolStripMenuItem.Tag = rightClickedCalc.Calculation.ID;
                    }

                    // The menu is anchored below the last selected cell when one is recorded,
                    // otherwise at the mouse pointer.
                    if (_lastSelectedCellPosition.HasValue)
                    {
                        var rect = gOverview.PositionToRectangle(_lastSelectedCellPosition.Value);
                        var point = new Point(rect.Left, rect.Bottom);

                        var popupLocation = gOverview.PointToScreen(point);

                        ShortcutMenuStripDevX.ShowPopup(popupLocation);
                    }
                    else
                    {
                        ShortcutMenuStripDevX.ShowPopup(MousePosition);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the day after the date one month earlier. When the input is a month's last day,
        /// the earlier date is first moved to its own month's last day. Example: day 30 of a 30-day
        /// month follows a 31-day month. AddMonths(-1) gives day 30, the snap gives day 31, and
        /// adding one gives day 1 of the input month; without the snap the result would be day 31
        /// of the earlier month. A mid-month day 15 gives day 16 of the previous month.
        /// </summary>
        private static DateTime SubtractOneMonthSafely(DateTime date)
        {
            var isLastDayOfMonth = date.Day == DateTime.DaysInMonth(date.Year, date.Month);
            date = date.AddMonths(-1);
            if (isLastDayOfMonth)
            {
                date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
            }
            date = date.AddDays(1);
            return date;
        }

        public TaxYearBlockDefinition FindTaxYearbyCellPosition(Position rightClickPos)
        {
            // Matches the first block on the same row whose column range contains the column, with
            // both ends inclusive; null if none does. A block on row 3 spanning columns 2 to 5
            // matches a click at row 3, column 5.
            var taxYear = TaxYearInformation.FirstOrDefault(x => x.rowIndex == rightClickPos.Row && x.startColumn <= rightClickPos.Column && rightClickPos.Column <= x.endColumn);
            return taxYear;
        }

        private void SetQuickViewProps(string goToCalc)
        {
            try
            {
                // Set before the branches, and it stays set even when no branch matches. A
                // calculation wins over a provisional year, which wins over a tax-return year.
                Program.Shortcut_Show_Control = goToCalc;
                if (_rightClickTag.Calculation != null)
                {
                   Program.MainTCForm.ShowCTC(_rightClickTag.Company.ID, _rightClickTag.Calculation.ID, false);
                }
                else if (_rightClickTag.ProvTaxYear != null)
                {
                    Program.MainTCForm.ShowProvHeader(_rightClickTag.Company.ID, _rightClickTag.ProvHeader.ID, false);
                }
                else if (_rightClickTag.TaxReturnYear != null)
                {
                    Program.MainTCForm.ShowTRCTC(_rightClickTag.Company.ID, _rightClickTag.TaxReturnYear.ID, false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region Menu Strip Events

        /// <summary>
        /// Each View handler acts only after a right-click has stored a tag, and passes its own key
        /// to SetQuickViewProps.
        /// </summary>
        private void workbookToolStripMenuItem_View_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (_rightClickTag != null)
                {
                    SetQuickViewProps("workbook");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void cTCToolStripMenuItem_View_CTC_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (_rightClickTag != null)
                {
                    // The CTC view passes an empty string as its key.
                    SetQuickViewProps("");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void dTCToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (_rightClickTag != null)
                {
                    SetQuickViewProps("dtc");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void iTLToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (_rightClickTag != null)
                {
                    SetQuickViewProps("itl");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
    }
}
