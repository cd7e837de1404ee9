/*
 * Checks that account settings and contact entries survive a save and load through XmlSerializer,
 * default values included. SaveAndRead serializes to a string, keeps that XML for inspection, and
 * deserializes it again with the same serializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Mivolix.Mail;
using Xunit;

namespace Mivolix.Tests
{
    /// <summary>
    /// アカウント設定と連絡先の保存・読み込みのテスト。
    /// </summary>
    public class SettingTests
    {
        /// <summary>
        /// XmlSerializerで保存し、そのXMLと読み直したものを返す。
        /// </summary>
        private static T SaveAndRead<T>(T value, out string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, value);
            xml = writer.ToString();
            // Returns a new object, so the assertions compare values that were read back rather
            // than the original instance.
            return (T)serializer.Deserialize(new StringReader(xml));
        }

        [Fact]
        public void AccountSettingReadsBackEveryField()
        {
            // Every field gets a non-default value, so any field that is not saved or read back
            // shows up as a failed assertion.
            MailAccountSetting setting = new MailAccountSetting
            {
                MapiProfileName = "Office",
                SmtpServer = "smtp.example.com",
                EnableSsl = true,
                FromAddress = "account@example.com",
                Mode = MailMode.Mapi,
                SmtpPort = 587,
                AuthentificationUserName = "user",
                AuthentificationPassword = "secret-password",
                UseMapiDialog = true,
            };
            MailAccountSetting read = SaveAndRead(setting, out string xml);

            // The password must not appear verbatim in the saved XML, yet must read back
            // unchanged.
            Assert.DoesNotContain("secret-password", xml);
            Assert.Equal("Office", read.MapiProfileName);
            Assert.Equal("smtp.example.com", read.SmtpServer);
            Assert.True(read.EnableSsl);
            Assert.Equal("account@example.com", read.FromAddress);
            Assert.Equal(MailMode.Mapi, read.Mode);
            Assert.Equal(587, read.SmtpPort);
            Assert.Equal("user", read.AuthentificationUserName);
            Assert.Equal("secret-password", read.AuthentificationPassword);
            Assert.True(read.UseMapiDialog);
        }

        [Fact]
        public void AccountSettingKeepsEmptyFieldsEmpty()
        {
            MailAccountSetting read = SaveAndRead(new MailAccountSetting(), out string xml);

            // A default setting reads back as empty strings, not null, and port 25.
            Assert.Equal("", read.MapiProfileName);
            Assert.Equal("", read.SmtpServer);
            Assert.Equal("", read.FromAddress);
            Assert.Equal("", read.AuthentificationUserName);
            Assert.Equal("", read.AuthentificationPassword);
            Assert.Equal(25, read.SmtpPort);
        }

        [Fact]
        public void ContactInfoReadsBack()
        {
            ContactInfo contact = new ContactInfo { Name = "Alice", MailAddress = "alice@example.com" };
            ContactInfo read = SaveAndRead(contact, out string xml);

            Assert.Equal("Alice", read.Name);
            // Id is not set here, so whatever value the contact starts with must be kept through
            // the round trip.
            Assert.Equal(contact.Id, read.Id);
            Assert.Equal("alice@example.com", read.MailAddress);
        }
    }
}
