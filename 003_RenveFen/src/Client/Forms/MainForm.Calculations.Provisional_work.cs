/*
 * Opens the provisional workbook document for a provisional header and can move it to a given
 * cell. The shorter overload forwards to the longer one with an empty sheet location. The longer
 * one asks BringWindowToFront for a Workbook window with calculation type PH and the header ID. It
 * creates, initialises and adds a WorkbookControl only when that returns false, then sends a
 * WORKBOOK-NAVIGATE refresh when a location was given. An error raised in the inner overload is
 * logged by both overloads' contexts before it reaches the caller.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Calculations.Provisional;
using RenveFen.Client.UserControls.Base;
using WorkbookControl = RenveFen.Client.UserControls.Calculations.Provisional.WorkbookControl;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        #region Public Functions
            public void ShowProvWorkbook(int companyID, int provHeaderID, Guid lockID, Boolean newGroup = false)
            { 
                var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("provHeaderID", provHeaderID), ("lockID", lockID), ("newGroup", newGroup) ], ("traceLevel", "1"));
                try
                {
                    // string.Empty fails the IsNullOrWhiteSpace check below, so a call through
                    // this overload never navigates.
                    ShowProvWorkbook(companyID, provHeaderID, lockID, string.Empty, newGroup);
                }
                catch (Exception exError)
                {
                    loggerCtx.Exception(exError);

                    throw;
                }
            }
            public void ShowProvWorkbook(int companyID, int provHeaderID, Guid lockID, string sheetLocation, Boolean newGroup = false)
            {
                var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("provHeaderID", provHeaderID), ("lockID", lockID), ("sheetLocation", sheetLocation), ("newGroup", newGroup) ], ("traceLevel", "1"));
                try
                {
                    var requestValues = new Dictionary<String, string>()
                    {
                        { "RequestedWindowType", "Workbook" },
                        { "CalculationType", "PH" },
                        { "CalculationID", provHeaderID.ToString() },
                    };
                    if (BringWindowToFront(requestValues, newGroup) == false)
                    {
                        // WorkbookControl here is the alias from the using directives, bound to
                        // the type in the Provisional user-control namespace.
                        var control = new WorkbookControl()
                        {
                            CurrentLockId = lockID,
                            CurrentCompanyId = companyID,
                            CalculationID = provHeaderID,
                        };
                        control.Initialise();
                        AddDocument(control, newGroup);
                    }

                    //Go to sheet
                    if (string.IsNullOrWhiteSpace(sheetLocation) == false)
                    {
                        // This is reached both for a reused and a newly added window; a null,
                        // empty or whitespace-only location sends nothing, and any other location
                        // goes out unchanged under the Cell key.
                        var data = new RefreshData("MainForm-ShowProvWorkbook");

                        data.Add("WORKBOOK-NAVIGATE");
                        data.Add("CalculationType", "PH");
                        data.Add("CalculationID", provHeaderID.ToString());
                        data.Add("Cell", sheetLocation);

                        Program.DoRefresh(data);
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
