/*
 * Delivers a rendered Reporting Services report in three ways: it writes the file to a disk
 * folder, uploads that file to an FTP server, and emails it as an attachment. Server-wide values
 * (export path, FTP and SMTP details) come from the XML passed to SetConfiguration and sit in
 * fields shared by every delivery. Per-subscription values travel as a Setting array that
 * SubscriptionSettingsData converts to and from properties. In the subscription page, the Init
 * handler loads a user control that UserData reads and fills. At delivery, Deliver parses the
 * settings, renders the report, then writes, uploads and mails it in that order and records the
 * outcome in the notification status.
 */
using Microsoft.ReportingServices.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using System.Net.Mime;
using System.Web.UI.WebControls;
using System.Web.UI;


namespace Evvinix.GARBEREX.Extensions
{
    [LocalizedName("FTP Email FileShare")]
    public class FtpDeliveryExtension : WebControl, ISubscriptionBaseUIUserControl, IDeliveryExtension
    {
        #region Class members

        /// <summary>
        /// Base folder for deliveries. It is used when a subscription names no folder, and it
        /// bounds the folder of a non-privileged subscriber.
        /// </summary>
        private string _exportPath;
        /// <summary>
        /// Only set from outside through IsPrivilegedUser. When true, a subscription's folder is
        /// used as given, with no export-path check.
        /// </summary>
        private bool _isPrivilegedUser;

        private string _ftpServer;
        private string _ftpUserName;
        private string _ftpPassword;
        private string _ftpPort;
        private string _ftpDefaultFolder;
        private IDeliveryReportServerInformation _reportServerInformation;
        /// <summary>
        /// Null until the Init handler runs, so UserData only works after the control has been
        /// initialized in a page.
        /// </summary>
        private ExtensionUserControl userControl;
        private string _localizedName = "FTP Email FileShare";

        private string _smtpServer;
        private string _smtpSendUsing;
        private string _smtpToAddress;
        #endregion

        #region Constructor
        public FtpDeliveryExtension()
        {
            // The user control can only be loaded once Page is available, so loading waits for
            // Init instead of running in the constructor.
            this.Init += new EventHandler(FtpDeliveryExtension_Init);
        }

        void FtpDeliveryExtension_Init(object sender, EventArgs e)
        {
            RenderUIControls();
        }
        #endregion

        #region Interface Implementation
        private void RenderUIControls()
        {
            // Render User Control
            userControl = (ExtensionUserControl)Page.LoadControl("ExtensionUserControl.ascx");
            Controls.Add(userControl);
        }


        public bool Deliver(Notification notification)
        {
            // Retry is set to false here and is not changed later in this method. Deliver
            // therefore returns false on success and on failure alike.
            notification.Retry = false;
            notification.Status = "Processing...";

            try
            {
                SubscriptionSettingsData settings = new SubscriptionSettingsData();
                settings.SetFromSettings(notification.UserData);

                DeliverToRequiredLocation(notification, settings);

                notification.Status = "Success";
            }
            catch (Exception ex)
            {
                // Any failure in parsing, rendering, writing, FTP or mail ends up here. The
                // message goes into the status instead of propagating, so later steps of that
                // delivery are skipped.
                notification.Status = "Error: " + ex.Message;           
            }
            finally
            {
                // Runs on both paths, so the success or error status is persisted either way.
                notification.Save();
            }
            return notification.Retry;
            
        }
        public Setting[] ExtensionSettings
        {
            get { return SubscriptionSettingsData.ExtensionSettings; }
        }
        public bool IsPrivilegedUser
        {
            set { _isPrivilegedUser = value; }
        }

        public IDeliveryReportServerInformation ReportServerInformation
        {
            get { return _reportServerInformation; }
            set { _reportServerInformation = value; }
        }

        public Setting[] ValidateUserData(Setting[] settings)
        {
            // Returns the input unchanged, so no subscription value is rejected at this stage.
            return settings;
        }

        public string LocalizedName
        {
            get { return (_localizedName); }
        }

        #endregion

        public void SetConfiguration(string configuration)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Any parse error is wrapped in the ApplicationException below.
                Common.LoadXMLConfiguration(doc, configuration);

                // If the root element has another name, no field is set and the method returns
                // without error.
                if (doc.DocumentElement.Name == "RSFTPEmailFileShareConfig")
                {
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        // Element names are matched exactly. Unknown children are ignored, and a
                        // repeated element overwrites the value read earlier.
                        switch (node.Name)
                        {
                            case "ExportPath":
                                _exportPath = node.InnerText;
                                break;

                            case "FTPServer":
                                _ftpServer = node.InnerText;
                                break;

                            case "FTPPort":
                                _ftpPort = node.InnerText;
                                break;

                            case "FTPUserName":
                                _ftpUserName = node.InnerText;
                                break;

                            case "FTPPassword":
                                _ftpPassword = node.InnerText;
                                break;

                            case "FTPDefaultFolder":
                                _ftpDefaultFolder = node.InnerText;
                                break;

                            case "SMTPServer":
                                _smtpServer = node.InnerText;
                                break;

                            case "SMTPSendUsing":
                                _smtpSendUsing = node.InnerText;
                                break;

                            case "SMTPToAddress":
                                _smtpToAddress = node.InnerText;
                                break;

                            default:
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error reading RS Configuration", ex);
            }
            finally
            {
            }
        }

