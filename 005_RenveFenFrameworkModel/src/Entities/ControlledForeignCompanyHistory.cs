/*
 * Entity recording one ownership event for a controlled foreign company: when it happened, what
 * kind of event it was, the ownership percentage and whether the company qualified as a CFC.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class ControlledForeignCompanyHistory : ModifiedFieldsBaseObject
    {
        /// <summary>
        /// Values step by ten. Each Description text serves as the display label for its entry.
        /// </summary>
        public enum EventEntry
        {
            [Description("Acquired shares in CFC")]
            AcquiredShares = 10,

            [Description("Disposed of shares in CFC")]
            DisposedShares = 20,

            [Description("Change in third-party share ownership")]
            ChangeInThirdPartyShareOwnership = 30,

            [Description("Other reasons")]
            OtherReasons = 40
        }

        public ControlledForeignCompanyHistory()
        {
            // Both assignments repeat the type defaults of zero and false.
            OwnershipPercentage = decimal.Zero;
            CfcQualification = false;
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
        [Display(Name = "Action date")]
        public DateTime ActionDate { get; set; }

        /// <summary>
        /// Holds an EventEntry value as a plain int, such as 20 for disposed shares, so a cast maps
        /// between the two, and numbers outside the enum pass validation.
        /// </summary>
        [Required]
        [Display(Name = "Action")]
        public int Action { get; set; }

        [Required]
        [Display(Name = "Ownership percentage")]
        public decimal OwnershipPercentage { get; set; }

        [Required]
        [Display(Name = "Cfc qualification")]
        public bool CfcQualification { get; set; }

        public ControlledForeignCompany ControlledForeignCompany { get; set; }
    }
}
