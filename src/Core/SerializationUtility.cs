/*
 * Reads and writes simple typed XML elements for hand-written IXmlSerializable code, and walks the
 * children of the element the reader stands on with ParseTree. ParseTree dispatches each child by
 * name to a handler the caller supplies.
 */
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

        /// <summary>
        /// 要素の内容を整数として読み、要素の次へ進む。
        /// </summary>
        /// <param name="reader">要素の開始タグにあるリーダー</param>
        /// <returns>読んだ整数</returns>
        public static int ReadInt32(this XmlReader reader)
        {
            return reader.ReadElementContentAsInt();
        }

        /// <summary>
        /// WriteBooleanElementが書いた要素の内容を読み、要素の次へ進む。
        /// </summary>
        /// <param name="reader">要素の開始タグにあるリーダー</param>
        /// <returns>読んだ値</returns>
        public static bool ReadBool(this XmlReader reader)
        {
            return reader.ReadElementContentAsBoolean();
        }

        public static void SkipElement(XmlReader reader)
        {
            reader.Skip();
        }

        public static void ParseTree(XmlReader reader, Dictionary<String, XmlElementFoundEventHandler> foundEventDictionary, string stopElementName)
        {
            int startDepth = reader.Depth;
            // Moves off the parent's start tag onto its first child node, while startDepth keeps
            // the parent's depth so its matching end tag can be recognised.
            reader.Read();
            do
            {
                // A handler must read past its whole element, as ReadElementString does, or the
                // loop sees the same node again; any node without a handler, such as whitespace,
                // is passed over by Skip.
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

            } while (!(startDepth == reader.Depth && XmlNodeType.EndElement == reader.NodeType && reader.Name.Equals(stopElementName)));
            
            // Consumes the parent's end tag so the caller's reader ends just after the element.
            reader.ReadEndElement();
        }
    }
}
