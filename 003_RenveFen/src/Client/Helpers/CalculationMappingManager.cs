using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Utils;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Links the calculation screens with the mapping manager (the MappingSelector shown in the main form's flyout):
    /// it owns the selector, keeps one TaxPeriodMapData per calculation (the "map bank": the workbook's mappable cells
    /// with the calculation items each is linked to), and carries the state of a drag from a mappable cell onto a
    /// calculation grid cell (target control, cell and item).
    /// </summary>
    public static class CalculationMappingManager
    {
        #region Map bank records

        /// <summary>
        /// One mappable workbook cell as the mapping manager lists it, with the calculation items linked to it.
        /// </summary>
        public class MappableRecord
        {
            public MappableRecord(WorksheetCell cell)
            {
                Cell = cell;
                MapSheetRowID = cell.ID;
                SheetLocation = cell.SheetLocation ?? string.Empty;
                Name = cell.LocationName;
                OriginalName = cell.LocationName;
                Value = cell.Value;
                IsInvalid = cell.IsInvalid;
                IsLookup = cell.IsLookup;
                LookupKey = cell.IsLookup && !cell.LookupWasFound ? $"{cell.LookupKey} [NotFound]" : cell.LookupKey;
                Tag = new List<WorksheetCell> { cell };
            }

            public WorksheetCell Cell { get; }

            /// <summary>The cell's row on the workbook's mapping sheet (WorksheetMapping.WorksheetRow).</summary>
            public int MapSheetRowID { get; set; }

            /// <summary>Tells records apart: the cell's place in the workbook.</summary>
            public string Identifier => SheetLocation;

            public string SheetLocation { get; }

            /// <summary>The sheet part of SheetLocation ("Sheet!A1" gives "Sheet").</summary>
            public string SheetName => SheetLocation.Contains("!") ? SheetLocation.Substring(0, SheetLocation.LastIndexOf('!')).Trim('\'') : SheetLocation;

            public string Name { get; set; }

            /// <summary>The name as loaded; a rename is pending while Name differs from it.</summary>
            public string OriginalName { get; set; }

            public double Value { get; set; }

            public bool IsInvalid { get; set; }

            public bool IsLookup { get; set; }

            public string LookupKey { get; set; }

            public bool FlaggedForDeletion { get; set; }

            /// <summary>True for a cell made mappable in the workbook but not saved to the server yet.</summary>
            public bool RequiresSave { get; set; }

            public Image Icon { get; set; }

            public int MappedCount => LinkedEndpoints.Count;

            public BindingList<MappingEndpointRecord> LinkedEndpoints { get; } = new BindingList<MappingEndpointRecord>();

            /// <summary>What a drag of this record carries (a List&lt;WorksheetCell&gt;).</summary>
            public object Tag { get; set; }
        }

        /// <summary>
        /// One link from a mappable cell to a calculation item.
        /// </summary>
        public class MappingEndpointRecord
        {
            public MappingEndpointRecord(WorksheetMapping mapping)
            {
                mapInfo = mapping;
            }

            public WorksheetMapping mapInfo { get; }

            public string CalculationType => mapInfo.CalculationType;

            public long ItemID => mapInfo.ItemID;

            public bool SignChange => mapInfo.SignChange;

            public decimal Percentage => mapInfo.Percentage;

            public string Description => GetCalculationItemDescription(mapInfo.CalculationType, mapInfo.ItemType, mapInfo.ItemID);
        }

        /// <summary>
        /// The mapping data of one calculation: its workbook's mappable cells, their links, the cells marked for
        /// deletion and those not saved yet.
        /// </summary>
        public class TaxPeriodMapData
        {
            public int CurrentCompanyID { get; set; }
            public int CurrentCalculationID { get; set; }
            public int TaxPeriodID { get; set; }
            public int TaxHeaderID { get; set; }
            public int WorkbookCalcID { get; set; }
            public string CurrentCalculationType { get; set; }
            public string WindowCaption { get; set; }
            public object CalcOptions { get; set; }
            public List<WorksheetMapping> CurrentMappings { get; set; } = new List<WorksheetMapping>();
            public BindingList<MappableRecord> Records { get; private set; } = new BindingList<MappableRecord>();
            public List<MappableRecord> UnsavedRecords { get; } = new List<MappableRecord>();
            public List<MappableRecord> MarkedForDelete { get; } = new List<MappableRecord>();
            public WorkbookControl LinkedWorkbookControl { get; set; }

            /// <summary>Mappings can be changed only while the calculation's options say it is editable.</summary>
            public bool IsCalculationEditable()
            {
                return (CalcOptions as BaseCalcOptions)?.Editable == true;
            }

            /// <summary>A cell name must not be used by another record of this workbook (ignoring case).</summary>
            public bool IsNameUnique(MappableRecord record)
            {
                return !Records.Concat(UnsavedRecords).Any(r => !ReferenceEquals(r, record) && string.Equals(r.Name, record.Name, StringComparison.OrdinalIgnoreCase));
            }

            public MappableRecord GetRecordByMapCellID(int mapCellID)
            {
                return Records.FirstOrDefault(r => r.MapSheetRowID == mapCellID)
                       ?? UnsavedRecords.FirstOrDefault(r => r.MapSheetRowID == mapCellID)
                       ?? MarkedForDelete.FirstOrDefault(r => r.MapSheetRowID == mapCellID);
            }

            public void MarkForDelete(int mapCellID)
            {
                var record = GetRecordByMapCellID(mapCellID);
                if (record == null)
                    return;
                record.FlaggedForDeletion = true;
                if (!MarkedForDelete.Contains(record))
                    MarkedForDelete.Add(record);
            }

            public void ClearDeleteFlag(int mapCellID)
            {
                foreach (var record in MarkedForDelete.Where(r => r.MapSheetRowID == mapCellID).ToList())
                {
                    record.FlaggedForDeletion = false;
                    MarkedForDelete.Remove(record);
                }
            }

            /// <summary>
            /// Reloads the workbook's mappable cells from the server and links each to the calculation items of
            /// CurrentMappings that point at its row. Delete marks survive the reload.
            /// </summary>
            public void RefreshData()
            {
                var xml = Utils.ServerPostCall<string>("Workbook/GetWorkbookMappableCellListXML", new Dictionary<string, object>
                {
                    { "CalculationType", CurrentCalculationType },
                    { "CalculationID", CurrentCalculationID }
                });
                var cells = string.IsNullOrEmpty(xml)
                    ? new List<WorksheetCell>()
                    : XmlHelpers.ParseAndCreateListFromXML<WorksheetCell>(new XPathDocument(new StringReader(xml)).CreateNavigator(), "wcl");

                var marked = new HashSet<int>(MarkedForDelete.Select(r => r.MapSheetRowID));
                var records = new BindingList<MappableRecord>();
                foreach (var cell in cells)
                {
                    var record = new MappableRecord(cell);
                    foreach (var mapping in (CurrentMappings ?? new List<WorksheetMapping>()).Where(m => m.WorksheetRow == cell.ID))
                        record.LinkedEndpoints.Add(new MappingEndpointRecord(mapping));
                    record.FlaggedForDeletion = marked.Contains(cell.ID);
                    record.Icon = record.IsLookup ? MappableLookupImage : MappableCellImage;
                    records.Add(record);
                }
                MarkedForDelete.Clear();
                MarkedForDelete.AddRange(records.Where(r => r.FlaggedForDeletion));
                Records = records;
            }
        }

        #endregion

        #region State

        private static readonly Dictionary<int, TaxPeriodMapData> MapBank = new Dictionary<int, TaxPeriodMapData>();
        private static readonly Dictionary<int, WorkbookControl> PendingWorkbookReferences = new Dictionary<int, WorkbookControl>();
        private static MappingSelector _mapSelector;
        private static RefreshControl _viewingControl;

        /// <summary>The calculation the mapping manager currently shows.</summary>
        public static int CurrentCalculationID { get; set; }

        /// <summary>During a drag: the calculation screen under the mouse.</summary>
        public static RefreshControl MappingToControl { get; set; }

        /// <summary>During a drag: the calculation grid cell under the mouse (its Tag is a CellTag).</summary>
        public static DataGridViewCell DropTargetCell { get; set; }

        /// <summary>During a drag: the calculation item of DropTargetCell.</summary>
        public static long DragDropItemID { get; set; }

        /// <summary>The icon of a mappable cell in the mapping manager (set from the manager's image list).</summary>
        public static Image MappableCellImage { get; set; }

        /// <summary>The icon of a mappable lookup cell in the mapping manager.</summary>
        public static Image MappableLookupImage { get; set; }

        public static Cursor DragMapCursorOK { get; set; }

        public static Cursor DragMapCursorBAD { get; set; }

        #endregion

        #region Mapping manager window

        /// <summary>Creates the mapping manager inside the main form's flyout panel (once).</summary>
        public static void CreateMappingFlyoutWindow()
        {
            if (_mapSelector != null && !_mapSelector.IsDisposed)
                return;
            _mapSelector = new MappingSelector { Dock = DockStyle.Fill };
            var panel = Program.MainTCForm.GetFlyoutPanel(string.Empty);
            panel.Controls.Add(_mapSelector);
            MapManagerFlyoutController.LinkManagerWindow(_mapSelector);
        }

        public static void DestroyMappingWindowAndFlyout()
        {
            HideMappingFlyout();
            if (_mapSelector != null)
            {
                _mapSelector.Parent?.Controls.Remove(_mapSelector);
                _mapSelector.Dispose();
                _mapSelector = null;
            }
            MapManagerFlyoutController.LinkManagerWindow(null);
            MapBank.Clear();
            PendingWorkbookReferences.Clear();
            _viewingControl = null;
        }

        public static MappingSelector GetMapSelectorWindow()
        {
            return _mapSelector != null && !_mapSelector.IsDisposed ? _mapSelector : null;
        }

        private static FlyoutPanel Flyout => Program.MainTCForm?.GetFlyoutPanel(string.Empty)?.Parent as FlyoutPanel;

        public static void HideMappingFlyout()
        {
            Flyout?.HidePopup();
        }

        public static bool isFlyoutOpen()
        {
            return Flyout?.IsPopupOpen == true;
        }

        /// <summary>Whether the mapping manager's "draw connectors" option is on.</summary>
        public static bool drawConnectors()
        {
            return GetMapSelectorWindow()?.drawConnectorsOption() == true;
        }

        public static void SetMappingManagerCaption(string caption, string name)
        {
            GetMapSelectorWindow()?.SetHeaderText($"{caption} {name}");
        }

        /// <summary>Shows in the mapping manager whether the linked workbook has unsaved changes.</summary>
        public static void SetMapSelectorStatusMessage(bool workbookHasUnsavedChanges)
        {
            GetMapSelectorWindow()?.SetStatusMessage(workbookHasUnsavedChanges ? "The workbook has unsaved changes." : "Workbook is up to date.", workbookHasUnsavedChanges);
        }

        /// <summary>The calculation screen whose mappings the mapping manager shows.</summary>
        public static void SetViewingControl(RefreshControl control)
        {
            _viewingControl = control;
        }

        /// <summary>Repaints the mapping manager and the calculation screen it shows.</summary>
        public static void InvalidateCurrentUI()
        {
            GetMapSelectorWindow()?.InvokeInvalidated();
            if (_viewingControl != null && !_viewingControl.IsDisposed)
                _viewingControl.Invalidate(true);
        }

        #endregion

        #region Map bank

        /// <summary>The map data of a calculation, created on first use and brought up to date with the arguments.</summary>
        public static TaxPeriodMapData GetTaxPeriodMapData(int companyID, int calculationID, int taxPeriodID, int taxHeaderID, int workbookCalcID,
            string currentCalculationType, List<WorksheetMapping> currentMappings, string windowCaption, object calcOptions)
        {
            if (!MapBank.TryGetValue(calculationID, out var block))
            {
                block = new TaxPeriodMapData();
                MapBank[calculationID] = block;
            }
            block.CurrentCompanyID = companyID;
            block.CurrentCalculationID = calculationID;
            block.TaxPeriodID = taxPeriodID;
            block.TaxHeaderID = taxHeaderID;
            block.WorkbookCalcID = workbookCalcID;
            block.CurrentCalculationType = currentCalculationType;
            block.CurrentMappings = currentMappings ?? new List<WorksheetMapping>();
            block.WindowCaption = windowCaption;
            block.CalcOptions = calcOptions;
            if (PendingWorkbookReferences.TryGetValue(calculationID, out var workbook))
                block.LinkedWorkbookControl = workbook;
            if (block.LinkedWorkbookControl == null || block.LinkedWorkbookControl.IsDisposed)
                block.LinkedWorkbookControl = TryGetWorkbookReferenceFromWorkbookManager(workbookCalcID, currentCalculationType);
            block.RefreshData();
            return block;
        }

        /// <summary>
        /// A calculation's mappings changed: its map data is rebuilt and, when the mapping manager shows it, the
        /// manager is re-bound (keeping the row mapSheetRowID in view when one is given).
        /// </summary>
        public static void RefreshMapBankMappings(int calculationID, List<WorksheetMapping> mappings, int mapSheetRowID = -1)
        {
            if (!MapBank.TryGetValue(calculationID, out var block))
                return;
            block.CurrentMappings = mappings ?? new List<WorksheetMapping>();
            block.RefreshData();
            var selector = GetMapSelectorWindow();
            if (selector != null && CurrentCalculationID == calculationID)
            {
                if (mapSheetRowID >= 0)
                    selector.RefreshDataPersistBySheetRowID(mapSheetRowID);
                else
                    selector.ReBindData();
            }
        }

        /// <summary>The workbook's mappable cells changed: the calculation's map data is reloaded.</summary>
        public static void ReloadMapBankForWorkbook(int calculationID)
        {
            if (!MapBank.TryGetValue(calculationID, out var block))
                return;
            block.RefreshData();
            if (CurrentCalculationID == calculationID)
                GetMapSelectorWindow()?.ReBindData();
        }

        /// <summary>A mappable cell was removed in the workbook of a tax period: its records are marked for deletion.</summary>
        public static void MarkMapCellForDelete(int taxPeriodID, int mapSheetRowID)
        {
            foreach (var block in MapBank.Values.Where(b => b.TaxPeriodID == taxPeriodID))
                block.MarkForDelete(mapSheetRowID);
            InvalidateCurrentUI();
        }

        /// <summary>Remembers the open workbook of a calculation for its map data.</summary>
        public static void SetWorkbookReference(int calculationID, string calculationType, WorkbookControl workbook)
        {
            PendingWorkbookReferences[calculationID] = workbook;
            if (MapBank.TryGetValue(calculationID, out var block))
                block.LinkedWorkbookControl = workbook;
        }

        /// <summary>The open workbook screen of a calculation, or null when it is not open.</summary>
        public static WorkbookControl TryGetWorkbookReferenceFromWorkbookManager(int workbookCalcID, string calculationType)
        {
            var workbook = WorkbookManager.GetWorkbookControl(workbookCalcID);
            return workbook != null && !workbook.IsDisposed ? workbook : null;
        }

        /// <summary>Opens (or brings forward) the tax period's workbook with the cell at sheetLocation selected.</summary>
        public static void OpenWorkbookAndFocusCell(int companyID, int taxPeriodID, Guid lockID, string sheetLocation)
        {
            Program.MainTCForm.ShowWorkbook(companyID, taxPeriodID, lockID, sheetLocation);
        }

        #endregion

        #region Calculation screens

        /// <summary>Only calculation screens that keep worksheet mappings take part in mapping.</summary>
        public static bool IsControlMappableControl(Control control)
        {
            return control is MappableControl;
        }

        public static string GetMappableControlCalculationType(RefreshControl control)
        {
            return control?.CalculationType;
        }

        /// <summary>The ItemType a calculation type's items are mapped under (the calculation type itself).</summary>
        public static string GetItemTag(string calculationType)
        {
            return calculationType;
        }

        /// <summary>
        /// The text of a calculation item as its screen shows it (the first non-empty cell of the row holding the item),
        /// or "ItemType item ID" when no open screen shows it.
        /// </summary>
        public static string GetCalculationItemDescription(string calculationType, string itemType, long itemID)
        {
            var control = _viewingControl != null && !_viewingControl.IsDisposed && _viewingControl.CalculationType == calculationType ? _viewingControl : MappingToControl;
            var grid = control?.ParentGrid;
            if (grid != null)
            {
                foreach (DataGridViewRow row in grid.Rows)
                {
                    if (!row.Cells.Cast<DataGridViewCell>().Any(c => c.Tag is CellTag tag && tag.ItemID == itemID))
                        continue;
                    var text = row.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue?.ToString()).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                    if (text != null)
                        return text;
                }
            }
            return $"{itemType} item {itemID}";
        }

        /// <summary>
        /// A calculation cell was clicked: when the mapping manager shows that calculation and the cell's item is
        /// mapped, the manager selects the mapped cell.
        /// </summary>
        public static void CalculationCellWasClicked(DataGridViewCell cell)
        {
            var selector = GetMapSelectorWindow();
            if (selector == null || !isFlyoutOpen() || !(cell?.Tag is CellTag tag) || !tag.ItemID.HasValue)
                return;
            if (!MapBank.TryGetValue(CurrentCalculationID, out var block))
                return;
            var mapping = block.CurrentMappings.FirstOrDefault(m => m.ItemID == tag.ItemID.Value);
            if (mapping != null)
                selector.SetSelectedRowFromCalc(CurrentCalculationID, mapping.WorksheetRow, tag.ItemID.Value);
        }

        #endregion

        #region Mapping checks and navigation

        /// <summary>
        /// Counts the calculation's mappings whose workbook cell no longer exists among its mappable cells and shows the
        /// count as a warning in the mapping manager (no warning when there are none).
        /// </summary>
        public static void CheckBrokenLinks(TaxPeriodMapData block, LockInfo lockInfo)
        {
            if (block == null)
                return;
            var cellIDs = new HashSet<int>(block.Records.Concat(block.UnsavedRecords).Select(r => r.MapSheetRowID));
            var broken = (block.CurrentMappings ?? new List<WorksheetMapping>()).Count(m => !cellIDs.Contains(m.WorksheetRow));
            var selector = GetMapSelectorWindow();
            if (selector != null && broken > 0)
                selector.SetStatusMessage($"{broken} mapping(s) point at workbook cells that no longer exist.", true);
        }

        /// <summary>
        /// Opens (or brings forward) the calculation screen of a mapped item, decoded from its ItemType into screen and
        /// qualifier, and selects the item's row; unknown screens open nothing (as the workbook's own Go To Mapping).
        /// </summary>
        public static void NavigateToCalculationCell(Tuple<string, string> decodedItemTag, long itemId, TaxPeriodMapData block, LockInfo lockInfo)
        {
            if (decodedItemTag == null || block == null || lockInfo == null)
                return;
            var form = Program.MainTCForm;
            var companyID = block.CurrentCompanyID;
            var calculationID = block.CurrentCalculationID;
            var tag = decodedItemTag.Item2;
            switch (decodedItemTag.Item1)
            {
                case "DTC":
                    form.ShowDTC(companyID, calculationID, block.LinkedWorkbookControl?.ThisCalculation?.OpeningBalancesEntered ?? false, lockInfo.LockID, itemId, tag);
                    break;
                case "RTC":
                case "RTCH":
                    form.ShowRTC(companyID, calculationID, lockInfo.LockID, itemId, tag);
                    break;
                case "CTC":
                    form.ShowCTC(companyID, block.TaxHeaderID, itemId);
                    break;
                case "CTL":
                    form.ShowCTL(companyID, calculationID, lockInfo.LockID, itemId);
                    break;
                case "RTL":
                    form.ShowRTL(companyID, calculationID, lockInfo.LockID, itemId);
                    break;
                case "CBC":
                    form.ShowCBC(companyID, calculationID, lockInfo.LockID, itemId, tag);
                    break;
                case "GLR":
                    form.ShowGLR(companyID, calculationID, lockInfo.LockID, itemId, tag);
                    break;
                case "DISBS":
                    form.ShowDISBS(companyID, calculationID, lockInfo.LockID, itemId);
                    break;
            }
        }

        #endregion

        #region Drag and drop

        /// <summary>
        /// DragOver of a calculation grid while a mappable cell is dragged from the mapping manager: a cell holding a
        /// calculation item accepts the drop (Copy) and becomes the drop target; anything else refuses it.
        /// </summary>
        public static void HandleMappingDragAndDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (!(sender is DataGridView grid))
                return;
            var point = grid.PointToClient(new Point(e.X, e.Y));
            var hit = grid.HitTest(point.X, point.Y);
            if (hit.RowIndex >= 0 && hit.ColumnIndex >= 0)
            {
                var cell = grid.Rows[hit.RowIndex].Cells[hit.ColumnIndex];
                if (cell.Tag is CellTag tag && tag.ItemID.HasValue)
                {
                    Control parent = grid.Parent;
                    while (parent != null && !IsControlMappableControl(parent))
                        parent = parent.Parent;
                    if (parent is RefreshControl target)
                    {
                        MappingToControl = target;
                        DropTargetCell = cell;
                        DragDropItemID = tag.ItemID.Value;
                        e.Effect = DragDropEffects.Copy & e.AllowedEffect;
                    }
                }
            }
            var cursor = e.Effect == DragDropEffects.None ? DragMapCursorBAD : DragMapCursorOK;
            if (cursor != null)
                Cursor.Current = cursor;
        }

        /// <summary>A cursor from an icon handle with the given hot spot.</summary>
        public static Cursor CreateDragCursor(IntPtr iconHandle, int xHotSpot, int yHotSpot)
        {
            try
            {
                if (GetIconInfo(iconHandle, out var info))
                {
                    info.fIcon = false;
                    info.xHotspot = xHotSpot;
                    info.yHotspot = yHotSpot;
                    return new Cursor(CreateIconIndirect(ref info));
                }
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
            return new Cursor(iconHandle);
        }

        /// <summary>
        /// Ends a drag: the drag cursors are released. The drop target, control and item stay set for the caller
        /// that reads them after the drop.
        /// </summary>
        public static void CleanupDragObjects()
        {
            if (DragMapCursorOK != null && DragMapCursorOK != Cursors.Default && DragMapCursorOK != Cursors.No)
                DragMapCursorOK.Dispose();
            DragMapCursorOK = null;
            DragMapCursorBAD = null;
            Cursor.Current = Cursors.Default;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct IconInfo
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetIconInfo(IntPtr hIcon, out IconInfo pIconInfo);

        [DllImport("user32.dll")]
        private static extern IntPtr CreateIconIndirect(ref IconInfo icon);

        #endregion
    }
}
