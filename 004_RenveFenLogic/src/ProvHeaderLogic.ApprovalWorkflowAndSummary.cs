/*
 * Moves a calculation header through an approval workflow and builds its summary output.
 * SubmitForApproval, Reviewed, Approve and Reject each follow the same steps: they write a
 * CalculationStateHistory row and a new CalculationStateID inside UpdateAsync, queue task
 * messages, attachments and assignments, and then save with SubmitAsync. Reviewed and Reject find
 * the thread by its root messages, which are those with a null ResponseTo, as SubmitForApproval
 * creates them. The three summary methods read one XML string from dbo.GetSummaryData and turn its
 * ProvSearch elements into a grid result, a compressed grid markup string or a yes/no flag; the
 * first two also add breadcrumbs to lockInfo, chosen by the caller's roles.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Entities = RenveFen.Framework.Model.Entities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        /// <summary>
        /// The logger is static, so every call of this class shares one instance.
        /// </summary>
        private static LoggerAdapter Tracer = LogManagerAdapter.GetLogger(typeof(ProvHeaderLogic));

        /// <summary>
        /// Sets the header to PendingApproval, picks one random user in the Approver role and fills
        /// the task with the message, that user's assignment, the header link and the attachments.
        /// Only a failure in the final save becomes a returned string, and null means success.
        /// SingleAsync throws unless exactly one Approver role exists, and FirstAsync throws if
        /// that role has no users; both of these escape as exceptions.
        /// </summary>
        public static async Task<string> SubmitForApproval(IRenveFenDbContext db, int provHeaderID, Data.TaskHeader task, Data.TaskMessage msg, List<Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            // Read once so that SubmissionDate and MessageDateTime carry the same instant.
            var now = DateTime.Now;

            //set the state to pending approval
            var pendingState = Enums.CalculationState.PendingApproval;
            // Inside the callback, the history row reads x.CalculationStateID before that field is
            // overwritten. Swapping the two steps would record the new state as the previous one.
            // The same order is kept in every state change below.
            await db.GetProvHeaderByIDQry(provHeaderID).UpdateAsync(x =>
            {
                db.CalculationStateHistory.Add(new Entities.CalculationStateHistory
                {
                    ProvHeaderID = x.ProvHeaderID,
                    PreviousStateID = x.CalculationStateID,
                    NewStateID = (short)pendingState,
                    ChangedUserID = lockInfo.UserID
                });

                x.CalculationStateID = (short)pendingState;
                x.ModifiedByUserID = lockInfo.UserID;
            });

            //get the approve role
            var approveRole = await (from e in db.aspnet_Roles
                                     where e.RoleName == RenveFen.Data.Consts.AppAuthRoles.Approver
                                     select e.RoleId).SingleAsync();

            //get the review user
            var reviewUser = await (from e in db.aspnet_UsersInRoles
                                    from u in db.aspnet_Users
                                    where e.UserId == u.UserId && e.RoleId == approveRole
                                    select u).OrderBy(x => Guid.NewGuid()).FirstAsync(); //get a single random user

            //associate the task to task result
            task.AssignedUserRoleID = approveRole.FromHexToGuid();
            task.SubmissionDate = now;

            // A null ResponseTo makes this a root message. Reviewed and Reject later select roots
            // by that test to find whom to reply to and whom to assign.
            msg.MessageType = (int)Data.SearchEnums.TaskMessageType.Submit;
            msg.MessageDateTime = now;
            msg.UserID = lockInfo.UserID;
            msg.ResponseTo = null;

            task.TaskMessages.Add(msg);

            // Ties the randomly chosen approver to this message through the message's current
            // TaskMessageID.
            task.TaskAssignments.Add(new Entities.TaskAssignment
            {
                TaskMessageID = msg.TaskMessageID,
                UserID = reviewUser.UserId
            });

            task.TaskProvHeaders.Add(new Entities.TaskProvHeader
            {
                ProvHeaderID = provHeaderID
            });

            // Each attachment is pointed at the submitted message before it joins the task.
            foreach (var attachment in attachments)
            {
                attachment.TaskMessageID = msg.TaskMessageID;
                task.TaskMessageAttachments.Add(attachment);
            }

            try
            {
                // The state history, the header change and the task additions are all saved in
                // this one call.
                await db.SubmitAsync();

                return null; //success
            }
            catch (Exception ex)
            {
                // The caller receives the exception text instead of an exception.
                return ex.Message;
            }
        }

        /// <summary>
        /// Adds a Submit-type reply to the most recent root message and assigns it to the author of
        /// the earliest root. It then sets the header to PendingApproval or SubmittedForApproval,
        /// depending on the assignment check below.
        /// </summary>
        public static async Task Reviewed(IRenveFenDbContext db, int provHeaderID, Guid taskHeaderID, Data.TaskMessage msg, List<Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var now = DateTime.Now;

            // Loads the messages of the task together with their attachments and assignments, so
            // the roots and their assignments can be inspected in memory.
            var messages = await db.GetTaskMessagesWithAttachments(taskHeaderID);
            // Roots are ordered oldest first. Example: roots at 09:00 by user A and 11:00 by user
            // B give a reply to B's message and an assignment to A. With no roots, Last() throws
            // InvalidOperationException before anything is queued.
            var tasks = messages.Where(x => x.TaskMessage.ResponseTo == null).OrderBy(x => x.TaskMessage.MessageDateTime).ToList();

            var newMsg = new Entities.TaskMessage();
            newMsg.TaskHeaderID = taskHeaderID;
            newMsg.Message = msg.Message;
            newMsg.MessageType = (int)Data.SearchEnums.TaskMessageType.Submit;
            newMsg.MessageDateTime = now;
            newMsg.TaskHeaderID = msg.TaskHeaderID;
            newMsg.UserID = lockInfo.UserID;
            // The reply always targets the newest root, not the message being displayed.
            newMsg.ResponseTo = tasks.Last().TaskMessage.TaskMessageID;

            db.TaskMessage.Add(newMsg);
            foreach (var attachment in attachments)
            {
                attachment.TaskMessageID = newMsg.TaskMessageID;
                db.TaskMessagesAttachments.Add(attachment);
            }

            //Assign the person to whom message is being replied to.
            var userWhoToAssign = tasks.FirstOrDefault().TaskMessage.UserID;
            // DateCreated and DateModified are both set to now, so this assignment sorts as newest
            // by DateModified.
            db.TaskAssignments.Add(new Entities.TaskAssignment
            {
                TaskMessageID = newMsg.TaskMessageID,
                UserID = userWhoToAssign,
                DateCreated = now,
                DateModified = now
            });

            // For each root, takes its assignment with the latest DateModified and checks whether
            // that assignment points at the new message's id. If any root matches, the header
            // becomes PendingApproval. A root with no assignments makes FirstOrDefault return
            // null, and reading TaskMessageID then throws NullReferenceException.
            if (tasks.Where(x => x.TaskAssignments.OrderByDescending(y => y.DateModified).FirstOrDefault().TaskMessageID == newMsg.TaskMessageID).Any())
            {
                //PendingApproval
                var pendingState = Enums.CalculationState.PendingApproval;
                await db.GetProvHeaderByIDQry(provHeaderID).UpdateAsync(x =>
                {
                    db.CalculationStateHistory.Add(new Entities.CalculationStateHistory
                    {
                        ProvHeaderID = x.ProvHeaderID,
                        PreviousStateID = x.CalculationStateID,
                        NewStateID = (short)pendingState,
                        ChangedUserID = lockInfo.UserID
                    });

                    x.CalculationStateID = (short)pendingState;
                    x.ModifiedByUserID = lockInfo.UserID;
                });
            }
            else
            {
                // Any other result moves the header to SubmittedForApproval, with the same
                // history-then-assign order.
                var returnToInitiator = Enums.CalculationState.SubmittedForApproval;
                await db.GetProvHeaderByIDQry(provHeaderID).UpdateAsync(x =>
                {
                    db.CalculationStateHistory.Add(new Entities.CalculationStateHistory
                    {
                        ProvHeaderID = x.ProvHeaderID,
                        PreviousStateID = x.CalculationStateID,
                        NewStateID = (short)returnToInitiator,
                        ChangedUserID = lockInfo.UserID
                    });

                    x.CalculationStateID = (short)returnToInitiator;
                    x.ModifiedByUserID = lockInfo.UserID;
                });
            }

            // Saves the reply, attachments, assignment and state change together.
            await db.SubmitAsync();
        }

        /// <summary>
        /// Sets the header to Approved and adds an Approved-type message with its attachments. It
        /// adds no assignment and loads no thread, so ResponseTo stays unset.
        /// </summary>
        public static async Task Approve(IRenveFenDbContext db, int provHeaderID, Guid taskHeaderID, Data.TaskMessage msg, List<Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var now = DateTime.Now;

            //update state to approved
            var approvedState = Enums.CalculationState.Approved;
            // Same pattern: the history row captures the previous state before it is overwritten.
            await db.GetProvHeaderByIDQry(provHeaderID).UpdateAsync(x =>
                    {
                        db.CalculationStateHistory.Add(new Entities.CalculationStateHistory
                        {
                            ProvHeaderID = x.ProvHeaderID,
                            PreviousStateID = x.CalculationStateID,
                            NewStateID = (short)approvedState,
                            ChangedUserID = lockInfo.UserID
                        });

                        x.CalculationStateID = (short)approvedState;
                        x.ModifiedByUserID = lockInfo.UserID;
                    });

            var newMsg = new Entities.TaskMessage();
            newMsg.MessageDateTime = now;
            newMsg.MessageType = (int)Data.SearchEnums.TaskMessageType.Approved;
            // Links the approval through ResponseToTaskSearchResultID copied from the incoming
            // message, not through ResponseTo.
            newMsg.ResponseToTaskSearchResultID = msg.ResponseToTaskSearchResultID;
            newMsg.TaskHeaderID = taskHeaderID;
            newMsg.Message = msg.Message;
            newMsg.UserID = lockInfo.UserID;

            db.TaskMessage.Add(newMsg);

            foreach (var attachment in attachments)
            {
                attachment.TaskMessageID = newMsg.TaskMessageID;
                db.TaskMessagesAttachments.Add(attachment);
            }

            await db.SubmitAsync();
        }

        /// <summary>
        /// Fills the incoming message as a Reject reply to the newest root, assigns it to the
        /// earliest root's author and sets the header to Rejected. The root selection and the
        /// Last() rule are the same as in Reviewed.
        /// </summary>
        public static async Task Reject(IRenveFenDbContext db, int provHeaderID, Guid taskHeaderID, Data.TaskMessage msg, List<Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var now = DateTime.Now;

            var messages = await db.GetTaskMessagesWithAttachments(taskHeaderID);
            var tasks = messages.Where(x => x.TaskMessage.ResponseTo == null).OrderBy(x => x.TaskMessage.MessageDateTime).ToList();

            msg.MessageDateTime = now;
            msg.TaskHeaderID = taskHeaderID;
            msg.MessageType = (int)Data.SearchEnums.TaskMessageType.Reject;
            // Throws InvalidOperationException if the task has no root message.
            msg.ResponseTo = tasks.Last().TaskMessage.TaskMessageID;
            msg.UserID = lockInfo.UserID;

            foreach (var attachment in attachments)
            {
                attachment.TaskMessageID = msg.TaskMessageID;
                db.TaskMessagesAttachments.Add(attachment);
            }

            //Assign the person to whom message is being replied to.
            var userWhoToAssign = tasks.FirstOrDefault().TaskMessage.UserID;
            // Gives the rejection back to whoever wrote the first root message of the thread.
            db.TaskAssignments.Add(new Entities.TaskAssignment
            {
                TaskMessageID = msg.TaskMessageID,
                UserID = userWhoToAssign,
                DateModified = now,
                DateCreated = now,
            });

            var rejectedState = Enums.CalculationState.Rejected;
            await db.GetProvHeaderByIDQry(provHeaderID).UpdateAsync(x =>
            {
                db.CalculationStateHistory.Add(new Entities.CalculationStateHistory
                {
                    ProvHeaderID = x.ProvHeaderID,
                    PreviousStateID = x.CalculationStateID,
                    NewStateID = (short)rejectedState,
                    ChangedUserID = lockInfo.UserID
                });

                x.CalculationStateID = (short)rejectedState;
                x.ModifiedByUserID = lockInfo.UserID;
            });

            // The attachments, assignment and state change are saved in one call.
            await db.SubmitAsync();
        }

        /// <summary>
        /// Returns a grid with six string columns, one row per ProvSearch element, and adds
        /// breadcrumbs to lockInfo based on roles. The method awaits only the consolidation check.
        /// </summary>
        internal static async Task<GridResult> CreateProvSummaryXML(
            IRenveFenDbContext db,
            int provHeaderID,
            LockInfo lockInfo,
            string[] roles)
        {
            // The stored procedure yields its summary as rows of strings. The query runs when it
            // is enumerated on the next line.
            var data = db.Database.SqlQuery<string>("EXEC dbo.GetSummaryData @provHeaderID={0}", provHeaderID);
            // Only the first row is used, and First() throws if the procedure returns none.
            var html = data.Select(row => row).AsEnumerable().First();
            // The "/" in the format string becomes the current culture's date separator. The date
            // is day first, with day and month zero-padded and a four-digit year.
            html = html.Replace("[$TODAY$]", DateTime.Now.Date.ToString("dd/MM/yyyy"));
            var xDoc = XDocument.Parse(html);

            // Each ProvSearch element, at any depth, becomes one grid row.
            var rows = xDoc.Descendants("ProvSearch").ToList();

            // The column order here must match the RowValues order below, because values are
            // placed by position.
            var schema = GridSchema.FromDialogGrid([
                GridColumn.CreateString(nameof(Company.CompanyName), true),
                GridColumn.CreateString(nameof(Company.SA_TaxRef), true),
                GridColumn.CreateString("Category"),
                GridColumn.CreateString("Income"),
                GridColumn.CreateString("Value"),
                GridColumn.CreateString("Description")
            ]);

            // A row missing any of the six child elements makes First() throw. If an element
            // repeats, only its first occurrence is used.
            var rowsCollection = RowGroup.FromDialogGrid(1, rows.Select((t, i) => new RowGroupRow(schema)
            {
                RowValues =
                [
                    t.Descendants(nameof(Company.CompanyName)).First().Value,
                    t.Descendants(nameof(Company.SA_TaxRef)).First().Value,
                    t.Descendants("Category").First().Value,
                    t.Descendants("Income").First().Value,
                    t.Descendants("Value").First().Value,
                    t.Descendants("Description").First().Value,
                ]
            }));

            // Users without the DefaultProvApprover role get page "12.1" with two or three summary
            // links. Users with that role get a single link and an empty page number.
            if (roles.Any(x => x == Data.Consts.AppAuthRoles.DefaultProvApprover) == false)
            {
                // If CanRunConsolidatedProcess is false, the consolidate link is removed.
                var closed = await RenveFen.BLL.AppLogic.AppContainsConsolidatedProvLE.CheckIsConsolidatedQry(db, provHeaderID);

                // The tuple holds the page number, the link markup with its @idv@ placeholder and
                // a status onclick attribute, converted to PageLinksInfo.
                var pageLinks = (LockInfoExtension.PageLinksInfo)
                (
                    "12.1",
                    """
                    <span class="link" onclick="loadDialog('prov/summary/@idv@', '0', 'providDialog')">R Prov 1</span>
                    <span class="link" onclick="loadDialog('prov/summary/@idv@/2', '0', 'providDialog2')">R Prov 2</span>
                    <span class="link" onclick="loadDialog('prov/consolidate/@idv@', '0', 'providDialog3')">R Prov 3</span>
                    """,
                    "onclick=\"loadDialog('prov/m/@idv@', undefined, 'StatusDetails')\""
                );

                if (closed.CanRunConsolidatedProcess == false)
                {
                    pageLinks = (LockInfoExtension.PageLinksInfo)
                    (
                        "12.1",
                        """
                        <span class="link" onclick="loadDialog('prov/summary/@idv@', '0', 'providDialog')">R Prov 1</span>
                        <span class="link" onclick="loadDialog('prov/summary/@idv@/2', '0', 'providDialog2')">R Prov 2</span>
                        """,
                        "onclick=\"loadDialog('prov/m/@idv@', undefined, 'StatusDetails')\""
                    );
                }

                // Example: provHeaderID 42 with HCode "H1" gives "42_PG_H1-PROVHEAD_12.1". Both
                // role branches use the same key.
                var userHelpFile = $"{provHeaderID}_PG_{db.Sessions.HCode}-PROVHEAD_12.1";

                var pageLinksInfo = pageLinks.ToEntityBody(provHeaderID, userHelpFile);

                // When BreadCrumbTrail is null, the ?. passes null to AddBreadCrumbs. Otherwise
                // the trail gets @provheaderid@ replaced by the id.
                lockInfo.AddBreadCrumbs(pageLinksInfo.BreadCrumbTrail?.Replace("@provheaderid@", provHeaderID.ToString()));
            }
            else
            {
                var defaultProvApprover = (LockInfoExtension.PageLinksInfo)
                (""/*has no page nr*/,
                    "<span class=\"link\" onclick=\"loadDialog('prov/summary/@idv@', '0', 'providDialog')\">R Prov 1</span>",
                    "onclick=\"loadDialog('prov/m/@idv@', undefined, 'StatusDetails')\""
                );

                var userHelpFile = $"{provHeaderID}_PG_{db.Sessions.HCode}-PROVHEAD_12.1";

                var pageLinksInfo = defaultProvApprover.ToEntityBody(provHeaderID, userHelpFile);

                lockInfo.AddBreadCrumbs(pageLinksInfo.BreadCrumbTrail?.Replace("@provheaderid@", provHeaderID.ToString()));
            }

            // The single row group is wrapped in an array to build the result.
            return schema.ToGridResult(new RowGroup[] { rowsCollection }).ToFullSingle(true);
        }

        /// <summary>
        /// Returns the first mapping whose ProvEstimationTypeID and SectionName match a value with
        /// column id colID and the given section, or null if there is none. A null section throws
        /// NullReferenceException at the Length check.
        /// </summary>
        public static WorksheetMapping GetProvHeaderColSectionMapping(IRenveFenDbContext db, List<ProvHeaderColValue> provHeaderColValues,
            List<WorksheetMapping> mappings, int colID, string section)
        {
            WorksheetMapping sectionMapping = null;

            // section can be empty
            string sectionName = null;
            // An empty section string becomes null, so it matches values stored with a null
            // SectionName. Example: colID 7 with section "" looks for values of type 7 with a null
            // section.
            if (section.Length > 0)
            {
                sectionName = section;
            }

            foreach (var value in provHeaderColValues.Where(x => x.ProvEstimationTypeID == colID && x.SectionName == sectionName).ToList())
            {
                // The filter fixes both fields, so every value that passes it leads to the same
                // lookup. The first hit is returned.
                var findItemMapping = mappings.FirstOrDefault(x => x.ProvEstimationTypeID == value.ProvEstimationTypeID && x.SectionName == value.SectionName);

                if (findItemMapping != null)
                {
                    return findItemMapping;
                }
            }

            return sectionMapping;
        }

        /// <summary>
        /// Builds grid markup for the client. The layout holds the field names, two width lists and
        /// page labels, compressed and base64-encoded inside the xul element. The data rows come
        /// from rowsProdr.GetSummaryDataRows and are serialized with ToXml into the xi attribute.
        /// </summary>
        public static async Task<string> GetProvSummaryXML(
            RenveFen.Framework.Model.IRenveFenDbContext db,
            int provHeaderId,
            LockInfo lockInfo,
            string[] roles
            )
        {
            var data = db.Database.SqlQuery<string>("EXEC dbo.GetSummaryData @provHeaderID={0}", provHeaderId);

            var dbResults = data.Select(row => row)
                                .AsEnumerable()
                                .First();

            dbResults = dbResults.Replace("[$TODAY$]", DateTime.Now.Date.ToString("dd/MM/yyyy"));

            var xDoc = XDocument.Parse(dbResults);

            // Only the first ProvSearch element defines the fields. With no such element,
            // datasource[0] throws ArgumentOutOfRangeException.
            var datasource = xDoc.Descendants("ProvSearch").ToList();

            var xRaw = new XmlList("gl");

            //dds auto add 2 fields
            xRaw.AddXElement("Dds::Ser");
            xRaw.AddXElement("Dds::Src");

            // Descendants walks every nested level in document order, so grandchildren are listed
            // too and repeated names appear repeatedly.
            foreach (var fieldElement in datasource[0].Descendants())
            {
                xRaw.AddXElement(fieldElement.Name.LocalName);
            }
            var pageFields = xRaw.ToString();

            // One entry per field in each width list. Example: a first row with 6 descendant
            // elements gives 8 names in gl but 6 entries each in wcl and wml.
            var xWidthCon = new XmlList("wcl");
            var xWidthMod = new XmlList("wml");

            var xPageLabels = new XmlList("phl");

            // The role branches match CreateProvSummaryXML, and this method also stores the
            // resolved breadcrumb trail as a page label.
            if (roles.Any(x => x == Data.Consts.AppAuthRoles.DefaultProvApprover) == false)
            {
                var closed = await RenveFen.BLL.AppLogic.AppContainsConsolidatedProvLE.CheckIsConsolidatedQry(db, provHeaderId);

                var pageLinks = (LockInfoExtension.PageLinksInfo)(
                    "12.1",
                    "<span class=\"link\" onclick=\"loadDialog('prov/summary/@idv@', '0', 'providDialog')\">R Prov 1</span><span class=\"link\" onclick=\"loadDialog('prov/summary/@idv@/2', '0', 'providDialog2')\">R Prov 2</span><span class=\"link\" onclick=\"loadDialog('prov/consolidate/@idv@', '0', 'providDialog3')\">R Prov 3</span>",
                    "onclick=\"loadDialog('prov/m/@idv@', undefined, 'StatusDetails')\"");

                if (closed.CanRunConsolidatedProcess == false)
                {
                    pageLinks = (LockInfoExtension.PageLinksInfo)(
                    "12.1",
                    "<span class=\"link\" onclick=\"loadDialog('prov/summary/@idv@', '0', 'providDialog')\">R Prov 1</span><span class=\"link\" onclick=\"loadDialog('prov/summary/@idv@/2', '0', 'providDialog2')\">R Prov 2</span>",
                    "onclick=\"loadDialog('prov/m/@idv@', undefined, 'StatusDetails')\"");
                }

                var userHelpFile = $"{provHeaderId}_PG_{db.Sessions.HCode}-PROVHEAD_12.1";

                var pageLinksInfo = pageLinks.ToEntityBody(provHeaderId, userHelpFile);

                lockInfo.AddBreadCrumbs(pageLinksInfo.BreadCrumbTrail?.Replace("@provheaderid@", provHeaderId.ToString()));

                xPageLabels.AddXElement(pageLinksInfo.BreadCrumbTrail?.Replace("@provheaderid@", provHeaderId.ToString()));
            }
            else
            {
                var defaultProvApprover = (LockInfoExtension.PageLinksInfo)(""/*has no page nr*/, "<span class=\"link\" onclick=\"loadDialog('prov/summary/@idv@', '0', 'providDialog')\">R Prov 1</span>", "onclick=\"loadDialog('prov/m/@idv@', undefined, 'StatusDetails')\"");

                var userHelpFile = $"{provHeaderId}_PG_{db.Sessions.HCode}-PROVHEAD_12.1";

                var pageLinksInfo = defaultProvApprover.ToEntityBody(provHeaderId, userHelpFile);

                lockInfo.AddBreadCrumbs(pageLinksInfo.BreadCrumbTrail?.Replace("@provheaderid@", provHeaderId.ToString()));

                xPageLabels.AddXElement(pageLinksInfo.BreadCrumbTrail?.Replace("@provheaderid@", provHeaderId.ToString()));
            }

            //col widths
            foreach (var fieldElement in datasource[0].Descendants())
            {
                xWidthCon.AddXElement("50");
                xWidthMod.AddXElement("250");
            }

            // The four lists are joined in a fixed order: field names, the two width lists, then
            // page labels. The result is then compressed and encoded.
            var finalAppReady = Convert.ToBase64String(GridServer.CDataZipBase64(pageFields + xWidthCon.ToString() + xWidthMod.ToString() + xPageLabels.ToString()));

            // The using declaration disposes rows when the method returns, after the markup has
            // been built.
            using var rows = rowsProdr.GetSummaryDataRows(db, provHeaderId);

            // All attributes except xi are fixed literals. xi carries the encoded rows, and the
            // xul body carries the layout from above.
            var result = string.Concat(
                "<ulw-root ta=\"old\" gid=\"grid\" ulwact=\"0\" xi =\"", Convert.ToBase64String(GridServer.CDataZipBase64(rows.ToXml())), "\" au=\"0\" s=\"A3738\" rs=\"23\" df=\"Custom\" dc=\"1\" cc=\"\" fa=\"1\" dv=\"1,2,3,4,5,6\" dd=\"3\" cd=\"6\" cn=\"0\" ci=\"0\" ug=\"0\" cn=\"0\" ct=\"2265*\" doe=\"\" ult=\"0\" mr=\"1\" ic=\"16711680\" af=\"\" gc=\"F2F2F2\">",
                "<xul mr=\"1\">", finalAppReady, "</xul></ulw-root>");

            return result;
        }

        /// <summary>
        /// Returns true when any CompanyName inside the ProvSearch rows contains both "Group CTC"
        /// and "Account", matched case-sensitively. Example: "Group CTC Account" gives true, and
        /// "Group CTC" alone gives false. With no result rows, First() throws.
        /// </summary>
        public static async Task<bool> GetProvSummaryHasCTC(IRenveFenDbContext db, int provHeaderId)
        {
            var data = await db.Database.SqlQuery<string>("EXEC dbo.GetSummaryData @provHeaderID={0}", provHeaderId).ToListAsync();

            var dbResults = data.Select(row => row)
                                .AsEnumerable()
                                .First();

            dbResults = dbResults.Replace("[$TODAY$]", DateTime.Now.Date.ToString("dd/MM/yyyy"));

            var xDoc = XDocument.Parse(dbResults);

            var datasource = xDoc.Descendants("ProvSearch").ToList();

            // Descendants on the list collects CompanyName elements from all rows, at any depth.
            var ctc = datasource.Descendants(nameof(Company.CompanyName)).Where(x => x.Value.Contains("Group CTC"));

            return ctc.Any(x => x.Value.Contains("Account"));
        }

        /// <summary>
        /// Plain holder with public fields that pairs a name string with a CalculationItem.
        /// </summary>
        public class capexRTCItem
        {
            public string originalName;

            public CalculationItem originalItem;
        }

        /// <summary>
        /// Splits on "::" and parses the second and third parts as integers, returned as (level1,
        /// index). Example: "Col::3::5" gives (3, 5), "Col::3" gives (3, null) and "Col" gives
        /// (null, null). Parts after the third are ignored, and a non-numeric part makes int.Parse
        /// throw FormatException.
        /// </summary>
        internal static ValueTuple<int?, int?> ParseSectionIndices(string colName)
        {
            var sectionIndexParts = colName.Split(new[] { "::" }, StringSplitOptions.None);
            int? sectionIndex = null;
            if (sectionIndexParts.Length > 2)
            {
                sectionIndex = int.Parse(sectionIndexParts[2]);
            }
            int? sectionIndexLevel1 = null;
            if (sectionIndexParts.Length > 1)
            {
                sectionIndexLevel1 = int.Parse(sectionIndexParts[1]);
            }
            return new ValueTuple<int?, int?>(sectionIndexLevel1, sectionIndex);
        }

        /// <summary>
        /// Plain holder with public fields for a column id, a section name and a decimal value.
        /// </summary>
        private class CustColumnValueHelper
        {
            public int columnID;

            public string section;

            public decimal value;
        }
    }
}
