/*
 * Builds one XML string for a group's missing exchange rate history over a date period. It awaits
 * a helper that returns an XML part and a grid, returns an empty string when either is absent, and
 * otherwise adds both to one list and serializes it.
 */
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using DevExpress.Data;
using System.Data.Entity.Core.Objects;
using System.Xml.Linq;
using RenveFen.Framework.Model;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Framework;
using System.Data.Entity.Validation;

using MoreLinq;
using RenveFen.Utilities.Extensions;
using RenveFen.Logic.Extensions;
using SaveOptions = System.Xml.Linq.SaveOptions;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Läser in data till missing grupp historiek
        /// </summary>
        /// <param name="db">Databaskontext</param>
        /// <param name="groupID">Grupp-ID</param>
        /// <param name="startDate">Period från datum</param>
        /// <param name="endDate">Period till datum</param>
        /// <param name="lockInfo">Låsinformation</param>
        /// <returns>Grid data för Missing grupp historik</returns>
        public static async Task<string> GetDDTMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            var (xml, grid) = await CreateDDTMissingGroupExchangeRateXML(db, groupID, startDate, endDate, lockInfo);
            // The null-conditional catches both a null grid and a grid whose Rows is null, whereas
            // an empty but non-null Rows collection still produces output.
            if (xml == null || grid?.Rows == null)
                return string.Empty;

            var total = new XmlList("u");
            total.Add(xml);
            total.Add(grid);
            // DisableFormatting keeps the serialized result free of indentation and line breaks.
            var result = total.ToXML().ToString(SaveOptions.DisableFormatting);
            return result;
        }
    }
}
