/*
 * Keeps the in-memory list of file attachments for one workbook in step with the attachment
 * worksheet, the target cells and the server. ReloadData rebuilds the list from the attachment
 * sheet's rows, plus legacy attachments fetched from the server once per instance. AddFile,
 * LinkFile and DeleteFile each change the list, the attachment sheet, the target cell's comment
 * and its "@" marker together. New records carry negative temporary Ids, and removals are only
 * flagged, until SaveToServer sends them and swaps in server Ids. OpenFile fetches content on
 * demand, writes it to the temp folder and launches it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Helpers.NewWorkbookUtils
{
    public class WorkbookAttachmentUtils
    {
        /// <summary>
        /// Shared by all instances; keys are treated as file paths by
        /// AttemptCleanupAttachmentProcessFiles.
        /// </summary>
        private static readonly Dictionary<string, Process> RunningAttachments = new Dictionary<string, Process>();
        /// <summary>
        /// Holds deleted records too, flagged rather than removed, so SaveToServer can still send
        /// their deletions.
        /// </summary>
        private readonly List<AttachmentData> _attachments;
        /// <summary>
        /// Next temporary Id for AddFile, counting down from -1000 so it cannot clash with positive
        /// server Ids.
        /// </summary>
        private int _tempId;

        /// <summary>
        /// Null until LoadLegacyAttachments first runs; later reloads reuse the same objects.
        /// </summary>
        private List<AttachmentData> _legacyData;
        private readonly IWorkbook _targetWorkBook;
        private readonly int _calcId;
        private readonly int _workbookId;
        private readonly IWorksheet _attachmentsSheet;
        private readonly Regex _cellReferenceRegex;

        /// <summary>
        /// Any failure while getting the attachment worksheet is rethrown as a general exception,
        /// with the cause kept as the inner exception.
        /// </summary>
        public WorkbookAttachmentUtils(IWorkbook workbook, int calcId, int workbookId)
        {
            _attachments = new List<AttachmentData>();
            _tempId = -1000;
            _cellReferenceRegex = new Regex(@"='(?<worksheet>[\w| ]+)'!\$(?<column>[A-Z]+)\$(?<row>\d+)");
            try
            {
                _targetWorkBook = workbook;
                _calcId = calcId;
                _workbookId = workbookId;
                _attachmentsSheet = WorkbookUtils.GetAttachmentWorksheet(_targetWorkBook);
            }
            catch (Exception ex)
            {
                throw new Exception(@"The workbook cannot be accessed.  Please check that the service is running.", ex);
            }
        }

        /// <summary>
        /// Builds a new filtered list on each access, so callers get a snapshot that later changes
        /// do not alter.
        /// </summary>
        public IReadOnlyList<AttachmentData> Attachments => _attachments.Where(x => x.Deleted == false).ToList();

        /// <summary>
        /// Returns null without changing any state when the file cannot be read; the user sees a
        /// message box instead of an exception.
        /// </summary>
        public AttachmentData AddFile(string path, IRange targetCell)
        {
            AttachmentData result = null;
            // The range check runs outside the try, so a multi-cell range throws to the caller
            // rather than being reported in a message box.
            if (targetCell.CellCount > 1)
            {
                throw new InvalidOperationException("Only single selected cell allowed.");
            }
            try
            {
                FileInfo fi = new FileInfo(path);

                /*Check for file validy start*/

                byte[] splitFiles = path.RealAllBytesFileCanBeOpen().SplitFile();


                /*Check for file validy completed*/

                string filename = fi.Name;
                // TargetCell drops the "$" signs, e.g. "$B$3" becomes "B3", matching the form
                // ReloadData reads, so cell lookups compare equal.
                result = new AttachmentData
                {
                    Filename = filename,
                    FileData = splitFiles,
                    Id = _tempId,
                    DataLoaded = true,
                    TargetCell = targetCell.Address.Replace("$", ""),
                    TargetWorksheet = targetCell.Worksheet.Name
                };
            }
            catch (Exception ee)
            {
                XtraMessageBox.Show("RenveFen cannot access the file to attach it to the workbook.  The error message was: " + Environment.NewLine + ee.Message, "Cannot attach file...", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

            if (result == null)
            {
                return null;
            }

            _attachments.Add(result);
            // The temporary Id is written to the attachment sheet so that SaveToServer can later
            // find the row and replace it with the server Id.
            WorkbookUtils.AddAttachmentToAttachmentSheet(_targetWorkBook, targetCell, result.Id, result.Filename);

            WorkbookUtils.AddCommentText(result.Filename, targetCell);

            // The cell gets a centred "@" as a visible marker; the wrapper is used because the
            // target sheet may be protected.
            WorkbookUtils.DoWorkOnPossiblyProtectedSheet(targetCell.Worksheet, () =>
            {
                targetCell.Value = "@";
                targetCell.HorizontalAlignment = HAlign.Center;
            });
            // Decremented only after a successful add, so the first file gets -1000, the next
            // -1001, and so on.
            _tempId--;
            return result;
        }

        /// <summary>
        /// Attaches an existing record to another cell; the clone is built from the target sheet
        /// name and address, the original is left unchanged, and no file is read.
        /// </summary>
        public AttachmentData LinkFile(AttachmentData attachmentData, IRange targetCell)
        {
            WorkbookUtils.AddAttachmentToAttachmentSheet(_targetWorkBook, targetCell, attachmentData.Id, attachmentData.Filename);
            AttachmentData tempData = attachmentData.Clone(targetCell.Worksheet.Name, targetCell.Address);
            _attachments.Add(tempData);

            WorkbookUtils.AddCommentText(tempData.Filename, targetCell);

            WorkbookUtils.DoWorkOnPossiblyProtectedSheet(targetCell.Worksheet, () =>
            {
                targetCell.Value = "@";
                targetCell.HorizontalAlignment = HAlign.Center;
            });

            return tempData;
        }

        /// <summary>
        /// The record stays in the list flagged as deleted; the server record is removed only when
        /// SaveToServer runs.
        /// </summary>
        public void DeleteFile(AttachmentData attachmentData)
        {
            WorkbookUtils.RemoveAttachmentFromAttachmentSheet(_targetWorkBook, attachmentData.TargetWorksheet,
                attachmentData.GetTargetCell(_targetWorkBook).Address);
            // Set before the count below so this record is not counted as still occupying the
            // cell.
            attachmentData.Deleted = true;
            WorkbookUtils.RemoveTextFromComment(attachmentData.Filename, attachmentData.GetTargetCell(_targetWorkBook));
            // The "@" marker is cleared only when no other live attachment targets the same cell,
            // e.g. with two files on B3, deleting one keeps the marker.
            if (_attachments.Count(x => 
                    x.TargetWorksheet == attachmentData.TargetWorksheet && 
                    x.TargetCell == attachmentData.TargetCell && 
                    x.Deleted == false) == 0)
            {
                WorkbookUtils.DoWorkOnPossiblyProtectedSheet(attachmentData.GetTargetWorksheet(_targetWorkBook),
                    () => { attachmentData.GetTargetCell(_targetWorkBook).ClearContents(); });
            }
        }

        /// <summary>
        /// Content is fetched from the server only on first open, then cached on the record with
        /// DataLoaded set.
        /// </summary>
        public void OpenFile(AttachmentData attachmentFileData)
        {
            if (attachmentFileData != null)
            {
                try
                {
                    if (!attachmentFileData.DataLoaded)
                    {

                        string[] buf = Utils.ServerPostCall<string[]>("Workbook/GetAttachment_New", new Dictionary<string, object>
                        {
                            { "WorksheetAttachmentID", attachmentFileData.Id }
                        });

                        attachmentFileData.FileData = buf;
                        attachmentFileData.DataLoaded = true;
                    }

                    byte[] buffer = attachmentFileData.FileData.JoinFile();
                    string folder = Path.GetTempPath();
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    // GetFileName drops any directory part of the stored name, e.g.
                    // "..\report.txt" becomes "report.txt".
                    string fileName = Path.GetFileName(attachmentFileData.Filename);
                    if (string.IsNullOrWhiteSpace(fileName))
                    {
                        throw new InvalidOperationException("The attachment file name is not valid.");
                    }

                    string fullFolder = Path.GetFullPath(folder);
                    // The trailing separator stops a sibling folder that shares the prefix, such
                    // as "Temp2" beside "Temp", from passing the StartsWith check below.
                    if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        fullFolder += Path.DirectorySeparatorChar;
                    }

                    // The resolved path must still lie inside the temp folder, otherwise the write
                    // is refused.
                    string filePath = Path.GetFullPath(Path.Combine(fullFolder, fileName));
                    if (!filePath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("The attachment file name is not valid.");
                    }

                    // Overwrites any existing temp file of the same name before launching it.
                    File.WriteAllBytes(filePath, buffer);
                    Process.Start(filePath);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("RenveFen cannot open the attachment file. The error message was: " + Environment.NewLine + ex.Message, "Cannot open attached file...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                MessageBox.Show("Error trying to locate file data.", "Issue:", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void SaveToServer()
        {

            // Records flagged deleted are removed on the server; records with a non-negative Id
            // and no flag need no call.
            foreach (AttachmentData item in _attachments)
            {
                if (item.Deleted)
                {
                    Utils.ServerPostCall<int>("Workbook/DeleteAttachment_New", new Dictionary<string, object>
                    {
                        { "Id", item.Id },
                        { "WorkbookId", _workbookId }
                    });
                }

                // Records with a negative Id were created by AddFile and have no server record
                // yet; the server Id replaces the temporary one in the attachment sheet so the
                // next reload picks up the permanent Id. A deleted record is not uploaded.
                else if(item.Id < 0)
                {
                    int tempId = item.Id;
                    int id = Utils.ServerPostCall<int>("Workbook/AddAttachment_New", new Dictionary<string, object>
                    {
                        { "WorkbookId", _workbookId },
                        { "FileName", item.Filename },
                        { "Document", item.FileData }
                    });

                    // Must run before item.Id is replaced, because the sheet row is found by the
                    // old temporary Id.
                    WorkbookUtils.UpdateAttachmentSheetId(_targetWorkBook, tempId, id);
                    item.Id = id;
                }
            }
        }

        /// <summary>
        /// The attachment sheet is expected to hold one row per attachment: column 0 a formula
        /// pointing at the target cell, column 1 the Id, column 2 the file name.
        /// </summary>
        public void ReloadData()
        {
            _attachments.Clear();
            // The workbook-set lock is held while the sheet's cells are read and released before
            // the server call for legacy data.
            _attachmentsSheet.WorkbookSet.GetLock();
            IRange attachments = _attachmentsSheet.UsedRange;
            // Rows run from index 0 up to the used range's row count; rows whose column 1 does not
            // parse as an integer, such as empty rows, are skipped.
            for (int i = 0; i < attachments.Rows.RowCount; i++)
            {
                AttachmentData item = new AttachmentData();
                if (int.TryParse(_attachmentsSheet.Cells[i, 1].Value?.ToString(), out int attachmentId))
                {
                    item.Id = attachmentId;
                    string fileName = _attachmentsSheet.Cells[i, 2].Value?.ToString();
                    item.Filename = string.IsNullOrEmpty(fileName) ? "no file name.txt" : fileName;
                    item.DataLoaded = false;
                    // For example, "='Sheet 1'!$B$3" splits at "!" into "='Sheet 1'", which
                    // becomes "Sheet 1", and "$B$3", which becomes "B3".
                    string[] dataNamesplit = _attachmentsSheet.Cells[i, 0].Formula.Split('!');
                    item.TargetWorksheet = dataNamesplit[0].Replace("=", "").Replace("'", "");
                    item.TargetCell = dataNamesplit[1].Replace("$", "");
                    _attachments.Add(item);
                }
            }
            _attachmentsSheet.WorkbookSet.ReleaseLock();
            LoadLegacyAttachments(_calcId);
            // The same cached legacy objects are appended on every reload, so their Deleted flags
            // carry over from earlier edits.
            _attachments.AddRange(_legacyData);
        }

        /// <summary>
        /// Fetches from the server only on the first call; later calls keep the existing list
        /// whatever calcId is passed.
        /// </summary>
        private void LoadLegacyAttachments(int calcId)
        {
            if (_legacyData == null)
            {
                var data = Utils.ServerPostCall<List<WorksheetAttachment>>(@"Workbook/GetAttachmentLegacyAttachments", new Dictionary<string, object>
                {
                    { "CalcID", calcId }
                });
                _legacyData = new List<AttachmentData>();

                foreach (WorksheetAttachment item in data)
                {
                    // DefinedName is split at "!" in the same way as the attachment sheet's
                    // formulas, giving sheet name and cell.
                    string[] split = item.DefinedName.Split('!');
                    AttachmentData tempData = new AttachmentData
                    {
                        Filename = item.FileName,
                        Id = (int)item.WorksheetAttachmentID,
                        LegacyData = true,
                        FileData = item.Attachment.SplitFile(),
                        DataLoaded = true,
                        TargetWorksheet = split[0].Replace("=", "").Replace("'", ""),
                        TargetCell = split[1].Replace("$", "")
                    };
                    _legacyData.Add(tempData);
                }
            }
        }

        /// <summary>
        /// Matches on the address without "$" and on the sheet name, and leaves out deleted
        /// records.
        /// </summary>
        public IReadOnlyList<AttachmentData> GetAttachmentsForCell(IRange cell)
        {
            if (cell.CellCount > 1)
            {
                throw new InvalidOperationException("Only single selected cell allowed.");
            }

            return _attachments.Where(x => x.TargetCell == cell.Address.Replace("$", "") && x.TargetWorksheet ==
                                           cell.Worksheet.Name && x.Deleted == false).ToList();
        }

        /// <summary>
        /// Returns live attachments on the same worksheet as the cell but at any other cell; other
        /// worksheets are not included.
        /// </summary>
        public IReadOnlyList<AttachmentData> GetAttachmentsExcludingCell(IRange cell)
        {
            if (cell.CellCount > 1)
            {
                throw new InvalidOperationException("Only single selected cell allowed.");
            }

            return _attachments.Where(x => x.TargetCell != cell.Address.Replace("$", "") && x.TargetWorksheet ==
                                           cell.Worksheet.Name && x.Deleted == false).ToList();
        }

        /// <summary>
        /// Returns a copy of the keys, so the caller can keep it while the dictionary changes.
        /// </summary>
        public static IReadOnlyList<string> QueryRunningAttachmentProcesses()
        {
            return RunningAttachments.Keys.ToList();
        }

        /// <summary>
        /// Failures are ignored file by file, so one locked or missing file does not stop the rest,
        /// and the dictionary entries are kept.
        /// </summary>
        public static void AttemptCleanupAttachmentProcessFiles()
        {
            foreach (string key in RunningAttachments.Keys)
            {
                try
                {
                    File.Delete(key);
                }
                catch (Exception)
                {
                    //gobble
                }
            }
        }

        /// <summary>
        /// Sets the logger once, before the type is first used.
        /// </summary>
        static WorkbookAttachmentUtils()
        {
            WorkbookAttachmentUtilsTracer = LogManagerAdapter.GetLogger(typeof(WorkbookAttachmentUtils));
        }

        private static LoggerAdapter WorkbookAttachmentUtilsTracer;
    }
}
