/*
 * Turns a named filter with a comparison operator and a value into an OData $filter clause of the
 * form "name op value". The constructor keeps the operator in the FilterOperator property,
 * GetOdataOperator maps it to the OData keyword, and GetFilterString joins the name, that keyword
 * and GetValue with single spaces.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration
{
    /// <summary>
    /// Represents a filter parameter in the OdataData source.
    /// </summary>
    public class oDataSourceFilterParameter : DataSourceFilterParameter
    {
        DataSourceFilterOperator filterOperator;
        /// <summary>
        /// Gets or sets the operation used in the filter parameter.
        /// </summary>
        public DataSourceFilterOperator FilterOperator
        {
            get
            {
                return filterOperator;
            }
            set
            {
                filterOperator = value;
            }
        }

        public oDataSourceFilterParameter(string name, DataSourceFilterOperator opertor, string value)
        : base(name, opertor, value)
        {
            FilterOperator = opertor;
        }

        public string GetOdataOperator()
        {
            // A null operator falls back to equality, so such a filter still yields "eq".
            if (FilterOperator == null) return "eq";

            switch (FilterOperator.Operator)
            {
                case DataSourceFilterOperator.LogicOperators.Equals: return "eq";
                case DataSourceFilterOperator.LogicOperators.GreaterThan: return "gt";
                case DataSourceFilterOperator.LogicOperators.GreaterThanOrEqual: return "ge";
                case DataSourceFilterOperator.LogicOperators.LessThan: return "lt";
                case DataSourceFilterOperator.LogicOperators.LessThanOrEqual: return "le";
                case DataSourceFilterOperator.LogicOperators.NotEquals: return "ne";
                // Any operator without a case here yields an empty string, so GetFilterString
                // would give "Price  10" with two spaces.
                default: return "";
            }
        }

        public string GetFilterString()
        {
            // Example: name "Price", GreaterThan and a value of 10 give "Price gt 10"; no quoting
            // is added here.
            return Name + " " + GetOdataOperator() + " " + GetValue();
        }
    }

}
