using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Mivolix.Core
{
    static class SerializationUtility
    {
        public static void WriteBooleanElement(System.Xml.XmlWriter writer, String ElementName , bool value)
        {
            writer.WriteStartElement(ElementName);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }

        public static void SkipElement(XmlReader reader)
        {
            reader.Skip();
        }

        public static void ParseTree(XmlReader reader, Dictionary<String, XmlElementFoundEventHandler> foundEventDictionary, string stopElementName)
        {
            int sp = reader.Depth;
            reader.Read();
            do
            {
                if (foundEventDictionary.ContainsKey(reader.Name))
                {
                    foundEventDictionary[reader.Name].Invoke();
                }
                else
                {
                    SkipElement(reader);
                }
                if (reader.EOF)
                {
                    return;
                }

            } while (!(sp == reader.Depth && XmlNodeType.EndElement == reader.NodeType && reader.Name.Equals(stopElementName)));
            
            reader.ReadEndElement();
        }
    }
}
