// Stand-in for the DevExpress WinForms library (DevExpress.XtraPdfViewer), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Pdf;
using DevExpress.XtraBars;

namespace DevExpress.XtraPdfViewer
{
    public enum PdfPopupMenuKind { PageContent, Thumbnails, Bookmarks, Attachments, TextMarkupAnnotation }

    public class PdfFormFieldFocusEventArgs : EventArgs
    {
        public PdfFormFieldFocusEventArgs(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; }
    }
    public delegate void PdfFormFieldFocusEventHandler(object sender, PdfFormFieldFocusEventArgs e);

    public class PdfPopupMenuShowingEventArgs : EventArgs
    {
        internal PdfPopupMenuShowingEventArgs(PdfPopupMenuKind kind, BarItemLinkCollection links) { PopupMenuKind = kind; ItemLinks = links; }
        public PdfPopupMenuKind PopupMenuKind { get; }
        public BarItemLinkCollection ItemLinks { get; }
    }
    public delegate void PdfPopupMenuShowingEventHandler(object sender, PdfPopupMenuShowingEventArgs e);

    /// <summary>
    /// Shows the pages of a PDF one under another (rendered by PdfDocumentProcessor). A click inside a form field's widget
    /// raises FormFieldGotFocus; a right click raises PopupMenuShowing and shows the menu's items.
    /// </summary>
    public class PdfViewer : ScrollableControl
    {
        private readonly PdfDocumentProcessor processor = new PdfDocumentProcessor();
        private readonly List<(Bitmap image, Rectangle bounds, PdfRectangle crop)> pages = new List<(Bitmap, Rectangle, PdfRectangle)>();
        private readonly PopupMenu menu = new PopupMenu();
        private const int Gap = 10;

        public PdfViewer()
        {
            AutoScroll = true;
            BackColor = SystemColors.AppWorkspace;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
        }

        public event PdfFormFieldFocusEventHandler FormFieldGotFocus;
        public event PdfPopupMenuShowingEventHandler PopupMenuShowing;
        public string DocumentFilePath { get; private set; }
        public int PageCount => pages.Count;
        /// <summary>
        /// Setting the zoom does not re-render the pages in this stub. The new factor applies only
        /// at the next load or resize, whereas DevExpress rezooms the view at once.
        /// </summary>
        public float ZoomFactor { get; set; } = 100;
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public int CurrentPageNumber { get { var y = -AutoScrollPosition.Y; var i = pages.FindIndex(p => p.bounds.Bottom >= y); return i < 0 ? 0 : i + 1; } set { if (value >= 1 && value <= pages.Count) AutoScrollPosition = new Point(0, pages[value - 1].bounds.Top); } }

        public void LoadDocument(string path) { DocumentFilePath = path; processor.LoadDocument(path); Render(); }
        public void LoadDocument(Stream stream) { processor.LoadDocument(stream); Render(); }
        public void CloseDocument() { Clear(); DocumentFilePath = null; Invalidate(); }

        private void Clear() { foreach (var p in pages) p.image.Dispose(); pages.Clear(); }

        private void Render()
        {
            Clear();
            var doc = processor.Document;
            var y = Gap;
            var width = Math.Max(200, ClientSize.Width - 2 * Gap);
            for (int i = 1; doc != null && i <= doc.Pages.Count; i++)
            {
                var crop = doc.Pages[i - 1].CropBox;
                var scale = ZoomFactor / 100f * 96f / 72f;
                var size = new Size((int)(crop.Width * scale), (int)(crop.Height * scale));
                Bitmap image;
                try { image = processor.CreateBitmap(i, Math.Max(size.Width, size.Height)); } catch (Exception) { image = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height)); }
                var bounds = new Rectangle(Gap + Math.Max(0, (width - size.Width) / 2), y, size.Width, size.Height);
                pages.Add((image, bounds, crop));
                y += size.Height + Gap;
            }
            AutoScrollMinSize = new Size(pages.Count == 0 ? 0 : pages.Max(p => p.bounds.Right) + Gap, y);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            foreach (var p in pages)
            {
                e.Graphics.FillRectangle(Brushes.White, p.bounds);
                e.Graphics.DrawImage(p.image, p.bounds);
                e.Graphics.DrawRectangle(Pens.Gray, p.bounds);
            }
        }

        /// <summary>The page (1-based) and the point in page coordinates (points, origin at the bottom left) under a client point.</summary>
        public PdfDocumentPosition GetDocumentPosition(PointF clientPoint)
        {
            var p = new PointF(clientPoint.X - AutoScrollPosition.X, clientPoint.Y - AutoScrollPosition.Y);
            for (int i = 0; i < pages.Count; i++)
            {
                var (image, bounds, crop) = pages[i];
                if (p.Y > bounds.Bottom + Gap / 2 && i < pages.Count - 1) continue;
                var sx = crop.Width / Math.Max(1, bounds.Width);
                var sy = crop.Height / Math.Max(1, bounds.Height);
                var x = crop.Left + (p.X - bounds.Left) * sx;
                var y = crop.Top - (p.Y - bounds.Top) * sy;
                return new PdfDocumentPosition(i + 1, new PdfPoint(x, y));
            }
            return new PdfDocumentPosition(1, new PdfPoint(0, 0));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (pages.Count == 0) return;
            var position = GetDocumentPosition(e.Location);
            var page = processor.Document.Pages[position.PageNumber - 1];
            var widget = page.Annotations.OfType<PdfWidgetAnnotation>().FirstOrDefault(a => a.Rect.Contains(position.Point));
            if (widget?.InteractiveFormField != null) FormFieldGotFocus?.Invoke(this, new PdfFormFieldFocusEventArgs(widget.InteractiveFormField.Name));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right) return;
            menu.ClearLinks();
            var args = new PdfPopupMenuShowingEventArgs(PdfPopupMenuKind.PageContent, menu.ItemLinks);
            PopupMenuShowing?.Invoke(this, args);
            if (menu.ItemLinks.Count > 0) menu.ShowPopup(PointToScreen(e.Location));
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); if (pages.Count > 0 && processor.Document != null) Render(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Clear(); processor.Dispose(); menu.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
