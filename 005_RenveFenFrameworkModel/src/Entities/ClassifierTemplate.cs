/*
 * Names a classifier template and holds the ClassifierTree nodes and Company rows linked to it;
 * ToString returns the template name, and the constructor sets audit defaults and empty
 * collections.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System.Globalization;
    using RenveFen.Tracer.Serilog;
    using RenveFen.Tracer.Serilog.Adapters;

    public class ClassifierTemplate : ModifiedFieldsWithActiveBaseObject
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ClassifierTemplate));

//Field: ClassifierTemplate

public ClassifierTemplate() {

this.DateCreated = System.DateTime.Now;

this.DateModified = System.DateTime.Now;

this.Active = true;

// Empty lists rather than null, so nodes and companies can be added to a new template straight
// away.
this.ClassifierTree = new System.Collections.Generic.List<ClassifierTree>();
this.Company = new System.Collections.Generic.List<Company>();
}

//Field: ClassifierTemplateID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Classifier template ID")]
public int ClassifierTemplateID {get;set;}




//Field: TemplateName

[System.ComponentModel.DataAnnotations.MaxLength(200)]
[System.ComponentModel.DataAnnotations.StringLength(200)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Template name")]
public string TemplateName {get;set;}




public System.Collections.Generic.ICollection<ClassifierTree> ClassifierTree {get;set;}




public System.Collections.Generic.ICollection<Company> Company {get;set;}



/// <summary>
/// Returns TemplateName through logger.Trace; a null name yields an empty string, since
/// string.Format writes nothing for a null argument.
/// </summary>
public override string ToString() => logger.Trace(() => string.Format(CultureInfo.InvariantCulture, "{0}", this.TemplateName));

}
}
