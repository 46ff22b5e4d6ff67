// Stand-in for the DevExpress WinForms library (group header buttons: DevExpress.XtraEditors.ButtonPanel / ButtonsPanelControl), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.XtraEditors.ButtonPanel
{
    public interface IBaseButton
    {
        IButtonProperties Properties { get; }
    }

    public interface IButtonProperties
    {
        string Caption { get; set; }
        string ToolTip { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        bool Checked { get; set; }
        object Tag { get; set; }
        DevExpress.XtraBars.Docking2010.ButtonStyle Style { get; set; }
        int GroupIndex { get; set; }
    }

    /// <summary>Header buttons of a group or panel; Changed lets the owner rebuild them.</summary>
    public class BaseButtonCollection : IEnumerable<IBaseButton>, IEnumerable
    {
        private readonly List<IBaseButton> buttons = new List<IBaseButton>();
        public event EventHandler Changed;
        public int Count => buttons.Count;
        public IBaseButton this[int index] => buttons[index];
        /// <summary>The button with this caption (null when there is none).</summary>
        public IBaseButton this[string caption] => buttons.Find(b => b.Properties?.Caption == caption);
        public void Add(IBaseButton button) { buttons.Add(button); Changed?.Invoke(this, EventArgs.Empty); }
        public void AddRange(IBaseButton[] items) { buttons.AddRange(items); Changed?.Invoke(this, EventArgs.Empty); }
        public void Clear() { buttons.Clear(); Changed?.Invoke(this, EventArgs.Empty); }
        public IEnumerator<IBaseButton> GetEnumerator() => buttons.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => buttons.GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    using DevExpress.XtraEditors.ButtonPanel;

    public class ButtonImageOptions
    {
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
        public int ImageIndex { get; set; } = -1;
    }

    public class ButtonProperties : IButtonProperties
    {
        public string Caption { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool Checked { get; set; }
        public object Tag { get; set; }
        public bool UseCaption { get; set; }
        public bool UseImage { get; set; }
        public DevExpress.XtraBars.Docking2010.ButtonStyle Style { get; set; }
        public int GroupIndex { get; set; } = -1;
        public ButtonImageOptions ImageOptions { get; set; } = new ButtonImageOptions();
    }

    /// <summary>A button in a group header: its caption, image, style (push or check) and state.</summary>
    public class GroupBoxButton : IBaseButton
    {
        public GroupBoxButton() { }
        /// <summary>
        /// The width and superTip arguments are ignored in this stub, unlike DevExpress, where they
        /// set the button's width and its super tooltip.
        /// </summary>
        public GroupBoxButton(string caption, bool useCaption, ButtonImageOptions imageOptions, DevExpress.XtraBars.Docking2010.ButtonStyle style, string toolTip, int width, bool enabled, object superTip, bool visible, bool isChecked, bool useImage, object tag, int groupIndex)
        {
            var p = (ButtonProperties)Properties;
            p.Caption = caption; p.UseCaption = useCaption; p.ImageOptions = imageOptions ?? new ButtonImageOptions(); p.Style = style; p.ToolTip = toolTip;
            p.Enabled = enabled; p.Visible = visible; p.Checked = isChecked; p.UseImage = useImage; p.Tag = tag; p.GroupIndex = groupIndex;
        }
        public IButtonProperties Properties { get; } = new ButtonProperties();
        public string Caption { get => Properties.Caption; set => Properties.Caption = value; }
        public bool Checked { get => Properties.Checked; set => Properties.Checked = value; }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    public enum ButtonStyle { PushButton, CheckButton }

    public delegate void BaseButtonEventHandler(object sender, BaseButtonEventArgs e);

    public class BaseButtonEventArgs : EventArgs
    {
        public BaseButtonEventArgs(DevExpress.XtraEditors.ButtonPanel.IBaseButton button) { Button = button; }
        public DevExpress.XtraEditors.ButtonPanel.IBaseButton Button { get; }
    }
}
