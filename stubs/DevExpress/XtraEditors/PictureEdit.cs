// Stand-in for the DevExpress WinForms library (PictureEdit), written from the project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public enum PictureStoreMode { Default, Image, ByteArray }

    public class PictureEditOptionsMask
    {
        public Size Size { get; set; }
        public PictureEditMaskType MaskType { get; set; }
    }
    public enum PictureEditMaskType { None, Circle, RoundedRect, Custom }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private PictureSizeMode sizeMode;
        public PictureSizeMode SizeMode { get => sizeMode; set { sizeMode = value; OnPropertiesChanged(); } }
        public bool ShowMenu { get; set; } = true;
        public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }
        public DefaultBoolean ShowEditMenuItem { get; set; }
        public Size SvgImageSize { get; set; }
        public double ZoomPercent { get; set; } = 100;
        public PictureEditOptionsMask OptionsMask { get; } = new PictureEditOptionsMask();
        public PictureStoreMode PictureStoreMode { get; set; }
        public ContentAlignment PictureAlignment { get; set; } = ContentAlignment.MiddleCenter;
        public override Control CreateEditor() { var e = new PictureEdit(); e.Properties.Assign(this); return e; }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A picture box editor: EditValue is the image (or its bytes, as given); SizeMode maps to the picture box modes.</summary>
    public class PictureEdit : PictureBox
    {
        private object editValue;
        public PictureEdit()
        {
            Properties.OwnerEdit = this;
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
            Properties.Appearance.Changed += (s, e) => Properties.Appearance.ApplyTo(this);
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public RepositoryItemPictureEdit Properties { get; } = new RepositoryItemPictureEdit();
        public IStyleController StyleController { get; set; }
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        [Bindable(true)]
        public object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) return;
                var changing = new ChangingEventArgs(editValue, value);
                EditValueChanging?.Invoke(this, changing);
                if (changing.Cancel) return;
                editValue = changing.NewValue;
                base.Image = ToImage(editValue);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public new Image Image { get => base.Image; set => EditValue = value; }

        private static Image ToImage(object value)
        {
            switch (value)
            {
                case Image image: return image;
                case byte[] bytes when bytes.Length > 0:
                    try { using (var ms = new MemoryStream(bytes)) return new Bitmap(Image.FromStream(ms)); } catch (ArgumentException) { return null; }
                // SVG images are rendered once at a fixed 64 by 64 pixels here, whatever
                // Properties.SvgImageSize holds, whereas the library sizes vector images by
                // SvgImageSize.
                case DevExpress.Utils.Svg.SvgImage svg: return svg.Render(new Size(64, 64));
                default: return null;
            }
        }

        private void ApplyProperties()
        {
            switch (Properties.SizeMode)
            {
                case PictureSizeMode.Stretch: case PictureSizeMode.StretchHorizontal: case PictureSizeMode.StretchVertical: SizeMode = PictureBoxSizeMode.StretchImage; break;
                // Squeeze is mapped to Zoom, so a small image is enlarged to fill the box; the
                // library's Squeeze keeps an image that fits at its own size and only shrinks
                // larger ones.
                case PictureSizeMode.Zoom: case PictureSizeMode.Squeeze: SizeMode = PictureBoxSizeMode.Zoom; break;
                default: SizeMode = PictureBoxSizeMode.Normal; break;
            }
            if (Properties.BorderStyle == BorderStyles.NoBorder) BorderStyle = System.Windows.Forms.BorderStyle.None;
        }

        /// <summary>Asks for an image file and shows it.</summary>
        public void LoadImage()
        {
            if (Properties.ReadOnly) return;
            using (var dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.ico|All files|*.*" })
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) EditValue = Properties.PictureStoreMode == PictureStoreMode.ByteArray ? (object)File.ReadAllBytes(dialog.FileName) : Image.FromFile(dialog.FileName);
        }
    }
}
