/*
 * Holds fields shared by entry point and view metadata; XmlSerializer writes them as child
 * elements in Order sequence, so changing an Order value changes the expected XML layout.
 */
using System;
using System.Xml.Serialization;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// Metadata for a base element.
	/// </summary>
	[Serializable]
	public abstract class BaseElement
	{
		[XmlElement(ElementName = "ComponentKey", Order = 0)]
		public string ComponentKey
		{
			get;
			set;
		}

		[XmlElement(ElementName = "FactoryKey", Order = 1)]
		public string FactoryKey
		{
			get;
			set;
		}

		[XmlElement(ElementName = "RootRegionKey", Order = 2)]
		public string RootRegionKey
		{
			get;
			set;
		}

		[XmlElement(ElementName = "Title", Order = 3)]
		public string Title
		{
			get;
			set;
		}

		[XmlElement(ElementName = "Instanceable", Order = 4)]
		public bool Instanceable
		{
			get;
			set;
		}

		/// <summary>
		/// Serialized as an Icons wrapper element holding one Icon element per array entry.
		/// </summary>
		[XmlArray("Icons", Order = 5)]
		[XmlArrayItem("Icon")]
		public ElementIcon[] Icons
		{
			get;
			set;
		}
	}
}
