/*
 * Models one Rotation manifest element, whose required Preference attribute must pass the
 * rotation-preference check, plus any XML comments. The Preference setter ignores rejected values.
 * The parser compares the raw attribute text with the stored value to detect a rejection, then
 * logs it and sets IsBadEntry instead of throwing. CreateNode writes the element back in the uap
 * namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap
{
    public class Rotation
    {
        // Public Vars
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<String>();                     // '#Comment'                   - Optional.

        //	Preference                       - Required
        private string _Preference = null;


        #region        == Get/Set Validation Methods ==
        //	Preference            - Invalid Values Are Ignored.
        public string Preference
        {
            get { return _Preference; }
            // Null always clears Preference; a non-null value that fails validation is dropped and
            // the previous value stays.
            set { if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_RotationPreference_String(value) ) { _Preference = value; } }
        }
        #endregion



        #region == Constructors ==
        /// <summary>
        /// A null node gives an empty Rotation with Preference null, which DeepClone fills
        /// afterwards.
        /// </summary>
        public Rotation(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion


        #region == Methods ==
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Preference = null;
        }

        /// <summary>
        /// Preference is copied through its setter and so is validated again; comments and
        /// IsBadEntry are not copied.
        /// </summary>
        public Rotation DeepClone()
        {
            Rotation clone = new Rotation(null);

            if (_Preference != null) {
                clone.Preference = (String)_Preference.Clone();
            }


            return clone;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under the prefix uap if it is not yet known, then looks
            // it up again.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Rotation", ns.Value);


            if (Preference != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Preference");
                newAttribute.Value = Preference;
                node.Attributes.Append(newAttribute);
            }






            if (XmlCommentList != null)
            {
                foreach (String i in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(i);
                    node.AppendChild(commentNode);
                }
            }
            return node;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    // Trim_NS is applied before matching. Any attribute other than Preference
                    // reaches the default branch and is ignored without logging or flagging.
                    string AttributeName = item.Name.Trim_NS();
                    switch (AttributeName)
                    {
                        case "Preference":
                            Preference = item.Value;
                            // Example: Preference="bogus" is rejected by the setter, so Preference
                            // stays null, "bogus".Equals(null) is false, and the entry is flagged
                            // and logged.
                            if (!item.Value.Equals(Preference))			// Invalid 'Preference'
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }



            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NodeName = subNode.Name.Trim_NS();
                    switch (NodeName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        // Anything but a comment, such as an element or stray text, is logged as a
                        // bad value and marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // A missing Preference, or one rejected above, leaves Preference null, so a bad value
            // is reported here a second time.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }







        // Verify All Child Elements and Required Attributes Exist
        private bool VerifyRequirements()
        {
            if (Preference == null) {
                return false;
            }
            return true;
        }
        #endregion
    }
}
