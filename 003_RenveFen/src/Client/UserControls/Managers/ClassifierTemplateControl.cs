// The classifier template manager (window type "ClassifierTemplateManager", opened from MainForm.ReferenceDataMenus.cs), which no part held.
// It is the reference type manager (ReferenceTypeControl.cs) applied to classifier templates (002 ClassifierTemplate: ID,
// Name): the same grid and property grid, and the server's template routes (Template/GetClassifierTemplateManagerXML,
// AddClassifierTemplate, UpdateClassifierTemplate, DeleteClassifierTemplate).
using System.ComponentModel;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Managers
{
	public class ClassifierTemplateControl : ReferenceTypeControl
	{
		public ClassifierTemplateControl()
		{
			Name = "ClassifierTemplateControl";
		}

		public override string Title => "Classifier Templates";
		protected override string ItemName => "ClassifierTemplate";
		protected override string RouteFolder => "Template";
		protected override string ListRoute => "Template/GetClassifierTemplateManagerXML";
		protected override XmlObject NewItem(XPathNavigator data) => data == null ? new ClassifierTemplate() : XmlHelpers.ParseAndCreateFromXML<ClassifierTemplate>(data);
		protected override object NewEditor(XmlObject item) => item == null ? new ClassifierTemplateUI() : new ClassifierTemplateUI((ClassifierTemplate)item);
		protected override int ItemID(XmlObject item) => ((ClassifierTemplate)item).ID;

		protected override XmlObject ItemFromEditor(object editor)
		{
			ClassifierTemplateUI classifierTemplate = (ClassifierTemplateUI)editor;
			return new ClassifierTemplate
				{
					ID          = classifierTemplate.ClassifierTemplateID,
					Name        = classifierTemplate.Name
				};
		}
	}

	/// <summary>
	/// What the property grid shows for one classifier template: its name; the ID only tells an edit from an addition.
	/// </summary>
	public class ClassifierTemplateUI
	{
		public ClassifierTemplateUI() { }

		public ClassifierTemplateUI(ClassifierTemplate classifierTemplate)
		{
			ClassifierTemplateID = classifierTemplate.ID;
			Name = classifierTemplate.Name;
		}

		[Browsable(false)]
		public int ClassifierTemplateID { get; set; }

		[Category("Classifier Template")]
		[Description("The name of the classifier template.")]
		public string Name { get; set; }
	}
}
