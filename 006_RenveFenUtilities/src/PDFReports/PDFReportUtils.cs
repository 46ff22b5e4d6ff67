using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Pdf;
using PDFPopulator;
namespace RenveFen.Utilities.PDFReports;

// Helper methods for working with PDF Report Definitions and related objects.
public static class PDFReportUtils
{
    // Extension method to get the number of pages in a PDF Report Definition.
    public static int PageCount(this PDFReportDefinition pDFReport)
    {
        return PDFFileUtils.GetTotalPDFPageCount(pDFReport.RawPDFData);
    }

    // Extension method to get a page image from a PDF Report Definition.
    public static Image PageImage(this PDFReportDefinition pDFReport, int PageNumber, float Scale)
    {
        return PDFFileUtils.GetPageImageFromPDF(pDFReport.RawPDFData, PageNumber, Scale);
    }

    // Extension method to render a PDF Report Definition to a PDF file with field and table source values populated.
    public static MemoryStream RenderToPDF(this PDFReportDefinition pdfReport, List<PDFReportDefinition> annexureSheets, List<Tuple<string, string>>? fieldSourceValues = null, List<Tuple<string, DataTable>>? tableSourceValues = null)
    {
        MemoryStream pdfDocumentStream = new MemoryStream();
        using (PdfDocumentProcessor pDFDocument = new PdfDocumentProcessor())
        {
            try
            {
                pDFDocument.LoadDocument(pdfReport.RawPDFData);
                if (fieldSourceValues != null)
                {
                    foreach (Tuple<string, string> t in fieldSourceValues)
                    {
                        // Values whose name matches no field definition are skipped without error.
                        PDFFieldDefinition? pdfField = pdfReport.PDFFields.FirstOrDefault(x => x.Name == t.Item1);
                        if (pdfField != null)
                        {
                            PDFFileUtils.AddFieldToDocument(pDFDocument, pdfField.Name, pdfField.PageNumber, pdfField.Bounds, t.Item2, pdfField.Alignment, pdfField.FormatString);
                        }
                    }
                }
                if (tableSourceValues != null)
                {
                    foreach (Tuple<string, DataTable> t in tableSourceValues)
                    {
                        PDFTableDefinition? pDfTable = pdfReport.PDFTables.FirstOrDefault(x => x.Name == t.Item1);
                        if (pDfTable != null)
                        {
                            DataTable dataTable = t.Item2;
                            for (int row = 0; row < dataTable.Rows.Count; row++)
                            {
                                // Rows beyond the table's capacity take the annex path in the else
                                // branch.
                                if (row < pDfTable.RowsCount)
                                {
                                    // Columns are read by position, so the DataTable must have at
                                    // least ColumnCount columns in the same order as the table
                                    // definition.
                                    for (int col = 0; col < pDfTable.ColumnCount; col++)
                                    {
                                        string? cellValue = dataTable.Rows[row].ItemArray[col].ToString();
                                        string? formatString = pDfTable.Columns[col].FormatString;
                                        PDFFileUtils.AddTableCellToDocument(pDFDocument, pDfTable, row, col, cellValue, formatString);
                                    }
                                }
                                else
                                {
                                    if (pDfTable.AnnexurePageName.Length == 0)
                                    {
                                        break; // No more rows can be added to the table and no annexure page has been defined, so no more rows can be processed
                                    }
                                    else
                                    {
                                        PDFReportDefinition? annexurePageReport = annexureSheets.FirstOrDefault(x => x.ReportGuid == pDfTable.AnnexurePageName);
                                        if (annexurePageReport == null)
                                        {
                                            break; // Annexure page definition does not exist, continue with next (empty) table
                                        }
                                        List<Tuple<string, DataTable>> annexureTables = new List<Tuple<string, DataTable>>();
                                        DataTable? copyAnnexureTable = dataTable.Copy();
                                        // Drops the rows already written into this table, so the
                                        // annex copy starts at the first overflowing row. Example:
                                        // 25 data rows and RowsCount 10 leave rows 10 to 24,
                                        // fifteen rows, for the annex.
                                        for (int i = 0; i < pDfTable.RowsCount; i++)
                                        {
                                            // Remove all rows that have been added to the table
                                            copyAnnexureTable.Rows.RemoveAt(0);
                                        }
                                        // Overflow rows always go to the first table of the annex
                                        // page definition, whatever its name.
                                        Tuple<string, DataTable> newTableSourceValue = new Tuple<string, DataTable>(annexurePageReport.PDFTables[0].Name, copyAnnexureTable);
                                        annexureTables.Add(newTableSourceValue);
                                        // Recursive call: if the annex table also overflows and
                                        // names an annex page, the render repeats until the rows
                                        // fit or no annex is found. The same field values are
                                        // passed so shared fields also appear on the annex.
                                        MemoryStream generatedPDF = RenderToPDF(annexurePageReport, annexureSheets, fieldSourceValues, annexureTables);
                                        using (PdfDocumentProcessor annexuretPDFDocument = new PdfDocumentProcessor())
                                        {
                                            generatedPDF.Position = 0;
                                            annexuretPDFDocument.LoadDocument(generatedPDF);
                                            // Every page of the rendered annex is
                                            // appended to this document.
                                            foreach (PdfPage annexurePage in annexuretPDFDocument.Document.Pages)
                                            {
                                                pDFDocument.Document.Pages.Add(annexurePage);
                                            }
                                            // The annex now holds every remaining row, so the loop
                                            // over this table stops here.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                pDFDocument.SaveDocument(pdfDocumentStream);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with only the message text, so the inner stack trace is
                // not kept.
                throw new Exception("Failed to build preview for " + pdfReport.ReportSourceFileName + ", e=" + ex.Message);
            }
        }
        // The stream is returned with its position left after the save, so a caller may need to
        // rewind it before reading.
        return pdfDocumentStream;
    }

    // Method to get a PDFRectangle based on left and top margins, offsets, rectangle and scaling ratio.
    public static PdfRectangle GetPDFRect(double pageLeft, double pageTop, int LeftOffset, int TopOffset, Rectangle rectangle, float scaled_Ratio)
    {
        // Converts image pixels to PDF points: offsets are added, then divided by the scale. The Y
        // axis is flipped because PDF measures up from the bottom. Example: pageTop 842, TopOffset
        // 0, Bottom 200, ratio 2 gives a lower edge of 842 - 100 = 742.
        return new PdfRectangle((double)((LeftOffset + rectangle.Left) / scaled_Ratio), pageTop - (TopOffset + rectangle.Bottom) / scaled_Ratio, (double)((LeftOffset + rectangle.Right) / scaled_Ratio), pageTop - (TopOffset + rectangle.Top) / scaled_Ratio);
    }

    // Method to find a rectangle based on a left click  point
    public static Rectangle FindRectFromPoint(PictureBox box, Point fromPoint)
    {
        var rect = new Rectangle(fromPoint.X, fromPoint.Y, 0, 0);
        var bitmap = box.Image as Bitmap;
        // The clicked pixel's colour is the fill colour; the scan stops in each direction where
        // the colour first changes.
        Color basecolour = bitmap.GetPixel(fromPoint.X, fromPoint.Y);
        Point left = GetBoundryFrom(bitmap, basecolour, fromPoint, -1, 0);
        // A point of (-1, -1) means the scan hit the image edge, and the caller then gets an empty
        // rectangle at the click point.
        if (left.X == -1 && left.Y == -1)
        {
            return rect;
        }
        Point right = GetBoundryFrom(bitmap, basecolour, fromPoint, 1, 0);
        if (right.X == -1 && right.Y == -1)
        {
            return rect;
        }
        Point top = GetBoundryFrom(bitmap, basecolour, fromPoint, 0, -1);
        if (top.X == -1 && top.Y == -1)
        {
            return rect;
        }
        Point bottom = GetBoundryFrom(bitmap, basecolour, fromPoint, 0, 1);
        if (bottom.X == -1 && bottom.Y == -1)
        {
            return rect;
        }
        // Width and height run from the first differing pixel on the left and top to that on the
        // right and bottom, so the border lines are included in the result.
        rect = new Rectangle(left.X, top.Y, right.X - left.X, bottom.Y - top.Y);
        return rect;
    }

    // Get the boundry from the point in the given direction, where the colour first differs from the base colour.
    public static Point GetBoundryFrom(Bitmap bitmap, Color basecolour, Point fromPoint, int xDirection, int yDirection)
    {
        Point scanpos = fromPoint;
        Point shift = new Point(xDirection, yDirection);
        // Colour comparison is exact, so anti-aliased or noisy pixels end the scan early.
        while (bitmap.GetPixel(scanpos.X, scanpos.Y) == basecolour)
        {
            scanpos.Offset(shift);
            // Reaching column or row 0 counts as hitting the edge, even though 0 is a valid pixel.
            if (scanpos.X <= 0)
            {
                return new Point(-1, -1);
            }
            if (scanpos.Y <= 0)
            {
                return new Point(-1, -1);
            }
            if (scanpos.X >= bitmap.Width)
            {
                return new Point(-1, -1);
            }
            if (scanpos.Y >= bitmap.Height)
            {
                return new Point(-1, -1);
            }
        }
        return scanpos;
    }

    // Extension method to get a unique field name based on the existing field names in the PDF Report Definition based on the specified name.
    public static string GetUniqueFieldName(this PDFReportDefinition pDFReport, string name)
    {
        List<string>? allKeys = pDFReport.PDFFields.Select(x => x.Name).ToList();
        return PDFDesignerUtils.GetUniqueName(name, allKeys);
    }

    // Extension method to get a unique table name based on the existing table names in the PDF Report Definition based on the specified name.
    public static string GetUniqueTableName(this PDFReportDefinition pDFReport, string name)
    {
        List<string>? allKeys = pDFReport.PDFTables.Select(x => x.Name).ToList();
        return PDFDesignerUtils.GetUniqueName(name, allKeys);
    }
}
