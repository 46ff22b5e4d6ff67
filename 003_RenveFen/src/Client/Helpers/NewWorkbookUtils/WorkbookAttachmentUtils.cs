/*
 * Keeps the file attachments that sit on single cells of a DevExpress workbook, with a hidden
 * attachments worksheet mirroring each one as a row. In that row, column 0 holds a formula
 * pointing at the target cell, column 1 the id and column 2 the file name. Adding or linking a
 * file writes that row, appends the file name to the cell's comment and sets the cell to "@".
 * ReloadData rebuilds the in-memory list from the sheet, plus legacy attachments fetched once from
 * the server. Deletion only flags entries, so GetAtomicData can still emit delete atoms for them,
 * and FlagSaved marks everything as saved once a save has gone through.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RenveFen.Framework.Model.Entities;
using RenveFen.Client.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WorkbookAttachments;
using XtraMessage = DevExpress.XtraEditors.XtraMessageBox;

namespace RenveFen.Client.Helpers.NewWorkbookUtils
{
    public partial class WorkbookAttachmentUtils
    {
        /// <summary>
        /// Static, so shared by every instance; AttemptCleanupAttachmentProcessFiles treats each
        /// key as a file path to delete.
        /// </summary>
        private static readonly Dictionary<string, Process> RunningAttachments = new Dictionary<string, Process>();
        /// <summary>
        /// Stays null until LoadLegacyAttachments runs, then caches the server result for the life
        /// of this instance.
        /// </summary>
        private List<AttachmentData> _legacyData;

        public static System.Collections.Generic.List<string> QueryRunningAttachmentProcesses()
        {
            return RunningAttachments.Keys.ToList();
        }
        public static void AttemptCleanupAttachmentProcessFiles()
        {
            // A failed delete is swallowed and the key stays in the dictionary, so a later call
            // retries the same path.
            foreach ( var process in RunningAttachments.Keys )
            {
                try
                {
                    File.Delete( process );
                }
                catch
                {
                    //Yuck, but the file might be in use, so we'll try this again later
                }
            }
        }
        /// <summary>
        /// Holds live and soft-deleted entries alike; deleted ones stay so GetAtomicData can report
        /// them.
        /// </summary>
        private readonly List<AttachmentData> _attachments = new List<AttachmentData>();
        private readonly Regex _cellReferenceRegex = new Regex( @"='(?<worksheet>[\w| ]+)'!\$(?<column>[A-Z]+)\$(?<row>\d+)" );
        private readonly IWorkbook _targetWorkBook;
        private readonly int _calcId;
        private readonly int _workbookId;
        private readonly Worksheet _attachmentsSheet;
        public bool _attachmentsLoaded = false;
        private int _tempId = -1000;


        public WorkbookAttachmentUtils( IWorkbook workbook, int calcId, int workbookId )
        {
            _targetWorkBook = workbook;
            _calcId = calcId;
            _workbookId = workbookId;
            _attachmentsSheet = WorkbookUtils.GetAttachmentWorksheet( _targetWorkBook );
        }
        public List<AttachmentData> Attachments
        {
            get
            {
                // Returns a new list on each call, so callers changing it do not touch the
                // internal collection.
                return _attachments.Where( x => !x.Deleted ).ToList();
            }
        }

        public AttachmentData AddFile( String path, CellRange targetCell )
        {
            // Only a range with more than one existing cell is rejected; the single check covers
            // the whole method.
            if ( targetCell.ExistingCells.Count() > 1 )
            {
                throw new InvalidOperationException( "Only single selected cell allowed." );
            }
            AttachmentData attachmentData = null;
            try
            {
                FileInfo fileInfo = new FileInfo( path );
                // The whole file is read into memory and stored in chunks, so DataLoaded can be
                // true straight away.
                String[] data = FileUtils.SplitFile( path.RealAllBytesFileCanBeOpen() );
                String filename = fileInfo.Name;
                attachmentData = new AttachmentData() { Filename = filename, FileData = data };
                attachmentData.Id = Guid.NewGuid().ToString();
                attachmentData.DataLoaded = true;
                // Strips the absolute markers, so "$B$4" is stored as "B4"; DeleteFile later
                // matches siblings on this string.
                attachmentData.TargetCell = WorkbookUtils.RelativeAddressDevX( ( targetCell ) ).Replace( "$", "" );
                attachmentData.TargetWorksheet = targetCell.Worksheet.Name;
            }
            catch ( Exception ex )
            {
                // A read failure leaves attachmentData null, so nothing is added to the list, the
                // sheet or the cell below.
                XtraMessage.Show( "RenveFen cannot access the file to attach it to the workbook.  The error message was: " + Environment.NewLine + ex.Message, "Cannot attach file...", MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
            if ( attachmentData != null )
            {
                _attachments.Add( attachmentData );
                String id = Convert.ToString( attachmentData.Id );
                // Add to the attachments sheet.
                WorkbookUtils.AddAttachmentToAttachmentSheet( _attachmentsSheet, id, WorkbookUtils.AbsoluteAddressWithSheetDevX( ( targetCell ) ), attachmentData.Filename );
                // Add a comment to the cell.
                WorkbookUtils.AddCommentText( attachmentData.Filename, targetCell );
                WorkbookUtils.DoWorkOnPossiblyProtectedSheet( targetCell.Worksheet, () =>
                {
                    // "@" is the visible marker for a cell that has attachments; protection is
                    // lifted around the edit by the helper.
                    targetCell.Value = "@";
                    targetCell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                } );
                _tempId--;
                return attachmentData;
            }
            else
            {
                return null;
            }
        }

        public void FlagSaved()
        {
            foreach ( var x in _attachments )
            {
                x.Saved = true;
            }
        }

        /// <summary>
        /// Reuses the existing attachment's id on the attachments sheet and adds a clone bound to
        /// the new cell; it always returns null rather than the clone.
        /// </summary>
        public AttachmentData LinkFile( AttachmentData attachmentData, CellRange targetCell )
        {
            String workbookAttachmentId = Convert.ToString( attachmentData.Id );
            // Add to the attachments sheet.
            WorkbookUtils.AddAttachmentToAttachmentSheet( _attachmentsSheet, workbookAttachmentId, WorkbookUtils.AbsoluteAddressWithSheetDevX( ( targetCell ) ), attachmentData.Filename );
            // Clone its attachments.
            var newAttachmentData = attachmentData.Clone( targetCell.Worksheet.Name, WorkbookUtils.AbsoluteAddressWithSheetDevX( ( targetCell ) ) );
            _attachments.Add( newAttachmentData );
            // Add a comment to the cell.
            WorkbookUtils.AddCommentText( newAttachmentData.Filename, targetCell );

            // Update the target cell value
            WorkbookUtils.DoWorkOnPossiblyProtectedSheet( targetCell.Worksheet, () =>
            {
                targetCell.Value = "@";
                targetCell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            } );
            return null;
        }
        public void DeleteFile( AttachmentData attachmentData )
        {
            // When the SpreadsheetGear workbook is set, the work is handed to
            // DeleteSpreadsheetGearFile and nothing below runs.
            if ( _spreadsheetGearWorkbook != null ) { DeleteSpreadsheetGearFile( attachmentData ); return; }
            WorkbookUtils.RemoveAttachmentFromAttachmentSheet( _targetWorkBook, attachmentData.Id, attachmentData.TargetWorksheet, WorkbookUtils.RelativeAddressDevX( ( attachmentData.GetTargetCell( _targetWorkBook ) ) ) );
            // Set before the count below, so this attachment no longer counts as a live sibling on
            // its own cell.
            attachmentData.Deleted = true;
            // Get the cell this attachment is linked to and clear the comments.
            WorkbookUtils.RemoveTextFromComment( attachmentData.Filename, attachmentData.GetTargetCell( _targetWorkBook ) );

            // The cell's "@" marker is cleared only when no other live attachment shares the same
            // worksheet name and cell string.
            if ( _attachments.Count( x => x.TargetWorksheet == attachmentData.TargetWorksheet && x.TargetCell == attachmentData.TargetCell && !x.Deleted ) == 0 )
            {
                WorkbookUtils.DoWorkOnPossiblyProtectedSheet( attachmentData.GetTargetWorksheet( _targetWorkBook ), () =>
                {
                    // Clear the value in the cell itself.
                    attachmentData.GetTargetCell( _targetWorkBook ).ClearContents();
                } );
            }
        }
        public void OpenFile( AttachmentData attachmentFileData )
        {
            try
            {
                if ( attachmentFileData != null )
                {
                    // Entries read from the attachments sheet have only an id, so their content is
                    // fetched from the server on first open and cached on the object.
                    if ( attachmentFileData.Id.Length > 0 && !attachmentFileData.DataLoaded )
                    {
                        String[] result = Utils.ServerPostCall<String[]>( "Workbook/GetAttachment_New", new Dictionary<String, Object>{{"WorksheetAttachmentID",  attachmentFileData.Id}} );
                        attachmentFileData.FileData = result;
                        attachmentFileData.DataLoaded = true;
                    }
                    Byte[] tempFileData = FileUtils.JoinFile( attachmentFileData.FileData );
                    String tempFilePath = System.IO.Path.GetTempPath();
                    if ( !System.IO.Directory.Exists( tempFilePath ) )
                    {
                        System.IO.Directory.CreateDirectory( tempFilePath );
                    }
                    // GetFileName drops any folder part of the stored name, so only a bare name is
                    // joined to the temp folder.
                    String tempFile = System.IO.Path.Combine( tempFilePath, System.IO.Path.GetFileName( attachmentFileData.Filename ) );
                    String tempFileFolder = System.IO.Path.GetDirectoryName( System.IO.Path.GetFullPath( tempFile ) );
                    String tempFolderFull = System.IO.Path.GetFullPath( tempFilePath ).TrimEnd( System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar );
                    // Rejects names that still resolve outside the temp folder, such as "..",
                    // which points at the temp folder's parent; the comparison ignores case and
                    // trailing separators.
                    if ( !String.Equals( tempFileFolder?.TrimEnd( System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar ), tempFolderFull, StringComparison.OrdinalIgnoreCase ) )
                    {
                        throw new InvalidOperationException( "The attachment file name is not valid." );
                    }
                    //Now write the file anyway since we are loading new data into the local cache
                    System.IO.File.WriteAllBytes( tempFile, tempFileData );
                    // The file opens in whatever the shell associates with its extension; a
                    // same-named file in temp is overwritten first.
                    Process.Start( tempFile );
                }
                else
                {
                    MessageBox.Show( "Error trying to locate file data.", "Issue:", MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
            catch ( Exception ex )
            {
                // Any failure, including a failed server fetch or the name check above, ends in
                // this warning instead of an exception.
                XtraMessage.Show( "RenveFen cannot open the attachment file. The error message was: " + Environment.NewLine + ex.Message, "Cannot open attached file...", MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }
        public List<WBAttachmentTransport> GetAtomicData()
        {
            var res = new List<WBAttachmentTransport>();
            foreach ( var itm in _attachments )
            {
                // The two checks are independent, so a deleted entry that was never saved yields a
                // delete atom followed by a save atom.
                if ( itm.Deleted )
                {
                    WBAttachmentTransport sndDel = new WBAttachmentTransport();
                    sndDel.CreateDeleteAtom( itm.Id, _workbookId, itm.Filename );
                    res.Add( sndDel );
                }
                if ( !itm.Saved )
                {
                    WBAttachmentTransport sndSave = new WBAttachmentTransport( _workbookId, itm.Id, itm.FileData, itm.Filename );
                    res.Add( sndSave );
                }
            }
            return res;
        }

        public void ReloadData()
        {
            // As in DeleteFile, a set SpreadsheetGear workbook sends the reload down that path
            // instead.
            if ( _spreadsheetGearWorkbook != null ) { ReloadSpreadsheetGearData(); return; }
            _attachments.Clear();
            CellRange rng = _attachmentsSheet.GetUsedRange();
            List<Int32> rowToDelete = new List<int>();
            // Rows are addressed from index 0 up to the used range's row count, so the loop
            // assumes the used range starts at the first row.
            for ( int count = 0; count < rng.RowCount; count++ )
            {
                String tmpRow = "";
                // A numeric id only counts if it parses as a whole Int32; a value such as 12.5
                // fails TryParse, leaves tmpRow empty, and its row is queued for deletion.
                if ( _attachmentsSheet.Cells[count, 1].Value.IsNumeric )
                {
                    Int32 tmpVal;
                    if ( Int32.TryParse( _attachmentsSheet.Cells[count, 1].Value?.ToString(), out tmpVal ) )
                        tmpRow = tmpVal.ToString();
                }
                else if ( _attachmentsSheet.Cells[count, 1].Value.IsText )
                {
                    tmpRow = _attachmentsSheet.Cells[count, 1].Value.TextValue.Trim();
                }
                if ( tmpRow.Length == 0 )
                {
                    rowToDelete.Add( count );
                    continue;
                }
                var newItem = new AttachmentData();
                newItem.Saved = true;
                newItem.Id = tmpRow;
                string tmpFile = _attachmentsSheet[count, 2].Value?.ToString();
                // Rows with no file name get a placeholder name instead of null.
                newItem.Filename = String.IsNullOrEmpty( tmpFile ) ? "no file name.txt" : tmpFile;
                newItem.DataLoaded = false;
                // A formula like ='Sheet 1'!$B$4 splits into "='Sheet 1'" and "$B$4", giving
                // worksheet "Sheet 1" and cell "B4".
                string[] add = _attachmentsSheet.Cells[count, 0].Formula.Split( '!' );
                newItem.TargetWorksheet = add[0].Replace( "=", "" ).Replace( "'", "" );
                newItem.TargetCell = add[1].Replace( "$", "" );
                _attachments.Add( newItem );
            }
            // Deleting from the bottom up keeps the indices of the rows still to be deleted from
            // shifting.
            foreach ( var itm in rowToDelete.OrderByDescending( x => x ) )
            {
                _attachmentsSheet.Rows[itm].Delete();
            }
            LoadLegacyAttachments( _calcId );
            // Because of the cache, each reload re-adds the same legacy objects, so flags set on
            // them earlier carry over.
            _attachments.AddRange( _legacyData );
        }
        /// <summary>
        /// get the attachments for the whole calculator
        /// </summary>
        /// <param name="calcId"></param>
        private void LoadLegacyAttachments( int calcId )
        {
            // The server is called at most once per instance; later calls return at once and keep
            // the cached list.
            if ( _legacyData == null )
            {
                var res = Utils.ServerPostCall<List<WorksheetAttachment>>( "Workbook/GetAttachmentLegacyAttachments", new Dictionary<String, Object>{{"CalcID", calcId }});
                _legacyData = new List<AttachmentData>();
                foreach ( var itm in res )
                {
                    // For example, "_____ATTACH_____Sheet_1.B4" becomes "Sheet_1.B4", then "Sheet
                    // 1.B4", and the part before the dot, "Sheet 1", is the worksheet; TargetCell
                    // keeps the full defined name.
                    string[] add1 = itm.DefinedName.Replace( "_____ATTACH_____", "" ).Replace( "_", " " ).Split( '.' );
                    var newItem = new AttachmentData()
                    {
                        Filename = itm.FileName,
                        Id = itm.WorksheetAttachmentID.ToString(),
                        LegacyData = true,
                        FileData = FileUtils.SplitFile( itm.Attachment ),
                        DataLoaded = true,
                        TargetWorksheet = add1[0].Replace( "=", "" ).Replace( "'", "" ),
                        TargetCell = itm.DefinedName,
                        Saved = true,
                    };
                    _legacyData.Add( newItem );
                }
            }
        }

        public List<AttachmentData> GetAttachmentsForCell( CellRange cell )
        {
            var list = new List<AttachmentData>();
            if ( cell.ExistingCells.Count() > 1 )
            {
                throw new InvalidOperationException( "Only single selected cell allowed." );
            }
            foreach ( var attachmentData in _attachments )
            {
                if ( !attachmentData.Deleted )
                {
                    // Attachments whose target cell cannot be resolved come back null and are
                    // skipped.
                    var attachmentRange = attachmentData.GetTargetCell( _attachmentsSheet.Workbook );
                    if ( attachmentRange != null && attachmentRange.Worksheet.Name == cell.Worksheet.Name && attachmentRange.Contains( cell ) )
                    {
                        list.Add( attachmentData );
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Returns live attachments on the same worksheet whose range does not contain the cell;
        /// attachments on other worksheets are left out of both this result and
        /// GetAttachmentsForCell.
        /// </summary>
        public List<AttachmentData> GetAttachmentsExcludingCell( CellRange cell )
        {
            var list = new List<AttachmentData>();
            if ( cell.ExistingCells.Count() > 1 )
            {
                throw new InvalidOperationException( "Only single selected cell allowed." );
            }
            foreach ( var attachmentData in _attachments )
            {
                if ( !attachmentData.Deleted )
                {
                    var attachmentRange = attachmentData.GetTargetCell( _attachmentsSheet.Workbook );
                    if ( attachmentRange != null && attachmentRange.Worksheet.Name == cell.Worksheet.Name && !attachmentRange.Contains( cell ) )
                    {
                        list.Add( attachmentData );
                    }
                }
            }
            return list;
        }
    }
}
