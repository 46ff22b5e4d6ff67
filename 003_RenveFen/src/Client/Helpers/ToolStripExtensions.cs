/*
 * Adds extension methods that insert a sequence of ToolStripItems into a ToolStrip at a given
 * position, keeping their order.
 */
namespace RenveFen.Client.Helpers
{
    #region Namespace Pragmas
#pragma warning disable IDE0160
#pragma warning disable IDE0161
    #endregion

    #region Namespace Imports
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using RenveFen.Tracer.Serilog.Adapters;
    using EH = RenveFen.Tracer.Serilog.Adapters;
    #endregion

    public static class ToolStripExtensions
    {
        #region Static Fields and Constants
        private static readonly LoggerAdapter ToolStripExtensionsTracer = LogManagerAdapter.GetLogger(typeof(ToolStripExtensions));
        #endregion

        #region Functions
        /// <summary>
        /// Items are inserted one after another from index, so index 2 with [a, b] puts a at 2 and
        /// b at 3. An index beyond the current item count makes Insert throw. If an insert fails
        /// part way, the items already inserted stay in place.
        /// </summary>
        public static void InsertRange(this ToolStrip toolStrip, IEnumerable<ToolStripItem> items, int index)
        {
            ToolStripExtensionsTracer.TraceEnter($"{nameof(InsertRange)}({nameof(toolStrip)}, {nameof(items)}, {nameof(index)})", ("traceLevel", $"{EH.TraceLevel.Publics:d}"));
            try
            {
                var i = index;
                foreach (var item in items)
                {
                    toolStrip.Items.Insert(i, item);
                    i++;
                }
            }
            catch (Exception ehx)
            {
                ToolStripExtensionsTracer.TraceException(ehx);
                throw;
            }
            ToolStripExtensionsTracer.TraceLeave();
        }

        /// <summary>
        /// Same as InsertRange with the item list as the receiver, so a list of items can call it
        /// directly on itself.
        /// </summary>
        public static void InsertIntoToolstrip(this IReadOnlyList<ToolStripItem> items, ToolStrip toolStrip, int index)
        {
            ToolStripExtensionsTracer.TraceEnter($"{nameof(InsertIntoToolstrip)}({nameof(items)}, {nameof(toolStrip)}, {nameof(index)})", ("traceLevel", $"{EH.TraceLevel.Publics:d}"));
            try
            {
                InsertRange(toolStrip, items, index);
            }
            catch (Exception ehx)
            {
                ToolStripExtensionsTracer.TraceException(ehx);
                throw;
            }
            ToolStripExtensionsTracer.TraceLeave();
        }
        #endregion
    }
}
