/*
 * Pairs a parameter name, a comparison operator and a value under a new GUID, and renders them as
 * a plain text condition.
 */
using System;

namespace RenveFen.Client.Helpers.Integration
{
  public class DataSourceFilterParameter : DataSourceParameter
  {
    public string ID;
    DataSourceFilterOperator logicop;
    public DataSourceFilterOperator Operator { get => logicop; set => logicop = value; }

    public DataSourceFilterParameter(string name, DataSourceFilterOperator myoperator, string value)
        : base(name)
    {

      Guid guid = Guid.NewGuid();
      ID = guid.ToString();
      Operator = myoperator;
      Value = value;
    }

    public string GetUnformattedQueryString()
    {
      // Example: name Age, operator GreaterThan, value 30 gives "Age GreaterThan 30"; the value is
      // neither quoted nor escaped.
      string str = Name + ' ' + Operator.GetLiteralStringOperator() + ' ' + Value;

      return str;
    }
  }
}
