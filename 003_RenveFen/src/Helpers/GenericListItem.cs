/*
 * Holds an immutable pairing of a display label with a typed value, both fixed at construction.
 * ToString returns the label, so anything that renders the item through ToString shows the text
 * rather than the value. Each member does its work inside a DeepTrace scope given the class
 * logger.
 */
using Serilog;

namespace RenveFen.Helpers
{
    public class GenericListItem<T>
    {
        /// <summary>
        /// Static in a generic class, so each closed type such as GenericListItem&lt;int&gt; gets
        /// its own logger instance.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GenericListItem<T>));
        private readonly string display;
        private readonly T value;



        public GenericListItem(string display, T value)
        {
            using (new DeepTrace(logger))
            {
                this.display = display;
                this.value = value;
            }
        }


        public string Display
        {
            get
            {
                using (new DeepTrace(logger))
                {
                    return display;
                }
            }
        }
        
        public T Value
        {
            get
            {
                using (new DeepTrace(logger))
                {
                    return value;
                }
            }
        }

        public override string ToString()
        {
            using (new DeepTrace(logger))
            {
                return this.Display;
            }
        }
    }
}
