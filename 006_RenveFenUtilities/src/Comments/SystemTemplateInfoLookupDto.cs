using System;


namespace RenveFen.Utilities.Comments
{
    /// <summary>
    /// Data-transfer helper class to capture the co-ordinates for system-keyed 
    /// Standard Template Comments.
    /// </summary>
    public class SystemTemplateInfoLookupDto
    {
        /// <summary>
        /// Screen the comment template belongs to.
        /// </summary>
        public string ScreenCode
        {
            get { return screenCode; }
            set { screenCode = value; }
        }
        /// <summary>
        /// Group the comment template belongs to.
        /// </summary>
        public string GroupCode
        {
            get { return groupCode; }
            set { groupCode = value; }
        }
        /// <summary>
        /// Column key of the comment template.
        /// </summary>
        public string ColumnKey
        {
            get { return columnKey; }
            set { columnKey = value; }
        }
        /// <summary>
        /// Column group key of the comment template.
        /// </summary>
        public string ColumnGroupKey
        {
            get { return columnGroupKey; }
            set { columnGroupKey = value; }
        }
        /// <summary>
        /// Flags of the comment template.
        /// </summary>
        public SystemCommentFlags FlagData
        {
            get { return flagData; }
            set { flagData = value; }
        }
        /// <summary>
        /// Text of the comment.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        /// <summary>
        /// Used to control the position of the comment within an ordered, sequenced list.
        /// </summary>
        public string RowSequence 
        { 
            get { return rowSequence; }
            set { rowSequence = value; }
        }
        /// <summary>
        /// Additional context of the comment.
        /// </summary>
        public string MetaData
        {
            get { return metaData; }
            set { metaData = value; }
        }
        
        /// <summary>
        /// The property setters store values as given, with no null or empty checks. Callers that
        /// read ScreenCode, GroupCode, ColumnKey or ColumnGroupKey must allow for null.
        /// </summary>
        private string screenCode, groupCode, columnKey, columnGroupKey, text, rowSequence, metaData;
        /// <summary>
        /// Holds the default SystemCommentFlags value until FlagData is set.
        /// </summary>
        private SystemCommentFlags flagData;
        
        /// <summary/>
        public SystemTemplateInfoLookupDto() : base()
        {
            // Text and MetaData start as empty strings rather than null, while screenCode,
            // groupCode, columnKey and columnGroupKey are left null until they are set.
            // RowSequence starts as "(all)", not as a position.
            text = "";rowSequence = "(all)"; metaData = "";
        }

        /// <summary>
        /// -1 marks an instance that has no record id. The field is public and can be written
        /// directly, outside the property pattern used above.
        /// </summary>
        public int ID = -1;

    }
}
