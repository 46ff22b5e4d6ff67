/*
 * Handles the mapping menu actions and cell events of the dgvCTC grid in the carbon tax control.
 * Unmap, swap sign and set percentage all follow the same path: they read the current cell's
 * CellTag, find its worksheet mapping under the "CTC" key by item ID, post the change to the
 * server with LockInfo, then reload the lists, repopulate the grid and refresh this control's
 * Identity. The cell-change handler turns toolbar buttons on from Annotation, AddDelete and Move
 * objects kept in the LocalData of the row or cell. The click handler either sends grid buttons to
 * the toolbar handlers or opens comment and attachment dialogs. Two helpers read a gas name and
 * number from the first cell of the current row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
   public partial class CarbonTaxControl : MappableControl
   {
      private void MapItem_Click(object sender, EventArgs e)
      {
         DisplayMapCellHelp();
      }

      private void UnmapItem_Click(object sender, EventArgs e)
      {
         CellTag ct;
         long dataitemID;
         WorksheetMapping wm;

         try
         {
            ct = (CellTag)dgvCTC.CurrentCell.Tag;
            if (ct != null)
            {
               // A tag without an ItemID gives 0 here, so the lookup searches for item 0 rather
               // than failing.
               dataitemID = ct.ItemID.GetValueOrDefault();
               wm = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, dataitemID);
               // The mapping is deleted on the server before any local data is reloaded, so
               // LoadLists and PopulateGrid see the mapping already gone.
               Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object> { { "MappingID", wm.ID }, { "LockInfo", LockInfo } });
               // Unlike the sign swap and percentage actions, unmapping also sends an
               // UPDATE-MAPPINGS refresh that carries this calculation's type and ID, so other
               // listeners of Program.DoRefresh can update their mappings.
               RefreshData rd = new RefreshData("CTCEditor-UnmapItem") { "UPDATE-MAPPINGS",
                  { "CalculationType", CalculationType },
                  { "CalculationID", CalculationID.ToString() }
               };
               Program.DoRefresh(rd);
               // The lists are reloaded before the grid is repopulated, so the grid is built from
               // the updated mappings; the Identity refresh runs last.
               LoadLists(null);
               PopulateGrid(true);
               Program.DoRefresh(Identity);
            }
         }
         catch (Exception ex) 
         {
            Program.HandleError(ex);
         }
      }

      private void SwapSign_Click(object sender, EventArgs e)
      {
         CellTag ct;
         long dataitemID;
         WorksheetMapping wm;

         try
         {
            ct = (CellTag)dgvCTC.CurrentCell.Tag;
            if (ct != null)
            {
               dataitemID = ct.ItemID.GetValueOrDefault();
               wm = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, dataitemID);
               // The server flips the mapping's sign; only this control's lists, grid and Identity
               // are refreshed afterwards, and no UPDATE-MAPPINGS message is sent.
               Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object> { { "MappingID", wm.ID }, { "LockInfo", LockInfo } });
               LoadLists(null);
               PopulateGrid(true);
               Program.DoRefresh(Identity);
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex);
         }
      }

      private void SetPercentage_Click(object sender, EventArgs e)
      {
         CellTag ct;
         long dataitemID;
         WorksheetMapping wm;
         MappingPercentage mp;

         try
         {
            ct = (CellTag)dgvCTC.CurrentCell.Tag;
            if (ct != null)
            {
               dataitemID = ct.ItemID.GetValueOrDefault();
               wm = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, dataitemID);
               // The dialog starts from the mapping's current percentage.
               mp = new MappingPercentage { Percentage = wm.Percentage };
               // The server is called only when the dialog returns OK; cancelling leaves the
               // mapping and the grid unchanged.
               if (mp.ShowDialog(this) == DialogResult.OK)
               {
                  Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object> { { "MappingID", wm.ID }, { "Percentage", mp.Percentage }, { "LockInfo", LockInfo } });
                  LoadLists(null);
                  PopulateGrid(true);
                  Program.DoRefresh(Identity);
               }
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex);
         }
      }

      private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
      {
         Row gr;
         CellTag ct;
         Annotation annotationRow, annotationCell;
         AddDelete addDelRow;
         Move moveRow;

         try
         {
            // Button states are not recomputed while the grid reports Redrawing, so they keep
            // their last values until a cell change arrives outside a redraw.
            if (!dgvCTC.Redrawing)
            {
               // All eight buttons are switched off first, so each one ends up enabled only if the
               // new current row or cell grants it; with no current cell they all stay off.
               btnAddComment.Enabled = false;
               btnAttachFile.Enabled = false;
               btnCalculationDocuments.Enabled = false;
               btnReviewComments.Enabled = false;
               btnAddNew.Enabled = false;
               btnDelete.Enabled = false;
               btnUp.Enabled = false;
               btnDown.Enabled = false;

               if (dgvCTC.CurrentCell != null)
               {
                  gr = dgvCTC.Rows[dgvCTC.CurrentCell.RowIndex].Tag as Row;
                  ct = dgvCTC.CurrentCell.Tag as CellTag;

                  annotationRow = null;
                  if (gr.LocalData.ContainsKey("Annotation"))
                     annotationRow = gr.LocalData["Annotation"] as Annotation;

                  annotationCell = null;
                  // The cell's annotation is read only when the row has no Annotation object. A
                  // row annotation that exists but is not populated therefore also hides the
                  // cell's annotation, and all three annotation buttons stay off.
                  if (annotationRow == null && ct != null && ct.Cell.LocalData.ContainsKey("Annotation"))
                     annotationCell = ct.Cell.LocalData["Annotation"] as Annotation;

                  if (annotationRow != null && annotationRow.IsPopulated)
                  {
                     if (annotationRow.AddComments)
                        btnAddComment.Enabled = true;
                     if (annotationRow.AddDocuments)
                     {
                        // Attaching files and opening calculation documents share the AddDocuments
                        // flag, so the two buttons are always enabled together.
                        btnAttachFile.Enabled = true;
                        btnCalculationDocuments.Enabled = true;
                     }
                     if (annotationRow.AddReviewComments)
                        btnReviewComments.Enabled = true;
                  }
                  else
                  {
                     if (annotationCell != null && annotationCell.IsPopulated)
                     {
                        if (annotationCell.AddComments)
                           btnAddComment.Enabled = true;
                        if (annotationCell.AddDocuments)
                        {
                           btnAttachFile.Enabled = true;
                           btnCalculationDocuments.Enabled = true;
                        }
                        if (annotationCell.AddReviewComments)
                           btnReviewComments.Enabled = true;
                     }
                  }

                  addDelRow = null;
                  // Add, delete, up and down come only from the row's LocalData; a cell-level tag
                  // never enables them.
                  if (gr.LocalData.ContainsKey("AddDelete"))
                     addDelRow = gr.LocalData["AddDelete"] as AddDelete;

                  if (addDelRow != null && addDelRow.IsPopulated)
                  {
                     if (addDelRow.Add)
                        btnAddNew.Enabled = true;
                     if (addDelRow.Delete)
                        btnDelete.Enabled = true;
                  }

                  moveRow = null;
                  if (gr.LocalData.ContainsKey("Move"))
                     moveRow = gr.LocalData["Move"] as Move;

                  if (moveRow != null && moveRow.IsPopulated)
                  {
                     if (moveRow.Up)
                        btnUp.Enabled = true;
                     if (moveRow.Down)
                        btnDown.Enabled = true;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex);
         }
      }

      private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
      {
         CellTag ct;
         Bitmap bmpForCell;

         // CheckGridButtons gets the add, delete, up and down toolbar handlers as callbacks,
         // called with a null sender. When it returns true, the click counted as a grid button and
         // no dialog is opened.
         if (CheckGridButtons(dgvCTC, e.RowIndex, 
            () => { btnAddNew_Click(null, EventArgs.Empty); },
            () => { btnDelete_Click(null, EventArgs.Empty); },
            () => { btnUp_Click(null, EventArgs.Empty); },
            () => { btnDown_Click(null, EventArgs.Empty); }))
            return;

         try
         {
            ct = (CellTag)dgvCTC.CurrentCell.Tag;
            if(ct != null)
            {
               // Annotation cells open the comment dialog; attachment cells open the attachment
               // dialog.
               if(ct.CellType == CellType.Annotation)
                  LaunchCommentDialog();
               else if(ct.CellType == CellType.Attachment)
               {
                  bmpForCell = dgvCTC.CurrentCell.Value as Bitmap;
                  // The Bitmap's Tag marks an empty attachment cell with "blank". Such cells open
                  // no dialog, so a click only goes further when the image shows attachments
                  // exist.
                  if (bmpForCell != null && bmpForCell.Tag.ToString() != "blank")
                     LaunchAttachmentDialog();
               }
               else if (ct.CellType == CellType.Grouping)
               {
                  if ((dgvCTC.CurrentRow.Tag as Row).CalculationGroup.HasValue)
                  { 
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex);
         }
      }

      private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
      {
         CellTag currentCellTag;
         long dataitemID;
         WorksheetMapping wm;

         try
         {
            currentCellTag = (CellTag)dgvCTC.CurrentCell.Tag;
            // Only Data cells go on; the matching worksheet cell is found by comparing each cell's
            // ID with the mapping's WorksheetRow.
            if (currentCellTag != null && currentCellTag.CellType == CellType.Data)
            {
               dataitemID = currentCellTag.ItemID.GetValueOrDefault();
               wm = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, dataitemID);
               if (wm.IsPopulated)
               {
                  WorksheetCell worksheetCell = ThisWorksheetCells.FirstOrDefault((c => c.ID == wm.WorksheetRow));
                  if (worksheetCell != null && worksheetCell.IsPopulated)
                  {

                  }
               }
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex);
         }
      }

      private void dgvCTC_SelectionChanged(object sender, EventArgs e)
      {
         SetNumOp(dgvCTC);
      }

      /// <summary>
      /// Returns the text of the current row's first cell up to its last space, for example
      /// "Nitrous oxide N2O" gives "Nitrous oxide". Text with no space is returned whole, and a
      /// blank or null value gives null.
      /// </summary>
      private string FindGasName()
      {
         DataGridViewCell valueCell;
         string cellValue;

         valueCell = dgvCTC.CurrentRow.Cells[0];
         // The null-conditional ToString treats a null cell value as blank instead of throwing.
         if (!String.IsNullOrWhiteSpace(valueCell.Value?.ToString()))
         {
            cellValue = valueCell.Value.ToString();
            int spaceIndex = cellValue.LastIndexOf(" ");
            return spaceIndex < 0 ? cellValue : cellValue.Substring(0, spaceIndex);
         }

         return null;
      }

      /// <summary>
      /// Returns the ItemID from the CellTag of the current row's first cell, narrowed to int. It
      /// returns null when the cell's text is blank, the cell has no CellTag, or the tag has no
      /// ItemID.
      /// </summary>
      private int? FindGasNumber()
      {
         DataGridViewCell valueCell;
         CellTag cellTag;
         long? ctSI;

         valueCell = dgvCTC.CurrentRow.Cells[0];
         if (!String.IsNullOrWhiteSpace(valueCell.Value?.ToString()))
         {
            cellTag = valueCell.Tag as CellTag;
            if (cellTag == null)
               return null;
            ctSI = cellTag.ItemID;
            if (ctSI == null)
               return null;
            // The explicit cast narrows the long ItemID to int.
            return (int)ctSI;
         }

         return null;
      }
   }
}
