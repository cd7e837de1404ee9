/*
 * Holds the parts of a mail to send: subject, body, sender address, and lists of recipient
 * addresses and attachment paths. Recipients and attachments are only appended through the Add
 * methods and read back through the Enumerate methods. Those methods hand out iterators rather
 * than the lists, so callers cannot modify the lists directly.
 */
using System.Collections.Generic;
using Mivolix.Action;
using System.Xml.Serialization;
using Mivolix.Core;


namespace Mivolix.Mail
{
    public class MailActionBase
    {
        #region メンバ変数群
        /// <summary>
        /// Both lists start empty and keep insertion order; duplicates and nulls are accepted.
        /// </summary>
        List<string> recipients = new List<string>();
        List<string> attachments = new List<string>();
        /// <summary>
        /// Subject, body and sender stay null until their setters are called.
        /// </summary>
        private string m_subject;
        private string m_body;
        private string m_sendMailAddress;
        #endregion
    
        #region コンストラクタ
        public MailActionBase()
        {
        }
        #endregion
    
        #region メソッド
        public void AddRecipient(string info)
        {
            // The string is stored as given, with no address check.
            this.recipients.Add(info);
        }
    
        public void AddAttachment(string attachment)
        {
            this.attachments.Add(attachment);
        }
        #endregion
    
        #region アクセサ
    	/// <summary>
    	/// メール件名を取得。
    	/// </summary>
        /// <returns>
        /// メール件名。
        /// </returns>
        public string GetSubject()
        {
            return this.m_subject;
        }

        /// <summary>
        /// メール件名を設定。
        /// </summary>
        /// <param name="subject">メール件名。</param>
        public void SetSubject(string subject)
        {
            this.m_subject = subject;
        }
    
    	/// <summary>
    	/// メール本文を取得。
    	/// </summary>
        /// <returns>
        /// メール本文。
        /// </returns>
        public string GetBody()
        {
            return this.m_body;
        }

        /// <summary>
        /// メール本文を設定。
        /// </summary>
        /// <param name="body">メール本文。</param>
        public void SetBody(string body)
        {
            this.m_body = body;
        }

        /// <summary>
        /// 差出人メールアドレスを取得。
        /// </summary>
        /// <returns>
        /// 差出人メールアドレス。
        /// </returns>
        public string GetSender()
        {
            return this.m_sendMailAddress;
        }

        /// <summary>
        /// 差出人メールアドレスを設定。
        /// </summary>
        /// <param name="sender">差出人メールアドレス。</param>
        public void SetSender(string sender)
        {
            this.m_sendMailAddress = sender;
        }

        /// <summary>
        /// 添付ファイルパスコレクションを取得。
        /// </summary>
        /// <returns>
        /// コレクションを返します。
        /// </returns>
    	public IEnumerable<string> EnumerateAttachments()
    	{
    		// The iterator runs lazily; adding an attachment while a caller is still enumerating
    		// makes the List enumerator throw InvalidOperationException.
    		foreach (string attachment in this.attachments)
    		{
    			yield return attachment;
    		}
    	}

        /// <summary>
        /// メールアドレスリストを取得。
        /// </summary>
        /// <returns>
        /// コレクションを返します。
        /// </returns>
        public IEnumerable<string> EnumerateRecipients()
        {
            // Uses the same lazy iterator as EnumerateAttachments, and recipients come back in the
            // order they were added.
            foreach (string recipient in this.recipients)
            {
                yield return recipient;
            }
        }
        #endregion
    }
}
