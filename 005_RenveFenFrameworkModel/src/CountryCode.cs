/*
 * Describes one country row: its two- and three-letter codes, a numeric code, the display name and
 * audit fields, plus the companies that point to it either as their place of incorporation or as
 * their tax jurisdiction. New instances start active, with empty child lists and local-time
 * stamps. ToString and CompareTo both work from the Country name, so sorted lists and displays
 * follow the name rather than the codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;

namespace RenveFen.Framework.Model
{
    // tbl_CountryCode
    public class CountryCode : IComparable<CountryCode>
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name="Country code ID")]
        public int CountryCodeID { get; set; } // CountryCodeID (Primary key)

        /// <summary>
        /// Validation rejects null but accepts an empty string; StringLength and MaxLength cap the
        /// value at two characters.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(2)]
        [MaxLength(2)]
        [Display(Name="Two letter code")]
        public string TwoLetterCode { get; set; } // TwoLetterCode (length: 2)

        [Required(AllowEmptyStrings = true)]
        [StringLength(3)]
        [MaxLength(3)]
        [Display(Name="Three letter code")]
        public string ThreeLetterCode { get; set; } // ThreeLetterCode (length: 3)

        [Required(AllowEmptyStrings = true)]
        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name="Country")]
        public string Country { get; set; } // Country (length: 100)

        /// <summary>
        /// Held as a short to match the smallint column.
        /// </summary>
        [Required]
        [Display(Name="Numeric code")]
        public short NumericCode { get; set; } // NumericCode

        [Required]
        [Display(Name="Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display(Name="Date created")]
        public System.DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display(Name="Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display(Name="Date modified")]
        public System.DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; } // Active

        // Reverse navigation

        /// <summary>
        /// Child Company where [Company].[IncorporatedInID] point to this entity (FK_Company_CountryCode)
        /// </summary>
        public System.Collections.Generic.ICollection<Company> Company_IncorporatedInID { get; set; } // Company.FK_Company_CountryCode

        /// <summary>
        /// Child Company where [Company].[TaxJurisdictionID] point to this entity (FK_Company_CountryCode1)
        /// </summary>
        public System.Collections.Generic.ICollection<Company> Company_TaxJurisdictionID { get; set; } // Company.FK_Company_CountryCode1

        // Foreign keys

        /// <summary>
        /// Parent User pointed by [CountryCode].([CreatedByUserID]) (FK_CountryCode_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_CountryCode_User

        /// <summary>
        /// Parent User pointed by [CountryCode].([ModifiedByUserID]) (FK_CountryCode_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_CountryCode_User1

        public CountryCode()
        {
            // Each call reads the clock separately, so DateCreated and DateModified can differ by
            // a tick.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Starting with empty lists lets callers add companies before any load without
            // checking for null.
            Company_IncorporatedInID = new List<Company>();
            Company_TaxJurisdictionID = new List<Company>();
        }
     
        public override string ToString()
        {
            // Formats the name followed by the code, for example "France (FRA)".
            string returnValue = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", Country, ThreeLetterCode);
            return returnValue;
        }

        public int CompareTo(CountryCode other)
        {
            // Uses the culture-sensitive string.CompareTo of the current culture on Country alone,
            // so two rows with the same name compare as equal whatever their codes.
            var returnValue = Country.CompareTo(other.Country);
            return returnValue;
        }
    }
}
