/*
 * Holds one contact's label, name parts, email, phone and owning company id as a data transfer
 * object. Data-annotation attributes give each property its length limit, required rule, display
 * name, group path and order. The group constants build slash-separated paths, so the name fields
 * nest inside the name group under the root. Clone returns a shallow copy.
 */
using System.ComponentModel.DataAnnotations;

namespace RenveFen.Data.DTO.CarbonX
{
  public class ContactDto : DtoBase
  {
    private const string RootGroup = "<Root|>";
    private const string LabelGroup = "<Root|>/[Label]";
    private const string NameGroup = "<Root|>/[Name|]";
    /// <summary>
    /// The three name properties use this group with Order 1, 2 and 3, so middle name sits between
    /// first and last even though it is declared after last name.
    /// </summary>
    private const string FirstMiddleLastName = "<Root|>/[Name|]/<FirstMiddleLastName->";
    private const string ContactDetailsGroup = "<Root|>/[Contact Details|]";

    private string contactLabel;

    /// <summary>
    /// Both null and empty fail validation here, unlike the name fields.
    /// </summary>
    [MaxLength(100)]
    [StringLength(100)]
    [Required(AllowEmptyStrings = false)]
    [Display(Name = "Contact label", GroupName = LabelGroup, Order = 0)]
    public string ContactLabel
    {
      get
      {
        return contactLabel;
      }

      set
      {
        contactLabel = value;
      }
    }

    private string title;

    [MaxLength(100)]
    [StringLength(100)]
    [Display(Name = "Title", GroupName = NameGroup, Order = 0)]
    [StringPickList("Mr,Mrs", "Mr")]
    public string Title
    {
      get
      {
        return title;
      }

      set
      {
        title = value;
      }
    }

    private string firstName;

    [MaxLength(100)]
    [StringLength(100)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "First name:", GroupName = FirstMiddleLastName, Order = 1)]
    public string FirstName
    {
      get
      {
        return firstName;
      }

      set
      {
        firstName = value;
      }
    }

    private string lastName;

    [MaxLength(100)]
    [StringLength(100)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Last name:", GroupName = FirstMiddleLastName, Order = 3)]
    public string LastName
    {
      get
      {
        return lastName;
      }

      set
      {
        lastName = value;
      }
    }

    private string middleName;

    [MaxLength(100)]
    [StringLength(100)]
    [Display(Name = "Middle name:", GroupName = FirstMiddleLastName, Order = 2)]
    public string MiddleName
    {
      get
      {
        return middleName;
      }

      set
      {
        middleName = value;
      }
    }

    private string emailAddress;

    /// <summary>
    /// Email allows 200 characters, twice the other text fields.
    /// </summary>
    [MaxLength(200)]
    [StringLength(200)]
    [Display(Name = "Email address", GroupName = ContactDetailsGroup)]
    public string EmailAddress
    {
      get
      {
        return emailAddress;
      }

      set
      {
        emailAddress = value;
      }
    }

    private string phoneNumber;

    [MaxLength(100)]
    [StringLength(100)]
    [Display(Name = "Phone number", GroupName = ContactDetailsGroup)]
    public string PhoneNumber
    {
      get
      {
        return phoneNumber;
      }

      set
      {
        phoneNumber = value;
      }
    }

    private int companyId;

    /// <summary>
    /// Required cannot fail on a non-nullable int, so an unset id of 0 still validates;
    /// AutoGenerateField false keeps it out of generated forms.
    /// </summary>
    [Required]
    [Display(AutoGenerateField = false)]
    public int CompanyId
    {
      get
      {
        return companyId;
      }

      set
      {
        companyId = value;
      }
    }

    public override object Clone()
    {
      // The fields declared here are strings and an int, so the copy shares nothing mutable
      // through them.
      return this.MemberwiseClone();
    }
  }
}
