/*
 * Builds the XML data and an empty grid for the item-documents view of one calculation group in a
 * tax period. It first tries to take the caller's lock and resolves the calculation type code. For
 * the advancing type, company and state come from the period itself and the view is editable. For
 * any other type, the calculation header, tax period and tax year are loaded and added to the XML,
 * and editability is checked only when the lock was acquired. Each document item is then paired
 * with its parent document to pick up the file name, and the type, lock, options, company and item
 * list are appended.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task<GridResult> CreateItemDocumentXml(IRenveFenDbContext db, int taxPeriodId, string calculationType, int calculationGroupId, long? calculationItemId, LockInfo lockInfo, params string[] roles)
        {
            var xmlList = new XmlList("d");
            var calcEditable = false;
            // lock_ is read below whether or not hasLock is true, so the user named in the output
            // is the lock's creator, not necessarily the caller.
            var (hasLock, lock_) = await AccessLogic.TryGetLock(db, lockInfo);

            var createdByuser = await DatabaseSelector.SelectUser(db, lock_.CreatedByUserID);
            var calculationType_ = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
            CalculationState calculationState;
            RenveFen.Framework.Model.Entities.Company company;

            // Advancing calculations skip the header lookups and are editable without regard to
            // hasLock or roles.
            if (calculationType_.CalculationTypeID == AdvancingCalculationTypeId)
            {
                // Single throws when no period has this id.
                var singlePeriod = db.carbonx_Period.Include(x => x.carbonx_CompanyYear.Company).Include(x => x.CalculationState).Single(x => x.Id == taxPeriodId);
                company = singlePeriod.carbonx_CompanyYear.Company;
                calculationState = singlePeriod.CalculationState;
                calcEditable = true;
            }
            else
            {
                var currentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
                company = await DatabaseSelector.SelectCompany(db, currentCalculation.CompanyId);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
                var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
                calculationState = DatabaseSelector.SelectCalculationState(db, currentCalculation.CalculationStateId);
                xmlList.AddRange(new IXmlGenerator[]
                    {
                    InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation(), currentCalculation), InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod), InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear)
                    } );
                // Without the lock the calculation stays read-only, whatever roles the caller has.
                if (hasLock)
                {
                    calcEditable = CTCLogic.IsCalculationEditable(db, currentCalculation.Id, roles);
                }
            }

            var documentList = DatabaseSelector.SelectCalcDocumentsByTaxPeriodAndCalcType(db, taxPeriodId, calculationType_.CalculationTypeID);
            // A null item id widens the selection from one item to every document item in the
            // group.
            var calcDocIList = calculationItemId != null
                ? DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalculationGroupItem(db, taxPeriodId, calculationGroupId, calculationItemId)
                : DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalculationGroup(db, taxPeriodId, calculationGroupId);

            CalcType calcType = new CalcType { Value = "Item_Documents",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };
            var lockInfo_ = new RenveFen.Data.Lock
            {
                UserName = string.Concat(createdByuser.FirstName, " ", createdByuser.LastName),
                LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lock_),
                LockExpiry = LockLogic.GetLockExpiry(lock_)
            };
            var l = InitHelper.CopyFrom(lockInfo_, lock_);


            var calcOptions = new GeneralCalcOptions
            {
                State = calculationState.StateName,
                Editable = calcEditable,
                IncludeReviewStage = company.IncludeReviewStage
            };
            var c = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
            var dil = new XmlList("dil");

            // Single throws if an item's CalcDocumentId matches zero or several entries in
            // documentList, so every selected item must point to a document of this tax period and
            // calculation type.
            foreach (var t in (from docItem2 in calcDocIList
                               let doc2 = documentList.Single(x => x.Id == docItem2.CalcDocumentId)
                               select new { docItem = docItem2, doc = doc2 }))
            {
                dil.Add(InitHelper.CopyFrom(new DocumentItem { FileName = t.doc.FileName }, t.docItem));
            }

            var columns = new ColumnList();
            var rows = new RowList();
            var printData = new PrintData();
            var styles = new RenveFenStyleList();

            // For non-advancing types the header, period and year entries were added earlier, so
            // they come before these in the XML.
            xmlList.AddRange(new IXmlGenerator[] { calcType, l, calcOptions, c, dil });
            // The grid carries no columns or rows; all data for the view travels in xmlList.
            var grid = new RenveFen.Data.Grid.Grid { PrintData = printData, Styles = styles, Columns = columns, Rows = rows };
            return new GridResult(xmlList, grid);
        }
}
}
