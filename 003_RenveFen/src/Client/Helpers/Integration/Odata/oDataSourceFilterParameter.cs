/*
 * Adapts a filter parameter to OData syntax. The constructor keeps the operator in this class's
 * own property, and GetOdataOperator maps it to an OData comparison keyword. GetFilterString then
 * joins the name, that keyword and the value text into one clause.
 */
namespace RenveFen.Client.Helpers.Integration.Odata {
    
    
    public class oDataSourceFilterParameter : DataSourceFilterParameter {
        
        private DataSourceFilterOperator _filterOperator;
        
        public DataSourceFilterOperator FilterOperator {
            get {
                return this._filterOperator;
            }
            set {
                this._filterOperator = value;
            }
        }
        
        public oDataSourceFilterParameter(string name, DataSourceFilterOperator opertor, string value) : 
                base(name, opertor, value) {
            // The operator is stored here because GetOdataOperator reads this property.
            this.FilterOperator = opertor;
        }
        
        public string GetOdataOperator() {
            // A missing operator falls back to equality, so a parameter without one still builds a
            // name eq value clause.
            if ((this.FilterOperator == null)) {
                return "eq";
            }
            else {
                switch (this.FilterOperator.Operator) {
                    case DataSourceFilterOperator.LogicOperators.Equals:
                        return "eq";
                    case DataSourceFilterOperator.LogicOperators.GreaterThan:
                        return "gt";
                    case DataSourceFilterOperator.LogicOperators.GreaterThanOrEqual:
                        return "ge";
                    case DataSourceFilterOperator.LogicOperators.LessThan:
                        return "lt";
                    case DataSourceFilterOperator.LogicOperators.LessThanOrEqual:
                        return "le";
                    case DataSourceFilterOperator.LogicOperators.NotEquals:
                        return "ne";
                    // Operators other than the six listed map to an empty string, which leaves two
                    // adjacent spaces in the filter string.
                    default:
                        return "";
                }
            }
        }
        
        /// <summary>
        /// The result is the name, the OData operator and the value text, separated by single
        /// spaces.
        /// </summary>
        public string GetFilterString() {
            // Example: the name Price, GreaterThanOrEqual and a value text of 10 give Price ge 10.
            return (this.Name + 
                    (" " + 
                        (this.GetOdataOperator() + (" " + this.GetValue()))));
        }
    }
}
