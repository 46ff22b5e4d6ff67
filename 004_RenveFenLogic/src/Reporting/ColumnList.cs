/*
 * Holds the columns of one ColumnGroup as a KeyedObject of Column, and keeps that owning group so
 * Parent can lead back to it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using RenveFen.Data.Reporting;
using RenveFen.Logic.Reporting.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting
{
    public class ColumnList : KeyedObject<Column>
    {
        public ColumnGroup Parent
        {
            [Trace(TraceLevel.Trivial)]
            get { return _parent; }
        }

        [Trace(TraceLevel.Hierarchy)]
        private ColumnList()
        {
        }

        [Trace(TraceLevel.Hierarchy)]
        public ColumnList(ColumnGroup parent, params object[] metaData) : this(parent, "Default", "Column List", metaData)
        {
        }

        [Trace(TraceLevel.Hierarchy)]
        public ColumnList(ColumnGroup parent, string code, string name, params object[] metaData) : base(code, name, metaData)
        {
            // A parent is required, so a null one stops construction with ArgumentNullException.
            _parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        #region Private Fields

        private readonly ColumnGroup _parent;
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ColumnList));

        #endregion
    }
}
