/*
 * Holds an element's name plus lists of child elements and attributes, and finds an attribute by
 * exact, case-sensitive name.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
#endregion

namespace System.Xml.Linq
{
	/// <summary>
	/// A minimal XML element with child elements and attributes.
	/// </summary>
	public class XElement
	{
		public string Name { get; set; }
		
		public IList<XElement> Elements { get; set; }
		
		public IList<XAttribute> Attributes { get; set; }
		
		public XElement(string name)
		{
			Name = name;
			Elements = new List<XElement>();
			Attributes = new List<XAttribute>();
		}
		
		public XAttribute Attribute(string attributeName)
		{
			// Scans in list order, so if two attributes share a name, the one added first is
			// returned.
			foreach (XAttribute attr in Attributes)
			{
				if (attr.Name == attributeName)
					return attr;
			}
			
			// No match returns null rather than throwing.
			return null;
		}
	}
}
