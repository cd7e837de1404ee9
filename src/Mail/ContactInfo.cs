/*
 * Holds a contact's name, id and mail address and stores them as flat child elements through
 * IXmlSerializable. ReadXml accepts those children in any order via ParseTree, passes over the
 * version element and anything unknown, and stops at the XML_CONTACTINFO end tag. WriteXml emits
 * only the children, because XmlSerializer writes the enclosing element itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Mivolix.Core;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Mivolix.Mail
{
    public class ContactInfo : IXmlSerializable
    {
        private string m_name;
        private Guid m_id;
        private string m_mailAddress;

        /// <summary>
        /// 会社名・個人名などの名前
        /// </summary>
        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        /// <summary>
        /// 表示可能で一意なID文字列(生成)
        /// </summary>
        public Guid Id
        {
            get { return this.m_id; }
            set { this.m_id = value; }
        }

        /// <summary>
        /// メールアドレス
        /// </summary>
        public string MailAddress
        {
            get { return this.m_mailAddress; }
            set { this.m_mailAddress = value; }
        }

        #region XmlTag
        #endregion

        #region XmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            Dictionary<string, XmlElementFoundEventHandler> foundEventDictionary = new Dictionary<string, XmlElementFoundEventHandler>();
            foundEventDictionary.Add(_Constants.XML_VERSION, delegate() { SerializationUtility.SkipElement(reader); });
            foundEventDictionary.Add(_Constants.XML_NAME, () => Name = reader.ReadElementString());
            // Id is written with format "N" (32 hex digits, no hyphens), and the Guid(string)
            // constructor parses that form back.
            foundEventDictionary.Add(_Constants.XML_ID, () => Id = new Guid(reader.ReadElementString()));
            foundEventDictionary.Add(_Constants.XML_MAILADDRESS, () => MailAddress = reader.ReadElementString());

            SerializationUtility.ParseTree(reader, foundEventDictionary, _Constants.XML_CONTACTINFO);
        }

        public void WriteXml(XmlWriter writer)
        {
            // The version element is written out, but ReadXml here skips it without checking it.
            writer.WriteElementString(_Constants.XML_VERSION, _Constants.CURRENT_VERSION.VERSION);
            writer.WriteElementString(_Constants.XML_NAME, Name);
            writer.WriteElementString(_Constants.XML_ID, Id.ToString("N"));
            writer.WriteElementString(_Constants.XML_MAILADDRESS, MailAddress);
        }

        #endregion

        public ContactInfo()
        {
            // A fresh Guid is assigned on construction and is replaced during deserialization when
            // an id element is read.
            Id = Guid.NewGuid();
        }

    }
}
