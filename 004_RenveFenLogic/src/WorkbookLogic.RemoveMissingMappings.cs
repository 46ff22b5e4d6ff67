using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web.Routing;
using System.Xml.Linq;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic {
   public static partial class WorkbookLogic {
     public static async Task RemoveMissingMappingsPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID) {
          RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, userID);

          if (container != null) {
               var trackedPassthroughs = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, calculationType, calculationID);
               var hiddenPassthroughRows = container.RenderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows();
               if (hiddenPassthroughRows.Count > 0) {
                    var missingPassthroughRows = new List<CellRange>();
                    // A mapping is broken when the formula in the first cell of its hidden row
                    // contains "#REF!", meaning the target cell was deleted.
                    foreach (CellRange hiddenPassthroughRow in hiddenPassthroughRows)
                         if (Convert.ToString(hiddenPassthroughRow[0, 0].Formula).Contains("#REF!"))
                              missingPassthroughRows.Add(hiddenPassthroughRow);
                    if (missingPassthroughRows.Count > 0) {
                         // The top row index of a mapping-sheet row is matched against
                         // MappingRowNumber, so a mapping is keyed by its row on the hidden sheet.
                         var missingMappingIDs = missingPassthroughRows.Select((mm) => mm.TopRowIndex);
                         var missingPassthroughs = trackedPassthroughs.Where((m) => missingMappingIDs.Contains(m.WorksheetRow)).ToList();
                         await RemoveMappingRows(db, container, missingPassthroughRows, missingPassthroughs, userID);

                         // Mappings are read again after RemoveMappingRows, and the hidden sheet
                         // is re-read, because that call changes both.
                         trackedPassthroughs = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, calculationType, calculationID);
                         if (trackedPassthroughs.Count > 0) {
                              hiddenPassthroughRows = container.RenderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows();
                              if (hiddenPassthroughRows.Count > 0) {
                                   // Rows whose special cell is empty are left out, so any mapping
                                   // still stored that points to one of them is removed as gone.
                                   var mappingRowNumbers = hiddenPassthroughRows.Where((m) => !m.IsSpecialRowEmpty()).Select((m) => m.TopRowIndex).ToList();
                                   var missingTrackedPassthroughs = trackedPassthroughs.Where((m) => !mappingRowNumbers.Contains(m.WorksheetRow)).ToList();
                                   foreach (var missingPassthrough in missingTrackedPassthroughs) {
                                        var trackedMapping = DatabaseSelector.TrackWorksheetMapping(db, missingPassthrough.WorksheetMappingID);
                                        db.WorksheetMapping.Remove(trackedMapping);
                                   }
                              }
                         }
                    }
               }
          }
     }

     /// <summary>
     /// The mappingIDs list is ignored; this overload does the full sweep for the whole
     /// calculation.
     /// </summary>
     public static async Task RemoveMissingMappingsPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID, List<int> mappingIDs) {
          await RemoveMissingMappingsPassthrough(db, calculationType, calculationID, userID);
     }

     public static async Task RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID) {
          foreach (var mergedReport in await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, calculationType, calculationID)) {
               // The third CSV column holds the marker text; empty values are dropped before
               // searching.
               var rows = FileUtils.ParseCsv(mergedReport.OriginalFile).Select((r) => Convert.ToString(r[2])).Where((mrl) => !string.IsNullOrEmpty(mrl)).ToList();
               foreach (var item in DatabaseSelector.SelectMergedReportClassifiersByMergedReport(db, mergedReport.MergedReportID)) {
                    // A classifier stays only if some row contains its ID wrapped as "<<ID>>",
                    // e.g. "<<17>>" for ID 17.
                    var missingRow = !rows.Any((mrl) => mrl.Contains("<<" + item.MergedReportClassifierID + ">>"));
                    if (missingRow) {
                         var trackedMergedReportClassifier = DatabaseSelector.TrackMergedReportClassifier(db, item.MergedReportClassifierID);
                         // Removals are staged on the context only; the caller must save changes.
                         db.MergedReportClassifier.Remove(trackedMergedReportClassifier);
                    }
               }
          }
     }
          
#if NOT_YET_COMPILING // written for the placement model of attachments: WorksheetAttachment.PlacementRow/PlacementColumn/WorksheetName/CommentProperties, CellPlacementDimensions, CommentPropertiesVml and RenderedWorkbookContainer.Workbook exist nowhere (005 keys attachments by DefinedName); no caller
          private static async Task RemoveOverlappingOrMissingSheetAttachments(IRenveFenDbContext db, string calculationType, int calculationID, int userID) {
        RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, userID);

        if (container != null) {
          var attachments = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, calculationType, calculationID);
          // Newest attachments (highest ID) come first, and each attachment is checked only
          // against newer attachments that were kept, so the newer of two overlapping ones stays.
          attachments.Sort((x, y) => y.WorksheetAttachmentID.CompareTo(x.WorksheetAttachmentID));
          var keptAttachments = new List<WorksheetAttachment>();

          // The upper bound for a placement row is the lowest used row reached on any static
          // worksheet, whichever sheet the attachment sits on.
          var maxPlacementRow = container.Workbook.GetStaticWorksheets().Max((sheet) => sheet.GetUsedRange().BottomRowIndex);                               
          foreach (var attachment in attachments) {
            // An attachment removed here is skipped; it does not run the worksheet and overlap
            // checks below.
            if (attachment.PlacementRow < 0 || attachment.PlacementRow > maxPlacementRow) {
              db.WorksheetAttachment.Remove(DatabaseSelector.TrackWorksheetAttachment(db, attachment.WorksheetAttachmentID));
              continue;
            }
            
            var worksheet = container.Workbook.Worksheets.TryGetWorksheetOrNull(attachment.WorksheetName);
            // A missing worksheet, or a placement column past the column count, removes the
            // attachment and skips the overlap check.
            if (worksheet == null || worksheet.Columns.Count < attachment.PlacementColumn - 1) {
              db.WorksheetAttachment.Remove(DatabaseSelector.TrackWorksheetAttachment(db, attachment.WorksheetAttachmentID));
              continue;
            }

            var placementCell = worksheet.Cells[attachment.PlacementRow, attachment.PlacementColumn];
            // The overlap search runs only over attachments already kept earlier in this loop.
            var overlappingAttachment = keptAttachments.FirstOrDefault((a) => {
              // Each other attachment's covered range is built from its stored comment properties
              // with 320 as the size argument, and only ranges on the same worksheet count.
              var dimensions = new CellPlacementDimensions(new CommentPropertiesVml(a.CommentProperties), 320);
              var range = dimensions.GetRange(a.WorksheetName, a.PlacementColumn, a.PlacementRow);
              if (!worksheet.CompareName(range.Worksheet))
                return false;
              return range.Includes(placementCell.RowIndex, placementCell.ColumnIndex);
            });
            if (overlappingAttachment != null)
              db.WorksheetAttachment.Remove(DatabaseSelector.TrackWorksheetAttachment(db, attachment.WorksheetAttachmentID));
            else
              keptAttachments.Add(attachment);
          }
        }
     }
#endif
   }
}
