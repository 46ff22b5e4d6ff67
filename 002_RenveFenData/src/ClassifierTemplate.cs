/*
 * Holds a classifier template's ID and name on an XmlObject base. ToString returns only the name,
 * and both the constructor and ToString run inside trace scopes from a shared static tracer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;
using RenveFenTracer = RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Data
{
    public class ClassifierTemplate : XmlObject
    {
        private static RenveFenTracer.LoggerAdapter ClassifierTemplateTracer = RenveFenTracer.LogManagerAdapter.GetLogger(typeof(ClassifierTemplate));
        public Int32 ID;
        public string Name;

        /// <summary>
        /// Passes "clsTem" to the base constructor; the body opens no other work than a trace
        /// scope.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ClassifierTemplate() : base("clsTem")
        {
            using (ClassifierTemplateTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "5")))
            {
            }
        }
        public override string ToString()
        {
            string _return = default;
            using (ClassifierTemplateTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "4")))
            {
                try
                {
                    // string.Format turns a null Name into an empty string, so ToString never
                    // returns null here; ID is not shown.
                    _return = string.Format("{0}", Name);
                }
                catch (Exception ex)
                {
                    _ = ClassifierTemplateTracer.ErrorStackTrace(ex);
                    // The exception is logged first and then rethrown unchanged.
                    throw;
                }
            }
            return _return;
        }
    }
}
