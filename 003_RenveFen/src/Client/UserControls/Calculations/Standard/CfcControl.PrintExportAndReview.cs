/*
 * Handles the toolbar actions of the calculation grid: moving an item down, opening comment,
 * attachment and document dialogs, printing, exporting and showing review comments. Server work
 * goes through Utils.ServerPostCall with a dictionary of named parameters, most of which carry
 * ThisTaxPeriod.ID, LockInfo and Program.Roles. Handlers that can change what the grid shows
 * reload it afterwards, through DoRefresh or through LoadLists followed by PopulateGrid. Most
 * handlers pass any exception to Program.HandleError, while btnExport_ButtonClick hands its server
 * call to ExportData as a delegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraBars;
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                // A cell with no Tag is not an item cell, so nothing is sent and the grid is not
                // refreshed.
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    // ItemID is nullable, and .Value is read from it, so the move request needs an
                    // item ID on the tag.
                    CellTag cell = (CellTag)dgvCTC.CurrentCell.Tag;

                    // The server moves the item within the calculation header, with LockInfo sent
                    // alongside the request.
                    Utils.ServerPostCall<string>("CTC/MoveItemDown", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", CurrentCalcHeaderId },
                        { "CTCalculationItemID", cell.ItemID.Value },
                        { "LockInfo", LockInfo },
                    });

                    // The grid is reloaded so that it shows the new order from the server.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                // A failure in the server call or the cast skips the refresh and is reported here.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The comment and attachment buttons only launch their dialogs, wrapped so that any error
        /// reaches HandleError.
        /// </summary>
        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchCommentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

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

        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                // The document list is scoped to the current company, the tax period and the "CTC"
                // calculation type.
                var selector = new AccAllAttachments
                {
                    CurrentCompanyID = CurrentCompanyId,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID,
                    CurrentCalculationType = "CTC",
                };

                selector.ShowDialog(this);

                // Lists and grid are reloaded whatever the dialog returns, because documents may
                // have been added or removed while it was open.
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Only this calculation is requested, and its option is set to "false". The server
                // returns print data as a string, which PrintGrid then displays.
                var data = Utils.ServerPostCall<string>("Global/GetPrintCalculationData", new Dictionary<string, object>
                {
                    { "Calculations", CalculationSelection.CONTROLLED_FOREIGN_CORPORATION },
                    { "Options", new Dictionary<CalculationSelection, string>
                        {
                            { CalculationSelection.CONTROLLED_FOREIGN_CORPORATION, "false" },
                        }
                    },
                    { "CalculationID", ThisTaxPeriod.ID },
                    { "LockInfo", LockInfo },
                    { "Roles", Program.Roles },
                });

                var printer = new PrintGrid();
                printer.SetPrintData(data);
                // The print window opens non-modally, with this control as its owner.
                printer.Show(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Royalty and CBC are excluded from the choices offered.
                var selector = new AccCalculationSelector
                {
                    AllowRoyalty = false,
                    AllowCBC = false,
                };

                // Nothing is printed unless the user confirms. The chosen set is sent as
                // Calculations, while Options still holds only the CONTROLLED_FOREIGN_CORPORATION
                // entry.
                if (selector.ShowDialog(this) == DialogResult.OK)
                {
                    var data = Utils.ServerPostCall<string>("Global/GetPrintCalculationData", new Dictionary<string, object>
                    {
                        { "Calculations", selector.SelectedCalculations },
                        { "Options", new Dictionary<CalculationSelection, string>
                            {
                                { CalculationSelection.CONTROLLED_FOREIGN_CORPORATION, "false" },
                            }
                        },
                        { "CalculationID", ThisTaxPeriod.ID },
                        { "LockInfo", LockInfo },
                        { "Roles", Program.Roles },
                    });

                    var printer = new PrintGrid();
                    printer.SetPrintData(data);
                    printer.Show(this);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            // The default name joins the company name, the calculation type and the period, with
            // underscores turned into spaces. For example, a type of "A_B" gives "X - A B -
            // P.xlsx".
            sfdExport.FileName = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
            if (sfdExport.ShowDialog(this) == DialogResult.OK)
            {
                // ExportData receives a delegate rather than data, so the "CFC" / CTC_FINAL
                // request runs inside ExportData against the path the user chose and the owning
                // form.
                ExportData(() =>
                {
                    return Utils.ServerPostCall<ExportedWorkbookData>("Global/GetExportedCalculationData", new Dictionary<string, object>
                    {
                        { "CalculationType", "CFC" },
                        { "Calculations", CalculationSelection.CTC_FINAL },
                        { "Options", new Dictionary<CalculationSelection, string>
                            {
                                { CalculationSelection.CTC_FINAL, "false" },
                            }
                        },
                        { "CalculationID", ThisTaxPeriod.ID },
                        { "LockInfo", LockInfo },
                        { "Roles", Program.Roles },
                    });
                }, sfdExport.FileName, FindForm());
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Export is refused while the workbook for this calculation has unsaved changes.
                // The user is only told, and nothing is fetched.
                if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before attempting to export calculations.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // Unlike the print selector, this one also offers the workbook as a choice.
                    var selector = new AccCalculationSelector
                    {
                        AllowRoyalty = false,
                        AllowCBC = false,
                        AllowWorkbook = true,
                    };

                    if (selector.ShowDialog(this) == DialogResult.OK)
                    {
                        // SelectedCalculations is a flag set, and equality here means the workbook
                        // is the only choice. In that case a single .xlsx file is written, with no
                        // XML.
                        if (selector.SelectedCalculations == CalculationSelection.WORKBOOK)
                        {
                            // The file name leaves out the calculation type, unlike
                            // btnExport_ButtonClick.
                            sfdExport.FileName = ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
                            if (sfdExport.ShowDialog(this) == DialogResult.OK)
                            {
                                // The workbook is fetched as raw bytes with type "TP" for the tax
                                // period and written as is.
                                var workbook = Utils.ServerPostCall<byte[]>("Workbook/GetExportedWorkbook", new Dictionary<string, object>
                                {
                                    { "CalculationType", "TP" },
                                    { "CalculationID", ThisTaxPeriod.ID }
                                });

                                System.IO.File.WriteAllBytes(sfdExport.FileName, workbook);
                            }
                        }
                        else
                        {
                            // Any other selection produces an XML file, plus an .xlsx beside it
                            // when the workbook flag is among the choices.
                            sfdExport.FileName = ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xml";
                            if (sfdExport.ShowDialog(this) == DialogResult.OK)
                            {
                                // A bitwise test tells whether the workbook is included alongside
                                // other calculations.
                                bool hasWorkbook = ((selector.SelectedCalculations & CalculationSelection.WORKBOOK) == CalculationSelection.WORKBOOK);
                                // The workbook path comes from replacing every ".xml" in the
                                // chosen path with ".xlsx". For example, "X - P.xml" becomes "X -
                                // P.xlsx".
                                var workbookPath = sfdExport.FileName.Replace(".xml", ".xlsx");

                                // If the workbook file already exists, any answer but Yes returns
                                // before any server call or write, so the XML is not written
                                // either. The default button is No.
                                if (hasWorkbook && System.IO.File.Exists(workbookPath))
                                {
                                    if (DevExpress.XtraEditors.XtraMessageBox.Show(this, "The workbook already exists in this location. Overwrite?", "Overwrite Workbook", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                                    { return; }
                                }

                                var data = Utils.ServerPostCall<string>("Global/GetExportedCalculationData", new Dictionary<string, object>
                                {
                                    { "Calculations", selector.SelectedCalculations },
                                    { "Options", new Dictionary<CalculationSelection, string>
                                        {
                                            { CalculationSelection.CONTROLLED_FOREIGN_CORPORATION, "false" },
                                        }
                                    },
                                    { "CalculationID", ThisTaxPeriod.ID },
                                    { "LockInfo", LockInfo },
                                    { "Roles", Program.Roles },
                                });

                                // The XML is written as UTF-8 before the workbook is fetched. If
                                // that later call fails, the XML is already on disk and the error
                                // goes to HandleError.
                                System.IO.File.WriteAllText(sfdExport.FileName, data, Encoding.UTF8);

                                if (hasWorkbook)
                                {
                                    var workbook = Utils.ServerPostCall<byte[]>("Workbook/GetExportedWorkbook", new Dictionary<string, object>
                                    {
                                        { "CalculationType", "TP" },
                                        { "CalculationID", ThisTaxPeriod.ID }
                                    });

                                    // The workbook is saved next to the XML under the derived
                                    // name.
                                    System.IO.File.WriteAllBytes(workbookPath, workbook);
                                }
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

        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Only rows tagged as Row that have a CalculationGroup can open review comments.
                // Any other row is ignored without a message.
                var rowData = dgvCTC.CurrentRow.Tag as Row;
                if (rowData != null && rowData.CalculationGroup.HasValue)
                {
                    // The review view is keyed by company, period, the "CFC" type, the group and
                    // item of the row, and the current calculation header.
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyId, ThisTaxPeriod.ID, "CFC", rowData.CalculationGroup.Value, rowData.CalculationItem, CurrentCalcHeaderId);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Every review comment for the company and period is listed in a modal dialog. The
                // grid is not reloaded afterwards.
                var selector = new AccAllReviewComments
                {
                    CurrentCompanyID = CurrentCompanyId,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID,
                };

                selector.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
