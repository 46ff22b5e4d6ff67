/*
 * Builds unformatted XML strings for classifier-related screens. Four of the methods await a
 * Create helper that yields local data plus a grid, wrap both in an XmlList named "u" and
 * serialize it. GetMergedReportClassifierTreeXML instead queries the database itself. It reads the
 * company's classifier template, that template's tree, every classifier and the merged report's
 * classifier links, and puts them together under an "r" list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using Classifier = RenveFen.Framework.Model.Entities.Classifier;
using ClassifierTree = RenveFen.Framework.Model.Entities.ClassifierTree;
using Company = RenveFen.Framework.Model.Entities.Company;
using ClassifierTemplate = RenveFen.Framework.Model.Entities.ClassifierTemplate;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        public static async Task<string> GetClassifierTemplateManagerXML(IRenveFenDbContext db)
        {
            var result = await CreateClassifierTemplateManagerXML(db);

            // Local data is added before the grid, and DisableFormatting writes the XML without
            // indentation or line breaks.
            XmlList xmlList = new XmlList("u");
            xmlList.Add(result.LocalData);
            xmlList.Add(result.Grid);

            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetClassifierTemplateTreeXML(IRenveFenDbContext db, int classifierTemplateID, LockInfo lockInfo)
        {
            // The lock information is passed straight through to the helper; this method does not
            // inspect it.
            var result = await CreateClassifierTemplateTreeXML
            (db, classifierTemplateID, lockInfo);

            XmlList xmlList = new XmlList("u");
            xmlList.Add(result.LocalData);
            xmlList.Add(result.Grid);

            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetClassifierXML(IRenveFenDbContext db)
        {
            var result = await CreateClassifierXML(db);

            XmlList xmlList = new XmlList("u");
            xmlList.Add(result.LocalData);
            xmlList.Add(result.Grid);

            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetJournalTemplateEditorXML
        (IRenveFenDbContext db, int companyID, int currentUserID, string[] roles)
        {
            (XmlList xmlList, Grid grid) =  await CreateJournalTemplateEditorXML
            (db, companyID, currentUserID, roles);

            XmlList xmlList2 = new XmlList("u");
            xmlList2.Add(xmlList);
            xmlList2.Add(grid);

            return xmlList2.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetMergedReportClassifierTreeXML(IRenveFenDbContext db, int companyID, int mergedReportID)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyID);
            int? classifierTemplateID = company.ClassifierTemplateID;

            // A company without a classifier template yields an empty string instead of XML, so
            // callers must handle a non-XML result.
            if (!classifierTemplateID.HasValue)
            {
                return string.Empty;
            }

            ClassifierTemplate classifierTemplate =
            DatabaseSelector.SelectClassifierTemplate(db, classifierTemplateID.Value);

            List<ClassifierTree> classifierTreeList =
            DatabaseSelector.SelectClassifierTreeByTemplate(db, classifierTemplate.ClassifierTemplateID);

            // All classifiers are loaded once and serve two uses: looking up names for tree nodes
            // and emitting the full "clsl" list.
            List<Classifier> classifierList = await DatabaseSelector.SelectAllClassifiers(db);
            List<MergedReportClassifier> mergedReportClassifierList =
            DatabaseSelector.SelectMergedReportClassifiersByMergedReport(db, mergedReportID);

            // The local data carries only the global number format, and localData refers to this
            // same instance.
            CalcType calcType = new CalcType();

            string numberFormat = await GlobalLogic.CreateNumberFormat(db);

            calcType.NumberFormat = numberFormat;
            CalcType localData = calcType;

            XmlList xmlList = new XmlList("ctrl");

            foreach (ClassifierTree classifierTree in classifierTreeList)
            {
                // Each tree node is matched to its classifier by ClassifierID, and the
                // classifier's name is set on a new data object before CopyFrom copies the tree
                // entity into it.
                var classifier = EnumerableFilter.FilterItem(classifierList, classifierTree.ClassifierID);

                var objTreeItem =
                InitHelper.CopyFrom(new RenveFen.Data.ClassifierTree { Classifier = classifier.ClassifierName }, classifierTree);

                xmlList.Add(objTreeItem);
            }

            XmlList xmlList2 = new XmlList("clsl");

            foreach (Classifier classifier in classifierList)
            {
                var obj = InitHelper.CopyFrom(new RenveFen.Data.Classifier(), classifier);

                xmlList2.Add(obj);
            }

            XmlList xmlList3 = new XmlList("mrcl");

            foreach (MergedReportClassifier mergedReportClassifier in mergedReportClassifierList)
            {
                // Each merged-report link is copied into an MCInfo object for the "mrcl" list.
                var obj = InitHelper.CopyFrom(new MCInfo(), mergedReportClassifier);

                xmlList3.Add(obj);
            }

            // The root "r" holds the local data, the tree list "ctrl", the classifier list "clsl"
            // and the merged-report links "mrcl", added in that order.
            XmlList xmlList4 = new XmlList("r");
            xmlList4.Add(localData);
            xmlList4.Add(xmlList);
            xmlList4.Add(xmlList2);
            xmlList4.Add(xmlList3);

            return xmlList4.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    }
}
