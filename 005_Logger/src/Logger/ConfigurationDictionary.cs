/*
 * Case-insensitive string dictionary that serializes through IXmlSerializable as a list of Entry
 * elements, each with Name and Value children whose text goes through a string XmlSerializer;
 * ReadXml reads back exactly the shape that WriteXml writes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization.Advanced;

namespace Logger
{
  public class ConfigurationDictionary : Dictionary<string, string>, IXmlSerializable
  {
    #region constructor
    /// <summary>
    /// Invariant-culture, case-ignoring keys make "Path" and "path" one key, so the Add in ReadXml
    /// throws ArgumentException on XML that holds both.
    /// </summary>
    public ConfigurationDictionary()
      :base(StringComparer.InvariantCultureIgnoreCase)
    {

    }
    #endregion constructor

    #region IXmlSerializable Members

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(string));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(string));

      // Must be read before Read() moves on: an empty wrapper element has no end tag, so returning
      // early skips the final ReadEndElement.
      bool wasEmpty = reader.IsEmptyElement;
      reader.Read();
      if (wasEmpty) return;
      while (reader.NodeType != XmlNodeType.EndElement)
      {
        reader.ReadStartElement("Entry");
        reader.ReadStartElement("Name");
        string key = (string)keySerializer.Deserialize(reader);
        reader.ReadEndElement();
        reader.ReadStartElement("Value");
        string value = (string)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();
        Add(key, value);
        reader.ReadEndElement();
        // Skips whitespace so the loop test sees either the next Entry start or the wrapper's end
        // tag.
        reader.MoveToContent();
      }
      reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(string));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(string));
      foreach (string key in Keys)
      {
        writer.WriteStartElement("Entry");
        writer.WriteStartElement("Name");
        keySerializer.Serialize(writer, key);
        writer.WriteEndElement();
        writer.WriteStartElement("Value");
        string value = this[key];
        valueSerializer.Serialize(writer, value);
        writer.WriteEndElement();
        writer.WriteEndElement();
      }
    }

    #endregion
  }
}
