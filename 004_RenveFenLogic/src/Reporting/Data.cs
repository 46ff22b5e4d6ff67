/*
 * Holds one report value together with the type it should have and the DataList it belongs to. The
 * constructor stores the value as given. SetValue converts incoming values to ValueType before
 * storing them, and GetValue converts the stored value to whatever type the caller asks for.
 */
using System;
using RenveFen.Data;
using RenveFen.Data.Reporting;
using RenveFen.Logic.Reporting.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting
{
    public class Data : ReportObject
    {
        public DataList Parent
        {
            [Trace(TraceLevel.Trivial)]
            get { return _parent; }
        }

        public object Value
        {
            [Trace(TraceLevel.Trivial)]
            get { return _value; }
           [Trace(TraceLevel.Trivial)]
            private set { _value = value; }
        }

        public Type ValueType
        {
            [Trace(TraceLevel.Trivial)]
            get { return _valueType; }
        }

        [Trace(TraceLevel.Hierarchy)]
        public Data(DataList parent, object value, Type valueType, params object[] metaData) : base(metaData)
        {
            _parent = parent;
            // Stored without conversion, so Value may not match ValueType until SetValue is
            // called.
            Value = value;
            _valueType = valueType;
        }

        [Trace(TraceLevel.Trivial)]
        public T GetValue<T>()
        {
            // A null value gives default(T), such as 0 for int. Otherwise a stored 5 read as
            // string comes back as "5".
            return Value == null ? default(T) : (T) Convert.ChangeType(Value, typeof (T));
        }

        [Trace(TraceLevel.Trivial)]
        public object SetValue(object value)
        {
            // With ValueType int, passing "42" stores the int 42. Text that can't be parsed makes
            // ChangeType throw before Value is assigned.
            Value = Convert.ChangeType(value, ValueType);
            return Value;
        }

        [Trace(TraceLevel.Trivial)]
        public void ClearValue()
        {
            Value = null;
        }

        [Trace(TraceLevel.Trivial)]
        public override string ToString()
        {
            return Value == null ? "<<NO VALUE>>" : string.Format("Value: {0}", Value);
        }

        #region Private Fields

        private readonly DataList _parent;
        private object _value;
        private readonly Type _valueType;
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(Data));

        #endregion
    }
}
