// Stand-in for the DevExpress WinForms library (DevExpress.LookAndFeel), written from the project's callers.
using System;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }

    /// <summary>Skin and style choice of a control or of the application; the stand-in keeps the values and raises StyleChanged.</summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        private string skinName = "Office 2019 Colorful";
        private LookAndFeelStyle style = LookAndFeelStyle.Skin;
        public event EventHandler StyleChanged;
        public string SkinName { get => skinName; set { skinName = value; StyleChanged?.Invoke(this, EventArgs.Empty); } }
        public string ActiveSkinName => UseDefaultLookAndFeel && this != Default ? Default.SkinName : skinName;
        public LookAndFeelStyle Style { get => style; set { style = value; StyleChanged?.Invoke(this, EventArgs.Empty); } }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public string ActiveSvgPaletteName { get; private set; } = "";
        public void SetSkinStyle(string skinName) => SkinName = skinName;
        public void SetSkinStyle(string skinName, string paletteName) { ActiveSvgPaletteName = paletteName ?? ""; SkinName = skinName; }
        public void SetDefaultStyle() { UseDefaultLookAndFeel = true; }
    }

    /// <summary>Colours of the active skin for the common meanings of a text.</summary>
    public static class DXSkinColors
    {
        public static class ForeColors
        {
            public static System.Drawing.Color Warning => System.Drawing.Color.DarkOrange;
        }
    }
}
