/*
 * Holds one row of SQL error details: number, severity, state, procedure, line and message. The
 * numeric fields are nullable so that NULL columns map without failing.
 */
using System;

namespace RenveFen.Framework.Model
{
    public class maint_BackupDatabaseReturnModel
    {
        public Nullable<int> ErrorNumber { get; set; }
        public Nullable<int> ErrorSeverity { get; set; }
        public Nullable<int> ErrorState { get; set; }
        public string ErrorProcedure { get; set; }
        public Nullable<int> ErrorLine { get; set; }
        public string ErrorMessage { get; set; }
    }
}
