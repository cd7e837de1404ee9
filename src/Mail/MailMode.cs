namespace Mivolix.Mail
{
    /// <summary>
    /// メールの送信方法。
    /// </summary>
    public enum MailMode
    {
        /// <summary>
        /// SMTPで送信する。
        /// </summary>
        Smtp,

        /// <summary>
        /// MAPIで送信する。
        /// </summary>
        Mapi,
    }
}
