using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Выборка списка заметок калькуляции в соответствии с определенной группой
        /// </summary>
        /// <param name="items">Проверяемый список заметок</param>
        /// <param name="calculationGroupID">Выбранная группа</param>
        /// <returns>Заметка или пустой обьект заметки</returns>
        public static CalcComment FilterByCalculationGroup(this IEnumerable<CalcComment> items, int calculationGroupID)
        {
            // SingleOrDefault throws InvalidOperationException when two or more notes share the
            // group, so each group is expected to hold at most one note. When nothing matches, the
            // result is a new empty CalcComment rather than null.
            return items.Where(i => i.CalculationGroupID == calculationGroupID).SingleOrDefault() ?? new CalcComment();
        }

        /// <summary>
        /// Выборка списка заметок калькуляции в соответствии с определенной группой и определенным местом
        /// </summary>
        /// <param name="items">Проверяемый список заметок</param>
        /// <param name="calculationGroupID">Выбранная группа</param>
        /// <param name="calculationItemID">Выбранное место</param>
        /// <returns>Заметка или пустой обьект заметки</returns>
        public static CalcComment FilterByCalculationGroupAndItem(this IEnumerable<CalcComment> items,
            int calculationGroupID, long? calculationItemID)
        {
            // The item id is nullable, and null matches only notes whose CalculationItemID is also
            // null, which selects the group-level note with no position. At most one note may
            // match, or SingleOrDefault throws.
            return items.Where(i => i.CalculationGroupID == calculationGroupID &&
            i.CalculationItemID == calculationItemID).SingleOrDefault() ?? new CalcComment();
        }

        /// <summary>
        /// Выборка списка подтверждающих документов калькуляции в соответствии с определенным видом калькуляции
        /// </summary>
        /// <param name="items">Проверяемый список документов</param>
        /// <param name="calculationTypeID">Выбранный вид калькуляции</param>
        /// <returns>Список документов</returns>
        public static List<CalcDocument> FilterByCalculationType(this IEnumerable<CalcDocument> items, int calculationTypeID)
        {
            // Distinct relies on the equality defined by CalcDocument itself. Without an equality
            // override it removes only repeated references to the same instance, not separate
            // objects with equal fields. Order of first appearance is kept.
            return items.Where(i => i.CalculationTypeId == calculationTypeID)
                .Distinct().ToList();
        }

        /// <summary>
        /// Выборка единственного подтверждающего документа калькуляции в соответствии с определенным ID
        /// </summary>
        /// <param name="items">Проверяемый список подтверждающих документов</param>
        /// <param name="calcDocumentID">ID выбранного документа</param>
        /// <returns>Документ или пустой обьект документа</returns>
        public static CalcDocument FilterItem(this IEnumerable<CalcDocument> items, long calcDocumentID)
        {
            // Document ids are expected to be unique in the sequence, and a duplicate makes
            // SingleOrDefault throw. A miss returns a new empty CalcDocument, whose id is the
            // default 0.
            return items.Where(i => i.Id == calcDocumentID).SingleOrDefault() ?? new CalcDocument();
        }

        /// <summary>
        /// Выборка списка подтверждающих документов калькуляции в соответствии с определенным видом калькуляции
        /// </summary>
        /// <param name="items">Проверяемый список подтверждающих документов</param>
        /// <param name="calculationTypeID">Вид выбранной калькуляции</param>
        /// <returns>Список документов</returns>
        public static List<CalcDocumentItem> FilterByCalculationType(this IEnumerable<CalcDocumentItem> items, int calculationTypeID)
        {
            // The result is always a new list, empty when nothing matches, never null.
            return items.Where(i => i.CalculationTypeId == calculationTypeID)
                .Distinct().ToList();
        }

        /// <summary>
        /// Выборка списка подтверждающих документов калькуляции в соответствии с определенным ID документа
        /// </summary>
        /// <param name="items">Проверяемый список подтверждающих документов</param>
        /// <param name="calcDocumentID">ID выбранного документа</param>
        /// <returns>Список документов</returns>
        public static List<CalcDocumentItem> FilterByDocument(this IEnumerable<CalcDocumentItem> items, long calcDocumentID)
        {
            return items.Where(i => i.CalcDocumentId == calcDocumentID).Distinct().ToList();
        }

        /// <summary>
        /// Выборка списка подтверждающих документов калькуляции в соответствии с определенной группой
        /// </summary>
        /// <param name="items">Проверяемый список подтверждающих документов</param>
        /// <param name="calculationGroupID">Выбранная группа</param>
        /// <returns>Список документов</returns>
        public static List<CalcDocumentItem> FilterByCalculationGroup(this IEnumerable<CalcDocumentItem> items, int calculationGroupID)
        {
            return items.Where(i => i.CalculationGroupID == calculationGroupID)
                .Distinct().ToList();
        }

        /// <summary>
        /// Выборка списка подтверждающих документов калькуляции в соответствии с определенным местом и группой
        /// </summary>
        /// <param name="items">Проверяемый список подтверждающих документов</param>
        /// <param name="calculationGroupID">Выбранная группа</param>
        /// <param name="calculationItemID">Выбранное место</param>
        /// <returns>Список документов</returns>
        public static List<CalcDocumentItem> FilterByCalculationItem(this IEnumerable<CalcDocumentItem> items,
            int calculationGroupID, long? calculationItemID)
        {
            // A null item id selects only documents attached to the group itself, not those of its
            // positions, because null equals only null here.
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID)
                .Distinct().ToList();
        }

        /// <summary>
        /// Выборка списка из коллекции типов единиц измерения
        /// </summary>
        /// <param name="items">Проверяемый список единиц измерений</param>
        /// <param name="itemType">Выбранный тип единицы измерения</param>
        /// <returns>Список единиц измерения</returns>
        public static List<ExcelMeta> FilterByItemType(this IEnumerable<ExcelMeta> items, string itemType)
        {
            string searchType = $"{itemType}:";
            // This is a substring match, not a prefix match, so "A" also matches "BA:x" because
            // "BA:x" contains "A:". The colon keeps "A" from matching "AB:x". An itemType of null
            // or empty gives ":", which matches every entry that has any colon. SearchType must
            // not be null, or Contains throws.
            return items.Where(i => i.ItemType.Contains(searchType)).ToList();
        }

        /// <summary>
        /// Выборка списка из коллекции типов и подтипов единиц измерения 
        /// </summary>
        /// <param name="items">Проверяемый список единиц измерения</param>
        /// <param name="itemType">Выбранный тип единицы измерения</param>
        /// <param name="subType">Выбранный подтип единицы измерения</param>
        /// <returns>Множество единиц измерения</returns>
        public static List<ExcelMeta> FilterByItemTypeAndSubtype(this IEnumerable<ExcelMeta> items, string itemType,
            string subType)
        {
            // The search type is the exact string "type:subtype", for example "A" and "B" give
            // "A:B". Null parts interpolate as empty strings, so a null subtype matches "A:"
            // exactly.
            string searchType = $"{itemType}:{subType}";
            return items.Where(i => i.ItemType == searchType).ToList();
        }

        /// <summary>
        /// Выборка конкретной единицы измерения
        /// </summary>
        /// <param name="items">Проверяемый список единиц измерения</param>
        /// <param name="itemType">Тип целевой единицы измерения</param>
        /// <param name="subType">Подтип целевой единицы измерения</param>
        /// <param name="itemID">Идентификатор целевой единицы измерения</param>
        /// <returns>Единица измерения</returns>
        public static ExcelMeta FilterByItemTypeSubtypeAndID(this IEnumerable<ExcelMeta> items, string itemType,
            string subType, long itemID)
        {
            string searchType = $"{itemType}:{subType}";
            // Unlike the other single lookups, this one has no empty-object fallback: it returns
            // null when nothing matches, so callers must check for null. More than one entry with
            // the same search type and id throws InvalidOperationException.
            return items.Where(i => i.ItemType == searchType && i.ItemID == itemID).SingleOrDefault();
        }
    }
}
