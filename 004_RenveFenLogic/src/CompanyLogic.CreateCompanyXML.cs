using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AutoMapper;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        [ExecutionTime, MethodEntryExitTraceLog(TraceLogLevel.Debug)]
        public static async Task<GridResult> CreateCompanyXML(IRenveFenDbContext db, int currentUserID)
        {
            var companies = await FetchHelper.SelectCompaniesAccessibleByUser(db, currentUserID);

            // The list of all countries by code
            var allCountryCodes = await DatabaseSelector.SelectAllCountryCodes(db);

            // The list of all ClassifierTemplates
            var allClassifierTemplates = await DatabaseSelector.SelectAllClassifierTemplates(db);

            var calculation = new CalcType
            {
                Value = "Company_Manager",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
            };
            calculation.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calculation.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            var cols = new ColumnList();
            // The column counter is not incremented on the last column, so the indexes run 0 to 3.
            var c = 0;
            cols.AddColumn<string>(c++, "Reference", 30, Column.ColumnTypes.Text, 30, 30, "Reference");
            cols.AddColumn<string>(c++, "Name", 100, Column.ColumnTypes.Text, 100, 100, "Name");
            cols.AddColumn<string>(c++, "Groups", 200, Column.ColumnTypes.Text, 100, 100, "Groups", null, null, null,
                true, null, DataGridViewColumnSortMode.NotSortable);
            cols.AddColumn<string>(c, "Foreign", 25, Column.ColumnTypes.CheckBox, 25, 25, "Foreign", "blank", null, null,
                true, null, DataGridViewColumnSortMode.NotSortable);

            var rows = new RowList();
            var cData = new CellList();

            var rowIndex = 0;
            foreach (var item in companies)
            {
                var groups = await FetchHelper.SelectGroupsByCompany(db, item.CompanyID);
                // A company with no tax year gets an empty TaxYear, so every row's metadata still
                // carries a tax year entry.
                var taxYear = DatabaseSelector.SelectTaxYearsByCompany(db, item.CompanyID).FirstOrDefault()
                    ?? new RenveFen.Framework.Model.Entities.TaxYear();

                cData = new CellList();
                cData.AddCell(cols.ColumnIndex("Reference"), item.CompanyReference)
                    .AddCell(cols.ColumnIndex("Name"), item.CompanyName);

                // Aggregate without a seed throws on an empty sequence, so the join only runs when
                // at least one group exists; otherwise the cell stays empty.
                var gs = string.Empty;
                if (groups.Count > 0)
                    gs = groups.Select(g => g.GroupName)
                        .Aggregate((x, y) => x + "," + y);
                cData.AddCell(cols.ColumnIndex("Groups"), gs)
                    .AddCell(cols.ColumnIndex("Foreign"), item.IsForeign ? "tick" : "blank");

                // Grid metadata uses the Data layer copy so that the lookup names below can be
                // filled in without touching the entity.
                var company = (new RenveFen.Data.Company()).CopyFrom(item);

                if (company.TaxJurisdictionID != null)
                {
                    // Each ID is resolved against lists loaded once before the loop, avoiding a
                    // query per company for countries and templates.
                    var val = allCountryCodes.FilterItem((int)company.TaxJurisdictionID);
                    company.TaxJurisdiction = $"{val.Country} ({val.ThreeLetterCode})";
                }

                if (company.IncorporatedInID != null)
                {
                    var val = allCountryCodes.FilterItem((int)company.IncorporatedInID);
                    company.IncorporatedIn = $"{val.Country} ({val.ThreeLetterCode})";
                }

                if (company.ClassifierTemplateID != null)
                {
                    var val = allClassifierTemplates.FilterItem((int)company.ClassifierTemplateID);
                    company.ClassifierTemplate = val.TemplateName;
                }

                var gl = new XmlList("gl");
                foreach (var group in groups)
                {
                    var grp = (new RenveFen.Data.Group()).CopyFrom(group);
                    gl.Add(grp);
                }

                var bals = FetchHelper.SelectBusinessActivitiesByCompany(db, item.CompanyID);
                var bl = new XmlList("bal");

                foreach (var ba in bals)
                {
                    var balt = (new RenveFen.Data.BusinessActivity()).CopyFrom(ba);
                    bl.Add(balt);
                }

                var ty = (new RenveFen.Data.TaxYear()).CopyFrom(taxYear);
                // Every row is marked as both addable and deletable; the delete itself still
                // checks the company's own delete flag.
                var ad = new AddDelete {Add = true, Delete = true};

                // Row metadata order is company, groups, business activities, tax year, then
                // add/delete flags.
                var d = new XmlList("d")
                {
                    company,
                    gl,
                    bl,
                    ty,
                    ad,
                };

                rows.AddRow(rowIndex++, null, true, null, true, cells: cData,
                    children: d);
            }

            // Columns and rows are sorted only after all of them have been added.
            cols.Sort();
            rows.Sort();

            var printData = new PrintData();
            var cs = await GlobalLogic.GetGlobalStyleList(db);

            var cX = new XmlList("d")
            {
                calculation,
            };

            var grid = new Grid
            {
                PrintData = printData,
                Styles = cs,
                Columns = cols,
                Rows = rows,
            };

            var result = new GridResult(cX, grid);

            return result;
        }

