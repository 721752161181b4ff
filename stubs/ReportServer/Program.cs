/*
 * Stand-in for the report server's part in a delivery (the real host is Windows-only and not rebuilt):
 *   ReportServer.exe CONFIG REPORTFILE [--privileged] [WindowFolderLocation=...] [RenderFormat=...] [RenderExtension=...]
 * It creates the delivery extension that CONFIG names, configures it, tells it whether the subscriber
 * is a privileged user (--privileged), fills the extension's settings from the Name=Value arguments,
 * delivers REPORTFILE as a report named after the file, and prints the status that the notification
 * saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.ReportingServices.Interfaces;

namespace ReportServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            XmlDocument config = new XmlDocument();
            config.Load(args[0]);
            XmlElement extensionNode = (XmlElement)config.SelectSingleNode("//Delivery/Extension");
            IDeliveryExtension extension = (IDeliveryExtension)Activator.CreateInstance(
                Type.GetType(extensionNode.GetAttribute("Type"), true));
            extension.SetConfiguration(extensionNode["Configuration"].InnerXml);
            extension.IsPrivilegedUser = args.Contains("--privileged");

            Setting[] settings = extension.ExtensionSettings;
            foreach (string argument in args.Skip(2).Where(a => a != "--privileged"))
            {
                string[] pair = argument.Split(new[] { '=' }, 2);
                settings.Single(s => s.Name == pair[0]).Value = pair[1];
            }

            Notification notification = new Notification();
            notification.UserData = extension.ValidateUserData(settings);
            notification.Report = new Report(Path.GetFileNameWithoutExtension(args[1]), File.ReadAllBytes(args[1]));
            extension.Deliver(notification);
            Console.WriteLine("{0}: {1}", extension.LocalizedName, notification.SavedStatus);
            return notification.SavedStatus == "Success" ? 0 : 1;
        }
    }
}
