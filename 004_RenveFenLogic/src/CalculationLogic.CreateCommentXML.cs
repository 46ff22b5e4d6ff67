/*
 * Builds the grid result for the item comments screen of a tax period's calculation group, or of
 * one item within it. It gathers the calc header, company, period, year, state and stored comment,
 * and tries to take the lock. It then packs these into an XmlList named "d", which it returns next
 * to a grid with empty columns and rows. Editing is allowed only when the lock is obtained and
 * CTCLogic allows editing for the given roles.
 */
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		public static async Task<GridResult> CreateCommentXML(IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long? calculationItemID, RenveFen.Data.LockInfo lockInfo, params string[] roles)
		{
			var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
			var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
			var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
			var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
			var calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);

			// A null calculationItemID selects the comment kept at group level, and a value
			// selects that item's comment.
			var dbCalcComment = calculationItemID == null
				? DatabaseSelector.SelectCalcCommentByTaxPeriodAndCalculationGroup(db, taxPeriodID, calculationGroupID)
				: DatabaseSelector.SelectCalcCommentByTaxPeriodAndCalculationGroupItem(db, taxPeriodID, calculationGroupID, calculationItemID);

			var editable = false;
			var (lockObtained, dbLock) = await AccessLogic.TryGetLock(db, lockInfo);
			// The displayed user is the lock's creator, read from dbLock whether or not this call
			// obtained the lock.
			var user = await DatabaseSelector.SelectUser(db, dbLock.CreatedByUserID);

			// Without the lock the screen stays read-only, whatever the roles allow.
			if (lockObtained)
				editable = CTCLogic.IsCalculationEditable(db, calcHeader.Id, roles);

			var calcType = new RenveFen.Data.CalcType
			{
				Value = "Item_Comments",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
			};

			var calcLock = new RenveFen.Data.Lock
			{
				UserName = $"{user.FirstName} {user.LastName}",
				LockInfo = lockObtained ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, dbLock),
				LockExpiry = LockLogic.GetLockExpiry(dbLock)
			};
			// The lock record's fields are copied onto calcLock, which serves as the grid data
			// entry.
			var gridData = InitHelper.CopyFrom(calcLock, dbLock);

			var generalCalcOptions = new RenveFen.Data.CalcOptions.GeneralCalcOptions
			{
				State = calcState.StateName,
				Editable = editable,
				IncludeReviewStage = company.IncludeReviewStage
			};

			var currentCalculation = InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation(), calcHeader);
			var taxPeriodData = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
			var taxYearData = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
			var companyData = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

			var commentData = InitHelper.CopyFrom(new RenveFen.Data.Comment(), dbCalcComment);

			// The grid is left empty, so the screen's content travels in calcData.
			var columns = new ColumnList();
			var rows = new RowList();
			var printData = new PrintData();
			var styles = new RenveFenStyleList();

			// The entries are packed in this order under the element name "d".
			var calcData = new XmlList("d")
			{
				calcType,
				gridData,
				generalCalcOptions,
				currentCalculation,
				taxPeriodData,
				taxYearData,
				companyData,
				commentData
			};

			var grid = new Grid
			{
				PrintData = printData,
				Styles = styles,
				Columns = columns,
				Rows = rows
			};

			return new GridResult(calcData, grid);
		}
	}
}
