using RenveFen.Framework;
using RenveFen.Data;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Common.v1;
using RenveFen.Framework.Model.v2022;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.CustomException;
using System.Security.Cryptography;
using System.Transactions;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Helper;
using static RenveFen.Framework.Enums;
using System.Data.Entity;
using Z.EntityFramework.Plus;
using RenveFen.Data.Mapper;
using RenveFen.Data.ModelFilter;
using DevExpress.Data.Filtering;
using RenveFen.Data.Common.v1;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        /// <summary>
        /// One logger shared by every part of this static partial class, created once when the type
        /// initializes, so approval and locking steps log under the same CTCLogic source.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CTCLogic));
    }
}
