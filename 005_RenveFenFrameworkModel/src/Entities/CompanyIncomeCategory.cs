/*
 * Describes one income category of a company, optionally tied to a numbered mine, together with
 * its related rate and item collections. Its computed properties build display and error strings
 * from the parent company's name plus the category's description, mine number and refined flag.
 * All of those strings read `Company.CompanyName`, so the `Company` navigation must be loaded or
 * assigned before they are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using RenveFen.Data;

using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities;

public class CompanyIncomeCategory : ModifiedFieldsWithActiveBaseObject
{
    /// <summary>
    /// Defaults to sequence 0 and mine number 1, not new and not isolated. It also starts every
    /// related collection empty so items can be added straight away.
    /// </summary>
    public CompanyIncomeCategory() {
      Sequence = 0;
      MineNumber = 1;
      IsNewMine = false;
      IsIsolated = false;
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
      this.CICRate = new List<CICRate>();
      this.CTCItem = new List<CTCItem>();
      this.DISBSSplitMapping = new List<DISBSSplitMapping>();
      this.ProvCTCItem = new List<ProvCTCItem>();
      this.ProvRTCItem = new List<ProvRTCItem>();
      this.RTCItem = new List<RTCItem>();
      this.TRRTCItem = new List<TRRTCItem>();
       }
	[Key, Column (Order = 1)]
	[Required]
	[Display(Name = "Company income category ID")]
	public int CompanyIncomeCategoryID { get; set; }

	[Required]
	[Display(Name = "Company ID")]
	public int CompanyID { get; set; }

	[MaxLength (50)]
	[StringLength (50)]
	[Required(AllowEmptyStrings = true)]
	[Display(Name = "Category code")]
	public string CategoryCode { get; set; }

	[MaxLength (300)]
	[StringLength (300)]
	[Required(AllowEmptyStrings = true)]
	[Display(Name = "Category description")]
	public string CategoryDescription { get; set; }

	[Required]
	[Display(Name = "Sequence")]
	public int Sequence { get; set; }

	/// <summary>
	/// Not set by the constructor, so a new instance holds the enum's zero value until assigned.
	/// </summary>
	[Required]
	[Display(Name = "Mine type ID")]
	public MineTypeEnum MineTypeID { get; set; }

	[Required]
	[Display(Name = "Mine number")]
	public int MineNumber { get; set; }

	[Required]
	[Display(Name = "Is new mine")]
	public bool IsNewMine { get; set; }

	[Required]
	[Display(Name = "Is isolated")]
	public bool IsIsolated { get; set; }

	/// <summary>
	/// Three states: true, false, or null when refinement does not apply. The display strings below
	/// turn these into "Refined", "Unrefined" or no word.
	/// </summary>
	[Display(Name = "Is refined")]
	public bool? IsRefined { get; set; }

	[Required]
	[Display(Name = "Exclude from supplementary")]
	public bool ExcludeFromSupplementary { get; set; }

	public ICollection<CICRate> CICRate { get; set; }
	public ICollection<CTCItem> CTCItem { get; set; }
	public ICollection<DISBSSplitMapping> DISBSSplitMapping { get; set; }
	public ICollection<ProvCTCItem> ProvCTCItem { get; set; }
	public ICollection<ProvRTCItem> ProvRTCItem { get; set; }
	public ICollection<RTCItem> RTCItem { get; set; }
	public ICollection<TRRTCItem> TRRTCItem { get; set; }

	public Company Company { get; set; }

    /// <summary>
    /// True for every mine type other than `NonMining`. It decides whether the mine suffix is
    /// appended to the display strings.
    /// </summary>
    public bool HasMiningIncome
    {
        get { return MineTypeID != MineTypeEnum.NonMining; }
    }

    public string IncomeCategoryIdentifier
    {
        get
        {
            // Throws `NullReferenceException` if `Company` is null. A null description
            // concatenates as empty, giving a trailing space.
            return Company.CompanyName + " " + CategoryDescription;
        }
    }

    public string IncomeCategoryFullName
    {
        get
        {
            // With mining income, `IsRefined` true and `MineNumber` 2, the result is "X Gold
            // (Refined mine 2)". With `IsRefined` null the bracket reads "( mine 2)".
            string prefix = IsRefined.HasValue ? (IsRefined.Value ? "Refined" : "Unrefined") : "";
            string name = Company.CompanyName + " " + CategoryDescription;
            if (HasMiningIncome)
            {
                name += string.Format(" ({0} mine {1})", prefix, MineNumber);
            }
            return name;
        }
    }

    public string IncomeCategoryMissingText
    {
        get
        {
            // The prefix carries its own quotes and trailing space, so for example "... and
            // 'Refined' Mine with Mine#:'2'" is produced, while a null flag gives "... and Mine
            // with Mine#:'2'".
            string prefix = IsRefined.HasValue ? (IsRefined.Value ? "'Refined' " : "'Unrefined' ") : "";
            
            StringBuilder text = new StringBuilder("Income Category with Description:'" + IncomeCategoryIdentifier + "'");
            if (HasMiningIncome)
            {
                text.Append(string.Format(" and {0}Mine with Mine#:'{1}'", prefix, MineNumber));
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Maps the unassigned id 0, which is the value on a fresh instance, to null, and returns any
    /// other id unchanged.
    /// </summary>
    public int? CompanyIncomeCategoryIdConvertingZeroToNull
    {
        get 
        {
            if (CompanyIncomeCategoryID != 0)
                return CompanyIncomeCategoryID;
            return null;
        }
    }

    public override string ToString()
    {
        // Uses the invariant culture for the id; for example, id 5 with code "A" gives "5: A: "
        // followed by the description.
        return string.Format(CultureInfo.InvariantCulture, "{0}: {1}: {2}", CompanyID, CategoryCode, CategoryDescription);
    }
}
