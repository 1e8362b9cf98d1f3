/*
 * Reads and writes the UpdateSettings element, which may hold OnLaunch, AutomaticBackgroundTask
 * and ForceUpdateFromAnyVersion children in any order. ReadXml clears previous children, builds a
 * child object for each recognised node, lets it read itself, and combines their results into
 * elementIsValid. WriteToXml rebuilds the element from whichever children are set.
 */
using System;
using System.Xml;

namespace RepackageMsix.IAppInstaller
    {
    public class UpdateSettings
        {
        public OnLaunch OnLaunchElement { get; set; }
        public S4_AutomaticBackgroundTask s4_AutomaticBackgroundTaskElement {  get; set; }
        public S4_ForceUpdateFromAnyVersion s4_ForceUpdateFromAnyVersionElement {  get; set; }

        public bool elementIsValid { get; internal set; } = true;

        public UpdateSettings() 
            { 
            Clear();
            }

        public void Clear()
            {
            OnLaunchElement = null;
            s4_AutomaticBackgroundTaskElement = null;
            s4_ForceUpdateFromAnyVersionElement = null;
            elementIsValid = true;
            }

        /*

        <xs:element name="UpdateSettings">
            <xs:complexType>
                <xs:all minOccurs="0">
                    <xs:element name="OnLaunch" type="OnLaunch"/>
                    <xs:element name="AutomaticBackgroundTask" type="AutomaticBackgroundTask" ns4:minVersion="0.24.0"/>
                    <xs:element name="ForceUpdateFromAnyVersion" type="ForceUpdateFromAnyVersion" ns4:minVersion="0.24.0"/>
                </xs:all>
		    </xs:complexType>
	    </xs:element>
        */

        public bool ReadXml(XmlNode xmlNode) 
            {
            // Every child node counts toward the result. An unrecognised name, which includes
            // non-element nodes such as comments, marks the whole element invalid, and so does a
            // child whose own ReadXml returns false or one that throws. Reading still goes on
            // through the remaining children.
            bool valid = true;

            Clear();

            foreach (XmlNode node in xmlNode.ChildNodes)
                {
                bool localValid = true;

                try
                    {
                    // OnLaunch is matched only without a prefix, the other two with or without s4.
                    switch (node.Name.ToLower())
                        {
                        case "onlaunch":
                            // A repeated child replaces the object built from its earlier
                            // occurrence, but an earlier failure still stays in valid.
                            OnLaunchElement = new OnLaunch();
                            localValid &= OnLaunchElement.ReadXml(node);
                            break;

                        case "automaticbackgroundtask":
                        case "s4:automaticbackgroundtask":
                            s4_AutomaticBackgroundTaskElement = new S4_AutomaticBackgroundTask();
                            localValid &= s4_AutomaticBackgroundTaskElement.ReadXml(node);
                            break;

                        case "forceupdatefromanyversion":
                        case "s4:forceupdatefromanyversion":
                            s4_ForceUpdateFromAnyVersionElement = new S4_ForceUpdateFromAnyVersion();
                            localValid &= s4_ForceUpdateFromAnyVersionElement.ReadXml(node);
                            break;

                        default:
                            localValid = false;
                            break;
                        }
                    }
                catch
                    {
                    localValid = false;
                    }
                valid &= localValid;
                }
            // ValidateNode always returns true, so elementIsValid equals the combined read result.
            elementIsValid = valid && ValidateNode();
            return elementIsValid;
            }

        /// <summary>
        /// Children are written in the fixed order OnLaunch, AutomaticBackgroundTask,
        /// ForceUpdateFromAnyVersion, whatever order they were read in. A child whose WriteToXml
        /// returns null is left out, and the UpdateSettings element itself is created without a
        /// namespace.
        /// </summary>
        public XmlNode WriteToXml(XmlDocument xDoc)
            {
            XmlNode xn_UpdateSettings = xDoc.CreateElement("UpdateSettings");

            if (OnLaunchElement != null)
                {
                XmlNode onLaunchNode = OnLaunchElement.WriteToXml(xDoc);

                if (onLaunchNode != null)
                    {
                    xn_UpdateSettings.AppendChild(onLaunchNode);
                    }
                }

            if (s4_AutomaticBackgroundTaskElement != null)
                {
                XmlNode autBackgroundTaskNode = s4_AutomaticBackgroundTaskElement.WriteToXml(xDoc);

                if (autBackgroundTaskNode != null)
                    {
                    xn_UpdateSettings.AppendChild(autBackgroundTaskNode);
                    }
                }

            if (s4_ForceUpdateFromAnyVersionElement != null)
                {
                XmlNode forceUpdateFromAnyVersionNode = s4_ForceUpdateFromAnyVersionElement.WriteToXml(xDoc);

                if (forceUpdateFromAnyVersionNode != null)
                    {
                    xn_UpdateSettings.AppendChild(forceUpdateFromAnyVersionNode);
                    }
                }
            return xn_UpdateSettings;
            }

        /// <summary>
        /// Adds no rules beyond those applied while reading and always passes.
        /// </summary>
        public bool ValidateNode()
            {
            return true;
            }
        }
    }
