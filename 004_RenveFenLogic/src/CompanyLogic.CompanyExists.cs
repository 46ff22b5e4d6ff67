using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
	public static partial class CompanyLogic
	{
		/// <summary>
		/// Create a Company
		/// </summary>
#if OTHER_VERSION // the copy built is CompanyLogic.cs (with _CreateCompany); this one is of another program: copies ~22 Company fields (AlertFromDate, AlertLevel, Ledger, Domain, PaymentStatus, ...) and ~20 TaxYear fields (CurrentTaxYear, FileSequenceYear, Next*/Previous*) that neither the 005 entities nor the 002 DTOs hold
		public static async Task CreateCompany(IRenveFenDbContext db, RenveFen.Data.Company company, string groupIDs, RenveFen.Data.TaxYear taxYear, int initialLC, int initialFC, bool createTemplates,
			int copyTemplateCompanyID, LockInfo lockInfo)
		{
			var percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
			var incomeCategories = await DatabaseSelector.SelectAllIncomeCategories(db);

            //Check GroupIDs for validity
            String[] groupIDArray = new String[0];

			if (!String.IsNullOrEmpty(groupIDs))
			{
				// Each comma-separated entry must be a plain integer; spaces are tolerated by
				// Int32.Parse, but an empty entry such as from "1,,2" throws.
				groupIDArray = groupIDs.Split(',');
			}

            List<Group> groups = new List<Group>();

            if (groupIDArray.Length > 0)
            {
                foreach (var groupID in groupIDArray)
                {
					// Groups are loaded one by one; a duplicated ID adds the same group twice,
					// which also creates two company-group links below.
					var group = DatabaseSelector.SelectGroup(db, Int32.Parse(groupID));
                    groups.Add(group);
                }
            }

            // Non-divisions are rejected outright if any chosen group is a tax payer, so the next
            // check only matters for divisions.
            if (!company.IsDivision)
            {
                if (groups.Any(x => x.IsTaxPayer))
                {
                    throw new ValidationException("Only divisions are allowed to belong to groups that are marked as Tax Payers.");
                }
            }

            // Runs for divisions too: a division may join any number of groups, but at most one of
            // them may be a tax payer.
            if (groups.Where(x => x.IsTaxPayer).Count() > 1)
            {
                throw new ValidationException("Divisions are only allowed to be linked to a single group marked as a Tax Payer, but you are trying to link this " +
                    "division (" + company.Name + ") to the following groups which are all marked as Tax Payers:" + String.Join(",", groups.Where(x => x.IsTaxPayer).Select(c => c.GroupName)));
            } 


            //Tax Jurisdiction
            var taxJurisdiction = company.TaxJurisdiction;
			int? taxJurisdictionID = null;

			//Incorporated In
			var incorporatedIn = company.IncorporatedIn;
			int? incorporatedInID = null;

			if (!string.IsNullOrEmpty(taxJurisdiction))
			{
				// The jurisdiction text is expected to end with a parenthesised three-letter code,
				// e.g. "Name (ABC)"; cutting at the last ')' and then everything up to the last
				// '(' leaves "ABC". A string with no ')' makes LastIndexOf return -1 and Remove
				// throw.
				var taxJurisdictionWithoutRateString = taxJurisdiction.Remove(taxJurisdiction.LastIndexOf(')'));
				var taxJurisdictionThreeLetter = taxJurisdictionWithoutRateString.Remove(0, taxJurisdictionWithoutRateString.LastIndexOf('(') + 1);
				var taxJurisdictionCountry = DatabaseSelector.SelectCountryCodeByThreeLetterCode(db, taxJurisdictionThreeLetter);

				// A lookup miss is detected by CreatedByUserID being 0 rather than by null, so the
				// selector is expected to return an empty record when no code matches.
				if (taxJurisdictionCountry.CreatedByUserID == 0)
				{
					throw new ValidationException("Un-recognised tax jurisdiction");
				}

				taxJurisdictionID = taxJurisdictionCountry.CountryCodeID;
			}

			if (!string.IsNullOrEmpty(incorporatedIn))
			{
				// Same parsing as the tax jurisdiction: the three-letter code is taken from
				// between the last '(' and the last ')'.
				var incorporatedInWithoutRate = incorporatedIn.Remove(incorporatedIn.LastIndexOf(')'));
				var incorporatedInThreeLetter = incorporatedInWithoutRate.Remove(0, incorporatedInWithoutRate.LastIndexOf('(') + 1);
				var incorporatedInCountry = DatabaseSelector.SelectCountryCodeByThreeLetterCode(db, incorporatedInThreeLetter);

				if (incorporatedInCountry.CreatedByUserID == 0)
				{
					throw new ValidationException("Un-recognised country of incorporation");
				}
				incorporatedInID = incorporatedInCountry.CountryCodeID;
			}

			//Classifier Template
			var classifierTemplateName = company.ClassifierTemplate;
			var classifierTemplate = DatabaseSelector.SelectClassifierTemplateByName(db, classifierTemplateName);

			int? classifierTemplateID = null;

			// An unmatched template name yields a record with CreatedByUserID 0; the company is
			// then stored with no classifier template instead of failing.
			if (classifierTemplate.CreatedByUserID != 0)
			{
				classifierTemplateID = classifierTemplate.ClassifierTemplateID;
			}

			//Insert Company
			var thisCompany = db.Company.Create();

			// All company fields, including the resolved jurisdiction, incorporation and template
			// IDs, are set inside the logged change so they are recorded against this transaction
			// and user.
			LogLogic.LogChange(db.TransactionID, thisCompany.CompanyID, lockInfo.UserID, thisCompany, communicationsModel =>
				{

					communicationsModel.AlertFromDate = company.AlertFromDate;
					communicationsModel.AlertLevel = company.AlertLevel;
					communicationsModel.AlertToSystem = company.AlertToSystem;
					communicationsModel.DefaultTaxDifferencesType = company.DefaultTaxDifferencesType;
					communicationsModel.ClassifierTemplateID = classifierTemplateID;
					communicationsModel.Comment = company.Comment;
					communicationsModel.ControlledForeign = company.ControlledForeign;
					communicationsModel.CountryCodeList = company.CountryCodeList;
                    communicationsModel.Deleted = company.Deleted;
                    communicationsModel.ParentCompanyName = company.ParentCompanyName;
					communicationsModel.RoundingCurrency = company.RoundingCurrency;
					communicationsModel.IsDivision = company.IsDivision;
					communicationsModel.IsDormant = company.IsDormant;
					communicationsModel.Domain = company.Domain;
					communicationsModel.ExtranetAccessDomain = company.ExtranetAccessDomain;
					communicationsModel.IncorporatedInID = incorporatedInID;
					communicationsModel.Ledger = company.Ledger;
					communicationsModel.Name = company.Name;
					communicationsModel.PaymentStatus = company.PaymentStatus;
					communicationsModel.PreviousName = company.PreviousName;
					communicationsModel.TaxJurisdictionID = taxJurisdictionID;
					communicationsModel.PrimaryRegister = company.PrimaryRegister;
					communicationsModel.Rounding = company.Rounding;
					communicationsModel.SecondaryRegister = company.SecondaryRegister;
                communicationsModel.LockedDown = false;
                communicationsModel.LockedDownReason = null;
                communicationsModel.ParentCompanyID = company.ParentCompanyID;


            }); 

            //Insert Company Group(s)
            foreach (var group in groups)
            {
                var newCompanyGroup = db.CompanyGroup.Create();

                LogLogic.LogChange(db.TransactionID, newCompanyGroup.CompanyGroupID, lockInfo.UserID, newCompanyGroup, communicationsModel =>
                {

                    communicationsModel.CompanyID = thisCompany.CompanyID;
                    communicationsModel.GroupID = group.GroupID;
                  

                });
            }

            // Saving here gives the company and its group links their stored IDs before the tax
            // year, templates, currencies and categories that refer to the company are created.
            await db.SaveChangesAsync();  

            //Insert first TaxYear
            var dbTaxYear = db.TaxYear.Create();

			LogLogic.LogChange(db.TransactionID, dbTaxYear.TaxYearID, lockInfo.UserID, dbTaxYear, communicationsModel =>
				{
					communicationsModel.CompanyID = thisCompany.CompanyID;
					communicationsModel.Comment = taxYear.Comment;
					communicationsModel.CurrentTaxYear = taxYear.CurrentTaxYear;
					communicationsModel.FileSequenceYear = taxYear.FileSequenceYear;
					communicationsModel.FinalisedDate = taxYear.FinalisedDate;
					communicationsModel.Lock = taxYear.Lock;
					communicationsModel.Notes = taxYear.Notes;
					communicationsModel.PreviousClassification = taxYear.PreviousClassification;
					communicationsModel.PreviousPercentageCalc = taxYear.PreviousPercentageCalc;
					communicationsModel.PreviousCumulative = taxYear.PreviousCumulative;
					communicationsModel.NextAmortisation = taxYear.NextAmortisation;
					communicationsModel.NextAdjustment = taxYear.NextAdjustment;
					communicationsModel.NextClassification = taxYear.NextClassification;
					communicationsModel.NextDeferral = taxYear.NextDeferral;
					communicationsModel.NextCumulative = taxYear.NextCumulative;
					communicationsModel.NextNarrative = taxYear.NextNarrative;
					communicationsModel.NextRemission = taxYear.NextRemission;
					communicationsModel.NextFileSequence = taxYear.NextFileSequence;
					communicationsModel.NextSummary = taxYear.NextSummary;
					communicationsModel.NextUpdate = taxYear.NextUpdate;
					// The decimal-place setting is read once at the start and stamped on the first
					// tax year rather than taken from the supplied taxYear.
					communicationsModel.NextPercentageDecimalPlaces = percentageDecimalPlaces;
				});

			//Copy Templates
			if (createTemplates)
			{
				// With no source company (0) the copy call is told to use the default templates;
				// otherwise it copies from the given company.
				if (copyTemplateCompanyID == 0)
				{
					await TemplateLogic.CopyCalculationTemplates(db, thisCompany.CompanyID, copyTemplateCompanyID, lockInfo, true, string.Empty,
						false);
	
				}
				else
				{
					await TemplateLogic.CopyCalculationTemplates(db, thisCompany.CompanyID, copyTemplateCompanyID, lockInfo, false, string.Empty,
						false);
				}
			}

			//Insert Company Currencies

			CreateHelper.CreateCompanyCurrency(db, thisCompany.CompanyID, 1, true, false,
				false, initialLC, null, null, null, true, lockInfo, true);

			CreateHelper.CreateCompanyCurrency(db, thisCompany.CompanyID, 2, false, true,
				false, initialFC, null, null, null, true, lockInfo, true);


			//Insert all Income Categories for this Company
			foreach (var incomeCategory in incomeCategories)
			{
				CreateHelper.CreateCompanyIncomeCategory(db, thisCompany.CompanyID, incomeCategory.CategoryCode, incomeCategory.CategoryDescription,
					incomeCategory.Sequence, MineTypeEnum.Yes, 1, false, false, null, lockInfo, false);
			}

			// Persists everything created after the first save; a failure here leaves the company
			// and its groups already saved.
			await db.SaveChangesAsync();
		}
#endif

        /// <summary>
        /// Check if a company exists
        /// </summary>
        public static async Task<bool> CompanyExists(IRenveFenDbContext db, string name)
        {
            // A company counts as existing only when the lookup by exact name returns a non-null
            // record.
            var company = await DatabaseSelector.SelectCompanyByCompanyName(db, name);
            return (company != null);
        }

    }
}