#if OTHER_VERSION // another copy of DeleteCompany is built from CompanyLogic.DeleteCompany.cs (this one is of another program version: LockManager, LockInfo.CompanyID/EntityID/LockReason, AutoMapperASG declared nowhere)
        [Error, ExecutionTime, MethodEntryExitTraceLog(TraceLogLevel.Debug)]
        public static async Task DeleteCompany(IRenveFenDbContext db, int userID, int companyID, string[] roles)
        {
            _logger.TraceEnter(companyID);

            _logger.Trace(nameof(roles) + ":" + roles.ToJson());

            var renveFenASG = AutoMapperASG.GetRenveFenAsgMapperInvoice(renveFenEntitiesMapper =>
            {
                ObjectMapper.CreateRenveFenMapMaker(renveFenEntitiesMapper, rmm =>
                {
                    rmm.CreateMap<RenveFen.Framework.Model.Entities.Company, RenveFen.Framework.Model.Entities.Company>().Copy102To138();
                });
            });

            // Reassigned inside LockOperation so that UnlockOperation releases the lock info
            // returned by the lock manager.
            var lockInfo = new LockInfo();

            void LockOperation()
            {
                lockInfo = new LockInfo()
                {
                    CompanyID = companyID,
                    EntityID = companyID,
                    EntityName = "Company",
                    UserID = userID,
                    LockReason = (int?)LockManager.LockReason.CommandSent,
                };

                lockInfo = LockManager.DataParameters.GetLockInfo(db, lockInfo);

                // A negative lock state is treated as an error: the message is shown and the
                // exception aborts the delete.
                if (lockInfo.LockStateID < 0)
                {
                    Messages.ErrorMessage(lockInfo.LockMessage);
                    _logger.TraceLeave(lockInfo.LockMessage);
                    throw new RenveFenException(lockInfo.LockMessage);
                }
                // A positive lock state only informs the user and returns without calling
                // LockData, so the delete still goes ahead and UnlockOperation later receives this
                // returned lock info.
                if (lockInfo.LockStateID > 0)
                {
                    _logger.TraceLeave(lockInfo.LockMessage);
                    Messages.InformationMessage(lockInfo.LockMessage);
                    return;
                }

                LockManager.LockData(db, lockInfo);
            }

            void UnlockOperation()
            {
                LockManager.UnLockData(db, lockInfo);
            }

            var communicationChannel = CommunicationChannel.ToDo;
            string hubName = "UpdateCompanyListHub";

            var mandatory = true;
            var concurrent = false;
            // Progress is polled with TimeWait 2 and gives up at TimeOut 180; the unit is whatever
            // WaitTimeout uses.
            var wt = new WaitTimeout
            {
                TimeWait = 2,
                TimeOut = 180
            };

            var channelInfo = new WaitOperationUpdateChannel(mandatory, concurrent)
            {
                CommunicationChannelType = communicationChannel,
                HubName = hubName,
                CommunicationApp = CommunicationApp.App,
                WaitTimeout = wt,
                CommunicationChannelName = db.Database.Connection.Database,
                ExecutingFunction  = "CompanyLogic.DeleteCompany"
            };

            // The delete runs inside the channel callback, so the check, lock, delete and unlock
            // all happen while the wait channel shows progress.
            await channelInfo.LinkCheckMessages(() =>
            {
                var company = db.Companies.SelectCompanyByKey(companyID);
                // A missing company (null) fails this pattern as well, so both a missing row and a
                // cleared delete flag stop the delete before any lock is taken.
                if (company is not { DeleteAllowed: true })
                {
                    _logger.TraceLeave();
                    throw new RenveFenException("Company does not have delete flag activated");
                }

                LockOperation();

                channelInfo.WaitOperationMessage(new AlphaParameters
                {
                    FirstLine = "Deleting Company"
                });

                // The clone and the removable message are built before the delete, while the
                // company entity still holds its data.
                renveFenASG.AddEntityClone(company.CopyDetail());
                var messageASG = renveFenASG.BuildRemovableMessageASG(db.Database.Connection.Database, nameof(DeleteCompany));

                try
                {
                    Framework.BusinessLogic.Entities.Company.Delete(db, company);
                }
                catch (Exception e)
                {
                    throw new RenveFenException(e.Message);
                }
                finally
                {
                    // Unlock runs whether the delete succeeds or fails; failures are rethrown as
                    // RenveFenException carrying only the original message.
                    UnlockOperation();
                }
            });

            _logger.TraceLeave();
        }
#endif
    }
}
