/*
 * Wraps one desktop7 shortcut entry from the manifest and derives display values from it. Building
 * the wrapper with a non-null shortcut marks it as present in the manifest, which the display-name
 * properties require. The ShouldBe and flag properties are filled in by callers.
 */
using System;
using System.Linq;

namespace RepackageMsix.Analysis
{
    public class AnalyzedDesktop7Shortcut
    {
        public bool IsPresentInManifest { get; set; }
        public IPackage.Desktop7.Shortcut d7Shortcut { get; set;}

        public bool HasBadLnk { get; set; }
        public bool HasMissingIconIngredient { get; set; }
        public bool HasMissingLnkIngredient { get; set; }

        public string TargetExeShouldBe { get; set; }
        public string IconShouldBe { get; set; }

        public bool IsDuplicate { get; set; }

        /// <summary>
        /// True only for a manifest shortcut whose Desktop10 display name is null; a wrapper
        /// without a shortcut never reports the name as missing.
        /// </summary>
        public bool HasMissingDisplayName
        {
            get
            {
                if (d7Shortcut != null && IsPresentInManifest == true)
                {
                    if (d7Shortcut.Desktop10_DisplayName == null)
                        return true;
                }
                return false;
            }
        }
        public string DisplayNameShouldBe { get; set; }

        /// <summary>
        /// Falls back to the shortcut's file name with its folders and its last extension removed.
        /// Example: [{Programs}]\Tools\My.Editor.lnk becomes My.Editor.lnk, then My.Editor.
        /// </summary>
        public string GetEffectiveDisplayName
        {
            get
            {
                if (d7Shortcut != null && IsPresentInManifest == true)
                {
                    if (d7Shortcut.Desktop10_DisplayName != null)
                    {
                        return d7Shortcut.Desktop10_DisplayName;
                    }
                    else
                    {
                        string _effectiveDesc = d7Shortcut.File;
                        if (_effectiveDesc.Contains('\\'))
                        {
                            _effectiveDesc = _effectiveDesc.Substring(_effectiveDesc.LastIndexOf("\\")+1);
                        }
                        if (_effectiveDesc.Contains('.'))
                        {
                            _effectiveDesc = _effectiveDesc.Substring(0, _effectiveDesc.LastIndexOf("."));
                        }
                        return _effectiveDesc;
                    }
                }
                return null;
            }
        }

        public AnalyzedDesktop7Shortcut(IPackage.Desktop7.Shortcut d7sc)
        {
            d7Shortcut = d7sc;
            if (d7sc != null)
                IsPresentInManifest = true;
        }

        /// <summary>
        /// When the path starts with the [{Programs}] token, the token is turned into the
        /// package-relative VFS\Programs folder; other paths are returned unchanged. Example:
        /// [{Programs}]\Tools\Editor.lnk becomes VFS\Programs\Tools\Editor.lnk.
        /// </summary>
        public string GetRelativeShortcutPath
        {
            get
            {
                if (d7Shortcut != null)
                {
                    var s = d7Shortcut.File;
                    if (s != null)
                    {
                        if (s.StartsWith(@"[{Programs}]"))
                        {
                            s = s.Replace("[{Programs}]", @"VFS\Programs");
                        }
                        return s;
                    }
                }
                return null;
            }
        }
    }
}
