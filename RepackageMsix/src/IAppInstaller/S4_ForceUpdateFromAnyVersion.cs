/*
 * Holds the text of an s4 ForceUpdateFromAnyVersion App Installer element, accepting only "true"
 * or "false" in any letter case. ReadXml clears first, so a failed read leaves Value null and
 * elementIsValid false; WriteToXml turns Value back into an element.
 */
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class S4_ForceUpdateFromAnyVersion
    {
        public string Value { get; set; }

        public bool elementIsValid { get; internal set; }

        public S4_ForceUpdateFromAnyVersion()
        {
            Clear();
        }

        public void Clear()
        {
            Value = null;
            // Starts true, so an element never read counts as valid even though ValidateNode
            // rejects its null Value.
            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            var xmlNodeIsValid = true;
            Clear();

            if (xmlNode == null)
            {
                xmlNodeIsValid = false;
            }
            else if (xmlNode.InnerText.ToLower() != "true" && xmlNode.InnerText.ToLower() != "false")
            {
                xmlNodeIsValid = false;
            }
            else { Value = xmlNode.InnerText; }

            elementIsValid = xmlNodeIsValid && ValidateNode();
            return elementIsValid;
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            var xmlElement = xDoc.CreateElement("s4", "ForceUpdateFromAnyVersion", @"http://schemas.microsoft.com/appx/appinstaller/2021");
            // Value keeps the casing it was read with, so "TRUE" is written back as "TRUE".
            xmlElement.InnerText = Value;
            return xmlElement;
        }

        public bool ValidateNode()
        {
            if (Value == null) { return false; }
            if (Value.ToLower() != "true" && Value.ToLower() != "false") { return false; }
            return true;
        }
    }
}
