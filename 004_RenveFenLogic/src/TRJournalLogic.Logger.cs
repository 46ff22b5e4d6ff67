/*
 * Gives the static TRJournalLogic class one logger, got from LogManagerAdapter for its own type
 * and shared by all its static members.
 */
using Z.EntityFramework.Plus;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using AutoMapper;
using RenveFen.Framework.Cache;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using System.Data.Entity;
using RenveFen.Logic.Services;

namespace RenveFen.Logic
{
    public static partial class TRJournalLogic
    {
        /// <summary>
        /// Set during type initialization, so it is ready before any static member reads it.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(TRJournalLogic));
    }
}
