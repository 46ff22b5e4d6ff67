/*
 * Drives the DDT calculation control's toolbar and its navigation menu. Workflow reads the
 * calculation options and the user's roles to decide which tool strip items are enabled, visible
 * or highlighted in orange. It then fills the views combo box and hands off to
 * ActionButtonsForTheCalculationState, which adjusts the editing buttons by lock and state, while
 * PopulateGrid redraws the grid and disables those buttons after a full redraw. The remaining
 * handlers each open another screen through Program.MainTCForm, passing the current company and
 * mostly the tax period and lock ID, and report failures through Program.HandleError. Every method
 * shares one static tracer and the same enter/leave tracing pattern around its body.
 */
using System;
using System.Linq;
using System.Drawing;
using RenveFen.Client.UserControls.Base;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DDTControl : ExportableControl
    {
        /// <summary>
        /// One logger for the whole type, created once from typeof(DDTControl) and shared by all
        /// instances and by every method in this partial class.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter DDTControlTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DDTControl));
        /// <summary>
        /// Rebuilds the toolbar from ThisCalcOptions and Program.Roles in a fixed order.
        /// Availability flags and highlight colours come first, then every editing and review item
        /// is reset to hidden, then role checks reveal items, then a rolled-back calculation hides
        /// the editing buttons again, and last the lock and state rules run. Moving a step changes
        /// the outcome, since each later step overwrites the Visible or Enabled flags set before
        /// it.
        /// </summary>
        private void Workflow()
        {
            // This string is the name the tracer receives, so it does not follow a rename of the
            // method by itself.
            const string methodName = "Workflow()";
            // Tag read by ShouldTrace; this method is tagged level 2, as are all the methods here
            // except ActionButtonsForTheCalculationState.
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            // Stays 0 unless the entry was traced; it is passed to TraceLeave together with the
            // end timestamp, both in Stopwatch ticks rather than milliseconds.
            long startTimestamp = 0;

            // Entry is traced, and the clock started, only when the tracer accepts this method
            // name and tag.
            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // The outer try only traces and rethrows; the inner try/finally makes sure the tool
            // strip layout is resumed.
            try
            {
                try
                {
                    // Layout is suspended so the many Visible, Enabled and colour changes below do
                    // not each relayout tsMain; the finally block resumes it even when a later
                    // step throws.
                    tsMain.SuspendLayout();

                    // Availability flags map straight onto menu items, but TB availability
                    // controls visibility while groups and GL recon only enable or disable their
                    // items.
                    groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                    glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                    trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                    // Orange marks an item that still needs mapping; otherwise
                    // _SavedButtonBGColour is applied, so a flag that has cleared since the last
                    // call removes the highlight.
                    if (ThisCalcOptions.MappingRequired)
                    {
                        btnMapping.BackColor = Color.Orange;
                    }
                    else
                    {
                        btnMapping.BackColor = _SavedButtonBGColour;
                    }

                    // The views combo box goes back to white, not to _SavedButtonBGColour, when no
                    // mapping is needed.
                    if (ThisCalcOptions.IsViewRequireMapping)
                    {
                        tscbViews.ComboBox.BackColor = Color.Orange;
                    }
                    else
                    {
                        tscbViews.ComboBox.BackColor = Color.White;
                    }

                    if (ThisCalcOptions.CurrentYearMappingRequired)
                    {
                        currentYearMappingsToolStripMenuItem.BackColor = Color.Orange;
                    }
                    else
                    {
                        currentYearMappingsToolStripMenuItem.BackColor = _SavedButtonBGColour;
                    }

                    // When previous-year mappings are unavailable the item is hidden; when
                    // available only its colour is set, so this method never makes the item
                    // visible again once hidden.
                    if (ThisCalcOptions.PreviousYearMappingAvailable)
                    {
                        if (ThisCalcOptions.PreviousYearMappingRequired)
                        {
                            previousYearMappingsToolStripMenuItem.BackColor = Color.Orange;
                        }
                        else
                        {
                            previousYearMappingsToolStripMenuItem.BackColor = _SavedButtonBGColour;
                        }
                    }
                    else
                    {
                        previousYearMappingsToolStripMenuItem.Visible = false;
                    }

                    // Baseline: the five editing buttons are hidden and disabled and the review
                    // separator and button are hidden, so only the role checks below can reveal
                    // them. Those checks set only Visible, never Enabled.
                    btnAddNew.Visible = false;
                    btnAddNew.Enabled = false;
                    btnDelete.Visible = false;
                    btnDelete.Enabled = false;
                    btnSwap.Visible = false;
                    btnSwap.Enabled = false;
                    btnUp.Visible = false;
                    btnUp.Enabled = false;
                    btnDown.Visible = false;
                    btnDown.Enabled = false;
                    tssReview.Visible = false;
                    btnReviewComment.Visible = false;

                    functionalCurrencyToolStripMenuItem.Enabled = ThisCalcOptions.AllowFC;
                    royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

                    // Editable is taken from the options here and read by the role checks that
                    // follow.
                    Editable = ThisCalcOptions.Editable;

                    // Role checks are cumulative: each can only turn items on, so a user with
                    // several roles sees the union. For example, a Preparer on a non-editable
                    // calculation that allows review comments gets the review button but no
                    // editing buttons.
                    if (Program.Roles.Contains("Reviewer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        btnSwap.Visible = true;
                        btnUp.Visible = true;
                        btnDown.Visible = true;
                    }

                    // Capture-only preparers get the review items only when the calculation is
                    // editable and allows review comments, and this check never shows the editing
                    // buttons.
                    if (Program.Roles.Contains("Preparer (Capture Only)") && Editable && ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    // For a Preparer, the editing buttons depend on Editable and the review items
                    // on AllowReviewComments, each independently of the other.
                    if (Program.Roles.Contains("Preparer"))
                    {
                        if (Editable)
                        {
                            btnAddNew.Visible = true;
                            btnDelete.Visible = true;
                            btnSwap.Visible = true;
                            btnUp.Visible = true;
                            btnDown.Visible = true;
                        }

                        if (ThisCalcOptions.AllowReviewComments)
                        {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }

                    // Reviewers and approvers on an editable calculation get every editing and
                    // review item.
                    if (Program.Roles.Contains("Reviewer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        btnSwap.Visible = true;
                        btnUp.Visible = true;
                        btnDown.Visible = true;
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    if (Program.Roles.Contains("Approver") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        btnSwap.Visible = true;
                        btnUp.Visible = true;
                        btnDown.Visible = true;
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    // These two checks ignore Editable: an Approver may comment on a Reviewed
                    // calculation and an External Reviewer on an Approved one, without gaining
                    // editing buttons.
                    if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    // Runs after all role checks so it overrides them: a rolled-back calculation
                    // never shows the editing buttons whatever the roles, but the review items are
                    // left as the roles set them.
                    if (ThisCalcOptions.RolledBack)
                    {
                        btnAddNew.Visible = false;
                        btnDelete.Visible = false;
                        btnSwap.Visible = false;
                        btnUp.Visible = false;
                        btnDown.Visible = false;
                    }

                    // The combo is cleared before refilling so repeated Workflow calls do not
                    // duplicate entries.
                    tscbViews.Items.Clear();
                    tscbViews.Items.AddRange(Views.ToArray());
                    // Single throws if no view, or more than one, has CurrentViewId; that
                    // exception passes through the finally, is traced in the catch below and
                    // rethrown to the caller.
                    tscbViews.SelectedItem = Views.Single(x => x.ViewId == ThisCalcOptions.CurrentViewId);

                    // Runs last and inside the suspended layout, so its Enabled changes take
                    // precedence over anything set above.
                    ActionButtonsForTheCalculationState();
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
            catch (Exception exception)
            {
                // On failure the leave is traced with the exception under the name $exception, and
                // throw; rethrows the original exception with its stack trace intact.
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // Normal exit is traced only when the tracer accepts it; this is never reached after
            // the catch block rethrows.
            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Sets Enabled for the delete, swap, up, down and review comment buttons from ThisLock and
        /// ThisCalcOptions.State, and touches neither btnAddNew nor any Visible flag. It is public,
        /// so when called outside Workflow the tool strip layout is not suspended around it.
        /// </summary>
        public void ActionButtonsForTheCalculationState()
        {
            const string methodName = "ActionButtonsForTheCalculationState()";
            // Tagged level 1, whereas every other method in this file uses level 2.
            var traceTags = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // When this user does not hold the lock and the calculation is New or Needs
                // Adjustments, the buttons are disabled; in any other state, or when the lock is
                // held, their Enabled values are left as they were.
                if (!ThisLock.LockedByMe)
                {
                    if (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments")
                    {
                        btnDelete.Enabled = false;
                        btnSwap.Enabled = false;
                        btnUp.Enabled = false;
                        btnDown.Enabled = false;

                        btnReviewComment.Enabled = false;
                    }
                }

                // Checked after the lock rule, so a reviewer lock re-enables the buttons even in
                // the case just disabled. For example, State New, not locked by me and isReviwer
                // true ends with all five enabled.
                if (ThisLock.isReviwer)
                {
                    btnDelete.Enabled = true;
                    btnSwap.Enabled = true;
                    btnUp.Enabled = true;
                    btnDown.Enabled = true;

                    btnReviewComment.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                // Same trace-and-rethrow handling as in Workflow; the buttons already changed
                // before a failure keep their new state.
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Redraws dgvDDT through DrawGrid and, on a full redraw, disables all five editing
        /// buttons, so after a redraw they start disabled whatever Workflow or
        /// ActionButtonsForTheCalculationState set.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            const string methodName = "PopulateGrid(Boolean)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            // Argument names and values go to the tracer so entry traces record doRedraw.
            var argumentNames = new[] { nameof(doRedraw) };
            var argumentValues = new object[] { doRedraw };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // The buttons are disabled only after DrawGrid returns; if it throws, their state
                // is unchanged and the exception is traced and rethrown.
                DrawGrid(dgvDDT, doRedraw, false);

                if (doRedraw)
                {
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnSwap.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the CTC screen for this company and calculation; unlike the other handlers it
        /// passes ThisCalculation.ID instead of the tax period and lock ID.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "ctcToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // The inner catch hands any failure from the Show call to Program.HandleError and
                // does not rethrow, so the outer catch only sees exceptions raised by HandleError
                // itself.
                try
                {
                    Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the RTC screen with the company, tax period and lock ID, with the same trailing
        /// false that every handler here passes.
        /// </summary>
        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "rtcToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the DTC screen and, unlike the others, also passes whether opening balances have
        /// been entered on this calculation.
        /// </summary>
        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "dtcToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Handler for the itl menu item; it calls ShowCTL with the company, tax period and lock
        /// ID.
        /// </summary>
        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "itlToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the RTL screen with the company, tax period and lock ID.
        /// </summary>
        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "rtlToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the reconciliation screen with the company, tax period and lock ID.
        /// </summary>
        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "reconToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the GL reconciliation screen; Workflow disables this menu item when GLRAvailable
        /// is false, and a disabled WinForms menu item does not raise Click.
        /// </summary>
        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "glReconToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Opens the journal screen with the company, tax period and lock ID, with errors reported
        /// through Program.HandleError like the other handlers.
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = "journalToolStripMenuItem_Click(Object, EventArgs)";
            var traceTags = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { nameof(sender), nameof(e) };
            var argumentValues = new object[] { sender, e };
            long startTimestamp = 0;

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                DDTControlTracer.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (DDTControlTracer.ShouldTrace(methodName, traceTags, exceptionNames, exceptionValues))
                {
                    DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DDTControlTracer.ShouldTrace(methodName, traceTags, null, null))
            {
                DDTControlTracer.TraceLeave(methodName, traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
