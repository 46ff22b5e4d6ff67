using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters; // APPLICATION LOGGING
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        internal static bool IsCalculationEditable(int companyID, string[] roles)
        {
            try
            {
                // Company 0 is the default template company. Only a System Administrator may edit
                // there. For any other company, each of the four listed roles is enough. A null
                // roles array throws here.
                if (companyID == 0)
                {
                    if (roles.Contains("System Administrator"))
                    {
                        return true;
                    }
                }
                else
                {
                    if (roles.Contains("Preparer"))
                        return true;
                    if (roles.Contains("Reviewer"))
                        return true;
                    if (roles.Contains("Approver"))
                        return true;
                    if (roles.Contains("System Administrator"))
                        return true;
                }

                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.TemplateEdits.cs (this one adds the RenveFen.Data.Classifier DTO to a db.Classifiers set; the 005 model's set is db.Classifier of entities)
        public static async Task AddClassifier(IRenveFenDbContext db, Data.Classifier classifier, Data.LockInfo lockInfo, string[] roles)
        {
            db.Classifiers.Add(classifier);
            
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is TemplateLogic.UpdateClassifiersAndJournals.cs (this one finds the RenveFen.Data.Classifier DTO by ClassifierId in a db.Classifiers set and SetValues(classifier) the DTO, whose public fields copy nothing onto the 005 entity)
        public static async Task UpdateClassifier(IRenveFenDbContext db, Data.Classifier classifier, Data.LockInfo lockInfo, string[] roles)
        {
            Data.Classifier existingClassifier = await db.Classifiers.FindAsync(classifier.ClassifierId);
            if (existingClassifier == null)
            {
                throw new Exception("Classifier not found");
            }

            // SetValues copies the incoming scalar values onto the tracked entity, so every mapped
            // property is overwritten, including ones the caller left at their defaults.
            db.Entry(existingClassifier).CurrentValues.SetValues(classifier);
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.DeleteClassifiersAndTemplates.cs
        public static async Task DeleteClassifier(IRenveFenDbContext db, int classifierID, Data.LockInfo lockInfo, string[] roles)
        {
            // A missing ID is ignored, and no save is made.
            Data.Classifier? classifier = await db.FindAsync<Data.Classifier>(classifierID);
            if (classifier != null)
            {
                db.Classifiers.Remove(classifier);
                await db.SaveChangesAsync();
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.TemplateEdits.cs (this one adds the RenveFen.Data.ClassifierTemplate DTO to a db.ClassifierTemplates set; the 005 model's set is db.ClassifierTemplate of entities)
        public static async Task AddClassifierTemplate(IRenveFenDbContext db, Data.ClassifierTemplate template, Data.LockInfo lockInfo)
        {
            db.ClassifierTemplates.Add(template);
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.UpdateClassifiersAndJournals.cs
        public static async Task UpdateClassifierTemplate(IRenveFenDbContext db, Data.ClassifierTemplate template, Data.LockInfo lockInfo)
        {
            Data.ClassifierTemplate? existingTemplateItem = await db.FindAsync<Data.ClassifierTemplate>(template.ClassifierTemplateId);

            if (existingTemplateItem == null)
            {
                throw new Exception("Classifier template not found");    
            }
            
            db.Entry(existingTemplateItem).CurrentValues.SetValues(template);
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.DeleteClassifiersAndTemplates.cs
        public static async Task DeleteClassifierTemplate(IRenveFenDbContext db, int classifierTemplateID, Data.LockInfo lockInfo)
        {
            Data.ClassifierTemplate? classifierTemplate = await db.FindAsync<Data.ClassifierTemplate>(classifierTemplateID);
            if (classifierTemplate != null)
            {
                db.ClassifierTemplates.Remove(classifierTemplate);
                await db.SaveChangesAsync();
            }
        }
#endif

        public static async Task AddTemplateBranch(IRenveFenDbContext db, int classifierTemplateID, Guid parentID, int classifierID, Data.LockInfo lockInfo)
        {
            ClassifierTree branch = new ClassifierTree();
            branch.ClassifierTemplateID = classifierTemplateID;
            // The parent is stored as given. Nothing here checks that it exists or belongs to the
            // same template.
            branch.ParentClassifierTreeID = parentID;
            branch.ClassifierID = classifierID;
            db.ClassifierTree.Add(branch);
            await db.SaveChangesAsync();
        }

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.CopyTemplates.cs
        public static async Task ChangeTemplateBranch(IRenveFenDbContext db, Guid branchID, Guid newParentID, Data.LockInfo lockInfo)
        {
            // An unknown branch ID is ignored, but SaveChangesAsync still runs and commits any
            // other pending changes in the context.
            Data.ClassifierTemplateBranch? existingBranch = await db.ClassifierTemplateBranches.FindAsync(branchID);
            if (existingBranch != null)
            {
                existingBranch.ParentClassifierTemplateBranchID = newParentID;
            }

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.GetListXMLAndDeleteItems.cs
        public static async Task DeleteTemplateBranch(IRenveFenDbContext db, Guid branchID, Data.LockInfo lockInfo)
        {
            // An unknown ID is ignored. The save still commits other pending changes.
            Data.ClassifierTemplateBranch? existingItem = await db.ClassifierTemplateBranches.FindAsync(branchID);
            if (existingItem != null)
            {
                db.ClassifierTemplateBranches.Remove(existingItem);
            }

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.ImportCalculationTemplates.cs
        public static async Task ImportIndividualTemplateIfMissing(IRenveFenDbContext db, int companyId, int cfcId, Data.LockInfo lockInfo, string templateName)
        {
            List<CalculationTemplate> templates = DatabaseSelector.SelectCalculationTemplatesByCompany(db, cfcId);

            // The check uses cfcId, the company the copy is made onto from company 0. The
            // template is copied only when cfcId has no template with this exact name, and the
            // comparison is case-sensitive.
            if (!templates.Any(t => t.TemplateName == templateName))
            {
                // copyCompanyID 0 with CopyOneTemplate copies only the company-0 template whose
                // name matches.
                await CreateEachCalculationTemplate(db, companyID: cfcId, copyCompanyID: 0, lockInfo: lockInfo, defaultTemplate: false,
                    templateName: templateName, CopyOneTemplate: true);
            }
        }
#endif

        public static List<TemplateDto> GetTemplateDtos(IRenveFenDbContext db, int copyCompanyID, string copyTemplate, bool CopyOneTemplate, bool defaultTemplate)
        {
            try
            {
                List<CalculationTemplate> newTemp = new List<CalculationTemplate>();
                TemplateDto templateData = new TemplateDto();

                // The default path reads the global Template, TemplateGroup and TemplateItem
                // tables. It maps them onto calculation shapes and keeps their IDs, so
                // CalculationTemplateID equals TemplateID, and so on. Groups and items are marked
                // ForTemplate, and every item gets AllowEdit.
                if (defaultTemplate == true)
                {
                    List<Template> copyTemp = DatabaseSelector.SelectAllTemplates(db);
                    List<TemplateGroup> copyGroups = DatabaseSelector.SelectAllTemplateGroups(db);
                    List<TemplateItem> copyItems = DatabaseSelector.SelectAllTemplateItems(db);

                    templateData = new TemplateDto
                    {
                        CalculationTemplates = copyTemp
                            .Select(t => new CalculationTemplate()
                            {
                                CalculationTemplateID = t.TemplateID,
                                TemplateName = t.TemplateName,
                                Active = t.Active,
                                Hidden = t.Hidden,
                                CreatedByUserID = t.CreatedByUserID,
                                DateCreated = t.DateCreated,
                                ModifiedByUserID = t.ModifiedByUserID,
                                DateModified = t.DateModified
                            }).ToList(),

                        CalculationGroups = copyGroups
                            .Select(g =>
                                new Framework.Model.Entities.CalculationGroup()
                                {
                                    CalculationGroupID = g.TemplateGroupID,
                                    CalculationTemplateID = g.TemplateID,
                                    Sequence = g.Sequence,
                                    GroupCode = g.GroupCode,
                                    Hidden = g.Hidden,
                                    DisplayText = g.DisplayText,
                                    AllowChildren = g.AllowChildren,
                                    AllowEdit = g.AllowEdit,
                                    AllowSpecialIncome = g.AllowSpecialIncome,
                                    AllowDTCMap = g.AllowDTCMap,
                                    LinkedItems = g.LinkedItems,
                                    NegativeNumbers = g.NegativeNumbers,
                                    EnforceSign = g.EnforceSign,
                                    ForTemplate = true,
                                    CreatedByUserID = g.CreatedByUserID,
                                    DateCreated = g.DateCreated,
                                    ModifiedByUserID = g.ModifiedByUserID,
                                    DateModified = g.DateModified,
                                    Active = g.Active
                                }).ToList(),

                        CalculationItems = copyItems
                            .Select(i =>
                                new Framework.Model.Entities.CalculationItem()
                                {
                                    CalculationItemID = i.TemplateItemID,
                                    CalculationGroupID = i.TemplateGroupID,
                                    LinkedCalculationItemID = i.LinkedTemplateItemID,
                                    DisplayText = i.DisplayText,
                                    Sequence = i.Sequence,
                                    ForTemplate = true,
                                    CreatedByUserID = i.CreatedByUserID,
                                    DateCreated = i.DateCreated,
                                    ModifiedByUserID = i.ModifiedByUserID,
                                    DateModified = i.DateModified,
                                    Active = i.Active,
                                    AllowEdit = true
                                }).ToList()
                    };
                }
                else
                {
                    // copy one template for a CFC
                    if (CopyOneTemplate)
                    {
                        // Only the template name is filtered here. The groups and items below are
                        // still all of copyCompanyID's, whichever templates were picked.
                        newTemp = DatabaseSelector.SelectCalculationTemplatesByCompany(db, copyCompanyID)
                            .Where(d => d.TemplateName == copyTemplate).ToList();
                    }
                    else
                    {
                        newTemp = DatabaseSelector.SelectCalculationTemplatesByCompany(db, copyCompanyID).ToList();
                    }


                    templateData = new TemplateDto
                    {
                        CalculationTemplates = newTemp,
                        CalculationGroups = FetchHelper.SelectCalculationGroupsByCompany(db, copyCompanyID),
                        CalculationItems = FetchHelper.SelectCalculationItemsForTemplateByCompany(db, copyCompanyID)
                    };
                }

                // The result is always a list with exactly one DTO. Callers flatten it with
                // SelectMany.
                List<TemplateDto> newTemplate = new List<TemplateDto>();
                newTemplate.Add(templateData);

                return newTemplate;
            }
            catch (Exception)
            {
                throw;
            }
        }

#if OTHER_VERSION // the copy built is TemplateLogic.CreateClassifierXML.cs; this one only forwards to CopyCalculationTemplates, whose chosen copy (TemplateLogic.CopyTemplates.cs) calls CreateEachCalculationTemplate back
        public static async Task CreateEachCalculationTemplate(IRenveFenDbContext db, int companyID, int copyCompanyID, Data.LockInfo lockInfo, bool defaultTemplate, string templateName, bool CopyOneTemplate)
        {
            if (defaultTemplate == true)
            {
                // The default path always copies from company 0, whatever copyCompanyID was
                // passed.
                await CopyCalculationTemplates(db, companyID, copyCompanyID: 0, lockInfo, true);
            }
            else
            {
                await CopyCalculationTemplates(db, companyID, copyCompanyID, lockInfo, false, templateName, CopyOneTemplate);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from TemplateLogic.ImportCalculationTemplates.cs
        public static async Task ImportCalculationTemplates(IRenveFenDbContext db, int companyID, Data.LockInfo lockInfo)
        {
            int copyCompanyID = 0; // Use the Default Template company

            // Company 0 holds the default templates. Item IDs found there are kept, and only data
            // tied to items outside this set is cleared for the company.
            HashSet<int> defaultItemIds = DatabaseSelector.SelectCalculationItemsForTemplateByCompany(db, 0)
                .Select(i => i.CalculationItemID)
                .ToHashSet();

            // Delete company-specific calculation item information
            await db.CalculationItemInformations
                .Where(i => i.CompanyId == companyID && !defaultItemIds.Contains(i.CalculationItemId))
                .DeleteAsync();

            // Clear additional Information values from existing column items
            List<CalculationColumnItem> columnItems = DatabaseSelector.SelectCalculationColumnItemsByCompany(db, companyID);

            // Only column items that point outside the default item set lose their additional
            // information. Values on default items are kept.
            foreach (CalculationColumnItem col in columnItems.Where(c => !defaultItemIds.Contains(c.CalculationItemID)))
            {
                db.Entry(col).Entity.AdditionalInformation = null;
            };

            // The deletes and cleared values are saved before the copy begins, so the copy runs
            // against the reduced data.
            await db.SaveChangesAsync();

            // Copy new version of calculation templates
            await CopyCalculationTemplates(db, companyID, copyCompanyID, lockInfo, true);
        }
#endif

#if OTHER_VERSION // the copy built is TemplateLogic.CopyTemplates.cs; this one calls RemoveDifferences/InsertNewData/AddMissingEntities, which exist nowhere
        /// <summary>
        /// The order is fixed: first build the source lists, then remove differences, then insert,
        /// then add missing entities. Each step receives the same three lists. With defaultTemplate
        /// set, copyCompanyID, templateName and CopyOneTemplate are not used when the lists are
        /// built.
        /// </summary>
        public static async Task CopyCalculationTemplates(IRenveFenDbContext db, int companyID, int copyCompanyID, Data.LockInfo lockInfo, bool defaultTemplate = false, string templateName = "", bool CopyOneTemplate = false)
        {

            // 1) Build DTO from db
            List<TemplateDto> data = GetTemplateDtos(db, copyCompanyID, templateName, CopyOneTemplate, defaultTemplate);

            List<CalculationTemplate> TemplatesToCopy = data.SelectMany(d => d.CalculationTemplates).ToList();
            List<CalculationGroup> GroupsToCopy = data.SelectMany(d => d.CalculationGroups).ToList();
            // Items with no link sort first (key 0), then linked items by link ID, so an item
            // without a link is always placed before any item that refers to another one. Example:
            // link IDs null, 7, null, 3 are ordered null, null, 3, 7.
            List<CalculationItem> ItemsToCopy = data.SelectMany(d => d.CalculationItems)
                .OrderBy(d => d.LinkedCalculationItemID == null ? 0 : 1)
                .ThenBy(d => d.LinkedCalculationItemID).ToList();

            // 2) Remove differences in CalculationTemplates
            await RemoveDifferences(db, companyID, TemplatesToCopy, GroupsToCopy, ItemsToCopy);

            // 3) Insert new records from DTO
            await InsertNewData(db, companyID, TemplatesToCopy, GroupsToCopy, ItemsToCopy);

            // 4) Add missing entities
            await AddMissingEntities(db, companyID, TemplatesToCopy, GroupsToCopy, ItemsToCopy);

        }
#endif

        public static async Task AddTemplateItem(IRenveFenDbContext db, int templateGroupId, string displayText, Data.LockInfo lockInfo)
        { 
            Framework.Model.Entities.TemplateItem newItem = new Framework.Model.Entities.TemplateItem
            {
                TemplateGroupID = templateGroupId,
                DisplayText = displayText,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                DateModified = DateTime.Now,
                Active = true,
                Sequence = 999 
            };

            db.TemplateItem.Add(newItem);
            await db.SaveChangesAsync();
        }

        //Update Template Group based on displayText and templateGroupId
#if OTHER_VERSION // another copy of this member is built from TemplateLogic.UpdateTemplateGroupAndItem.cs
        public static async Task UpdateTemplateGroup(IRenveFenDbContext db, int templateGroupID, string displayText, Data.LockInfo lockInfo)
        {
            Framework.Model.Entities.TemplateGroup existingGroup = await db.TemplateGroups.FindAsync(templateGroupID);

            if (existingGroup == null)
            {
                // An unknown group ID throws instead of being ignored, unlike the branch and
                // classifier deletes.
                throw new Exception("No template group exists to update");
            }

            existingGroup.DisplayText = displayText;
            existingGroup.ModifiedByUserID = lockInfo.UserID;
            // Only the display text and the modified fields change. DateModified uses local server
            // time.
            existingGroup.DateModified = DateTime.Now;

            await db.SaveChangesAsync();
        }
#endif
    }
}
