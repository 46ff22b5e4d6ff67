/*
 * Creates new records for companies, their currencies and income categories, tax years and
 * periods, and RTL headers and items, all in the same way. The context set creates an empty entity
 * and adds it to that set. Its field values are then passed to LogLogic.LogChange inside a
 * delegate, along with the transaction ID, an ID read from the entity and the lock's user. Each
 * method returns the entity it added, and with save true it calls SaveChanges first. Only
 * CreateTaxYear reads existing rows first, to keep one company's tax year descriptions apart.
 */
using System;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Framework.Model;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
	/// <summary>
	/// Each method creates an entity through the context set and adds it to the set; with save
	/// true it is saved before it is returned, otherwise saving is left to the caller.
	/// </summary>
	internal static partial class CreateHelper
	{
		/// <summary>
		/// The entity is added to its set; with save true it is saved so its ID is set on return.
		/// </summary>
		public static RTLHeader CreateRTLHeader(IRenveFenDbContext db, int companyID, int taxPeriodID, LockInfo lockInfo, bool save = false)
		{
			// The entity is added to its set before LogChange runs, so it is already among the
			// context's pending additions whatever the delegate does.
			var result = db.RTLHeader.Create();
			db.RTLHeader.Add(result);
			// Nothing in this method sets the fields directly: companyID and taxPeriodID reach the
			// entity only through this delegate, so they are set only if LogChange calls it. The
			// ID passed is read before any SaveChanges in this method.
			LogLogic.LogChange(db.TransactionID, result.RTLHeaderID, lockInfo.UserID, result, new Action<RTLHeader>(oldRTLHeader =>
			{
				oldRTLHeader.CompanyID = companyID;
				oldRTLHeader.TaxPeriodID = taxPeriodID;
			}));

			// With save false the header stays pending, and its values are written when the caller
			// next saves the context.
			if (save) db.SaveChanges();
			return result;
		}

		public static RTLItem CreateRTLItem(IRenveFenDbContext db, int rtlHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, LockInfo lockInfo, bool save = false)
		{
			var result = db.RTLItem.Create();
			db.RTLItem.Add(result);
			// The item's links and value are assigned only in this delegate; a null
			// calculationItemID is stored as null.
			LogLogic.LogChange(db.TransactionID, result.RTLItemID, lockInfo.UserID, result, new Action<RTLItem>(oldRTLItem =>
			{
				oldRTLItem.RTLHeaderID = rtlHeaderID;
				oldRTLItem.CalculationGroupID = calculationGroupID;
				oldRTLItem.CalculationItemID = calculationItemID;
				oldRTLItem.TaxYearID = taxYearID;
				oldRTLItem.Value = value;
			}));

			if (save) db.SaveChanges();
			return result;
		}

		public static CompanyIncomeCategory CreateCompanyIncomeCategory(IRenveFenDbContext db, int companyID, string categoryCode, string categoryDescription, int sequence, MineTypeEnum mineType, int mineNumber, bool isNewMine, bool isIsolated, bool? isRefined, LockInfo lockInfo, bool save = false)
		{
			var result = db.CompanyIncomeCategory.Create();
			db.CompanyIncomeCategory.Add(result);
			// The ID handed to LogChange is the entity's CompanyID as read before the delegate
			// assigns companyID, not the companyID argument.
			LogLogic.LogChange(db.TransactionID, result.CompanyID, lockInfo.UserID, result, new Action<CompanyIncomeCategory>(oldCompanyIncomeCategory =>
			{
				oldCompanyIncomeCategory.CompanyID = companyID;
				oldCompanyIncomeCategory.CategoryCode = categoryCode;
				oldCompanyIncomeCategory.CategoryDescription = categoryDescription;
				oldCompanyIncomeCategory.Sequence = sequence;
				// The enum argument is stored in MineTypeID; isRefined may be null, while the
				// other flags are plain booleans.
				oldCompanyIncomeCategory.MineTypeID = mineType;
				oldCompanyIncomeCategory.MineNumber = mineNumber;
				oldCompanyIncomeCategory.IsNewMine = isNewMine;
				oldCompanyIncomeCategory.IsIsolated = isIsolated;
				oldCompanyIncomeCategory.IsRefined = isRefined;
			}));

			if (save) db.SaveChanges();
			return result;
		}

		public static Company CreateCompany(IRenveFenDbContext db, string companyName, bool isForConsolidation, bool isForeign, bool isDivision, DateTime? acquisitionDate, DateTime? disposalDate, decimal inclusionPercentage, string companyReference, bool useCBC, int? taxJurisdictionID, int? incorporatedInID, int? classifierTemplateID, bool useRoyalty, LockInfo lockInfo, bool save = false)
		{
			var result = db.Company.Create();
			db.Company.Add(result);
			// The nullable dates and IDs are assigned as given, so a null disposal date or tax
			// jurisdiction stays null on the company.
			LogLogic.LogChange(db.TransactionID, result.CompanyID, lockInfo.UserID, result, new Action<Company>(oldCompany =>
			{
				oldCompany.CompanyName = companyName;
				oldCompany.IsForConsolidation = isForConsolidation;
				oldCompany.IsForeign = isForeign;
				oldCompany.IsDivision = isDivision;
				oldCompany.AcquisitionDate = acquisitionDate;
				oldCompany.DisposalDate = disposalDate;
				oldCompany.InclusionPercentage = inclusionPercentage;
				oldCompany.CompanyReference = companyReference;
				oldCompany.UseCBC = useCBC;
				oldCompany.TaxJurisdictionID = taxJurisdictionID;
				oldCompany.IncorporatedInID = incorporatedInID;
				oldCompany.ClassifierTemplateID = classifierTemplateID;
				oldCompany.UseRoyalty = useRoyalty;
			}));

			if (save) db.SaveChanges();
			return result;
		}

		public static CompanyCurrency CreateCompanyCurrency(IRenveFenDbContext db, int companyID, int sequence, bool changeLC, bool changeFC, bool changeHI, int currencyID, DateTime? startDate, DateTime? endDate, decimal? spotRate, bool implemented, LockInfo lockInfo, bool save = false)
		{
			var result = db.CompanyCurrency.Create();
			db.CompanyCurrency.Add(result);
			// startDate, endDate and spotRate may be null and are assigned as given; nothing here
			// keeps the start before the end.
			LogLogic.LogChange(db.TransactionID, result.CompanyCurrencyID, lockInfo.UserID, result, new Action<CompanyCurrency>(oldCompanyCurrency =>
			{
				oldCompanyCurrency.CompanyID = companyID;
				oldCompanyCurrency.Sequence = sequence;
				oldCompanyCurrency.ChangeLC = changeLC;
				oldCompanyCurrency.ChangeFC = changeFC;
				oldCompanyCurrency.ChangeHI = changeHI;
				oldCompanyCurrency.CurrencyID = currencyID;
				oldCompanyCurrency.StartDate = startDate;
				oldCompanyCurrency.EndDate = endDate;
				oldCompanyCurrency.SpotRate = spotRate;
				oldCompanyCurrency.Implemented = implemented;
			}));

			if (save) db.SaveChanges();
			return result;
		}

		public static TaxPeriod CreateTaxPeriod(IRenveFenDbContext db, int taxYearID, string description, DateTime startDate, DateTime endDate, decimal taxRate, LockInfo lockInfo, bool save = false)
		{
			var result = db.TaxPeriod.Create();
			db.TaxPeriod.Add(result);
			// The ID handed to LogChange is the entity's TaxYearID as read before the delegate
			// assigns taxYearID.
			LogLogic.LogChange(db.TransactionID, result.TaxYearID, lockInfo.UserID, result, new Action<TaxPeriod>(oldTaxPeriod =>
			{
				oldTaxPeriod.TaxYearID = taxYearID;
				oldTaxPeriod.Description = description;
				oldTaxPeriod.StartDate = startDate;
				oldTaxPeriod.EndDate = endDate;
				oldTaxPeriod.TaxRate = taxRate;
			}));

			if (save) db.SaveChanges();
			return result;
		}

		public static TaxYear CreateTaxYear(IRenveFenDbContext db, int companyID, string description, DateTime startDate, DateTime endDate, decimal taxRate, bool displayOnly, LockInfo lockInfo, bool save = false)
		{
			// A local copy lets the description be replaced below, and the delegate captures
			// whichever value ends up in it.
			string Description = description;
			// Only tax years of the same company are compared, so another company may use the same
			// description.
			if (db.TaxYear.FirstOrDefault(x => x.CompanyID == companyID && x.Description == Description) != null)
			{
				// On a clash the name is rebuilt from the end date as the year, a space and the
				// current culture's short month name. For example, a year Y ending in March gives
				// "Y Mar" under an English culture. The rebuilt name is used as is, with no second
				// lookup.
				Description = endDate.Year + " " + endDate.ToString("MMM");
			}

			var result = db.TaxYear.Create();
			db.TaxYear.Add(result);
			LogLogic.LogChange(db.TransactionID, result.TaxYearID, lockInfo.UserID, result, new Action<TaxYear>(oldTaxYear =>
			{
				oldTaxYear.CompanyID = companyID;
				oldTaxYear.Description = Description;
				oldTaxYear.StartDate = startDate;
				oldTaxYear.EndDate = endDate;
				oldTaxYear.TaxRate = taxRate;
				oldTaxYear.DisplayOnly = displayOnly;
			}));

			if (save) db.SaveChanges();
			return result;
		}
	}
}
