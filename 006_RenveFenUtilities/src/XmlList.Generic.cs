using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Class to build lists of accounting objects from Xml
    /// </summary>
    public class XmlList<T> : Collection<T>, IXmlGenerator where T : IXmlObject, new()
    {
        private bool _isPopulated;

        /// <summary>
        /// Whether the list has been created from Xml or not
        /// </summary>
        public bool IsPopulated
        {
            get { return _isPopulated; }
            private set
            {
                
                _isPopulated = value;
            }
        }

        private readonly string _xmlElementName;

        /// <summary>
        /// The name of the node that contains all the elements of this collection
        /// </summary>
        /// <remarks>
        /// Example:
        /// If _xmlElementName="TreatmentsList" then the xml to create this object from should be
        /// like this
        /// <TreatmentsList>
        ///     <Treatment>...</Treatment>
        ///         .
        ///         .
        ///     <Treatment>...</Treatment>
        /// </TreatmentsList>
        /// </remarks>
        public string XmlElementName
        {
            get { return _xmlElementName; }
        }


        /// <param name="xmlElementName">Name of the node that contains all the elements of this collection</param>
        public XmlList(string xmlElementName)
        {    
            _xmlElementName = xmlElementName;
        }

        /// <summary>
        /// List with an already existing list
        /// </summary>
        /// <param name="xmlElementName">Name of the Xml element name for this list</param>
        /// <param name="list">A list of existing treatments</param>
        public XmlList(string xmlElementName, IList<T> list) : base(list)
        {
            _xmlElementName = xmlElementName;
        }

        /// <summary>
        /// Add a bunch of items to the end of the list
        /// </summary>
        /// <param name="items">List of items to add to the list</param>
        /// <returns>Same list to make it chainable</returns>
        public XmlList<T> AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
            return this;
        }

        public void Sort()
        {

            // OrderBy with no comparer uses Comparer<T>.Default, so T must implement IComparable
            // or sorting throws once two items are compared. The order is stable, so equal items
            // keep their relative positions.
            List<T> sortedList = this.OrderBy(x => x).ToList();
            // The sorted copy is taken before clearing, because clearing first would leave nothing
            // to sort.
            Clear();
            foreach (T item in sortedList)
                this.Add(item);
        }

        /// <summary>
        /// Assigns itself from Xml
        /// </summary>
        /// <param name="nodeIterator">Node iterator needed to contain all of the collection's nodes</param>
        /// <param name="processChild">Optional action run on each child after it is read</param>
        public void AssignFromXML(XPathNodeIterator nodeIterator, Action<T, XPathNavigator> processChild = null)
        {
            if (nodeIterator == null)
                return;

            // Existing items are dropped, so a repeated call replaces the contents rather than
            // appending. A null iterator returns earlier and leaves both the items and IsPopulated
            // unchanged.
            Clear();           
            foreach (XPathNavigator nav in nodeIterator)
            {
                // Each node gets a fresh instance through the new() constraint, so children never
                // share state.
                T child = new T();
                child.AssignFromXML(nav);
                // The callback runs after the child has read its own node and before it joins the
                // list.
                if (processChild != null) processChild(child, nav);
                Add(child);
            }
            // This is set even when the iterator yields no nodes, so an empty list can still count
            // as populated.
            IsPopulated = true;
        }
        /// <summary>
        /// Export as a XML element
        /// </summary>
        /// <returns>XML element</returns>
        public XElement ToXML()
        {
                return ToXML(XmlElementName);
        }

        /// <summary>
        /// Export as a XML element
        /// </summary>
        /// <param name="elementName">The name of the node that contains all of the collection's nodes</param>
        /// <returns>XML element</returns>
        public XElement ToXML(string elementName)
        {
            // Null and empty names are both rejected before any item is exported.
            if (string.IsNullOrEmpty(elementName))
                throw new ArgumentNullException(nameof(elementName));

            var listElements = new List<XElement>();
            foreach (var item in this)
            {
                // A null item adds a null entry, which the XElement constructor skips, so null
                // items leave no node in the output.
                listElements.Add(item?.ToXML());
            }
            return new XElement(elementName, listElements);
        }
    }
}
