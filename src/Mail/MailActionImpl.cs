/*
 * Sends one mail, held by the base class, through the account settings, and saves or loads that
 * mail together with the account as XML. Execute picks SMTP or Simple MAPI from the account mode.
 * Both paths read subject, body, recipients and attachments through the base class getters.
 * ReadXml maps each child element name to a handler that fills the base class or the account.
 * WriteXml writes the same element names, so a written file can be read back into an action that
 * sends the same mail.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using Mivolix.Action;
using Mivolix.Core;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Mivolix.Mail
{
    /// <summary>
    /// メール転送アクション。保持するメールを、保持するアカウントで送信する。
    /// </summary>
    public class MailActionImpl : MailActionBase, IAction, IXmlSerializable
    {
        #region メンバ変数群
        /// <summary>
        /// Account used for sending. It is also filled from, and written to, the nested Action
        /// element.
        /// </summary>
        private MailAccountSetting m_account = new MailAccountSetting();
        #endregion

        #region IAction Members

        /// <summary>
        /// アカウントの送信方法でメールを送信する。
        /// </summary>
        public void Execute()
        {
            // Only Mapi takes the MAPI path. Any other mode value, Smtp included, sends over SMTP.
            if (this.m_account.Mode == MailMode.Mapi)
            {
                this.SendByMapi();
            }
            else
            {
                this.SendBySmtp();
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// アカウントのSMTPサーバーでメールを送信する。
        /// </summary>
        private void SendBySmtp()
        {
            // A null or empty sender falls back to the account's from address, so a template with
            // an empty Sender element still sends.
            string sender = String.IsNullOrEmpty(this.GetSender()) ? this.m_account.FromAddress : this.GetSender();
            using (MailMessage message = new MailMessage())
            using (SmtpClient client = new SmtpClient(this.m_account.SmtpServer, this.m_account.SmtpPort))
            {
                message.From = new MailAddress(sender);
                // To.Add parses each recipient string as an address. Recipients keep the order in
                // which the base class enumerates them.
                foreach (string recipient in this.EnumerateRecipients())
                {
                    message.To.Add(recipient);
                }
                message.Subject = this.GetSubject();
                message.Body = this.GetBody();
                // Each attachment path is opened as a file attachment. Disposing the message in
                // the using block also disposes these attachments.
                foreach (string attachment in this.EnumerateAttachments())
                {
                    message.Attachments.Add(new Attachment(attachment));
                }

                client.EnableSsl = this.m_account.EnableSsl;
                // Credentials are set only when a user name is given. Otherwise the client's
                // credentials are left unset.
                if (!String.IsNullOrEmpty(this.m_account.AuthentificationUserName))
                {
                    client.Credentials = new NetworkCredential(this.m_account.AuthentificationUserName, this.m_account.AuthentificationPassword);
                }
                client.Send(message);
            }
        }

        /// <summary>
        /// アカウントのMAPIプロファイルでメールを送信する。
        /// </summary>
        private void SendByMapi()
        {
            // Recipients and attachments are first gathered into managed lists and then copied
            // into unmanaged arrays that the message points to. Every recipient is a To recipient,
            // with the same string used as name and address.
            List<SimpleMapi.MapiRecipDesc> recipients = new List<SimpleMapi.MapiRecipDesc>();
            foreach (string recipient in this.EnumerateRecipients())
            {
                recipients.Add(new SimpleMapi.MapiRecipDesc { ulRecipClass = SimpleMapi.MAPI_TO, lpszName = recipient, lpszAddress = recipient });
            }
            List<SimpleMapi.MapiFileDesc> files = new List<SimpleMapi.MapiFileDesc>();
            foreach (string attachment in this.EnumerateAttachments())
            {
                files.Add(new SimpleMapi.MapiFileDesc { nPosition = uint.MaxValue, lpszPathName = attachment });
            }

            IntPtr session;
            // Logs on with the account's profile name and a null password. A failed logon throws
            // before any unmanaged memory is allocated.
            SimpleMapi.Check("MAPILogon", SimpleMapi.MAPILogon(IntPtr.Zero, this.m_account.MapiProfileName, null, 0, 0, out session));
            SimpleMapi.MapiMessage message = new SimpleMapi.MapiMessage
            {
                lpszSubject = this.GetSubject(),
                lpszNoteText = this.GetBody(),
                nRecipCount = (uint)recipients.Count,
                lpRecips = SimpleMapi.AllocArray(recipients),
                nFileCount = (uint)files.Count,
                lpFiles = SimpleMapi.AllocArray(files),
            };
            uint result;
            try
            {
                // The dialog flag is passed only when the account asks for it. Otherwise the flags
                // are zero.
                result = SimpleMapi.MAPISendMail(session, IntPtr.Zero, message, this.m_account.UseMapiDialog ? SimpleMapi.MAPI_DIALOG : 0, 0);
            }
            finally
            {
                // Freeing happens in finally, so the unmanaged arrays and their string copies are
                // released whether or not the send throws. The counts must match those that
                // AllocArray was given.
                SimpleMapi.FreeArray<SimpleMapi.MapiRecipDesc>(message.lpRecips, recipients.Count);
                SimpleMapi.FreeArray<SimpleMapi.MapiFileDesc>(message.lpFiles, files.Count);
            }
            // Logoff runs before the send result is checked, so a failed send still closes the
            // session. A send error is then reported ahead of any logoff error.
            uint logoff = SimpleMapi.MAPILogoff(session, IntPtr.Zero, 0, 0);
            SimpleMapi.Check("MAPISendMail", result);
            SimpleMapi.Check("MAPILogoff", logoff);
        }

        #endregion

        #region IXmlSerializable メンバ

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Each known element name maps to a handler that reads from the shared reader at its
        /// current element. Version is skipped. Each Recipient or Attachment element adds one more
        /// entry. The map and the root name MailActionImpl are handed to ParseTree.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Dictionary<string, XmlElementFoundEventHandler> foundEventDictionary = new Dictionary<string, XmlElementFoundEventHandler>();
            foundEventDictionary.Add(_Constants.XML_VERSION, delegate() { SerializationUtility.SkipElement(reader); });
            foundEventDictionary.Add(_Constants.XML_SUBJECT, () =>
                { this.SetSubject(reader.ReadElementString()); });
            foundEventDictionary.Add(_Constants.XML_BODY, () =>
                { this.SetBody(reader.ReadElementString()); });
            foundEventDictionary.Add(_Constants.XML_SENDER, () =>
                { this.SetSender(reader.ReadElementString()); });
            foundEventDictionary.Add(_Constants.XML_RECIPIENT, () =>
                { this.AddRecipient(reader.ReadElementString()); });
            foundEventDictionary.Add(_Constants.XML_ATTACHMENT, () =>
                { this.AddAttachment(reader.ReadElementString()); });
            // The Action element goes to the account's own ReadXml on the same reader.
            foundEventDictionary.Add(_Constants.XML_ACTION, () =>
                { this.m_account.ReadXml(reader); });
            SerializationUtility.ParseTree(reader, foundEventDictionary, _Constants.XML_MAILACTION);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Version is always written first, as the current format version, although ReadXml
            // skips it.
            writer.WriteElementString(_Constants.XML_VERSION, _Constants.CURRENT_VERSION.VERSION);
            writer.WriteElementString(_Constants.XML_SUBJECT, this.GetSubject());
            writer.WriteElementString(_Constants.XML_BODY, this.GetBody());
            writer.WriteElementString(_Constants.XML_SENDER, this.GetSender());
            foreach (string recipient in this.EnumerateRecipients())
            {
                writer.WriteElementString(_Constants.XML_RECIPIENT, recipient);
            }
            foreach (string attachment in this.EnumerateAttachments())
            {
                writer.WriteElementString(_Constants.XML_ATTACHMENT, attachment);
            }
            //アカウントはXML_ACTION要素の中に記録
            writer.WriteStartElement(_Constants.XML_ACTION);
            this.m_account.WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }
}
