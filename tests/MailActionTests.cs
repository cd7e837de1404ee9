/*
 * Tests the mail action end to end. Each test writes an attachment and an XML template into a new
 * temporary folder, has the action factory build an action from it, executes it, and inspects the
 * result. SMTP tests run against an in-process SMTP server whose port is fed into the template.
 * MAPI tests set MAPI_STUB_OUTPUT and check either the lines found in that file or the exception
 * raised.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Mivolix.Action;
using Mivolix.Mail;
using netDumbster.smtp;
using Xunit;

namespace Mivolix.Tests
{
    /// <summary>
    /// テンプレートファイルから作成したメール転送アクションのテスト。
    /// </summary>
    public class MailActionTests
    {
        /// <summary>
        /// Type id for which the factory is expected to build the mail action.
        /// </summary>
        private static readonly Guid MailActionType = new Guid("{01FB329E-E6ED-4F80-A8C0-6AE7281B86CB}");

        /// <summary>
        /// 添付ファイルと、それを送るテンプレートファイルを書き、テンプレートのパスを返す。
        /// </summary>
        private static string WriteTemplate(string mode, int port, string sender)
        {
            // A new folder per call keeps calls from overwriting each other's attachment or
            // template.
            string folder = Directory.CreateTempSubdirectory().FullName;
            string attachment = Path.Combine(folder, "report.txt");
            File.WriteAllText(attachment, "42 jobs ran");
            string template = Path.Combine(folder, "template.xml");
            // Mode, port and sender are injected. An empty sender tests the fallback to
            // FromAddress. UseMapiDialog is true so the MAPI test sees the dialog flag.
            File.WriteAllText(template, $@"<MailActionImpl>
  <Version>1.0</Version>
  <Subject>Weekly report</Subject>
  <Body>See the report.</Body>
  <Sender>{sender}</Sender>
  <Recipient>alice@example.com</Recipient>
  <Recipient>bob@example.com</Recipient>
  <Attachment>{attachment}</Attachment>
  <Action>
    <SmtpServer>127.0.0.1</SmtpServer>
    <ProfileName>Office</ProfileName>
    <FromAddress>account@example.com</FromAddress>
    <SmtpPort>{port}</SmtpPort>
    <EnableSsl>false</EnableSsl>
    <Mode>{mode}</Mode>
    <UseMapiDialog>true</UseMapiDialog>
  </Action>
</MailActionImpl>");
            return template;
        }

        /// <summary>
        /// テンプレートからアクションを作成して実行し、SMTPサーバーが受けたメールを返す。
        /// </summary>
        private static SmtpMessage Send(Func<int, string> template)
        {
            using (SimpleSmtpServer server = SimpleSmtpServer.Start())
            {
                // The template callback receives the server's port, so the account points at this
                // server.
                IAction action = new ActionFactory().Create(MailActionType, template(server.Configuration.Port));
                action.Execute();
                // Assert.Single fails unless exactly one mail arrived.
                return Assert.Single(server.ReceivedEmail);
            }
        }

        private static void AssertTemplateMail(SmtpMessage mail, string from)
        {
            Assert.Equal(from, mail.FromAddress.Address);
            Assert.Equal(new[] { "alice@example.com", "bob@example.com" }, mail.ToAddresses.Select(a => a.Address));
            Assert.Equal("Weekly report", mail.Subject);
            // Body and attachment are checked after the raw data is parsed as MIME.
            System.Net.Mail.MailMessage parsed = MailMessageMimeParser.ParseMessage(mail.Data);
            Assert.Contains("See the report.", parsed.Body);
            Assert.Equal("report.txt", Assert.Single(parsed.Attachments).Name);
            Assert.Equal("42 jobs ran", new StreamReader(parsed.Attachments[0].ContentStream).ReadToEnd());
        }

        [Fact]
        public void TemplateIsCreatedAndSentBySmtp()
        {
            AssertTemplateMail(Send(port => WriteTemplate("Smtp", port, "backend@example.com")), "backend@example.com");
        }

        [Fact]
        public void WithoutSenderTheAccountFromAddressSends()
        {
            // An empty Sender element makes the account's FromAddress the From address.
            AssertTemplateMail(Send(port => WriteTemplate("Smtp", port, "")), "account@example.com");
        }

        [Fact]
        public void SavedActionSendsTheSameMail()
        {
            SmtpMessage mail = Send(port =>
            {
                // The callback saves the action built from the template through XmlSerializer and
                // returns the saved file. Send then builds its action from the written XML rather
                // than from the template.
                string saved = Path.GetTempFileName();
                XmlSerializer serializer = new XmlSerializer(typeof(MailActionImpl));
                using (StreamWriter writer = new StreamWriter(saved))
                {
                    serializer.Serialize(writer, new ActionFactory().Create(MailActionType, WriteTemplate("Smtp", port, "backend@example.com")));
                }
                return saved;
            });
            AssertTemplateMail(mail, "backend@example.com");
        }

        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);

        [Fact]
        public void MapiModeHandsTheMailToSimpleMapi()
        {
            string record = Path.GetTempFileName();
            // The variable is set through libc so that native code in the process sees it. The
            // file is then expected to hold one line per detail, in the order asserted below.
            setenv("MAPI_STUB_OUTPUT", record, 1);
            string template = WriteTemplate("Mapi", 25, "backend@example.com");
            new ActionFactory().Create(MailActionType, template).Execute();

            string attachment = Path.Combine(Path.GetDirectoryName(template), "report.txt");
            // Flags 0x8 comes from UseMapiDialog being true, and class 1 is MAPI_TO. Recipients
            // keep template order.
            Assert.Equal(new[] { "profile: Office", "flags: 0x8 MAPI_DIALOG",
                "recipient: class 1 alice@example.com", "recipient: class 1 bob@example.com",
                "subject: Weekly report", "body: See the report.", "attachment: " + attachment }, File.ReadAllLines(record));
        }

        [Fact]
        public void MapiFailureEndsInAnException()
        {
            // A path inside a folder that does not exist is expected to make the send fail. The
            // failure must surface as the InvalidOperationException from Check that names
            // MAPISendMail.
            setenv("MAPI_STUB_OUTPUT", "/nonexistent/record", 1);
            IAction action = new ActionFactory().Create(MailActionType, WriteTemplate("Mapi", 25, ""));
            Assert.Contains("MAPISendMail", Assert.Throws<InvalidOperationException>(action.Execute).Message);
        }

        [Fact]
        public void OnlyTheSupportedTypeIsCreated()
        {
            ActionFactory factory = new ActionFactory();
            // An unknown id yields null rather than an exception. Every id the factory lists must
            // be reported as supported.
            Assert.Null(factory.Create(Guid.NewGuid(), "none.xml"));
            Assert.False(factory.IsSupportedType(Guid.NewGuid()));
            Assert.All(factory.GetSupportedTypeId(), typeId => Assert.True(factory.IsSupportedType(typeId)));
        }
    }
}
