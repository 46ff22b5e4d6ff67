using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Data.DataIntegration;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Settings shared by the data sheet import helpers. CellValueForEquals gives, for each integration column
    /// type, the kind of spreadsheet value a cell must hold to be compared with (and so to stand for) a column of
    /// that type: amounts and rates are numbers, dates are dates, everything else is text.
    /// </summary>
    public static class ImportHelpersConfiguration
    {
        public static readonly IReadOnlyDictionary<IntegrationColumnType, CellValueType> CellValueForEquals =
            Enum.GetValues(typeof(IntegrationColumnType)).Cast<IntegrationColumnType>()
                .ToDictionary(type => type, ValueTypeOf);

        private static CellValueType ValueTypeOf(IntegrationColumnType type)
        {
            switch (type)
            {
                case IntegrationColumnType.Amount:
                case IntegrationColumnType.Decimal:
                case IntegrationColumnType.DecimalCurrency:
                    return CellValueType.Numeric;
                case IntegrationColumnType.Date:
                case IntegrationColumnType.CreateDate:
                    return CellValueType.DateTime;
                default:
                    return CellValueType.Text;
            }
        }
    }
}
