/*
 * Holds one name string and one value string as a mutable pair. Both stay null until set, and the
 * properties only read and write their backing fields.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Objects
{
    public class NameValue
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(NameValue));

        private string _name;
        private string _value;

        /// <summary>
        /// No check is made here, so null, empty or duplicate names are accepted as given.
        /// </summary>
        public string Name { 
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string Value {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}
