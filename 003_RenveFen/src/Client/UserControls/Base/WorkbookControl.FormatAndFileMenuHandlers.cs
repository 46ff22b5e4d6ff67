/*
 * Click handlers for the workbook editor's formatting buttons and file menu. Each formatting
 * handler takes the workbook set lock, builds a command over the current selection and runs it
 * through ActiveCommandManager, then releases the lock in a finally block. Any exception is passed
 * to Program.HandleError. Modal dialogs such as the colour picker and the recon cell selector are
 * shown with the lock released, and the lock is taken again only to read the seed value or apply
 * the choice. The New handler replaces the workbook and posts it to the server before refreshing,
 * and Import copies chosen sheets from a file into the active workbook.
 */
using System;
using System.Windows.Forms;

using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Workbook;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.Undo;
using RenveFen.Utilities;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using System.Drawing;
using SpreadsheetGear;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.Reporting;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Framework;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Utilities;
using SpreadsheetGear;

namespace RenveFen.Client.UserControls.Base {
	public partial class WorkbookControl : MappableControl {
		private void btnPercent_Click(object sender, EventArgs e) {
			try {
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					bool wasModified = wbMain.ActiveWorkbook.IsModified;
					// Applies a whole-number percent format to the selection through the command
					// manager rather than setting NumberFormat directly.
					NumberFormatCommand command = new(wbMain.RangeSelection, "0%");
					wbMain.ActiveCommandManager.Execute(command);
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void btnThousands_Click(object sender, EventArgs e) {
			try {
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					// An accounting-style format with two decimals, thousands separators and
					// negatives in parentheses; new workbooks get the same format.
					NumberFormatCommand command = new(wbMain.RangeSelection, "#,##0.00_);(#,##0.00)");
					wbMain.ActiveCommandManager.Execute(command);
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void btnIncDecimal_Click(object sender, EventArgs e) {
			try {
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					string formatting = string.Empty;
					string currentFormatting = wbMain.RangeSelection.NumberFormat;
					// Traces: "0" or "General" becomes "0.0"; "#,##0.00_);(#,##0.00)" contains
					// ".0", so every ".0" becomes ".00", giving "#,##0.000_);(#,##0.000)"; "#,##0"
					// becomes "#,##0.0"; "0%" becomes "0.0%". The ".0" test comes before the "0%"
					// test, so "0.0%" becomes "0.00%".
					if (currentFormatting == "0" || currentFormatting == "General") {
						formatting = "0.0";
					} else if (currentFormatting.Contains(".0")) {
						formatting = currentFormatting.Replace(".0", ".00");
					} else if (currentFormatting.Contains("#0")) {
						formatting = currentFormatting.Replace("#0", "#0.0");
					} else if (currentFormatting == "0%") {
						formatting = "0.0%";
					} else {
						// Any other format is left unchanged. The finally block still releases the
						// lock on this early return.
						return;
					}

					NumberFormatCommand command = new(wbMain.RangeSelection, formatting);
					wbMain.ActiveCommandManager.Execute(command);
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void btnDecDecimal_Click(object sender, EventArgs e) {
			try {
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					string formatting = string.Empty;
					string currentFormatting = wbMain.RangeSelection.NumberFormat;
					// ".00" is tested first so that one decimal is removed per click: "0.000"
					// becomes "0.00", "0.0" becomes "0" and "0.0%" becomes "0%". A format with no
					// decimals returns without running a command.
					if (currentFormatting.Contains(".00")) {
						formatting = currentFormatting.Replace(".00", ".0");
					} else if (currentFormatting.Contains(".0")) {
						formatting = currentFormatting.Replace(".0", "");
					} else {
						return;
					}

					NumberFormatCommand command = new(wbMain.RangeSelection, formatting);
					wbMain.ActiveCommandManager.Execute(command);
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void showReconCellsToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				WorkbookReconCellSelectorDevX form = new();

				List<Tuple<string, string, IWorksheet>> reconCells = [];
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					// The list starts with the recon cells found by GetReconSheetCells. Each sheet
					// whose integration definition is a recon sheet then adds the address held in
					// its ReconTargetLocalAddress formula.
					reconCells = wbMain.ActiveWorkbook.Worksheets.GetReconSheetCells();

					// Grab the basic sheets which have recon cells (from coding)
					foreach (IWorksheet sheet in wbMain.ActiveWorkbook.Worksheets) {
						IntegrationDefinition integrationDef = GetIntegrationDefinitionForWorksheet(sheet.Name);
						if (integrationDef != null && integrationDef.IsReconSheet) {
							string fullCellAddress = sheet.Cells[integrationDef.ReconTargetLocalAddress].Formula.Replace("=", "");
							// Example: the formula "='Sheet 2'!B4" gives "'Sheet 2'!B4". The sheet
							// part keeps its quotes in the tuple, and the quotes are stripped only
							// to look up the worksheet "Sheet 2".
							string[] splitNames = fullCellAddress.Split('!');
							reconCells.Add(Tuple.Create(
								fullCellAddress,
								splitNames[0],
								wbMain.ActiveWorkbook.Worksheets[splitNames[0].Replace("\'", "")]
							));
						}
					}
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}

				form.ReconCells = reconCells;
				// The selector runs without the lock. On OK the lock is taken again, the cell's
				// sheet is made active and the chosen cell is selected on it.
				if (form.ShowDialog(this) == DialogResult.OK) {
					wbMain.ActiveWorkbookSet.GetLock();
					try {
						IRange reconCell = wbMain.ActiveWorkbook.GetCell(form.SelectedCellAddress);
						wbMain.ActiveWorksheet = reconCell.Worksheet;
						reconCell.Select();
					} finally {
						wbMain.ActiveWorkbookSet.ReleaseLock();
					}
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void btnFill_Click(object sender, EventArgs e) {
			try {
				System.Drawing.Color color;
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					// The selection's current fill colour seeds the colour dialog. It is converted
					// through its ARGB integer between the SpreadsheetGear and System.Drawing
					// colour types, and back again after OK.
					SpreadsheetGear.Color c = wbMain.RangeSelection.Interior.Color;
					color = System.Drawing.Color.FromArgb(c.ToArgb());
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}

				cdColour.Color = color;
				if (cdColour.ShowDialog(this) == DialogResult.OK) {
					wbMain.ActiveWorkbookSet.GetLock();
					try {
						System.Drawing.Color launchColor = cdColour.Color;
						SpreadsheetGear.Color color2 = SpreadsheetGear.Color.FromArgb(launchColor.ToArgb());
						SetFillCommand command = new(wbMain.RangeSelection, color2);
						wbMain.ActiveCommandManager.Execute(command);
					} finally {
						wbMain.ActiveWorkbookSet.ReleaseLock();
					}
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void btnHighlight_Click(object sender, EventArgs e) {
			try {
				System.Drawing.Color color;
				wbMain.ActiveWorkbookSet.GetLock();
				try {
					// Unlike the fill button, the dialog here is seeded from the selection's font
					// colour, and the choice is applied with SetHighlightCommand.
					SpreadsheetGear.Color c = wbMain.RangeSelection.Font.Color;
					color = System.Drawing.Color.FromArgb(c.ToArgb());
				} finally {
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}

				cdColour.Color = color;
				if (cdColour.ShowDialog(this) == DialogResult.OK) {
					wbMain.ActiveWorkbookSet.GetLock();
					try {
						System.Drawing.Color launchColor = cdColour.Color;
						SpreadsheetGear.Color color2 = SpreadsheetGear.Color.FromArgb(launchColor.ToArgb());
						SetHighlightCommand command = new(wbMain.RangeSelection, color2);
						wbMain.ActiveCommandManager.Execute(command);
					} finally {
						wbMain.ActiveWorkbookSet.ReleaseLock();
					}
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void newToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				// The default button is No, so pressing Enter does not discard the workbook.
				if (XtraMessageBox.Show(
					this,
					"Are you sure you want to discard the current workbook and create a blank one?\n\nPlease note that the new workbook will be saved *immediately*.",
					"Discard Current Workbook",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.Yes
				) {
					byte[] bytes;
					wbMain.ActiveWorkbookSet.GetLock();
					try {
						// All workbook comments are deleted before the blank workbook is built,
						// because their anchors would no longer point anywhere.
						CommentsController.DeleteAllWorkbookComments(CalculationID);

						// The blank workbook is made in its own workbook set with the invariant
						// culture. Every sheet gets the accounting format before it is saved as
						// OpenXML bytes and stored base64-encoded as the original file.
						IWorkbook workbook = SpreadsheetGear.Factory.GetWorkbookSet(
							System.Globalization.CultureInfo.InvariantCulture
						).Workbooks.Add();

						foreach (IWorksheet sheet in workbook.Worksheets) {
							sheet.Cells.NumberFormat = "#,##0.00_);(#,##0.00)";
						}

						bytes = workbook.SaveToMemory(FileFormat.OpenXMLWorkbook);
						ThisWorkbook.OriginalFile = System.Convert.ToBase64String(bytes);
					} finally {
						wbMain.ActiveWorkbookSet.ReleaseLock();
					}

					// Runs after the lock is released. The same bytes are then posted with IsNew
					// and the current LockInfo, and the control and other listeners are refreshed
					// for this calculation.
					SaveAndUpdateValues();
					var values = new Dictionary<string, object> {
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID },
                        { "Workbook", System.Convert.ToBase64String(bytes) },
						{ "IsNew", true },
						{ "LockInfo", LockInfo }
                    };

					RenveFen.Client.Helpers.Utils.ServerPostCall<String>("Workbook/UpdateWorkbook", values);
					DoRefresh();
					Program.DoRefresh(new RefreshData("WorkbookEditor-NewWorkbook") { "SELF", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } });
					Program.DoRefresh(new RefreshData("WorkbookEditor-NewWorkbook") { "UPDATE-MAPPING-VALUES", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } });
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void importToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				if (ofdImport.ShowDialog(this) == DialogResult.OK) {
					// The file's workbook is closed in the outer finally, so it is closed even
					// when the user cancels the sheet selection.
					IWorkbook newWorkbook = SpreadsheetGear.Factory.GetWorkbook(ofdImport.FileName);
					try {
						List<string> sheetNames = newWorkbook.Sheets.Cast<ISheet>().Select(s => s.Name).ToList();
						List<string> importSheetNames = [];
						// The sheet selector is shown only when the file has more than one sheet;
						// a single sheet is imported without asking.
						if (sheetNames.Count > 1) {
							ListSelector selector = new() {
								Text = "Select Worksheets to Import",
							};
							selector.lvItems.CheckBoxes = true;
							selector.lvItems.MultiSelect = true;
							selector.Items = sheetNames;

							if (selector.ShowDialog(this) != DialogResult.OK) {
								return;
							}

							importSheetNames.AddRange(selector.SelectedItems);
						} else {
							importSheetNames.Add(sheetNames[0]);
						}

						wbMain.ActiveWorkbookSet.GetLock();
						try {
							// Only the target workbook set is locked during the copy, since the
							// source workbook was opened separately from the file.
							WorkbookUtils.CopySheets(newWorkbook, importSheetNames, wbMain.ActiveWorkbook);
						} finally {
							wbMain.ActiveWorkbookSet.ReleaseLock();
						}
					} finally {
						newWorkbook.Close();
					}
				}
			} catch (Exception error) {
				Program.HandleError(error);
			}
		}

		private void saveToolStripMenuItem_Click(object sender, EventArgs e) {
			SaveAndUpdateValues();
		}
	}
}
