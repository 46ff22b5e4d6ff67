/*
 * Holds an immutable pair of display text and a typed value for list controls, which show items
 * through ToString.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    public class GenericListItem<T>
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(GenericListItem<T>));

        private readonly string _display;
        private readonly T _value;

        /// <summary>
        /// Both arguments are stored as given and never change afterwards.
        /// </summary>
        public GenericListItem(string display, T value)
        {
            this._display = display;
            this._value = value;
        }

        public string Display
        {
            get
            {
                return _display;
            }
        }

        public T Value
        {
            get
            {
                return _value;
            }
        }

        /// <summary>
        /// List controls that render items with ToString show Display, while Value stays available
        /// for selection logic.
        /// </summary>
        public override string ToString()
        {
            return this.Display;
        }
    }
}
