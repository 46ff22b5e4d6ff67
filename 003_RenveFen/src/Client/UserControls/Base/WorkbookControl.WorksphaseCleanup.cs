using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Filtering;
using MoreLinq.Extensions;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using Syroot.Windows.IO;

// Not built: this piece names a subsystem that exists nowhere in the repository (WorksPhase, WorksheetProcessor,
// AreaLinker, LayoutGenerator, FaceCodes, LoadingOverlayContext, App.MessageProvider, workbookView1), and nothing calls
// its three private methods. The coordinator may list the file out instead (NotYetCompiling, with this reason).
#if WORKSPHASE_SUBSYSTEM
namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        private void showCircReferences(Tuple<List<string>, List<string>> circRefCells)
        {
            // Only Item2 is listed; Item1 is not shown in this warning.
            StringBuilder sb = new StringBuilder()
                .AppendLine("The following cells MAY have circular references but it is not possible to determine this exactly:")
                .AppendLine()
                .AppendSequence(circRefCells.Item2, (sb2, item) => sb2.AppendFormattedLine("\t{0}", item))
                .AppendLine();
            App.MessageProvider.ShowWarning(sb.ToString());
        }

        private void cleanUpCell(WorksPhase ph, System.Drawing.Point mouseLoc)
        {
            var clickedCellAddress = workbookView1.GetCellAddressFromControlLocation(mouseLoc);

            // A grouping claims the clicked cell if it is either its OB or its CB cell; the first
            // match wins and the whole grouping branch ends with a return.
            var associatedGrouping = Groupings.FirstOrDefault(g => g.OBCell == clickedCellAddress || g.CBCell == clickedCellAddress);
            if (associatedGrouping != null)
            {
                // Matches by name prefix, so every sheet whose name begins with the grouping's
                // face sheet code is cleaned, not only the one under the cursor.
                var thisFaceSheets = ph.SpreadsheetBook.Sheets.Cast<IWorksheet>().Where(x => x.Name.StartsWith(associatedGrouping.FaceSheetCode)).ToArray();
                int updated = 0;

                using (new LoadingOverlayContext(this, $"Processing {ph.Face.Code} sheets..."))
                {
                    foreach (var sheet in thisFaceSheets)
                        using (var worksheetProcessor = new WorksheetProcessor(ph, (IDataModel)null, sheet.Name, false, false))
                        {
                            worksheetProcessor.SetupWorkbook(false);

                            foreach (var area in AreaLinker.GetCleanUpAreasForSheetPair(ph, worksheetProcessor))
                                LayoutGenerator.EraseCleanableArea(area);

                            App.MessageProvider.ShowStatus($"Cleaned up sheet: {sheet.Name}");

                            if (worksheetProcessor.WriteTo(ph) == WriteOK.Yes)
                                updated++;
                        }
                }

                // groupings can have multiple sheets with the same cell address!
                // A single matching sheet is named by thisFaceSheets[0]; otherwise the count of
                // matching sheets is reported.
                var processText = thisFaceSheets.Length == 1
                    ? $"Processed {thisFaceSheets[0].Name}"
                    : $"Processed {thisFaceSheets.Length} {ph.Face.Code} sheets";

                if (updated > 0)
                {
                    App.MessageProvider.ShowStatus($"{processText} and saved data to {updated} {(updated == 1 ? "sheet" : "sheets")}.");

                    // Tab 0 reloads the mapping controls; any other tab reloads mappings and check
                    // boxes, so the view in use reflects the saved data.
                    if (tabControl1.SelectedIndex == 0)
                        LoadMappingControlsFromCurrentFace();
                    else
                        LoadMappingsAndCheckBoxesFromCurrentFace();
                }
                else
                    App.MessageProvider.ShowStatus($"{processText} but nothing changed so could not save data.");

                tabControl1.Focus();
                return;
            }
            
            // Looks for mapped cells which have been mapped more than once e.g. equity investments
            var worksheetCell = ph.Face.Cells.FirstOrDefault(c => c.SheetLocation == clickedCellAddress);
            if (worksheetCell != null)
            {
                // Only rows mapped more than once are zeroed; a single mapping falls through to
                // the sheet cleanup below unchanged.
                var mCells = ph.Face.Mappings.Where(m => m.WorksheetRow == worksheetCell.ID).ToArray();
                if (mCells.Length > 1)
                    using (var worksheetProcessor = new WorksheetProcessor(ph))
                    {
                        worksheetProcessor.SetupWorkbook(false);

                        // set the mapping value of all these mapped cells to zero...
                        foreach (var mCell in mCells)
                            worksheetProcessor.SpreadsheetBook.CellRange(mCell.SheetLocation).Value = 0;

                        // ...then save
                        worksheetProcessor.WriteTo(worksheetProcessor.Phase);
                    }
            }

            // Figure out which of the 4 (6 if it's notes to the accounts) sheets to clean up
            Debug.Assert(FileMiner != null, "FileMiner != null");
            var workbookScanner = (WorkbookScanner)FileMiner.DataSource;

            // The clicked address is turned into a mapping name, which is what face cells and the
            // sheet split further down are matched against.
            var mappingName = workbookScanner.ToName(clickedCellAddress);

            // is it a mapping, 1 chance of finding?
            var selectedSheetInfo = ph.Face.Cells.Where(c => c.SheetLocation == mappingName).Select(c => new {NewSheetName = "", Face = ph.Face.Code, Sheet = c.Sheet, Column = c.ColumnLocation }).FirstOrDefault();

            // Lookup order matters: a mapped cell beats a cleanable area, which beats the home
            // cleanup areas; each later lookup runs only while nothing has been found.
            if (selectedSheetInfo == null)
                // is it in a correctly formatted cleanable area?
                selectedSheetInfo = ph.Face.CleanUpAreas.SelectMany(area => area.Cells).Where(c => c.SheetLocation == clickedCellAddress).Select(c => new {NewSheetName = c.TargetBreakdownArea.SheetLocation, Face = ph.Face.Code, Sheet = c.Sheet, Column = (string)null }).FirstOrDefault();

            // Notes to the accounts does not have a Tables sheet so we need another option...
            if (ph.Face.Code == FaceCodes.Home)
                if (selectedSheetInfo == null)
                    selectedSheetInfo =
                        ph.Face.CleanUpHomeAreas.Where(c => c.SheetLocation == clickedCellAddress).Select(c => new { NewSheetName = "", Face = FaceCodes.HomeClean, Sheet = c.Sheet, Column = (string)null }).FirstOrDefault();

            using (new LoadingOverlayContext(this, $"Cleaning up sheet..."))
            {
                if (selectedSheetInfo != null)
                    using (var worksheetProcessor = new WorksheetProcessor(ph, FileMiner.DataSource, selectedSheetInfo.Sheet, clearDataOnRead: false, copyRawData: false))
                    {
                        worksheetProcessor.SetupWorkbook(false);
                        // Home cleanup areas carry the HomeClean face code, so the face is then
                        // fetched from the data context rather than taken from the phase, and may
                        // be null if no face has that code.
                        var sheetFace = selectedSheetInfo.Face == ph.Face.Code
                            ? ph.Face
                            : App.DataContext.Faces.FirstOrDefault(f => f.Code == selectedSheetInfo.Face);

                        // An empty NewSheetName marks a plain mapping or home area, where only
                        // mappings are erased; a cleanable area also erases its target breakdown
                        // area.
                        if (string.IsNullOrEmpty(selectedSheetInfo.NewSheetName))
                            LayoutGenerator.EraseMappingsOnSheet(sheetFace, selectedSheetInfo.Sheet, 1);
                        else
                            LayoutGenerator.EraseMappingsAndAreaOnSheet(ph,
                                mappingName, selectedSheetInfo.NewSheetName, false);

                        if (worksheetProcessor.WriteTo(ph) == WriteOK.Yes)
                        {
                            App.MessageProvider.ShowStatus($"Updated sheet '{worksheetProcessor.SheetName}' with cleaned up data.");
                            AfterWriteToWorksheet(ph, worksheetProcessor);
                        }
                        else
                        {
                            App.MessageProvider.ShowStatus($"Did not save cleaned up data to sheet '{worksheetProcessor.SheetName}' - see log for details.");
                        }

                        tabControl1.Focus();
                        return;
                    }

                // Reached only when no sheet info was found; the home face then needs an Excel
                // data source to clean up its notes document.
                if (ph.Face.Code == FaceCodes.Home)
                {
                    if (DataSource is ExcelDataSource)
                    {
                        CleanUpNotesToTheAccountsDocument(ph, mappingName);
                        return;
                    }

                    App.MessageProvider.ShowBanner("This mapping is not cleanable.");
                    return;
                }

                // The sheet is the part of the mapping name before the first separator; every
                // mapping whose location starts with that text is cleared, so sheets sharing a
                // name prefix are cleared too.
                var sheet = mappingName.Split(GeneralConstants.SheetLocationSeparator.ToCharArray())[0];
                var locations = ph.Face.Mappings.Where(cell => cell.SheetLocation.StartsWith(sheet));

                using (var worksheetProcessor = new WorksheetProcessor(ph, null, sheet, clearDataOnRead: false, copyRawData: false))
                {
                    worksheetProcessor.SetupWorkbook(false);

                    foreach (var cell in locations)
                        LayoutGenerator.ClearMappedCell(worksheetProcessor.SpreadsheetBook, cell.SheetLocation);

                    if (worksheetProcessor.WriteTo(ph) == WriteOK.Yes)
                    {
                        App.MessageProvider.ShowStatus($"Updated sheet '{worksheetProcessor.SheetName}' with cleaned up data.");
                        AfterWriteToWorksheet(ph, worksheetProcessor);
                    }
                    else
                    {
                        // Unlike the earlier failure message, this one assumes a failed write
                        // means nothing changed.
                        App.MessageProvider.ShowStatus($"Did not save cleaned up data to sheet '{worksheetProcessor.SheetName}' because nothing changed.");
                    }
                }
            }

            tabControl1.Focus();
        }

        private void CleanUpNotesToTheAccountsDocument(WorksPhase notes1749Phase, string clickedCellAddress)
        {
            // If no face cell has this address, no mapping is found.
            var worksheetMapping = notes1749Phase.Face.Mappings.FirstOrDefault(m => m.WorksheetRow == notes1749Phase.Face.Cells.FirstOrDefault(c => c.SheetLocation == clickedCellAddress)?.ID);

            if (worksheetMapping != null)
            {
                // Takes the first page of the combinable face whose raw table holds a mapping with
                // the identifier of the mapping's first mapping set.
                var selectedSection = notes1749Phase.GetPageNamesForCombinableFace(notes1749Phase.Face.Code).Select(pg => new {PghName = pg, NA = notes1749Phase.Pack.FindRawTable(pg)}).FirstOrDefault(pgNa => pgNa.NA != null && pgNa.NA.Mappings.Any(m => m.IdentifierID == worksheetMapping.WorksheetMappingSets.First().IdentifierID))?.NA;

                if (selectedSection != null)
                {
                    // The section is erased before the worksheet processor is set up and written,
                    // so the write picks up the erased state.
                    LayoutGenerator.EraseMappingsInSheet(selectedSection);


                    using (var worksheetProcessor = new WorksheetProcessor(notes1749Phase, FileMiner.DataSource, selectedSection.SheetName, false, false))
                    {
                        worksheetProcessor.SetupWorkbook(false);

                        if (worksheetProcessor.WriteTo(notes1749Phase) == WriteOK.Yes)
                        {
                            App.MessageProvider.ShowStatus($"Updated sheet '{worksheetProcessor.SheetName}' with cleaned up data.");
                            AfterWriteToWorksheet(notes1749Phase, worksheetProcessor);
                            return;
                        }
                    }
                }
            }


            // Reached when there is no mapping, no matching section, or the write did not succeed.
            App.MessageProvider.ShowWarning("This mapping cannot be cleaned up.");
        }
    }
}
#endif
