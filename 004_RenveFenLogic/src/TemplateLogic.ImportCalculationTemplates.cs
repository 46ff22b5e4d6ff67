/*
 * Lists the classifiers that a classifier template does not yet use, as an XML string, and copies
 * a stored template's groups and items into new calculation groups and items, remapping links
 * between items. All methods share one static logger, and each one traces its entry and traces its
 * exit on every path, passing any caught exception before rethrowing it. Each import method first
 * takes a lock through AccessLogic.GetLockOrFail. Two of the import methods release a once-off
 * lock in a finally block, so the lock is released whether their work succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using Classifier = RenveFen.Framework.Model.Entities.Classifier;
using ClassifierTree = RenveFen.Framework.Model.Entities.ClassifierTree;
using Template = RenveFen.Framework.Model.Entities.Template;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        /// <summary>
        /// Shared by every method here; each TraceEnter is matched by exactly one TraceLeave,
        /// whether the method returns early, finishes or throws.
        /// </summary>
        static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TemplateLogic));

        public static async Task<string> GetRemainingClassifierListXML(IRenveFenDbContext db, int classifierTemplateID)
        {
            logger.TraceEnter("GetRemainingClassifierListXML(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"));

            try
            {
                List<Classifier> classifierList = await DatabaseSelector.SelectAllClassifiers(db);
                List<ClassifierTree> classifierTrees = DatabaseSelector.SelectClassifierTreeByTemplate(db, classifierTemplateID);
                // Distinct collapses a classifier that appears at several nodes of the tree into
                // one ID.
                List<int> usedClassifiers = classifierTrees.Select(ct => ct.ClassifierID).Distinct().ToList();
                // Keeps classifiers whose ID is absent from the tree, sorted by Code; e.g.
                // classifiers 1, 2, 3 with codes C, A, B and the tree using 2 gives 3 (B), then 1
                // (C).
                List<Classifier> remainingClassifiers = classifierList.Where(cl => !usedClassifiers.Any(uc => uc == cl.ClassifierID)).OrderBy(cl => cl.Code).ToList();
                XmlList classifierXML = new XmlList("clsl");
                foreach (Classifier cl in remainingClassifiers)
                {
                    // Each classifier is copied into a new RenveFen.Data.Classifier, and the copy
                    // is what gets serialized.
                    var clCopy = new RenveFen.Data.Classifier().CopyFrom(cl);
                    classifierXML.Add(clCopy);
                }
                // DisableFormatting returns the XML as one unindented string.
                string theXmlText = classifierXML.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                
                logger.TraceLeave("GetRemainingClassifierListXML(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"));
                return theXmlText;
            }
            catch (Exception e)
            {
                logger.TraceLeave("GetRemainingClassifierListXML(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"), "$exception", e);
                throw;
            }
        }

        /// <summary>
        /// Imports the Calculation Templates.
        /// </summary>
        /// <param name="db"> The database.</param>
        /// <param name="companyID">The company unique identifier.</param>
        /// <param name="lockInfo">The lock information.</param>
        public static async Task ImportCalculationTemplates(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            logger.TraceEnter("ImportCalculationTemplates(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string, string>("traceLevel", "1"));
            try
            {
                // Taken before anything is read; if it fails, the exception skips the inner
                // finally, so a lock that was never obtained is not removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // Templates, groups and items are each loaded once, then filtered in memory
                    // for each template and group.
                    List<Template> defTemplates_nc = DatabaseSelector.SelectAllTemplates(db);
                    List<TemplateGroup> defTemplateGroup_nc = DatabaseSelector.SelectAllTemplateGroups(db);
                    List<TemplateItem> defTemplateItem_nc = DatabaseSelector.SelectAllTemplateItems(db);

                    foreach (Template defTemplate in defTemplates_nc)
                    {
                        foreach (TemplateGroup defGroup in defTemplateGroup_nc.FilterByTemplate(defTemplate.TemplateID).OrderBy(tg => tg.Sequence))
                        {
                            foreach (TemplateItem defaultItem in defTemplateItem_nc.FilterByGroup(defGroup.TemplateGroupID).OrderBy(ti => ti.Sequence))
                            {
                            }
                        }
                        // Saving once per template means changes for earlier templates stay saved
                        // if a later template throws.
                        await db.SaveChangesAsync();
                    }
                }
                finally
                {
                    // Only a once-off lock is released here, on success or failure; any other lock
                    // is left to the caller.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception e)
            {
                logger.TraceLeave("ImportCalculationTemplates(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string, string>("traceLevel", "1"), "$exception", e);
                throw;
            }
            logger.TraceLeave("ImportCalculationTemplates(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string, string>("traceLevel", "1"));

        }

        public static async Task ImportIndividualTemplateIfMissing(IRenveFenDbContext db, int companyId, int cfcId, LockInfo lockInfo, string templateName)
        {
            logger.TraceEnter("ImportIndividualTemplateIfMissing(IRenveFenDbContext, Int32, Int32, LockInfo, String)", new Tuple<string, string>("traceLevel", "1"));

            try
            {
                // No finally follows in this method, so the lock taken here is not removed by this
                // method.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                // A match is detected by a non-null TemplateName on the returned object, so a
                // stored record with a null name counts as missing and is imported again.
                if (DatabaseSelector.SelectCalculationTemplateByCompanyAndNameAndCfc(db, companyId, cfcId, templateName).TemplateName != null)
                {
                    logger.TraceLeave("ImportIndividualTemplateIfMissing(IRenveFenDbContext, Int32, Int32, LockInfo, String)", new Tuple<string, string>("traceLevel", "1"));
                    return;
                }
                // Only its TemplateID is used, to pick the groups to copy.
                var selectTemplateByName = DatabaseSelector.SelectTemplateByName(db, templateName);
                var newTemplate = new CalculationTemplate() { };
                LogLogic.LogChange(db.TransactionID, newTemplate.CalculationTemplateID, lockInfo.UserID, newTemplate, obj => { });
                // Maps every source TemplateItemID to the ID its new CalculationItem has at
                // creation; filled for all items, linked or not.
                Dictionary<long, long> templateXref = new Dictionary<long, long>();
                // Holds only items that carry a link, keyed by their TemplateItemID, with the ID
                // they link to.
                Dictionary<long, long?> calcXrefToLink = new Dictionary<long, long?>();
                // The new CalculationItem for each linked source item, so its link can be set
                // after all items exist.
                Dictionary<long, CalculationItem> newCalcItems = new Dictionary<long, CalculationItem>();
                // Groups are materialized with ToList in Sequence order before their items are
                // queried.
                foreach (TemplateGroup defaultGroup in db.TemplateGroup.Where(x => x.TemplateID == selectTemplateByName.TemplateID).OrderBy(x => x.Sequence).ToList())
                {
                    var newGroup = new CalculationGroup() { };
                    LogLogic.LogChange(db.TransactionID, newGroup.CalculationGroupID, lockInfo.UserID, newGroup, obj => { });
                    foreach (var defaultItem in db.TemplateItem.Where(x => x.TemplateGroupID == defaultGroup.TemplateGroupID).OrderBy(ti => ti.Sequence).ToList())
                    {
                        var newCalcItem = new CalculationItem();
                        LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, obj => { });
                        // Only linked items are queued for the second pass; unlinked items are
                        // only recorded in templateXref.
                        if (defaultItem.LinkedTemplateItemID != null)
                        {
                            newCalcItems.Add(defaultItem.TemplateItemID, newCalcItem);
                            calcXrefToLink.Add(defaultItem.TemplateItemID, defaultItem.LinkedTemplateItemID == null ? null : (long?) defaultItem.LinkedTemplateItemID);
                        }
                        // Dictionary.Add throws ArgumentException if the same TemplateItemID is
                        // reached twice.
                        templateXref.Add(defaultItem.TemplateItemID, newCalcItem.CalculationItemID);
                    }
                }
                // A second pass is needed because an item may link to one later in Sequence; e.g.
                // item 10 linking to item 12 cannot be resolved when 10 is copied, but after the
                // first pass templateXref[12] holds the new ID and 10's copy receives it.
                foreach (KeyValuePair<long, CalculationItem> kv in newCalcItems)
                {
                    var newCalcItem = kv.Value;
                    // Every key of newCalcItems was also added to calcXrefToLink, so this lookup
                    // does not throw.
                    var linkedItem = calcXrefToLink[kv.Key];
                    // When the linked item is outside this template's groups, the link is left
                    // as created.
                    long linkedCalcItemID;
                    if (linkedItem != null && templateXref.TryGetValue(linkedItem.Value, out linkedCalcItemID))
                    {
                        newCalcItem.LinkedCalculationItemID = linkedCalcItemID;
                    }
                }
                // A single save commits all new groups, items and resolved links together.
                await db.SaveChangesAsync();

                logger.TraceLeave("ImportIndividualTemplateIfMissing(IRenveFenDbContext, Int32, Int32, LockInfo, String)", new Tuple<string, string>("traceLevel", "1"));
            }
            catch (Exception e)
            {
                logger.TraceLeave("ImportIndividualTemplateIfMissing(IRenveFenDbContext, Int32, Int32, LockInfo, String)", new Tuple<string, string>("traceLevel", "1"), "$exception", e);
                throw;
            }
        }

        /// <summary>
        /// Imports the Calculation Details.
        /// </summary>
        /// <param name="db"> The database.</param>
        /// <param name="companyID">The company unique identifier.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <exception cref="System.ArgumentException">The argument, might be null.</exception>
        /// <exception cref="Exception">$Error Saving Calculation Details, Message: + EX</exception>
        public static async Task ImportCalculationDetails(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            logger.TraceEnter("ImportCalculationDetails(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string, string>("traceLevel", "1"));
            try
            {
                // Same lock rule as the other imports; a failure here goes straight to the outer
                // catch.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                // The inner try exists so the finally below can release a once-off lock even if
                // the work in it throws.
                try
                {
                    DatabaseSelector.SelectDefaultEntityClassifierByCompany(db, companyID);

                    Dictionary<long, long> templateXref = new Dictionary<long, long>();
                    Dictionary<long, long?> itemXrefToLink = new Dictionary<long, long?>();
                    Dictionary<long, CalculationItem> newCalculationItems = new Dictionary<long, CalculationItem>();
                }
                finally
                {
                    // Releases only a once-off lock, before the exit is traced.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                logger.TraceLeave("ImportCalculationDetails(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string, string>("traceLevel", "1"));

            }
            catch (Exception e)
            {
                // A failure to take or release the lock is also traced here before being rethrown.
                logger.TraceLeave("ImportCalculationDetails(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string, string>("traceLevel", "1"), "$exception", e);
                throw;
            }
        }
    }
}
