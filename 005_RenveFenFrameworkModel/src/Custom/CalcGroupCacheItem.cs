/*
 * Holds cached calculation items for one group: a group-level list plus lists of items keyed by
 * their display text.
 */
using System.Collections.Generic;

namespace RenveFen.Framework.Model.Custom
{
    public class CalcGroupCacheItem<TCalcItemType> where TCalcItemType : ICalcItem
    {
        public CalcGroupCacheItem()
        {
            CalcItemsByDisplayText = new Dictionary<string, List<TCalcItemType>>();
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public List<TCalcItemType> GroupLevelItem { get; set; }

        public Dictionary<string, List<TCalcItemType>> CalcItemsByDisplayText { get; set; }
    }
}
