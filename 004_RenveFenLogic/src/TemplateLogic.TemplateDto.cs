using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Newtonsoft.Json;
using System.Xml.Schema;
using System.ServiceModel.Configuration;
using System.Linq.Expressions;
using AutoMapper;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;


namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        /// <summary>
        /// Shared by every method of this static partial class, so it must stay static; instance
        /// state cannot live here.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(TemplateLogic));

        /// <summary>
        /// Transfer object that carries calculation groups, templates and items together, so they
        /// can be moved as one unit.
        /// </summary>
        public class TemplateDto
        {
            public List<CalculationGroup> CalculationGroups { get; set; }
            public List<CalculationTemplate> CalculationTemplates { get; set; }
            public List<CalculationItem> CalculationItems { get; set; }
        }

        #region Classifier Template

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetClassifierXML.cs
        /// <summary>
        /// Each Get...XML wrapper awaits its Create... counterpart and returns only the XML text of
        /// the grid result, dropping everything else in it.
        /// </summary>
        public static async Task<string> GetClassifierTemplateManagerXML(IRenveFenDbContext db)
        {
            GridResult gridResult = await CreateClassifierTemplateManagerXML(db);
            return gridResult.XmlString;
        }
#endif
#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetListXMLAndDeleteItems.cs
        public static async Task<string> GetClassifierTemplateListXML(IRenveFenDbContext db)
        {
            GridResult gridResult = await CreateClassifierTemplateListXML(db);
            return gridResult.XmlString;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetClassifierXML.cs
        /// <summary>
        /// The tree is built for one classifier template, identified by classifierTemplateID;
        /// lockInfo is passed through unchanged to the builder.
        /// </summary>
        public static async Task<string> GetClassifierTemplateTreeXML(IRenveFenDbContext db, int classifierTemplateID, LockInfo lockInfo)
        {
            GridResult gridResult = await CreateClassifierTemplateTreeXML(db, classifierTemplateID, lockInfo);
            return gridResult.XmlString;
        }
#endif

        #endregion
        #region Classifier


#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetClassifierXML.cs
        /// <summary>
        /// Returns the classifier grid XML; GetClassifierListXML below uses a separate builder, so
        /// the two outputs may differ.
        /// </summary>
        public static async Task<string> GetClassifierXML(IRenveFenDbContext db)
        {
            GridResult gridResult = await CreateClassifierXML(db);
            return gridResult.XmlString;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetListXMLAndDeleteItems.cs
        public static async Task<string> GetClassifierListXML(IRenveFenDbContext db)
        {
            GridResult gridResult = await CreateClassifierListXML(db);
            return gridResult.XmlString;
        }
#endif

        #endregion



    }
}
