/*
 * Stores one string key and two integer lists, one named for original rows and one for new rows,
 * as mutable properties with no behaviour of its own.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class MergedReportMergeIssue
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(MergedReportMergeIssue));

        private string _key;
        private List<int> _originalRows;
        private List<int> _newRows;

        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public List<int> OriginalRows
        {
            get => _originalRows;
            set => _originalRows = value;
        }

        public List<int> NewRows
        {
            get => _newRows;
            set => _newRows = value;
        }

        /// <summary>
        /// Both lists start empty, so callers can add to them right away. The key stays null until
        /// it is set.
        /// </summary>
        public MergedReportMergeIssue()
        {
            _originalRows = new List<int>();
            _newRows = new List<int>();
        }
    }
}
