using DevExpress.Data.Utils;
using DevExpress.Docs;
using DevExpress.Spreadsheet;
using Workbook = DevExpress.Spreadsheet.Workbook;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Registrator;
using FluentDateTime;
using System;
using System.Linq;
using System.Web;
using System.Net.Http;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Data.Services;
using RenveFen.Data.DTO;
using RenveFen.Data;
using RenveFen.Client.UserControls.Base;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;

using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Base
{
    public class ExportableControl : StatusControl
    {
        public RenveFen.Client.Helpers.DevXControlHelper.DevXMenuCreator devXMenuCreator;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SaveFileDialog sfdExport;

        /// <summary>
        /// The base returns the default value, which is zero, so subclasses must override this for
        /// current print or export to send a real selection.
        /// </summary>
        protected virtual CalculationSelection CurrentCalculationType
        {
            get
            {


                return default;

            }
        }

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ExportableControl));

        public ExportableControl()
        {


            InitializeComponent();

            // Skips loading the comment template codes in the designer, where a server call is not
            // wanted.
            if (!DesignMode)
            {

                CommentsController.LoadSystemTemplateCodes();

            }

        }

        /// <summary>
        /// The default of zero makes the selected print methods do nothing until a subclass
        /// overrides this.
        /// </summary>
        protected virtual CalculationSelection GetSelectPrintCalculations()
        {


            return default;

        }

        /// <summary>
        /// The default of zero makes the selected export methods do nothing until a subclass
        /// overrides this.
        /// </summary>
        protected virtual CalculationSelection GetSelectExportCalculations()
        {


            return default;

        }

        protected virtual Object GetPrintExportOptions()
        {


            return default;

        }

        protected virtual Object GetGroupPrintExportOptions()
        {


            return default;

        }

        /// <summary>
        /// The base returns an empty string, leaving the save dialog without a suggested file name.
        /// </summary>
        protected virtual String GetIndividualExportFileName()
        {


            return String.Empty;

        }

        protected virtual String GetWorkbookExportFileName()
        {


            return String.Empty;

        }

        protected virtual String GetCombinedExportFileName()
        {


            return String.Empty;

        }

        /// <summary>
        /// Function controls printing of export data based on calculation type and users selection
        /// </summary>


        private void PrintCalculations(CalculationSelection calculations)
        {
            // The server builds the print data from the selection and options; the preview window
            // only shows the string it returns.
            var res = Utils.ServerPostCall<string>("Global/GetPrintCalculationData", new Dictionary<string, object>
            {
                { "Calculations", calculations },
                { "Options", GetPrintExportOptions()               },
                { "CalculationID", CalculationID            },
                { "LockInfo", LockInfo            },
                { "Roles", Program.Roles }
            });

            // A new preview window is opened for each print request, owned by this control.
            var printGrid = new PrintGrid();

            printGrid.SetPrintData(res);
            printGrid.Show(this);
        }

        /// <summary>
        /// Function used for printing data for a group calculation
        /// </summary>


        private void PrintGroupCalculations(CalculationSelection calculations, Int32 groupID, DateTime startDate, DateTime endDate)
        {
            // Group printing sends the group and date range instead of CalculationID and LockInfo,
            // so it does not depend on the current calculation.
            var res = Utils.ServerPostCall<string>("Global/GetPrintGroupData", new Dictionary<string, object>
            {
                { "Calculations", calculations },
                { "Options", GetGroupPrintExportOptions()               },
                { "GroupID", groupID               },
                { "StartDate", startDate               },
                { "EndDate", endDate               },
                { "Roles", Program.Roles }
            });

            var printGrid = new PrintGrid();
            printGrid.SetPrintData(res);
            printGrid.Show(this);
        }


        /// <summary>
        /// Function requests the exported workbook data for the calculations from the server and saves it to the given file
        /// </summary>


        private void ExportCalculations(CalculationSelection calculations, String fileName)
        {
            ExportData(() => Utils.ServerPostCall<ExportedWorkbookData>("Global/GetExportedCalculationData", new Dictionary<string, object>
            {
                { "CalculationType", CalculationType            },
                { "CalculationID", CalculationID         },
                { "Calculations", calculations         },
                { "Options", GetPrintExportOptions()         },
                { "LockInfo", LockInfo         },
                { "Roles", Program.Roles }
            }), fileName, FindForm());
        }

        /// <summary>
        /// Shared by the calculation and group exports and public static so other screens can
        /// export with their own data request; fileName must already be a chosen path, as it is
        /// overwritten by the save.
        /// </summary>
        public static void ExportData(Func<ExportedWorkbookData> exportedWorkbookDataFunc, String fileName, Form parentForm)
        {
            try
            {
                ExportedWorkbookData exportedWorkbookData = null;

                WaitOperationManager.Instance.StartBlockingWaitOperation(parentForm, null, (controller) =>
                {
                    // Runs inside the wait operation so the server call and the file write happen
                    // behind the blocking wait display; any exception from the call, the load or
                    // the save propagates out of ExportData to the caller.
                    exportedWorkbookData = exportedWorkbookDataFunc();
                    Workbook workbook = new Workbook();
                    

                    // The server returns workbook bytes in its own format; loading them into a
                    // fresh Workbook and saving as Xlsx writes the file in the Excel format the
                    // save dialog offers, whatever extension the user typed.
                    workbook.LoadDocument(exportedWorkbookData.Data);

                    workbook.SaveDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                });

                String exportMessage = fileName + " was successfully created.";

                // exportedWorkbookData is assigned inside the blocking wait callback; this line
                // assumes that call returns only after the callback has finished, so the data and
                // the saved file exist before the message is built.
                if (exportedWorkbookData.ProtectedWorksheetFailures.Any())
                {
                    exportMessage += Environment.NewLine + Environment.NewLine;
                    exportMessage += "Some issues were experienced in exporting the data:" + Environment.NewLine;
                    exportMessage += String.Join(Environment.NewLine, exportedWorkbookData.ProtectedWorksheetFailures);
                }

                exportMessage += Environment.NewLine + Environment.NewLine;
                exportMessage += "Would you like to open the exported file?";

                XtraMessageBoxArgs args = new XtraMessageBoxArgs(null, parentForm, exportMessage, "Calculation(s) Export",
                        new DialogResult[2] { DialogResult.Yes, DialogResult.No }, null, 0, DevExpress.Utils.DefaultBoolean.Default, MessageBeepSound.None);
                ((MessageImageOptions)args.ImageOptions).MessageBoxIcon = MessageBoxIcon.Asterisk;
                // Index 0 is Yes in the button array above, so the five second auto-close picks
                // Yes and opens the file unless the user answers first.
                args.DefaultButtonIndex = 0;
                args.AutoCloseOptions = (new AutoCloseOptions()
                {
                    Delay = 5000, // Close in 5 seconds.
                    ShowTimerOnDefaultButton = true // Display timer in the default button's caption.
                });

                // Only an explicit Yes, or the auto-close timer firing on the default Yes button,
                // opens the file; No or closing the box leaves it unopened.
                if (XtraMessageBox.Show(args) == DialogResult.Yes)
                {
                    try
                    {
                        // Opens the saved file with whatever program the shell associates with it;
                        // a failure to launch is swallowed because the export itself has already
                        // succeeded.
                        System.Diagnostics.Process.Start(fileName);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Function requests server generated data based on client selections for export of group calculations and saves it to the given file
        /// </summary>


        private void ExportGroupCalculations(CalculationSelection calculations, String fileName, Int32 groupID, DateTime startDate, DateTime endDate)
        {
            ExportData(() => Utils.ServerPostCall<ExportedWorkbookData>("Global/GetExportedGroupData", new Dictionary<string, object>
            {
                { "Calculations", calculations         },
                { "Options", GetGroupPrintExportOptions()         },
                { "GroupID", groupID         },
                { "StartDate", startDate         },
                { "EndDate", endDate         },
                { "Roles", Program.Roles }
            }), fileName, FindForm());
        }


        /// <summary>
        /// Function used to control what calculation should be printed
        /// </summary>


        public void PrintCurrentCalculation()
        {


            try
            {
                PrintCalculations(CurrentCalculationType);
            }
            catch (Exception ex)
            {
               throw;
            }
        }

        /// <summary>
        /// Function used to control what group calculation should be printed
        /// </summary>


        public void PrintCurrentGroupCalculation(Int32 groupID, DateTime startDate, DateTime endDate)
        {


            try
            {
                PrintGroupCalculations(CurrentCalculationType, groupID, startDate, endDate);
            }
            catch (Exception ex)
            {
               throw;
            }
        }

        /// <summary>
        /// Function used to check client selections and pass those options to be printed
        /// </summary>


        public void PrintSelectedCalculations()
        {


            CalculationSelection selectedCalculations = GetSelectPrintCalculations();
                // Zero means no calculation was chosen, so nothing is sent to the server and no
                // preview opens.
                if (selectedCalculations != 0)
                {
                    PrintCalculations(selectedCalculations);
                }
        }

        /// <summary>
        /// Function used to check client selections and pass those options for a group calculation to be printed
        /// </summary>


        public void PrintSelectedGroupCalculations(Int32 groupID, DateTime startDate, DateTime endDate)
        {


            CalculationSelection selectedCalculations = GetSelectPrintCalculations();
                if (selectedCalculations != 0)
                {
                    PrintGroupCalculations(selectedCalculations, groupID, startDate, endDate);
                }
        }

        /// <summary>
        /// Function that checks what calculation was selected and sets a file name before passing it to be exported
        /// </summary>


        public void ExportCurrentCalculation()
        {


            try
            {
                sfdExport.FileName = GetIndividualExportFileName();

                // The server call only runs after the user confirms a path, so cancelling the
                // dialog costs no request.
                if (sfdExport.ShowDialog(this) == DialogResult.OK)
                {
                    ExportCalculations(CurrentCalculationType, sfdExport.FileName);
                }
            }
            catch (Exception ex)
            {
               throw;
            }
        }

        /// <summary>
        /// Function that checks what group calculation was selected and sets a file name before passing it to be exported
        /// </summary>


        public void ExportCurrentGroupCalculation(Int32 groupID, DateTime startDate, DateTime endDate)
        {


            try
            {
                // The group export uses the individual file name as its default, the same as the
                // single calculation export.
                sfdExport.FileName = GetIndividualExportFileName();

                if (sfdExport.ShowDialog(this) == DialogResult.OK)
                {
                    ExportGroupCalculations(CurrentCalculationType, sfdExport.FileName, groupID, startDate, endDate);
                }
            }
            catch (Exception ex)
            {
               throw;
            }
        }

        // Export checks what has been selected and passes it to the getexportcalculation that get the data
        // and passes it to the export function that create the export file

        /// <summary>
        /// Function that checks what calculation was selected and sets a file name before passing it to be exported for all 
        /// the calculations selected by the user
        /// </summary>


        public void ExportSelectedCalculations()
        {


            CalculationSelection selectedCalculations = GetSelectExportCalculations();

                // Zero means nothing was selected; the user then sees no save dialog and no
                // warning.
                if (selectedCalculations != 0)
                {
                // Only a selection that includes the workbook bit is blocked on unsaved changes,
                // since the server exports the saved workbook, not the edits still held in the
                // client.
                if ((selectedCalculations & CalculationSelection.Workbook) != 0
                    && WorkbookManager.IsWorkbookModified(this.ThisCalculation.ID))
                {
                    XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before trying to export it.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                    // Combined selections get their own default name; the user can still change it
                    // in the dialog before anything is requested from the server.
                    sfdExport.FileName = GetCombinedExportFileName();

                    if (sfdExport.ShowDialog(this) == DialogResult.OK)
                    {
                        ExportCalculations(selectedCalculations, sfdExport.FileName);
                    }
                }
        }

        // Export checks what has been selected and passes it to the getexportcalculation that get the data
        // and passes it to the export function that create the export file

        /// <summary>
        /// Function that checks what calculation was selected and sets a file name before passing it to be exported for all 
        /// the group calculations selected by the user
        /// </summary>


        public void ExportSelectedGroupCalculations(Int32 groupID, DateTime startDate, DateTime endDate)
        {


            CalculationSelection selectedCalculations = GetSelectExportCalculations();

                if (selectedCalculations != 0)
                {
                // Unlike the single calculation path, the group path checks for unsaved workbook
                // changes whatever calculations are selected.
                if (WorkbookManager.IsWorkbookModified(this.ThisCalculation.ID))
                {
                    XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before trying to export it.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                    sfdExport.FileName = GetCombinedExportFileName();

                    if (sfdExport.ShowDialog(this) == DialogResult.OK)
                    {
                        ExportGroupCalculations(selectedCalculations, sfdExport.FileName, groupID, startDate, endDate);
                    }
                }
        }

        protected override void Dispose(bool disposing)
        {

            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        private void InitializeComponent()
        {

            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportableControl));
                this.sfdExport = new System.Windows.Forms.SaveFileDialog();
                this.SuspendLayout();
                // 
                // sfdExport
                // 
                this.sfdExport.DefaultExt = "xlsx";
                this.sfdExport.Filter = "Excel files|*.xlsx|All files|*.*";
                this.sfdExport.SupportMultiDottedExtensions = true;
                this.sfdExport.Title = "Export to Excel";
                // 
                // ExportableControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Name = "ExportableControl";
                this.Size = new System.Drawing.Size(1198, 711);
                this.ResumeLayout(false);
                this.PerformLayout();

            }
            catch (Exception ex)
            {

                throw;
            }
        }
    }   
}
