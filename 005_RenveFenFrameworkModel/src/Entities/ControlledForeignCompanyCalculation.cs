/*
 * Entity for one controlled foreign company calculation, holding its calc headers, optional
 * currency and return year, and three exemption flags. The flags decide which static list of
 * template group codes GetStandardTemplateGroups returns, while GetHteTemplateGroups always
 * returns one fixed list. GetCurrency returns the assigned currency or, when none is set, looks up
 * the linked foreign company's latest applicable currency through the database context. Unlike the
 * other entities here, it declares its own audit fields, and its constructor sets only the flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;

namespace RenveFen.Framework.Model.Entities
{
    public class ControlledForeignCompanyCalculation
    {
        /// <summary>
        /// Static readonly fields initialise in declaration order, so these two base lists must
        /// stay above StandardTemplateGroups and HTEGroups. If they were moved below, the copies
        /// would read null and type initialisation would throw.
        /// </summary>
        private static readonly List<string> ForeignCurrencyStandardTemplateGroups = new List<string>
        {
            "CFC_A",
            "CFC_B",
            "CFC_C",
            "CFC_D",
            "CFC_E",
            "CFC_F",
            "CFC_H",
            "CFC_I",
            "CFC_J",
            "CFC_K",
            "CFC_L",
            "CFC_M",
            "CFC_N"
        };

        private static readonly List<string> LocalCurrencyStandardTemplateGroups = new List<string>
        {
            "CFC_O",
            "CFC_P",
            "CFC_Q",
            "CFC_R",
            "CFC_S",
            "CFC_T",
            "CFC_U",
            "CFC_V",
            "CFC_W"
        };

        /// <summary>
        /// Foreign list first, then local: 13 plus 9 gives 22 codes in that order.
        /// </summary>
        private static readonly List<string> StandardTemplateGroups =
            new List<string>(ForeignCurrencyStandardTemplateGroups)
                .Concat(LocalCurrencyStandardTemplateGroups).ToList();

        private static readonly List<string> HTEGroups =
            new List<string>(ForeignCurrencyStandardTemplateGroups).Except(new List<string>
            {
                "CFC_F",
                "CFC_H",
                "CFC_J",
                "CFC_K",
                "CFC_L",
                "CFC_N",
                "CFC_M"
            }).Concat(
            new List<string>
            {
                "CFC_HTE_SUBTOTAL",
                "CFC_HTE_NETINCOME",
                "CFC_HTE_OTHERTAXES",
                "CFC_HTE_TOTALTAXES",
                "CFC_HTE_TAX",
                "CFC_HTE_TAXPAYABLE",
                "CFC_HTE_LOSS",
                "CFC_HTE_REBATES",
                "CFC_HTE_G",
                "CFC_HTE_H",
                "CFC_HTE_A",
                "CFC_HTE_B",
                "CFC_HTE_C",
                "CFC_HTE_D",
                "CFC_HTE_E",
                "CFC_HTE_F"
            }).ToList();

        /// <summary>
        /// Includes CFC_G, which neither currency list contains.
        /// </summary>
        private static readonly List<string> FBEExemptionPartialTemplateGroups = new List<string>
        {
            "CFC_G",
            "CFC_K",
            "CFC_M",
            "CFC_P",
            "CFC_Q",
            "CFC_R",
            "CFC_S",
            "CFC_T",
            "CFC_U",
            "CFC_V",
            "CFC_W"
        };

        private static readonly List<string> FBEExemptionTotalTemplateGroups = new List<string>
        {
            "CFC_A",
            "CFC_K",
            "CFC_U"
        };

        /// <summary>
        /// With all flags false, a new calculation uses the full standard list until an exemption
        /// is set.
        /// </summary>
        public ControlledForeignCompanyCalculation()
        {
            FBEExemption1 = false;
            FBEExemption2 = false;
            FBEExemption3 = false;
            UseLinkedCompanyValues = false;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        [Required]
        [Display(Name = "Controlled foreign company ID")]
        public int ControlledForeignCompanyId { get; set; }

        [Required]
        [Display(Name = "Calculation calc header ID")]
        public int CalculationCalcHeaderId { get; set; }

        [Display(Name = "Ctc calc header ID")] public int? CtcCalcHeaderId { get; set; }

        [Display(Name = "Tax return year ID")] public int? TaxReturnYearId { get; set; }

        [Display(Name = "Currency ID")] public int? CurrencyId { get; set; }

        [Required]
        [Display(Name = "Fbee xemption 1")]
        public bool FBEExemption1 { get; set; }

        [Required]
        [Display(Name = "Fbee xemption 2")]
        public bool FBEExemption2 { get; set; }

        [Required]
        [Display(Name = "Fbee xemption 3")]
        public bool FBEExemption3 { get; set; }

        [Required]
        [Display(Name = "Use linked company values")]
        public bool UseLinkedCompanyValues { get; set; }

        [Display(Name = "Date unlinked due to rollback")]
        public DateTime? DateUnlinkedDueToRollback { get; set; }

        /// <summary>
        /// Set when the calculation is approved; cleared again when a rollback rejects it.
        /// </summary>
        [Display(Name = "Foreign company calculation before edits ID")]
        public int? ForeignCompanyCalculationBeforeEditsID { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        public CalcHeader CalculationCalcHeader { get; set; }

        public CalcHeader CtcCalcHeader { get; set; }

        public ControlledForeignCompany ControlledForeignCompany { get; set; }

        public Currency Currency { get; set; }

        public TRYear TRYear { get; set; }

        /// <summary>
        /// Partial needs the first flag set plus at least one of the others unset. True, true,
        /// false is partial; true, true, true is full; with the first flag false, neither holds.
        /// </summary>
        public bool IsPartialFBEExemption => FBEExemption1 && (!FBEExemption2 || !FBEExemption3);

        public bool IsFullFBEExemption => FBEExemption1 && FBEExemption2 && FBEExemption3;

        public List<string> GetStandardTemplateGroups()
        {
            // The two exemption checks exclude each other, so the test order does not change the
            // result. The shared static list itself is returned, so a caller that changes it
            // changes it for every calculation.
            return IsPartialFBEExemption
                ? FBEExemptionPartialTemplateGroups
                : IsFullFBEExemption
                    ? FBEExemptionTotalTemplateGroups
                    : StandardTemplateGroups;
        }

        public List<string> GetHteTemplateGroups()
        {
            return HTEGroups;
        }

        public Currency GetCurrency(IRenveFenDbContext db)
        {
            // Without a CurrencyId, the query reads ControlledForeignCompany and
            // CalculationCalcHeader.TaxPeriod, so both must be set. It keeps rows of the linked
            // company with ChangeLC set whose StartDate is null or not after the period end, and
            // takes the latest start. Single throws InvalidOperationException when no row matches.
            return CurrencyId.HasValue
                ? Currency
                : db.CompanyCurrency.Where(x =>
                        x.CompanyID == ControlledForeignCompany.LinkedForeignCompanyId &&
                        x.ChangeLC &&
                        (x.StartDate == null || x.StartDate <= CalculationCalcHeader.TaxPeriod.EndDate))
                    .Include(x => x.Currency).OrderByDescending(x => x.StartDate).Take(1).Single().Currency;
        }
    }
}
