/*
 * Holds one static logger for the CalculationLogic class, created once when the type is
 * initialized.
 */
using System.Linq.Expressions;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using Z.EntityFramework.Plus;
using DevExpress.Spreadsheet;
using AutoMapper;
using UnitsNet;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Being static and readonly, this single adapter instance serves every call in the class.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationLogic));
    }
}
