/*
 * Collects property-handler metadata for one file type from a captured virtual registry. The
 * constructor takes the file type from the key's name and the handler CLSID from its default
 * value. It then runs the same search in three places in turn: per-user classes, machine classes
 * and machine SystemFileAssociations. Each pass finds the ProgId for the file type, adds that
 * ProgId's named values as name/value items, and resolves the CLSID's server file and threading
 * model. Later passes overwrite progId, entrypointfile and ThreadingModel from earlier ones, while
 * metadata items from every pass accumulate in one list.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// One registry value found under a ProgId key, with its data already turned into a string.
    /// </summary>
    public class AnalyzedPropertyMetaDataItem
    {
        public string itemName { get; set; }
        public string itemValue { get; set; }

        public AnalyzedPropertyMetaDataItem(string name, string value)
        {
            itemName = name;
            itemValue = value;
        }
    }

    /// <summary>
    /// Built once per file type key that names a property handler. FileType and ComGuid come from
    /// that key, and the other fields are filled by the registry search in the constructor.
    /// </summary>
    public class Analyzed_PropertyMetadataHandler_EntryPoint
    {
        public string FileType { get; set; }
        public string ComGuid { get; set; }
        public string progId { get; set; }
        public string entrypointfile { get; set; }
        public string ThreadingModel { get; set; }
        /// <summary>
        /// Starts empty and only grows, so a value name found by more than one pass appears once
        /// for each pass that finds it.
        /// </summary>
        public List<AnalyzedPropertyMetaDataItem> AnalyzedPropertyMetaDataItemList { get; set; } = new List<AnalyzedPropertyMetaDataItem>();
        /// <summary>
        /// Starts false and is not changed by this constructor.
        /// </summary>
        public bool HasMatchingManifestEntry { get; set; } = false;
        public string DisplayName { get; set; } = "PropertyHandlers";

        /// <summary>
        /// A null _VRegistry skips all three passes and leaves only FileType and ComGuid set; a
        /// null kPhFt throws on the first line.
        /// </summary>
        public Analyzed_PropertyMetadataHandler_EntryPoint(VRegClass _VRegistry, VRegKey kPhFt)
        {
            // kPhFT.KeyName contains the name of the FileType we are interested in.

            FileType = kPhFt.KeyName;
            // Used later as a subkey name under CLSID in every pass and, in the third pass, as a
            // value name under ShellEx.
            ComGuid = kPhFt.DefaultValueString;

            // First pass: the per-user classes of the captured user.
            VRegKey UKeyClasses = null;
            if (_VRegistry != null)
            {
                UKeyClasses = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes");
            }
            if (UKeyClasses != null)
            {
                VRegKey UFT = UKeyClasses.FindSubkey(this.FileType);
                if (UFT != null)
                {
                    String s1 = UFT.DefaultValueString;
                    // A non-empty default value is taken as the ProgId. An empty or missing one
                    // falls back to the OpenWithProgIds list below.
                    if ((s1 != null) && ((s1.Length > 0) || s1 == "0"))
                    {
                        // The ProgId key is looked up under the same classes root as the file
                        // type, not under the file type key itself.
                        VRegKey UFT2 = UKeyClasses.FindSubkey(s1);
                        if (UFT2 != null)
                        {
                            this.progId = s1;
                            // For example, file type .xyz with default XyzFile, where the XyzFile
                            // key holds an unnamed value plus FullDetails, yields progId XyzFile
                            // and one item named FullDetails. The unnamed default value is skipped
                            // by the length check.
                            foreach (var i in UFT2.SubItems)
                            {
                                if (i.Name.Length > 0)
                                {
                                    var t = new AnalyzedPropertyMetaDataItem(i.Name, Statics.StaticClass.Reg_DataArrayToString(i.Data));
                                    AnalyzedPropertyMetaDataItemList.Add(t);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each value name under OpenWithProgIds is treated as a ProgId. Every one
                        // with an existing key adds its values, and progId ends as the last one
                        // found.
                        VRegKey UFT3 = UFT.FindSubkey("OpenWithProgIds");
                        if (UFT3 != null)
                        {
                            foreach (var i in UFT3.SubItems)
                            {
                                // A value name with no matching key under the classes root is
                                // skipped without changing progId.
                                VRegKey UFT4 = UKeyClasses.FindSubkey(i.Name);
                                if (UFT4 != null)
                                {
                                    this.progId = i.Name;
                                    foreach (var j in UFT4.SubItems)
                                    {
                                        if (j.Name.Length > 0)
                                        {
                                            var t = new AnalyzedPropertyMetaDataItem(j.Name, Statics.StaticClass.Reg_DataArrayToString(j.Data));
                                            AnalyzedPropertyMetaDataItemList.Add(t);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The CLSID is resolved even when no ProgId was found, because this lookup sits
                // outside the file type branch.
                VRegKey UFT5 = UKeyClasses.FindSubkey("CLSID");
                if (UFT5 != null)
                {
                    VRegKey UFT6 = UFT5.FindSubkey(this.ComGuid);
                    if (UFT6 != null)
                    {
                        // Server kinds are tried in the order InprocServer32, InProcHandler,
                        // LocalServer32, and the first one present supplies entrypointfile from
                        // its default value.
                        VRegKey UFT7 = UFT6.FindSubkey("InprocServer32");
                        if (UFT7 != null)
                        {
                            this.entrypointfile = UFT7.DefaultValueString;
                            // A missing ThreadingModel value defaults to STA, so an InprocServer32
                            // key holding only a path gives ThreadingModel STA.
                            var t = UFT7.FindSubItem("ThreadingModel");
                            if (t != null)
                                this.ThreadingModel = Statics.StaticClass.Reg_DataArrayToString(t.Data);
                            else
                                this.ThreadingModel = "STA";
                        }
                        else
                        {
                            // InProcHandler is consulted only when InprocServer32 is absent, and
                            // its ThreadingModel is read the same way.
                            VRegKey UFT8 = UFT6.FindSubkey("InProcHandler");
                            if (UFT8 != null)
                            {
                                this.entrypointfile = UFT8.DefaultValueString;
                                var t = UFT8.FindSubItem("ThreadingModel");
                                if (t != null)
                                    this.ThreadingModel = Statics.StaticClass.Reg_DataArrayToString(t.Data);
                                else
                                    this.ThreadingModel = "STA";
                            }
                            else
                            {
                                // LocalServer32 sets only entrypointfile; ThreadingModel keeps
                                // whatever an earlier pass set, or stays null.
                                VRegKey UFT9 = UFT6.FindSubkey("LocalServer32");
                                if (UFT9 != null)
                                {
                                    this.entrypointfile = UFT9.DefaultValueString;
                                }
                            }
                        }
                    }
                }
            }

            // Second pass repeats the per-user logic against machine classes, so any progId,
            // server file or threading model it finds replaces the per-user result.
            VRegKey RKeyClasses = null;
            if (_VRegistry != null)
            {
                RKeyClasses = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes");
            }
            if (RKeyClasses != null)
            {
                VRegKey RFT = RKeyClasses.FindSubkey(this.FileType);
                if (RFT != null)
                {
                    String s1 = RFT.DefaultValueString;
                    if ((s1 != null) && ((s1.Length > 0) || s1 == "0"))
                    {
                        VRegKey RFT2 = RKeyClasses.FindSubkey(s1);
                        if (RFT2 != null)
                        {
                            this.progId = s1;
                            foreach (var i in RFT2.SubItems)
                            {
                                if (i.Name.Length > 0)
                                {
                                    var t = new AnalyzedPropertyMetaDataItem(i.Name, Statics.StaticClass.Reg_DataArrayToString(i.Data));
                                    AnalyzedPropertyMetaDataItemList.Add(t);
                                }
                            }
                        }
                    }
                    else
                    {
                        VRegKey RFT3 = RFT.FindSubkey("OpenWithProgIds");
                        if (RFT3 != null)
                        {
                            foreach (var i in RFT3.SubItems)
                            {
                                VRegKey RFT4 = RKeyClasses.FindSubkey(i.Name);
                                if (RFT4 != null)
                                {
                                    // As in the first pass, the last existing ProgId listed under
                                    // OpenWithProgIds wins.
                                    this.progId = i.Name;
                                    foreach (var j in RFT4.SubItems)
                                    {
                                        if (j.Name.Length > 0)
                                        {
                                            var t = new AnalyzedPropertyMetaDataItem(j.Name, Statics.StaticClass.Reg_DataArrayToString(j.Data));
                                            AnalyzedPropertyMetaDataItemList.Add(t);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                VRegKey RFT5 = RKeyClasses.FindSubkey("CLSID");
                if (RFT5 != null)
                {
                    VRegKey RFT6 = RFT5.FindSubkey(this.ComGuid);
                    if (RFT6 != null)
                    {
                        VRegKey RFT7 = RFT6.FindSubkey("InprocServer32");
                        if (RFT7 != null)
                        {
                            this.entrypointfile = RFT7.DefaultValueString;
                            var t = RFT7.FindSubItem("ThreadingModel");
                            if (t != null)
                                this.ThreadingModel = Statics.StaticClass.Reg_DataArrayToString(t.Data);
                            else
                                this.ThreadingModel = "STA";
                        }
                        else
                        {
                            VRegKey RFT8 = RFT6.FindSubkey("InProcHandler");
                            if (RFT8 != null)
                            {
                                this.entrypointfile = RFT8.DefaultValueString;
                                var t = RFT8.FindSubItem("ThreadingModel");
                                if (t != null)
                                    this.ThreadingModel = Statics.StaticClass.Reg_DataArrayToString(t.Data);
                                else
                                    this.ThreadingModel = "STA";
                            }
                            else
                            {
                                VRegKey RFT9 = RFT6.FindSubkey("LocalServer32");
                                if (RFT9 != null)
                                {
                                    this.entrypointfile = RFT9.DefaultValueString;
                                }
                            }
                        }
                    }
                }
            }

            // Third pass, SystemFileAssociations, differs from the earlier passes in two ways. A
            // ProgId from the default value is taken only when its key has a ShellEx subkey
            // holding a value named after ComGuid. A file type key with neither a default value
            // nor OpenWithProgIds gives its own named values as items.
            VRegKey FSAKeyClasses = null;
            if (_VRegistry != null)
            {
                FSAKeyClasses = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\SystemFileAssociations");
            }
            if (FSAKeyClasses != null)
            {
                VRegKey FSAFT = FSAKeyClasses.FindSubkey(this.FileType);
                if (FSAFT != null)
                {
                    String s1 = FSAFT.DefaultValueString;
                    if ((s1 != null) && ((s1.Length > 0) || s1 == "0"))
                    {
                        // The ProgId key is sought under SystemFileAssociations itself, not under
                        // machine classes.
                        VRegKey FSAFT2 = FSAKeyClasses.FindSubkey(s1);
                        if (FSAFT2 != null)
                        {
                            // When ShellEx is missing or lacks the ComGuid value, progId and the
                            // item list stay as the earlier passes left them.
                            VRegKey FSCT = FSAFT2.FindSubkey("ShellEx");
                            if ((FSCT != null)
                                &&
                                (FSCT.FindSubItem(this.ComGuid) != null ))
                            {
                                this.progId = s1;
                                foreach (var i in FSAFT2.SubItems)
                                {
                                    if (i.Name.Length > 0)
                                    {
                                        var t = new AnalyzedPropertyMetaDataItem(i.Name, Statics.StaticClass.Reg_DataArrayToString(i.Data));
                                        AnalyzedPropertyMetaDataItemList.Add(t);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        VRegKey FSAFT3 = FSAFT.FindSubkey("OpenWithProgIds");
                        if (FSAFT3 != null)
                        {
                            foreach (var i in FSAFT3.SubItems)
                            {
                                VRegKey FSAFT4 = FSAKeyClasses.FindSubkey(i.Name);
                                if (FSAFT4 != null)
                                {
                                    this.progId = i.Name;
                                    foreach (var j in FSAFT4.SubItems)
                                    {
                                        if (j.Name.Length > 0)
                                        {
                                            var t = new AnalyzedPropertyMetaDataItem(j.Name, Statics.StaticClass.Reg_DataArrayToString(j.Data));
                                            AnalyzedPropertyMetaDataItemList.Add(t);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the default value is empty and no OpenWithProgIds
                            // key exists. The file type key's own named values become items, and
                            // progId is not changed.
                            foreach( var i in FSAFT.SubItems)
                            {
                                if (i.Name.Length > 0)
                                {
                                    var t = new AnalyzedPropertyMetaDataItem(i.Name, Statics.StaticClass.Reg_DataArrayToString(i.Data));
                                    AnalyzedPropertyMetaDataItemList.Add(t);
                                }
                            }
                        }
                    }
                }

                // The CLSID key is looked up by full machine-classes path rather than under
                // SystemFileAssociations. _VRegistry is not null here because FSAKeyClasses was
                // found through it.
                VRegKey FSAClsid = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID");
                if (FSAClsid != null)
                {
                    VRegKey FSAFT5 = FSAClsid.FindSubkey(this.ComGuid);
                    if (FSAFT5 != null)
                    {
                        // Same server order and STA default as the earlier passes. What this last
                        // pass finds is the final value of entrypointfile and ThreadingModel.
                        VRegKey FSAF7 = FSAFT5.FindSubkey("InprocServer32");
                        if (FSAF7 != null)
                        {
                            this.entrypointfile = FSAF7.DefaultValueString;
                            var t = FSAF7.FindSubItem("ThreadingModel");
                            if (t != null)
                                this.ThreadingModel = Statics.StaticClass.Reg_DataArrayToString(t.Data);
                            else
                                this.ThreadingModel = "STA";
                        }
                        else
                        {
                            VRegKey FSAF8 = FSAFT5.FindSubkey("InProcHandler");
                            if (FSAF8 != null)
                            {
                                this.entrypointfile = FSAF8.DefaultValueString;
                                var t = FSAF8.FindSubItem("ThreadingModel");
                                if (t != null)
                                    this.ThreadingModel = Statics.StaticClass.Reg_DataArrayToString(t.Data);
                                else
                                    this.ThreadingModel = "STA";
                            }
                            else
                            {
                                VRegKey FSAF9 = FSAFT5.FindSubkey("LocalServer32");
                                if (FSAF9 != null)
                                {
                                    this.entrypointfile = FSAF9.DefaultValueString;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
