// The reference code manager (window type "ReferenceCodeManager", opened from MainForm.ReferenceDataMenus.cs), which no part held. It is the
// reference type manager (ReferenceTypeControl.cs) applied to reference codes: the same grid and property grid, the
// ReferenceCodeUI property editor, and the server's reference code routes (Manager/GetReferenceCodeXML, AddReferenceCode,
// UpdateReferenceCode, DeleteReferenceCode).
using System.Xml.XPath;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Managers
{
	public class ReferenceCodeControl : ReferenceTypeControl
	{
		public ReferenceCodeControl()
		{
			Name = "ReferenceCodeControl";
		}

		public override string Title => "Reference Codes";
		protected override string ItemName => "ReferenceCode";
		protected override string ListRoute => "Manager/GetReferenceCodeXML";
		protected override XmlObject NewItem(XPathNavigator data) => data == null ? new ReferenceCode() : XmlHelpers.ParseAndCreateFromXML<ReferenceCode>(data);
		protected override object NewEditor(XmlObject item) => item == null ? new ReferenceCodeUI() : new ReferenceCodeUI((ReferenceCode)item);
		protected override int ItemID(XmlObject item) => ((ReferenceCode)item).ID;

		protected override XmlObject ItemFromEditor(object editor)
		{
			ReferenceCodeUI referenceCode = (ReferenceCodeUI)editor;
			return new ReferenceCode
				{
					ID          = referenceCode.ReferenceCodeID,
					Code        = referenceCode.Code,
					Description = referenceCode.Description,
					Value       = referenceCode.Value,
					ReferenceTypeID = referenceCode.ReferenceTypeID
				};
		}
	}
}
