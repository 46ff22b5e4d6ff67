/*
 * Holds the state of a duplicate check as plain mutable data: an integer key column, two lists of
 * rows where each row is a string array, and a list of MergedReportMergeIssue records. The class
 * only stores these values and does no checking of its own.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class MergedReportDuplicateCheckData
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(MergedReportDuplicateCheckData));

        private int _keyColumn;
        private List<string[]> _originalLines;
        private List<string[]> _newLines;
        private List<MergedReportMergeIssue> _mergeIssues;

        public int KeyColumn
        {
            get => _keyColumn;
            set => _keyColumn = value;
        }

        public List<string[]> OriginalLines
        {
            get => _originalLines;
            set => _originalLines = value;
        }

        public List<string[]> NewLines
        {
            get => _newLines;
            set => _newLines = value;
        }

        public List<MergedReportMergeIssue> MergeIssues
        {
            get => _mergeIssues;
            set => _mergeIssues = value;
        }

        /// <summary>
        /// All three lists start empty, so a new instance can be appended to without null checks. A
        /// setter can still replace any of them with null, and KeyColumn is stored without any
        /// range check.
        /// </summary>
        public MergedReportDuplicateCheckData()
        {
            _originalLines = new List<string[]>();
            _newLines = new List<string[]>();
            _mergeIssues = new List<MergedReportMergeIssue>();
        }
    }
}
