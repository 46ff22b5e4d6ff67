using System;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// The display name of a hidden mapping row as WorkbookUtils.GetMappingInfo reads it (row,
        /// broken, value, name, location): the mapping's name (column B), or its linked location
        /// when the row has no name.
        /// </summary>
        internal static string GetFormattedName(this Tuple<int, bool, double, string, string> mappingInfo)
        {
            return string.IsNullOrEmpty(mappingInfo.Item4) ? mappingInfo.Item5 : mappingInfo.Item4;
        }
    }
}
