/*
 * Builds one display label per dynamic part by appending the item and category to the group when
 * they are present.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic;

public static class MappingLabels
{
    private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(MappingLabels));

    /// <summary>
    /// Lazily evaluated, so the parts are only read as the caller enumerates.
    /// </summary>
    private static IEnumerable<string> BuildLabels(IEnumerable<dynamic> parts)
    {
        foreach (var part in parts)
        {
            string label = part.Group ?? string.Empty;
            if (!string.IsNullOrEmpty(part.Item))
                label += " - " + part.Item;
            // For example, group "A", item "B" and category "C" give "A - B [C]".
            if (!string.IsNullOrEmpty(part.Cat))
                label += " [" + part.Cat + "]";
            yield return label;
        }
    }
}
