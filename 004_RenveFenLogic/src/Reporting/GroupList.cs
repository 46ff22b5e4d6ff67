/*
 * Keyed collection of Group objects that, unlike ColumnList, keeps no parent, so it can be built
 * empty or from a code, name and metadata.
 */
using System.Linq.Expressions;
using RenveFen.Data.Reporting;
using RenveFen.Logic.Reporting.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting
{
    public class GroupList : KeyedObject<Group>
    {
        [Trace(TraceLevel.Hierarchy)]
        public GroupList()
        {
        }

        [Trace(TraceLevel.Hierarchy)]
        public GroupList(string code, string name, params object[] metaData) : base(code, name, metaData)
        {
        }

        #region Private Fields

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(GroupList));

        #endregion
    }
}
