/*
 * Holds one field placed on a PDF page: its identifier, name, rectangle, alignment, page number
 * and the text to show. Assigning Name or Bounds raises DefinitionUpdated so listeners can react;
 * Alignment, PageNumber, ID and DisplayValue change without notice.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace PDFPopulator
{
    public class PDFFieldDefinition
    {
        private string _name = "";
        /// <summary>
        /// Each new instance starts with a fresh GUID string as its ID, unless a caller replaces it
        /// through the setter.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Hides the ID from property-grid editors, so it is not offered for editing there.
        /// </summary>
        [Browsable(false)]
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Raised on every assignment, even when the new name equals the old one.
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        public Rectangle Bounds
        {
            get
            {
                return _bounds;
            }
            set
            {
                _bounds = value;
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        public PDFReportDefinition.OutputAlignments Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                _alignment = value;
            }
        }
        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                _pageNumber = value;
            }
        }
        public event EventHandler? DefinitionUpdated;

        public string DisplayValue = "";

        private Rectangle _bounds;
        private PDFReportDefinition.OutputAlignments _alignment;
        private int _pageNumber;
    }
}
