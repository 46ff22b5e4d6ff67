/*
 * Holds one classifier entry on an XmlObject base, with a shared static tracer around construction
 * and ToString. ToString shows the code and name and marks system classifiers; ID plays no part in
 * the text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;
using RenveFenTracer = RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class Classifier : XmlObject
    {
        private static RenveFenTracer.LoggerAdapter ClassifierTracer = RenveFenTracer.LogManagerAdapter.GetLogger(typeof(Classifier));
        public Int32 ID;
        public Int32 Code;
        public string Name;
        public bool IsSystemClassifier;

        /// <summary>
        /// Passes "cls" to the base constructor; the body holds only a trace scope.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Classifier() : base("cls")
        {
            using (ClassifierTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "5")))
            {
            }
        }
        public override string ToString()
        {
            string _return = default;
            using (ClassifierTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "4")))
            {
                try
                {
                    // Code 12 and Name "Retail" give "12: Retail (S)" when IsSystemClassifier is
                    // true, else "12: Retail". A null Name becomes empty, giving "12: ".
                    _return = string.Format("{0}: {1}{2}", Code, Name, IsSystemClassifier ? " (S)" : string.Empty);
                }
                catch (Exception ex)
                {
                    _ = ClassifierTracer.ErrorStackTrace(ex);
                    // Rethrows after logging, so callers still see the original exception.
                    throw;
                }
            }
            return _return;
        }
    }
}
