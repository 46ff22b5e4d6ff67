/*
 * Adds one shared logger to the static CTCLogic partial class, created once for the CTCLogic type
 * by the static field initialiser, for use across the class.
 */
using RenveFen.Framework;
using RenveFen.Data;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model.Entities;
using System.Security.Cryptography;
using System.Transactions;
using RenveFen.Framework.Cache;
using System.Data.Entity;
using Z.EntityFramework.Plus;
using DevExpress.Data.Filtering;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CTCLogic));
    }
}
