/*
 * Provides two static helpers and a web settings control. One helper loads configuration text into
 * a caller-supplied XmlDocument with DTD processing turned off; the other replaces a fixed set of
 * characters with hyphens so a name can serve as a file name. The control exposes its folder text
 * box and format drop-down as properties: the selected item's text is the format, and its value is
 * the extension.
 */
using Microsoft.ReportingServices.Interfaces;
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Web.UI.HtmlControls;

namespace Evvinix.GARBEREX.Extensions
{
    public static class Common
    {
        /// <summary>
        /// Load the configuration XML for this extension. The XML is used to set the values
        /// for various configuration parameters.
        /// </summary>
        /// <param name="xDoc">Xml Document to load values into.</param>
        /// <param name="xmlContent">XML content to be placed in the document.</param>
        public static void LoadXMLConfiguration(XmlDocument xDoc, string xmlContent)
        {
            StringReader stringReader = new StringReader(xmlContent);
            XmlTextReader xmlReader = new XmlTextReader(stringReader);
            // With DTDs prohibited, configuration text containing a DOCTYPE makes the reader throw
            // instead of loading.
            xmlReader.ProhibitDtd = true;
            xmlReader.MoveToContent();
            xDoc.Load(xmlReader);
        }

        public static string GetValidFileName(string rawFileName)
        {
            string specialChars;
            // The dot is in the set, so "Sales.Q1" becomes "Sales-Q1"; append any file extension
            // after this call.
            specialChars = @"\/:*?""<>|#%&.{}~";
            Array.ForEach(specialChars.ToCharArray(), delegate(char specialChar)
            {
                rawFileName = rawFileName.Replace(specialChar, '-');
            });
            return rawFileName;
        }
    }

    public partial class ExtensionUserControl : UserControl
    {
        public string FolderLocation
        {
            // Trimmed only on read, so " \\srv\share " comes back without the surrounding spaces,
            // while the setter stores the value as given.
            get { return txtWindowsFolder.Text.Trim(); }
            set { txtWindowsFolder.Text = value; }
        }

        public string SelectedRenderFormat
        {
            get { return dropDownRenderFormat.SelectedItem.Text; }
            // The value must match an item's text exactly; otherwise FindByText returns null and
            // the assignment throws.
            set { dropDownRenderFormat.Items.FindByText(value).Selected = true; }
        }

        public string RenderFormatExtension
        {
            get { return dropDownRenderFormat.SelectedItem.Value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnClick_Click(object sender, EventArgs e)
        {
            // The folder text is HTML-encoded before it goes into the label, so markup typed into
            // the box is shown as text.
            lblMessage.Text = string.Format("Folder Path is {0}", HttpUtility.HtmlEncode(txtWindowsFolder.Text));
        }    
    }
}
