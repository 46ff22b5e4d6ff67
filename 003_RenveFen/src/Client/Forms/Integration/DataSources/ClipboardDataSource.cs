/*
 * Turns delimited text on the Windows clipboard into a DataTable, using the text parsing that the
 * base class provides. The delimiter dropdown, the skip-rows spinner and the header checkbox each
 * copy their value into an inherited property and then raise a parameters-updated event. The paste
 * button raises that same event. LoadSettings and SaveSettings store those three values as JSON
 * through the nested settings class. GetData reads the clipboard at the moment it is called.
 */
using DevExpress.Utils;
using DevExpress.XtraLayout;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Properties;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    public class ClipboardDataSource : TextBasedDataSourceUserControlBase
    {
        private char[] rowDelimiter;

        public ClipboardDataSource()
        {
            InitializeComponent();
            RowDelimiter = new char[] { '\n', '\r' };
        }

        /// <summary>
        /// The new modifier hides any base member of this name, so code that holds this control
        /// through its base type does not see this array.
        /// </summary>
        new public char[] RowDelimiter
        {
            get => rowDelimiter;
            set => rowDelimiter = value;
        }

        public override string Title => "Clipboard";

        public override string DataSourceSummaryTitle => "[Clipboard] - Data contained on the clipboard.";

        public override Image Icon => Resources.cliboard;

        public override DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController)
        {
            // When the clipboard holds no text this returns null rather than an empty table, so
            // callers must check for null.
            if (!Clipboard.ContainsText(TextDataFormat.Text))
                return null;

            var content = Clipboard.GetText(TextDataFormat.UnicodeText);

            var processedTable = ProcessTextDataRows(content);

            return processedTable;
        }

        /// <summary>
        /// Only the presence of clipboard text is checked; the delimiter and the other options do
        /// not affect validity.
        /// </summary>
        public override bool IsValidConfiguration()
        {
            var isValid = Clipboard.ContainsText(TextDataFormat.Text);

            return isValid;
        }

        public override void LoadSettings(string settings)
        {
            // If the JSON text is the literal null, defaults are used: SkipRows 0 and
            // FirstRowIsHeaders false.
            var gawSettings = JsonConvert.DeserializeObject<ClipboardDataSourceSettings>(settings)
                              ?? new ClipboardDataSourceSettings();

            // Setting these controls runs their change handlers, and those handlers are what copy
            // the loaded values into the inherited properties.
            ClipDelimiterDropDown.SelectedItem = GetListTextFromDelimiter(gawSettings.Delimiter.ToString());
            spinEditSkipXFirstRows.Value = gawSettings.SkipRows;
            chkFileHasHeadersOption.Checked = gawSettings.FirstRowIsHeaders;
        }

        public override string SaveSettings()
        {
            // This saves the inherited properties, not the controls; the change handlers keep the
            // two in step.
            var serializedSettings = JsonConvert.SerializeObject(new ClipboardDataSourceSettings
            {
                Delimiter = this.FieldDelimiter,
                SkipRows = this.RowsToSkip,
                FirstRowIsHeaders = this.FirstRowIsHeaders
            });

            return serializedSettings;
        }

        private void btnPasteClipboardPreview_Click(object sender, EventArgs e)
        {
            // The button does not read the clipboard itself; it only signals listeners, which can
            // then call GetData.
            OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        private void ClipDelimiterDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the first character of the mapped string is kept, because FieldDelimiter holds
            // a single char.
            FieldDelimiter = GetDelimiterFromListText(ClipDelimiterDropDown.Text)[0];
            OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        private void spinEditSkipXFirstRows_EditValueChanged(object sender, EventArgs e)
        {
            // The spinner holds a decimal, which the cast truncates to an int row count.
            RowsToSkip = (int)spinEditSkipXFirstRows.Value;
            OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        private void checkEditFirstRowHeaders_CheckedChanged(object sender, EventArgs e)
        {
            FirstRowIsHeaders = chkFileHasHeadersOption.Checked;
            OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        /// <summary>
        /// Plain DTO for JSON; Newtonsoft writes the char Delimiter as a one-character string.
        /// </summary>
        public class ClipboardDataSourceSettings
        {
            public char Delimiter { get; set; }
            public int SkipRows { get; set; }
            public bool FirstRowIsHeaders { get; set; }
        }

        #region DevExpress Designer Syntax

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks the paste button, the delimiter dropdown, the skip spinner with its trailing
        /// label, the header checkbox and empty space, with BeginInit and EndInit around the setup.
        /// </summary>
        private void InitializeComponent()
        {
            lcSourceClipBoard = new DevExpress.XtraLayout.LayoutControl();
            chkFileHasHeadersOption = new DevExpress.XtraEditors.CheckEdit();
            spinEditSkipXFirstRows = new DevExpress.XtraEditors.SpinEdit();
            ClipDelimiterDropDown = new System.Windows.Forms.ComboBox();
            btnPasteClipboardPreview = new DevExpress.XtraEditors.SimpleButton();
            layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            lciSkipXRows = new DevExpress.XtraLayout.LayoutControlItem();
            lciFirstRowHeaders = new DevExpress.XtraLayout.LayoutControlItem();

            ((System.ComponentModel.ISupportInitialize)(this.lcSourceClipBoard)).BeginInit();
            this.lcSourceClipBoard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkFileHasHeadersOption.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditSkipXFirstRows.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSkipXRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFirstRowHeaders)).BeginInit();

            this.SuspendLayout();

            // 
            // lcSourceClipBoard
            // 
            this.lcSourceClipBoard.Controls.Add(this.chkFileHasHeadersOption);
            this.lcSourceClipBoard.Controls.Add(this.spinEditSkipXFirstRows);
            this.lcSourceClipBoard.Controls.Add(this.ClipDelimiterDropDown);
            this.lcSourceClipBoard.Controls.Add(this.btnPasteClipboardPreview);
            this.lcSourceClipBoard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcSourceClipBoard.Location = new System.Drawing.Point(0, 0);
            this.lcSourceClipBoard.Name = "lcSourceClipBoard";
            this.lcSourceClipBoard.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(615, 526, 812, 500);
            this.lcSourceClipBoard.Root = this.layoutControlGroup3;
            this.lcSourceClipBoard.Size = new System.Drawing.Size(333, 203);
            this.lcSourceClipBoard.TabIndex = 1;
            this.lcSourceClipBoard.Text = "layoutControl3";

            // 
            // chkFileHasHeadersOption
            // 
            this.chkFileHasHeadersOption.Location = new System.Drawing.Point(12, 86);
            this.chkFileHasHeadersOption.Name = "chkFileHasHeadersOption";
            this.chkFileHasHeadersOption.Properties.Caption = "First Row Containers Column Headers";
            this.chkFileHasHeadersOption.Size = new System.Drawing.Size(309, 20);
            this.chkFileHasHeadersOption.StyleController = this.lcSourceClipBoard;
            this.chkFileHasHeadersOption.TabIndex = 19;
            this.chkFileHasHeadersOption.CheckedChanged += new System.EventHandler(this.checkEditFirstRowHeaders_CheckedChanged);

            // 
            // spinEditSkipXFirstRows
            // 
            this.spinEditSkipXFirstRows.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spinEditSkipXFirstRows.Location = new System.Drawing.Point(78, 62);
            this.spinEditSkipXFirstRows.Name = "spinEditSkipXFirstRows";
            this.spinEditSkipXFirstRows.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            this.spinEditSkipXFirstRows.Properties.MaxValue = new decimal(new int[] { -1, -1, -1, 0 });
            this.spinEditSkipXFirstRows.Size = new System.Drawing.Size(80, 20);
            this.spinEditSkipXFirstRows.StyleController = this.lcSourceClipBoard;
            this.spinEditSkipXFirstRows.TabIndex = 18;
            this.spinEditSkipXFirstRows.EditValueChanged += new System.EventHandler(this.spinEditSkipXFirstRows_EditValueChanged);

            // 
            // ClipDelimiterDropDown
            // 
            this.ClipDelimiterDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ClipDelimiterDropDown.FormattingEnabled = true;
            this.ClipDelimiterDropDown.Items.AddRange(new object[] { "TAB", "SPACE", "; (Semi Colon)", ", (Comma)", "| (Bar)" });
            this.ClipDelimiterDropDown.Location = new System.Drawing.Point(78, 38);
            this.ClipDelimiterDropDown.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ClipDelimiterDropDown.Name = "ClipDelimiterDropDown";
            this.ClipDelimiterDropDown.Size = new System.Drawing.Size(215, 21);
            this.ClipDelimiterDropDown.TabIndex = 16;
            this.ClipDelimiterDropDown.SelectedIndexChanged += new System.EventHandler(this.ClipDelimiterDropDown_SelectedIndexChanged);

            // 
            // btnPasteClipboardPreview
            // 
            this.btnPasteClipboardPreview.Location = new System.Drawing.Point(12, 12);
            this.btnPasteClipboardPreview.Name = "btnPasteClipboardPreview";
            this.btnPasteClipboardPreview.Size = new System.Drawing.Size(309, 22);
            this.btnPasteClipboardPreview.StyleController = this.lcSourceClipBoard;
            this.btnPasteClipboardPreview.TabIndex = 17;
            this.btnPasteClipboardPreview.Text = "Paste Data From Clipboard ...";
            this.btnPasteClipboardPreview.Click += new System.EventHandler(this.btnPasteClipboardPreview_Click);

            // 
            // layoutControlGroup3
            // 
            this.layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup3.GroupBordersVisible = false;
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                this.layoutControlItem4,
                this.simpleLabelItem1,
                this.emptySpaceItem5,
                this.layoutControlItem1,
                this.lciSkipXRows,
                this.lciFirstRowHeaders });
            this.layoutControlGroup3.Name = "Root";
            this.layoutControlGroup3.Size = new System.Drawing.Size(333, 203);
            this.layoutControlGroup3.TextVisible = false;

            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.ClipDelimiterDropDown;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 26);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(285, 24);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(1, 24);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(313, 24);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.Text = "Delimiter:";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(63, 13);

            // 
            // simpleLabelItem1
            // 
            this.simpleLabelItem1.AllowHotTrack = false;
            this.simpleLabelItem1.Location = new System.Drawing.Point(150, 50);
            this.simpleLabelItem1.Name = "simpleLabelItem1";
            this.simpleLabelItem1.Size = new System.Drawing.Size(163, 24);
            this.simpleLabelItem1.Text = "lines of data.";
            this.simpleLabelItem1.TextSize = new System.Drawing.Size(63, 13);

            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(0, 98);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(313, 85);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);

            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnPasteClipboardPreview;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 26);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(1, 1);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(313, 26);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;

            // 
            // lciSkipXRows
            // 
            this.lciSkipXRows.Control = this.spinEditSkipXFirstRows;
            this.lciSkipXRows.Location = new System.Drawing.Point(0, 50);
            this.lciSkipXRows.Name = "lciSkipXRows";
            this.lciSkipXRows.Size = new System.Drawing.Size(150, 24);
            this.lciSkipXRows.Text = "Skip first:";
            this.lciSkipXRows.TextSize = new System.Drawing.Size(63, 13);

            // 
            // lciFirstRowHeaders
            // 
            this.lciFirstRowHeaders.Control = this.chkFileHasHeadersOption;
            this.lciFirstRowHeaders.Location = new System.Drawing.Point(0, 74);
            this.lciFirstRowHeaders.Name = "lciFirstRowHeaders";
            this.lciFirstRowHeaders.Size = new System.Drawing.Size(313, 24);
            this.lciFirstRowHeaders.TextSize = new System.Drawing.Size(0, 0);
            this.lciFirstRowHeaders.TextVisible = false;

            // 
            // ClipboardDataSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lcSourceClipBoard);
            this.Name = "ClipboardDataSource";
            this.Size = new System.Drawing.Size(333, 203);

            ((System.ComponentModel.ISupportInitialize)(this.lcSourceClipBoard)).EndInit();
            this.lcSourceClipBoard.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkFileHasHeadersOption.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditSkipXFirstRows.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSkipXRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFirstRowHeaders)).EndInit();

            this.ResumeLayout(false);
        }

        private DevExpress.XtraLayout.LayoutControl lcSourceClipBoard;
        private System.Windows.Forms.ComboBox ClipDelimiterDropDown;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraEditors.SimpleButton btnPasteClipboardPreview;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.SpinEdit spinEditSkipXFirstRows;
        private DevExpress.XtraLayout.LayoutControlItem lciSkipXRows;
        private DevExpress.XtraEditors.CheckEdit chkFileHasHeadersOption;
        private DevExpress.XtraLayout.LayoutControlItem lciFirstRowHeaders;

        #endregion
    }
}
