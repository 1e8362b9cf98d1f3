/*
 * Data shapes that pair a shell extension handler found by analysis with its manifest form, for
 * context menu, preview, property and thumbnail handlers. Each Analyzed class holds the handler's
 * server file, one manifest entry and the registry entry points it came from. Each Manifest class
 * holds the handler CLSID and the name it is bound to, and classifies that name. A dot-leading
 * name, or one that IsSpecialFTA accepts, counts as a file type; anything else, null included,
 * counts as a ProgId.
 */
using RepackageMsix.Interfaces;
using System;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// The registry list starts empty, so callers can add to it without a null check. The manifest
    /// entry has no default and may be null.
    /// </summary>
    public class AnalyzedFtaShellEx_ContextMenu_EntryPoint
    {
        public string entrypointfile { get; set; }
        public ManifestFtaShellEx_ContextMenu_EntryPoint ManifestFta_ShellEx_ContextMenu_EntryPoint { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }

    public class ManifestFtaShellEx_ContextMenu_EntryPoint
    {
        /// <summary>
        /// Both schema flags start false and are independent; nothing here keeps them from both
        /// being true.
        /// </summary>
        public bool IsSchemaDesktop5 { get; set; } = false;
        public bool IsSchemaDesktop9 { get; set; } = false;

        public string Id { get; set; }
        public string Clsid { get; set; }

        public string ftaname { get; set; }    // May be .{extension} or MIMEType or ProgId

        // Set if a .{extension}
        public bool isFTA
        {
            // For example, ".txt" is a file type through the dot test alone, and IsSpecialFTA is
            // never called for it.
            get
            {
                if (isDotNormalFTA) { return true; }
                if (isSpecialFTA) { return true; }
                return false;
            }
        }
        public bool isDotNormalFTA
        {
            get
            {
                // Only the first character is checked, so "." on its own also counts, and null
                // gives false.
                if ((ftaname != null) &&
                     ftaname.StartsWith(".")
                   )
                {
                    return true;
                }
                return false;
            }
        }

        public bool isSpecialFTA
        {
            get
            {
                // The null guard comes first, so StaticClass never receives null.
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        public bool isAllowedSpecialFTA
        {
            get
            {
                // Not used by isFTA or isProgId. It only reports whether StaticClass allows the
                // name, and it is false for null.
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsAllowedSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        // Set if a progid
        public bool isProgId
        {
            get
            {
                // Pure negation of isFTA, so a null ftaname reports as a ProgId.
                return !isFTA;
            }
        }
    }

// PreviewHandler
    public class AnalyzedFtaShellEx_PreviewHandler_EntryPoint
    {
        /// <summary>
        /// Same shape as the context menu pair: the registry list starts empty and the manifest
        /// entry may be null.
        /// </summary>
        public string entrypointfile { get; set; }
        public ManifestFtaShellEx_PreviewHandler_EntryPoint ManifestFta_ShellEx_PreviewHandler_EntryPoint { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }

    public class ManifestFtaShellEx_PreviewHandler_EntryPoint
    {
        public string Clsid { get; set; }
        public string ftaname { get; set; }    // May be .{extension}, MIMEType, protocol or ProgId
        /// <summary>
        /// These flags are nullable, so an unset flag stays distinct from an explicit false.
        /// </summary>
        public bool? ManualSafeSave { get; set; }
        public bool? EnableShareDenyNone { get; set; }
        public bool? EnableShareDenyWrite { get; set; }
        public bool? NoOplock { get; set; }

        // Set if a .{extension}
        public bool isFTA
        {
            // Classification matches the context menu entry: dot-leading or special names are file
            // types.
            get
            {
                if (isDotNormalFTA) { return true; }
                if (isSpecialFTA) { return true; }
                return false;
            }
        }
        public bool isDotNormalFTA
        {
            get
            {
                if ((ftaname != null) &&
                     ftaname.StartsWith(".")
                   )
                {
                    return true;
                }
                return false;
            }
        }

        public bool isSpecialFTA
        {
            get
            {
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        public bool isAllowedSpecialFTA
        {
            get
            {
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsAllowedSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        // Set if a progid
        public bool isProgId
        {
            get
            {
                // A null ftaname gives true here as well.
                return !isFTA;
            }
        }
    }


    public class AnalyzedFtaShellEx_PropertyHandler_EntryPoint
    {
        /// <summary>
        /// Same holder shape as the preview pair, with a registry list that starts empty.
        /// </summary>
        public string entrypointfile { get; set; }
        public ManifestFtaShellEx_PropertyHandler_EntryPoint ManifestFta_ShellEx_PropertyHandler_EntryPoint { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }

    public class ManifestFtaShellEx_PropertyHandler_EntryPoint
    {
        public string Clsid { get; set; }
        public string ftaname { get; set; }    // May be .{extension}, MIMEType, protocol or ProgId
        /// <summary>
        /// Nullable like the preview flags; unset stays distinct from false.
        /// </summary>
        public bool? EnableShareDenyNone { get; set; }
        public bool? EnableShareDenyWrite { get; set; }
        public bool? ManualSafeSave { get; set; }
        public bool? NoOplock { get; set; }

        // Set if a .{extension}
        public bool isFTA
        {
            get
            {
                // The dot test runs first, so special-name lookup happens only for names without a
                // leading dot.
                if (isDotNormalFTA) { return true; }
                if (isSpecialFTA) { return true; }
                return false;
            }
        }
        public bool isDotNormalFTA
        {
            get
            {
                if ((ftaname != null) &&
                     ftaname.StartsWith(".")
                   )
                {
                    return true;
                }
                return false;
            }
        }

        public bool isSpecialFTA
        {
            get
            {
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        public bool isAllowedSpecialFTA
        {
            get
            {
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsAllowedSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        // Set if a progid
        public bool isProgId
        {
            get
            {
                // True for null and for any name that is neither dot-leading nor special.
                return !isFTA;
            }
        }
    }


// ThumbnailHandler
    public class AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint
    {
        /// <summary>
        /// Same holder shape for thumbnail handlers; the registry list starts empty.
        /// </summary>
        public string entrypointfile { get; set; }
        public ManifestFtaShellEx_ThumbnailHandler_EntryPoint ManifestFta_ShellEx_ThumbnailHandler_EntryPoint { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }

    /// <summary>
    /// Carries only the CLSID and bound name, with no share or oplock flags, unlike the preview and
    /// property entries.
    /// </summary>
    public class ManifestFtaShellEx_ThumbnailHandler_EntryPoint
    {
        public string Clsid { get; set; }
        public string ftaname { get; set; }    // May be .{extension}, MIMEType, protocol or ProgId

        // Set if a .{extension}
        public bool isFTA
        {
            get
            {
                // Same order as the other entries: dot test first, then the special-name check.
                if (isDotNormalFTA) { return true; }
                if (isSpecialFTA) { return true; }
                return false;
            }
        }
        public bool isDotNormalFTA
        {
            get
            {
                if ((ftaname != null) &&
                     ftaname.StartsWith(".")
                   )
                {
                    return true;
                }
                return false;
            }
        }

        public bool isSpecialFTA
        {
            get
            {
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        public bool isAllowedSpecialFTA
        {
            get
            {
                if (ftaname == null) { return false; }
                if (Statics.StaticClass.IsAllowedSpecialFTA(ftaname)) { return true; }
                return false;
            }
        }

        // Set if a progid
        public bool isProgId
        {
            get
            {
                // A null ftaname gives true, as in the other entry types.
                return !isFTA;
            }
        }
    }
}
