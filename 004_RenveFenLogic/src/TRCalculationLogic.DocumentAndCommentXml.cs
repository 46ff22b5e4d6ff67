/*
 * Builds the data-plus-grid payloads for the documents view and the comments view of one
 * tax-return year. Both methods load the year, its company and its calculation state, try to take
 * the lock described by the caller, and mark the result editable only when the lock is held and
 * the role check passes. Each packs a table name with number formats, the lock details, the
 * general options, an empty current calculation, the year and the company into an "d" list. Each
 * then adds either the year's documents or one comment, and pairs that list with a grid whose
 * columns and rows stay empty.
 */
using System;
using System.Threading.Tasks;
using System.Security;
using Microsoft.AspNet.SignalR;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using static RenveFen.Framework.Model.DatabaseSelector;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
	{
		#region Document methods
		/// <summary>
		/// Returns the documents payload for one year and calculation type, with nothing placed in
		/// the grid.
		/// </summary>
		public static async Task<GridResult> CreateDocumentXML(IRenveFenDbContext db, int trYearID, string calculationType, LockInfo lockInfo, string[] roles)
		{
			// The calculation type code is resolved to its row so that its CalculationTypeID can
			// filter the documents selected below.
			var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
			var trYear = DatabaseSelector.SelectTRYear(db, trYearID);
			var company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
			var states = DatabaseSelector.SelectAllCalculationStates(db);
			// The year's CalculationStateID picks its state out of the full state list, and that
			// state's StateName later becomes the State option.
			var state = states.FilterItem(trYear.CalculationStateID);
			var trDocuments = DatabaseSelector.SelectTRDocumentsByTRYearAndCalcType(db, trYearID, calcType.CalculationTypeID);
			bool editable = false;

			// Test permissions
			Tuple<bool, RenveFen.Framework.Model.Entities.Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);
			bool hasLock = lockResult.Item1;
			RenveFen.Framework.Model.Entities.Lock lockData = lockResult.Item2;

			// The lock's creator is looked up whether or not the caller got the lock, so the name
			// shown is that of whoever holds it.
			var lockedByUser = await DatabaseSelector.SelectUser(db, lockData.CreatedByUserID);

			// Editable needs both the lock and the role check; without the lock it stays false for
			// any roles.
			if (hasLock)
			{
				editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
			}

			// The table name travels together with the database-derived number, percentage and
			// exchange-rate formats in one entry.
			var trDocumentTableName = new CalcType
			{
				Value = "TR_Documents",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			// LockInfo is left empty when the caller holds the lock and is filled from the
			// existing lock otherwise; the remaining fields are copied from the lock entity.
			var calculationState = new RenveFen.Data.Lock
			{
				UserName = string.Format("{0} {1}", lockedByUser.FirstName, lockedByUser.LastName),
				LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockData),
				LockExpiry = LockLogic.GetLockExpiry(lockData)
			}.CopyFrom(lockData);

			var calcOptions = new GeneralCalcOptions
			{
				State = state.StateName,
				Editable = editable,
				IncludeReviewStage = company.IncludeReviewStage
			};

			var currentCalculation = new CurrentCalculation();

			var trYearData = new RenveFen.Data.TRYear().CopyFrom(trYear);
			var companyData = new RenveFen.Data.Company().CopyFrom(company);
			// The "dl" list gets one copied Document entry per selected row, in selection order,
			// so an empty selection yields an empty list.
			var trDocumentList = new XmlList("dl");

			for (var i = 0; i < trDocuments.Count; i++)
			{
				var trDocument = trDocuments[i];
				var trDocumentData = new RenveFen.Data.Document().CopyFrom(trDocument);
				trDocumentList.Add(trDocumentData);
			}

			var columns = new ColumnList();
			var rows = new RowList();
			var printData = new PrintData();
			var styles = new RenveFenStyleList();
			// The grid's columns, rows, styles and print data are created but never filled here.
			var grid = new Grid
			{
				PrintData = printData,
				Styles = styles,
				Columns = columns,
				Rows = rows
			};

			// Entries are added in a fixed order, with the type-specific part last.
			var documentData = new XmlList("d");
			documentData.Add(trDocumentTableName);
			documentData.Add(calculationState);
			documentData.Add(calcOptions);
			documentData.Add(currentCalculation);
			documentData.Add(trYearData);
			documentData.Add(companyData);
			documentData.Add(trDocumentList);

			var retVal = new GridResult(documentData, grid);

			return retVal;
		}
		#endregion

		#region Comment methods

		/// <summary>
		/// Same flow as the documents payload, but it carries one comment for a calculation group
		/// or for one item within it.
		/// </summary>
		public static async Task<GridResult> CreateCommentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
		{
			var trYear = DatabaseSelector.SelectTRYear(db, trYearID);
			var company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
			var states = DatabaseSelector.SelectAllCalculationStates(db);
			var state = states.FilterItem(trYear.CalculationStateID);
			// With an item ID the comment is looked up for that item within the group; with a null
			// ID the group-level comment is used.
			var trComment = calculationItemID.HasValue
				? DatabaseSelector.SelectTRCommentByYearAndCalculationGroupItem(db, trYearID, calculationGroupID, calculationItemID)
				: DatabaseSelector.SelectTRCommentByYearAndCalculationGroup(db, trYearID, calculationGroupID);
			var editable = false;

			// Test permissions
			Tuple<bool, RenveFen.Framework.Model.Entities.Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);
			bool hasLock = lockResult.Item1;
			RenveFen.Framework.Model.Entities.Lock lockData = lockResult.Item2;

			var lockedByUser = await DatabaseSelector.SelectUser(db, lockData.CreatedByUserID);

			if (hasLock)
			{
				editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
			}

			// The table name differs from the documents payload, while the formats are built the
			// same way.
			var trCommentTableName = new CalcType
			{
				Value = "TR_Item_Comments",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			var calculationState = new RenveFen.Data.Lock
			{
				UserName = string.Format("{0} {1}", lockedByUser.FirstName, lockedByUser.LastName),
				LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockData),
				LockExpiry = LockLogic.GetLockExpiry(lockData)
			}.CopyFrom(lockData);

			var calcOptions = new GeneralCalcOptions
			{
				State = state.StateName,
				Editable = editable,
				IncludeReviewStage = company.IncludeReviewStage
			};

			var currentCalculation = new CurrentCalculation();

			var trYearData = new RenveFen.Data.TRYear().CopyFrom(trYear);
			var companyData = new RenveFen.Data.Company().CopyFrom(company);
			// A single comment is copied instead of a list, so the payload's last entry is one
			// Comment rather than a "dl" list.
			var commentData = new RenveFen.Data.Comment().CopyFrom(trComment);

			var columns = new ColumnList();
			var rows = new RowList();
			var printData = new PrintData();
			var styles = new RenveFenStyleList();
			var grid = new Grid
			{
				PrintData = printData,
				Styles = styles,
				Columns = columns,
				Rows = rows
			};

			// Same entry order as the documents payload, with the comment in the last slot.
			var documentData = new XmlList("d");
			documentData.Add(trCommentTableName);
			documentData.Add(calculationState);
			documentData.Add(calcOptions);
			documentData.Add(currentCalculation);
			documentData.Add(trYearData);
			documentData.Add(companyData);
			documentData.Add(commentData);

			var retVal = new GridResult(documentData, grid);

			return retVal;
		}
		#endregion
	}
}
