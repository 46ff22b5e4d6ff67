// Stand-in for the DevExpress WinForms library (small DevExpress.Utils types), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum ToolTipAnchor { Default, Object, Cursor }
    public enum ToolTipLocation { Default, BottomLeft, BottomCenter, BottomRight, TopLeft, TopCenter, TopRight, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }

    /// <summary>A keyboard shortcut; Keys.None means no shortcut.</summary>
    public class KeyShortcut
    {
        public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);
        public KeyShortcut() : this(Keys.None) { }
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
        public bool IsExist => Key != Keys.None;
        public override string ToString() => Key == Keys.None ? string.Empty : new KeysConverter().ConvertToString(Key);
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    /// <summary>A rich tooltip made of items; its text is the items' text joined by lines.</summary>
    public class SuperToolTip
    {
        public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();
        /// <summary>
        /// AllowHtmlText is only stored in this stub. Tooltips show the joined item text as plain
        /// text, and item images are not drawn, whereas DevExpress renders HTML tags and images.
        /// </summary>
        public bool AllowHtmlText { get; set; }
        public void Setup(SuperToolTipSetupArgs args)
        {
            Items.Clear();
            if (!string.IsNullOrEmpty(args.Title.Text)) Items.Add(new ToolTipTitleItem { Text = args.Title.Text });
            if (!string.IsNullOrEmpty(args.Contents.Text)) Items.Add(new ToolTipItem { Text = args.Contents.Text });
        }
        public override string ToString() => string.Join(Environment.NewLine, Items.ConvertAll(i => i.Text));
    }

    public class SuperToolTipSetupArgs
    {
        public ToolTipItem Title { get; } = new ToolTipItem();
        public ToolTipItem Contents { get; } = new ToolTipItem();
    }

    public class BaseToolTipItem { public string Text { get; set; } public ToolTipItemImageOptions ImageOptions { get; } = new ToolTipItemImageOptions(); }
    public class ToolTipItemImageOptions { public System.Drawing.Image Image { get; set; } public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; } public System.Drawing.Size SvgImageSize { get; set; } }
    public class ToolTipItem : BaseToolTipItem { public System.Drawing.Icon Icon { get; set; } }
    public class ToolTipTitleItem : BaseToolTipItem { }
    public class ToolTipSeparatorItem : BaseToolTipItem { }
}
