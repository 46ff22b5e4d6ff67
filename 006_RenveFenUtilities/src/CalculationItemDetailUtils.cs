/*
 * Finds the CalculationItemDetail whose TableName equals the given name among those
 * Enumeration.GetAll returns. The caption lookup falls back to the name itself, while the query
 * lookup yields null when nothing matches.
 */
using System.Linq;

namespace RenveFen.Utilities
{
    public static class CalculationItemDetailUtils
    {
        public static string GetTableCaption(string sourceItemTable)
        {
            return Enumeration
                .GetAll<CalculationItemDetail>()
                .SingleOrDefault(x => x.TableName == sourceItemTable)?.ItemDisplayName ?? sourceItemTable;
        }

        public static string GetCalculationItemDescriptionQuery(string sourceItemTable)
        {
            var itemDetail = Enumeration
                .GetAll<CalculationItemDetail>()
                .SingleOrDefault(x => x.TableName == sourceItemTable);

            return itemDetail?.DescriptionDetailQuery;
        }
    }
}
