/*
 * Holds one node of a classifier hierarchy on an XmlObject base, linking to its parent by Guid and
 * carrying a classifier's ID and text; it has no ToString override.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;
using RenveFenTracer = RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class ClassifierTree : XmlObject
    {
        private static RenveFenTracer.LoggerAdapter ClassifierTreeTracer = RenveFenTracer.LogManagerAdapter.GetLogger(typeof(ClassifierTree));
        public Guid ID;
        /// <summary>
        /// Nullable, so a node can carry no parent ID.
        /// </summary>
        public Guid? ParentClassifierTreeID;
        public Int32 ClassifierID;
        public string Classifier;

        /// <summary>
        /// Passes "clsTree" to the base constructor, inside a trace scope.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ClassifierTree() : base("clsTree")
        {
            using (ClassifierTreeTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "5")))
            {
            }
        }
    }
}
