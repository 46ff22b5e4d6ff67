/*
 * Handles the CTC calculation control's toolbar and key actions: showing or hiding a side panel
 * that hosts a ManageCfcs control, asking the server to recalculate the designated entity, saving
 * the calculation's workbook to a local .xlsx file, and uploading a chosen workbook file back to
 * the server. Each server request goes through Utils.ServerPostCall and carries this control's
 * calculation identifiers and LockInfo. Export decodes the server's base64 OriginalFile into a
 * SpreadsheetGear workbook while holding the workbook-set lock. Import reads raw file bytes and
 * uploads them only after the open-document check and a Yes/No confirmation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using RenveFen.UserControls.Base;
using RenveFen.Public;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using System.Globalization;
using SpreadsheetGear;
using System.IO;
using RenveFen.Helpers;
using RenveFen.Forms;
using RenveFen.Utilities;
using System.Text.RegularExpressions;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        private void tsiManageCfcs_Click(object sender, EventArgs e)
        {
            // The ManageCfcs control is created only while Panel2 is empty, so later clicks reuse
            // the same instance and only change panel visibility.
            if (this.splitContainerControl1.Panel2.Controls.Count == 0)
            {
                ManageCfcs ctrl = new ManageCfcs(ThisCompany.ID, this.CurrentCalcHeaderID, CfcParent.None, ThisTaxPeriod.StartDate);
                ctrl.Dock = DockStyle.Fill;
                ctrl.Parent = this.splitContainerControl1.Panel2;
                this.splitContainerControl1.Panel2.Controls.SetChildIndex(ctrl, 0);
            }

            // Showing both panels switches to Panel1 only; any other visibility state switches to
            // Both.
            this.splitContainerControl1.PanelVisibility = this.splitContainerControl1.PanelVisibility == SplitPanelVisibility.Both ? SplitPanelVisibility.Panel1 : SplitPanelVisibility.Both;
            // Keeps the menu item's check mark in step with whether Panel2 is showing.
            this.tsiManageCfcs.Checked = this.splitContainerControl1.PanelVisibility == SplitPanelVisibility.Both;
        }
        private void tsbTryDeCalc_Click(object sender, EventArgs e)
        {
            // The recalculation request runs inside the wait operation on the owning form; an
            // InvalidOperationException from it is shown as a warning through the wait controller
            // rather than escaping.
            WaitOperationManager.Instance.StartBlockingWaitOperation(this.FindForm(),
                                    new IndeterminateWaitOperationTask("Recalculating Designated Entity...", "Updating values..."), controller =>
                                    {
                                        try
                                        {
                                            // The server's TaxPeriodID parameter is filled from
                                            // CalculationID, and the returned string is not read.
                                            string response = Utils.ServerPostCall<string>("CTC/TryDeCalc", new Dictionary<string, object>()
                                            {
                                                { "TaxPeriodID", this.CalculationID },
                                                { "LockInfo", this.LockInfo }
                                            });
                                        }
                                        catch(InvalidOperationException exx)
                                        {
                                            controller.ShowMessageBox(exx.Message, "Designated Entity Calculation", MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                                        }
                                      
                                    });

            // Both the program-wide refresh for this identity and this control's own refresh come
            // after the wait operation, including when the server reported a warning.
            Program.DoRefresh(this.Identity);
            this.DoRefresh();
        }
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
        }
        private void btnExtractworkbook_Click(object sender, EventArgs e)
        {
            try
            {
                // Fetches the workbook for this calculation type and ID; its OriginalFile field is
                // base64 text that is decoded below.
                Workbook workbookData = Utils.ServerPostCall<Workbook>("Workbook/GetWorkbook", new Dictionary<string, object>()
            {
                { "CalculationType", this.CalculationType },
                { "CalculationID", this.CalculationID },
                { "LockInfo", this.LockInfo },
                { "Roles", Program.Roles },
            });

                // The view is not added to any form here; it only carries the opened workbook
                // through to the save step.
                var workbookView = new SpreadsheetGear.Windows.Forms.WorkbookView();

                // The lock taken next must be held while the workbook is opened and saved, and the
                // finally block releases it on every exit path.
                IWorkbookSet workbookSet = Factory.GetWorkbookSet(System.Globalization.CultureInfo.InvariantCulture);
                //Aquire a lock before making any changes to the workbook and its contents
                workbookSet.GetLock();
                try
                {
                    // Load workbook from base64
                    byte[] bytes = Convert.FromBase64String(workbookData.OriginalFile);

                    // Opens the decoded bytes as an in-memory workbook within this lock-holding
                    // workbook set.
                    IWorkbook workbook = workbookSet.Workbooks.OpenFromMemory(bytes);
                    workbookView.ActiveWorkbook = workbook;
                    var workbookName = "RenveFen Workbook";
                    // Suggests a fixed file name; the user can change it, and the filter offers
                    // only .xlsx.
                    SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        Title = "Save Excel Workbook",
                        Filter = "Excel Files (*.xlsx)|*.xlsx",
                        FileName = workbookName + ".xlsx"
                    };

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string filePath = saveFileDialog.FileName;
                        SaveWorkbookToFile(workbookView.ActiveWorkbook, filePath);
                    }
                    else
                    {
                        // Returning here still runs the finally block, so the lock is released and
                        // the success message is skipped.
                        return; // User cancelled
                    }
                    XtraMessageBox.Show($"Workbook saved successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    //Release previously aquired lock. 
                    workbookSet.ReleaseLock();
                }


            }
            catch (Exception ex)
            {
                // Any failure, whether in the server call, base64 decoding, opening or saving,
                // lands here with its message; the lock has already been released if it was taken.
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void SaveWorkbookToFile(IWorkbook workbook, string filePath)
        {
            // Writes OpenXML workbook format whatever extension the chosen path has.
            workbook.SaveAs(filePath, FileFormat.OpenXMLWorkbook);
        }
        /// <summary>
        /// Returns the whole selected file as bytes, or null when the dialog is cancelled; the
        /// using block disposes the dialog on both paths.
        /// </summary>
        public byte[] SelectWorkbook()
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = "Select a Workbook";
                openFileDialog.Filter = "Excel Files|*.xlsx;*.xlsm;*.xlsb;*.xls";
                openFileDialog.DefaultExt = "xlsx";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    byte[] workbookBytes = File.ReadAllBytes(openFileDialog.FileName);
                    return workbookBytes;
                }
            }

            return null;
        }
        private void btnImportWorkbook_Click(object sender, EventArgs e)
        {
            try
            {

                bool isCompanyWorkbookOpen = false;

                // Check if any open workbook document has the same company name
                var existingDocuments = Program.MainTCForm.docuMan.View.Documents
                    .Where(x => x.Control.Name == "WorkbookControl");

                if (existingDocuments != null)
                {
                    foreach (var document in existingDocuments)
                    {
                        //extract workbook name from the page title
                        string pattern = @"\[(.*?)\]";
                        // Takes the text inside the first square brackets, so a title "CTC
                        // [Alpha]" and a caption "Workbook [Alpha]" both give "Alpha" and the
                        // import stops. A title or caption without brackets gives an empty string,
                        // which matches any other bracket-less one.
                        string CTCName = Regex.Match(this.Title, pattern).Groups[1].Value;
                        string CompanyName = Regex.Match(document.Caption, pattern).Groups[1].Value;
                        if (CTCName == CompanyName)
                        {
                            XtraMessageBox.Show("We have detected that you are importing a workbook from the CTC.\n" +
                                                "Please note that the company workbook is currently open in RenveFen.\n" +
                                                "Kindly close the open workbook and try again.",
                                                "Warning",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Warning);

                            return;
                        }

                        isCompanyWorkbookOpen = false;
                    }
                }


                //Navigate to directory where CTC Workbook is stored
                if (!isCompanyWorkbookOpen)
                {
                    byte[] bytes = SelectWorkbook();

                    // The pattern matches only a non-null array, so a cancelled file dialog skips
                    // the confirmation and the upload.
                    if (bytes is byte[] workbookData)
                    {
                        DialogResult alert = XtraMessageBox.Show("We notice that you are importing the Workbook from the CTC.\n\n" +
                                                                "Please note that this may affect the current mappings in RenveFen, this will replace your Entire Workbook and could lead to broken calculations.\n" +
                                                                "Do you want to continue?",
                                                                "Warning",
                                                                MessageBoxButtons.YesNo,
                                                                MessageBoxIcon.Warning);

                        if (alert == DialogResult.Yes)
                        {
                            // Sends the raw file bytes as the Workbook value with IsNew set to
                            // false, using the same type, ID and lock as the export.
                            Utils.ServerPostCall<string>("Workbook/UpdateWorkbook", new Dictionary<string, object>()
                            {
                                { "CalculationType", this.CalculationType },
                                { "CalculationID", this.CalculationID },
                                { "Workbook", workbookData },
                                { "IsNew", false},
                                { "LockInfo", this.LockInfo },

                            });
                        }

                    }
                    // The calculation refresh runs whether or not a file was chosen or the upload
                    // was confirmed.
                    Program.DoCalculationRefresh(this.CalculationType, this.CalculationID);
                }   
            }
            catch (Exception)
            {
                // Every exception, including server errors, is replaced by this generic warning,
                // and its own message is not shown.
                XtraMessageBox.Show("An error occurred while trying to save/import your workbook. \n" +
                                              "Please make sure that the workbook you are trying to import is saved and closed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void dgvCTC_KeyDown(object sender, KeyEventArgs e)
        {
            // Check if SHIFT + F11 is pressed
            if (e.KeyCode == Keys.F11 && e.Shift)
            {
                // Toggle visibility and functionality
                btnDownloadworkbook.Visible = !btnDownloadworkbook.Visible;
              
                // Each button's visibility flips on its own, so two buttons that start in
                // different states stay opposite after every toggle.
                btnUploadWorkbook.Visible = !btnUploadWorkbook.Visible;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only on an explicit dispose, not from a
            // finalizer call with disposing false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
