/*
 * Gives the partial GroupLogic class one static logger, created when the type is initialized and
 * usable from every other part of the class.
 */
using DevExpress.Data;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System.ServiceModel;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using Z.EntityFramework.Plus;
using Z.EntityFramework.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Being static, this single logger is shared by every method in all parts of GroupLogic.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(GroupLogic));
    }
}
