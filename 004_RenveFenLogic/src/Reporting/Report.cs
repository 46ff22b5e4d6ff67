/*
 * Represents a named report that holds metadata objects keyed by their runtime type and a set of
 * alternatives keyed by code. AddAlternative builds each alternative with a back-reference to this
 * report and registers it, and callers read the set only through a read-only view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting
{
    public class Report
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Report)); 
        readonly Dictionary<string, Alternative> _Alternatives;
        private readonly string name;
        readonly KeyedByTypeCollection<object> metaData;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public KeyedByTypeCollection<object> MetaData
        {
            get
            {
                return metaData;
            }
        }

        public ReadOnlyDictionary<string, Alternative> Alternatives
        {
            get
            {
                // Each call wraps the live dictionary, so alternatives added later still show
                // through, but callers cannot add or remove entries.
                return new ReadOnlyDictionary<string, Alternative>(_Alternatives);
            }
        }
    
        /// <summary>
        /// This constructor leaves name and metaData null.
        /// </summary>
        private Report()
        {
            _Alternatives = new Dictionary<string, Alternative>();
        }

        public Report(string name, params object[] metaData)
        {
            _Alternatives = new Dictionary<string, Alternative>();
            this.name = name;
            // A null params array becomes empty. Two metadata objects of the same type make the
            // collection throw ArgumentException.
            this.metaData = new KeyedByTypeCollection<object>(metaData ?? new object[0]);
        }
    
        public override string ToString()
        {
            return Name;
        }
    
        public Alternative AddAlternative(string code, string name, params object[] metaData)
        {
            var alternative = new Alternative(this, code, name, metaData);
            // A duplicate or null code throws here, after the Alternative has already been
            // constructed, so nothing is registered.
            _Alternatives.Add(code, alternative);
            return alternative;
        }
    }
}