        public string Description
        {
            // Shows an empty server name if SetConfiguration has not set _ftpServer.
            get { return string.Format("Deliver report to FTP server {0}", _ftpServer); }
        }

        public Setting[] UserData
        {
            get
            {
                SubscriptionSettingsData settings = new SubscriptionSettingsData();
                // Copies the current user-control values into a Setting array with the three names
                // that ExtensionSettings declares.
                settings.WindowFolderLocation = userControl.FolderLocation;
                settings.RenderFormat = userControl.SelectedRenderFormat;
                settings.RenderExtension = userControl.RenderFormatExtension;
                return settings.ToSettingArray();
            }
            set
            {
                // Only the folder and render format are pushed back into the control. The
                // extension comes from the control's own selection.
                SubscriptionSettingsData settings = new SubscriptionSettingsData();
                settings.SetFromSettings(value);
                userControl.FolderLocation = settings.WindowFolderLocation;
                userControl.SelectedRenderFormat = settings.RenderFormat;
            }
        }
        public bool Validate()
        {
            return Page.IsValid;
        }

        void DeliverToRequiredLocation(Notification notification, SubscriptionSettingsData settings)
        {
            char qualifier = '"';
            char delimiter = ',';
            // A null or empty format, or "Text", becomes "CSV", and the extension then defaults to
            // ".Csv".
            string renderFormat = (string.IsNullOrEmpty(settings.RenderFormat) || 
                settings.RenderFormat.Equals("Text")) ? "CSV" : settings.RenderFormat;

            string renderExtension = string.IsNullOrEmpty(settings.RenderExtension) ? ".Csv" : settings.RenderExtension;

            string deviceInfo =
                string.Format("<DeviceInfo><FieldDelimiter>{0}</FieldDelimiter><Qualifier>{1}</Qualifier></DeviceInfo>", delimiter, qualifier);

            // Only the first rendered output is used.
            RenderedOutputFile renderedOutput = notification.Report.Render(renderFormat, null)[0];

            string filename = DateTime.Now.ToString("dd-MM-yy-HH:mm") + "_" + notification.Report.Name;

            // Clear off any invalid chars
            filename = Common.GetValidFileName(filename) + renderExtension;

            string filePath = "";

            // Folder choice: with no folder, the file goes to the export path. A privileged user's
            // folder is used as given. Anyone else's folder is resolved under the export path.
            if (string.IsNullOrEmpty(settings.WindowFolderLocation))
            {
                filePath = System.IO.Path.Combine(_exportPath, filename);
            }
            else if (_isPrivilegedUser)
            {
                filePath = System.IO.Path.Combine(settings.WindowFolderLocation, filename);
            }
            else
            {
                // Other subscribers' folders are kept inside ExportPath
                filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(_exportPath, settings.WindowFolderLocation, filename));
                // The check compares against the full export path with one trailing separator. For
                // example, with export path C:\Export and folder "..\Other", the full path is
                // C:\Other\file, which lacks the prefix "C:\Export\" and throws. The added
                // separator also stops C:\ExportX from matching.
                if (!filePath.StartsWith(System.IO.Path.GetFullPath(_exportPath).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UnauthorizedAccessException("Folder is outside the export path: " + settings.WindowFolderLocation);
                }
            }

            // rewind the stream
            renderedOutput.Data.Seek(0, SeekOrigin.Begin);

            // The buffer size comes from the stream length cast to int, so the output must fit in
            // an int-sized array.
            byte[] bytes = new byte[(int)renderedOutput.Data.Length];
            renderedOutput.Data.Read(bytes, 0, (int)renderedOutput.Data.Length);

            // A new MemoryStream starts at position 0, so the mail attachment reads the whole
            // report.
            MemoryStream memoryStream = new MemoryStream(bytes);
            File.WriteAllBytes(filePath, bytes);
            // The upload reads from filePath, so the disk write must come first. If the upload
            // throws, no mail is sent.
            FtpFileToServer(settings, filename, filePath);
            SendMail(notification, memoryStream, filename);
        }


