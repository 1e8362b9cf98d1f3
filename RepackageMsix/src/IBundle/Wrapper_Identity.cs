/*
 * Chooses one of six versioned Identity classes from a schema index from 0 to 5 and passes reading
 * and writing on to it. The constructor builds only the instance for that index and copies its
 * IsBadEntry flag. An index outside 0 to 5 marks the entry bad and builds nothing. CreateNode uses
 * the stored index to find the namespace for that version, adds it under a fixed prefix from b0 to
 * b5 if it is missing, and passes it to the instance.
 */
using System;
using System.Xml;

namespace RepackageMsix.IBundle
{
    public class Wrapper_Identity
    {
        /// <summary>
        /// Checked by IBundle.ReadFromManifest after construction to decide whether the read
        /// failed.
        /// </summary>
        public Boolean IsBadEntry = false;

        /// <summary>
        /// Same mapping as IBundle's default index: 0 is 2013, 1 is 2014, 2 is 2016, 3 is 2017, 4
        /// is 2018 and 5 is 2019.
        /// </summary>
        public Int32 NodeSchemaVersion = 0;

        /// <summary>
        /// After a successful construction, exactly one of these six is non-null: the one that
        /// matches NodeSchemaVersion.
        /// </summary>
        public Bundle2013.Identity Identity2013 { get; set; } = null;

        public Bundle2014.Identity Identity2014 { get; set; } = null;

        public Bundle2016.Identity Identity2016 { get; set; } = null;

        public Bundle2017.Identity Identity2017 { get; set; } = null;

        public Bundle2018.Identity Identity2018 { get; set; } = null;

        public Bundle2019.Identity Identity2019 { get; set; } = null;

        public Wrapper_Identity(Int32 nodeSchemaVersion, XmlNode node)
        {
            NodeSchemaVersion = nodeSchemaVersion;
            // For example, a node named "b3:Identity" arrives with index 3 and is parsed as
            // Bundle2017.Identity.
            switch (nodeSchemaVersion)
            {
                case (0):
                    Identity2013 = new Bundle2013.Identity(node);
                    if (Identity2013.IsBadEntry)
                    {
                        IsBadEntry = true;
                        return;
                    }
                    break;

                case (1):
                    Identity2014 = new Bundle2014.Identity(node);
                    if (Identity2014.IsBadEntry)
                    {
                        IsBadEntry = true;
                        return;
                    }
                    break;

                case (2):
                    Identity2016 = new Bundle2016.Identity(node);
                    if (Identity2016.IsBadEntry)
                    {
                        IsBadEntry = true;
                        return;
                    }
                    break;

                case (3):
                    Identity2017 = new Bundle2017.Identity(node);
                    if (Identity2017.IsBadEntry)
                    {
                        IsBadEntry = true;
                        return;
                    }
                    break;

                case (4):
                    Identity2018 = new Bundle2018.Identity(node);
                    if (Identity2018.IsBadEntry)
                    {
                        IsBadEntry = true;
                        return;
                    }
                    break;

                case (5):
                    Identity2019 = new Bundle2019.Identity(node);
                    if (Identity2019.IsBadEntry)
                    {
                        IsBadEntry = true;
                        return;
                    }
                    break;

                // Nothing is built, so CreateNode also returns null for this index.
                default:
                    IsBadEntry = true;
                    break;
            }
        }

        /// <summary>
        /// May add an entry to the shared NameSpaces object, and that entry stays for later writes.
        /// IBundle has already written its root declarations by the time this runs.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            switch (NodeSchemaVersion)
            {
                case (0):
                    // The entry is looked up again after adding, so the NameSpace passed on is the
                    // one stored in the list.
                    NameSpace ns2013 = NameSpaceDefinitions.FindByUrl(Bundle2013.DeclareNameSpace.uri);
                    if (ns2013 == null)
                    {
                        NameSpaceDefinitions.AddToList("b0", Bundle2013.DeclareNameSpace.uri);
                        ns2013 = NameSpaceDefinitions.FindByUrl(Bundle2013.DeclareNameSpace.uri);
                    }
                    return Identity2013.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", ns2013);
                
                case (1):
                    NameSpace ns2014 = NameSpaceDefinitions.FindByUrl(Bundle2014.DeclareNameSpace.uri);
                    if (ns2014 == null)
                    {
                        NameSpaceDefinitions.AddToList("b1", Bundle2014.DeclareNameSpace.uri);
                        ns2014 = NameSpaceDefinitions.FindByUrl(Bundle2014.DeclareNameSpace.uri);
                    }
                    return Identity2014.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", ns2014);
                
                case (2):
                    NameSpace ns2016 = NameSpaceDefinitions.FindByUrl(Bundle2016.DeclareNameSpace.uri);
                    if (ns2016 == null)
                    {
                        NameSpaceDefinitions.AddToList("b2", Bundle2016.DeclareNameSpace.uri);
                        ns2016 = NameSpaceDefinitions.FindByUrl(Bundle2016.DeclareNameSpace.uri);
                    }
                    return Identity2016.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", ns2016);
                
                case (3):
                    NameSpace ns2017 = NameSpaceDefinitions.FindByUrl(Bundle2017.DeclareNameSpace.uri);
                    if (ns2017 == null)
                    {
                        NameSpaceDefinitions.AddToList("b3", Bundle2017.DeclareNameSpace.uri);
                        ns2017 = NameSpaceDefinitions.FindByUrl(Bundle2017.DeclareNameSpace.uri);
                    }
                    return Identity2017.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", ns2017);
                
                case (4):
                    NameSpace ns2018 = NameSpaceDefinitions.FindByUrl(Bundle2018.DeclareNameSpace.uri);
                    if (ns2018 == null)
                    {
                        NameSpaceDefinitions.AddToList("b4", Bundle2018.DeclareNameSpace.uri);
                        ns2018 = NameSpaceDefinitions.FindByUrl(Bundle2018.DeclareNameSpace.uri);
                    }
                    return Identity2018.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", ns2018);
                
                case (5):
                    NameSpace ns2019 = NameSpaceDefinitions.FindByUrl(Bundle2019.DeclareNameSpace.uri);
                    if (ns2019 == null)
                    {
                        NameSpaceDefinitions.AddToList("b5", Bundle2019.DeclareNameSpace.uri);
                        ns2019 = NameSpaceDefinitions.FindByUrl(Bundle2019.DeclareNameSpace.uri);
                    }
                    return Identity2019.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", ns2019);
                
                // Indexes outside 0 to 5 write no Identity element.
                default:
                    return null;
            }
        }
    }
}
