/*
 * Records a comment attached to a calculation within a tax period, keyed by ID, together with the
 * context it was made in: calculation type, group, item and column identifiers, their display
 * names, state, source, address fields and the author. Only ID, TaxPeriodID, CreatedByUserID,
 * DateCreated and CommentType are Required. CommentType may be empty but not null, and the
 * value-typed required fields always hold a value, so Required never rejects a zero. The
 * identifier, ItemValue and RollForward fields are nullable, so each can be left without a value,
 * while Comment and WorkflowLog carry no length limit.
 */
namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// It has no base class and no constructor, so nothing stamps DateCreated: a new instance holds
    /// DateTime.MinValue until the caller sets it, and Required does not reject that value. Names
    /// such as GroupName, ItemName and ColumnName sit beside the matching IDs as plain strings, and
    /// nothing in this class ties one to the other, so changing an ID leaves the stored name as it
    /// was. Limits differ by field: 255 characters for CalculationType, GroupName and ItemName, 200
    /// for ColumnGroupName, 100 for CommentType and ColumnName, 50 for CalculationState, ColumnKey
    /// and ColumnGroupKey, and 250 for MetaAddress.
    /// </summary>
    public class CommentStoreItems
    {
//Field: ID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Id")]
public int ID {get;set;}




//Field: TaxPeriodID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tax period ID")]
public int TaxPeriodID {get;set;}




//Field: CalculationType

[System.ComponentModel.DataAnnotations.MaxLength(255)]
[System.ComponentModel.DataAnnotations.StringLength(255)]
[System.ComponentModel.DataAnnotations.Display(Name="Calculation type")]
public string CalculationType {get;set;}




//Field: CalculationGroupID

[System.ComponentModel.DataAnnotations.Display(Name="Calculation group ID")]
public int? CalculationGroupID {get;set;}




//Field: CalculationItemID

[System.ComponentModel.DataAnnotations.Display(Name="Calculation item ID")]
public long? CalculationItemID {get;set;}




//Field: Comment

[System.ComponentModel.DataAnnotations.Display(Name="Comment")]
public string Comment {get;set;}




//Field: CreatedByUserID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Created by user ID")]
public int CreatedByUserID {get;set;}




//Field: DateCreated

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Date created")]
public System.DateTime DateCreated {get;set;}




//Field: CommentType

[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Comment type")]
public string CommentType {get;set;}




//Field: CalculationTypeName

[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Display(Name="Calculation type name")]
public string CalculationTypeName {get;set;}




//Field: GroupName

[System.ComponentModel.DataAnnotations.MaxLength(255)]
[System.ComponentModel.DataAnnotations.StringLength(255)]
[System.ComponentModel.DataAnnotations.Display(Name="Group name")]
public string GroupName {get;set;}




//Field: ItemName

[System.ComponentModel.DataAnnotations.MaxLength(255)]
[System.ComponentModel.DataAnnotations.StringLength(255)]
[System.ComponentModel.DataAnnotations.Display(Name="Item name")]
public string ItemName {get;set;}




//Field: CalculationState

[System.ComponentModel.DataAnnotations.MaxLength(50)]
[System.ComponentModel.DataAnnotations.StringLength(50)]
[System.ComponentModel.DataAnnotations.Display(Name="Calculation state")]
public string CalculationState {get;set;}




//Field: SourceType

[System.ComponentModel.DataAnnotations.MaxLength(50)]
[System.ComponentModel.DataAnnotations.StringLength(50)]
[System.ComponentModel.DataAnnotations.Display(Name="Source type")]
public string SourceType {get;set;}




//Field: MetaAddress

[System.ComponentModel.DataAnnotations.MaxLength(250)]
[System.ComponentModel.DataAnnotations.StringLength(250)]
[System.ComponentModel.DataAnnotations.Display(Name="Meta address")]
public string MetaAddress {get;set;}




//Field: WorkflowLog

[System.ComponentModel.DataAnnotations.Display(Name="Workflow log")]
public string WorkflowLog {get;set;}




//Field: CalculationColID

[System.ComponentModel.DataAnnotations.Display(Name="Calculation col ID")]
public int? CalculationColID {get;set;}




//Field: ColumnName

[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Display(Name="Column name")]
public string ColumnName {get;set;}




//Field: UserName

[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Display(Name="User name")]
public string UserName {get;set;}




//Field: ItemValue

[System.ComponentModel.DataAnnotations.Display(Name="Item value")]
public decimal? ItemValue {get;set;}




//Field: RollForward

[System.ComponentModel.DataAnnotations.Display(Name="Roll forward")]
public bool? RollForward {get;set;}




//Field: ColumnGroupName

[System.ComponentModel.DataAnnotations.MaxLength(200)]
[System.ComponentModel.DataAnnotations.StringLength(200)]
[System.ComponentModel.DataAnnotations.Display(Name="Column group name")]
public string ColumnGroupName {get;set;}




//Field: ItemID

[System.ComponentModel.DataAnnotations.Display(Name="Item ID")]
public long? ItemID {get;set;}




//Field: AddressSection

[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Display(Name="Address section")]
public string AddressSection {get;set;}




//Field: ColumnGroupKey

[System.ComponentModel.DataAnnotations.MaxLength(50)]
[System.ComponentModel.DataAnnotations.StringLength(50)]
[System.ComponentModel.DataAnnotations.Display(Name="Column group key")]
public string ColumnGroupKey {get;set;}




//Field: ColumnKey

[System.ComponentModel.DataAnnotations.MaxLength(50)]
[System.ComponentModel.DataAnnotations.StringLength(50)]
[System.ComponentModel.DataAnnotations.Display(Name="Column key")]
public string ColumnKey {get;set;}

}
}
