/*
 * Holds one comparison operator for a data source filter, set by default to Equals or from its
 * enum name, and returns that name as text.
 */
using System;
using System.Windows.Forms;

namespace RenveFen.Client.Helpers.Integration
{
  public class DataSourceFilterOperator
  {
    public enum LogicOperators { Equals, NotEquals, GreaterThan, LessThan, GreaterThanOrEqual, LessThanOrEqual }

    private LogicOperators logicop;
    public LogicOperators Operator { get => logicop; set => logicop = value; }

    public DataSourceFilterOperator()
    {
      Operator = LogicOperators.Equals;
    }

    public DataSourceFilterOperator(string literaloperator)
    {
      // Enum.Parse is case-sensitive here; an unknown name throws ArgumentException and null
      // throws ArgumentNullException.
      Operator = (LogicOperators)Enum.Parse(typeof(LogicOperators), literaloperator);
    }

    public virtual string GetLiteralStringOperator()
    {
      return Operator.ToString();
    }

    public virtual string GetString()
    {
      return "";
    }
  }
}
