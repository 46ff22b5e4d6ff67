/*
 * Holds classifier fields for a property grid, where attributes decide grouping, labels and
 * visibility. It can start empty or copy its values from a data classifier, and after that it
 * keeps no link back to that object.
 */
using System.ComponentModel;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Extensions;

namespace RenveFen.Helpers.PropertyEditor
{
	public class ClassifierUI
	{
		private int _classifierid;
		private int _classifiercode;
		private string _classifiername;
		private bool _issystemclassifier;

		[Description("This is a required field.")]
		[Category("Details"), DisplayName("Classifier ID"), Browsable(false), ReadOnly(true)]
		public int ClassifierID
		{
			get => _classifierid;
			set => _classifierid = value;
		}

		[Description("This is a required field.")]
		[Category("Details"), DisplayName("Classifier Code")]
		public int ClassifierCode
		{
			get => _classifiercode;
			set => _classifiercode = value;
		}

		[Description("This is a required field.")]
		[Category("Details"), DisplayName("Classifier Name")]
		public string ClassifierName
		{
			get => _classifiername;
			set => _classifiername = value;
		}

		[Description("This is a required field.")]
		[Category("Details"), DisplayName("Is this a system classifier?")]
		public bool IsSystemClassifier
		{
			get => _issystemclassifier;
			set => _issystemclassifier = value;
		}

		public ClassifierUI()
		{
			// Starts the name as an empty string rather than null, so the grid and callers see a
			// string from the start.
			_classifiername = string.Empty;
		}

		/// <summary>
		/// Copies each value from the data object once, so later edits here don't reach it.
		/// </summary>
		public ClassifierUI(RenveFen.Data.Classifier classifier)
		{
			_classifiername = string.Empty;
			ClassifierID = classifier.ID;
			ClassifierCode = classifier.Code;
			ClassifierName = classifier.Name;
			IsSystemClassifier = classifier.IsSystemClassifier;
		}
	}
}
