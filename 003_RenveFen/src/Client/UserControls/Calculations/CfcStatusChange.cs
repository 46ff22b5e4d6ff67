/*
 * Collects a status change entry: a reason picked from the EventEntry enum members, an effective
 * date, an ownership percentage and a qualification flag, each exposed as a property over its
 * editor. The constructor builds the reason map from the enum descriptions, and the Load handler
 * binds it to the combo box and sets the defaults. Edits to the date or ownership editors rerun
 * the validity check, which raises ValidStateChange only when the result flips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EnumsNET;
using Exceptionless.DateTimeExtensions;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations
{
    public class CfcStatusChange : UserControl
    {
        /// <summary>
        /// Last IsValid result seen by UpdateValidState; it starts false, so the first valid check
        /// raises the event.
        /// </summary>
        private bool _previousValidState;
        /// <summary>
        /// Maps each EventEntry's integer value to its Description text; built once in the
        /// constructor and used both for binding and for the ReasonValue setter's lookup.
        /// </summary>
        private Dictionary<int, string> _reasonValues;

        public CfcStatusChange() { InitializeComponent(); _reasonValues = Enums.GetMembers<ControlledForeignCompanyHistory.EventEntry>().ToDictionary(x => x.ToInt32(), x => x.AsString(EnumFormat.Description)); }

        /// <summary>
        /// Valid whenever the date editor shows any text; ownership and reason play no part.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(deEffectiveDate.Text);

        /// <summary>
        /// Runs at Load, so values set through the properties before the control loads are
        /// overwritten by these defaults: today's date, 100 percent, and the first reason. The date
        /// range is limited to the current month, from its first day to its end.
        /// </summary>
        private void CFCStatusChange_Load(object sender, EventArgs e) { deEffectiveDate.DateTime = DateTime.Today; seOwnership.Value = 100; cbReasonNew.DataSource = new BindingSource(_reasonValues, null); cbReasonNew.DisplayMember = "Value"; cbReasonNew.ValueMember = "Key"; cbReasonNew.SelectedIndex = 0; deEffectiveDate.Properties.MinValue = DateTime.Today.StartOfMonth(); deEffectiveDate.Properties.MaxValue = DateTime.Today.EndOfMonth(); }
        public delegate void ValidStateChangeHandler(object sender, EventArgs e);
        public event ValidStateChangeHandler ValidStateChange;
        protected void OnValidStateChange() { ValidStateChange?.Invoke(this, EventArgs.Empty); }
        public DateTime MinimumDate { get => deEffectiveDate.Properties.MinValue; set => deEffectiveDate.Properties.MinValue = value; }
        public DateTime MaximumDate { get => deEffectiveDate.Properties.MaxValue; set => deEffectiveDate.Properties.MaxValue = value; }
        /// <summary>
        /// Null when the editor text is blank or whitespace; setting null clears the text, which
        /// makes IsValid false.
        /// </summary>
        public DateTime? EffectiveDate { get => string.IsNullOrWhiteSpace(deEffectiveDate.Text) ? (DateTime?)null : deEffectiveDate.DateTime;
                                         set { if (value.HasValue)
                                                   deEffectiveDate.DateTime = value.Value;
                                               else
                                                   deEffectiveDate.Text = null;
                                             }
                                       }
        public ICalendarDisabledDateProvider EffectiveDateDisabledDateProvider { get => deEffectiveDate.Properties.DisabledDateProvider; set => deEffectiveDate.Properties.DisabledDateProvider = value; }
        public decimal OwnershipPercentage { get => seOwnership.Value; set => seOwnership.Value = value; }
        /// <summary>
        /// Unboxes the selected item as the pair bound in Load; before binding, SelectedItem is
        /// null and this cast throws.
        /// </summary>
        public string ReasonText => ((KeyValuePair<int, string>)cbReasonNew.SelectedItem).Value;

        public ControlledForeignCompanyHistory.EventEntry ReasonValue
        {
            get => (ControlledForeignCompanyHistory.EventEntry)((KeyValuePair<int, string>)cbReasonNew.SelectedItem).Key;
            // Builds a fresh pair from the map, which matches the bound entry because struct
            // equality compares field values; a value missing from the map throws
            // KeyNotFoundException.
            set => cbReasonNew.SelectedItem = new KeyValuePair<int, string>((int)value, _reasonValues[(int)value]);
        }

        public bool CfcQualifcation { get => ceCfcQualification.Checked; set => ceCfcQualification.Checked = value; }

        /// <summary>
        /// Compares with the stored state so the event fires only on transitions; valid followed by
        /// valid raises nothing.
        /// </summary>
        private void UpdateValidState()
        {
            var valid = IsValid;
            var ret = _previousValidState != valid;
            _previousValidState = valid;
            if (ret)
                OnValidStateChange();
        }

        private void deEffectiveDate_EditValueChanged(object sender, EventArgs e)
        {
            UpdateValidState();
        }

        /// <summary>
        /// Rechecks validity after ownership edits; IsValid reads only the date, so ownership
        /// changes alone never flip it.
        /// </summary>
        private void teOwnership_EditValueChanged(object sender, EventArgs e)
        {
            UpdateValidState();
        }

        protected override void Dispose(bool disposing) { if (disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }

        private IContainer components;
        private DateEdit deEffectiveDate;
        private ComboBox cbReasonNew;
        private LayoutControl CfcStatusChangelayoutControl1ConvertedLayout;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem lciOwnershipPercentage;
        private LayoutControlItem lciEffectiveDate;
        private LayoutControlItem lciReason;
        private CheckEdit ceCfcQualification;
        private SpinEdit seOwnership;
        private LayoutControlItem layoutControlItem1;

        private void InitializeComponent()
        {
            this.CfcStatusChangelayoutControl1ConvertedLayout = new LayoutControl();
            this.ceCfcQualification = new CheckEdit();
            this.deEffectiveDate = new DateEdit();
            this.cbReasonNew = new ComboBox();
            this.seOwnership = new SpinEdit();
            this.layoutControlGroup1 = new LayoutControlGroup();
            this.lciOwnershipPercentage = new LayoutControlItem();
            this.lciEffectiveDate = new LayoutControlItem();
            this.lciReason = new LayoutControlItem();
            this.layoutControlItem1 = new LayoutControlItem();
            ((ISupportInitialize)(this.CfcStatusChangelayoutControl1ConvertedLayout)).BeginInit();
            this.CfcStatusChangelayoutControl1ConvertedLayout.SuspendLayout();
            ((ISupportInitialize)(this.ceCfcQualification.Properties)).BeginInit();
            ((ISupportInitialize)(this.deEffectiveDate.Properties)).BeginInit();
            ((ISupportInitialize)(this.deEffectiveDate.Properties.CalendarTimeProperties)).BeginInit();
            ((ISupportInitialize)(this.seOwnership.Properties)).BeginInit();
            ((ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((ISupportInitialize)(this.lciOwnershipPercentage)).BeginInit();
            ((ISupportInitialize)(this.lciEffectiveDate)).BeginInit();
            ((ISupportInitialize)(this.lciReason)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            //
            // CfcStatusChangelayoutControl1ConvertedLayout
            //
            this.CfcStatusChangelayoutControl1ConvertedLayout.Controls.Add(this.ceCfcQualification);
            this.CfcStatusChangelayoutControl1ConvertedLayout.Controls.Add(this.deEffectiveDate);
            this.CfcStatusChangelayoutControl1ConvertedLayout.Controls.Add(this.cbReasonNew);
            this.CfcStatusChangelayoutControl1ConvertedLayout.Controls.Add(this.seOwnership);
            this.CfcStatusChangelayoutControl1ConvertedLayout.Dock = DockStyle.Fill;
            this.CfcStatusChangelayoutControl1ConvertedLayout.Location = new Point(0, 0);
            this.CfcStatusChangelayoutControl1ConvertedLayout.Margin = new Padding(4, 5, 4, 5);
            this.CfcStatusChangelayoutControl1ConvertedLayout.Name = "CfcStatusChangelayoutControl1ConvertedLayout";
            this.CfcStatusChangelayoutControl1ConvertedLayout.Root = this.layoutControlGroup1;
            this.CfcStatusChangelayoutControl1ConvertedLayout.Size = new Size(555, 203);
            this.CfcStatusChangelayoutControl1ConvertedLayout.TabIndex = 81;
            //
            // ceCfcQualification
            //
            this.ceCfcQualification.EditValue = true;
            this.ceCfcQualification.Location = new Point(288, 148);
            this.ceCfcQualification.Margin = new Padding(4, 5, 4, 5);
            this.ceCfcQualification.Name = "ceCfcQualification";
            this.ceCfcQualification.Properties.Caption = "";
            this.ceCfcQualification.Size = new Size(249, 28);
            this.ceCfcQualification.StyleController = this.CfcStatusChangelayoutControl1ConvertedLayout;
            this.ceCfcQualification.TabIndex = 80;
            //
            // deEffectiveDate
            //
            this.deEffectiveDate.EditValue = null;
            this.deEffectiveDate.Location = new Point(288, 80);
            this.deEffectiveDate.Margin = new Padding(2, 2, 2, 2);
            this.deEffectiveDate.Name = "deEffectiveDate";
            this.deEffectiveDate.Properties.AllowNullInput = DefaultBoolean.False;
            this.deEffectiveDate.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
            this.deEffectiveDate.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
            this.deEffectiveDate.Size = new Size(249, 28);
            this.deEffectiveDate.StyleController = this.CfcStatusChangelayoutControl1ConvertedLayout;
            this.deEffectiveDate.TabIndex = 77;
            this.deEffectiveDate.EditValueChanged += new EventHandler(this.deEffectiveDate_EditValueChanged);
            //
            // cbReasonNew
            //
            this.cbReasonNew.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbReasonNew.FormattingEnabled = true;
            this.cbReasonNew.Location = new Point(18, 43);
            this.cbReasonNew.Margin = new Padding(4, 5, 4, 5);
            this.cbReasonNew.Name = "cbReasonNew";
            this.cbReasonNew.Size = new Size(519, 28);
            this.cbReasonNew.TabIndex = 75;
            //
            // seOwnership
            //
            this.seOwnership.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.seOwnership.Location = new Point(288, 114);
            this.seOwnership.Margin = new Padding(2, 2, 2, 2);
            this.seOwnership.Name = "seOwnership";
            this.seOwnership.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
            this.seOwnership.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
            this.seOwnership.Properties.Mask.EditMask = "P13";
            this.seOwnership.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.seOwnership.Size = new Size(249, 28);
            this.seOwnership.StyleController = this.CfcStatusChangelayoutControl1ConvertedLayout;
            this.seOwnership.TabIndex = 79;
            this.seOwnership.EditValueChanged += new EventHandler(this.teOwnership_EditValueChanged);
            //
            // layoutControlGroup1
            //
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            this.lciOwnershipPercentage,
            this.lciEffectiveDate,
            this.lciReason,
            this.layoutControlItem1});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new Size(555, 203);
            this.layoutControlGroup1.TextVisible = false;
            //
            // lciOwnershipPercentage
            //
            this.lciOwnershipPercentage.Control = this.seOwnership;
            this.lciOwnershipPercentage.Location = new Point(0, 96);
            this.lciOwnershipPercentage.Name = "lciOwnershipPercentage";
            this.lciOwnershipPercentage.Size = new Size(525, 34);
            this.lciOwnershipPercentage.Text = "Ownership Percentage:";
            this.lciOwnershipPercentage.TextLocation = Locations.Left;
            this.lciOwnershipPercentage.TextSize = new Size(252, 21);
            //
            // lciEffectiveDate
            //
            this.lciEffectiveDate.Control = this.deEffectiveDate;
            this.lciEffectiveDate.Location = new Point(0, 62);
            this.lciEffectiveDate.Name = "lciEffectiveDate";
            this.lciEffectiveDate.Size = new Size(525, 34);
            this.lciEffectiveDate.Text = "Date the CFC was acquired:";
            this.lciEffectiveDate.TextSize = new Size(252, 21);
            //
            // lciReason
            //
            this.lciReason.Control = this.cbReasonNew;
            this.lciReason.Location = new Point(0, 0);
            this.lciReason.Name = "lciReason";
            this.lciReason.Size = new Size(525, 62);
            this.lciReason.Text = "Reason for the change in CFC status:";
            this.lciReason.TextLocation = Locations.Top;
            this.lciReason.TextSize = new Size(252, 21);
            //
            // layoutControlItem1
            //
            this.layoutControlItem1.Control = this.ceCfcQualification;
            this.layoutControlItem1.Location = new Point(0, 130);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new Size(525, 43);
            this.layoutControlItem1.Text = "Qualifies as a CFC:";
            this.layoutControlItem1.TextSize = new Size(252, 21);
            //
            // CfcStatusChange
            //
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.CfcStatusChangelayoutControl1ConvertedLayout);
            this.Margin = new Padding(2, 2, 2, 2);
            this.Name = "CfcStatusChange";
            this.Size = new Size(555, 203);
            this.Load += new EventHandler(this.CFCStatusChange_Load);
            ((ISupportInitialize)(this.CfcStatusChangelayoutControl1ConvertedLayout)).EndInit();
            this.CfcStatusChangelayoutControl1ConvertedLayout.ResumeLayout(false);
            ((ISupportInitialize)(this.ceCfcQualification.Properties)).EndInit();
            ((ISupportInitialize)(this.deEffectiveDate.Properties.CalendarTimeProperties)).EndInit();
            ((ISupportInitialize)(this.deEffectiveDate.Properties)).EndInit();
            ((ISupportInitialize)(this.seOwnership.Properties)).EndInit();
            ((ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((ISupportInitialize)(this.lciOwnershipPercentage)).EndInit();
            ((ISupportInitialize)(this.lciEffectiveDate)).EndInit();
            ((ISupportInitialize)(this.lciReason)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Static, so every instance of this control shares one logger.
        /// </summary>
        static private LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(CfcStatusChange));
    }
}
