/*
 * Holds SMTP and MAPI account settings and persists them as flat XML elements through
 * IXmlSerializable. WriteXml emits a fixed sequence of elements and encrypts the authentication
 * password with KeyUtility. ReadXml registers one handler per element name and lets ParseTree
 * dispatch them in whatever order they appear until the XML_ACTION end tag. It decrypts the
 * password with the same key string. String fields start empty, Mode starts at the enum's zero
 * value and SmtpPort at 25.
 */
using System;
using System.Collections.Generic;
using Mivolix.Core;
using System.Xml.Serialization;
using System.Xml;
using System.Globalization;

namespace Mivolix.Mail
{
    public class MailAccountSetting : IXmlSerializable
    {

        #region メンバ変数群

        /// <summary>
        /// String fields start as empty strings rather than null, so WriteXml and
        /// WriteEncodeTextToXml, which reads the password's Length, work on a fresh instance.
        /// </summary>
        private String m_MapiProfileName ="";
        private String m_SmtpServer ="";
        private bool m_EnableSSL =false;
        private String m_FromAddress ="";

        /// <summary>
        /// Not initialised, so Mode is the enum's zero value until it is set or loaded.
        /// </summary>
        private MailMode m_Mode;
        private int m_SmtpPort;
        private String m_AuthenticationUserName = "";
        private String m_AuthenticationPassword = "";
        private bool m_UseMapiDialog = false;
        #endregion

        #region XmlTag
        /// <summary>
        /// WriteXml and ReadXml must use the same key string; changing it makes previously saved
        /// passwords undecryptable.
        /// </summary>
        private const string PasswordEncryptionKey = "PASSWORD_ENCRYPTION_KEY_PLACEHOLDER";
        #endregion

        #region コンストラクタ

        public MailAccountSetting()
        {
            // 25 is the standard SMTP port; a saved port element overrides it on load.
            this.SmtpPort = 25;
        }

        #endregion

        #region MapiProfileName

        public String MapiProfileName
        {
            get
            {
                return this.m_MapiProfileName;
            }
            set
            {
                this.m_MapiProfileName = value;
            }
        }

        #endregion

        #region SmtpServer

        public String SmtpServer
        {
            get
            {
                return this.m_SmtpServer;
            }
            set
            {
                this.m_SmtpServer = value;
            }
        }

        #endregion

        #region EnableSSL

        public bool EnableSsl
        {
            get
            {
                return this.m_EnableSSL;
            }
            set
            {
                this.m_EnableSSL = value;
            }
        }

        #endregion

        #region FromAddress

        public String FromAddress
        {
            get
            {
                return this.m_FromAddress;
            }
            set
            {
                this.m_FromAddress = value;
            }
        }

        #endregion

        #region Mode
        public MailMode Mode
        {
            get
            {
                return this.m_Mode;
            }
            set
            {
                this.m_Mode = value;
            }
        }
        #endregion

        #region SmtpPort
        public int SmtpPort
        {
            get
            {
                return this.m_SmtpPort;
            }
            set
            {
                this.m_SmtpPort = value;
            }
        }
        #endregion
                
        #region AuthenticationUserName
        public String AuthentificationUserName
        {
            get
            {
                return this.m_AuthenticationUserName;
            }
            set
            {
                this.m_AuthenticationUserName = value;
            }
        }
        #endregion

        #region AuthenticationPassword
        public String AuthentificationPassword
        {
            get
            {
                return this.m_AuthenticationPassword;
            }
            set
            {
                this.m_AuthenticationPassword = value;
            }
        }
        #endregion
        #region UseMapiDialog
        public bool UseMapiDialog
        {
            get
            {
                return this.m_UseMapiDialog;
            }
            set
            {
                this.m_UseMapiDialog = value;
            }
        }
        #endregion

        #region IXmlSerializable メンバ
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on the enclosing element's start tag, as ParseTree requires, and
        /// leaves it past the matching end tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Dictionary<string, XmlElementFoundEventHandler> foundEventDictionary = new Dictionary<string, XmlElementFoundEventHandler>();
            // The version element is read past without being checked.
            foundEventDictionary.Add(_Constants.XML_VERSION, delegate() { SerializationUtility.SkipElement(reader); });
            foundEventDictionary.Add(_Constants.XML_SMTPSERVER, () =>
                { this.SmtpServer = reader.ReadElementString(); });
            foundEventDictionary.Add(_Constants.XML_PROFILENAME, () =>
                { this.MapiProfileName = reader.ReadElementString(); });
            foundEventDictionary.Add(_Constants.XML_AUTHENTICATIONUSERNAME, () =>
                { this.AuthentificationUserName = reader.ReadElementString(); });
            // DecryptString expects Base64 ciphertext; a FormatException or CryptographicException
            // from it propagates out of ReadXml.
            foundEventDictionary.Add(_Constants.XML_AUTHENTICATIONPASSWORD, () =>
                { this.AuthentificationPassword = KeyUtility.DecryptString(reader.ReadElementString(), PasswordEncryptionKey); });
            foundEventDictionary.Add(_Constants.XML_FROMADDRESS, () =>
                { this.FromAddress = reader.ReadElementString(); });
            foundEventDictionary.Add(_Constants.XML_SMTPPORT, () =>
                { this.SmtpPort = reader.ReadInt32(); });
            foundEventDictionary.Add(_Constants.XML_ENABLE_SSL, () =>
                { this.EnableSsl = reader.ReadBool(); });
            foundEventDictionary.Add(_Constants.XML_MODE, () =>
                { this.Mode = (MailMode)Enum.Parse(typeof(MailMode), reader.ReadElementString(), true); });
            foundEventDictionary.Add(_Constants.XML_USE_DIALOG, () =>
                { this.UseMapiDialog = reader.ReadBool(); });
            // Child elements with no handler are skipped, and properties whose element is absent
            // keep their constructor values.
            SerializationUtility.ParseTree(reader, foundEventDictionary, _Constants.XML_ACTION);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Elements are written in a fixed order, but ReadXml does not depend on that order.
            writer.WriteElementString(_Constants.XML_VERSION, _Constants.CURRENT_VERSION.VERSION);
            writer.WriteElementString(_Constants.XML_SMTPSERVER, this.SmtpServer);
            writer.WriteElementString(_Constants.XML_PROFILENAME, this.MapiProfileName);
            writer.WriteElementString(_Constants.XML_AUTHENTICATIONUSERNAME, this.AuthentificationUserName);
            //AuthentificationPasswordを暗号化して記録
            KeyUtility.WriteEncodeTextToXml(writer, _Constants.XML_AUTHENTICATIONPASSWORD, this.AuthentificationPassword, PasswordEncryptionKey);
            writer.WriteElementString(_Constants.XML_FROMADDRESS, this.FromAddress);
            // Invariant culture keeps the port as plain digits whatever the current culture is.
            writer.WriteElementString(_Constants.XML_SMTPPORT, this.SmtpPort.ToString(CultureInfo.InvariantCulture));
            SerializationUtility.WriteBooleanElement(writer, _Constants.XML_ENABLE_SSL, this.EnableSsl);
            writer.WriteElementString(_Constants.XML_MODE, this.Mode.ToString());
            SerializationUtility.WriteBooleanElement(writer, _Constants.XML_USE_DIALOG, this.UseMapiDialog);
        }

        #endregion
    }
}
