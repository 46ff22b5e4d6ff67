// Stand-in for the DevExpress library (DevExpress.Office.Utils): unit conversions between screen pixels and document units.
using System.Drawing;

namespace DevExpress.Office.Utils
{
    public static class Units
    {
        /// <summary>Document units are 1/300 inch.</summary>
        private const float DocumentsPerInch = 300f;

        public static PointF PixelsToDocuments(PointF point, float dpiX, float dpiY) =>
            new PointF(point.X * DocumentsPerInch / dpiX, point.Y * DocumentsPerInch / dpiY);
    }
}
