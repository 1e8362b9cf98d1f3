/*
 * Reads, validates and writes the s4 UpdateUris element of an App Installer file, which wraps one
 * UpdateUri child. It also provides a static set of checks for version strings, package names,
 * publishers, processor architectures and URIs. ReadXml clears previous state, keeps the UpdateUri
 * child it finds and stores the combined read and validation result in elementIsValid. WriteToXml
 * rebuilds the element under the s4 prefix, and the static checks hold no state.
 */
using System;
using System.Windows.Controls;
using System.Xml;

namespace RepackageMsix.IAppInstaller
    {
    public class S4_UpdateUris
        {
        S4_UpdateUri S4_UpdateUriElement { get; set; }

        public bool elementIsValid { get; internal set; } = true;

        public S4_UpdateUris()
            {
            Clear();
            }

        public void Clear()
            {
            S4_UpdateUriElement = null;
            elementIsValid = true;
            }

        /// <summary>
        /// Only element children named UpdateUri, with or without the s4 prefix and in any case,
        /// are read. Each one found replaces the previous, so with several only the last one's read
        /// result counts, and with none the result is false.
        /// </summary>
        public bool ReadXml(XmlNode xmlNode)
            {
            bool valid = false;
            Clear();

            foreach (XmlNode node in xmlNode.ChildNodes)
                {
                if (node.NodeType == XmlNodeType.Element)
                    {
                    string nodeName = node.Name.ToLower();
                    if (nodeName == "updateuri" ||
                        nodeName == "s4:updateuri")
                        {
                        S4_UpdateUriElement = new S4_UpdateUri();
                        valid = S4_UpdateUriElement.ReadXml(node);
                        }
                    else
                        {
                        continue;
                        }
                    }
                }
            // Both the child's own read and ValidateNode must succeed; the outcome is kept in
            // elementIsValid as well as returned.
            elementIsValid = (valid && ValidateNode());
            return elementIsValid;
            }


        /// <summary>
        /// The wrapper is always returned, left empty when no UpdateUri was read, and is created
        /// with the s4 prefix in the appinstaller schema namespace given here.
        /// </summary>
        public XmlNode WriteToXml(XmlDocument xDoc)
            {
            XmlNode xn_UpdateUris = xDoc.CreateElement("s4", "UpdateUris", @"http://schemas.microsoft.com/appx/appinstaller/2021");
            if (S4_UpdateUriElement != null)
                {
                XmlNode UpdateUriElement = S4_UpdateUriElement.WriteToXml(xDoc);
                xn_UpdateUris.AppendChild(UpdateUriElement);
                }
            return xn_UpdateUris;
            }

        /// <summary>
        /// Invalid when no UpdateUri is held; otherwise it defers to the child's own ValidateNode.
        /// </summary>
        public bool ValidateNode()
            {
            bool valid = true;
            if (S4_UpdateUriElement != null)
                {
                valid &= S4_UpdateUriElement.ValidateNode();
                }
            else
                {
                valid = false;
                }
            return valid;
            }
        }

    /// <summary>
    /// Stateless checks for App Installer attribute values, each returning true when the value
    /// passes.
    /// </summary>
    public static class StaticClass
        {

        //General
        public static bool ValidateVersion(string Version)
            {
            bool valid = true;
            if (Version != null)
                {
                string[] strings = Version.Split('.');
                if (strings.Length != 4)
                    valid = false;
                else
                    {
                    foreach (var testString in strings)
                        {
                        int dummy = 0;
                        if (!int.TryParse(testString, out dummy))
                            {
                            valid = false;
                            break;
                            }
                        }
                    }
                }
            else
                valid = false;

            return valid;
            }

        /// <summary>
        /// The package name, publisher and URI checks only require a non-null, non-empty string and
        /// do not inspect its content.
        /// </summary>
        public static bool ValidatePackageName(string PackageName)
            {
            bool valid = true;

            if ((PackageName == null) || (PackageName.Length == 0))
                {
                valid = false;
                }
            return valid;
            }

        public static bool ValidatePublisher(string Publisher)
            {
            bool valid = true;

            if ((Publisher == null) || (Publisher.Length == 0))
                {
                valid = false;
                }
            return valid;
            }

        public static bool ValidateProcessorArchitecture(string ProcessorArchitecture)
            {
            bool valid = true;

            if ((ProcessorArchitecture == null) || (ProcessorArchitecture.Length == 0))
                {
                valid = false;
                }
            else
                {
                // Compared after lower-casing, so "X64" or "ARM64" pass; only x86, x64, arm and
                // arm64 are accepted.
                string lcProcessorArchitecture = ProcessorArchitecture.ToLower();
                if ((lcProcessorArchitecture != "x86") &&
                    (lcProcessorArchitecture != "x64") &&
                    (lcProcessorArchitecture != "arm") &&
                    (lcProcessorArchitecture != "arm64"))
                    {
                    valid = false;
                    }
                }
            return valid;
            }

        public static bool ValidateUri(string Uri)
            {
            bool valid = true;

            if ((Uri == null) || (Uri.Length == 0))
                {
                valid = false;
                }

            return valid;
            }
        }
    }
