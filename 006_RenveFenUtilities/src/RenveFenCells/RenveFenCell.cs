namespace RenveFen.Utilities.RenveFenCells
{
    using System.Collections.Generic;
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Represents a cell in our file, with metadata inside
    /// </summary>
    public class RenveFenCell
    {
        #region Members

        /// <summary>
        /// One logger is shared by every cell. Each getter, setter and method opens a level 5
        /// method scope on it, so even reading Name is traced.
        /// </summary>
        private readonly static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RenveFenCell));

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        public string Name
        { 
            get
            {
                using (logger.LogMethodScope(level: 5))
                {
                    return _Name;
                }
            }
            set
            {
                using (logger.LogMethodScope(level: 5, value))
                {
                    this._Name = value;
                }
            }
        }
        private string _Name;

        /// <summary>
        /// Gets or Sets ToolTipText
        /// </summary>
        public string ToolTipText
        {
            get
            {
                using (logger.LogMethodScope(level: 5))
                {
                    return _ToolTipText;
                }
            }
            set
            {
                using (logger.LogMethodScope(level: 5, value))
                {
                    this._ToolTipText = value;
                }
            }
        }
        private string _ToolTipText;

        /// <summary>
        /// Gets or Sets cellType
        /// </summary>
        public RenveFenCellTypes cellType
        {
            get
            {
                using (logger.LogMethodScope(level: 5))
                {
                    return _cellType;
                }
            }
            set
            {
                using (logger.LogMethodScope(level: 5, value))
                {
                    this._cellType = value;
                }
            }
        }
        private RenveFenCellTypes _cellType;

        /// <summary>
        /// Gets or Sets Properties
        /// </summary>
        public Dictionary<RenveFenCellPropertyTypes, object> Properties
        {
            get
            {
                using (logger.LogMethodScope(level: 5))
                {
                    return _Properties;
                }
            }
            set
            {
                using (logger.LogMethodScope(level: 5, value))
                {
                    // The setter accepts null. Once Properties is null, AddOrUpdateProperty,
                    // Property and the flag checks throw NullReferenceException.
                    this._Properties = value;
                }
            }
        }
        private Dictionary<RenveFenCellPropertyTypes, object> _Properties;

        #endregion

        #region Public Methods

        /// <summary>
        /// Add or Update a property
        /// </summary>
        /// <param name="key">Key to update</param>
        /// <param name="value">Value</param>
        public void AddOrUpdateProperty(RenveFenCellPropertyTypes key, object value)
        {
            using (logger.LogMethodScope(level: 5, key, value))
            {
                // The indexer overwrites silently, so setting a duplicate key replaces the old
                // value instead of throwing.
                this.Properties[key] = value;
            }
        }

        /// <summary>
        /// Retrieve a property
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="key">Property type key</param>
        /// <returns>A property cast with T</returns>
        public T Property<T>(RenveFenCellPropertyTypes key)
        {
            using (logger.LogMethodScope(level: 5, key))
            {
                // Unboxing cast: the stored object must be exactly T. A boxed long or a string
                // under this key throws InvalidCastException, and a key that is absent throws
                // KeyNotFoundException.
                return (T)this.Properties[key];
            }
        }

        public int GetMappedEndpointCount()
        {
            using (logger.LogMethodScope(level: 5))
            {
                int returnValue = 0;// big assumption that not being map has actually count = 0

                // Cells with no MapCount entry are counted as zero mappings, so an unmapped cell
                // and a cell mapped zero times look the same to callers.
                if (Properties.ContainsKey(RenveFenCellPropertyTypes.MapCount)) // should works fine since key come from enum.
                {
                    // The MapCount value must have been stored as a boxed int, otherwise
                    // Property<int> throws.
                    returnValue = Property<int>(RenveFenCellPropertyTypes.MapCount);
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Is Comment Cell requiring Assertion or markup mandatory?
        /// </summary>
        public bool IsCommentValidatable()
        {
            using (logger.LogMethodScope(level: 5))
            {
                // Checking ContainsKey first makes a missing flag read as false instead of
                // throwing. A stored value that is not a bool still throws.
                if(Properties.ContainsKey(RenveFenCellPropertyTypes.isCommentValidatable))
                    return Property<bool>(RenveFenCellPropertyTypes.isCommentValidatable);

                return false;
            }
        }

        /// <summary>
        /// Is Comment Validated? (Assertion Column not blank)
        /// </summary>
        public bool IsCommentValidated()
        {
            using (logger.LogMethodScope(level: 5))
            {
                if (Properties.ContainsKey(RenveFenCellPropertyTypes.isCommentValidated))
                    return Property<bool>(RenveFenCellPropertyTypes.isCommentValidated);

                return false;
            }
        }

        /// <summary>
        /// Check if Recon Sheet Summary is balanced
        /// </summary>
        public bool IsReconBalanced()
        {
            using (logger.LogMethodScope(level: 5))
            {
                // An absent balance flag reports the sheet as unbalanced, never as balanced.
                if (Properties.ContainsKey(RenveFenCellPropertyTypes.isReconSheetBalanced))
                    return Property<bool>(RenveFenCellPropertyTypes.isReconSheetBalanced);

                return false;
            }
        }

        /// <summary>
        /// To display a friendlier name in tooltip for TaxSheetUI
        /// </summary>
        public string UIFriendlyName()
        {
            using (logger.LogMethodScope(level: 5))
            {
                // Cell types with no case below fall back to the enum member name.
                string returnValue = cellType.ToString();
                switch (cellType)
                {
                    case RenveFenCellTypes.MappingCell:
                        // A MappingCell with a MapCount of 0 or below, or with no MapCount at all,
                        // is labelled "Mappable Cell". Any positive count gives "Mapped Cell".
                        if (GetMappedEndpointCount() > 0)
                        {
                            returnValue = "Mapped Cell";
                        }
                        else
                        {
                            returnValue = "Mappable Cell";
                        }
                        break;
                    case RenveFenCellTypes.OpeningBalanceCell:
                        returnValue = "Opening Balance";
                        break;
                    case RenveFenCellTypes.ClosingBalanceCell:
                        returnValue = "Closing Balance";
                        break;
                    case RenveFenCellTypes.CommentCell:
                        returnValue = "Comment";
                        break;
                    case RenveFenCellTypes.ReconSheetSourceCell:
                        returnValue = "Recon Source";
                        break;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenveFenCell"/> class.
        /// default constructor
        /// </summary>
        public RenveFenCell() 
        {
            using (logger.LogMethodScope(level: 5))
            {
                // Recommended default property initialization
                this.Properties = new Dictionary<RenveFenCellPropertyTypes, object>();
            }
        }

        #endregion
    }
}
