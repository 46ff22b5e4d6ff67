/*
 * Wraps an IncomeCategory's ID, code, description and sequence as plain properties whose
 * attributes control how a property grid shows them. All four fall under "Details"; ID and code
 * are hidden and read-only, while description and sequence can be edited. Values are copied in by
 * the constructor, and nothing in this class writes edits back to an IncomeCategory.
 */
namespace RenveFen.Client.Helpers.PropertyEditor
{
  using System.ComponentModel;
  using RenveFen.Data;
  using RenveFen.Tracer.Serilog.Adapters;

  public class IncomeCategoryUI
  {
    private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(IncomeCategoryUI));
    /// <summary>
    /// The strings start empty, not null, so an instance made with the parameterless constructor
    /// shows blank fields.
    /// </summary>
    private string _categorycode = string.Empty;
    private string _categorydescription = string.Empty;
    private int _incomecategoryid;
    private int _sequence;

    public IncomeCategoryUI()
    {
    }

    /// <summary>
    /// incomeCategory must not be null, because its members are read directly.
    /// </summary>
    public IncomeCategoryUI(IncomeCategory incomeCategory)
    {
      this.IncomeCategoryID = incomeCategory.ID;
      this.CategoryCode = incomeCategory.Code;
      this.CategoryDescription = incomeCategory.Description;
      this.Sequence = incomeCategory.Sequence;
    }

    #region Properties

    [Description("This is a required field.")]
    [Category("Details")]
    [DisplayName("Income Category ID")]
    [Browsable(false)]
    [ReadOnly(true)]
    public int IncomeCategoryID
    {
      get
      {
        return this._incomecategoryid;
      }

      set
      {
        this._incomecategoryid = value;
      }
    }

    [Description("This is a required field.")]
    [Category("Details")]
    [DisplayName("Code")]
    [Browsable(false)]
    [ReadOnly(true)]
    public string CategoryCode
    {
      get
      {
        return this._categorycode;
      }

      set
      {
        this._categorycode = value;
      }
    }

    [Description("This is a required field.")]
    [Category("Details")]
    [DisplayName("Description")]
    public string CategoryDescription
    {
      get
      {
        return this._categorydescription;
      }

      set
      {
        this._categorydescription = value;
      }
    }

    [Description("Sequence.")]
    [Category("Details")]
    [DefaultValue(0)]
    public int Sequence
    {
      get
      {
        return this._sequence;
      }

      set
      {
        this._sequence = value;
      }
    }

    #endregion
  }
}
