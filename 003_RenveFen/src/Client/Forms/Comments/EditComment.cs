/*
 * Implements a modal dialog that collects one comment and its options for an item location, then
 * hands the entered values back through public fields. A caller sets addingMultipleComments if
 * needed, calls PrepareNewItemInfo to fill the fields and build the location path, and then shows
 * the form. SaveInfo_Click copies the edited values into the public fields and closes with
 * DialogResult.OK, while Cancel closes with DialogResult.Cancel. When validation is required, the
 * checklist bound to the grid also gets a "Validate" entry. Every method is wrapped by TraceEnter
 * and TraceLeave, which log entry, exit, elapsed timestamps and any exception before it is
 * rethrown.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using MoreLinq;

using RenveFen.Tracer.Serilog;
using RenveFen.Utilities.Comments;

#endregion

namespace RenveFen.Client.Forms.Comments
{
    public class EditComment : XtraForm
    {
        /// <summary>
        /// One static logger is shared by all instances; TraceEnter and TraceLeave ask it whether
        /// to trace before writing anything.
        /// </summary>
        private static Tracer.Serilog.Adapters.LoggerAdapter log = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(EditComment));

        #region Declarations

        /// <summary>
        /// PrepareNewItemInfo reads this only for a "Workbook" source, so it must be set before
        /// that call to have any effect.
        /// </summary>
        public bool addingMultipleComments;
        /// <summary>
        /// These public fields are the dialog's results: SaveInfo_Click fills them from the
        /// editors, and the caller reads them after an OK result.
        /// </summary>
        public string ItemName = "";
        public string GroupName = "";
        public string ColName = "";
        public string ColGrpName = "";
        public string TextToPost = "";
        public string Category = "";
        public string CommentSource = "";
        /// <summary>
        /// Only PrepareNewItemInfo sets this, and only when it receives a non-empty section;
        /// SaveInfo_Click does not touch it.
        /// </summary>
        public string Section = "";
        public bool RollsForward = true;
        /// <summary>
        /// PrepareNewItemInfo replaces this with a new list and binds that list to the grid, so
        /// rows from an earlier preparation do not carry over.
        /// </summary>
        public BindingList<CommentItemDto.CheckListItemDef> checkListData = new BindingList<CommentItemDto.CheckListItemDef>();

        #endregion

        public EditComment()
        {
            InitializeComponent();
        }

        #region Public Methods

        /// <summary>
        /// Fills the editors from the arguments, resets the checklist and options, and composes a
        /// one-line location path for the read-only textEditType. section is read without a null
        /// check, so callers must pass a string, empty if there is none.
        /// </summary>
        public void PrepareNewItemInfo(string groupName, string colName, string colGrpName, string itemName, string infoText, string infoCategory, string SourceType, string cellType, string section)
        {
            long logEnterTimestamp = TraceEnter("PrepareNewItemInfo(String, String, String, String, String, String, String, String, String)", "1",
                new[] { "groupName", "colName", "colGrpName", "itemName", "infoText", "infoCategory", "SourceType", "cellType", "section" },
                new object[] { groupName, colName, colGrpName, itemName, infoText, infoCategory, SourceType, cellType, section });

            try
            {
                textEditName.Text = itemName;
                textEditGroup.Text = groupName;
                textEditCol.Text = colName;
                textEditColGrpName.Text = colGrpName;
                textEditComment.Text = infoText;
                comboInfoType.Text = infoCategory;

                // The grid is rebound to the new list; rebinding is what lets grid edits and
                // SaveInfo_Click's additions land in the same list the caller reads.
                this.checkListData = new BindingList<CommentItemDto.CheckListItemDef>();
                this.gridControl.DataSource = checkListData;

                this.checkedListBoxControl.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
                this.checkedListBoxControl.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;

                if (section.Length > 0)
                {
                    Section = section;
                    textEditType.Text = cellType + ": [" + section + "]";
                }

                // Resets the roll-forward option to checked, which matches the RollsForward
                // default of true.
                checkEditRollForward.Checked = true;


                // A non-"Workbook" source keeps the name visible but read-only. For "Workbook" the
                // name row is hidden in both branches, and it is also disabled when adding
                // multiple comments.
                if (SourceType != "Workbook")
                    textEditName.Enabled = false;
                else
                {
                    if (!addingMultipleComments)
                        lciItemName.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    else
                    {
                        lciItemName.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                        textEditName.Enabled = false;
                    }
                }

                // Forces the grid to build its columns from the bound list now, so the loop below
                // has columns to hide.
                this.gridControl.ForceInitialize();

                foreach (DevExpress.XtraGrid.Columns.GridColumn column in checkedListBoxControl.Columns)
                {
                    if (column.FieldName != "Description")
                        column.Visible = false;
                }

                // Each non-empty part has its newlines turned into spaces, and the parts are
                // joined in order. For example, cellType "Cell", an empty colGrpName, colName
                // "Total\nYear", groupName "Income" and itemName "Rent" give "Cell>Total
                // Year\Income\Rent\".
                var cellLocation = "";

                if (cellType != null && cellType.Length > 0)
                    cellLocation += cellType.Replace("\n", " ") + ">";
                if (colGrpName != null && colGrpName.Length > 0)
                    cellLocation += colGrpName.Replace("\n", " ") + "\\";
                if (colName != null && colName.Length > 0)
                    cellLocation += colName.Replace("\n", " ") + "\\";
                if (groupName != null && groupName.Length > 0)
                    cellLocation += groupName.Replace("\n", " ") + "\\";
                if (itemName != null && itemName.Length > 0)
                    cellLocation += itemName.Replace("\n", " ") + "\\";

                // textEditType is disabled in the designer but shows black text, so the path is
                // readable and cannot be edited.
                textEditType.Text = cellLocation;
            }
            catch (Exception exception)
            {
                TraceLeave("PrepareNewItemInfo(String, String, String, String, String, String, String, String, String)", "1", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("PrepareNewItemInfo(String, String, String, String, String, String, String, String, String)", "1", logEnterTimestamp);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs only while the comment is non-empty, because textEditComment_EditValueChanged
        /// controls whether this button is enabled.
        /// </summary>
        private void SaveInfo_Click(object sender, EventArgs e)
        {
            long logEnterTimestamp = TraceEnter("SaveInfo_Click(Object, EventArgs)", "2", new[] { "sender", "e" }, new object[] { sender, e });

            try
            {
                if (checkEditRequiresValidation.Checked)
                {
                    // When validation is required, a "Validate" checklist entry is appended to
                    // checkListData before the caller reads it.
                    var check = new CommentItemDto.CheckListItemDef() { Description = "Validate" };

                    // checkEditMarkAsValid is read only inside this branch, so a stale tick left
                    // after validation is unchecked has no effect.
                    if (checkEditMarkAsValid.Checked)
                    {
                        check.Validated = true;
                        // Stamps the entry with the current user's ID as its modifier.
                        check.SetModifiedBy(Program.CurrentUser.ID);
                    }

                    checkListData.Add(check);
                }

                TextToPost = textEditComment.Text;
                Category = comboInfoType.Text;
                ItemName = textEditName.Text;
                GroupName = textEditGroup.Text;
                ColName = textEditCol.Text;
                RollsForward = checkEditRollForward.Checked;
                ColGrpName = textEditColGrpName.Text;
                // Setting DialogResult closes the modal form and is what tells the caller to read
                // the fields above.
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                TraceLeave("SaveInfo_Click(Object, EventArgs)", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("SaveInfo_Click(Object, EventArgs)", "2", logEnterTimestamp);
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            long logEnterTimestamp = TraceEnter("CancelBtn_Click(Object, EventArgs)", "2", new[] { "sender", "e" }, new object[] { sender, e });

            try
            {
                DialogResult = DialogResult.Cancel;
            }
            catch (Exception exception)
            {
                TraceLeave("CancelBtn_Click(Object, EventArgs)", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("CancelBtn_Click(Object, EventArgs)", "2", logEnterTimestamp);
        }

        private void AddChechItemBtn_Click(object sender, EventArgs e)
        {
            long logEnterTimestamp = TraceEnter("AddChechItemBtn_Click(Object, EventArgs)", "2", new[] { "sender", "e" }, new object[] { sender, e });

            try
            {
            }
            catch (Exception exception)
            {
                TraceLeave("AddChechItemBtn_Click(Object, EventArgs)", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("AddChechItemBtn_Click(Object, EventArgs)", "2", logEnterTimestamp);
        }

        /// <summary>
        /// Enables "mark as valid" only while "requires validation" is checked; the designer starts
        /// it disabled to match the unchecked state.
        /// </summary>
        private void checkEditRequiresValidation_CheckedChanged(object sender, EventArgs e)
        {
            long logEnterTimestamp = TraceEnter("checkEditRequiresValidation_CheckedChanged(Object, EventArgs)", "2", new[] { "sender", "e" }, new object[] { sender, e });

            try
            {
                if (checkEditRequiresValidation.Checked)
                    checkEditMarkAsValid.Enabled = true;

                else
                    checkEditMarkAsValid.Enabled = false;
            }
            catch (Exception exception)
            {
                TraceLeave("checkEditRequiresValidation_CheckedChanged(Object, EventArgs)", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("checkEditRequiresValidation_CheckedChanged(Object, EventArgs)", "2", logEnterTimestamp);
        }

        /// <summary>
        /// An empty comment disables the Add button; SaveInfo also starts disabled in the designer
        /// until text is entered.
        /// </summary>
        private void textEditComment_EditValueChanged(object sender, EventArgs e)
        {
            long logEnterTimestamp = TraceEnter("textEditComment_EditValueChanged(Object, EventArgs)", "2", new[] { "sender", "e" }, new object[] { sender, e });

            try
            {
                if (textEditComment.Text.Length > 0)
                    SaveInfo.Enabled = true;
                else
                    SaveInfo.Enabled = false;
            }
            catch (Exception exception)
            {
                TraceLeave("textEditComment_EditValueChanged(Object, EventArgs)", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("textEditComment_EditValueChanged(Object, EventArgs)", "2", logEnterTimestamp);
        }

        #endregion

        #region Tracing

        /// <summary>
        /// Packs the trace level as the single key/value setting passed to every logger call.
        /// </summary>
        private static Tuple<string, string>[] TraceConfig(string traceLevel)
        {
            return new[] { Tuple.Create("traceLevel", traceLevel) };
        }

        /// <summary>
        /// Returns 0 when the logger declines the call; otherwise it logs entry with the parameter
        /// names and values and returns a Stopwatch timestamp for measuring elapsed time.
        /// </summary>
        private static long TraceEnter(string methodName, string traceLevel, string[] paramNames, object[] paramValues)
        {
            var traceConfig = TraceConfig(traceLevel);
            if (!log.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
                return 0;

            log.TraceEnter(methodName, traceConfig, paramNames, paramValues);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// A failure is reported as one extra parameter named "$exception". ShouldTrace is asked
        /// again with that parameter, so exit logging can be decided differently from entry
        /// logging.
        /// </summary>
        private static void TraceLeave(string methodName, string traceLevel, long logEnterTimestamp, Exception exception = null)
        {
            string[] paramNames = null;
            object[] paramValues = null;
            if (exception != null)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { exception };
            }

            var traceConfig = TraceConfig(traceLevel);
            if (log.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
                log.TraceLeave(methodName, traceConfig, logEnterTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
        }

        #endregion

        #region Housekeeping 

        /// <summary>
        /// The designer container is disposed only when disposing explicitly, before the base form
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            long logEnterTimestamp = TraceEnter("Dispose(Boolean)", "2", new[] { "disposing" }, new object[] { disposing });

            try
            {
                if (disposing && (components != null))
                    components.Dispose();

                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                TraceLeave("Dispose(Boolean)", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("Dispose(Boolean)", "2", logEnterTimestamp);
        }

        /// <summary>
        /// Builds the controls. layoutControl1 fills the form and positions the editors through
        /// layout items, and several read-only detail rows start hidden (LayoutVisibility.Never).
        /// SaveInfo is the form's AcceptButton; CancelBtn is both its CancelButton and returns
        /// DialogResult.Cancel. comboInfoType lists the fixed comment categories.
        /// </summary>
        private void InitializeComponent()
        {
            long logEnterTimestamp = TraceEnter("InitializeComponent()", "2", null, null);

            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditComment));
                this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
                this.SaveInfo = new DevExpress.XtraEditors.SimpleButton();
                this.CancelBtn = new DevExpress.XtraEditors.SimpleButton();
                this.checkEditMarkAsValid = new DevExpress.XtraEditors.CheckEdit();
                this.checkEditRequiresValidation = new DevExpress.XtraEditors.CheckEdit();
                this.checkEditRollForward = new DevExpress.XtraEditors.CheckEdit();
                this.textEditComment = new DevExpress.XtraEditors.MemoEdit();
                this.textEditColGrpName = new DevExpress.XtraEditors.TextEdit();
                this.textEditType = new DevExpress.XtraEditors.TextEdit();
                this.textEditCol = new DevExpress.XtraEditors.TextEdit();
                this.textEditGroup = new DevExpress.XtraEditors.TextEdit();
                this.textEditName = new DevExpress.XtraEditors.TextEdit();
                this.comboInfoType = new DevExpress.XtraEditors.ComboBoxEdit();
                this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
                this.lciCategory = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciTextEditType = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciColumnGroup = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciColumn = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciItemGroup = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciItemName = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciComment = new DevExpress.XtraLayout.LayoutControlItem();
                this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
                this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
                this.lciAddButton = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciCancelButton = new DevExpress.XtraLayout.LayoutControlItem();
                this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
                this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
                this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
                this.lciRollsForward = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciRequiresValidation = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciCreateAsValidated = new DevExpress.XtraLayout.LayoutControlItem();
                this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
                this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
                this.AddChechItemBtn = new DevExpress.XtraEditors.SimpleButton();
                this.RemoveCheckBtn = new DevExpress.XtraEditors.SimpleButton();
                this.clearChecksBtn = new DevExpress.XtraEditors.SimpleButton();
                this.gridControl = new DevExpress.XtraGrid.GridControl();
                this.checkedListBoxControl = new DevExpress.XtraGrid.Views.Grid.GridView();
                this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
                ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
                this.layoutControl1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.checkEditMarkAsValid.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.checkEditRequiresValidation.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.checkEditRollForward.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditComment.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditColGrpName.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditType.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditCol.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditGroup.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditName.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.comboInfoType.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciCategory)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciTextEditType)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciColumnGroup)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciColumn)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciItemGroup)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciItemName)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciComment)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciAddButton)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciCancelButton)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciRollsForward)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciRequiresValidation)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciCreateAsValidated)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
                this.SuspendLayout();
                // 
                // layoutControl1
                // 
                this.layoutControl1.Controls.Add(this.SaveInfo);
                this.layoutControl1.Controls.Add(this.CancelBtn);
                this.layoutControl1.Controls.Add(this.checkEditMarkAsValid);
                this.layoutControl1.Controls.Add(this.checkEditRequiresValidation);
                this.layoutControl1.Controls.Add(this.checkEditRollForward);
                this.layoutControl1.Controls.Add(this.textEditComment);
                this.layoutControl1.Controls.Add(this.textEditColGrpName);
                this.layoutControl1.Controls.Add(this.textEditType);
                this.layoutControl1.Controls.Add(this.textEditCol);
                this.layoutControl1.Controls.Add(this.textEditGroup);
                this.layoutControl1.Controls.Add(this.textEditName);
                this.layoutControl1.Controls.Add(this.comboInfoType);
                this.layoutControl1.Dock = DockStyle.Fill;
                this.layoutControl1.Location = new System.Drawing.Point(0, 0);
                this.layoutControl1.Name = "layoutControl1";
                this.layoutControl1.Root = this.Root;
                this.layoutControl1.Size = new System.Drawing.Size(720, 434);
                this.layoutControl1.TabIndex = 0;
                this.layoutControl1.Text = "layoutControl1";
                // 
                // SaveInfo
                // 
                this.SaveInfo.Enabled = false;
                this.SaveInfo.Location = new System.Drawing.Point(494, 400);
                this.SaveInfo.MaximumSize = new System.Drawing.Size(100, 22);
                this.SaveInfo.MinimumSize = new System.Drawing.Size(100, 22);
                this.SaveInfo.Name = "SaveInfo";
                this.SaveInfo.Size = new System.Drawing.Size(100, 22);
                this.SaveInfo.StyleController = this.layoutControl1;
                this.SaveInfo.TabIndex = 5;
                this.SaveInfo.Text = "Add";
                this.SaveInfo.Click += new System.EventHandler(this.SaveInfo_Click);
                // 
                // CancelBtn
                // 
                this.CancelBtn.DialogResult = DialogResult.Cancel;
                this.CancelBtn.Location = new System.Drawing.Point(608, 400);
                this.CancelBtn.MaximumSize = new System.Drawing.Size(100, 22);
                this.CancelBtn.MinimumSize = new System.Drawing.Size(100, 22);
                this.CancelBtn.Name = "CancelBtn";
                this.CancelBtn.Size = new System.Drawing.Size(100, 22);
                this.CancelBtn.StyleController = this.layoutControl1;
                this.CancelBtn.TabIndex = 6;
                this.CancelBtn.Text = "Cancel";
                this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
                // 
                // checkEditMarkAsValid
                // 
                this.checkEditMarkAsValid.Enabled = false;
                this.checkEditMarkAsValid.Location = new System.Drawing.Point(315, 344);
                this.checkEditMarkAsValid.Name = "checkEditMarkAsValid";
                this.checkEditMarkAsValid.Properties.Appearance.Options.UseTextOptions = true;
                this.checkEditMarkAsValid.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                this.checkEditMarkAsValid.Properties.Caption = "This comment will be created as already validated:";
                this.checkEditMarkAsValid.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
                this.checkEditMarkAsValid.Properties.Name = "checkEditMarkAsValid";
                this.checkEditMarkAsValid.Size = new System.Drawing.Size(381, 20);
                this.checkEditMarkAsValid.StyleController = this.layoutControl1;
                this.checkEditMarkAsValid.TabIndex = 17;
                // 
                // checkEditRequiresValidation
                // 
                this.checkEditRequiresValidation.Location = new System.Drawing.Point(315, 320);
                this.checkEditRequiresValidation.Name = "checkEditRequiresValidation";
                this.checkEditRequiresValidation.Properties.Appearance.Options.UseTextOptions = true;
                this.checkEditRequiresValidation.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                this.checkEditRequiresValidation.Properties.Caption = "Comment requires validation after associated number change:";
                this.checkEditRequiresValidation.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
                this.checkEditRequiresValidation.Size = new System.Drawing.Size(381, 20);
                this.checkEditRequiresValidation.StyleController = this.layoutControl1;
                this.checkEditRequiresValidation.TabIndex = 16;
                this.checkEditRequiresValidation.CheckedChanged += new System.EventHandler(this.checkEditRequiresValidation_CheckedChanged);
                // 
                // checkEditRollForward
                // 
                this.checkEditRollForward.Location = new System.Drawing.Point(315, 296);
                this.checkEditRollForward.Name = "checkEditRollForward";
                this.checkEditRollForward.Properties.Appearance.Options.UseTextOptions = true;
                this.checkEditRollForward.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                this.checkEditRollForward.Properties.Caption = "Comment will roll forward each period:";
                this.checkEditRollForward.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
                this.checkEditRollForward.Size = new System.Drawing.Size(381, 20);
                this.checkEditRollForward.StyleController = this.layoutControl1;
                this.checkEditRollForward.TabIndex = 15;
                // 
                // textEditComment
                // 
                this.textEditComment.Location = new System.Drawing.Point(12, 96);
                this.textEditComment.Name = "textEditComment";
                this.textEditComment.Properties.Appearance.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.textEditComment.Properties.Appearance.Options.UseFont = true;
                this.textEditComment.Size = new System.Drawing.Size(696, 138);
                this.textEditComment.StyleController = this.layoutControl1;
                this.textEditComment.TabIndex = 7;
                this.textEditComment.EditValueChanged += new System.EventHandler(this.textEditComment_EditValueChanged);
                // 
                // textEditColGrpName
                // 
                this.textEditColGrpName.Enabled = false;
                this.textEditColGrpName.Location = new System.Drawing.Point(386, 12);
                this.textEditColGrpName.Name = "textEditColGrpName";
                this.textEditColGrpName.Size = new System.Drawing.Size(50, 20);
                this.textEditColGrpName.StyleController = this.layoutControl1;
                this.textEditColGrpName.TabIndex = 10;
                // 
                // textEditType
                // 
                this.textEditType.Enabled = false;
                this.textEditType.Location = new System.Drawing.Point(12, 36);
                this.textEditType.Name = "textEditType";
                this.textEditType.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
                this.textEditType.Properties.Appearance.Options.UseFont = true;
                this.textEditType.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.Black;
                this.textEditType.Properties.AppearanceDisabled.Options.UseForeColor = true;
                this.textEditType.Size = new System.Drawing.Size(696, 20);
                this.textEditType.StyleController = this.layoutControl1;
                this.textEditType.TabIndex = 9;
                // 
                // textEditCol
                // 
                this.textEditCol.Enabled = false;
                this.textEditCol.Location = new System.Drawing.Point(522, 12);
                this.textEditCol.Name = "textEditCol";
                this.textEditCol.Size = new System.Drawing.Size(50, 20);
                this.textEditCol.StyleController = this.layoutControl1;
                this.textEditCol.TabIndex = 8;
                // 
                // textEditGroup
                // 
                this.textEditGroup.Enabled = false;
                this.textEditGroup.Location = new System.Drawing.Point(658, 12);
                this.textEditGroup.Name = "textEditGroup";
                this.textEditGroup.Size = new System.Drawing.Size(50, 20);
                this.textEditGroup.StyleController = this.layoutControl1;
                this.textEditGroup.TabIndex = 7;
                // 
                // textEditName
                // 
                this.textEditName.Location = new System.Drawing.Point(94, 12);
                this.textEditName.Name = "textEditName";
                this.textEditName.Size = new System.Drawing.Size(70, 20);
                this.textEditName.StyleController = this.layoutControl1;
                this.textEditName.TabIndex = 6;
                // 
                // comboInfoType
                // 
                this.comboInfoType.Enabled = false;
                this.comboInfoType.Location = new System.Drawing.Point(250, 12);
                this.comboInfoType.Name = "comboInfoType";
                this.comboInfoType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
                this.comboInfoType.Properties.Items.AddRange(new object[] { "System Information", "Legislation Information", "Preparation Requirements", "Review Comments", "Approval Comments", "Audit Comments"});
                this.comboInfoType.Size = new System.Drawing.Size(50, 20);
                this.comboInfoType.StyleController = this.layoutControl1;
                this.comboInfoType.TabIndex = 5;
                // 
                // Root
                // 
                this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
                this.Root.GroupBordersVisible = false;
                this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciCategory,
            this.lciTextEditType,
            this.lciColumnGroup,
            this.lciColumn,
            this.lciItemGroup,
            this.lciItemName,
            this.lciComment,
            this.emptySpaceItem1,
            this.emptySpaceItem2,
            this.lciAddButton,
            this.lciCancelButton,
            this.emptySpaceItem3,
            this.emptySpaceItem4,
            this.layoutControlGroup1,
            this.emptySpaceItem6,
            this.emptySpaceItem5});
                this.Root.Name = "Root";
                this.Root.Size = new System.Drawing.Size(720, 434);
                this.Root.TextVisible = false;
                // 
                // lciCategory
                // 
                this.lciCategory.Control = this.comboInfoType;
                this.lciCategory.Location = new System.Drawing.Point(156, 0);
                this.lciCategory.Name = "lciCategory";
                this.lciCategory.Size = new System.Drawing.Size(136, 24);
                this.lciCategory.Text = "Category:";
                this.lciCategory.TextSize = new System.Drawing.Size(79, 13);
                this.lciCategory.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // 
                // lciTextEditType
                // 
                this.lciTextEditType.AppearanceItemCaption.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Italic);
                this.lciTextEditType.AppearanceItemCaption.Options.UseFont = true;
                this.lciTextEditType.Control = this.textEditType;
                this.lciTextEditType.Location = new System.Drawing.Point(0, 24);
                this.lciTextEditType.MaxSize = new System.Drawing.Size(0, 24);
                this.lciTextEditType.MinSize = new System.Drawing.Size(136, 24);
                this.lciTextEditType.Name = "lciTextEditType";
                this.lciTextEditType.Size = new System.Drawing.Size(700, 24);
                this.lciTextEditType.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.lciTextEditType.Text = "Item:";
                this.lciTextEditType.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
                this.lciTextEditType.TextLocation = DevExpress.Utils.Locations.Right;
                this.lciTextEditType.TextSize = new System.Drawing.Size(0, 0);
                this.lciTextEditType.TextToControlDistance = 0;
                this.lciTextEditType.TextVisible = false;
                // 
                // lciColumnGroup
                // 
                this.lciColumnGroup.Control = this.textEditColGrpName;
                this.lciColumnGroup.Location = new System.Drawing.Point(292, 0);
                this.lciColumnGroup.Name = "lciColumnGroup";
                this.lciColumnGroup.Size = new System.Drawing.Size(136, 24);
                this.lciColumnGroup.Text = "Column Group:";
                this.lciColumnGroup.TextSize = new System.Drawing.Size(79, 13);
                this.lciColumnGroup.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // 
                // lciColumn
                // 
                this.lciColumn.Control = this.textEditCol;
                this.lciColumn.Location = new System.Drawing.Point(428, 0);
                this.lciColumn.Name = "lciColumn";
                this.lciColumn.Size = new System.Drawing.Size(136, 24);
                this.lciColumn.Text = "Column:";
                this.lciColumn.TextSize = new System.Drawing.Size(79, 13);
                this.lciColumn.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // 
                // lciItemGroup
                // 
                this.lciItemGroup.Control = this.textEditGroup;
                this.lciItemGroup.Location = new System.Drawing.Point(564, 0);
                this.lciItemGroup.Name = "lciItemGroup";
                this.lciItemGroup.Size = new System.Drawing.Size(136, 24);
                this.lciItemGroup.Text = "Item Group:";
                this.lciItemGroup.TextSize = new System.Drawing.Size(79, 13);
                this.lciItemGroup.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // 
                // lciItemName
                // 
                this.lciItemName.Control = this.textEditName;
                this.lciItemName.Location = new System.Drawing.Point(0, 0);
                this.lciItemName.Name = "lciItemName";
                this.lciItemName.Size = new System.Drawing.Size(156, 24);
                this.lciItemName.Text = "Item Name:";
                this.lciItemName.TextSize = new System.Drawing.Size(79, 13);
                this.lciItemName.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // 
                // lciComment
                // 
                this.lciComment.Control = this.textEditComment;
                this.lciComment.Location = new System.Drawing.Point(0, 68);
                this.lciComment.Name = "lciComment";
                this.lciComment.Size = new System.Drawing.Size(700, 158);
                this.lciComment.Text = "Comment:";
                this.lciComment.TextLocation = DevExpress.Utils.Locations.Top;
                this.lciComment.TextSize = new System.Drawing.Size(79, 13);
                // 
                // emptySpaceItem1
                // 
                this.emptySpaceItem1.AllowHotTrack = false;
                this.emptySpaceItem1.Location = new System.Drawing.Point(0, 48);
                this.emptySpaceItem1.MaxSize = new System.Drawing.Size(0, 20);
                this.emptySpaceItem1.MinSize = new System.Drawing.Size(10, 20);
                this.emptySpaceItem1.Name = "emptySpaceItem1";
                this.emptySpaceItem1.Size = new System.Drawing.Size(700, 20);
                this.emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
                // 
                // emptySpaceItem2
                // 
                this.emptySpaceItem2.AllowHotTrack = false;
                this.emptySpaceItem2.Location = new System.Drawing.Point(0, 246);
                this.emptySpaceItem2.MinSize = new System.Drawing.Size(104, 24);
                this.emptySpaceItem2.Name = "emptySpaceItem2";
                this.emptySpaceItem2.Size = new System.Drawing.Size(291, 122);
                this.emptySpaceItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
                // 
                // lciAddButton
                // 
                this.lciAddButton.Control = this.SaveInfo;
                this.lciAddButton.Location = new System.Drawing.Point(482, 388);
                this.lciAddButton.Name = "lciAddButton";
                this.lciAddButton.Size = new System.Drawing.Size(104, 26);
                this.lciAddButton.TextSize = new System.Drawing.Size(0, 0);
                this.lciAddButton.TextVisible = false;
                // 
                // lciCancelButton
                // 
                this.lciCancelButton.Control = this.CancelBtn;
                this.lciCancelButton.Location = new System.Drawing.Point(596, 388);
                this.lciCancelButton.Name = "lciCancelButton";
                this.lciCancelButton.Size = new System.Drawing.Size(104, 26);
                this.lciCancelButton.TextSize = new System.Drawing.Size(0, 0);
                this.lciCancelButton.TextVisible = false;
                // 
                // emptySpaceItem3
                // 
                this.emptySpaceItem3.AllowHotTrack = false;
                this.emptySpaceItem3.Location = new System.Drawing.Point(0, 388);
                this.emptySpaceItem3.Name = "emptySpaceItem3";
                this.emptySpaceItem3.Size = new System.Drawing.Size(482, 26);
                this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
                // 
                // emptySpaceItem4
                // 
                this.emptySpaceItem4.AllowHotTrack = false;
                this.emptySpaceItem4.Location = new System.Drawing.Point(586, 388);
                this.emptySpaceItem4.MaxSize = new System.Drawing.Size(10, 0);
                this.emptySpaceItem4.MinSize = new System.Drawing.Size(10, 24);
                this.emptySpaceItem4.Name = "emptySpaceItem4";
                this.emptySpaceItem4.Size = new System.Drawing.Size(10, 26);
                this.emptySpaceItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
                // 
                // layoutControlGroup1
                // 
                this.layoutControlGroup1.GroupStyle = DevExpress.Utils.GroupStyle.LightOutsetTab;
                this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciRollsForward,
            this.lciRequiresValidation,
            this.lciCreateAsValidated});
                this.layoutControlGroup1.Location = new System.Drawing.Point(291, 246);
                this.layoutControlGroup1.Name = "layoutControlGroup1";
                this.layoutControlGroup1.Size = new System.Drawing.Size(409, 122);
                this.layoutControlGroup1.Text = "Options";
                // 
                // lciRollsForward
                // 
                this.lciRollsForward.Control = this.checkEditRollForward;
                this.lciRollsForward.Location = new System.Drawing.Point(0, 0);
                this.lciRollsForward.MaxSize = new System.Drawing.Size(385, 24);
                this.lciRollsForward.MinSize = new System.Drawing.Size(385, 24);
                this.lciRollsForward.Name = "lciRollsForward";
                this.lciRollsForward.Size = new System.Drawing.Size(385, 24);
                this.lciRollsForward.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.lciRollsForward.TextSize = new System.Drawing.Size(0, 0);
                this.lciRollsForward.TextVisible = false;
                // 
                // lciRequiresValidation
                // 
                this.lciRequiresValidation.Control = this.checkEditRequiresValidation;
                this.lciRequiresValidation.Location = new System.Drawing.Point(0, 24);
                this.lciRequiresValidation.MaxSize = new System.Drawing.Size(385, 24);
                this.lciRequiresValidation.MinSize = new System.Drawing.Size(385, 24);
                this.lciRequiresValidation.Name = "lciRequiresValidation";
                this.lciRequiresValidation.Size = new System.Drawing.Size(385, 24);
                this.lciRequiresValidation.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.lciRequiresValidation.TextSize = new System.Drawing.Size(0, 0);
                this.lciRequiresValidation.TextVisible = false;
                // 
                // lciCreateAsValidated
                // 
                this.lciCreateAsValidated.Control = this.checkEditMarkAsValid;
                this.lciCreateAsValidated.Location = new System.Drawing.Point(0, 48);
                this.lciCreateAsValidated.MaxSize = new System.Drawing.Size(385, 24);
                this.lciCreateAsValidated.MinSize = new System.Drawing.Size(385, 24);
                this.lciCreateAsValidated.Name = "lciCreateAsValidated";
                this.lciCreateAsValidated.Size = new System.Drawing.Size(385, 24);
                this.lciCreateAsValidated.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.lciCreateAsValidated.TextSize = new System.Drawing.Size(0, 0);
                this.lciCreateAsValidated.TextVisible = false;
                // 
                // emptySpaceItem6
                // 
                this.emptySpaceItem6.AllowHotTrack = false;
                this.emptySpaceItem6.Location = new System.Drawing.Point(0, 368);
                this.emptySpaceItem6.MaxSize = new System.Drawing.Size(0, 20);
                this.emptySpaceItem6.MinSize = new System.Drawing.Size(10, 20);
                this.emptySpaceItem6.Name = "emptySpaceItem6";
                this.emptySpaceItem6.Size = new System.Drawing.Size(700, 20);
                this.emptySpaceItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
                // 
                // emptySpaceItem5
                // 
                this.emptySpaceItem5.AllowHotTrack = false;
                this.emptySpaceItem5.Location = new System.Drawing.Point(0, 226);
                this.emptySpaceItem5.MaxSize = new System.Drawing.Size(0, 20);
                this.emptySpaceItem5.MinSize = new System.Drawing.Size(10, 20);
                this.emptySpaceItem5.Name = "emptySpaceItem5";
                this.emptySpaceItem5.Size = new System.Drawing.Size(700, 20);
                this.emptySpaceItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
                // 
                // AddChechItemBtn
                // 
                this.AddChechItemBtn.Location = new System.Drawing.Point(1494, 522);
                this.AddChechItemBtn.Name = "AddChechItemBtn";
                this.AddChechItemBtn.Size = new System.Drawing.Size(153, 62);
                this.AddChechItemBtn.TabIndex = 9;
                this.AddChechItemBtn.Click += new System.EventHandler(this.AddChechItemBtn_Click);
                // 
                // RemoveCheckBtn
                // 
                this.RemoveCheckBtn.Location = new System.Drawing.Point(1439, 658);
                this.RemoveCheckBtn.Name = "RemoveCheckBtn";
                this.RemoveCheckBtn.Size = new System.Drawing.Size(162, 69);
                this.RemoveCheckBtn.TabIndex = 11;
                // 
                // clearChecksBtn
                // 
                this.clearChecksBtn.Location = new System.Drawing.Point(1471, 432);
                this.clearChecksBtn.Name = "clearChecksBtn";
                this.clearChecksBtn.Size = new System.Drawing.Size(153, 72);
                this.clearChecksBtn.TabIndex = 12;
                // 
                // gridControl
                // 
                this.gridControl.Location = new System.Drawing.Point(1322, 182);
                this.gridControl.MainView = this.checkedListBoxControl;
                this.gridControl.Name = "gridControl";
                this.gridControl.Size = new System.Drawing.Size(623, 205);
                this.gridControl.TabIndex = 13;
                this.gridControl.UseEmbeddedNavigator = true;
                this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.checkedListBoxControl,
            this.gridView1});
                // 
                // checkedListBoxControl
                // 
                this.checkedListBoxControl.GridControl = this.gridControl;
                this.checkedListBoxControl.Name = "checkedListBoxControl";
                this.checkedListBoxControl.OptionsCustomization.AllowGroup = false;
                this.checkedListBoxControl.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
                this.checkedListBoxControl.OptionsView.ShowGroupPanel = false;
                // 
                // gridView1
                // 
                this.gridView1.GridControl = this.gridControl;
                this.gridView1.Name = "gridView1";
                // 
                // EditComment
                // 
                this.AcceptButton = this.SaveInfo;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.CancelButton = this.CancelBtn;
                this.ClientSize = new System.Drawing.Size(720, 434);
                this.Controls.Add(this.layoutControl1);
                this.Controls.Add(this.AddChechItemBtn);
                this.Controls.Add(this.RemoveCheckBtn);
                this.Controls.Add(this.clearChecksBtn);
                this.Controls.Add(this.gridControl);
                this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.Shadow;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.IconOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("EditComment.IconOptions.SvgImage")));
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "EditComment";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                this.Text = "Add New Item:";
                ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
                this.layoutControl1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.checkEditMarkAsValid.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.checkEditRequiresValidation.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.checkEditRollForward.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditComment.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditColGrpName.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditType.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditCol.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditGroup.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.textEditName.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.comboInfoType.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciCategory)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciTextEditType)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciColumnGroup)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciColumn)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciItemGroup)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciItemName)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciComment)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciAddButton)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciCancelButton)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciRollsForward)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciRequiresValidation)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciCreateAsValidated)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
                this.ResumeLayout(false);
            }
            catch (Exception exception)
            {
                TraceLeave("InitializeComponent()", "2", logEnterTimestamp, exception);

                throw;
            }

            TraceLeave("InitializeComponent()", "2", logEnterTimestamp);
        }

        #endregion

        #region Children

        #region private members

        private IContainer components;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.ComboBoxEdit comboInfoType;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem lciCategory;
        private DevExpress.XtraEditors.SimpleButton SaveInfo;
        private DevExpress.XtraEditors.SimpleButton CancelBtn;
        private DevExpress.XtraEditors.TextEdit textEditName;
        private DevExpress.XtraLayout.LayoutControlItem lciItemName;
        private DevExpress.XtraEditors.TextEdit textEditCol;
        private DevExpress.XtraEditors.TextEdit textEditGroup;
        private DevExpress.XtraLayout.LayoutControlItem lciItemGroup;
        private DevExpress.XtraLayout.LayoutControlItem lciColumn;
        private DevExpress.XtraEditors.MemoEdit textEditComment;
        private DevExpress.XtraEditors.TextEdit textEditType;
        private DevExpress.XtraLayout.LayoutControlItem lciTextEditType;
        private DevExpress.XtraEditors.TextEdit textEditColGrpName;
        private DevExpress.XtraLayout.LayoutControlItem lciColumnGroup;
        private DevExpress.XtraEditors.CheckEdit checkEditMarkAsValid;
        private DevExpress.XtraEditors.CheckEdit checkEditRequiresValidation;
        private DevExpress.XtraEditors.CheckEdit checkEditRollForward;
        private DevExpress.XtraLayout.LayoutControlItem lciComment;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem lciRollsForward;
        private DevExpress.XtraLayout.LayoutControlItem lciRequiresValidation;
        private DevExpress.XtraLayout.LayoutControlItem lciCreateAsValidated;
        /// <summary>
        /// Bound to checkListData by PrepareNewItemInfo, which shows only its Description column.
        /// </summary>
        private DevExpress.XtraGrid.GridControl gridControl;
        /// <summary>
        /// A GridView, not a list box: it is the grid's main view and has adding and deleting rows
        /// switched on by PrepareNewItemInfo.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView checkedListBoxControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.SimpleButton clearChecksBtn;
        private DevExpress.XtraEditors.SimpleButton RemoveCheckBtn;
        private DevExpress.XtraEditors.SimpleButton AddChechItemBtn;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem lciAddButton;
        private DevExpress.XtraLayout.LayoutControlItem lciCancelButton;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;

        #endregion

        #endregion
    }
}
