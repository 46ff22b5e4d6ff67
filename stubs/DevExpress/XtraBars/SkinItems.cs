// Stand-in for the DevExpress WinForms library (skin selector and toolbar list bar items), written from the project's callers.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    /// <summary>A sub-menu listing the skins; picking one sets the application's skin name.</summary>
    public class SkinDropDownButtonItem : BarSubItem
    {
        private static readonly string[] Skins = { "Office 2019 Colorful", "Office 2019 White", "Office 2019 Black", "The Bezier", "Basic" };
        public SkinDropDownButtonItem() { Caption = "Skins"; }
        internal override ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            var visual = (ToolStripDropDownItem)base.CreateVisual(link, inMenu);
            visual.DropDownOpening += (s, e) =>
            {
                visual.DropDownItems.Clear();
                foreach (var skin in Skins)
                {
                    var name = skin;
                    var item = new ToolStripMenuItem(name) { Checked = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName == name };
                    item.Click += (a, b) => DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(name);
                    visual.DropDownItems.Add(item);
                }
            };
            return visual;
        }
    }

    public class SkinRibbonGalleryBarItem : SkinDropDownButtonItem { }
    public class SkinPaletteRibbonGalleryBarItem : SkinDropDownButtonItem { }

    /// <summary>A sub-menu that lists the manager's bars with a check for each visible one.</summary>
    public class BarToolbarsListItem : BarSubItem
    {
        internal override ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            var visual = (ToolStripDropDownItem)base.CreateVisual(link, inMenu);
            visual.DropDownOpening += (s, e) =>
            {
                visual.DropDownItems.Clear();
                if (Manager == null) return;
                foreach (var bar in Manager.Bars)
                {
                    var b = bar;
                    var item = new ToolStripMenuItem(b.Text ?? b.BarName) { Checked = b.Visible };
                    item.Click += (x, y) => b.Visible = !b.Visible;
                    visual.DropDownItems.Add(item);
                }
            };
            return visual;
        }
    }
}
