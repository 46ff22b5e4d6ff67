/*
 * Defines the persisted calculation row for a controlled foreign company and decides which
 * template group codes apply to it. Three stored exemption flags select one of three fixed code
 * lists, and the HTE list is fixed for every row. GetCurrency returns the row's own currency when
 * one is set. Otherwise it looks up the currency of the linked foreign company that is current at
 * the end of the calculation header's tax period. The static lists are shared by every instance,
 * and the lists these methods return are those same objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    public class ControlledForeignCompanyCalculation
    {
        /// <summary>
        /// Thirteen codes, A to N without CFC_G. CFC_G appears only in the partial exemption list.
        /// </summary>
        private static readonly List<string> ForeignCurrencyStandardTemplateGroups = new List<string>()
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

        /// <summary>
        /// Nine codes, CFC_O to CFC_W, with no overlap with the foreign currency list.
        /// </summary>
        private static readonly List<string> LocalCurrencyStandardTemplateGroups = new List<string>()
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
        /// Static initializers run in textual order, so both source lists must be declared above
        /// this line. If either were declared below, Concat would receive null. The result holds 22
        /// codes, the foreign ones first.
        /// </summary>
        private static readonly List<string> StandardTemplateGroups = ForeignCurrencyStandardTemplateGroups.Concat(LocalCurrencyStandardTemplateGroups).ToList();

        /// <summary>
        /// Except removes seven codes from the thirteen foreign ones and leaves A, B, C, D, E and
        /// I. The sixteen HTE codes are then appended, which gives 22 entries. Except also drops
        /// duplicates, so a repeated code in the foreign list would appear only once here.
        /// </summary>
        private static readonly List<string> HTEGroups = ForeignCurrencyStandardTemplateGroups.Except(new List<string>()
        {
            "CFC_F",
            "CFC_H",
            "CFC_J",
            "CFC_K",
            "CFC_L",
            "CFC_N",
            "CFC_M"
        }).ToList().Concat(new List<string>()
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
        /// Returned when IsPartialFBEExemption is true. It mixes foreign codes (G, K, M) with local
        /// ones (P to W).
        /// </summary>
        private static readonly List<string> FBEExemptionPartialTemplateGroups = new List<string>()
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

        /// <summary>
        /// Returned only when all three exemption flags are set.
        /// </summary>
        private static readonly List<string> FBEExemptionTotalTemplateGroups = new List<string>()
        {
            "CFC_A",
            "CFC_K",
            "CFC_U"
        };

        [Key, Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Id")]
        public int Id { get; set; } // Id (Primary key)

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Controlled foreign company ID")]
        public int ControlledForeignCompanyId { get; set; } // ControlledForeignCompanyId

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Calculation calc header ID")]
        public int CalculationCalcHeaderId { get; set; } // CalculationCalcHeaderId

        [Display(Name = "Ctc calc header ID")]
        public Nullable<int> CtcCalcHeaderId { get; set; } // CtcCalcHeaderId

        [Display(Name = "Tax return year ID")]
        public Nullable<int> TaxReturnYearId { get; set; } // TaxReturnYearId

        /// <summary>
        /// When set, GetCurrency uses the Currency navigation property. When null, GetCurrency
        /// derives the currency from the linked foreign company.
        /// </summary>
        [Display(Name = "Currency ID")]
        public Nullable<int> CurrencyId { get; set; } // CurrencyId

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Fbee xemption 1")]
        public bool FBEExemption1 { get; set; } // FBEExemption1

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Fbee xemption 2")]
        public bool FBEExemption2 { get; set; } // FBEExemption2

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Fbee xemption 3")]
        public bool FBEExemption3 { get; set; } // FBEExemption3

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Use linked company values")]
        public bool UseLinkedCompanyValues { get; set; } // UseLinkedCompanyValues

        [Display(Name = "Date unlinked due to rollback")]
        public Nullable<System.DateTime> DateUnlinkedDueToRollback { get; set; } // DateUnlinkedDueToRollback

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; } // DateCreated

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; } // DateModified

        /// <summary>
        /// Parent (CalcHeader) of property CalculationCalcHeaderId
        /// </summary>
        public CalcHeader CalculationCalcHeader { get; set; }

        /// <summary>
        /// Parent (CalcHeader) of property CtcCalcHeaderId
        /// </summary>
        public CalcHeader CtcCalcHeader { get; set; }

        /// <summary>
        /// Parent (ControlledForeignCompany) of property ControlledForeignCompanyId
        /// </summary>
        public ControlledForeignCompany ControlledForeignCompany { get; set; }

        /// <summary>
        /// Parent (Currency) of property CurrencyId
        /// </summary>
        public Currency Currency { get; set; }

        /// <summary>
        /// Parent (TRYear) of property TaxReturnYearId
        /// </summary>
        public TRYear TRYear { get; set; }

        // Constructor
        public ControlledForeignCompanyCalculation()
        {
            // New rows start with no exemptions and without linked company values.
            this.FBEExemption1 = false;
            this.FBEExemption2 = false;
            this.FBEExemption3 = false;
            this.UseLinkedCompanyValues = false;
        }

        /// <summary>
        /// Requires flag 1, plus at least one of flags 2 and 3 cleared. For example, (true, true,
        /// false) is partial and (true, true, true) is full. If flag 1 is false, the row is neither
        /// partial nor full. This property and IsFullFBEExemption can never both be true.
        /// </summary>
        public bool IsPartialFBEExemption => this.FBEExemption1 && (!this.FBEExemption2 || !this.FBEExemption3);

        public bool IsFullFBEExemption => this.FBEExemption1 && this.FBEExemption2 && this.FBEExemption3;

        [TraceEnterLeave]
        public List<string> GetStandardTemplateGroups()
        {
            // Because partial and full exclude each other, the order of the checks does not change
            // the result. If neither applies, all 22 standard codes are returned. The returned
            // list is the shared static instance, so a change made by one caller is seen by every
            // later call.
            return this.IsPartialFBEExemption ? ControlledForeignCompanyCalculation.FBEExemptionPartialTemplateGroups : this.IsFullFBEExemption ? ControlledForeignCompanyCalculation.FBEExemptionTotalTemplateGroups : ControlledForeignCompanyCalculation.StandardTemplateGroups;
        }

        [TraceEnterLeave]
        public List<string> GetHteTemplateGroups()
        {
            // Returns the shared static list regardless of the exemption flags.
            return ControlledForeignCompanyCalculation.HTEGroups;
        }

        [TraceEnterLeave]
        public Currency GetCurrency(IRenveFenDbContext db)
        {
            // If CurrencyId has a value, the loaded Currency navigation is returned without a
            // query. Otherwise the query keeps rows for LinkedForeignCompanyId with ChangeLC set
            // and a start date that is null or not after the tax period end, then takes the latest
            // by StartDate. ControlledForeignCompany and CalculationCalcHeader.TaxPeriod are read
            // to build the query, so both must be loaded. Single throws InvalidOperationException
            // when no row matches.
            return this.CurrencyId.HasValue ? this.Currency : db.CompanyCurrency.Where(x => x.CompanyID == this.ControlledForeignCompany.LinkedForeignCompanyId && x.ChangeLC == true && (x.StartDate == null || x.StartDate <= CalculationCalcHeader.TaxPeriod.EndDate)).Include(x => x.Currency).OrderByDescending(x => x.StartDate).Take(1).Single().Currency;
        }
    }
}
