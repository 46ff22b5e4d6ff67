// Stand-in for the DevExpress WinForms library (ColorEdit, ColorPickEdit), written from the project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemColorEdit : RepositoryItemButtonEdit
    {
        public Color AutomaticColor { get; set; } = Color.Black;
        public Color NullColor { get; set; } = Color.Empty;
        public bool ShowSystemColors { get; set; } = true;
        public override Control CreateEditor() { var e = new ColorEdit(); e.Properties.Assign(this); return e; }
        public override string GetDisplayText(DevExpress.Utils.FormatInfo format, object editValue) => editValue is Color c ? (c.IsNamedColor ? c.Name : $"{c.R}, {c.G}, {c.B}") : base.GetDisplayText(format, editValue);
    }
    public class RepositoryItemColorPickEdit : RepositoryItemColorEdit { public override Control CreateEditor() { var e = new ColorPickEdit(); e.Properties.Assign(this); return e; } }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A colour editor: the box shows the colour, the button opens the colour dialog.</summary>
    public class ColorEdit : ButtonEdit
    {
        public ColorEdit() : this(new RepositoryItemColorEdit()) { }
        protected ColorEdit(RepositoryItemColorEdit properties) : base(properties) { if (TextBox != null) TextBox.ReadOnly = true; }
        protected override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;
        public new RepositoryItemColorEdit Properties => (RepositoryItemColorEdit)base.Properties;
        public Color Color { get => EditValue is Color c ? c : Properties.NullColor; set => EditValue = value; }
        protected override object ParseFromText(string text) => EditValue;

        protected override void ShowValue(object value)
        {
            base.ShowValue(value);
            // The chosen colour fills the whole text box, with black or white text picked by
            // brightness, whereas the library's ColorEdit draws a small colour swatch beside the
            // colour's text.
            if (TextBox != null) { var c = value is Color col ? col : Color.Empty; TextBox.BackColor = c.IsEmpty ? SystemColors.Window : c; TextBox.ForeColor = c.IsEmpty || c.GetBrightness() > 0.5 ? Color.Black : Color.White; }
        }

        /// <summary>
        /// The button opens a WinForms ColorDialog here, not the library's drop-down colour
        /// palette.
        /// </summary>
        protected override void OnButtonClick(EditorButton button)
        {
            base.OnButtonClick(button);
            if (Properties.ReadOnly) return;
            using (var dialog = new ColorDialog { Color = Color.IsEmpty ? Properties.AutomaticColor : Color, FullOpen = true })
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) { UserChanged(dialog.Color); UpdateInner(); }
        }
    }

    public class ColorPickEdit : ColorEdit
    {
        public ColorPickEdit() : base(new RepositoryItemColorPickEdit()) { }
        public new RepositoryItemColorPickEdit Properties => (RepositoryItemColorPickEdit)base.Properties;
    }
}
