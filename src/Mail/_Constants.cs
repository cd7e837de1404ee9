/*
 * Holds the XML element names shared by the mail action's reader and writer, grouped for contact,
 * account and mail action elements. It also holds the format version written into saved actions.
 * Renaming a value changes both the written XML and the elements recognized when reading, so
 * existing template files would stop matching.
 */
namespace Mivolix.Mail
{
    /// <summary>
    /// XMLの要素名などの定数群。
    /// </summary>
    static class _Constants
    {
        #region Version
        /// <summary>
        /// 現在の書式のバージョン。
        /// </summary>
        public static class CURRENT_VERSION
        {
            /// <summary>
            /// バージョン文字列。
            /// </summary>
            public const string VERSION = "1.0";
        }
        #endregion

        #region XmlTag
        /// <summary>
        /// Written by WriteXml and skipped on reading, so its value is never checked.
        /// </summary>
        public const string XML_VERSION = "Version";

        public const string XML_CONTACTINFO = "ContactInfo";
        public const string XML_NAME = "Name";
        public const string XML_ID = "Id";
        public const string XML_MAILADDRESS = "MailAddress";

        /// <summary>
        /// Wraps the account settings inside a saved action. The names after it are the account's
        /// child elements.
        /// </summary>
        public const string XML_ACTION = "Action";
        public const string XML_SMTPSERVER = "SmtpServer";
        public const string XML_PROFILENAME = "ProfileName";
        public const string XML_AUTHENTICATIONUSERNAME = "AuthenticationUserName";
        public const string XML_AUTHENTICATIONPASSWORD = "AuthenticationPassword";
        public const string XML_FROMADDRESS = "FromAddress";
        public const string XML_SMTPPORT = "SmtpPort";
        public const string XML_ENABLE_SSL = "EnableSsl";
        public const string XML_MODE = "Mode";
        public const string XML_USE_DIALOG = "UseMapiDialog";

        /// <summary>
        /// Root element name. XmlSerializer also uses the class name as the root, so serialized
        /// actions match it.
        /// </summary>
        public const string XML_MAILACTION = "MailActionImpl";
        public const string XML_SUBJECT = "Subject";
        public const string XML_BODY = "Body";
        public const string XML_SENDER = "Sender";
        public const string XML_RECIPIENT = "Recipient";
        public const string XML_ATTACHMENT = "Attachment";
        #endregion
    }
}
