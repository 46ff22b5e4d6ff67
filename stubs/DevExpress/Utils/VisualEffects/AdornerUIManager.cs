// Stand-in for the DevExpress WinForms library (DevExpress.Utils.VisualEffects), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.VisualEffects
{
    public abstract class AdornerElement : IDisposable
    {
        /// <summary>What the element is attached to: a control, or a bar or item shown in a control.</summary>
        public object TargetElement { get; set; }
        public bool Visible { get; set; } = true;
        internal AdornerUIManager Manager { get; set; }
        internal abstract void Paint(Graphics g, Point origin);
        public void Dispose() { Manager?.Elements.Remove(this); Manager = null; }
    }

    public class BadgeProperties
    {
        public Point Offset { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Location is only stored in this stub, and the badge is centred on the target's top-left
        /// corner plus Offset. DevExpress aligns the badge to its target by Location.
        /// </summary>
        public ContentAlignment Location { get; set; } = ContentAlignment.TopLeft;
        public Color BackColor { get; set; } = Color.Red;
        public Color ForeColor { get; set; } = Color.White;
    }

    /// <summary>A small marker drawn at Offset from its target's top-left corner.</summary>
    public class Badge : AdornerElement
    {
        public BadgeProperties Properties { get; } = new BadgeProperties();
        internal override void Paint(Graphics g, Point origin)
        {
            var p = new Point(origin.X + Properties.Offset.X, origin.Y + Properties.Offset.Y);
            var text = Properties.Text ?? string.Empty;
            var size = text.Length == 0 ? new Size(8, 8) : TextRenderer.MeasureText(text, Control.DefaultFont) + new Size(4, 0);
            var r = new Rectangle(p.X - size.Width / 2, p.Y - size.Height / 2, size.Width, size.Height);
            using (var b = new SolidBrush(Properties.BackColor)) g.FillEllipse(b, r);
            if (text.Length > 0) TextRenderer.DrawText(g, text, Control.DefaultFont, r, Properties.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    public class AdornerElementCollection : List<AdornerElement>
    {
        private readonly AdornerUIManager owner;
        internal AdornerElementCollection(AdornerUIManager owner) { this.owner = owner; }
        public new void Add(AdornerElement element) { base.Add(element); element.Manager = owner; owner.Refresh(); }
        public new bool Remove(AdornerElement element) { var r = base.Remove(element); owner.Refresh(); return r; }
        public void AddRange(AdornerElement[] elements) { foreach (var e in elements) Add(e); }
    }

    /// <summary>Draws adorner elements (badges) over the owner form after it paints.</summary>
    public class AdornerUIManager : Component, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        private ContainerControl owner;
        private int updateCount;
        public AdornerUIManager() { Elements = new AdornerElementCollection(this); }
        public AdornerUIManager(IContainer container) : this() { container?.Add(this); }
        public AdornerElementCollection Elements { get; }

        public ContainerControl Owner
        {
            get => owner;
            set
            {
                if (owner != null) owner.Paint -= Owner_Paint;
                owner = value;
                if (owner != null) owner.Paint += Owner_Paint;
                Refresh();
            }
        }

        public void BeginUpdate() => updateCount++;
        public void EndUpdate() { if (updateCount > 0) updateCount--; Refresh(); }
        internal void Refresh() { if (updateCount == 0) owner?.Invalidate(true); }

        private void Owner_Paint(object sender, PaintEventArgs e)
        {
            foreach (var element in Elements)
            {
                if (!element.Visible) continue;
                var origin = Point.Empty;
                // In this stub, a target that is not a control with a created handle, such as a
                // bar item, leaves the badge at the owner's top-left corner. DevExpress places the
                // badge on that element.
                if (element.TargetElement is Control c && c.IsHandleCreated) origin = owner.PointToClient(c.PointToScreen(Point.Empty));
                element.Paint(e.Graphics, origin);
            }
        }
    }
}
