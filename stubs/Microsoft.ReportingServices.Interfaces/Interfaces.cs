/*
 * Stand-in for the report server's interface library, Microsoft.ReportingServices.Interfaces, which is
 * Windows-only and on no registry. It holds only the types and members that the extension and the
 * stand-in hosts call. The renderer is not rebuilt: a Report hands back the content its host gave it.
 */
using System;
using System.IO;

namespace Microsoft.ReportingServices.Interfaces
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizedNameAttribute : Attribute
    {
        public LocalizedNameAttribute(string name)
        {
        }
    }

    public class Setting
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool ReadOnly { get; set; }
        public bool Required { get; set; }
        public bool Encrypted { get; set; }
    }

    public class RenderedOutputFile
    {
        public Stream Data { get; set; }
    }

    public class Report
    {
        private readonly byte[] _content;

        public Report(string name, byte[] content)
        {
            Name = name;
            _content = content;
        }

        public string Name { get; private set; }

        public RenderedOutputFile[] Render(string renderFormat, string deviceInfo)
        {
            return new[] { new RenderedOutputFile { Data = new MemoryStream(_content) } };
        }
    }

    public class Notification
    {
        public bool Retry { get; set; }
        public string Status { get; set; }
        public Setting[] UserData { get; set; }
        public Report Report { get; set; }

        /// <summary>The status as of the last Save, as the report server keeps it.</summary>
        public string SavedStatus { get; private set; }

        public void Save()
        {
            SavedStatus = Status;
        }
    }

    public interface IDeliveryReportServerInformation
    {
    }

    public interface IDeliveryExtension
    {
        string LocalizedName { get; }
        Setting[] ExtensionSettings { get; }
        bool IsPrivilegedUser { set; }
        void SetConfiguration(string configuration);
        Setting[] ValidateUserData(Setting[] settings);
        bool Deliver(Notification notification);
    }

    public interface ISubscriptionBaseUIUserControl
    {
        Setting[] UserData { get; set; }
        string Description { get; }
        bool Validate();
    }
}
