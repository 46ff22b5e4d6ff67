/*
 * Describes one typed, coded column of a ColumnList and registers itself in that list at its index
 * as soon as it is constructed. Two columns are equal when they belong to the same list instance
 * and share a code.
 */
using System;

namespace RenveFen.Logic.Reporting
{
    public class Column : Base.CodedReportObject, IEquatable<Column>
    {
        public ColumnList Parent { get { return _Parent; } }
        public int Index { get { return _Index; } }
        public Type ValueType { get { return _ValueType; } }

        private Column() { }
        public Column(ColumnList parent, int index, string code, string name, Type valueType, params object[] metaData)
            : base(code, name, metaData) {
            _Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            _Index = index;
            _ValueType = valueType;
            // Constructing a column also writes it into the parent list, so no separate add call
            // is needed.
            Parent.Set(index, this);
        }

        /// <summary>
        /// Parent is compared by reference and Code by value. Index and ValueType play no part in
        /// equality.
        /// </summary>
        public bool Equals(Column other) { return other != null ? ReferenceEquals(Parent, other.Parent) && Code.Equals(other.Code) : false; }
        public override bool Equals(object obj) { return Equals(obj as Column); }
        /// <summary>
        /// The hash combines the same parent and code that Equals compares.
        /// </summary>
        public override int GetHashCode() { return Tuple.Create(Parent, Code).GetHashCode(); }

        private readonly ColumnList _Parent;
        private readonly int _Index;
        private readonly Type _ValueType;

        private static readonly Tracer.Serilog.Adapters.LoggerAdapter logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(Column));
    }
}
