/*
 * Maps calculation groups and items to layout DTOs that carry the entity's ID, its display text
 * and its sequence after a caller-supplied function. Either kind can then be handed on as the same
 * DTO shape, with its ordering shifted as the caller needs.
 */
using System;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static class CalculationLayoutDtoExtensions
    {
        /// <summary>
        /// The sequence is stored only after sequenceModifier runs; for example, s =&gt; s + 1000
        /// turns a group sequence of 3 into 1003, so callers can offset groups from items.
        /// </summary>
        public static CalculationLayoutDto FromCalculationGroup(this CalculationGroup calculationGroup, Func<int, int> sequenceModifier)
        {
            return new CalculationLayoutDto(
                calculationGroup.CalculationGroupID,
                calculationGroup.DisplayText,
                sequenceModifier(calculationGroup.Sequence));
        }

        public static CalculationLayoutDto FromCalculationItem(this CalculationItem calculationItem, Func<int, int> sequenceModifier)
        {
            return new CalculationLayoutDto(
                calculationItem.CalculationItemID,
                calculationItem.DisplayText,
                sequenceModifier(calculationItem.Sequence));
        }
    }
}
