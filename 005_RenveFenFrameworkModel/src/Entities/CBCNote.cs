/*
 * Stores a free-text note against a tax year, keyed by CBCNoteID and linked by TaxYearID to the
 * TaxYear navigation; Note has no length limit and may be empty but not null under validation.
 */
namespace RenveFen.Framework.Model.Entities
{
    public class CBCNote : ModifiedFieldsWithActiveBaseObject
    {
//Field: CBCNote

public CBCNote() {

// Stamps use local time, and Active starts true.
this.DateCreated = System.DateTime.Now;

this.DateModified = System.DateTime.Now;

this.Active = true;

}

//Field: CBCNoteID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Cbcn ote ID")]
public int CBCNoteID {get;set;}




//Field: TaxYearID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tax year ID")]
public int TaxYearID {get;set;}




//Field: Note

[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Note")]
public string Note {get;set;}




public TaxYear TaxYear {get;set;}

}
}
