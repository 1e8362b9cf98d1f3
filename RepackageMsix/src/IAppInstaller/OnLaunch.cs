/*
 * Reads, checks and writes the OnLaunch update settings. ReadXml parses the two flags as booleans
 * straight away and keeps the hour count as text. ValidateNode later requires that count to be an
 * integer from 0 to 255. WriteToXml emits only the non-null properties, each as an s4-prefixed
 * attribute.
 */
using System;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    /// <summary>
    /// The OnLaunch element; its attributes are read plain or s4-prefixed. A null property means the
    /// attribute is left out when writing.
    /// </summary>
    public class OnLaunch
    {
        /// <summary>
        /// Stored as the raw text so it is written back unchanged; its numeric range is enforced
        /// only during validation.
        /// </summary>
        public string s4_HoursBetweenUpdateChecks { get; set; } = null;
        public bool? s4_ShowPrompt { get; set; } = null;
        public bool? s4_UpdateBlocksActivation { get; set; } = null;
        public bool elementIsValid { get; internal set; } = true;

        public OnLaunch()
        {
            Clear();
        }

        public void Clear()
        {
            s4_HoursBetweenUpdateChecks = null;
            s4_ShowPrompt = null;
            s4_UpdateBlocksActivation = null;
            elementIsValid = true;
        }

        /// <summary>
        /// Each attribute is accepted with or without the literal s4 prefix. Any other prefix or
        /// name makes the read false, and so does a flag that does not parse.
        /// </summary>
        public bool ReadXml(XmlNode xmlNode)
        {
            bool rtn = true;
            Clear();
            foreach (XmlAttribute attr in xmlNode.Attributes)
            {
                try
                {
                    switch (attr.Name.ToLower())
                    {
                        case "hoursbetweenupdatechecks":
                        case "s4:hoursbetweenupdatechecks":
                            s4_HoursBetweenUpdateChecks = attr.Value;
                            break;
                        case "showprompt":
                        case "s4:showprompt":
                            // Convert.ToBoolean accepts true or false in any letter case. A value
                            // such as 1 or yes throws, which leaves the flag null and marks the
                            // read false.
                            try { s4_ShowPrompt = Convert.ToBoolean(attr.Value); }
                            catch { rtn = false; }
                            break;
                        case "updateblocksactivation":
                        case "s4:updateblocksactivation":
                            try { s4_UpdateBlocksActivation = Convert.ToBoolean(attr.Value); }
                            catch { rtn = false; }
                            break;
                        default:
                            rtn = false;
                            break;
                    }
                }
                catch
                {
                    rtn = false;
                }
            }
            elementIsValid = (rtn && ValidateNode());
            return (elementIsValid);
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlNode rootNode = xDoc.CreateElement("OnLaunch");

            if (s4_HoursBetweenUpdateChecks != null)
            {
                // Created with the s4 prefix and its namespace URI, so the output attribute is
                // namespace-qualified whichever form was read.
                XmlAttribute attr = xDoc.CreateAttribute("s4", "HoursBetweenUpdateChecks", @"http://schemas.microsoft.com/appx/appinstaller/2021");
                attr.Value = s4_HoursBetweenUpdateChecks;
                rootNode.Attributes.Append(attr);
            }

            if (s4_ShowPrompt != null)
            {
                XmlAttribute attr = xDoc.CreateAttribute("s4", "ShowPrompt", @"http://schemas.microsoft.com/appx/appinstaller/2021");
                // bool.ToString writes "True" or "False", so it is lowercased to the schema form.
                attr.Value = s4_ShowPrompt.ToString().ToLower();
                rootNode.Attributes.Append(attr);
            }

            if (s4_UpdateBlocksActivation != null)
            {
                XmlAttribute attr = xDoc.CreateAttribute("s4", "UpdateBlocksActivation", @"http://schemas.microsoft.com/appx/appinstaller/2021");
                attr.Value = s4_UpdateBlocksActivation.ToString().ToLower();
                rootNode.Attributes.Append(attr);
            }
            return rootNode;
        }

        /// <summary>
        /// Private, so containers see the outcome only through elementIsValid. Only the hour count
        /// needs checking here, because the flags were checked while parsing.
        /// </summary>
        private bool ValidateNode()
        {
            bool valid = true;

            valid = Validate_s4_HoursBetweenUpdateChecks() && valid;

            return valid;
        }

        private bool Validate_s4_HoursBetweenUpdateChecks()
        {
            bool valid = true;
            if (s4_HoursBetweenUpdateChecks != null)
            {
                try
                {
                    // Examples: 24 passes and 300 or -1 fail the range check; abc or 2.5 make
                    // Convert.ToInt32 throw, which also counts as a failure.
                    int val = Convert.ToInt32(s4_HoursBetweenUpdateChecks);
                    if (val < 0 || val > 255) { valid = false; }
                }
                catch { valid = false; }
            }
            return valid;
        }
    }
}
