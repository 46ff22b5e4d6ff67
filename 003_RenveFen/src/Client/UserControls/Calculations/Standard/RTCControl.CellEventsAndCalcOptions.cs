/*
 * Drives the RTC grid's cell events and reports its calculation settings to the base control.
 * Moving to a cell re-derives which row-action buttons are enabled from the row's optional
 * LocalData entries. Clicks either run in-grid add, delete and move buttons or open comment,
 * attachment and review views. Double-clicks open the workbook at a mapped worksheet cell. Edited
 * values are packaged, posted to the server, and followed by reloading the lists and repopulating
 * the grid. Handler errors go to Program.HandleError at medium severity and do not propagate to
 * the grid.
 */
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    using Serilog;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using RenveFen.Client.Forms;
    using RenveFen.Client.Helpers;
    using RenveFen.Client.UserControls.Base;
    using RenveFen.Data;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.Grid;
    using RenveFen.Tracer.Serilog;
    using RenveFen.Utilities;

    public partial class RTCControl : MappableControl
    {
        /// <summary>
        /// Starts from all eight buttons disabled, then enables each one only when the selected
        /// row's LocalData carries a populated object whose matching flag is true. A row with no
        /// such entries leaves every button off. If the row tag is not a Row, or there is no
        /// current cell, the exception is reported through HandleError.
        /// </summary>
        private void dgvRTC_CurrentCellChanged(
            object sender,
            EventArgs e)
        {
            string text() => $"{nameof(sender)} = {sender}, " +
                             $"{nameof(e)} = {e}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                try
                {
                    // While the grid is redrawing, the buttons keep their previous state and
                    // nothing is recomputed.
                    if (!dgvRTC.Redrawing)
                    {
                        // 1. Clearing controls
                        this.btnAddComment.Enabled = false;
                        this.btnAttachFile.Enabled = false;
                        this.btnCalculationDocuments.Enabled = false;
                        this.btnReviewComments.Enabled = false;

                        this.btnAddNew.Enabled = false;
                        this.btnDelete.Enabled = false;
                        this.btnUp.Enabled = false;
                        this.btnDown.Enabled = false;

                        // 2. Find the row Tag
                        Row _SelectedRow = this.dgvRTC.Rows[this.dgvRTC.CurrentCell.RowIndex].Tag as Row;

                        // 2.1. Annotation -> Add Comment
                        Annotation _Annotation = null;
                        // Each LocalData entry is optional, and the "as" cast yields null when the
                        // stored object has another type. In both cases the related buttons stay
                        // disabled.
                        if (_SelectedRow.LocalData.ContainsKey("Annotation"))
                            _Annotation = _SelectedRow.LocalData["Annotation"] as Annotation;

                        // Both the object and its IsPopulated flag must hold. For example, an
                        // Annotation with AddComments true but IsPopulated false still leaves Add
                        // Comment disabled.
                        if (_Annotation != null && _Annotation.IsPopulated)
                        {
                            if (_Annotation.AddComments) this.btnAddComment.Enabled = true;
                            // One AddDocuments flag controls two buttons, so attaching files and
                            // viewing calculation documents are always enabled together.
                            if (_Annotation.AddDocuments)
                            {
                                this.btnAttachFile.Enabled = true;
                                this.btnCalculationDocuments.Enabled = true;
                            }

                            if (_Annotation.AddReviewComments)
                                this.btnReviewComments.Enabled = true;
                        }

                        // 2.2 AddDelete -> Add/Delete
                        AddDelete _AddDelete = null;
                        if (_SelectedRow.LocalData.ContainsKey("AddDelete"))
                            _AddDelete = _SelectedRow.LocalData["AddDelete"] as AddDelete;

                        if (_AddDelete != null && _AddDelete.IsPopulated)
                        {
                            if (_AddDelete.Add) this.btnAddNew.Enabled = true;
                            if (_AddDelete.Delete) this.btnDelete.Enabled = true;
                        }

                        // 2.3 Move -> Up/Down
                        Move _MoveUpDown = null;
                        if (_SelectedRow.LocalData.ContainsKey("Move"))
                            _MoveUpDown = _SelectedRow.LocalData["Move"] as Move;

                        if (_MoveUpDown != null && _MoveUpDown.IsPopulated)
                        {
                            if (_MoveUpDown.Up) this.btnUp.Enabled = true;
                            if (_MoveUpDown.Down) this.btnDown.Enabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// CheckGridButtons gets the clicked row and four callbacks that reuse the toolbar handlers
        /// with a null sender. When it returns true, the click has been handled as an in-grid
        /// button and the cell-type branch below is skipped.
        /// </summary>
        private void dgvRTC_CellClick(
            object sender,
            DataGridViewCellEventArgs e)
        {
            string text() => $"{nameof(sender)} = {sender}, " +
                             $"{nameof(e)} = {e}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                if (CheckGridButtons(this.dgvRTC, e.RowIndex,
                        () => this.btnAddNew_Click(null, EventArgs.Empty),
                        () => this.btnDelete_Click(null, EventArgs.Empty),
                        () => this.btnUp_Click(null, EventArgs.Empty),
                        () => this.btnDown_Click(null, EventArgs.Empty)))
                {
                }
                else
                {
                    // Check if the column is the Notes column.
                    try
                    {
                        // This is a hard cast, so a tag of another type throws and is reported by
                        // the catch below. A null tag makes the click do nothing.
                        CellTag _CellTag = (CellTag)this.dgvRTC.CurrentCell.Tag;

                        if (_CellTag != null)
                        {
                            if (_CellTag.CellType == CellType.Comment)
                            {
                                LaunchCommentDialog();
                            }
                            else if (_CellTag.CellType == CellType.Attachment)
                            {
                                LaunchAttachmentDialog();
                            }
                            else if (_CellTag.CellType == CellType.ReviewComments)
                            {
                                var _Row =
                                    this.dgvRTC.CurrentRow.Tag as Row;

                                // The review comments view opens only for rows that belong to a
                                // calculation group. It gets the "RTC" control type with that
                                // group and the row's calculation item.
                                if (_Row.CalculationGroup.HasValue)
                                {
                                    Program.MainTCForm.ShowReviewComments(
                                        this,
                                        this.CurrentCompanyID,
                                        this.CalculationID,
                                        "RTC",
                                        _Row.CalculationGroup.Value,
                                        _Row.CalculationItem,
                                        null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex, Program.Severity.Medium);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the worksheet mapping behind the current cell and opens the workbook at the first
        /// worksheet cell tied to that mapping. If either lookup comes back unpopulated, nothing
        /// opens.
        /// </summary>
        private void dgvRTC_CellDoubleClick(
            object sender,
            DataGridViewCellEventArgs e)
        {
            string text() => $"{nameof(sender)} = {sender}, " +
                             $"{nameof(e)} = {e}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                try
                {
                    CellTag _CellTag = (CellTag)this.dgvRTC.CurrentCell.Tag;

                    if (_CellTag != null)
                    {
                        WorksheetMapping _WS = default;

                        // Current and prior worksheet cells are looked up under "RTCH", with the
                        // cell type's name as the second key. Every other cell type uses "RTC"
                        // with an empty string.
                        if (_CellTag.CellType == CellType.WorksheetCurrent || _CellTag.CellType == CellType.WorksheetPRIOR)
                        {
                            // A null ItemID falls back to the default of its type, so the lookup
                            // still runs with that value.
                            var _Value = _CellTag.ItemID ?? default;
                            var _Type = _CellTag.CellType;
                            var _TypeString = _Type.ToString();

                            _WS = ThisWorksheetMappings.SelectDetail("RTCH", _TypeString, _Value);
                        }
                        else
                        {
                            var _Value = _CellTag.ItemID ?? default;

                            _WS = ThisWorksheetMappings.SelectDetail("RTC", string.Empty, _Value);
                        }

                        if (_WS.IsPopulated)
                        {
                            // The match is a substring test on the mapping ID's text. For example,
                            // ID 12 also matches a location containing "123", and the first match
                            // in ThisWorksheetCells is used.
                            var _WSC = ThisWorksheetCells.
                                Where(wsc => wsc.SheetLocation.Contains(_WS.ID.ToString())).
                                FirstOrDefault();

                            // The workbook opens with the current lock ID and the matched sheet
                            // location only when the found cell is populated.
                            if (_WSC.IsPopulated)
                            {
                                Program.MainTCForm.ShowWorkbook(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID, _WSC.SheetLocation, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Turns the edited cell into at most one XmlDataGridMultiplePaste record and also stores
        /// it on e.ValueToUpdate, where the grid helper can read it back. Cell types not listed
        /// here produce no record.
        /// </summary>
        private void dgvRTC_CellValueChanged(object sender, RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs e)
        {
            string text() => $"{nameof(sender)} = {sender}, " +
                             $"{nameof(e)} = {e}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                // For a single edit, this list is what gets posted. It holds zero or one entries.
                List<XmlDataGridMultiplePaste> lstXmlDataGridMultiplePaste = new List<XmlDataGridMultiplePaste>();
                CalculationControlNames ControlNames = new CalculationControlNames();
                ControlNames.controlType = "RTC";
                try
                {
                    if (!this.dgvRTC.Redrawing)
                    {
                        var _Cell = this.dgvRTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        var _CellTag = (CellTag)_Cell.Tag;
                        if (_CellTag.CellType == CellType.Numeric)
                        {
                            // Numeric and worksheet cells unbox the value straight to decimal. A
                            // null or non-decimal value throws, and the catch then reloads the
                            // grid from stored data.
                            var value = (decimal)_Cell.Value;

                            e.ValueToUpdate = new XmlDataGridMultiplePaste() { TaxPeriodID = this.CalculationID, CalculationItemID = _CellTag.ItemID.Value, CellValue = value, CellType = CellType.Numeric, ControlType = "RTC" };

                            lstXmlDataGridMultiplePaste.Add(e.ValueToUpdate);
                        }
                        else if (_CellTag.CellType == CellType.WorksheetCurrent)
                        {
                            var value = (decimal)_Cell.Value;

                            e.ValueToUpdate = new XmlDataGridMultiplePaste() { TaxPeriodID = this.CalculationID, CalculationItemID = _CellTag.ItemID.Value, CellValue = value, CellType = CellType.WorksheetCurrent, ControlType = "RTC" };

                            lstXmlDataGridMultiplePaste.Add(e.ValueToUpdate);
                        }
                        else if (_CellTag.CellType == CellType.WorksheetPRIOR)
                        {
                            var value = (decimal)_Cell.Value;

                            e.ValueToUpdate = new XmlDataGridMultiplePaste() { TaxPeriodID = this.CalculationID, CalculationItemID = _CellTag.ItemID.Value, CellValue = value, CellType = CellType.WorksheetPRIOR, ControlType = "RTC" };

                            lstXmlDataGridMultiplePaste.Add(e.ValueToUpdate);
                        }
                        else if (_CellTag.CellType == CellType.MemoNotes)
                        {
                            // Memo text is recorded only when it is non-null and non-empty. An
                            // empty memo leaves the list empty, but the post below still runs with
                            // that empty list.
                            if (_Cell.Value != null && !string.IsNullOrEmpty(_Cell.Value.ToString()))
                            {
                                var _SelectedRow = this.dgvRTC.Rows[e.RowIndex].Tag as Row;

                                // The row's calculation group is sent as GroupCalculationID. A row
                                // without a group sends 0 through GetValueOrDefault.
                                e.ValueToUpdate = new XmlDataGridMultiplePaste() { TaxPeriodID = this.CalculationID, CalculationItemID = _CellTag.ItemID.Value, GroupCalculationID = (long)_SelectedRow.CalculationGroup.GetValueOrDefault(), CellDisplaytext = _Cell.Value.ToString(), CellType = CellType.MemoNotes, ControlType = "RTC" };

                                lstXmlDataGridMultiplePaste.Add(e.ValueToUpdate);
                            }
                        }
                        else if (_CellTag.CellType == CellType.Memo)
                        {
                            if (_Cell.Value != null && !string.IsNullOrEmpty(_Cell.Value.ToString()))
                            {
                                var _SelectedRow = this.dgvRTC.Rows[e.RowIndex].Tag as Row;

                                e.ValueToUpdate = new XmlDataGridMultiplePaste() { TaxPeriodID = this.CalculationID, CalculationItemID = _CellTag.ItemID.Value, GroupCalculationID = (long)_SelectedRow.CalculationGroup.GetValueOrDefault(), CellDisplaytext = _Cell.Value.ToString(), CellType = CellType.Memo, ControlType = "RTC" };

                                lstXmlDataGridMultiplePaste.Add(e.ValueToUpdate);
                            }
                        }
                        // During a multi-cell paste, each cell's record is left on e and nothing
                        // is posted here. For a single edit, the record is posted with the lock
                        // info, the lists and grid are rebuilt, and every open calculation is
                        // refreshed.
                        if (!e.MultiplePasteCells)
                        {
                            RenveFen.Client.Helpers.OneClickDataGridMultiplePasteApi objOneClickDataGridMultiplePasteApi = new RenveFen.Client.Helpers.OneClickDataGridMultiplePasteApi();
                            objOneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(lstXmlDataGridMultiplePaste, this.LockInfo);
                            this.LoadLists();
                            this.PopulateGrid(true);
                            // Refresh all open calculations.
                            Program.DoRefresh(this.Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a failure, the lists and grid are reloaded so the display shows the
                    // stored values again instead of the rejected edit.
                    Program.HandleError(ex, Program.Severity.Medium);
                    LoadLists();
                    PopulateGrid(true);
                }
            }
        }

        /// <summary>
        /// Each selection change on the RTC grid re-runs SetNumOp against dgvRTC.
        /// </summary>
        private void dgvCTC_SelectionChanged(
            object sender,
            EventArgs e)
        {
            string text() => $"{nameof(sender)} = {sender}, " +
                             $"{nameof(e)} = {e}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                SetNumOp(this.dgvRTC);
            }
        }

        /// <summary>
        /// Sends the calculation ID and lock info to the "RTC/TryDeCalc" server call and discards
        /// the returned string. Afterwards it refreshes the dependent calculations. There is no
        /// local try/catch, so a failing call propagates from the click handler.
        /// </summary>
        private void tsbTryDeCalc_Click(
            object sender,
            EventArgs e)
        {
            string text() => $"{nameof(sender)} = {sender}, " +
                             $"{nameof(e)} = {e}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                // Send the data to the server.
                var listOfParameter = new Dictionary<string, object>
                {
                    { "TaxPeriodID", this.CalculationID },
                    { "LockInfo", this.LockInfo }
                };

                Utils.ServerPostCall<string>("RTC/TryDeCalc", listOfParameter);

                // Do refresh on subsequent calculations
                DoRefresh();
            }
        }

        /// <summary>
        /// These three overrides only report state the control already holds. HasTrialBalance reads
        /// TBAvailable from the same options object that GetCalcOptions returns.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions()
        {
            using (var _T = RTCControlTracer.Trace(traceLevel: 1))
            {
                return this.ThisCalcOptions;
            }
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            using (var _T = RTCControlTracer.Trace(traceLevel: 1))
            {
                return this.CurrentCalculationType;
            }
        }

        public override bool HasTrialBalance()
        {
            using (var _T = RTCControlTracer.Trace(traceLevel: 1))
            {
                return this.ThisCalcOptions.TBAvailable;
            }
        }

        /// <summary>
        /// Designer components are released only when disposing is true and the container exists.
        /// Base disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            string text() => $"{nameof(disposing)} = {disposing}";

            using (var _T = RTCControlTracer.Trace(traceLevel: 2, args: text()))
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
