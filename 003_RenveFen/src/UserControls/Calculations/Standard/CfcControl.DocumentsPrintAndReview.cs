/*
 * Handles the print, export, document and review actions of the CFC calculation control. Print and
 * export handlers send a parameter dictionary built from ThisTaxPeriod.ID, LockInfo and
 * Program.Roles to server endpoints through Utils.ServerPostCall. The result goes to a PrintGrid,
 * to ExportableControl.ExportData, or is written straight to the file chosen in sfdExport. Dialog
 * handlers open modal forms seeded with CurrentCompanyId and the current tax period. Every handler
 * except btnExport_ButtonClick catches its exceptions and passes them to Program.HandleError, so a
 * failure there does not escape the click event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.ServerCommunicator;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Dialogs;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer;
using RenveFen.Tracer.SignalR;
using RenveFen.Tracer.Tracer;

using System.Collections.Concurrent;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        #region "CfcControl UI Handlers"

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception thrown while the comment dialog is open is caught below and routed
                // to Program.HandleError.
                LaunchCommentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchAttachmentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                // ShowDialog is modal, so the two reload calls after it run only once the
                // attachments dialog has closed: LoadLists first, then PopulateGrid.
                new AccAllAttachments()
                {
                    CurrentCompanyID = CurrentCompanyId,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID,
                    CurrentCalculationType = "CTC"
                }.ShowDialog(this);
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // This asks for a single calculation, the TaxProvision flag, with its option set
                // to "false". The server returns print data as a string, which PrintGrid takes
                // through SetPrintData before it is shown.
                var printJson = Utils.ServerPostCall<string>("Global/GetPrintCalculationData", new Dictionary<string, object>
                {
                    { "Calculations", CalculationSelection.TaxProvision },
                    { "Options", new Dictionary<CalculationSelection, string> { { CalculationSelection.TaxProvision, "false" } } },
                    { "CalculationID", ThisTaxPeriod.ID },
                    { "LockInfo", LockInfo },
                    { "Roles", Program.Roles },
                });

                var printGrid = new PrintGrid();

                printGrid.SetPrintData(printJson);
                // Show is non-modal, so the handler returns while the print preview stays open,
                // owned by this control.
                printGrid.Show(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Royalty and CBC choices are turned off in the selector. Nothing is requested
                // unless the dialog returns OK; a cancel leaves the handler without calling the
                // server.
                var allCalculations = new AccCalculationSelector
                {
                    AllowRoyalty = false,
                    AllowCBC = false
                };

                if (allCalculations.ShowDialog(this) == DialogResult.OK)
                {
                    // Same request as the single print button, except that Calculations carries
                    // whatever flags the user picked in the selector.
                    var printJson = Utils.ServerPostCall<string>("Global/GetPrintCalculationData", new Dictionary<string, object>
                    {
                        { "Calculations", allCalculations.SelectedCalculations },
                        { "Options", new Dictionary<CalculationSelection, string> { { CalculationSelection.TaxProvision, "false" } } },
                        { "CalculationID", ThisTaxPeriod.ID },
                        { "LockInfo", LockInfo },
                        { "Roles", Program.Roles },
                    });

                    var printGrid = new PrintGrid();

                    printGrid.SetPrintData(printJson);
                    printGrid.Show(this);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            // The default file name joins company, calculation type and period, with underscores
            // in the type turned into spaces. For example, Name "Alpha", Value "CFC_INCOME" and
            // Description "Period 1" give "Alpha - CFC INCOME - Period 1.xlsx".
            sfdExport.FileName = $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTaxPeriod.Description}.xlsx";

            if (sfdExport.ShowDialog(this) == DialogResult.OK)
            {
                // ExportData gets a delegate rather than the data, so the server call inside the
                // lambda runs only when ExportData invokes it. This handler has no local try/catch
                // around the dialog or the export.
                ExportableControl.ExportData(() =>
                {
                    return Utils.ServerPostCall<ExportedWorkbookData>("Global/GetExportedCalculationData", new Dictionary<string, object>
                    {
                        { "CalculationType", "CFC" },
                        { "Calculations", CalculationSelection.CFC },
                        { "Options", new Dictionary<CalculationSelection, string> { { CalculationSelection.CFC, "false" } } },
                        { "CalculationID", ThisTaxPeriod.ID },
                        { "LockInfo", LockInfo },
                        { "Roles", Program.Roles },
                    });
                }, sfdExport.FileName, FindForm());
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The check runs before the selector opens. While the workbook for
                // ThisCalculation.ID has unsaved changes, the user only sees the message and
                // nothing is exported.
                if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
                {
                    XtraMessageBox.Show(
                            "Your workbook has unsaved changes. Please save your workbook before attempting to export calculations.",
                            "Unsaved Changes In Workbook:",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information
                        );

                    return;
                }

                // AllowWorkbook adds the workbook to the choices, which splits the logic below
                // into a workbook-only path and an XML path.
                var allCalculations = new AccCalculationSelector
                {
                    AllowRoyalty = false,
                    AllowCBC = false,
                    AllowWorkbook = true
                };

                if (allCalculations.ShowDialog(this) == DialogResult.OK)
                {
                    // SelectedCalculations is tested with equality here and as bit flags further
                    // down. Equality holds only when Workbook is the sole selection, and that case
                    // saves just an .xlsx file.
                    if (allCalculations.SelectedCalculations == CalculationSelection.Workbook)
                    {
                        sfdExport.FileName = $"{ThisCompany.Name} - {ThisTaxPeriod.Description}.xlsx";

                        if (sfdExport.ShowDialog(this) == DialogResult.OK)
                        {
                            // The workbook is fetched as raw bytes with calculation type "TP" and
                            // written unchanged to the chosen path, replacing any file already
                            // there.
                            var workbookBytes = Utils.ServerPostCall<byte[]>("Workbook/GetExportedWorkbook", new Dictionary<string, object>
                            {
                                { "CalculationType", "TP" },
                                { "CalculationID", ThisTaxPeriod.ID }
                            });

                            File.WriteAllBytes(sfdExport.FileName, workbookBytes);
                        }
                    }
                    else
                    {
                        // Any selection other than Workbook alone, including selections that
                        // combine Workbook with calculations, takes this XML path.
                        sfdExport.FileName = $"{ThisCompany.Name} - {ThisTaxPeriod.Description}.xml";

                        if (sfdExport.ShowDialog(this) == DialogResult.OK)
                        {
                            // The bit test picks up Workbook inside a combined selection. For
                            // example, TaxProvision|Workbook masked with Workbook gives Workbook,
                            // so includeWorkbook is true.
                            var includeWorkbook = (allCalculations.SelectedCalculations & CalculationSelection.Workbook) == CalculationSelection.Workbook;
                            // The companion workbook sits beside the XML with the same name. For
                            // example, "D:\out\Alpha - Period 1.xml" gives "D:\out\Alpha - Period
                            // 1.xlsx".
                            var workbookFileName = sfdExport.FileName.Replace(".xml", ".xlsx");

                            // The overwrite prompt appears only when a workbook is wanted and its
                            // file already exists. Any answer but Yes (No is the default button,
                            // and Cancel counts too) returns before anything is written, the XML
                            // included.
                            if (includeWorkbook && File.Exists(workbookFileName))
                            {
                                if (XtraMessageBox.Show(this, "The workbook already exists in this location. Overwrite?", "Overwrite Workbook",
                                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                                {
                                    return;
                                }
                            }

                            var exportJson = Utils.ServerPostCall<string>("Global/GetExportedCalculationData", new Dictionary<string, object>
                            {
                                { "Calculations", allCalculations.SelectedCalculations },
                                { "Options", new Dictionary<CalculationSelection, string> { { CalculationSelection.TaxProvision, "false"} } },
                                { "CalculationID", ThisTaxPeriod.ID },
                                { "LockInfo", LockInfo },
                                { "Roles", Program.Roles },
                            });

                            // The XML is written before the workbook is requested. If the workbook
                            // call throws, the XML file is left on disk and the error reaches
                            // HandleError.
                            File.WriteAllText(sfdExport.FileName, exportJson, System.Text.Encoding.UTF8);

                            if (includeWorkbook)
                            {
                                var workbookBytes = Utils.ServerPostCall<byte[]>("Workbook/GetExportedWorkbook", new Dictionary<string, object>
                                {
                                    { "CalculationType", "TP" },
                                    { "CalculationID", ThisTaxPeriod.ID }
                                });

                                File.WriteAllBytes(workbookFileName, workbookBytes);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The current grid row's Tag is read as a Row. Review comments open only when that
                // row has a CalculationGroup; otherwise the click does nothing.
                var row = dgvCTC.CurrentRow.Tag as Row;

                if (row.CalculationGroup != null)
                {
                    // The review form is scoped by company, tax period, the "CFC" type, the row's
                    // group and item, and CurrentCalcHeaderId.
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyId, ThisTaxPeriod.ID,
                        "CFC", row.CalculationGroup.Value, row.CalculationItem, CurrentCalcHeaderId);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This modal list covers every review comment for the company and period. Unlike
                // the attachments dialog, nothing is reloaded after it closes.
                new AccAllReviewComments()
                {
                    CurrentCompanyID = CurrentCompanyId,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID
                }.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        [TraceMethod(Level = TraceLevel.LIFECYCLE)]
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // Only mappings whose ItemType starts with "CFC" are passed in. The lister also
                // gets the worksheet cells and the dgvCTC grid.
                var mapForm = new MappingLister
                {
                    CurrentCompanyID = CurrentCompanyId,
                    CurrentCalulationType = "TP",
                    CurrentCalculationID = ThisTaxPeriod.ID,
                    CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("CFC")).ToList(),
                    ThisWorksheetCells = ThisWorksheetCells,
                    DGV = dgvCTC
                };

                if (mapForm.ShowDialog(this) == DialogResult.OK)
                {
                    // After OK, the selected mapping's ItemID is handed to SelectCell. A cancelled
                    // lister leaves the current selection unchanged.
                    var selectedID = mapForm.SelectedMapping.ItemID;
                    SelectCell(selectedID);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion "CfcControl UI Handlers"
    }
}
