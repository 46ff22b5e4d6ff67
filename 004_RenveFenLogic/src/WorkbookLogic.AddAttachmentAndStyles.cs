/*
 * Adds a file attachment to a cell of a calculation's rendered workbook, and copies globally
 * defined styles into a workbook. AddAttachment first takes the lock. It then loads the cached
 * rendered workbook and makes a hidden defined name for the cell if none is usable, writing the
 * changed workbook back. Last, it adds a numbered attachment row and saves it. A once-off lock is
 * released in a finally block. Both methods record trace enter and leave entries with start and
 * end ticks, logging any exception and rethrowing it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using DevExpress.Spreadsheet;
using RenveFen.Utilities;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using JetBrains.Annotations;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog;
using System.Diagnostics.CodeAnalysis;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// One logger is shared by both methods for their trace entries.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(WorkbookLogic));

        /// <summary>
        /// The signature text is written by hand and names the enter and leave entries, so a change
        /// to the parameter list needs a matching edit here.
        /// </summary>
        private const string AddAttachmentSignature = "AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)";

        private const string AddRenveFenStylesToWorkbookSignature = "AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)";

        #region Attachment

        /// <summary>
        /// Returns the ID of the new attachment row. The document parts are joined into one file
        /// first. The first attachment on a defined name gets sequence 1, and later ones get the
        /// highest existing sequence plus one.
        /// </summary>
        public static async Task<long> AddAttachment([NotNull] IRenveFenDbContext db, [NotNull] string calculationType, int calculationID, [NotNull] string address, [NotNull] string fileName, string cellName, string[] document, LockInfo lockInfo)
        {
            // Trace level 1 here, against level 2 for the styles method.
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // The start ticks go to TraceLeave together with the end ticks taken there.
            var startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter(AddAttachmentSignature, traceConfig,
                new[] { "db", "calculationType", "calculationID", "address", "fileName", "cellName", "document", "lockInfo" },
                new object[] { db, calculationType, calculationID, address, fileName, cellName, document, lockInfo });

            long worksheetAttachmentID;
            try
            {
                // The lock is checked before the inner try. If it fails, the exception goes
                // straight to the outer catch, and the finally block that removes once-off locks
                // does not run.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // The rendered workbook is fetched for the user ID held in the lock info.
                    var renderedWorkbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);

                    // The existing attachment rows are read before any change, but they are used
                    // only when an existing defined name is reused.
                    var worksheetAttachments = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, calculationType, calculationID);

                    // This query is deferred. It is evaluated by Contains below, before the new
                    // name is added.
                    var renderedDefinedNames = renderedWorkbookContainer.RenderedWorkbook.DefinedNames.Select(n => n.Name);

                    var file = FileUtils.JoinFile(document);

                    // Sequence 1 stays for a newly created name, or for a name with no attachment
                    // rows yet.
                    int sequence = 1;

                    // A cellName that is empty, or that is not a defined name in the rendered
                    // workbook, is replaced by a generated name. A caller-supplied name that is
                    // missing from the workbook is therefore discarded.
                    if (string.IsNullOrEmpty(cellName) || !renderedDefinedNames.Contains(cellName))
                    {
                        // The address passed through CleanDefinedName becomes the suffix of the
                        // generated name, after the fixed prefix.
                        var definedNameSuffix = WorkbookUtils.CleanDefinedName(address);
                        cellName = string.Concat("_____ATTACH_____", definedNameSuffix);

                        //Create defined name for attachment address
                        renderedWorkbookContainer.RenderedWorkbook.DefinedNames.Add(cellName, string.Concat("=", address)).Hidden = true;

                        //Add note to the workbook
                        Worksheet worksheet = WorkbookUtils.GetCell(renderedWorkbookContainer.RenderedWorkbook, address).Worksheet;

                        // After this, the workbook now holding the hidden name is written back
                        // through UpdateWorkbook before the attachment row is added.
                        WorkbookHelper.AddAttachmentCell(address, fileName, renderedWorkbookContainer.RenderedWorkbook);

                        //Update the workbook in database
                        await UpdateWorkbook(db, calculationType, calculationID, renderedWorkbookContainer, false, lockInfo);
                    }
                    else
                    {
                        // These are the rows already stored under the reused defined name.
                        var attachments = worksheetAttachments.Where(a => a.DefinedName == cellName);
                        if (attachments.Any())
                        {
                            // For example, existing sequences 1 and 3 give 4, so any gaps are not
                            // refilled.
                            sequence = attachments.Max(a => a.Sequence) + 1;
                        }
                    }

                    // The row is only added here, and SaveChangesAsync below is what gives it an
                    // ID.
                    var result = AddWorksheetAttachmentPassthrough(db, calculationType, calculationID, cellName, fileName, sequence, file, lockInfo);
                    // Saved so the new row has the ID returned below.
                    await db.SaveChangesAsync();

                    // The ID is read only after the save, since it is not assigned before then.
                    worksheetAttachmentID = result.WorksheetAttachmentID;
                }
                finally
                {
                    // A once-off lock is removed whether the work succeeded or threw. A persistent
                    // lock is left in place.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under the "$exception" name and rethrown with throw, so
                // its stack trace is kept.
                Logger.TraceLeave(AddAttachmentSignature, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            // The null name slot marks the entry as the return value.
            Logger.TraceLeave(AddAttachmentSignature, traceConfig, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { worksheetAttachmentID });
            return worksheetAttachmentID;
        }

        #endregion Attachment

        #region Styles

        /// <summary>
        /// Adds each global style whose name is not already in the workbook. Styles that already
        /// exist keep their settings.
        /// </summary>
        private static async Task AddRenveFenStylesToWorkbook(IRenveFenDbContext db, IWorkbook workbook)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var startTicks = Stopwatch.GetTimestamp();
            Logger.TraceEnter(AddRenveFenStylesToWorkbookSignature, traceConfig,
                new[] { "db", "workbook" },
                new object[] { db, workbook });
            try
            {
                // The global style list comes from the database on every call.
                var globalStyleList = await GlobalLogic.GetGlobalStyleList(db);

                //Get the list of the currently defined styles
                var styles = workbook.Styles.Select(s => s.Name).ToList();
                // The name list is built once before the loop and is not updated inside it.
                foreach (var globalStyle in globalStyleList)
                {
                    if (styles.Contains(globalStyle.Name))
                    {
                        continue;
                    }
                    var style = workbook.Styles.Add(globalStyle.Name);
                    style.Font.Name = globalStyle.FontName;
                    style.Font.Size = globalStyle.FontSize;

                    // A null font style clears all four flags, rather than leaving the new style's
                    // defaults as they are.
                    if (globalStyle.FontStyle == null)
                    {
                        style.Font.Bold = false;
                        style.Font.Italic = false;
                        style.Font.UnderlineType = DevExpress.Spreadsheet.UnderlineType.None;
                        style.Font.Strikethrough = false;
                    }
                    else
                    {
                        var fontStyle = globalStyle.FontStyle.Value;
                        // Each flag is tested on its own. For example, Bold|Underline gives bold
                        // and a single underline, with italic and strikethrough off.
                        style.Font.Bold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
                        style.Font.Italic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;
                        style.Font.UnderlineType = (fontStyle & FontStyle.Underline) == FontStyle.Underline ? DevExpress.Spreadsheet.UnderlineType.Single : DevExpress.Spreadsheet.UnderlineType.None;
                        style.Font.Strikethrough = (fontStyle & FontStyle.Strikeout) == FontStyle.Strikeout;
                    }
                    if (globalStyle.FontColour != null)
                    {
                        // The colour is rebuilt from its ARGB integer, so alpha is carried over
                        // too.
                        style.Font.Color = Color.FromArgb(globalStyle.FontColour.Value.ToArgb());
                    }
                    if (globalStyle.BackgroundColour != null)
                    {
                        style.Fill.BackgroundColor = Color.FromArgb(globalStyle.BackgroundColour.Value.ToArgb());
                    }
                    if (!string.IsNullOrEmpty(globalStyle.Format))
                    {
                        // For example, the format "#,0.00" becomes "#,###0.00". Every occurrence
                        // of "#,0" is replaced.
                        style.NumberFormat = globalStyle.Format.Replace("#,0", "#,###0");
                    }
                    // The nine top, middle and bottom alignments map to vertical and horizontal
                    // pairs. Any other value leaves the style's alignment unchanged.
                    if (globalStyle.Alignment != null)
                    {
                        switch (globalStyle.Alignment.Value)
                        {
                            case DataGridViewContentAlignment.TopLeft:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                                break;

                            case DataGridViewContentAlignment.TopCenter:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                                break;

                            case DataGridViewContentAlignment.TopRight:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                                break;

                            case DataGridViewContentAlignment.MiddleLeft:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                                break;

                            case DataGridViewContentAlignment.MiddleCenter:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                                break;

                            case DataGridViewContentAlignment.MiddleRight:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                                break;

                            case DataGridViewContentAlignment.BottomLeft:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Bottom;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                                break;

                            case DataGridViewContentAlignment.BottomCenter:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Bottom;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                                break;

                            case DataGridViewContentAlignment.BottomRight:
                                style.Alignment.Vertical = SpreadsheetVerticalAlignment.Bottom;
                                style.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The same exception logging and rethrow as AddAttachment.
                Logger.TraceLeave(AddRenveFenStylesToWorkbookSignature, traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            // Null name and value arrays are passed, since the method returns no value.
            Logger.TraceLeave(AddRenveFenStylesToWorkbookSignature, traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        #endregion Styles
    }
}
