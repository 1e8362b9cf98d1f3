/*
 * Parses one uap10 file type element from a manifest into six validated strings. The file type
 * value comes from the element's Value attribute or, failing that, from its inner text. Each
 * property setter accepts null but silently ignores a non-null value its validator rejects, so the
 * reader spots a rejection by comparing the stored value with the raw text. A rejected value, an
 * unknown attribute, an exception while reading the inner text or a missing file type value each
 * set IsBadEntry and write an event log entry.
 */
namespace RepackageMsix.IPackage.Uap10
{
    public class FileType
    {
        /// <summary>
        /// Set by the reader on any rejected or unknown input; Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;
        private string _FileTypeValue; // string [Attr or InnerText]
        private string _ContentType;
        private string _Uap4_ShellNewFileName;
        private string _Uap4_ShellNewDisplayName;
        private string _Uap10_PerceivedType;
        private string _Uap10_ShellNewCommandParameters;

        /// <summary>
        /// Stored only when null or accepted by the file-type validator; a rejected value leaves
        /// the earlier value in place.
        /// </summary>
        public string FileTypeValue
        {
            get => _FileTypeValue;
            set
            {
                if (value is null) { _FileTypeValue = null; }
                else if (GeneralTypes.Statics.Validate_FileType_2019_String(value))
                {
                    _FileTypeValue = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as FileTypeValue: null clears the field, and a rejected value is dropped
        /// without error.
        /// </summary>
        public string ContentType
        {
            get => _ContentType;
            set
            {
                if (value is null) { _ContentType = null; }
                else if (GeneralTypes.Statics.Validate_ContentType_String(value))
                {
                    _ContentType = value;
                }
            }
        }

        public string Uap4_ShellNewFileName
        {
            get => _Uap4_ShellNewFileName;
            set
            {
                if (value is null) { _Uap4_ShellNewFileName = null; }
                else if (GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Uap4_ShellNewFileName = value;
                }
            }
        }

        public string Uap4_ShellNewDisplayName
        {
            get => _Uap4_ShellNewDisplayName;
            set
            {
                if (value is null) { _Uap4_ShellNewDisplayName = null; }
                else if (GeneralTypes.Statics.Validate_Description_String(value))
                {
                    _Uap4_ShellNewDisplayName = value;
                }
            }
        }

        public string Uap10_PerceivedType
        {
            get => _Uap10_PerceivedType;
            set
            {
                if (value is null) { _Uap10_PerceivedType = null; }
                else if (GeneralTypes.Statics.Validate_EntryPoint_String(value))
                {
                    _Uap10_PerceivedType = value;
                }
            }
        }

        public string Uap10_ShellNewCommandParameters
        {
            get => _Uap10_ShellNewCommandParameters;
            set
            {
                if (value is null) { _Uap10_ShellNewCommandParameters = null; }
                else if (GeneralTypes.Statics.Validate_Parameters_String(value))
                {
                    _Uap10_ShellNewCommandParameters = value;
                }
            }
        }

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new();

        /// <summary>
        /// Passing null gives an empty entry, which DeepClone relies on; a non-null node is parsed
        /// at once.
        /// </summary>
        public FileType(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Assigns null through each setter, which its null branch always accepts, so every field
        /// ends up null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            FileTypeValue = null;
            ContentType = null;
            Uap4_ShellNewFileName = null;
            Uap4_ShellNewDisplayName = null;
            Uap10_PerceivedType = null;
            Uap10_ShellNewCommandParameters = null;
        }

        /// <summary>
        /// Copies only the six strings, through the validating setters; the copy keeps IsBadEntry
        /// false and an empty XmlCommentList.
        /// </summary>
        public FileType DeepClone()
        {
            var T = new FileType(null);

            if (_FileTypeValue != null) { T.FileTypeValue = (string)_FileTypeValue.Clone(); }
            if (_ContentType != null) { T.ContentType = (string)_ContentType.Clone(); }
            if (_Uap4_ShellNewFileName != null) { T.Uap4_ShellNewFileName = (string)_Uap4_ShellNewFileName.Clone(); }
            if (_Uap4_ShellNewDisplayName != null) { T.Uap4_ShellNewDisplayName = (string)_Uap4_ShellNewDisplayName.Clone(); }
            if (_Uap10_PerceivedType != null) { T.Uap10_PerceivedType = (string)_Uap10_PerceivedType.Clone(); }
            if (_Uap10_ShellNewCommandParameters != null) { T.Uap10_ShellNewCommandParameters = (string)_Uap10_ShellNewCommandParameters.Clone(); }

            return T;
        }

        /// <summary>
        /// Attributes are switched on the result of Trim_NS applied to the qualified name; each
        /// known one is assigned and then checked, and anything else is flagged as unknown.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attr in node.Attributes)
            {
                switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                {
                    case "Value":
                        // After Clear the field is null, so if the setter rejects the text the
                        // property stays null and the Equals check below fails. Example: a value
                        // the validator refuses leaves FileTypeValue null, attr.Value.Equals(null)
                        // is false, and IsBadEntry becomes true.
                        FileTypeValue = attr.Value;
                        if (!attr.Value.Equals(FileTypeValue))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                        break;
                    case "ContentType":
                        ContentType = attr.Value;
                        if (!attr.Value.Equals(ContentType))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                        break;
                    case "ShellNewFileName":
                        Uap4_ShellNewFileName = attr.Value;
                        if (!attr.Value.Equals(Uap4_ShellNewFileName))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                        break;
                    case "ShellNewDisplayName":
                        Uap4_ShellNewDisplayName = attr.Value;
                        if (!attr.Value.Equals(Uap4_ShellNewDisplayName))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                        break;
                    case "PerceivedType":
                        Uap10_PerceivedType = attr.Value;
                        if (!attr.Value.Equals(Uap10_PerceivedType))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                        break;
                    case "ShellNewCommandParameters":
                        Uap10_ShellNewCommandParameters = attr.Value;
                        if (!attr.Value.Equals(Uap10_ShellNewCommandParameters))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                        break;
                    // An unknown attribute flags the entry but does not stop the loop.
                    default:
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                        break;
                }
            }
            // Falls back to inner text only when no Value attribute was accepted, so a rejected
            // attribute leads to a second attempt with the element text.
            if (FileTypeValue is null)
            {
                // Any exception here is logged and flags the entry instead of leaving the
                // constructor.
                try
                {
                    var inner = node.InnerText;

                    FileTypeValue = inner;
                    if (!inner.Equals(FileTypeValue))
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node.Name, node.InnerText);
                    }
                }
                catch (System.Exception err)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }

            // Runs last so it sees both the attribute and the inner-text results; it fails only
            // when neither route stored a file type value.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// FileTypeValue is the only required field; the other five may stay null.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (FileTypeValue is null)
                return (false);
            return (true);
        }
    }
}
