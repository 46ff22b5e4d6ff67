using RenveFen.Tracer.Serilog.Adapters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.Pdf;
using System.Drawing;

namespace RenveFen.Utilities.PDFReports
{
    /// <summary>
    /// Static helpers for reading page counts and images from PDFs and for adding read-only,
    /// formatted text fields to a loaded PdfDocumentProcessor.
    /// </summary>
    public static class PDFFileUtils
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(PDFFileUtils));

        /// <summary>
        /// returns the total number of pages of this PDF file
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        public static int GetTotalPDFPageCount(MemoryStream fileData)
        {
            // Each call makes and disposes its own processor, so the caller keeps ownership of the
            // stream and must reset its position if it reads it again.
            PdfDocumentProcessor processor = new PdfDocumentProcessor();

            try
            {
                processor.LoadDocument(fileData);
                return processor.Document.Pages.Count;
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is kept, so its type and stack trace
                // are lost to callers.
                throw new Exception("Failed to open file, e=" + ex.Message);
            }
            finally
            {
                if (processor != null)
                    processor.Dispose();
            }
        }

        /// <summary>
        /// gets a scaled image, 'Scale' times the native size, of the requested page within the pdf document
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="pageNumber"></param>
        /// <param name="Scale"></param>
        /// <returns></returns>
        public static Image GetPageImageFromPDF(MemoryStream fileData, int pageNumber, float Scale)
        {
            // pageNumber is zero-based here and is converted to the one-based form that
            // CreateBitmap expects further down.
            PdfDocumentProcessor processor = new PdfDocumentProcessor();

            try
            {
                processor.LoadDocument(fileData);
                double pageHeight = processor.Document.Pages[pageNumber].CropBox.Height;
                double pageWidth = processor.Document.Pages[pageNumber].CropBox.Width;
                // The longer side sets the bitmap's largest dimension, so portrait and landscape
                // pages come out at the same maximum size. For example, a 612 x 792 point page at
                // Scale 2 gives 1584.
                double imageSize = (pageHeight > pageWidth) ? pageHeight : pageWidth;            //take the larger direction as we should always aspect rotate

                // Scale is a multiplier on the size in points, so a Scale of 1 gives one pixel per
                // point.
                imageSize *= Scale;            //scale the image size

                //points are 72 per inch @ 100% scale
                Image rtnValue = processor.CreateBitmap(pageNumber + 1, (int)imageSize);
                return rtnValue;
            }
            catch
            {
                // Any failure, including a page index out of range, returns null instead of
                // throwing, so callers have to check for null.
                return null;
            }
            finally
            {
                if (processor != null)
                    processor.Dispose();
            }
        }

        /// <summary>
        /// a test to get field info from a pdf form
        /// </summary>
        public static List<PDFFieldDefinition> LeachFieldsFromPDF(string filename)
        {
            // An empty or null name skips loading entirely and returns null.
            if ((filename != "") && (filename != null))
            {
                PdfDocumentProcessor processor = new PdfDocumentProcessor();

                try
                {
                    processor.LoadDocument(filename);

                    var formFields = from field in processor.Document.AcroForm.Fields.OfType<PdfAcroFormTextBoxField>()
                        select field;

                    foreach (PdfAcroFormTextBoxField field in formFields)
                    {
                        PdfRectangle rect = field.Rectangle;
                        double pageHeight = processor.Document.Pages[field.PageNumber].CropBox.Top;
                        double pageLeft = processor.Document.Pages[field.PageNumber].CropBox.Left;
                    }

                    // Every path through this method returns null.
                    return null;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    if (processor != null)
                        processor.Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// formats the incoming string per the input string
        /// </summary>
        /// <param name="displayText"></param>
        /// <param name="formatString"></param>
        /// <returns></returns>
        private static string GetFormattedString(string displayText, string formatString)
        {
            string rtnValue = displayText;          //initialize to the input string
            // A null displayText or formatString throws here because .Length is read without a
            // null check.
            if (displayText.Length == 0) return displayText;        //blank strings go back
            if (formatString.Length == 0) return rtnValue;        //blank format strings go back unformatted

            //first lets see if this is a number string
            double? asDouble = displayText.FormatNumberStringToInvariantCulture();
            // A number check comes before the date check, so strings that parse as both, such as
            // "2024", are formatted as numbers.
            if (asDouble.HasValue)
            {
                try
                {
                    //check for decimal place count
                    if ((asDouble > 0) && (asDouble < 1) && (GetDecimalCount((decimal)asDouble.Value) > 5))
                    {
                        //scientific notation for tiny numbers
                        rtnValue = asDouble.Value.ToString("0.###E0", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        //normal formatting
                        rtnValue = asDouble.Value.ToString(formatString, CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    // The error text is returned in place of the value, so it is printed on the
                    // form instead of an exception being raised.
                    rtnValue = "#Error: Bad Formatting String";
                }

                return rtnValue;
            }

            //now lets see if this is a date string
            DateTime checkdt;
            if (DateTime.TryParse(displayText, CultureInfo.InvariantCulture, DateTimeStyles.None, out checkdt))
            {
                try
                {
                    // This uses the current culture, unlike the invariant culture used for
                    // numbers.
                    rtnValue = checkdt.ToString(formatString);
                }
                catch
                {
                    rtnValue = "#Error: Bad Formatting String";
                }
            }

            // Text that is neither a number nor a date is returned unchanged.
            return rtnValue;
        }

        /// <summary>
        /// returns the number of decimals past the decimal place
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static int GetDecimalCount(decimal value)
        {
            // For example, 1.2300m holds a scale of 4, so trailing zeros count toward the total.
            int decimalCount = BitConverter.GetBytes(decimal.GetBits(value)[3])[2];     //the scale factor of a decimal is held in bits 16-23 of its 4th element, i.e. its 3rd byte

            return decimalCount;
        }


        /// <summary>
        /// puts in a form field
        /// </summary>
        /// <param name="processor"></param>
        /// <param name="fieldName"></param>
        /// <param name="pageNumber"></param>
        /// <param name="bounds"></param>
        /// <param name="displayText"></param>
        /// <param name="outputAlignment"></param>
        /// <param name="formatString"></param>
        public static void AddFieldToDocument(PdfDocumentProcessor processor
                , string fieldName
                , int pageNumber
                , Rectangle bounds
                , string displayText
                , PDFReportDefinition.OutputAlignments outputAlignment
                , string formatString
        )
        {
            // The offset is tuned for the 8.2 point font below, so changing the font size likely
            // needs a new offset.
            float manualYOffsetPoints = 2.2f;  // at 8.2 font size

            // pageNumber is zero-based for Pages but is passed plus 1 to the field constructor.
            double pageHeight = processor.Document.Pages[pageNumber].CropBox.Height;
            double pageLeft = processor.Document.Pages[pageNumber].CropBox.Left;

            string drawText = GetFormattedString(displayText, formatString);            //handles the case where a string is passed expecting it to handle those, else returns the raw string

            PdfRectangle rect = PDFReportUtils.GetPDFRect(pageLeft, pageHeight, 0, 0, bounds, manualYOffsetPoints);
            PdfAcroFormTextBoxField fld = new PdfAcroFormTextBoxField(fieldName, pageNumber + 1, rect) 
                                        { Text = drawText 
                                        , Appearance = { FontFamily = "Courier", FontSize = 8.2f }
                                        , ToolTip = displayText                 //raw display text goes into the tooltip
                                        , ReadOnly = true
                                        };

            switch (outputAlignment)
            {
                case PDFReportDefinition.OutputAlignments.Left:
                    fld.TextAlignment = PdfAcroFormStringAlignment.Left;
                    break;
                case PDFReportDefinition.OutputAlignments.Center:
                    fld.TextAlignment = PdfAcroFormStringAlignment.Center;
                    break;
                case PDFReportDefinition.OutputAlignments.Right:
                    fld.TextAlignment = PdfAcroFormStringAlignment.Right;
                    break;
                default:
                    // Only the three named alignments are accepted, and the check runs before the
                    // field is added, so an invalid value leaves the document unchanged.
                    throw new ArgumentOutOfRangeException(nameof(outputAlignment), outputAlignment, null);
            }

            processor.AddFormFields(fld);
        }

        /// <summary>
        /// puts in a form field for a table cell
        /// </summary>
        /// <param name="processor"></param>
        /// <param name="table"></param>  
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="displayText"></param>
        /// <param name="formatString"></param>
        public static void AddTableCellToDocument(PdfDocumentProcessor processor
                , PDFTableDefinition table
                , int row
                , int col
                , string displayText
                , string formatString
        )
        {
            int pageNumber = table.PageNumber;

            string drawText = GetFormattedString(displayText, formatString);            //handles the case where a string is passed expecting it to handle those, else returns the raw string

            double pageHeight = processor.Document.Pages[pageNumber].CropBox.Height;
            double pageLeft = processor.Document.Pages[pageNumber].CropBox.Left;
            Rectangle tableCellRect = table.GetPDFCellBounds(col, row);
            PdfRectangle rect = PDFReportUtils.GetPDFRect(pageLeft, pageHeight, table.Bounds.Left, table.Bounds.Top, tableCellRect, 2.2f);
            // Field names take the form name_col_row, for example "Sales_2_5". Field names need to
            // be unique, so two tables with the same Name on one document would clash.
            PdfAcroFormTextBoxField fld = new PdfAcroFormTextBoxField(table.Name + "_" + col.ToString() + "_" + row.ToString(), table.PageNumber + 1, rect) 
                                        { Text = drawText 
                                        , Appearance = { FontFamily = "Courier", FontSize = 8.2f }
                                        , ToolTip = displayText
                                        , ReadOnly = true};

            // Alignment comes from the column definition, and col must be a valid index into
            // Columns.
            switch (table.Columns[col].ColumnAlignment)
            {
                case PDFReportDefinition.OutputAlignments.Left:
                    fld.TextAlignment = PdfAcroFormStringAlignment.Left;
                    break;
                case PDFReportDefinition.OutputAlignments.Center:
                    fld.TextAlignment = PdfAcroFormStringAlignment.Center;
                    break;
                case PDFReportDefinition.OutputAlignments.Right:
                    fld.TextAlignment = PdfAcroFormStringAlignment.Right;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            processor.AddFormFields(fld);
        }

        /// <summary>
        /// formats the incoming number string to an invariant culture double value or null if not a number
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static double? FormatNumberStringToInvariantCulture(this string text)
        {
            double val;
            double? rtnValue = null;

            // try the current locale first, then the invariant culture
            if (Double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out val))
            {
                rtnValue = val;
                return rtnValue;
            }

            if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
            {
                rtnValue = val;
                return rtnValue;
            }

            // Also reached when text is null, because TryParse returns false for null.
            return null;
        }
    }
}
