/*
 * Holds a journal type with its debit and credit journal names as a value object. Equality and
 * hashing both use all three strings, so equal groupings can serve as dictionary or set keys.
 */
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class JournalGrouping
    {
        public string JournalType { get; set; }

        public string DRJournal { get; set; }

        public string CRJournal { get; set; }

        public override bool Equals(object obj)
        {
            var journalGroup = obj as JournalGrouping;
            // Null or non-JournalGrouping arguments compare unequal, and the strings are compared
            // by value.
            return journalGroup != null
                   && journalGroup.JournalType == JournalType
                   && journalGroup.DRJournal == DRJournal
                   && journalGroup.CRJournal == CRJournal;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}, {2}", JournalType, DRJournal, CRJournal);
        }

        public override int GetHashCode()
        {
            // The hash joins the same three fields that Equals compares, so equal instances always
            // produce equal hashes.
            return string.Format("{0}|{1}|{2}", JournalType, DRJournal, CRJournal).GetHashCode();
        }

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(JournalGrouping));
    }
}
