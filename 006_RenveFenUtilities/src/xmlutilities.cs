/*
 * Maps objects to and from XML by reflection over their public fields. AssignFromXML reads each
 * attribute of a node into the field of that name, renamed through NameMap, and converts the text
 * by the field's type. ToXML goes the other way: plain values become attributes, IXmlGenerator
 * values become nested elements, and the Children list is appended after them. Dates and colors
 * are written in forms the reader parses back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml.XPath;

#region " Namespaces "
using System.Xml.Linq;
using System.Reflection;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;
#endregion

namespace RenveFen.Utilities {
	/// <summary>
	/// Adds reading from an XPath node and a list of child generators, which ToXML appends after
	/// the elements built from fields.
	/// </summary>
	public interface IXmlObject : IXmlGenerator {
		bool IsPopulated { get; }
		List<IXmlGenerator> Children { get; }
		void AssignFromXML(XPathNavigator node);
	}
	public interface IXmlGenerator {
		string XmlElementName { get; }
		XElement ToXML();
	}
	public abstract class XmlObject : IXmlObject {
		private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(XmlObject));

		//*******************************************************
		//*********** Properties ********************************
		//*******************************************************
		#region " 'IXmlObject' Interface Implemenation "
		private bool _isPopulated;
		public bool IsPopulated {
			 get { return this._isPopulated; }
			 private set { this._isPopulated = value; }
		}
		private string _xmlElementName;
		public string XmlElementName {
			 get { return this._xmlElementName; }
			 private set { this._xmlElementName = value; }
		}
		#endregion

		#region " 'IXmlGenerator' Interface Implementation"
		private readonly List<IXmlGenerator> _children;
		public List<IXmlGenerator> Children { get { return this._children; } }
		#endregion

		//*******************************************************
		//*********** Members ***********************************
		//*******************************************************
		protected internal HashSet<string> SubObjects;
		/// <summary>XML attribute names mapped to the member they fill (see ConfigureMappings).</summary>
		protected internal Dictionary<string, string> NameMap;


		//*******************************************************
		//*********** Constructors ******************************
		//*******************************************************
		protected XmlObject(string xmlElementName) {
			this.IsPopulated	= false;
			this.XmlElementName	= xmlElementName;
			this.SubObjects	= new HashSet<string>();
			this.NameMap	= new Dictionary<string, string>();
			this._children	= new List<IXmlGenerator>();
		}


		//*******************************************************
		//*********** Methods ***********************************
		//*******************************************************

		public void AssignFromXML(XPathNavigator node) {
			if(node == null) return;
			Type type = this.GetType();
			var elementName = node.LocalName;
			// The element name that was read replaces the constructor's name, so ToXML writes the
			// object back under the name it was read from.
			this.XmlElementName = elementName;
			var nodeAttributes = node.Select("./@*");
			foreach(XPathNavigator attrNode in nodeAttributes) {
				var nodeElemPropName = attrNode.Name;
				// Every attribute must match a public field, either by its own name or through
				// NameMap. With no match, fieldInfo is null and reading FieldType throws.
				var fieldInfo = type.GetField(NameMap.TryGetValue(nodeElemPropName, out var mappedName) ? mappedName : nodeElemPropName);
				var fieldType = fieldInfo.FieldType;
				// For static, const and readonly fields the attribute is ignored and the field
				// keeps its value. A Nullable<T> field is converted as its underlying T.
				if(fieldInfo.IsStatic || fieldInfo.IsLiteral || fieldInfo.IsInitOnly) {
					//This is a constant or static value - DON'T PARSE
					continue;
				} else {
					if(fieldType.IsGenericType) {
						if(fieldType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
							if(attrNode.Value == null) { fieldInfo.SetValue(this, null); continue; }
							var nullableTypes = fieldType.GetGenericArguments();
							if(nullableTypes.Length > 1) {throw new InvalidCastException(String.Format("Unsupported conversion: {0}", fieldType.ToString()));}
							fieldType = nullableTypes[0];
						}
					}
				}
				object data;
				var t = fieldType;
				if(t == typeof(string)) {
					data = attrNode.Value;
				} else if(t == typeof(char)) {
					data = attrNode.Value[0];
				} else if(t == typeof(bool)) {
					data = Boolean.Parse(attrNode.Value);
				} else if(t == typeof(int)) {
					// ValueAsInt, ValueAsLong and ValueAs use XML schema conversion, so numbers
					// are read in invariant form such as 12.5, whatever the current culture.
					data = attrNode.ValueAsInt;
				} else if(t == typeof(long)) {
					data = attrNode.ValueAsLong;
				} else if(t == typeof(decimal)) {
					data = attrNode.ValueAs(typeof(decimal));
				} else if(t == typeof(DateTime)) {
					// DateTime.Parse reads the round-trip "O" form that ToXML writes.
					data = DateTime.Parse(attrNode.Value);
				} else if(t == typeof(Guid)) {
					data = new Guid(attrNode.Value);
				} else if(t == typeof(Type)) {
					data = Type.GetType(attrNode.Value);
				} else if(t == typeof(Color)) {
					// An unknown name that is not a hex ARGB value gives a Color with that name
					// and zero ARGB rather than an error.
					var namedColor = System.Drawing.Color.FromName(attrNode.Value);
					int argb;
					// ToXML writes a color's Name, which for a color made from an ARGB value is
					// its hex value, e.g. ff102030. FromName does not know that name, so the text
					// is parsed as hex into a negative int and rebuilt with FromArgb.
					if(!namedColor.IsKnownColor && int.TryParse(attrNode.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb)) {
						data = System.Drawing.Color.FromArgb(argb);
					} else {
						data = namedColor;
					}
				} else if(t.IsEnum) {
					// Enum.Parse accepts a member name or a numeric string, and it is
					// case-sensitive.
					data = Convert.ChangeType(Enum.Parse(fieldType, attrNode.Value), fieldType);
				}else if(t == typeof(Double)) {
					data = attrNode.ValueAs(typeof(Double));
				} else {
				
					var td = t;
					if(td.IsGenericType) {
						if (td.GetGenericTypeDefinition() == typeof(List<>)) {
							var subType = td.GetGenericArguments()[0];
							var t2 = (IList)Activator.CreateInstance(td);
							var elementChildren = attrNode.SelectChildren(XPathNodeType.Element);
							while (elementChildren.MoveNext()) {
								t2.Add(Convert.ChangeType(elementChildren.Current.Value, subType));
							}
							data = t2;
						} else {
							throw new InvalidCastException(String.Format("Unsupported conversion in xmlobject.cs : {0}", fieldType));
						}
					} else {
						throw new InvalidCastException(String.Format("Unsupported conversion in xmlobject.cs : {0}", fieldType));
					}
					
				}



				// Each attribute is assigned as soon as it is converted, so a failing conversion
				// leaves earlier fields set and IsPopulated false.
				fieldInfo.SetValue(this, data);
			}

			this.IsPopulated = true;

		}

		public XElement ToXML(){
			return this.ToXML(this.XmlElementName);
		}

		private XElement ToXML(string elementName) {
			if (String.IsNullOrEmpty(elementName)) throw new ArgumentNullException(elementName);
			var attributes = new List<XAttribute>();
			var childNodes = new List<XElement>();

			// GetFields returns public instance and static fields, constants included, so those
			// are written as attributes even though AssignFromXML skips them on read.
			foreach(var field in this.GetType().GetFields()) {
				var fieldValue = field.GetValue(this);

				if(fieldValue is IXmlGenerator) {
					var iXMLInstance = fieldValue as IXmlGenerator;
					childNodes.Add(iXMLInstance.ToXML());
				} else if(fieldValue != null) {
					XAttribute fieldAttribute;
					if(fieldValue is DateTime) {
						var date = (DateTime)fieldValue;
						fieldAttribute = new XAttribute(field.Name, date.ToString("O"));
					} else if(fieldValue is Color) {
						var color = (Color)fieldValue;
						fieldAttribute = new XAttribute(field.Name, color.Name);
					} else {
						// Other values are formatted by XAttribute, which writes bool as true or
						// false and numbers in invariant form, matching the parsers in
						// AssignFromXML.
						fieldAttribute = new XAttribute(field.Name, fieldValue);
					}

					attributes.Add(fieldAttribute);
				}
			}
			// An object with no non-null fields and no children yields null. XElement.Add ignores
			// null, so an empty nested object or child adds nothing to its parent.
			if(attributes.Count == 0 && childNodes.Count == 0 && this.Children.Count == 0)
				return null;

			var unitTypeElement = new XElement(elementName, attributes);
			if(childNodes.Count > 0) {
				unitTypeElement.Add(childNodes);
			}
			foreach(var child in this.Children) {
				unitTypeElement.Add(child?.ToXML());
			}

			return unitTypeElement;



		}

	}
}
