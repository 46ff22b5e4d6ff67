/*
 * Extends PrintDocument with four nullable layout settings: page count, fit-to-across, fit-to-down
 * and landscape. They sit in backing fields behind plain get/set properties that store null or any
 * value as given, with no checks.
 */
using System.Drawing.Printing;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Components
{
    public class PagedPrintDocument : PrintDocument
    {
        private int? _pageCount;
        public int? PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; }
        }

        private int? _fitToAcross;
        public int? FitToAcross
        {
            get { return _fitToAcross; }
            set { _fitToAcross = value; }
        }

        private int? _fitToDown;
        public int? FitToDown
        {
            get { return _fitToDown; }
            set { _fitToDown = value; }
        }

        private bool? _landscape;
        public bool? Landscape
        {
            get { return _landscape; }
            set { _landscape = value; }
        }
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(PagedPrintDocument));
    }
}
