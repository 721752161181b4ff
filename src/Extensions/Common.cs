/*
 * Provides two static helpers. One helper loads configuration text into
 * a caller-supplied XmlDocument with DTD processing turned off; the other replaces a fixed set of
 * characters with hyphens so a name can serve as a file name.
 */
using System;
using System.IO;
using System.Xml;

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
}
