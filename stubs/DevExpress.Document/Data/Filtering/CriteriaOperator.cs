// Stand-in for the DevExpress library (DevExpress.Data.Filtering): filter criteria trees and their text form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    /// <summary>A filter criterion; ToString gives its criteria-language text, e.g. "StartsWith([GroupCode], 'A')".</summary>
    public abstract class CriteriaOperator
    {
        /// <summary>All non-null operands joined with And (null when none).</summary>
        public static CriteriaOperator And(params CriteriaOperator[] operands)
        {
            var list = operands.Where(o => !ReferenceEquals(o, null)).ToList();
            return list.Count == 0 ? null : list.Count == 1 ? list[0] : new GroupOperator(GroupOperatorType.And, list);
        }

        public static string ToString(CriteriaOperator criteria) => ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();
    }

    public enum GroupOperatorType { And, Or }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands) { OperatorType = type; Operands = operands.ToList(); }
        public GroupOperatorType OperatorType { get; }
        public IList<CriteriaOperator> Operands { get; }
        public override string ToString() =>
            string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", Operands.Select(o => o is GroupOperator ? "(" + o + ")" : o.ToString()));
    }

    /// <summary>A column/property reference, written [Name].</summary>
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; }
        public override string ToString() => "[" + PropertyName + "]";
    }

    /// <summary>A constant value.</summary>
    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value) { Value = value; }
        public object Value { get; }
        public override string ToString()
        {
            switch (Value)
            {
                case null: return "null";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "True" : "False";
                case DateTime d: return "#" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return "'" + Value.ToString().Replace("'", "''") + "'";
            }
        }
    }

    /// <summary>
    /// Only these eight function kinds exist here, numbered from 0 in this order. DevExpress's
    /// FunctionOperatorType has many more members and starts with None, so only the names match
    /// these values and the numbers differ.
    /// </summary>
    public enum FunctionOperatorType { StartsWith, EndsWith, Contains, IsNullOrEmpty, Upper, Lower, Len, Trim }

    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands) { OperatorType = type; Operands = operands.ToList(); }
        public FunctionOperatorType OperatorType { get; }
        public IList<CriteriaOperator> Operands { get; }
        public override string ToString() => OperatorType + "(" + string.Join(", ", Operands.Select(o => CriteriaOperator.ToString(o))) + ")";
    }
}
