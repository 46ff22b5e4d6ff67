/*
 * Represents one node that places a Classifier under a ClassifierTemplate, with an optional parent
 * node of the same type so nodes can form a hierarchy. Its Guid key is generated in the
 * constructor, so a new node has its key before it is saved.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;

    public class ClassifierTree : ModifiedFieldsWithActiveBaseObject
    {
//Field: ClassifierTree

public ClassifierTree() {

// A fresh Guid per instance, so nodes can reference each other by ID before anything is stored.
this.ClassifierTreeID = System.Guid.NewGuid();

this.DateCreated = System.DateTime.Now;

this.DateModified = System.DateTime.Now;

this.Active = true;

this.ClassifierTrees = new System.Collections.Generic.List<ClassifierTree>();
}

//Field: ClassifierTreeID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Classifier tree ID")]
public Guid ClassifierTreeID {get;set;}




//Field: ClassifierTemplateID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Classifier template ID")]
public int ClassifierTemplateID {get;set;}




//Field: ParentClassifierTreeID

[System.ComponentModel.DataAnnotations.Display(Name="Parent classifier tree ID")]
public Guid? ParentClassifierTreeID {get;set;}




//Field: ClassifierID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Classifier ID")]
public int ClassifierID {get;set;}




public ICollection<ClassifierTree> ClassifierTrees {get;set;}




public Classifier Classifier {get;set;}




public ClassifierTemplate ClassifierTemplate {get;set;}




/// <summary>
/// Paired with ParentClassifierTreeID, which is null for a node with no parent.
/// </summary>
public ClassifierTree ParentClassifierTree {get;set;}

}
}
