/*
 * Builds one XML string for a tax period by finding its calc header and then its company's ITLOB
 * header. Whether that header is accepted picks the builder, which yields a group and a grid that
 * are serialized together.
 */
using System;
using System.Xml.Linq;
using MoreLinq;
using Newtonsoft.Json;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Utilities;

namespace RenveFen.Logic {
    public static partial class ITLLogic {
        #region Methods
        public static string GetITLXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles) {
            var xmlList = new XmlList("u");
            XmlList importLogicGroup;
            Grid importLogicGrid;
            var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var obITLHeader = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

            // When accepted, CreateITLXML runs with showFC; otherwise CreateITLOBXML runs and
            // showFC is ignored.
            if (obITLHeader.IsAccepted) {
                ITLLogic.CreateITLXML(db, taxPeriodID, showFC, lockInfo, roles).Deconstruct(out importLogicGroup, out importLogicGrid);
            } else {
                ITLLogic.CreateITLOBXML(db, taxPeriodID, lockInfo, roles).Deconstruct(out importLogicGroup, out importLogicGrid);
            }

            // The group is added before the grid.
            xmlList.Add(importLogicGroup);
            xmlList.Add(importLogicGrid);

            // DisableFormatting leaves out indentation and line breaks.
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }
        
        #endregion                
    }
}
