// Stand-in for the DevExpress WinForms library (BaseEdit, TextEdit, ButtonEdit, MemoEdit), written from the project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;
        private char passwordChar;
        private bool useSystemPasswordChar;
        private CharacterCasing characterCasing;
        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
            Mask.Changed += (s, e) => OnPropertiesChanged();
            MaskSettings = new MaskSettings(Mask);
        }
        public MaskProperties Mask { get; }
        public MaskSettings MaskSettings { get; }
        public bool UseMaskAsDisplayFormat { get => Mask.UseMaskAsDisplayFormat; set => Mask.UseMaskAsDisplayFormat = value; }
        public int MaxLength { get => maxLength; set { maxLength = value; OnPropertiesChanged(); } }
        public char PasswordChar { get => passwordChar; set { passwordChar = value; OnPropertiesChanged(); } }
        public bool UseSystemPasswordChar { get => useSystemPasswordChar; set { useSystemPasswordChar = value; OnPropertiesChanged(); } }
        public CharacterCasing CharacterCasing { get => characterCasing; set { characterCasing = value; OnPropertiesChanged(); } }
        /// <summary>
        /// ValidateOnEnterKey and HideSelection are only stored here and nothing reads them. Enter
        /// on a single-line box always commits the text. In DevExpress, ValidateOnEnterKey makes
        /// Enter validate the value, and HideSelection controls whether the selection stays visible
        /// after focus leaves.
        /// </summary>
        public bool ValidateOnEnterKey { get; set; }
        public bool HideSelection { get; set; } = true;
        public event KeyPressEventHandler KeyPress;
        internal void RaiseKeyPress(object sender, KeyPressEventArgs e) => KeyPress?.Invoke(sender, e);
        public override Control CreateEditor() { var e = new TextEdit(); e.Properties.Assign(this); return e; }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            if (Mask.UseMaskAsDisplayFormat && !string.IsNullOrEmpty(Mask.EditMask) && editValue is IFormattable f && !(editValue is string))
            {
                try { return f.ToString(Mask.EditMask, Mask.Culture ?? CultureInfo.CurrentCulture); } catch (FormatException) { }
            }
            return base.GetDisplayText(format, editValue);
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemTextEdit t)
            {
                MaxLength = t.MaxLength; PasswordChar = t.PasswordChar; UseSystemPasswordChar = t.UseSystemPasswordChar; CharacterCasing = t.CharacterCasing;
                Mask.MaskType = t.Mask.MaskType; Mask.EditMask = t.Mask.EditMask; Mask.UseMaskAsDisplayFormat = t.Mask.UseMaskAsDisplayFormat;
            }
        }

        /// <summary>Turns typed text into the edit value: numbers for numeric masks, dates for date masks, else the text.</summary>
        internal virtual object ParseText(string text)
        {
            if (Mask.MaskType == MaskType.Numeric)
            {
                if (string.IsNullOrWhiteSpace(text)) return AllowNullInput == DefaultBoolean.False ? (object)0m : null;
                var clean = text.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, string.Empty).Replace(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, string.Empty).Trim();
                if (decimal.TryParse(clean, NumberStyles.Any, Mask.Culture ?? CultureInfo.CurrentCulture, out var d))
                {
                    if (Mask.EditMask.StartsWith("P", StringComparison.OrdinalIgnoreCase) && text.Contains(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol)) d /= 100m;
                    return d;
                }
                return null;
            }
            if (Mask.MaskType == MaskType.DateTime || Mask.MaskType == MaskType.DateTimeAdvancingCaret)
            {
                if (string.IsNullOrWhiteSpace(text)) return null;
                if (DateTime.TryParseExact(text, Mask.EditMask, CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt) || DateTime.TryParse(text, out dt)) return dt;
                return null;
            }
            return text;
        }

        internal virtual bool IsTextAcceptable(string text)
        {
            if (Mask.MaskType == MaskType.RegEx && !string.IsNullOrEmpty(Mask.EditMask) && !string.IsNullOrEmpty(text))
            {
                // A RegEx mask here does not filter keystrokes as DevExpress does. Any text can be
                // typed; text that fails the whole-string match leaves EditValue unchanged, and a
                // pattern that does not compile accepts everything.
                try { return System.Text.RegularExpressions.Regex.IsMatch(text, "^(" + Mask.EditMask + ")$"); } catch (ArgumentException) { return true; }
            }
            return true;
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles textEditStyle;
        public RepositoryItemButtonEdit()
        {
            Buttons.CollectionChanged += (s, e) => OnPropertiesChanged();
        }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnPropertiesChanged(); } }
        /// <summary>
        /// AllowButtonNavigation and ButtonsBorderStyle are only stored in this stub. In DevExpress
        /// they enable keyboard navigation to the buttons and set the buttons' border style.
        /// </summary>
        public DevExpress.Utils.DefaultBoolean AllowButtonNavigation { get; set; }
        public BorderStyles ButtonsBorderStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);
        internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) => ButtonPressed?.Invoke(sender, e);
        public override Control CreateEditor() { var e = new ButtonEdit(); e.Properties.Assign(this); return e; }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemButtonEdit b)
            {
                TextEditStyle = b.TextEditStyle;
                if (Buttons.Count == 0) foreach (EditorButton button in b.Buttons) Buttons.Add(new EditorButton(button.Kind, button.Caption) { Tag = button.Tag, Visible = button.Visible, Enabled = button.Enabled, Image = button.Image });
                ButtonClick += (s, e) => b.RaiseButtonClick(s, e);
                ButtonPressed += (s, e) => b.RaiseButtonPressed(s, e);
            }
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        /// <summary>
        /// These setters do not call OnPropertiesChanged, unlike the DevExpress properties, which
        /// update the editor at once. A change after construction reaches the TextBox only when
        /// some other property raises a change.
        /// </summary>
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        public bool WordWrap { get; set; } = true;
        public bool AcceptsReturn { get; set; } = true;
        public bool AcceptsTab { get; set; }
        public int LinesCount { get; set; }
        public override Control CreateEditor() { var e = new MemoEdit(); e.Properties.Assign(this); return e; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class EditorButtonImageOptions : DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions { }

    /// <summary>
    /// The base of the editors: a host control around one WinForms input control. EditValue is the value; changes from
    /// code or from the user raise EditValueChanging (cancelable) and EditValueChanged. ErrorText shows an error icon.
    /// </summary>
    [DefaultEvent("EditValueChanged")]
    public abstract class BaseEdit : Control
    {
        private object editValue;
        private bool updatingInner;
        private string errorText = string.Empty;
        private ErrorProvider errorProvider;
        private RepositoryItem properties;
        private System.Windows.Forms.ToolTip toolTip;

        protected BaseEdit()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.ContainerControl, true);
            Size = new Size(100, 20);
        }

        protected void InitProperties(RepositoryItem repositoryItem)
        {
            properties = repositoryItem;
            properties.OwnerEdit = this;
            properties.PropertiesChanged += (s, e) => { OnPropertiesChanged(); UpdateInner(); };
        }

        /// <summary>The WinForms control doing the input; it fills this host.</summary>
        protected Control Inner { get; private set; }
        public Control InnerControl => Inner;

        /// <summary>The tooltip for a point of the editor; by default its ToolTip text.</summary>
        protected virtual ToolTipControlInfo GetToolTipInfo(Point point) => string.IsNullOrEmpty(ToolTip) ? null : new ToolTipControlInfo(this, ToolTip);

        protected void SetInner(Control inner)
        {
            if (Inner != null) { Controls.Remove(Inner); Inner.Dispose(); }
            Inner = inner;
            if (inner == null) return;
            inner.Dock = DockStyle.Fill;
            inner.KeyDown += (s, e) => { OnKeyDown(e); properties?.RaiseKeyDown(this, e); };
            inner.KeyUp += (s, e) => OnKeyUp(e);
            inner.KeyPress += (s, e) => { OnKeyPress(e); (properties as RepositoryItemTextEdit)?.RaiseKeyPress(this, e); };
            inner.Click += (s, e) => { OnClick(e); properties?.RaiseClick(this, e); };
            inner.DoubleClick += (s, e) => { OnDoubleClick(e); properties?.RaiseDoubleClick(this, e); };
            inner.MouseDown += (s, e) => OnMouseDown(e);
            inner.MouseUp += (s, e) => OnMouseUp(e);
            inner.MouseMove += (s, e) =>
            {
                OnMouseMove(e);
                var info = GetToolTipInfo(e.Location);
                var text = info?.Text ?? string.Empty;
                if (toolTip == null && text.Length == 0) return;
                if (toolTip == null) toolTip = new System.Windows.Forms.ToolTip();
                if (toolTip.GetToolTip(inner) != text) toolTip.SetToolTip(inner, text);
            };
            inner.MouseEnter += (s, e) => OnMouseEnter(e);
            inner.MouseLeave += (s, e) => OnMouseLeave(e);
            inner.PreviewKeyDown += (s, e) => OnPreviewKeyDown(e);
            Controls.Add(inner);
        }

        public RepositoryItem Properties => properties;
        public IStyleController StyleController { get; set; }
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel => properties?.LookAndFeel;
        public bool AutoSizeInLayoutControl { get; set; }
        public bool IsModified { get; set; }
        /// <summary>Where the editor is hosted: Standalone on a form, or inside a bar or a property grid.</summary>
        public DevExpress.XtraEditors.Controls.InplaceType InplaceType { get; internal set; } = DevExpress.XtraEditors.Controls.InplaceType.Standalone;
        /// <summary>
        /// EnterMoveNextControl is only stored here, so Enter never moves focus. In DevExpress,
        /// setting it moves focus to the next control when Enter is pressed.
        /// </summary>
        public bool EnterMoveNextControl { get; set; }
        public ToolTipIconType ToolTipIconType { get; set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// ToolTipController and ToolTipIconType are not used in this stub; the tooltip is a plain
        /// WinForms ToolTip built from the ToolTip text. DevExpress shows it through the
        /// ToolTipController with the chosen icon.
        /// </summary>
        public ToolTipController ToolTipController { get; set; }
        public virtual string EditorTypeName => GetType().Name;
        public bool IsEditorActive => ContainsFocus;

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event InvalidValueExceptionEventHandler InvalidValue;
        public event CustomDisplayTextEventHandler CustomDisplayText;

        public virtual bool ReadOnly { get => properties != null && properties.ReadOnly; set { if (properties != null) properties.ReadOnly = value; } }

        [Bindable(true)]
        public virtual object EditValue
        {
            get => editValue;
            set => SetEditValue(value, true);
        }

        public object OldEditValue { get; private set; }

        /// <summary>Sets the value, asking EditValueChanging handlers first; returns false when a handler cancelled.</summary>
        protected bool SetEditValue(object value, bool fromCode)
        {
            if (Equals(value, editValue)) { if (fromCode) UpdateInner(); return true; }
            var changing = new ChangingEventArgs(editValue, value);
            properties?.RaiseEditValueChanging(this, changing);
            EditValueChanging?.Invoke(this, changing);
            if (changing.Cancel) { UpdateInner(); return false; }
            OldEditValue = editValue;
            editValue = changing.NewValue;
            if (!fromCode) IsModified = true;
            UpdateInner();
            OnEditValueChanged();
            return true;
        }

        protected virtual void OnEditValueChanged()
        {
            properties?.RaiseEditValueChanged(this, EventArgs.Empty);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            OnTextChanged(EventArgs.Empty);
        }

        /// <summary>Called from the inner control when the user changed it.</summary>
        protected void UserChanged(object newValue)
        {
            if (updatingInner) return;
            SetEditValue(newValue, false);
        }

        protected void UpdateInner()
        {
            if (updatingInner || Inner == null) return;
            updatingInner = true;
            try { ShowValue(editValue); }
            finally { updatingInner = false; }
        }

        protected bool UpdatingInner => updatingInner;

        /// <summary>Puts the value into the inner control.</summary>
        protected abstract void ShowValue(object value);

        protected virtual void OnPropertiesChanged()
        {
            if (Inner == null || properties == null) return;
            var ap = properties.Appearance;
            if (!ap.BackColor.IsEmpty) Inner.BackColor = ap.BackColor;
            if (!ap.ForeColor.IsEmpty) Inner.ForeColor = ap.ForeColor;
            if (ap.Font != null) Inner.Font = ap.Font;
        }

        public virtual string ErrorText
        {
            get => errorText;
            set
            {
                errorText = value ?? string.Empty;
                if (errorProvider == null && errorText.Length == 0) return;
                if (errorProvider == null) errorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
                errorProvider.SetIconAlignment(this, ErrorIconAlignment.MiddleRight);
                errorProvider.SetIconPadding(this, -18);
                errorProvider.SetError(this, errorText);
            }
        }

        /// <summary>
        /// ErrorIconType and ErrorIcon are only stored, so ErrorText always shows the
        /// ErrorProvider's standard icon. DevExpress picks the error icon from these two
        /// properties.
        /// </summary>
        public ErrorType ErrorIconType { get; set; }
        public Image ErrorIcon { get; set; }

        public override string Text
        {
            get => GetDisplayText();
            set => EditValue = value;
        }

        public virtual string GetDisplayText()
        {
            var text = properties != null ? properties.GetDisplayText(editValue) : Convert.ToString(editValue);
            if (CustomDisplayText != null) { var e = new CustomDisplayTextEventArgs(editValue, text); CustomDisplayText(this, e); text = e.DisplayText; }
            return text;
        }

        public virtual bool DoValidate()
        {
            var e = new CancelEventArgs();
            OnValidating(e);
            if (!e.Cancel) OnValidated(EventArgs.Empty);
            return !e.Cancel;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            properties?.RaiseValidating(this, e);
            if (e.Cancel && InvalidValue != null)
            {
                var args = new InvalidValueExceptionEventArgs(string.IsNullOrEmpty(errorText) ? "Invalid value" : errorText, editValue);
                InvalidValue(this, args);
                // ExceptionMode.ThrowException falls through here and leaves e.Cancel set, so
                // nothing is thrown. In DevExpress that mode throws an exception with the error
                // text.
                if (args.ExceptionMode == ExceptionMode.DisplayError) ErrorText = args.ErrorText;
                else if (args.ExceptionMode == ExceptionMode.NoAction || args.ExceptionMode == ExceptionMode.Ignore) e.Cancel = false;
            }
        }

        protected internal void RaiseInvalidValue(InvalidValueExceptionEventArgs e) => InvalidValue?.Invoke(this, e);

        protected override void OnEnter(EventArgs e) { base.OnEnter(e); properties?.RaiseEnter(this, e); }
        protected override void OnLeave(EventArgs e) { base.OnLeave(e); properties?.RaiseLeave(this, e); }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (Inner != null && Inner.CanFocus) Inner.Focus();
        }

        public new bool Focus() => Inner != null && Inner.CanFocus ? Inner.Focus() : base.Focus();

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (Inner != null) Inner.Enabled = Enabled;
        }

        public virtual void Reset() => EditValue = null;
        public void SendKey(Message msg, KeyEventArgs e) => OnKeyDown(e);
        public void RefreshEditValue() => UpdateInner();

        protected override void Dispose(bool disposing)
        {
            if (disposing) errorProvider?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A single-line text editor over a TextBox; masks turn the typed text into numbers or dates.</summary>
    public class TextEdit : BaseEdit
    {
        public TextEdit() : this(new RepositoryItemTextEdit()) { }

        protected TextEdit(RepositoryItemTextEdit properties)
        {
            InitProperties(properties);
            SetInner(CreateInnerControl());
            Height = Math.Max(20, Inner.PreferredSize.Height);
            ApplyTextProperties();
        }

        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        protected virtual Control CreateInnerControl()
        {
            var box = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            box.TextChanged += (s, e) => { if (!UpdatingInner && !IsTextDeferred) UserChanged(ParseFromText(box.Text)); };
            box.Leave += (s, e) => { if (!UpdatingInner) { UserChanged(ParseFromText(box.Text)); UpdateInner(); } };
            box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && !box.Multiline) UserChanged(ParseFromText(box.Text)); };
            box.Enter += (s, e) => ShowEditText();
            return box;
        }

        /// <summary>With a numeric or date mask, typed text is only parsed when the editor is left, as partial input would not parse.</summary>
        private bool IsTextDeferred => Properties.Mask.MaskType != MaskType.None && Properties.Mask.MaskType != MaskType.RegEx && Properties.Mask.MaskType != MaskType.Simple && Properties.Mask.MaskType != MaskType.Regular;

        protected TextBox TextBox => Inner as TextBox;

        protected virtual object ParseFromText(string text)
        {
            if (!Properties.IsTextAcceptable(text)) return EditValue;
            var value = Properties.ParseText(text);
            return Properties.RaiseParseEditValue(this, value);
        }

        protected override void ShowValue(object value)
        {
            if (TextBox == null) return;
            var shown = Properties.RaiseFormatEditValue(this, value);
            var text = TextBox.Focused ? EditText(shown) : (Properties.HasCustomDisplayText || !Properties.DisplayFormat.IsEmpty || Properties.Mask.UseMaskAsDisplayFormat ? Properties.GetDisplayText(shown) : EditText(shown));
            if (TextBox.Text != text)
            {
                var caret = TextBox.SelectionStart;
                TextBox.Text = text;
                if (TextBox.Focused) TextBox.SelectionStart = Math.Min(caret, text.Length);
            }
        }

        private string EditText(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            if (value is string s) return s;
            if (!Properties.EditFormat.IsEmpty) return Properties.EditFormat.GetDisplayText(value);
            if (Properties.Mask.MaskType != MaskType.None && !string.IsNullOrEmpty(Properties.Mask.EditMask) && value is IFormattable f)
            {
                try { return f.ToString(Properties.Mask.EditMask, CultureInfo.CurrentCulture); } catch (FormatException) { }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private void ShowEditText() { if (!UpdatingInner) UpdateInner(); }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            ApplyTextProperties();
        }

        private void ApplyTextProperties()
        {
            if (TextBox == null) return;
            TextBox.ReadOnly = Properties.ReadOnly;
            // A MaxLength of 0 becomes the TextBox limit of 32767 characters here, whereas in
            // DevExpress 0 means no limit.
            TextBox.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            TextBox.PasswordChar = Properties.PasswordChar;
            TextBox.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
            TextBox.CharacterCasing = Properties.CharacterCasing;
            if (Properties.BorderStyle == BorderStyles.NoBorder) TextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            TextBox.TextAlign = Properties.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : Properties.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        }

        public int SelectionStart { get => TextBox?.SelectionStart ?? 0; set { if (TextBox != null) TextBox.SelectionStart = value; } }
        public int SelectionLength { get => TextBox?.SelectionLength ?? 0; set { if (TextBox != null) TextBox.SelectionLength = value; } }
        public string SelectedText { get => TextBox?.SelectedText ?? string.Empty; set { if (TextBox != null) TextBox.SelectedText = value; } }
        public void SelectAll() => TextBox?.SelectAll();
        public void DeselectAll() => TextBox?.DeselectAll();
        public void Select(int start, int length) => TextBox?.Select(start, length);
        public void Copy() => TextBox?.Copy();
        public void Paste() => TextBox?.Paste();
        public void Cut() => TextBox?.Cut();
        public void Undo() => TextBox?.Undo();
        public void ScrollToCaret() => TextBox?.ScrollToCaret();
        public int MaxLength { get => Properties.MaxLength; set => Properties.MaxLength = value; }
    }

    /// <summary>A text editor with buttons on the right; clicking one raises ButtonClick/ButtonPressed.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel buttonPanel;

        public ButtonEdit() : this(new RepositoryItemButtonEdit()) { }

        protected ButtonEdit(RepositoryItemButtonEdit properties) : base(properties)
        {
            buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
            Controls.Add(buttonPanel);
            buttonPanel.SendToBack();
            Inner.BringToFront();
            if (properties.Buttons.Count == 0 && AddDefaultButton) properties.Buttons.Add(new EditorButton(DefaultButtonKind));
            RebuildButtons();
        }

        protected virtual bool AddDefaultButton => true;
        protected virtual ButtonPredefines DefaultButtonKind => ButtonPredefines.Ellipsis;

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            RebuildButtons();
            // Any style other than Standard only makes the text read-only here. DevExpress hides
            // the text box altogether for HideTextEditor and leaves only the buttons.
            if (TextBox != null) TextBox.ReadOnly = Properties.ReadOnly || Properties.TextEditStyle != TextEditStyles.Standard;
        }

        private void RebuildButtons()
        {
            if (buttonPanel == null) return;
            buttonPanel.SuspendLayout();
            foreach (Control c in buttonPanel.Controls) c.Dispose();
            buttonPanel.Controls.Clear();
            foreach (EditorButton editorButton in Properties.Buttons)
            {
                if (!editorButton.Visible) continue;
                if (Inner is ComboBox && (editorButton.Kind == ButtonPredefines.Combo || editorButton.Kind == ButtonPredefines.DropDown)) continue;
                var b = new Button
                {
                    Text = editorButton.DisplayText, Tag = editorButton, Enabled = editorButton.Enabled && Enabled, Margin = Padding.Empty,
                    Width = editorButton.Width > 0 ? editorButton.Width : 20, Height = Math.Max(18, Height - 2), FlatStyle = FlatStyle.Flat, TabStop = false,
                    Image = editorButton.Image ?? editorButton.ImageOptions.Image
                };
                if (!string.IsNullOrEmpty(editorButton.Caption)) b.AutoSize = true;
                b.FlatAppearance.BorderSize = 0;
                b.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) OnButtonPressed(editorButton); };
                b.Click += (s, e) => OnButtonClick(editorButton);
                buttonPanel.Controls.Add(b);
            }
            buttonPanel.ResumeLayout();
        }

        protected virtual void OnButtonPressed(EditorButton button)
        {
            var e = new ButtonPressedEventArgs(button);
            Properties.RaiseButtonPressed(this, e);
            ButtonPressed?.Invoke(this, e);
        }

        protected virtual void OnButtonClick(EditorButton button)
        {
            button.RaiseClick();
            var e = new ButtonPressedEventArgs(button);
            Properties.RaiseButtonClick(this, e);
            ButtonClick?.Invoke(this, e);
        }

        public void PerformClick(EditorButton button) => OnButtonClick(button);
    }

    /// <summary>A multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit())
        {
            var box = (TextBox)Inner;
            box.Multiline = true;
            box.ScrollBars = ScrollBars.Vertical;
            box.WordWrap = true;
            box.AcceptsReturn = true;
            Height = 96;
        }
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        public string[] Lines { get => ((TextBox)Inner).Lines; set => EditValue = string.Join(Environment.NewLine, value ?? new string[0]); }
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (Inner is TextBox box) { box.ScrollBars = Properties.ScrollBars; box.WordWrap = Properties.WordWrap; box.AcceptsTab = Properties.AcceptsTab; box.AcceptsReturn = Properties.AcceptsReturn; }
        }
    }
}
