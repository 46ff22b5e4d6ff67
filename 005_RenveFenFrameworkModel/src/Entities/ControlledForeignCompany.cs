/*
 * Describes a foreign company held by a parent company, with registration, address, tax, country
 * and activity details. It may also link to a second company record. It keeps its own creator,
 * modifier and timestamp fields instead of deriving from the shared audit base, and its
 * constructor does not fill them. The constructor only creates empty calculation, history and
 * template collections. GetName chooses a display name from the entity's own Name or the linked
 * company.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class ControlledForeignCompany
    {
        /// <summary>
        /// DateCreated and DateModified stay at DateTime.MinValue until set, and the user IDs stay
        /// at 0.
        /// </summary>
        public ControlledForeignCompany()
        {
            ControlledForeignCompanyCalculation = new List<ControlledForeignCompanyCalculation>();
            ControlledForeignCompanyHistory = new List<ControlledForeignCompanyHistory>();
            CalculationTemplate = new List<CalculationTemplate>();
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        [Required]
        [Display(Name = "Parent company ID")]
        public int ParentCompanyId { get; set; }

        /// <summary>
        /// Null means no linked company. LinkedForeignCompany then stays null, which matters to
        /// GetName.
        /// </summary>
        [Display(Name = "Linked foreign company ID")]
        public int? LinkedForeignCompanyId { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Name")]
        public string Name { get; set; }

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

        [StringLength(200)]
        [MaxLength(200)]
        [Display(Name = "Registered name")]
        public string RegisteredName { get; set; }

        [StringLength(1000)]
        [MaxLength(1000)]
        [Display(Name = "Registered address")]
        public string RegisteredAddress { get; set; }

        [StringLength(1000)]
        [MaxLength(1000)]
        [Display(Name = "Physical address")]
        public string PhysicalAddress { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Contact email")]
        public string ContactEmail { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Contact phone number")]
        public string ContactPhoneNumber { get; set; }

        [StringLength(200)]
        [MaxLength(200)]
        [Display(Name = "Foreign tax reference")]
        public string ForeignTaxReference { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Country of effective management")]
        public string CountryOfEffectiveManagement { get; set; }

        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "Country of incorporation")]
        public string CountryOfIncorporation { get; set; }

        [StringLength(200)]
        [MaxLength(200)]
        [Display(Name = "Primary activity")]
        public string PrimaryActivity { get; set; }

        /// <summary>
        /// These nullable flags have three states, true, false and not set, so readers must handle
        /// null separately from false.
        /// </summary>
        [Display(Name = "Protected cell company")]
        public bool? ProtectedCellCompany { get; set; }

        [Display(Name = "Taxable as part of ag roup taxation")]
        public bool? TaxableAsPartOfAGroupTaxation { get; set; }

        [Display(Name = "Participation rights excluded")]
        public bool? ParticipationRightsExcluded { get; set; }

        [Display(Name = "Number of employees")]
        public int? NumberOfEmployees { get; set; }

        public ICollection<CalculationTemplate> CalculationTemplate { get; set; }
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }
        public ICollection<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory { get; set; }
        public Company LinkedForeignCompany { get; set; }
        public Company ParentCompany { get; set; }

        /// <summary>
        /// A Name that is null, empty or only whitespace, such as "  ", makes this return the
        /// linked company's CompanyName instead. In that case LinkedForeignCompany must be loaded
        /// and non-null, or the call throws NullReferenceException.
        /// </summary>
        public String GetName()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return LinkedForeignCompany.CompanyName;
            }
            return Name;
        }
    }
}
