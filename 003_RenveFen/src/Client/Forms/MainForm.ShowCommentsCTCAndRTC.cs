/*
 * Opens calculation windows and review-comment dialogs from the main form. The two review-comment
 * methods build a dialog, copy the caller's ids into it and show it with ShowDialog. The window
 * methods describe the wanted window in a string dictionary and pass it to BringWindowToFront.
 * When that returns false they create a control, call Initialise, check CanShow (except in the RTC
 * path) and add it with AddDocument. Some methods then send a NAVIGATE refresh through
 * Program.DoRefresh to move to one item. Every method wraps its body in the same MainFormTracer
 * enter/leave pattern and rethrows any exception unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers.Objects;
using Group = RenveFen.Data.Group;

namespace RenveFen.Client.Forms
{
    /// <summary>
    /// Main form for the RenveFen application.
    /// </summary>
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Creates a new AccReviewComments dialog on every call, copies the six ids and the
        /// calculation type into it, and shows it with the given owner. calcHeaderId is passed
        /// through unchanged, so a null here reaches the dialog's CalcHeaderId as null. The same is
        /// true of calculationItemId.
        /// </summary>
        public void ShowReviewComments(
            IWin32Window? owner,int companyId,int taxPeriodId,string calculationType, int calculationGroupId,long ? calculationItemId,int ? calcHeaderId = null) // several callers leave the header out
        {

            // The signature string that names this method to MainFormTracer. It uses runtime type
            // names such as Nullable`1, so it must be edited by hand if the parameter list
            // changes.
            const string __name = "ShowReviewComments(IWin32Window, Int32, Int32, String, Int32, Nullable`1, Nullable`1)";
            // The same single ("traceLevel", "1") pair is built in every method here and passed
            // unchanged to each tracer call.
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            // argNames and argValues are parallel arrays: the tracer receives names and values
            // separately, so a parameter added to one must be added to the other at the same
            // position.
            var argNames = new[] { "owner", "companyId", "taxPeriodId", "calculationType", "calculationGroupId", "calculationItemId", "calcHeaderId" };
            // Value-type arguments are boxed into this object array, and null nullables such as
            // calcHeaderId go in as null entries.
            var argValues = new object[] { owner, companyId, taxPeriodId, calculationType, calculationGroupId, calculationItemId, calcHeaderId };
            // Stays 0 when the entry check below returns false; the leave calls still pass it to
            // the tracer in that case.
            long startTimestamp = 0;
            // The trace decision is made from the name, level and actual argument values. The exit
            // paths ask again, with different arguments.
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                // Stopwatch.GetTimestamp returns raw high-resolution ticks, not a DateTime. Any
                // conversion to elapsed time is left to the tracer, which gets both start and end
                // tick counts.
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
            
            // A fresh dialog instance is created for each call, so no state carries over between
            // openings.
            var reviewComments = new RenveFen.Client.Forms.Dialogs.Calculations.Accrual.AccReviewComments();
            reviewComments.CalcHeaderId = calcHeaderId;
                reviewComments.CurrentCompanyID = companyId;
            reviewComments.CurrentTaxPeriodID = taxPeriodId;
            reviewComments.CalculationType = calculationType;
            reviewComments.CalculationGroupID = calculationGroupId;
            reviewComments.CalculationItemID= calculationItemId;
           // owner may be null, in which case ShowDialog is called without an explicit owner
           // window.
           reviewComments.ShowDialog(owner);

            }
        catch (Exception ex)
        {
            // The exception is reported to the tracer under the fixed name "$exception", reusing
            // the same names/values call shape as the arguments.
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { ex };
            if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
        // A bare throw rethrows the original exception with its stack trace intact. Because it
        // leaves the method here, the success-path trace below does not run for a failed call.
        throw;
        }

        // On the success path the tracer is asked again with null names and values, so the leave
        // record carries no payload apart from the timestamps.
        if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
        {
            MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }
    }


        /// <summary>
        /// Same pattern as ShowReviewComments but for the TRReviewComments dialog. It takes a
        /// trYearID in place of a tax period id and has no header id, so the dialog never receives
        /// one from this method.
        /// </summary>
        public void ShowTRReviewComments(
        IWin32Window? owner,
        int companyID,
        int trYearID,
        string calculationType,
        int calculationGroupID,
        long? calculationItemID)
        {
        const string __name = "ShowTRReviewComments(IWin32Window, Int32, Int32, String, Int32, Nullable`1)";
        var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
        var argNames = new[] { "owner", "companyID", "trYearID", "calculationType", "calculationGroupID", "calculationItemID" };
        var argValues = new object[] { owner, companyID, trYearID, calculationType, calculationGroupID, calculationItemID };
        long startTimestamp = 0;
        if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
        {
            MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
            startTimestamp = Stopwatch.GetTimestamp();
        }
        try
        {

            // The object initialiser sets all five properties before ShowDialog is reached, so the
            // dialog sees every id when it opens.
            var reviewComments = new RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.TRReviewComments
            {
                CurrentCompanyID = companyID,
                CurrentTRYearID = trYearID,
                CalculationType = calculationType,
                CalculationGroupID = calculationGroupID,
                CalculationItemID = calculationItemID
            };

            // The dialog is shown with the caller's owner, which may be null, as in
            // ShowReviewComments.
            reviewComments.ShowDialog(owner);

        }
        catch (Exception ex)
        {
            var exceptionNames = new[] { "$exception" };
            var exceptionValues = new object[] { ex };
            if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
        }

        if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
        {
            MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }
    }

        /// <summary>
        /// Opens a CarbonTaxControl document for one period, or hands the request to an already
        /// open matching window. Unlike the other window methods, it has no newGroup parameter and
        /// calls the one-argument BringWindowToFront.
        /// </summary>
        public void ShowCarbonTaxPeriod(int periodId)
        {
            const string __name = "ShowCarbonTaxPeriod(Int32)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "periodId" };
            var argValues = new object[] { periodId };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The dictionary is the key used to find an existing window. The period id is
                // stored under "CalcHeaderID", so a matching window is identified by the type
                // "CarbonXPeriod" plus that id string.
                var requestInfo = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "CarbonXPeriod" },
                    { "CalcHeaderID", periodId.ToString() }
                };
                // BringWindowToFront returning false leads to a new control being built; returning
                // true takes the InvokeQuickOpen branch instead.
                if (!BringWindowToFront(requestInfo))
                {
                    // Only CurrentPeriodId is set before Initialise, so the control receives no
                    // company id from this method.
                    var comp =
                        new RenveFen.Client.UserControls.Calculations.CarbonX.CarbonTaxControl
                        {
                         
                            CurrentPeriodId=periodId,
                        };
                    // Initialise runs before CanShow, so the CanShow check is made on a control
                    // that already has its period id and has been initialised.
                    comp.Initialise();
                    // When CanShow returns false, the control is not added and nothing else is
                    // shown; the method still returns normally.
                    if (comp.CanShow(this))
                    {
                        AddDocument(comp);
                    }
                }
                else
                {
                        // When a matching window was found, the same requestInfo dictionary is
                        // handed to InvokeQuickOpen.
                        InvokeQuickOpen(requestInfo);
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Convenience overload: forwards to the full ShowCTC with itemID 0, which the full
        /// overload treats as "do not navigate to an item". It is traced separately, so a call
        /// produces two nested enter/leave pairs.
        /// </summary>
        public void ShowCTC(int companyID, int calcHeaderID, bool newGroup = false)
        {
            const string __name = "ShowCTC(Int32, Int32, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "companyID", "calcHeaderID", "newGroup" };
            var argValues = new object[] { companyID, calcHeaderID, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // The 0 literal binds to the long itemID parameter, selecting the four-argument
                // overload rather than recursing into this one.
                this.ShowCTC(companyID, calcHeaderID, 0, newGroup);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

     


        /// <summary>
        /// Opens or re-shows a CTCControl for one calculation header, then optionally navigates to
        /// one item in it. The window is matched on "CTC" and the header id only, so the same
        /// header with a different company id finds the same window.
        /// </summary>
        public void ShowCTC(int companyID, int calcHeaderID, long itemID, bool newGroup = false)
        {
            const string __name = "ShowCTC(Int32, Int32, Int64, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "companyID", "calcHeaderID", "itemID", "newGroup" };
            var argValues = new object[] { companyID, calcHeaderID, itemID, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {

                // companyID is not part of the lookup key, only calcHeaderID.
                var requestInfo = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "CTC" },
                    { "CalcHeaderID", calcHeaderID.ToString() }
                };
                // canShow starts true so that when an existing window is reused, the navigation
                // step below still runs. Only a newly built control can set it to false.
                var canShow = true;
                // newGroup is passed both to the lookup and to AddDocument, so the caller's choice
                // applies to both finding and placing the window.
                if (!BringWindowToFront(requestInfo, newGroup))
                {
                    var comp =
                        new RenveFen.Client.UserControls.Calculations.Standard.CTCControl
                        {
                            CurrentCompanyID = companyID,
                            CurrentCalcHeaderID = calcHeaderID
                        };
                    comp.Initialise();
                    // The CanShow result is kept in canShow because it also decides whether
                    // navigation happens after the if/else.
                    canShow = comp.CanShow(this);
                    if (canShow)
                    {
                        this.AddDocument(comp, newGroup);
                    }
                }
                else
                {
                    // A matched window gets the same requestInfo through InvokeQuickOpen before
                    // any navigation refresh is sent.
                    this.InvokeQuickOpen(requestInfo);
                }
                // Navigation runs only for a nonzero item on a window that is shown or reused. For
                // example, itemID 0 skips it, itemID 42 with canShow true sends CTC-NAVIGATE, and
                // a negative itemID also passes this != 0 test.
                if (canShow && itemID != 0)
                {
                    // The collection initialiser first adds the bare "CTC-NAVIGATE" entry, then
                    // the header and item ids as strings. The receiving window must match both
                    // values. "MainForm-ShowCTC" is passed to the RefreshData constructor.
                    Program.DoRefresh(new RefreshData("MainForm-ShowCTC")
                        {
                            "CTC-NAVIGATE",
                            { "CalcHeaderID", calcHeaderID.ToString() },
                            { "ItemID", itemID.ToString() }
                        }
                    );
                }
            }
            catch (Exception e)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { e };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }



        /// <summary>
        /// Opens or re-shows a CfcControl for a calculation header and optionally navigates to an
        /// item. itemID defaults to -1, and the navigation test is itemID &gt; 0, so both -1 and 0
        /// skip navigation.
        /// </summary>
        public void ShowCFC(int parentCompanyId, int cfcCalcHeaderId, long itemID = -1, bool newGroup = false)
        {
            const string __name = "ShowCFC(Int32, Int32, Int64, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "parentCompanyId", "cfcCalcHeaderId", "itemID", "newGroup" };
            var argValues = new object[] { parentCompanyId, cfcCalcHeaderId, itemID, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // As with CTC, the lookup key holds only the window type and the header id, not
                // parentCompanyId.
                var requestInfo = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "CFC" },
                    { "CalcHeaderID", cfcCalcHeaderId.ToString() }
                };
                var canShow = true;
                // This method has no else branch. When a matching window is found, InvokeQuickOpen
                // is not called, and only the navigation step below may follow.
                if (!BringWindowToFront(requestInfo, newGroup))
                {
                    var cfmcControl = new RenveFen.Client.UserControls.Calculations.Standard.CfcControl
                    {
                        CurrentCompanyId = parentCompanyId,
                        CurrentCalcHeaderId = cfcCalcHeaderId //HeaderID
                    };
                    // Initialise runs before CanShow, as in the other window methods. A false
                    // result leaves canShow false and suppresses both AddDocument and navigation.
                    cfmcControl.Initialise();
                    canShow = cfmcControl.CanShow(this);
                    if (canShow)
                    {
                        this.AddDocument(cfmcControl, newGroup);
                    }
                }

                // Example: itemID 7 with canShow true sends CFC-NAVIGATE with the header id and
                // "7"; itemID 0 or -1 sends nothing.
                if (canShow && itemID > 0)
                {
                    // The message layout matches the CTC one: a bare "CFC-NAVIGATE" entry followed
                    // by CalcHeaderID and ItemID strings.
                    Program.DoRefresh(new RefreshData("MainForm-ShowCFC")
                        {
                            "CFC-NAVIGATE",
                            { "CalcHeaderID", cfcCalcHeaderId.ToString() },
                            { "ItemID", itemID.ToString() }
                        }
                    );

                }
            }
            catch (Exception e)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { e };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }


        /// <summary>
        /// Opens a CombCTCControl for one group and a date range. The group is taken directly from
        /// groups when it holds exactly one entry; otherwise the user picks one in GroupSelector.
        /// If no group is chosen, nothing opens and the method returns without error.
        /// </summary>
        public void ShowCombinedCTC(int companyID, int taxPeriodID, List<Group> groups,
            DateTime startDate, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            const string __name = "ShowCombinedCTC(Int32, Int32, List`1, DateTime, DateTime, Guid, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "companyID", "taxPeriodID", "groups", "startDate", "endDate", "lockID", "newGroup" };
            var argValues = new object[] { companyID, taxPeriodID, groups, startDate, endDate, lockID, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // gid stays null unless a group is resolved below, and that null is what later
                // stops any window from opening.
                int? gid = null;
                // Only a count of exactly one skips the dialog. An empty list and a list of
                // several both go to GroupSelector, which is not given the list itself.
                if (groups.Count == 1)
                {
                    gid = groups[0].ID;
                }
                else
                {
                    // The selector is configured with the company, selection type All and endDate
                    // as PeriodDate, so the groups it offers come from those settings rather than
                    // from the groups argument.
                    var groupSelector =
                        new RenveFen.Client.Forms.Dialogs.Calculations.Group.GroupSelector(true)
                        {
                            CurrentCompanyID = companyID,
                            SelectionType = RenveFen.Client.Forms.Dialogs.Calculations.Group.GroupSelector.GroupSelectionType.All,
                            PeriodDate = endDate
                        };
                    // Any result other than OK, such as cancelling, leaves gid null.
                    if (groupSelector.ShowDialog(this) == DialogResult.OK)
                    {
                        // The chosen group's ID is read only after an OK result.
                        gid = groupSelector.SelectedGroup.ID;
                    }
                }

                if (gid != null)
                {
                    // Both dates are formatted with "O", the round-trip format, so the same
                    // DateTime always yields the same key string. A window is matched only if
                    // type, group and both dates agree. taxPeriodID is not part of the key.
                    var requestInfo = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "CombinedCTC" },
                        { "GroupID", gid.Value.ToString() },
                        { "TaxPeriodStartDate", startDate.ToString("O") },
                        { "TaxPeriodEndDate", endDate.ToString("O") }
                    };
                    // There is no InvokeQuickOpen branch here. A found window is only brought to
                    // front, and no item navigation exists for this window type.
                    if (!BringWindowToFront(requestInfo, newGroup))
                    {
                        // lockID, the resolved group id and the period details are all set before
                        // Initialise runs.
                        var comp =
                            new RenveFen.Client.UserControls.Calculations.Standard.CombCTCControl
                            {
                                CurrentLockID = lockID,
                                CurrentGroupID = gid.Value,
                                CurrentTaxPeriodID = taxPeriodID,
                                CurrentStartDate = startDate,
                                CurrentEndDate = endDate
                            };
                        comp.Initialise();
                        // A false CanShow means the control is not added, with no message from
                        // this method.
                        if (comp.CanShow(this))
                        {
                            this.AddDocument(comp, newGroup);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Convenience overload: forwards with itemID 0 and an empty qualifier, which the full
        /// overload treats as "no navigation". Like the short ShowCTC, it adds its own trace
        /// enter/leave around the inner call.
        /// </summary>
        public void ShowRTC(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            const string __name = "ShowRTC(Int32, Int32, Guid, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "companyID", "taxPeriodID", "lockID", "newGroup" };
            var argValues = new object[] { companyID, taxPeriodID, lockID, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                this.ShowRTC(companyID, taxPeriodID, lockID, 0, string.Empty, newGroup);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

      
        /// <summary>
        /// Opens or re-shows an RTCControl for a tax period, then optionally navigates to an item,
        /// passing a qualifier string along with it. The window is identified by CalculationType
        /// "TP" and the tax period id, so companyID and lockID play no part in matching.
        /// </summary>
        public void ShowRTC(int companyID, int taxPeriodID, Guid lockID, long itemID, string qualifier, bool newGroup = false)
        {
            const string __name = "ShowRTC(Int32, Int32, Guid, Int64, String, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "companyID", "taxPeriodID", "lockID", "itemID", "qualifier", "newGroup" };
            var argValues = new object[] { companyID, taxPeriodID, lockID, itemID, qualifier, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // The "TP" calculation type is fixed here and repeated in the navigation message
                // below; both must stay in step for the two to refer to the same window.
                var requestInfo = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "RTC" },
                    { "CalculationType", "TP" },
                    { "CalculationID", taxPeriodID.ToString() }
                };
                // As in ShowCFC, a matched window gets no InvokeQuickOpen call.
                if (!BringWindowToFront(requestInfo, newGroup))
                {
                    // CalculationID is set from taxPeriodID, matching the key's CalculationID
                    // value.
                    var comp = new RenveFen.Client.UserControls.Calculations.Standard.RTCControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CalculationID = taxPeriodID,  //TaxPeriod ID
                    };
                    
                    comp.Initialise();
                    
                    // The control is added straight after Initialise with no CanShow check, so
                    // this path adds a new window whenever the lookup finds no match.
                    AddDocument(comp, newGroup);
                }

                // Navigation depends only on itemID being nonzero, not on whether the window was
                // new or reused. For example, itemID 15 with qualifier "x" sends RTC-NAVIGATE
                // carrying "TP", the period id, "15" and "x".
                if (itemID != 0)
                {
                    // Qualifier is sent as given and may be empty, for example when the short
                    // overload was used but a nonzero itemID came from another caller.
                    Program.DoRefresh(new RefreshData("MainForm-ShowRTC")
                        {
                            "RTC-NAVIGATE",
                            { "CalculationType", "TP" },
                            { "CalculationID", taxPeriodID.ToString() },
                            { "ItemID", itemID.ToString() },
                            {"Qualifier", qualifier}
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Mirrors ShowCombinedCTC step for step, with window type "CombinedRTC" and a
        /// CombRTCControl. The same group resolution, date-keyed lookup and CanShow check apply. A
        /// cancelled selector means nothing opens.
        /// </summary>
        public void ShowCombinedRTC(int companyID, int taxPeriodID, List<Group> groups,
            DateTime startDate, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            const string __name = "ShowCombinedRTC(Int32, Int32, List`1, DateTime, DateTime, Guid, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "companyID", "taxPeriodID", "groups", "startDate", "endDate", "lockID", "newGroup" };
            var argValues = new object[] { companyID, taxPeriodID, groups, startDate, endDate, lockID, newGroup };
            long startTimestamp = 0;
            if (MainFormTracer.ShouldTrace(__name, traceLevel, argNames, argValues))
            {
                MainFormTracer.TraceEnter(__name, traceLevel, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int? gid = null;
                // Exactly one group is used without a dialog; zero or several open GroupSelector
                // configured from the company and endDate.
                if (groups.Count == 1)
                {
                    gid = groups[0].ID;
                }
                else
                {
                    var groupSelector =
                        new RenveFen.Client.Forms.Dialogs.Calculations.Group.GroupSelector(true)
                        {
                            CurrentCompanyID = companyID,
                            SelectionType = RenveFen.Client.Forms.Dialogs.Calculations.Group.GroupSelector.GroupSelectionType.All,
                            PeriodDate = endDate
                        };
                    // Only an OK result sets gid; otherwise the method falls through and returns
                    // without opening anything.
                    if (groupSelector.ShowDialog(this) == DialogResult.OK)
                    {
                        gid = groupSelector.SelectedGroup.ID;
                    }
                }

                if (gid != null)
                {
                    // The "O" round-trip format keeps the date parts of the key stable, so
                    // repeated calls with the same group and dates find the same window.
                    var requestInfo = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "CombinedRTC" },
                        { "GroupID", gid.Value.ToString() },
                        { "TaxPeriodStartDate", startDate.ToString("O") },
                        { "TaxPeriodEndDate", endDate.ToString("O") }
                    };
                    // A matched window is only brought to front; no InvokeQuickOpen call and no
                    // item navigation follow.
                    if (!BringWindowToFront(requestInfo, newGroup))
                    {
                        var comp =
                            new RenveFen.Client.UserControls.Calculations.Standard.CombRTCControl()
                            {
                                CurrentLockID = lockID,
                                CurrentGroupID = gid.Value,
                                CurrentTaxPeriodID = taxPeriodID,
                                CurrentStartDate = startDate,
                                CurrentEndDate = endDate
                            };
                        comp.Initialise();
                        // As in the CTC variant, CanShow decides whether the initialised control
                        // is added; a false result ends the call quietly.
                        if (comp.CanShow(this))
                        {
                            this.AddDocument(comp, newGroup);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (MainFormTracer.ShouldTrace(__name, traceLevel, exceptionNames, exceptionValues))
                {
                    MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (MainFormTracer.ShouldTrace(__name, traceLevel, null, null))
            {
                MainFormTracer.TraceLeave(__name, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
    }
}
