/*
 * Holds who created and who last modified a record and when, by both name and user ID. The string
 * passed to the constructor goes unchanged to the XmlObject base, and the constructor only opens a
 * Trace5 scope.
 */
using System;
using System.Reflection;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using System.Runtime.CompilerServices;

namespace RenveFen.Data
{
    public class ModifiedFieldsObjects : XmlObject
    {
        #region LoggerAdapter Members

        private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        public string CreatedBy;

        public int CreatedByUserID;

        public DateTime DateCreated;

        public string ModifiedBy;

        public int ModifiedByUserID;

        public DateTime DateModified;


        public ModifiedFieldsObjects(string v) : base(v)
        {
            using (s_logger.TraceMethodInformation(v, traceLevel: TracerSelector.Trace5))
            {
            }
        }

    }
}
