/*
 * Holds the placement and formatting settings for one field on a PDF report page: a name, a
 * rectangle, an alignment, a format string, a page number and a text value. Each new instance gets
 * a fresh GUID string as its ID. Only assigning Name or Bounds raises DefinitionUpdated, so
 * listeners are not told when the other settings change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.PDFReports {
    using static PDFReportDefinition;

    public class PDFFieldDefinition {
        #region Class Data Members...
        static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(PDFFieldDefinition));
        #endregion

        #region Public Interface...
        /// <summary>
        /// Strings start empty rather than null, while Bounds, Alignment and PageNumber keep their
        /// type defaults, so PageNumber is 0 until it is set.
        /// </summary>
        public PDFFieldDefinition() {
            _name = "";
            ID = Guid.NewGuid().ToString();
            _formatString = "";
            DisplayValue = "";
            return;
        }

        #region Public Event Handling...
        /// <summary>
        /// Raised after each Name or Bounds assignment, even when the new value equals the old one,
        /// with this definition as sender and empty args.
        /// </summary>
        public event EventHandler DefinitionUpdated;
        #endregion

        /// <summary>
        /// Browsable(false) hides ID from property grids, but code can still set it, and setting it
        /// raises no event.
        /// </summary>
        [Browsable(false)]
        public string ID {
            get {
                return _id;
            }
            set {
                _id = value;
                return;
            }
        }
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
                return;
            }
        }
        public Rectangle Bounds {
            get {
                return _bounds;
            }
            set {
                _bounds = value;
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
                return;
            }
        }
        /// <summary>
        /// OutputAlignments resolves through the using static of PDFReportDefinition.
        /// </summary>
        public OutputAlignments Alignment {
            get {
                return _alignment;
            }
            set {
                _alignment = value;
                return;
            }
        }
        public string FormatString {
            get {
                return _formatString;
            }
            set {
                _formatString = value;
                return;
            }
        }
        public int PageNumber {
            get {
                return _page;
            }
            set {
                _page = value;
                return;
            }
        }
        /// <summary>
        /// DisplayValue is a public field, not a property, so writing to it never raises
        /// DefinitionUpdated.
        /// </summary>
        public string DisplayValue;
        #endregion


        #region Private Data Members...
        string _name;
        Rectangle _bounds;
        string _id;
        OutputAlignments _alignment;
        string _formatString;
        int _page;
        #endregion
    }
}
