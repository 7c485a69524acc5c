/*
 * Lets a generic dictionary be written to and read from XML through IXmlSerializable. Each entry
 * becomes an item element holding a key element and a value element, whose contents come from an
 * XmlSerializer for TKey or TValue; ReadXml expects the layout WriteXml produces.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;


// Used as serialization in cloud and stats service
[XmlRoot("Dictionary")]
public class XmlDictionary<TKey,TValue> : Dictionary<TKey,TValue>, IXmlSerializable  
{
	public XmlDictionary()
	{
	}
	
	public XmlDictionary(IEqualityComparer<TKey> comparer):base(comparer)
	{
	}
	
	public XmlSchema GetSchema()
	{
		return null;
	}
	
	public void ReadXml(XmlReader reader)
	{
		XmlSerializer keySerializer		= new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer	= new XmlSerializer(typeof(TValue));

		// Checked before Read, because after Read the reader has already moved past a self-closing
		// element and the loop would find no items.
		bool empty						= reader.IsEmptyElement;

		reader.Read();
		if (empty)
			return;
		
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");
			
			reader.ReadStartElement("key");
			TKey key					= (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();
			
			reader.ReadStartElement("value");
			TValue value				= (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();
			
			// Add throws on a repeated key, so duplicate keys in the XML make the read fail.
			this.Add(key, value);
			
			reader.ReadEndElement();
			
			// Skips whitespace between items, so the loop test sees either the next item or the
			// closing element.
			reader.MoveToContent();
		}
		
		reader.ReadEndElement();
	}
	
	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer keySerializer		= new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer	= new XmlSerializer(typeof(TValue));		
		
		foreach (TKey key in Keys)
		{
			writer.WriteStartElement("item");
			
			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, key);
			writer.WriteEndElement();
			
			writer.WriteStartElement("value");
			TValue value				= this[key];
			valueSerializer.Serialize(writer, value);
			writer.WriteEndElement();
			
			writer.WriteEndElement();
		}
	}
}
