/*
 * Represents an empty AutomaticBackgroundTask element. Reading ignores the node's content and
 * always succeeds. Writing produces a bare s4-prefixed element in the same namespace that the s4
 * attributes use elsewhere.
 */
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class S4_AutomaticBackgroundTask
    {
        public bool elementIsValid { get; internal set; } = true;

        public S4_AutomaticBackgroundTask()
        {
            Clear();
        }

        public void Clear()
        {
            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            elementIsValid = ValidateNode();
            return (elementIsValid);
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            return xDoc.CreateElement("s4", "AutomaticBackgroundTask", @"http://schemas.microsoft.com/appx/appinstaller/2021");
        }

        private bool ValidateNode()
        {
            return true;
        }
    }
}
