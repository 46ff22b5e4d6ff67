using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraPdfViewer;

namespace RenveFen.Client.Forms.PDFViewer
{
    /// <summary>
    /// Shows a PDF document (a report the server produced) in a window: SetFile(stream) then ShowDialog. The stream
    /// must stay open while the viewer shows it.
    /// </summary>
    public class PDFViewer : Form
    {
        private readonly PdfViewer pdfViewer;

        public PDFViewer()
        {
            Text = "RenveFen - Report";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(900, 1000);
            pdfViewer = new PdfViewer { Dock = DockStyle.Fill };
            Controls.Add(pdfViewer);
        }

        /// <summary>The viewer control, e.g. for a context menu that copies from it.</summary>
        public PdfViewer GetPdfViewer => pdfViewer;

        public void SetFile(MemoryStream pdfData)
        {
            pdfData.Position = 0;
            pdfViewer.LoadDocument(pdfData);
        }
    }
}
