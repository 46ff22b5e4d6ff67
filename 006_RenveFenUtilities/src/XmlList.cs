namespace RenveFen.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Linq;
	using RenveFen.Tracer.Serilog.Adapters;

	/// <summary>Defines a generic structure for containing collections of references to IXmlGenerator objects</summary>
	/// <seealso cref="IXmlGenerator" />
	public class XmlList : System.Collections.ObjectModel.Collection<IXmlGenerator>, IXmlGenerator
	{
		/// <summary>
		/// The is populated readonly variable
		/// </summary>
		private readonly bool _isPopulated;

		/// <summary>
		/// The xmlElementName readonly variable
		/// </summary>
		private readonly string _xmlElementName;
		
		/// <summary>Gets a value indicating whether this instance is populated.</summary>
		/// <value>  <c>true</c> if this instance is populated; otherwise, <c>false</c></value>
		public bool IsPopulated => _isPopulated;

		/// <summary>Gets the name of the XML element.</summary>
		/// <value>The name of the XML element.</value>
		public string XmlElementName => _xmlElementName;

		/// <summary>Initializes a new instance of the <see cref="XmlList"/> class</summary>
		/// <param name="xmlElementName">The XML element name</param>
		public XmlList(string xmlElementName)
		{
			// The list starts empty. The name is not checked here; ToXML checks it when called.
			_xmlElementName = xmlElementName;
		}

		/// <summary>Initializes a new instance of the <see cref="XmlList"/> class</summary>
		/// <param name="xmlElementName">The XML element name</param>
		/// <param name="list">The list</param>
		public XmlList(string xmlElementName, IList<IXmlGenerator> list) : base(list)
		{
			// Collection<T> wraps the given list instead of copying it, so later changes to either
			// one show up in the other.
			_xmlElementName = xmlElementName;
		}

		/// <summary>Adds the given items to this list.</summary>
		/// <param name="items">The items to add</param>
		/// <returns>This list</returns>
		public XmlList AddRange(IEnumerable<IXmlGenerator> items)
		{
			// Throws if items is null. Returns this list so calls can be chained.
			foreach (IXmlGenerator item in items)
				Add(item);
			return this;
		}

		/// <summary>Converts this list to an XML element named after <see cref="XmlElementName"/>.</summary>
		/// <returns>XML Element</returns>
		public XElement ToXML()
		{
			return ToXML(XmlElementName);
		}

		/// <summary>Converts this list to an XML element with the given name.</summary>
		/// <param name="elementName">Name of an element</param>
		/// <returns>XElement</returns>
		/// <exception cref="System.ArgumentNullException">elementName</exception>
		public XElement ToXML(string elementName)
		{
			// An empty name is rejected together with a null one, because XElement cannot be built
			// with an empty name.
			if (string.IsNullOrEmpty(elementName)) throw new ArgumentNullException(nameof(elementName));
			var xElements = new List<XElement>();
			foreach (IXmlGenerator item in this)
				xElements.Add(item?.ToXML());
			// Children appear in list order. An empty list gives an empty element such as <Name
			// />.
			XElement returnElement = new XElement(elementName, xElements);
			return returnElement;
		}
	}
}
