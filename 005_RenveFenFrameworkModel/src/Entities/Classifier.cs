/*
 * Defines a coded, named classifier with a flag for system classifiers, plus collections of the
 * ClassifierTree and MergedReportClassifier rows that refer to it. The constructor sets defaults
 * and empty collections so a new object can be filled in without null checks, and ToString renders
 * it as code and name.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System.Globalization;
    using RenveFen.Tracer.Serilog;
    using RenveFen.Tracer.Serilog.Adapters;

    public class Classifier : ModifiedFieldsWithActiveBaseObject
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Classifier));

public Classifier() {

this.IsSystemClassifier = false;

this.DateCreated = System.DateTime.Now;

this.DateModified = System.DateTime.Now;

this.Active = true;

// Both collections start as empty lists, so Add works on a fresh instance without a null check.
this.ClassifierTree = new System.Collections.Generic.List<ClassifierTree>();
this.MergedReportClassifier = new System.Collections.Generic.List<MergedReportClassifier>();
}

//Field: ClassifierID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Classifier ID")]
public int ClassifierID {get;set;}




//Field: Code

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Code")]
public int Code {get;set;}




//Field: ClassifierName

[System.ComponentModel.DataAnnotations.MaxLength(500)]
[System.ComponentModel.DataAnnotations.StringLength(500)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Classifier name")]
public string ClassifierName {get;set;}




//Field: IsSystemClassifier

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Is system classifier")]
public bool IsSystemClassifier {get;set;}




public System.Collections.Generic.ICollection<ClassifierTree> ClassifierTree {get;set;}




public System.Collections.Generic.ICollection<MergedReportClassifier> MergedReportClassifier {get;set;}



/// <summary>
/// Formats invariantly as code, colon, name: Code 12 with name "Cash" gives "12: Cash", and a null
/// name leaves "12: ". The formatting runs inside logger.Trace, whose result is the returned
/// string.
/// </summary>
public override string ToString() => logger.Trace(() => string.Format(CultureInfo.InvariantCulture, "{0}: {1}", this.Code, this.ClassifierName));

}
}
