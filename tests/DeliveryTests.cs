// Deliveries to a folder, an FTP server and a mailbox through FtpDeliveryExtension as the report
// server calls it, against the FTP and SMTP servers that ./run.sh starts.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Evvinix.GARBEREX.Extensions;
using Microsoft.ReportingServices.Interfaces;
using Xunit;

namespace Evvinix.GARBEREX.Tests
{
    public class DeliveryTests
    {
        /// <summary>
        /// {0} is the export path. {1} is the test id, used both as the FTP default folder and as
        /// the mailbox name, so each test finds its own upload and mail.
        /// </summary>
        private const string ConfigurationFormat = "<RSFTPEmailFileShareConfig><ExportPath>{0}</ExportPath>"
            + "<FTPServer>127.0.0.1</FTPServer><FTPPort>2121</FTPPort><FTPUserName>garberex</FTPUserName>"
            + "<FTPPassword>garberex</FTPPassword><FTPDefaultFolder>{1}</FTPDefaultFolder><SMTPServer>127.0.0.1</SMTPServer>"
            + "<SMTPSendUsing>reports@localhost</SMTPSendUsing><SMTPToAddress>{1}@localhost</SMTPToAddress></RSFTPEmailFileShareConfig>";

        /// <summary>
        /// Four levels up from the test binary, where the servers write: uploads go under ftp/ and
        /// received mail under mail/new.
        /// </summary>
        private static readonly string Out = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../out");
        private static readonly byte[] Content = Encoding.ASCII.GetBytes("Region,Total\nNorth,42\n");

        /// <summary>
        /// Hex digits without hyphens, naming this test's FTP folder and mail recipient.
        /// </summary>
        private readonly string _id = "t" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// A fresh temporary folder, created when the test is constructed, serves as the configured
        /// ExportPath.
        /// </summary>
        private readonly string _exportPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        private FtpDeliveryExtension Configure()
        {
            FtpDeliveryExtension extension = new FtpDeliveryExtension();
            extension.SetConfiguration(string.Format(ConfigurationFormat, _exportPath, _id));
            return extension;
        }

        private Notification Deliver(string reportName, string folder, string renderFormat, string renderExtension, bool privileged = false)
        {
            Notification notification = new Notification();
            notification.Report = new Report(reportName, Content);
            notification.UserData = new[]
            {
                new Setting { Name = "WindowFolderLocation", Value = folder },
                new Setting { Name = "RenderFormat", Value = renderFormat },
                new Setting { Name = "RenderExtension", Value = renderExtension }
            };
            FtpDeliveryExtension extension = Configure();
            extension.IsPrivilegedUser = privileged;
            // Deliver is expected to return false whether the delivery succeeds or fails, so tests
            // judge the outcome only from SavedStatus.
            Assert.False(extension.Deliver(notification));
            return notification;
        }

        [Fact]
        public void ConfigurationNamesTheFtpServerAndRefusesADoctype()
        {
            FtpDeliveryExtension extension = Configure();
            // The description takes its server name from the FTPServer element.
            Assert.Equal("Deliver report to FTP server 127.0.0.1", extension.Description);

            // Configuration text with a DOCTYPE and entity must be refused, and the refusal must
            // surface as an ApplicationException with this message.
            ApplicationException ex = Assert.Throws<ApplicationException>(() => extension.SetConfiguration(
                "<!DOCTYPE RSFTPEmailFileShareConfig [<!ENTITY host \"ftp.example\">]>"
                + "<RSFTPEmailFileShareConfig><FTPServer>&host;</FTPServer></RSFTPEmailFileShareConfig>"));
            Assert.Equal("Error reading RS Configuration", ex.Message);
        }

        [Fact]
        public void DeliverWritesUploadsAndMailsTheReport()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_exportPath, "share")).FullName;
            // The dot is replaced by a hyphen while the space is kept, which pins down the
            // file-name rules.
            Notification notification = Deliver("Sales.Q1 " + _id, folder, "PDF", ".pdf");
            Assert.Equal("Success", notification.SavedStatus);

            string file = Assert.Single(Directory.GetFiles(folder));
            string fileName = Path.GetFileName(file);
            // The name is five two-digit numbers joined by hyphens, an underscore, the cleaned
            // report name, then the render extension.
            Assert.Matches(@"^\d\d-\d\d-\d\d-\d\d-\d\d_Sales-Q1 " + _id + @"\.pdf$", fileName);
            Assert.Equal(Content, File.ReadAllBytes(file));
            // The upload must land, under the same file name, in the FTP folder named by the id.
            Assert.Equal(Content, File.ReadAllBytes(Path.Combine(Out, "ftp", _id, fileName)));

            // The mail folder is shared by all tests, so this test's message is picked out by its
            // To header.
            string mail = Assert.Single(Directory.GetFiles(Path.Combine(Out, "mail", "new")).Select(File.ReadAllText),
                text => text.Contains("To: " + _id + "@localhost"));
            Assert.Contains("content-disposition: attachment; filename=\"" + fileName + "\"", mail);
            // The attachment body holds the report bytes Base64-encoded.
            Assert.Contains(Convert.ToBase64String(Content), mail);
        }

        [Fact]
        public void EmptyFolderAndExtensionWriteCsvIntoExportPath()
        {
            // An empty folder means the export path itself is used. The "Text" format with an
            // empty extension gives a name ending in "_Stock.Csv".
            Assert.Equal("Success", Deliver("Stock", "", "Text", "").SavedStatus);
            Assert.EndsWith("_Stock.Csv", Assert.Single(Directory.GetFiles(_exportPath)));
        }

        [Fact]
        public void MissingFolderEndsInError()
        {
            // A missing folder inside the export path yields an error status that names the
            // folder.
            string status = Deliver("Stock", Path.Combine(_exportPath, "missing"), "CSV", ".csv").SavedStatus;
            Assert.StartsWith("Error: ", status);
            Assert.Contains("missing", status);
        }

        [Fact]
        public void OnlyAPrivilegedUserDeliversOutsideExportPath()
        {
            // This folder is outside the export path. It is refused without writing for an
            // ordinary user and accepted for a privileged one.
            string outside = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Assert.StartsWith("Error: ", Deliver("Stock", outside, "CSV", ".csv").SavedStatus);
            Assert.Empty(Directory.GetFiles(outside));

            Assert.Equal("Success", Deliver("Stock", outside, "CSV", ".csv", true).SavedStatus);
            Assert.Single(Directory.GetFiles(outside));
        }

        [Fact]
        public void ValidFileNameReplacesEverySpecialCharacter()
        {
            // Each of the 16 special characters becomes a hyphen, and the existing hyphen before
            // "r" stays.
            Assert.Equal("a-b-c-d-e-f-g-h-i-j-k-l-m-n-o-p-q-r", Common.GetValidFileName(@"a\b/c:d*e?f""g<h>i|j#k%l&m.n{o}p~q-r"));
        }
    }
}
