// Stand-in for the DevExpress library (DevExpress.Pdf): geometry, annotations and AcroForm field types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Pdf
{
    public struct PdfPoint
    {
        public PdfPoint(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    /// <summary>A rectangle in page coordinates (origin bottom-left).</summary>
    public class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = Math.Min(left, right); Right = Math.Max(left, right);
            Bottom = Math.Min(bottom, top); Top = Math.Max(bottom, top);
        }
        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width => Right - Left;
        public double Height => Top - Bottom;
        public bool Contains(PdfPoint point) => point.X >= Left && point.X <= Right && point.Y >= Bottom && point.Y <= Top;
    }

    /// <summary>A position in a document: one-based page number and a point on that page.</summary>
    public class PdfDocumentPosition
    {
        public PdfDocumentPosition(int pageNumber, PdfPoint point) { PageNumber = pageNumber; Point = point; }
        public int PageNumber { get; }
        public PdfPoint Point { get; }
    }

    [Flags]
    public enum PdfAnnotationFlags { None = 0, Invisible = 1, Hidden = 2, Print = 4, NoZoom = 8, NoRotate = 16, NoView = 32, ReadOnly = 64, Locked = 128, ToggleNoView = 256, LockedContents = 512 }

    public enum PdfAcroFormStringAlignment { Left, Center, Right }

    /// <summary>An annotation of a page.</summary>
    public class PdfAnnotation
    {
        internal PdfAnnotation(PdfRectangle rect) { Rect = rect; }
        public PdfRectangle Rect { get; }
    }

    /// <summary>The form field a widget belongs to.</summary>
    public class PdfInteractiveFormField
    {
        internal PdfInteractiveFormField(string name, string alternateName) { Name = name; AlternateName = alternateName; }
        public string Name { get; }
        /// <summary>The field's tooltip text (/TU).</summary>
        public string AlternateName { get; }
    }

    /// <summary>The on-page widget of a form field.</summary>
    public class PdfWidgetAnnotation : PdfAnnotation
    {
        internal PdfWidgetAnnotation(PdfRectangle rect, PdfInteractiveFormField field) : base(rect) { InteractiveFormField = field; }
        public PdfInteractiveFormField InteractiveFormField { get; }
    }

    public class PdfAcroFormFieldAppearance
    {
        public string FontFamily { get; set; } = "Helvetica";
        public double FontSize { get; set; } = 12;
    }

    /// <summary>A form field to add to a document with PdfDocumentProcessor.AddFormFields.</summary>
    public abstract class PdfAcroFormField
    {
        protected PdfAcroFormField(string name, int pageNumber, PdfRectangle rectangle) { Name = name; PageNumber = pageNumber; Rectangle = rectangle; }
        public string Name { get; }
        /// <summary>One-based page number.</summary>
        public int PageNumber { get; }
        public PdfRectangle Rectangle { get; }
        public string ToolTip { get; set; }
        public bool ReadOnly { get; set; }
        public PdfAcroFormFieldAppearance Appearance { get; } = new PdfAcroFormFieldAppearance();
    }

    public class PdfAcroFormTextBoxField : PdfAcroFormField
    {
        public PdfAcroFormTextBoxField(string name, int pageNumber, PdfRectangle rectangle) : base(name, pageNumber, rectangle) { }
        public string Text { get; set; }
        public PdfAcroFormStringAlignment TextAlignment { get; set; }
    }
}
