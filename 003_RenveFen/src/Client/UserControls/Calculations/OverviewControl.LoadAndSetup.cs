#region

using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Framework;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using DevExpress.Utils;
using DevExpress.XtraDiagram;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid;
using SourceGrid;

#endregion

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        private bool ShouldAllowHotReload()
        {
            return _initialLoad;
        }

        private Font CreateFont(int fontSize = 8, FontStyle fontStyle = FontStyle.Regular)
        {
            return new Font(_defaultFontFamilyName, fontSize, fontStyle);
        }

        private void InitializeImages()
        {
            _newBitmap = Program.MainTCForm.GetStandardBitmap("new");
            _reviewRequestedBitmap = Program.MainTCForm.GetStandardBitmap("blue-filled-clock");
            _approvalRequestedBitmap = Program.MainTCForm.GetStandardBitmap("green-filled-clock");
            NeedsAdjustmentsBitmap = Program.MainTCForm.GetStandardBitmap("cross");
            _reviewedBitmap = Program.MainTCForm.GetStandardBitmap("blue-tick");
            _approvedBitmap = Program.MainTCForm.GetStandardBitmap("tick");
            _lockedBitmap = Program.MainTCForm.GetStandardBitmap("lock");
            _acquiredDisposedBitmap = Program.MainTCForm.GetStandardBitmap("yellow-tick");

            Legend_New.ImageOptions.Image = _newBitmap;
            Legend_PendingReview.ImageOptions.Image = _reviewRequestedBitmap;
            Legend_Reviewed.ImageOptions.Image = _reviewedBitmap;
            Legend_PendingApproval.ImageOptions.Image = _approvalRequestedBitmap;
            Legend_Approved.ImageOptions.Image = _approvedBitmap;
            Legend_NeedsAdjustment.ImageOptions.Image = NeedsAdjustmentsBitmap;
            Legend_Locked.ImageOptions.Image = _lockedBitmap;
            Legend_AquiredDisposed.ImageOptions.Image = _acquiredDisposedBitmap;

            Legend_Accrual.ImageOptions.Image = CreateColorSwatch(_newAccrualColor, _overviewSettings.IconSize);
            Legend_Provisional.ImageOptions.Image = CreateColorSwatch(_newProvisionalColor, _overviewSettings.IconSize);
            Legend_TaxReturn.ImageOptions.Image = CreateColorSwatch(_newTaxReturnColor, _overviewSettings.IconSize);
            Legend_CarbonTax.ImageOptions.Image = CreateColorSwatch(_newCarbonTaxColor, _overviewSettings.IconSize);
        }

        private Image CreateColorSwatch(Color color, int size = 16)
        {
            // The caller owns the returned bitmap and is responsible for disposing it.
            Bitmap bitmap = new Bitmap(size, size);

            using (Graphics g = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, 0, 0, size, size);
            }

            return bitmap;
        }

        private Size CreateBitmapSizeFromSettings()
        {
            Size bitmapSize = new Size(_overviewSettings.IconSize, _overviewSettings.IconSize);
            return bitmapSize;
        }

        /// <summary>
        ///     Handling mouse wheel messages.
        /// </summary>
        /// <param name="m">
        ///     Microsoft Windows message.
        /// </param>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != 0x020A) // WM_MOUSEWHEEL
                return false;

            // The message goes to the focused window, so the window under the cursor is looked up
            // instead, letting the wheel work over a grid that lacks focus.
            var hWnd = WindowFromPoint(Cursor.Position);

            // Workaround to attempt to get control under cursor regardless 
            // whether control is active or not
            var targetControl = Control.FromHandle(hWnd);

            if (hWnd == IntPtr.Zero || targetControl == null)
                return false;

            Grid targetGrid = targetControl as Grid;

            if (targetGrid == null)
                return false;

            // WParam packs the wheel delta in its high 16 bits as a signed value; on 64-bit the
            // pointer may hold a sign-extended value, so the shift pair keeps only the low 32 bits
            // before taking the high word. Example: a delta of -120 arrives as 0xFF880000, and the
            // arithmetic shift by 16 gives -120.
            var delta = (long) m.WParam >= int.MaxValue
                ? new IntPtr((long) m.WParam << 32 >> 32).ToInt32() >> 16
                : m.WParam.ToInt32() >> 16;

            delta *= -1; // Target grid behaves opposite of standard behavior
            // Only the sign of the delta matters: one line is scrolled per message whatever the
            // magnitude, and a zero delta counts as direction 0 (left).
            var direction = delta > 0 ? 1 : 0;

            // Wheel turns into sideways scrolling when the grid has only a horizontal bar, or when
            // Shift is held and a horizontal bar exists; otherwise the message passes on for
            // normal vertical handling.
            if (targetGrid.VScrollBarVisible == false &&
                targetGrid.HScrollBarVisible ||
                targetGrid.HScrollBarVisible &&
                (ModifierKeys & Keys.Shift) != 0)
            {
                // Horizontal scroll up (left) and down (right)
                if (direction == 0)
                    gOverview.CustomScrollLineLeft();
                else
                    gOverview.CustomScrollLineRight();

                // Returning true swallows the message so the grid does not also scroll vertically.
                return true;
            }

            return false;
        }

        private void GetStartDateOnFirstLoad()
        {
            if (_initialLoad)
            {
                // Default to current year plus one or max if current year plus one is greater than max
                // If current year plus one is less than min, use min
                var year = DateTime.Now.Year + 1;
                if (year > _maxTaxYear.Year)
                    year = _maxTaxYear.Year;

                // Start is three years before the end year so four years show. Example: with max
                // tax year 2030 and current year 2024, year = 2025 and start = 2022, clamped up to
                // the min tax year if lower.
                _displayYearStart = year - 3; // 4 total years to display,
                                            // ie: start year 2020 end year 2023
                                            // 2020, 2021, 2022, 2023
                if (_displayYearStart < _minTaxYear.Year)
                    _displayYearStart = _minTaxYear.Year;
            }

            // Cleared even when not initially loading, so later reloads keep the user's chosen
            // start year.
            _initialLoad = false;
        }

        private void SetUpDateRanges()
        {
            var parms = new Dictionary<string, object>
            {
                {"UserID", Program.CurrentUser.ID}
            };

            var cbStart = DateFilterStart.Edit as RepositoryItemComboBox;
            var cbEnd = DateFilterEnd.Edit as RepositoryItemComboBox;

            var dates = Utils.ServerPostCall<List<DateTime>>("Global/GetOverviewBookendDates", parms);

            cbStart.Items.Clear();
            cbEnd.Items.Clear();

            // Expects the server to return at least two dates, the min first and the max second;
            // fewer would throw here.
            _minTaxYear = dates[0];
            _maxTaxYear = dates[1];
            _displayDefaultYearEnd = _maxTaxYear.Year;

            // Must run after min and max are known, because the default start is clamped to them.
            GetStartDateOnFirstLoad();

            for (int i = _minTaxYear.Year; i <= _maxTaxYear.Year; i++)
            {
                cbStart.Items.Add(i.ToString());
                cbEnd.Items.Add(i.ToString());
            }

            // Raised while setting EditValue so change handlers can tell programmatic updates from
            // user picks.
            _checkingDates = true;

            DateFilterStart.EditValue = _displayYearStart.ToString();
            // A zero end year means none chosen yet, so the latest available year is used.
            DateFilterEnd.EditValue = _displayYearEnd == 0 
                ? _displayDefaultYearEnd.ToString() 
                : _displayYearEnd.ToString();

            _checkingDates = false;
        }

        private void OverviewControl_SizeChanged(object sender, EventArgs e)
        {
            // Skipped during first load and when nothing is selected, since LastPosClick is not
            // meaningful then.
            if (_doubleClickController == null || gOverview.Selection.IsEmpty() || _initialLoad)
                return;

            // Only data cells (column 3 onward, row 2 onward) are scrolled back into view; header
            // and calc-name cells are ignored.
            if (_doubleClickController.LastPosClick.Column > 2 &&
                _doubleClickController.LastPosClick.Row > 1)
                gOverview.ShowCell(_doubleClickController.LastPosClick, true);
        }

        protected override void OnLoad(EventArgs e)
        {
            _loading = true;

            var operationTask = new MeasuredWaitOperationTask("Preparing Group Overview...", string.Empty, 3, 0);

            WaitOperationManager.Instance.StartBlockingWaitOperation(ParentForm, operationTask, controller =>
            {
                // Legends and swatches need the control's designer children and settings to exist,
                // so this runs in OnLoad rather than the constructor.
                InitializeImages(); // Need to do this after the UC is loaded

                // Set display year range for date filters
                SetUpDateRanges();

#if RENVEFEN_OTHER_VERSION // GoldenSource, the _combinedCalcs/_provisional/_compareCalcs/_returns fields and Rebuild() are declared nowhere in any part; RebuildAll() below loads the overview
                var result = Program.GoldenSource.GetCalcsByColumnURLs();

                _combinedCalcs = result.GetValueOrDefault("CombinedCalcs");
                _provisional = result.GetValueOrDefault("Provisional");
                _compareCalcs = result.GetValueOrDefault("CompareCalcs");
                _returns = result.GetValueOrDefault("Returns");


                Rebuild();
#endif
            });

            // Runs after the blocking wait operation returns, and RebuildAll follows with _loading
            // cleared.
            _loading = false;
            RebuildAll();
        }

        protected override void OnCreateControl()
        {
            try
            {
                base.OnCreateControl();

                if (_firstScrollToCell)
                    _firstScrollToCell = false;
            }
            catch (Exception e)
            {
                Program.HandleError(e, Program.Severity.Medium, null);
            }
        }

        public override void SelectedCalcChanged(string calcId, string calcType)
        {
            // calcId must be an integer string; int.Parse throws otherwise.
            SelectCellByCalcId(int.Parse(calcId));

            base.SelectedCalcChanged(calcId, calcType);
        }

        public void SelectCellByCalcId(int id)
        {
            // Columns 0-2 form the calc column group and rows 0-1 are headers, so the search
            // starts at (2, 3).
            for (var column = 3; column < gOverview.Columns.Count; column++) // Skipping first 3 columns - always calc columns
            {
                for (var row = 2; row < gOverview.Rows.Count; row++) // Rows start on the 3rd
                {
                    var cell = gOverview[row, column];

                    if (cell?.Tag == null)
                        continue;

                    // Every tagged cell in the data area is assumed to carry a CalcTag; another
                    // tag type would throw here.
                    var tag = (CalcTag) cell.Tag;

                    if (tag.Calculation == null && tag.ProvTaxYear == null && tag.TaxReturnYear == null)
                        continue;

                    // The first matching cell in column order wins; later duplicates of the same
                    // ID are never selected.
                    if (tag.Calculation != null && tag.Calculation.ID == id && column > 2)
                    {
                        gOverview.Selection.ResetSelection(false);

                        // LastPosClick is updated so a later resize re-shows this same cell.
                        _doubleClickController.LastPosClick = new Position(row, column);

                        gOverview.Selection.SelectCell(_doubleClickController.LastPosClick, true);

                        gOverview.ShowCell(_doubleClickController.LastPosClick, true);

                        return;
                    }

                    // Matches on ProvHeader.ID but tests ProvTaxYear for null, so ProvHeader must
                    // be set whenever ProvTaxYear is.
                    if (tag.ProvTaxYear != null && tag.ProvHeader.ID == id && column > 2) // column 0-2 make up the calc column group
                    {
                        gOverview.Selection.ResetSelection(false);

                        _doubleClickController.LastPosClick = new Position(row, column);

                        gOverview.Selection.SelectCell(_doubleClickController.LastPosClick, true);

                        gOverview.ShowCell(_doubleClickController.LastPosClick, true);

                        return;
                    }

                    if (tag.TaxReturnYear != null && tag.TaxReturnYear.ID == id && column > 2) // column 0-2 make up the calc column group
                    {
                        gOverview.Selection.ResetSelection(false);

                        _doubleClickController.LastPosClick = new Position(row, column);

                        gOverview.Selection.SelectCell(_doubleClickController.LastPosClick, true);

                        gOverview.ShowCell(_doubleClickController.LastPosClick, true);

                        return;
                    }
                }
            }
        }
    }
}
