/*
 * Holds a client record made of an ID, a user name and a secret string; both strings are capped at
 * 255 characters and are optional.
 */
namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// It derives from no base class, so it has no audit stamps or Active flag and needs no
    /// constructor defaults.
    /// </summary>
    public class Client
    {
//Field: ClientID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Client ID")]
public int ClientID {get;set;}




//Field: UserName

[System.ComponentModel.DataAnnotations.MaxLength(255)]
[System.ComponentModel.DataAnnotations.StringLength(255)]
[System.ComponentModel.DataAnnotations.Display(Name="User name")]
public string UserName {get;set;}




//Field: Secret

[System.ComponentModel.DataAnnotations.MaxLength(255)]
[System.ComponentModel.DataAnnotations.StringLength(255)]
[System.ComponentModel.DataAnnotations.Display(Name="Secret")]
public string Secret {get;set;}

}
}
