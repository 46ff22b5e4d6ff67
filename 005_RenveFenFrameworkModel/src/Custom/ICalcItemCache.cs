using System;
using System.Collections.Generic;

using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Custom
{
    /// <summary>
    /// Represents a cache that holds collections of all instances of a specific type of <see cref="ICalcItem"/>.
    /// </summary>
    public interface ICalcItemCache<out TCalcItemType> where TCalcItemType : ICalcItem
    {
        /// <summary>
        /// Represents a type which implements <see cref="ICalcItem"/>.
        /// </summary>
        Type CalcItemType { get; }

        /// <summary>
        /// Gets all items from the DB (or cache) that match the calc identifier (item type), group code, and display text.
        /// This is the one example where 'text' fields are not case sensitive.
        /// </summary>
        /// <param name="calcIdentifierId">The ID of the calculation identifier <seealso cref="CalculationIdentifierEnum"/>.</param>
        /// <param name="groupCode">The group code.</param>
        /// <param name="displayText">The display text.</param>
        /// <returns>Returns an empty list if nothing is matched, otherwise returns a collection.</returns>
        IEnumerable<TCalcItemType> FindAll(int calcIdentifierId, string groupCode, string displayText);

        /// <summary>
        /// Gets the item from the DB (or cache) that matches the calc identifier (item type), group code, and display text.
        /// This is the one example where 'text' fields are not case sensitive.
        /// </summary>
        /// <param name="calcIdentifierId">The ID of the calculation identifier <seealso cref="CalculationIdentifierEnum"/>.</param>
        /// <param name="groupCode">The group code.</param>
        /// <param name="displayText">The display text.</param>
        /// <returns>Returns null if nothing is matched (or which case is contradictory), otherwise returns the item.</returns>
        TCalcItemType Find(int calcIdentifierId, string groupCode, string displayText);

        /// <summary>
        /// Gets the item from the DB (or cache) that matches the calc identifier (item type), group code, and display text.
        /// This is the one example where 'text' fields are not case sensitive.
        /// </summary>
        /// <param name="calcIdentifierId">The ID of the calculation identifier <seealso cref="CalculationIdentifierEnum"/>.</param>
        /// <param name="groupCode">The group code.</param>
        /// <param name="displayText">The display text.</param>
        /// <param name="incomeCategoryId">Indicates whether the target item should be income category specific (only applicable to RTC's). If not, set to null.</param>
        /// <returns>Returns null if nothing is matched (or which case is contradictory), otherwise returns the item.</returns>
        TCalcItemType Find(int calcIdentifierId, string groupCode, string displayText, int? incomeCategoryId);

        /// <summary>
        /// Gets the initialised (empty) provisional estimation type for score lookups.
        /// </summary>
        int? ProvisionalEstimationType { get; }

        /// <summary>
        /// Clears this cache definition.
        /// </summary>
        void Clear();
    }
}
