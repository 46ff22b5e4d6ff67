/*
 * Country lookup entity with two- and three-letter codes, a name and a numeric code, sortable by
 * name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;

namespace RenveFen.Framework.Model.Entities
{
    public class CountryCode : ModifiedFieldsWithActiveBaseObject, IComparable<CountryCode>
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Country code ID")]
        public int CountryCodeID { get; set; }

        /// <summary>
        /// MaxLength sizes the column and StringLength checks input. AllowEmptyStrings lets ""
        /// pass, while null still fails Required.
        /// </summary>
        [MaxLength(2)]
        [StringLength(2)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Two letter code")]
        public string TwoLetterCode { get; set; }

        [MaxLength(3)]
        [StringLength(3)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Three letter code")]
        public string ThreeLetterCode { get; set; }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Country")]
        public string Country { get; set; }

        [Required]
        [Display(Name = "Numeric code")]
        public short NumericCode { get; set; }

        public int CompareTo(CountryCode other)
        {
            // Ordinal comparison sorts by character code, so "Zambia" comes before "aland", and
            // names starting with an accented letter follow ASCII ones. A null other throws
            // NullReferenceException.
            return string.Compare(Country, other.Country, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            // Gives, for example, "France (FRA)".
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", Country, ThreeLetterCode);
        }
    }
}
