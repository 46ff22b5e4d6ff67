/*
 * Holds the options for one data import as plain read-write properties over private fields, with
 * no checks and only the type defaults until a caller sets them.
 */
namespace RenveFen.Data.DataIntegration
{
    public class ImportSettings
    {
        public string ConnectionString
        {
            get => connectionString;
            set => connectionString = value;
        }

        private string connectionString;

        public string SchemaName
        {
            get => schemaName;
            set => schemaName = value;
        }

        private string schemaName;

        /// <summary>
        /// Stays false unless set, since the backing field gets no other default.
        /// </summary>
        public bool TextSourceHasHeaders
        {
            get => textSourceHasHeaders;
            set => textSourceHasHeaders = value;
        }

        private bool textSourceHasHeaders;

        /// <summary>
        /// Typed as a string rather than a char, so it can hold several characters; stays null
        /// until set.
        /// </summary>
        public string TextSourceDelimiter
        {
            get => textSourceDelimiter;
            set => textSourceDelimiter = value;
        }

        private string textSourceDelimiter;

        public string FilePath
        {
            get => filePath;
            set => filePath = value;
        }

        private string filePath;

        /// <summary>
        /// Defaults to 0, and the setter stores any int unchanged, negatives included.
        /// </summary>
        public int SkipRowsCount
        {
            get => skipRowsCount;
            set => skipRowsCount = value;
        }

        private int skipRowsCount;

        public string WebCallUri
        {
            get => webCallUri;
            set => webCallUri = value;
        }

        private string webCallUri;
    }
}
