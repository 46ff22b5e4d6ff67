/*
 * Shows a PDF in a DevExpress viewer with every form widget flagged read-only, then adds hover
 * tooltips and a copy item to the page context menu. The constructor loads the incoming bytes into
 * a document processor, sets the flags, saves a copy and hands that copy to the viewer. It keeps
 * the processor for field lookups. Focus events store the focused field's alternate name, which
 * the context-menu button shows and copies. Mouse moves hit-test the processor's annotations and
 * keep at most one tooltip open, and its Disposed handler clears the tracking state.
 */
using DevExpress.Pdf;
using DevExpress.XtraPdfViewer;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.PDFReports
{
    /// <summary>
    /// Adds a "Copy Field Value" item to the page content context menu in a DevExpress PDF viewer control,
    /// makes the form fields read-only and shows a field's alternate name as a tooltip on hover.
    /// </summary>
    public class PDFCopyMenuHandler
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(PDFCopyMenuHandler));

        /// <summary>
        /// Starts as "" so the menu caption has text before any field gains focus. It holds the
        /// focused field's alternate name, not its value.
        /// </summary>
        private string selectedFieldFullValue;
        private PdfDocumentProcessor doc;
        private PdfViewer viewerReference;
        /// <summary>
        /// The widget the current tooltip belongs to. While the cursor stays on it, no new tooltip
        /// is made, even after the 1500 ms display ends.
        /// </summary>
        private PdfWidgetAnnotation currentToolTipAnchor;
        private IWin32Window forWindow;
        private ToolTip lastTip;

        public PDFCopyMenuHandler(IWin32Window window, PdfViewer pDfViewer, MemoryStream bytes)
        {
            using (logger.TraceMethodScope([("window", window), ("pDfViewer", pDfViewer), ("bytes", bytes)]))
            {
                selectedFieldFullValue = "";
                
                doc = new PdfDocumentProcessor();
                doc.LoadDocument(bytes);

                PdfAcroFormFacade AcroForm = doc.DocumentFacade.AcroForm;

                forWindow = window;

                foreach (PdfFormFieldFacade field in AcroForm.GetFields())
                {
                    foreach (PdfWidgetFacade row in field)
                    {
                        row.Flags |= PdfAnnotationFlags.ReadOnly;
                    }
                }

                // The viewer gets this saved copy, so it shows the read-only flags. The original
                // stream is only read by the processor.
                var readOnlyCopy = new MemoryStream();
                doc.SaveDocument(readOnlyCopy);
                // Saving leaves the position at the end, so it is rewound or the viewer would read
                // nothing.
                readOnlyCopy.Position = 0;
                pDfViewer.LoadDocument(readOnlyCopy);

                viewerReference = pDfViewer;

                pDfViewer.FormFieldGotFocus += new PdfFormFieldFocusEventHandler(pDfViewer_FormFieldGotFocus);
                pDfViewer.PopupMenuShowing += new PdfPopupMenuShowingEventHandler(pDfViewer_PopupMenuShowing);
                pDfViewer.MouseMove += new MouseEventHandler(PDfViewer_MouseMove);
            }
        }

        private void PDfViewer_MouseMove(object sender, MouseEventArgs e)
        {
            using (logger.TraceMethodScope([("sender", sender), ("e", e)]))
            {
                CheckToolTips();
            }
        }

        private void CheckToolTips()
        {
            using (logger.TraceMethodScope())
            {
                // Cursor.Position is in screen coordinates, so it is mapped to viewer client
                // coordinates before the document-space conversion.
                var cursorPos = viewerReference.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));

                var documetPos = viewerReference.GetDocumentPosition(new PointF(cursorPos.X, cursorPos.Y));

                var pdfDoc = doc.Document;

                bool found = false;

                // PageNumber is 1-based while Pages is indexed from 0, so page 1 maps to index 0.
                foreach (PdfAnnotation annot in pdfDoc.Pages[documetPos.PageNumber - 1].Annotations)
                {
                    if (annot.Rect.Contains(documetPos.Point) && annot is PdfWidgetAnnotation)
                    {
                        PdfWidgetAnnotation field = annot as PdfWidgetAnnotation;

                        if (currentToolTipAnchor == field)//already showing tooltip for this anchor
                        {
                            found = true;
                            break;
                        }

                        found = true;

                        if (lastTip != null)
                        {
                            // Disposing raises Tip_Disposed, which sets the anchor and lastTip to
                            // null.
                            lastTip.Hide(forWindow);
                            lastTip.Dispose();
                        }

                        // Leaves the anchor null after a field with no alternate name, so that
                        // field is checked again on the next move.
                        if (string.IsNullOrEmpty(field.InteractiveFormField.AlternateName))
                            break;

                        var toolTipWindow = new ToolTip();

                        toolTipWindow.Show(field.InteractiveFormField.AlternateName, forWindow, Cursor.Position.X + 50, Cursor.Position.Y, 1500);

                        toolTipWindow.Disposed += Tip_Disposed;

                        currentToolTipAnchor = field;

                        lastTip = toolTipWindow;

                        break;
                    }
                }

                // Resetting when no widget is under the cursor lets the tooltip show again when
                // the cursor returns to the same field.
                if (!found)
                {
                    currentToolTipAnchor = null;
                }
            }
        }

        private void Tip_Disposed(object sender, EventArgs e)
        {
            using (logger.TraceMethodScope([("sender", sender), ("e", e)]))
            {
                currentToolTipAnchor = null;
                lastTip = null;
            }
        }

        private void pDfViewer_PopupMenuShowing(object sender, PdfPopupMenuShowingEventArgs e)
        {
            using (logger.TraceMethodScope([("sender", sender), ("e", e)]))
            {
                //intercept page content menu item generation
                if (e.PopupMenuKind == PdfPopupMenuKind.PageContent)
                {
                    var copyValueBarButton = new DevExpress.XtraBars.BarButtonItem();

                    copyValueBarButton.Caption = "Copy Field Value: " + this.selectedFieldFullValue;

                    e.ItemLinks.Insert(0, copyValueBarButton);

                    copyValueBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(CopyValueBarButton_ItemClick);
                }
            }
        }


        private void CopyValueBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (logger.TraceMethodScope([("sender", sender), ("e", e)]))
            {
                // Clipboard.SetText rejects null or empty text, so nothing is copied until a
                // focused field supplies a non-empty alternate name.
                if (!string.IsNullOrEmpty(this.selectedFieldFullValue))
                    Clipboard.SetText(this.selectedFieldFullValue);
            }
        }


        private void pDfViewer_FormFieldGotFocus(object sender, PdfFormFieldFocusEventArgs e)
        {
            using (logger.TraceMethodScope([("sender", sender), ("e", e)]))
            {
                var fieldName = e.FieldName;

                // The lookup uses the processor's document, which the viewer's copy was saved
                // from, so field names match.
                PdfAcroForm pdfForm = doc.Document.AcroForm;

                var field = pdfForm.GetFormField(fieldName);

                selectedFieldFullValue = field.AlternateName;
            }
        }
    }
}