        private void SendMail(Notification notification, Stream memoryStream, string fileName)
        {
            // Sender and recipient come from the configuration. A null or malformed address makes
            // the MailAddress constructor throw, which Deliver reports as an error.
            MailAddress to = new MailAddress(_smtpToAddress);
            MailAddress from = new MailAddress(_smtpSendUsing);
            MailMessage message = new MailMessage(from, to);
            message.Subject = string.Format("Sample Delivery report {0}", notification.Report.Name);
            message.Body = "Please find the report attached";

            ContentType contentType = new ContentType();
            contentType.Name = fileName;

            // The attachment's content type has only its Name set, so the recipient sees the same
            // file name as on disk.
            message.Attachments.Add(new System.Net.Mail.Attachment(memoryStream, contentType));

            // Send the mail
            SmtpClient client = new SmtpClient();
            // Only the host is set here, so the port and credentials are whatever SmtpClient uses
            // by default.
            client.Host = _smtpServer;
            client.Send(message);

        }

        private void FtpFileToServer(SubscriptionSettingsData settings, string fileName, string filePath)
        {
            FTP ftp = new FTP();
            try
            {
                short port = 0;
                string folder;

                // A port that parses as a short, such as "21", uses the port overload. Empty,
                // non-numeric or out-of-range text (above 32767) falls back to the overload
                // without a port.
                if (short.TryParse(_ftpPort, out port))
                {
                    ftp.Connect(_ftpServer, port, _ftpUserName, _ftpPassword);
                }
                else
                {
                    ftp.Connect(_ftpServer, _ftpUserName, _ftpPassword);
                }

                // The subscription's FTP folder overrides the configured default when it is set.
                if (string.IsNullOrEmpty(settings.FTPFolder))
                {
                    folder = _ftpDefaultFolder;
                }
                else
                {
                    folder = settings.FTPFolder;
                }

                try
                {
                    ftp.ChangeDir(folder);
                }
                catch (Exception ex)
                {
                    // Only a failure whose message contains "directory not found" creates the
                    // folder and retries the change. Any other failure is rethrown.
                    if (ex.Message.Contains("directory not found"))
                    {
                        ftp.MakeDir(folder);
                        ftp.ChangeDir(folder);
                    }
                    else
                    {
                        throw ex;
                    }
                }

                ftp.OpenUpload(filePath, fileName);
                // DoUpload is called until it returns zero or less. The empty loop body is
                // intended.
                while (ftp.DoUpload() > 0)
                {
                }
                ftp.Disconnect();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ftp = null;
            }
        }

    }

    /// <summary>
    /// Carries the per-subscription values between Setting arrays and named properties. Both
    /// Deliver and UserData use it.
    /// </summary>
    internal class SubscriptionSettingsData
    {
        public string FTPFolder { get; set; }
        public string WindowFolderLocation { get; set; }
        public string RenderFormat { get; set; }
        public string RenderExtension { get; set; }

        private Setting CreateSetting(string name, string value)
        {
            Setting setting = new Setting();
            setting.Name = name;
            setting.Value = value;
            return setting;
        }

        internal void SetFromSettings(Setting[] settings)
        {
            // Matching is by exact name. Unknown names are skipped, and a later duplicate wins.
            foreach (Setting s in settings)
            {
                switch (s.Name)
                {
                    case "WindowFolderLocation":
                        WindowFolderLocation = s.Value;
                        break;
                    case "RenderFormat":
                        RenderFormat = s.Value;
                        break;
                    case "RenderExtension":
                        RenderExtension = s.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Declares the three subscription settings. Only WindowFolderLocation is optional, and
        /// RenderExtension is read-only.
        /// </summary>
        internal static Setting[] ExtensionSettings
        {
            get
            {
                Setting[] extensionSettings = new Setting[3];

                extensionSettings[0] = new Setting();
                extensionSettings[0].Name = "WindowFolderLocation";
                extensionSettings[0].ReadOnly = false;
                extensionSettings[0].Required = false;
                extensionSettings[0].Encrypted = false;

                extensionSettings[1] = new Setting();
                extensionSettings[1].Name = "RenderFormat";
                extensionSettings[1].ReadOnly = false;
                extensionSettings[1].Required = true;
                extensionSettings[1].Encrypted = false;

                extensionSettings[2] = new Setting();
                extensionSettings[2].Name = "RenderExtension";
                extensionSettings[2].ReadOnly = true;
                extensionSettings[2].Required = true;
                extensionSettings[2].Encrypted = false;

                return (extensionSettings);
            }
        }

        /// <summary>
        /// Emits the same three names in the same order as ExtensionSettings. A null property gives
        /// a setting with a null value.
        /// </summary>
        internal Setting[] ToSettingArray()
        {
            List<Setting> list = new List<Setting>()
            {
                CreateSetting("WindowFolderLocation", WindowFolderLocation),
                CreateSetting("RenderFormat", RenderFormat),
                CreateSetting("RenderExtension", RenderExtension)
            };

            return (list.ToArray());
        }
    }

}
