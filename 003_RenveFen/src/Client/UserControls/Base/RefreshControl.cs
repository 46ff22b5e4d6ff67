/*
 * A base user control for document windows that reload themselves when the application broadcasts
 * a refresh message. OnLoad subscribes to the static Program.RefreshWindow event. RefreshForm
 * reads each message's keys to decide whether to save and call DoRefresh, and OnClose releases
 * that subscription. ParseReceivedXML keeps the raw XML, builds LocalData from the /u/d node
 * through ProcessUpdateLocalData, then hands the whole document to ParseXML. A bound DataGridView
 * gets its scroll position recorded on each scroll and restored by DoRefresh. Subclasses fill in
 * the virtual hooks for saving, parsing, matching and calculation options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Base {
    public class RefreshControl : XtraUserControl, ICustomQuery, IDocumentControl {
        /// <summary>
        /// Traces entry to the calling member at the given level (with one argument value when given), when tracing at that
        /// level is switched on for the control's type.
        /// </summary>
        protected void TraceTL(RenveFen.Tracer.Serilog.Adapters.TraceLevel level, object argument = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
        {
            var logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(GetType());
            var traceParms = new[] { Tuple.Create("traceLevel", ((int)level).ToString(System.Globalization.CultureInfo.InvariantCulture)) };
            var names = argument == null ? null : new[] { "value" };
            var values = argument == null ? null : new[] { argument };
            // The level goes in as its integer value, formatted as an invariant-culture string.
            // ShouldTrace decides from that and the member name, so the argument is only forwarded
            // when the call is actually traced.
            if (logger.ShouldTrace(memberName, traceParms, names, values))
                logger.TraceEnter(memberName, traceParms, names, values);
        }

        /// <summary>
        /// Created in OnLoad and disposed in OnClose. OnClose calls Dispose on it directly, so it
        /// expects OnLoad to have run first; otherwise the error goes to Program.HandleError.
        /// </summary>
        private IDisposable _refreshObserver;
        /// <summary>
        /// Null until BindToDataGridView runs. DoRefresh and EnsureSelectedTemplateCellIsVisible do
        /// nothing to the grid while it is null.
        /// </summary>
        public DataGridView ParentGrid;
        private ToolTipController _toolTipController;
        private System.ComponentModel.IContainer components;
        protected CalcType ThisCalculationType { get; set; }
        /// <summary>
        /// Set to the received string before parsing, so it holds the text even when parsing then
        /// throws.
        /// </summary>
        protected string XML { get; private set; }
        /// <summary>
        /// Only replaced when the received document has a /u/d node; otherwise the previous value
        /// stays.
        /// </summary>
        protected string LocalDataXML { get; private set; }
        /// <summary>
        /// Null until a document with /u/d is parsed. GetLocalDataDictionary hands out this same
        /// instance rather than a copy.
        /// </summary>
        protected Dictionary<string, object> LocalData { get; private set; }
        protected bool CloseControl { get; set; }
        public int CompanyID { get; set; }
        public string CalculationType { get; set; }
        public int CalculationID { get; set; }
        /// <summary>
        /// A new value for each instance; the main form uses it to close exactly this window.
        /// </summary>
        public Guid ScreenId { get; private set; }
        /// <summary>
        /// Empty until ProcessUpdateLocalData copies the formats from the parsed CalcType.
        /// </summary>
        protected string NumberFormat = string.Empty;
        protected string PercentageFormat = string.Empty;
        protected string ExchangeRateFormat = string.Empty;
        /// <summary>
        /// CancelClose prompts to save only while this is true; answering No clears it.
        /// </summary>
        protected bool Changes;
        /// <summary>
        /// RefreshForm clears LockID to Guid.Empty when a message carries InvalidateLock;
        /// GetLockInfo returns this same object.
        /// </summary>
        protected LockInfo LockInfo;

        public RefreshControl() {
            InitializeComponent();
            ScreenId = Guid.NewGuid();
            LockInfo = Utils.CreateLockInfo();
        }

        #region Grid Methods

        /// <summary>
        /// Attaches a tooltip controller and the scroll handler, and turns off the grid's own cell
        /// tooltips. It then checks the parent, grandparent and great-grandparent in turn, stopping
        /// at the first mappable one, to decide whether to enable drag-over mapping.
        /// </summary>
        public void BindToDataGridView(DataGridView toGrid) {
            try {
                _toolTipController = new ToolTipController();
                ParentGrid = toGrid;
                _toolTipController.AddClientControl(ParentGrid);
                ParentGrid.Scroll += ParentGrid_Scroll;
                ParentGrid.ShowCellToolTips = false;

                bool isMappableGrid = false;

                try {
                    isMappableGrid = CalculationMappingManager.IsControlMappableControl(toGrid.Parent);

                    if (!isMappableGrid)
                        isMappableGrid = CalculationMappingManager.IsControlMappableControl(toGrid.Parent.Parent);

                    if (!isMappableGrid) {
                        if (toGrid.Parent?.Parent?.Parent != null) {
                            isMappableGrid = CalculationMappingManager.IsControlMappableControl(toGrid.Parent.Parent.Parent);
                        }
                    }
                } catch {
                } finally {
                    if (isMappableGrid) {
                        ParentGrid.AllowDrop = true;
                        ParentGrid.DragOver += CalculationMappingManager.HandleMappingDragAndDrop;
                    }
                }
            } catch (Exception ex) {
                throw;
            }
        }

        private int _scrollMarker;

        private void ParentGrid_Scroll(object sender, ScrollEventArgs e) {
            try {
                // Remembered so DoRefresh can scroll back to the same first row after reloading.
                _scrollMarker = ParentGrid.FirstDisplayedScrollingRowIndex;
                (sender as DataGridView).Invalidate();
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Scrolls so the current cell sits roughly in the middle of the visible rows and columns.
        /// Each axis is computed by GetDeltaCellFromViewRange.
        /// </summary>
        public void EnsureSelectedTemplateCellIsVisible() {
            try {
                if (ParentGrid == null || ParentGrid.CurrentCell == null)
                    return;

                // The inner catch makes sure ResumeLayout is reached even if FirstDisplayedCell is
                // null or a scroll index is rejected.
                ParentGrid.SuspendLayout();

                try {
                    int displayedRowCount = ParentGrid.DisplayedRowCount(false);
                    int displayedColCount = ParentGrid.DisplayedColumnCount(false);

                    int firstDisplayedColumnIndex = ParentGrid.FirstDisplayedCell.ColumnIndex;
                    int firstDisplayedRowIndex = ParentGrid.FirstDisplayedCell.RowIndex;

                    int deltaColumn = GetDeltaCellFromViewRange(firstDisplayedColumnIndex, firstDisplayedColumnIndex + displayedColCount, ParentGrid.CurrentCell.ColumnIndex);
                    int deltaRow = GetDeltaCellFromViewRange(firstDisplayedRowIndex, firstDisplayedRowIndex + displayedRowCount, ParentGrid.CurrentCell.RowIndex);

                    // A delta of zero scrolls the view back to the start of the grid.
                    ParentGrid.FirstDisplayedScrollingColumnIndex = deltaColumn;
                    ParentGrid.FirstDisplayedScrollingRowIndex = deltaRow;
                } catch { }

                ParentGrid.ResumeLayout();
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Only the width of the visible range matters; visibleStart just sets the count. Example:
        /// start 10, end 30, cell 25 gives half-width 10 and delta 15, so row 15 becomes first and
        /// row 25 lands mid-view. A cell at 4 gives -6, which is clamped to 0.
        /// </summary>
        public int GetDeltaCellFromViewRange(int visibleStart, int visibleEnd, int cellStart) {
            try {
                int viewableCount = (int)Math.Floor((double)(visibleEnd - visibleStart) / 2);
                int delta = cellStart - viewableCount;
                // Cells in the first half of the grid cannot be centred, so the index is clamped
                // to zero and the view scrolls to the start.
                if (delta < 0)
                    delta = 0;

                return delta;
            } catch (Exception ex) {
                throw;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Broadcasts SELECTED-CALCID-CHANGED with this window's type, company and current
        /// calculation ID. Any RefreshForm receiving it calls SelectedCalcChanged instead of
        /// refreshing. The base LocalData holds only "CalcType", so this sends nothing unless an
        /// override adds "CurrentCalculation".
        /// </summary>
        public void RefreshControl_GotFocus() {
            try {
                if (LocalData != null && LocalData.ContainsKey("CurrentCalculation")) {
                    RefreshData de = new RefreshData("WindowFocusChanged") {
                        "SELECTED-CALCID-CHANGED",
                        {
                            "CalculationType", CalculationType
                        }, {
                            "CalculationID", (LocalData["CurrentCalculation"] as CurrentCalculation).ID.ToString()
                        }, {
                            "CompanyID", CompanyID.ToString()
                        }
                    };

                    Program.DoRefresh(de);
                }
            } catch (Exception e) {
                throw;
            }
        }

        protected override void OnLoad(EventArgs e) {
            try {
                try {
                    base.OnLoad(e);

                    // FromEventPattern attaches the handler to the static event on Subscribe and
                    // detaches it when the subscription is disposed. Until OnClose runs, the
                    // static event keeps a reference to this control.
                    IObservable<EventPattern<RefreshWindowEventArgs>> refreshObservable = Observable.FromEventPattern<RefreshWindowEventArgs>(evt => Program.RefreshWindow += evt, evt => Program.RefreshWindow -= evt);

                    _refreshObserver = refreshObservable.Subscribe(evt => RefreshForm(evt.Sender, evt.EventArgs));
                } catch (Exception ex) {
                    // Load errors are reported rather than rethrown, so a failed subscription does
                    // not stop the window from loading.
                    Program.HandleError(ex);
                }
            } catch (Exception ex) {
                throw;
            }
        }

        protected override void OnCreateControl() {
            try {
                // In the designer, even the base OnCreateControl is skipped.
                if (DesignMode)
                    return;

                try {
                    base.OnCreateControl();

                    // A window created while the main form is force-closing closes itself straight
                    // away.
                    if (Program.MainTCForm.ForceClose)
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                } catch (Exception ex) {
                    Program.HandleError(ex);
                }
            } catch (Exception ex) {
                throw;
            }
        }

        #endregion

        #region Virtual Methods

        protected virtual bool IsMatch(IDictionary<string, string> refreshArgs) {
            try {
                // Both keys must be present and equal as strings. CalculationID 42 matches "42"
                // but not "042".
                return refreshArgs.ContainsKey("CalculationType") && refreshArgs.ContainsKey("CalculationID") && refreshArgs["CalculationType"] == CalculationType && refreshArgs["CalculationID"] == CalculationID.ToString();
            } catch (Exception e) {
                throw;
            }
        }

        protected void ParseReceivedXML(string receivedXML) {
            try {
                XML = receivedXML;

                // With DtdProcessing set to Prohibit, a document that contains a DTD throws
                // instead of being read, and no external resources are resolved.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XPathDocument doc = new XPathDocument(XmlReader.Create(new StringReader(receivedXML), settings));

                XPathNavigator root = doc.CreateNavigator();
                XPathNavigator rootData = root.SelectSingleNode("/u/d");

                if (rootData != null) {
                    LocalDataXML = rootData.OuterXml;
                    LocalData = ProcessUpdateLocalData(rootData);
                }

                // Called after LocalData is updated, so overrides can use ThisCalculationType
                // whenever /u/d was present. It gets the document root, not the /u/d node.
                ParseXML(root);
            } catch (Exception e) {
                throw;
            }
        }

        #endregion

        #region Virtual Properties

        /// <summary>
        /// DoRefresh writes this into the hosting document's caption, so an override controls the
        /// tab text.
        /// </summary>
        public virtual string Title => string.Empty;

        #endregion

        #region IDocumentControl Implementation

        public void DocumentControlActivated() {
            try {
                RefreshControl_GotFocus();
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Returning true cancels the close. Choosing Yes cancels only if SaveChanges reports
        /// failure, No discards the changes, and Cancel keeps the window open.
        /// </summary>
        public virtual bool CancelClose() {
            try {
                try {
                    // During a forced close this returns false without prompting, so the close
                    // goes ahead.
                    if (!Program.MainTCForm.ForceClose) {
                        if (Changes) {
                            DialogResult whatDo = XtraMessageBox.Show("Would you like to save your changes?", "Save Changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                            if (whatDo == DialogResult.Yes) {
                                if (!SaveChanges()) return true;
                            } else if (whatDo == DialogResult.No) {
                                Changes = false;
                            } else if (whatDo == DialogResult.Cancel) {
                                return true;
                            }
                        }
                    }

                    return false;
                } catch (Exception ex) {
                    Program.HandleError(ex);
                    // An error while asking also keeps the window open.
                    return true;
                }
            } catch (Exception ex) {
                throw;
            }
        }

        public virtual void OnClose() {
            try {
                try {
                    _refreshObserver.Dispose();
                    _refreshObserver = null;
                } catch (Exception ex) {
                    Program.HandleError(ex);
                }
            } catch (Exception ex) {
                throw;
            }
        }

        public virtual void Initialise() {
        }

        /// <summary>
        /// The base never claims a match, so it is never brought to the front for a request.
        /// </summary>
        public virtual bool CanBringToFront(Dictionary<string, string> matchList) {
            try {
                return false;
            } catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// The keys are checked in order and the last applicable one wins, so
        /// SELECTED-CALCID-CHANGED always suppresses a refresh. Example: a message with REFRESH and
        /// ROLLBACK for a "DTC" type ends up with no refresh.
        /// </summary>
        protected virtual void RefreshForm(object sender, RefreshWindowEventArgs e) {
            try {
                if (e.InvalidateLock)
                    LockInfo.LockID = Guid.Empty;

                bool requiresRefresh = false;

                if (e.Objects != null) {
                    if (e.Objects.ContainsKey("REFRESH"))
                        requiresRefresh = true;

                    // ROLLBACK overrides an earlier REFRESH in the same message; a rollback
                    // arriving before ProcessUpdateLocalData has run still requests a refresh.
                    if (e.Objects.ContainsKey("ROLLBACK"))
                        requiresRefresh = !(ThisCalculationType?.Value == "DTC");     // don't roll back for type "DTC"

                    if (e.Objects.ContainsKey("CALC-REFRESH") && IsMatch(e.Objects))
                        requiresRefresh = true;

                    // Only counts once a CalcType has been parsed.
                    if (e.Objects.ContainsKey("REPAINT-CALCULATION") && ThisCalculationType != null)
                        requiresRefresh = true;

                    if (e.Objects.ContainsKey("SELECTED-CALCID-CHANGED")) {
                        requiresRefresh = false;
                        // The message must also carry CalculationID and CalculationType; a missing
                        // key throws and is passed to Program.HandleError.
                        SelectedCalcChanged(e.Objects["CalculationID"], e.Objects["CalculationType"]);
                    }
                }

                if (requiresRefresh) {
                    // The result of SaveChanges is ignored here; the reload runs whether or not
                    // the save succeeded.
                    SaveChanges();
                    DoRefresh();
                }
            } catch (NoDataException) {
                // NoDataException from saving or refreshing closes this window instead of
                // reporting an error.
                Program.MainTCForm.CloseWindowByID(ScreenId);
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        public virtual void DoRefresh() {
            try {
                if (ParentGrid != null) {
                    try {
                        // A frozen row is skipped because it cannot be the first scrolling row. An
                        // index past the current row count throws and is ignored by the empty
                        // catch.
                        if (!ParentGrid.Rows[_scrollMarker].Frozen) {
                            ParentGrid.FirstDisplayedScrollingRowIndex = _scrollMarker;
                        }
                    } catch {
                    }
                }

                DocumentContainer dc = Parent as DocumentContainer;

                if (dc != null)
                    dc.Document.Caption = Title;
            } catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// The default reports success, so CancelClose and RefreshForm go ahead for controls with
        /// nothing to save.
        /// </summary>
        protected virtual bool SaveChanges() {
            try {
                return true;
            } catch (Exception ex) {
                throw;
            }
        }

        protected virtual Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data) {
            try {
                Dictionary<string, object> result = new Dictionary<string, object>();

                // The CalcType is read from the /u/d node passed in. The base result holds only
                // this one entry, under "CalcType".
                ThisCalculationType = XmlHelpers.ParseAndCreateFromXML<CalcType>(data, null);
                result["CalcType"] = ThisCalculationType;

                NumberFormat = ThisCalculationType.NumberFormat;
                PercentageFormat = ThisCalculationType.PercentageFormat;
                ExchangeRateFormat = ThisCalculationType.ExchangeRateFormat;

                return result;
            } catch (Exception ex) {
                throw;
            }
        }

        protected virtual void ParseXML(XPathNavigator root) {
            try {
                // Override to do stuff with the supplied XML
            } catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// The ID comes first and the type second, matching the call in RefreshForm.
        /// </summary>
        public virtual void SelectedCalcChanged(string CalcID, string CalcType) {
            try {
                // do something with the supplied calc
            } catch (Exception ex) {
                throw;
            }
        }

        #endregion

        #region ICustomQuery Implementation

        public LockInfo GetLockInfo() {
            try {
                return LockInfo;
            } catch (Exception ex) {
                throw;
            }
        }

        public Dictionary<string, object> GetLocalDataDictionary() {
            try {
                return LocalData;
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Null by default; overrides supply options for controls that have them.
        /// </summary>
        public virtual GeneralCalcOptions GetCalcOptions() {
            try {
                return null;
            } catch (Exception ex) {
                throw;
            }
        }

        public virtual CalculationSelection GetCalculationTypeSelection() {
            try {
                return CalculationSelection.AllOption;
            } catch (Exception ex) {
                throw;
            }
        }

        public virtual bool HasTrialBalance() {
            try {
                return false;
            } catch (Exception ex) {
                throw;
            }
        }

        #endregion

        #region Internal Code - Do not modify

        /// <summary>
        /// Only the designer container is released here; the refresh subscription is released in
        /// OnClose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing && (components != null)) {
                    components.Dispose();
                }

                base.Dispose(disposing);
            } catch (Exception ex) {
                throw;
            }
        }

        #region Code moved out for clarity

        /// <summary>
        /// Double buffering cuts flicker when the grid is invalidated on each scroll.
        /// </summary>
        private void InitializeComponent() {
            try {
                this.SuspendLayout();
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.DoubleBuffered = true;
                this.Name = "RefreshControl";
                this.Size = new System.Drawing.Size(514, 329);
                this.ResumeLayout(false);

            } catch (Exception ex) {
                throw;
            }
        }

        #endregion

        #endregion
    }
}
