using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using XtraMessage = DevExpress.XtraEditors.XtraMessageBox;
using SG = SpreadsheetGear;

namespace RenveFen.Client.Helpers.NewWorkbookUtils
{
    /// <summary>
    /// The attachments of a SpreadsheetGear workbook (the base workbook screen's WorkbookView): the same attachment
    /// sheet, cell comments and "@" markers as for a DevExpress workbook, through the SpreadsheetGear helpers of
    /// WorkbookUtils. New attachments get negative temporary ids until SaveToServer stores them.
    /// </summary>
    public partial class WorkbookAttachmentUtils
    {
        private readonly SG.IWorkbook _spreadsheetGearWorkbook;
        private readonly SG.IWorksheet _spreadsheetGearAttachmentsSheet;

        public WorkbookAttachmentUtils(SG.IWorkbook workbook, int calcId, int workbookId)
        {
            _spreadsheetGearWorkbook = workbook;
            _calcId = calcId;
            _workbookId = workbookId;
            _spreadsheetGearAttachmentsSheet = WorkbookUtils.GetAttachmentWorksheet(workbook);
        }

        public AttachmentData AddFile(String path, SG.IRange targetCell)
        {
            if (targetCell.CellCount > 1)
            {
                throw new InvalidOperationException("Only single selected cell allowed.");
            }
            AttachmentData attachmentData = null;
            try
            {
                var fileInfo = new FileInfo(path);
                attachmentData = new AttachmentData
                {
                    Filename = fileInfo.Name,
                    FileData = FileUtils.SplitFile(path.RealAllBytesFileCanBeOpen()),
                    Id = _tempId.ToString(),
                    DataLoaded = true,
                    TargetCell = targetCell.Address.Replace("$", ""),
                    TargetWorksheet = targetCell.Worksheet.Name
                };
            }
            catch (Exception ex)
            {
                XtraMessage.Show("RenveFen cannot access the file to attach it to the workbook.  The error message was: " + Environment.NewLine + ex.Message, "Cannot attach file...", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            if (attachmentData == null)
            {
                return null;
            }
            _attachments.Add(attachmentData);
            WorkbookUtils.AddAttachmentToAttachmentSheet(_spreadsheetGearWorkbook, targetCell, _tempId, attachmentData.Filename);
            WorkbookUtils.AddCommentText(attachmentData.Filename, targetCell);
            WorkbookUtils.DoWorkOnPossiblyProtectedSheet(targetCell.Worksheet, () =>
            {
                targetCell.Value = "@";
                targetCell.HorizontalAlignment = SG.HAlign.Center;
            });
            _tempId--;
            return attachmentData;
        }

        public AttachmentData LinkFile(AttachmentData attachmentData, SG.IRange targetCell)
        {
            WorkbookUtils.AddAttachmentToAttachmentSheet(_spreadsheetGearWorkbook, targetCell, int.Parse(attachmentData.Id), attachmentData.Filename);
            var newAttachmentData = attachmentData.Clone(targetCell.Worksheet.Name, targetCell.Address.Replace("$", ""));
            _attachments.Add(newAttachmentData);
            WorkbookUtils.AddCommentText(newAttachmentData.Filename, targetCell);
            WorkbookUtils.DoWorkOnPossiblyProtectedSheet(targetCell.Worksheet, () =>
            {
                targetCell.Value = "@";
                targetCell.HorizontalAlignment = SG.HAlign.Center;
            });
            return newAttachmentData;
        }

        public List<AttachmentData> GetAttachmentsForCell(SG.IRange cell)
        {
            if (cell.CellCount > 1)
            {
                throw new InvalidOperationException("Only single selected cell allowed.");
            }
            return _attachments.Where(x => !x.Deleted && x.TargetCell == cell.Address.Replace("$", "") && x.TargetWorksheet == cell.Worksheet.Name).ToList();
        }

        public List<AttachmentData> GetAttachmentsExcludingCell(SG.IRange cell)
        {
            if (cell.CellCount > 1)
            {
                throw new InvalidOperationException("Only single selected cell allowed.");
            }
            return _attachments.Where(x => !x.Deleted && x.TargetCell != cell.Address.Replace("$", "") && x.TargetWorksheet == cell.Worksheet.Name).ToList();
        }

        /// <summary>
        /// Sends the changes to the server: deleted attachments are deleted, new ones (negative temporary id) are added
        /// and the attachment sheet gets the id the server gave them.
        /// </summary>
        public void SaveToServer()
        {
            foreach (var item in _attachments)
            {
                if (item.Deleted)
                {
                    Utils.ServerPostCall<int>("Workbook/DeleteAttachment_New", new Dictionary<string, object>
                    {
                        { "Id", item.Id },
                        { "WorkbookId", _workbookId }
                    });
                }
                else if (int.TryParse(item.Id, out var temporaryId) && temporaryId < 0)
                {
                    int id = Utils.ServerPostCall<int>("Workbook/AddAttachment_New", new Dictionary<string, object>
                    {
                        { "WorkbookId", _workbookId },
                        { "FileName", item.Filename },
                        { "Document", item.FileData }
                    });
                    WorkbookUtils.UpdateAttachmentSheetId(_spreadsheetGearWorkbook, temporaryId, id);
                    item.Id = id.ToString();
                }
                item.Saved = true;
            }
        }

        private void ReloadSpreadsheetGearData()
        {
            _attachments.Clear();
            _spreadsheetGearAttachmentsSheet.WorkbookSet.GetLock();
            try
            {
                var used = _spreadsheetGearAttachmentsSheet.UsedRange;
                for (int i = 0; i < used.RowCount; i++)
                {
                    if (!int.TryParse(_spreadsheetGearAttachmentsSheet.Cells[i, 1].Value?.ToString(), out int attachmentId))
                        continue;
                    string fileName = _spreadsheetGearAttachmentsSheet.Cells[i, 2].Value?.ToString();
                    string[] target = _spreadsheetGearAttachmentsSheet.Cells[i, 0].Formula.Split('!');
                    _attachments.Add(new AttachmentData
                    {
                        Saved = true,
                        Id = attachmentId.ToString(),
                        Filename = string.IsNullOrEmpty(fileName) ? "no file name.txt" : fileName,
                        DataLoaded = false,
                        TargetWorksheet = target[0].Replace("=", "").Replace("'", ""),
                        TargetCell = target[1].Replace("$", "")
                    });
                }
            }
            finally
            {
                _spreadsheetGearAttachmentsSheet.WorkbookSet.ReleaseLock();
            }
            LoadLegacyAttachments(_calcId);
            _attachments.AddRange(_legacyData);
        }

        private void DeleteSpreadsheetGearFile(AttachmentData attachmentData)
        {
            var targetCell = attachmentData.GetTargetCell(_spreadsheetGearWorkbook);
            WorkbookUtils.RemoveAttachmentFromAttachmentSheet(_spreadsheetGearWorkbook, attachmentData.TargetWorksheet, targetCell.Address);
            attachmentData.Deleted = true;
            WorkbookUtils.RemoveTextFromComment(attachmentData.Filename, targetCell);
            if (!_attachments.Any(x => x.TargetWorksheet == attachmentData.TargetWorksheet && x.TargetCell == attachmentData.TargetCell && !x.Deleted))
            {
                WorkbookUtils.DoWorkOnPossiblyProtectedSheet(targetCell.Worksheet, () => targetCell.ClearContents());
            }
        }
    }
}
