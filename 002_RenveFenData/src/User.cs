/*
 * Holds a user's account fields and derives a display name, a JSON payload and a role list from
 * them.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

using RenveFen.Utilities;
using RenveFen.Data.Enumerations;

namespace RenveFen.Data {
  public class User : ModifiedFieldsObjects, IJsonDataObject {

    public int ID;
    public string UserName;
    public string Password;
    public string Email;
    public string FirstName;
    public string LastName;
    public string Roles;
    public string SessionID;
    public string AdditionalData;
    public int? OneCode1ID;
    public AuthenticationProviderFlags AllowedAuthentication;

    public string FullName {
      // Always inserts the space, so an empty LastName leaves a trailing one.
      get { return FirstName + " " + LastName; }
    }

    public string JsonData {
      get { return AdditionalData; }
    }

    public string[] RolesAsArray {
      // A null or empty Roles yields an empty array; otherwise it splits on commas and drops empty
      // entries, so "a,,b" gives two roles, with spaces around names kept.
      get { return (string.IsNullOrEmpty(Roles) ? new string[] {} : Roles.Split(new char[] { ',' },
         StringSplitOptions.RemoveEmptyEntries)); }
    }

    /// <summary>
    /// Lets subclasses pass their own tag; the public constructor uses "usr".
    /// </summary>
    protected User(string name) : base(name) { }

    public User() : this("usr") { }

    public bool CanDeleteCalculations() {
      // Matches whole role names exactly and case-sensitively.
      return RolesAsArray.Contains("System Administrator");
    }

    public override string ToString() {
      // Omits the space when LastName is null or empty, so FirstName "Ann" gives "Ann".
      return FirstName + (string.IsNullOrEmpty(LastName)? string.Empty : " ") + LastName;
    }
  } // class User

} // namespace RenveFen.Data
