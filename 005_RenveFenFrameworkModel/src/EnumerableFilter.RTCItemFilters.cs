using System;
using System.Runtime.CompilerServices;
using RenveFen.Tracer.Serilog.Adapters;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Clase que agrupa funciones extensoras para consultas LINQ realizadas sobre listas de RTC Items.
    /// </summary>
    public static partial class EnumerableFilter
    {
        private static LoggerAdapter logger;

        #region Extensores GROUP

        /// <summary>
        /// Obtiene el item para el total agrupado, identificando la fila del anexo por el ID del grupo correspondiente y los datos de tipo de renta y columna (simple).
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        public static RTCItem FilterGroupLevelTotalItem(this IEnumerable<RTCItem> items, int calculationGroupID)
        {
            try
            {
                // SingleOrDefault throws InvalidOperationException when more than one Totals row
                // shares the group, and that exception propagates. When no row matches, a new
                // empty RTCItem is returned, so callers never receive null.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea Totales general.
                    s.RowType == RTCRowType.Totals).SingleOrDefault() ?? new RTCItem();
            }
            catch (Exception exception)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
        public static decimal FilterGroupLevelTotal(this IEnumerable<RTCItem> items, int calculationGroupID)
        {
            try
            {
                // This sums the item and income category rows of the group; its total rows are
                // left out, as they repeat those values. An empty group gives 0. The decimal Sum
                // throws OverflowException if the running total leaves the decimal range.
                return items.Where(s => s.CalculationGroupID == calculationGroupID &&
                    (s.RowType == RTCRowType.Row || s.RowType == RTCRowType.RowIncomeCategory))
                    .Select(c => c.CalculationValue)
                    .Sum();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        #endregion

        #region Extensores Item
        /// <summary>
        /// Obtiene el item para el total agrupado, identificando la fila del anexo por el ID del grupo, ID del item correspondiente y los datos de tipo de renta y columna (simple).
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        /// <param name="calculationItemID">ID del item al que pertenecen los items del anexo.</param>
        public static RTCItem FilterItemLevelTotalItem(this IEnumerable<RTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            try
            {
                // A duplicate match throws instead of picking one row, and no match gives an empty
                // RTCItem. Because of the lifted == on long?, a null calculationItemID matches
                // only rows whose RowID is also null.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea del item.
                    s.CalculationItemID == calculationItemID &&
                    // Que la fila sea Total general.
                    s.RowType == RTCRowType.Totals
                    ).SingleOrDefault() ?? new RTCItem();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The item and income category rows of the item are added together, its Totals row left
        /// out. For example, values 100, 250 and -50 give 300, and no matching rows give 0.
        /// </summary>
        public static decimal FilterItemLevelTotal(this IEnumerable<RTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            try
            {
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea del item.
                    s.CalculationItemID == calculationItemID &&
                    (s.RowType == RTCRowType.Row || s.RowType == RTCRowType.RowIncomeCategory)
                    ).Select(c => c.CalculationValue)
                    .Sum();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        #endregion

        #region Extensores Tradicionales
        /// <summary>
        /// Obtiene el detalle de la celda que intercepta la columna, el item y columna correspondiente a los parametros asignados.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        /// <param name="calculationItemID">ID del item al que pertenecen los items del anexo.</param>
        /// <param name="companyIncomeCategoryID">ID de la columna.</param>
        public static RTCItem FilterDetailItem(this IEnumerable<RTCItem> items, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
        {
            try
            {
                // This picks the single cell at group, row and column. A null
                // companyIncomeCategoryID or calculationItemID matches only rows holding null in
                // that field, not every row. Two matching cells make SingleOrDefault throw, and a
                // missing cell yields an empty RTCItem rather than null.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea del item.
                    s.CalculationItemID == calculationItemID &&
                    // Que la columna sea la del parametro.
                    s.CompanyIncomeCategoryID == companyIncomeCategoryID).SingleOrDefault() ?? new RTCItem();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        #endregion

        #region Extensores Tipo de Renta

        /// <summary>
        /// Obtiene la lista de items únicos de las filas para las columnas tipo de renta, identificando la fila del anexo por el ID del grupo correspondiente.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        public static List<RTCItem> FilterGroupLevelIncomeCategoryRowItems(this IEnumerable<RTCItem> items, int calculationGroupID)
        {
            try
            {
                // Distinct uses RTCItem's default equality comparer, so duplicates are removed
                // only as far as RTCItem's Equals and GetHashCode treat them as equal. ToList runs
                // the query here, so any enumeration error surfaces inside this try block. Input
                // order is kept.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Se filtra por el tipo de fila del anexo.
                    s.RowType == RTCRowType.RowIncomeCategory
                ).Distinct().ToList();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Obtiene el item de la columna de tipo de renta, identificando la fila que tiene el total agrupado para la columna del anexo por el ID del grupo correspondiente.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        /// <param name="companyIncomeCategoryID">ID de la columna.</param>
        public static RTCItem FilterGroupLevelIncomeCategoryItem(this IEnumerable<RTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
        {
            try
            {
                // This expects at most one RowIncomeCategoryTotalGroup row per group and column.
                // More than one throws, and none returns an empty RTCItem.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Se filtra por el tipo de fila del anexo.
                    s.RowType == RTCRowType.RowIncomeCategoryTotalGroup &&
                    // Que la columna sea la del parametro.
                    s.CompanyIncomeCategoryID == companyIncomeCategoryID
                ).SingleOrDefault() ?? new RTCItem();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Obtiene la lista de items únicos de las filas para las columnas tipo de renta, identificando la fila del anexo por el ID del grupo, ID del item correspondiente.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        /// <param name="calculationItemID">ID del item al que pertenecen los items del anexo.</param>
        public static List<RTCItem> FilterItemLevelIncomeCategoryRowItems(this IEnumerable<RTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            try
            {
                // The result is the same as FilterGroupLevelIncomeCategoryRowItems narrowed to one
                // RowID. It is an empty list, never null, when nothing matches.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea del item.
                    s.CalculationItemID == calculationItemID &&
                    // Se filtra por el tipo de fila del anexo.
                    s.RowType == RTCRowType.RowIncomeCategory
                ).Distinct().ToList();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        #endregion

        #region Extensores Row
        /// <summary>
        /// Obtiene la lista de items únicos de las filas para la fila correspondiente a la fila de tipo item, identificando la fila del anexo por el ID del grupo, ID del item correspondiente.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        /// <param name="calculationItemID">ID del item al que pertenecen los items del anexo.</param>
        public static List<RTCItem> FilterItemLevelRow(this IEnumerable<RTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            try
            {
                // Only rows of type Row for the item are returned. Totals and income category rows
                // of the same item are left out.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea del item.
                    s.CalculationItemID == calculationItemID &&
                    // Se filtra por el tipo de fila del anexo.
                    s.RowType == RTCRowType.Row
                ).Distinct().ToList();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        #endregion

        #region Extensores Column

        /// <summary>
        /// Obtiene la lista de items únicos de las columnas del anexo asociadas a los totales por columna, identificando la fila del anexo por el ID del grupo correspondiente.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        public static List<RTCItem> FilterTotalColumnItems(this IEnumerable<RTCItem> items, int calculationGroupID)
        {
            try
            {
                // This returns every Totals row of the group as a list, while
                // FilterGroupLevelTotalItem demands exactly one such row and throws on several.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Que la fila sea Totales general.
                    s.RowType == RTCRowType.Totals
                ).Distinct().ToList();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Obtiene la lista de items únicos de las columnas del anexo asociadas al tipo de renta específico para el total por columna, identificando la fila del anexo por el ID del grupo correspondiente.
        /// </summary>
        /// <param name="items">Lista de objetos a extender.</param>
        /// <param name="calculationGroupID">ID del grupo al que pertenecen los items del anexo.</param>
        /// <param name="companyIncomeCategoryID">ID de la columna.</param>
        public static List<RTCItem> FilterIncomeCategoryColumnItems(this IEnumerable<RTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
        {
            try
            {
                // These are the same rows as FilterGroupLevelIncomeCategoryItem, but returned as a
                // list, so several matches are allowed and none gives an empty list.
                return items.Where(s =>
                    // Se filtra por agrupación.
                    s.CalculationGroupID == calculationGroupID &&
                    // Se filtra por el tipo de fila del anexo.
                    s.RowType == RTCRowType.RowIncomeCategoryTotalGroup &&
                    // Que la columna sea la del parametro.
                    s.CompanyIncomeCategoryID == companyIncomeCategoryID
                ).Distinct().ToList();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        #endregion
    }
}
