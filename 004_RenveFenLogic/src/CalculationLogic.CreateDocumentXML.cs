using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
	/// <summary>
	/// Provides methods to create a <see cref="Grid"/> and its corresponding XML based on
	/// given <see cref="CalcHeader"/> and/or <see cref="CalcDocumentItem"/> object.
	/// </summary>
	public static partial class CalculationLogic
	{
		/// <summary>
		/// Compared against CalculationTypeID, not the code string passed in.
		/// </summary>
		private const int AdvancingCalculationTypeId = 9;

		/// <summary>
		/// Creates a <see cref="GridResult"/> object containing this calculation's grid
		/// </summary>
		/// <param name="db">The corresponding database</param>
		/// <param name="taxPeriodID">The tax period ID</param>
		/// <param name="calculationType">The value in the database's <b>CalculationType.Code</b> field</param>
		/// <param name="lockInfo"><inheritdoc cref="LockInfo" path="/summary"/></param>
		/// <param name="roles">The current user's assigned roles</param>
		public static async Task<GridResult> CreateDocumentXML(IRenveFenDbContext db, int taxPeriodID,
			string calculationType, LockInfo lockInfo, string[] roles)
		{
			var x = new XmlList("d");

			var (lockExists, l) = await AccessLogic.TryGetLock(db, lockInfo);
			
			var editable = false;
			var lockExistsAndCurrentUserIsLockOwner = lockExists;
			var lck = l;
			
			// The owner's name fills the UserName of the lock element sent to the screen.
			User lockOwner = await db.SelectUser(lck.CreatedByUserID);
			var calculationTypeObj = db.SelectCalculationTypeByCode(calculationType);

			CalculationState state;
			Framework.Model.Entities.Company company;

			// Advancing calculations have no default header, so company and state come from the
			// period, and they are always editable whatever the lock state.
			if (calculationTypeObj.CalculationTypeID == AdvancingCalculationTypeId)
			{
				// Default header for an advancing calc does not exist.
				var period = db.carbonx_Period
					.Include(p => p.carbonx_CompanyYear.Company)
					.Include(p => p.CalculationState)
					.Single(p => p.Id == taxPeriodID);

				company = period.carbonx_CompanyYear.Company;
				state = period.CalculationState;
				editable = true;
			}
			else
			{
				var header = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);

				company = await db.SelectCompany(header.CompanyId);
				var period = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

				var taxYear = db.SelectTaxYear(period.TaxYearID);

				state = db.SelectCalculationState(header.CalculationStateId);

				// For header-based types the current calculation, tax period and tax year go first
				// in the list, ahead of the shared elements added below.
				x.AddRange(new IXmlGenerator[] {
					InitHelper.CopyFrom(new CurrentCalculation(), header),
					InitHelper.CopyFrom(new Data.TaxPeriod(), period),
					InitHelper.CopyFrom(new Data.TaxYear(), taxYear)
				});

				// Without a lock, editable stays false, so a user who does not hold the
				// calculation cannot edit it even if their roles would allow it.
				if (lockExists)
				{
					// why this call is a bit expensive because we need to base permissions (editable, allowEditActual)
					// on if user actually has a lock on a calc, other option is to rely on screen mode from fronend to
					// determine if user is editing a calc
					editable = CTCLogic.IsCalculationEditable(db, header.Id, roles);
				}
			}

			// Documents are filtered by both tax period and calculation type ID, so other
			// calculation types in the same period are left out.
			var documents = db.SelectCalcDocumentsByTaxPeriodAndCalcType(taxPeriodID, calculationTypeObj.CalculationTypeID);
			var dtype = new CalcType
			{
				Value = "Documents",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			Data.Lock lck2 = new Data.Lock
			{
				UserName = $"{lockOwner.FirstName} {lockOwner.LastName}",
				LockInfo = !lockExistsAndCurrentUserIsLockOwner
					? await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lck)
					: string.Empty,
				LockExpiry = LockLogic.GetLockExpiry(lck)
			};

			var l2 = InitHelper.CopyFrom(lck2, lck);

			var options = new GeneralCalcOptions {
				State = state.StateName,
				Editable = editable,
				IncludeReviewStage = company.IncludeReviewStage
			};

			var opts = options;

			var comp = InitHelper.CopyFrom(new Data.Company(), company);
			var lst = new XmlList("dl");

			foreach (var t in documents)
			{
				var doc = InitHelper.CopyFrom(new Data.Document(), t);
				lst.Add(doc);
			}

			var columns = new ColumnList();
			var rows = new RowList();
			var printData = new PrintData();
			var styles = new RenveFenStyleList();
			// These are appended after any header elements, so for advancing calculations the list
			// starts with the document type.
			x.AddRange(new IXmlGenerator[] {
				dtype, l2, opts, comp, lst
			});

			// The grid itself carries no columns or rows; the documents reach the screen through
			// the "dl" list in the XML.
			var grid = new Grid {
				PrintData = printData,
				Styles = styles,
				Columns = columns,
				Rows = rows
			};

			var res = new GridResult(x, grid);

			return res;
		}
	}
}
