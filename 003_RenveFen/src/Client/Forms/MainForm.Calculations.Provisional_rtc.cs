/*
 * Opens the provisional RTC and provisional trial balance documents in the main form for a company
 * and provisional header. Each method first builds a dictionary of request values describing the
 * wanted window and passes it to BringWindowToFront. Only when that returns false is a new user
 * control created, initialised and handed to AddDocument. For a non-zero item, the RTC method then
 * sends a navigation refresh through Program.DoRefresh, whichever path was taken. Errors are
 * logged through the call's trace context and rethrown.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;

using RenveFen.Client.Properties;

using RenveFen.Data;

using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.UserControls.Calculations.Provisional;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        #region Public Functions
            public void ShowProvRTC(int companyID, int provHeaderID, long itemID, String qualifier, Boolean newGroup = false)
            {
                // The context is built before the try block so the catch can log through it; it
                // carries every argument as a name/value pair plus a trace level of 1.
                var loggerCtx = new LogContextTraceEnter(_logger, [ ("companyID", companyID), ("provHeaderID", provHeaderID), ("itemID", itemID), ("qualifier", qualifier), ("newGroup", newGroup) ], ("traceLevel", "1"));
                try
                {
                    // These values identify the window. For provisional header 42 they are
                    // RequestedWindowType=ProvRTC and ProvHeaderID=42, with no company or item, so
                    // neither of those can change which window is matched.
                    var requestValues = new Dictionary<String, string>()
                    {
                        { "RequestedWindowType", "ProvRTC" },
                        { "ProvHeaderID", provHeaderID.ToString() },
                    };                   
                    if (BringWindowToFront(requestValues, newGroup) == false)
                    {
                        var control = new RTCControl()
                        {
                            CurrentCompanyID = companyID,
                            CurrentProvHeaderID = provHeaderID
                        };
                        // Initialise runs after the object initializer, so the control already
                        // holds its company and header IDs before it is added.
                        control.Initialise();
                        AddDocument(control, newGroup);
                    }

                    //Go to item
                    if (itemID != 0)
                    {

                        // This runs whether a window was reused or newly added, so a new control
                        // is already docked when the refresh goes out; itemID 0 skips it. The
                        // qualifier is passed on as given.
                        var data = new RefreshData("MainForm-ShowProvRTC");

                        data.Add("PRTC-NAVIGATE");
                        data.Add("ProvHeaderID", provHeaderID.ToString());
                        data.Add("ItemID", itemID.ToString());
                        data.Add("Qualifier", qualifier);

                        Program.DoRefresh(data);
                    }
                }
                catch (Exception exError)
                {
                    loggerCtx.Exception(exError);

                    // A bare throw rethrows the same exception with its original stack trace, so
                    // callers still see the failure after it has been logged.
                    throw;
                }
            }

            public void ShowProvTrialBalance(int companyID, int provHeaderID, Guid lockID, Boolean newGroup = false)
            {
                var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("provHeaderID", provHeaderID), ("lockID", lockID), ("newGroup", newGroup) ], ("traceLevel", "1"));
                try
                {
                    // The lock ID is not among the request values, so it cannot affect which
                    // window BringWindowToFront matches; only type PH and the header ID do.
                    var requestValues = new Dictionary<String, string>()
                    {
                        { "RequestedWindowType", "TrialBalance" },
                        { "CalculationType", "PH" },
                        { "CalculationID", provHeaderID.ToString() },
                    };

                    if (BringWindowToFront(requestValues, newGroup) == false)
                    {
                        var control = new TrialBalanceControl()
                        {
                            CurrentLockID = lockID,
                            CurrentCompanyID = companyID,
                            CalculationID = provHeaderID
                        };
                        control.Initialise();
                        AddDocument(control, newGroup);
                    }
                }
                catch (Exception exError)
                {
                    loggerCtx.Exception(exError);

                    throw;
                }
            }
        #endregion

        #region Private Functions
        #endregion
    }
}
