/*
 * Keeps an ordered list of manifest namespace prefix/URI pairs and, through a family of
 * AddNamespaceIf_ methods, declares extension namespaces on a package manifest when the caller
 * says they are needed. Each AddNamespaceIf_ method first checks for its URI with FindByUrl on the
 * manifest's NameSpaceDefinitions. If the URI is missing, it registers the prefix through
 * AddToList, which rejects duplicate prefixes and inserts in key order via AlphabetizeAdd, and
 * then marks the prefix ignorable. Some of these methods also change the manifest's minimum or
 * max-tested Windows version, and DoNotChangePackageMinVersion controls whether the minimum may
 * change. The methods act on the list owned by the passed RepackageMsix's manifest, so calling
 * them through any other NameSpaces instance leaves that instance's own list untouched.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.IPackage
{
    /// <summary>
    /// Holds prefix/URI pairs with lookups in both directions; the list is kept sorted by prefix as
    /// long as entries arrive through AddToList or AlphabetizeAdd.
    /// </summary>
    public class NameSpaces
    {
        /// <summary>
        /// Public and mutable, so code that calls Add or Insert on it directly bypasses both the
        /// duplicate-prefix check and the sorted order that the lookups and callers otherwise rely
        /// on.
        /// </summary>
        public List<NameSpace> Namespaces = new List<NameSpace>();

        /// <summary>
        /// Registers a prefix/URI pair unless the prefix is already present; the check is on Key
        /// only, so a second call with the same prefix and a different URI is silently ignored and
        /// the first URI stays. Keys are compared ordinally and case-sensitively, so "Uap" and
        /// "uap" count as distinct prefixes.
        /// </summary>
        public void AddToList(string shortref,string url)
        {

            foreach (NameSpace ns in Namespaces)
            {
                // Matching only by key means the same URI can still end up listed twice if callers
                // pass it under two different shortrefs.
                if (ns.Key.Equals(shortref))
                {
                    return;
                }
            }
            NameSpace newNameSpace = new NameSpace { Key = shortref, Value = url };

            // Sorted insertion rather than a plain Add keeps the list in ascending prefix order.
            AlphabetizeAdd(newNameSpace);
        }

        /// <summary>
        /// Inserts the new entry before the first existing entry whose key sorts at or after it,
        /// otherwise appends, so a list built only through this method stays ascending. Example:
        /// keys com, desktop, uap and new key desktop2; com and desktop sort before desktop2, uap
        /// does not, so it goes in at index 2. There is no duplicate check here, and an equal key
        /// lands in front of the existing entry.
        /// </summary>
        public void AlphabetizeAdd(NameSpace nsnew)
        {
            //insert correctly
            int insertcount = 0;
            foreach (NameSpace nsold in Namespaces)
            {
                // string.CompareTo compares under the current culture, so the order can differ
                // from an ordinal sort for mixed-case or non-ASCII keys.
                if (nsold.Key.CompareTo(nsnew.Key) >= 0)
                {
                    //insert before current
                    Namespaces.Insert(insertcount, nsnew);
                    // Returning right after Insert is required: the foreach enumerator would throw
                    // InvalidOperationException on its next step because the list was modified
                    // during enumeration.
                    return;
                }
                // insertcount always equals the index of nsold, so Insert places the new entry
                // directly ahead of it.
                insertcount++;
            }
            // Reached on an empty list or when every existing key sorts before the new one.
            Namespaces.Add(nsnew);




        }
        /// <summary>
        /// Removes every pair; until entries are added again, FindShortRef, FindUrl and FindByUrl
        /// all return null.
        /// </summary>
        public void ClearList()
        {
            Namespaces.Clear();
        }

        /// <summary>
        /// Reverse lookup from URI to prefix: a linear scan where the first match wins, using
        /// ordinal case-sensitive comparison, and null when nothing matches. If a URI was added
        /// under two prefixes, the one earlier in sorted order is returned.
        /// </summary>
        public string FindShortRef(string url)
        {
            foreach (NameSpace ns in Namespaces)
            {
                // Equals is called on the stored Value, so an entry with a null Value throws here,
                // while a null url argument simply never matches.
                if (ns.Value.Equals(url))
                {
                    return ns.Key;
                }
            }
            return null;
        }
        /// <summary>
        /// Looks up a prefix's URI with the same scan rules; since AddToList keeps prefixes unique,
        /// at most one entry can match when all additions went through it.
        /// </summary>
        public string FindUrl(string shortref)
        {
            foreach (NameSpace ns in Namespaces)
            {
                if (ns.Key.Equals(shortref))
                {
                    return ns.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as FindShortRef but returns the whole entry. Every AddNamespaceIf_ method
        /// uses it as its presence test, so a namespace counts as declared by its URI, whatever
        /// prefix it carries.
        /// </summary>
        public NameSpace FindByUrl(string url)
        {
            foreach (NameSpace ns in Namespaces)
            {
                if (ns.Value.Equals(url))
                {
                    return ns;
                }
            }
            return null;
        }
        /// <summary>
        /// Pattern shared by the plain AddNamespaceIf_ methods: nothing happens unless add is true,
        /// and otherwise, when the Build URI is not yet in the manifest's definitions, the build
        /// prefix is registered and listed as ignorable. DoNotChangePackageMinVersion keeps the
        /// common signature but is not read here.
        /// </summary>
        public void AddNamespaceIf_Build(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            // Comparing a bool? with == true yields false for null, so an unset flag behaves like
            // false.
            if (add == true)
            {
                // The test runs against the manifest's NameSpaceDefinitions, not this instance's
                // list, and by URI; a manifest that already declares the URI under another prefix
                // is left alone, so the URI is not declared a second time.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Build.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("build", global::RepackageMsix.IPackage.Build.DeclareNameSpace.uri);

                    // Being inside the presence check, repeated calls reach
                    // AddToIgnorableNamespaces from here at most once per manifest. If the prefix
                    // is already taken by a different URI, AddToList leaves the list unchanged but
                    // this call still runs.
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("build");
                }

            }

        }
        /// <summary>
        /// Same add-if-absent pattern as AddNamespaceIf_Build for the cloudfiles prefix; the
        /// version flag is unused and no manifest versions change.
        /// </summary>
        public void AddNamespaceIf_CloudFiles(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                // The presence test is by the CloudFiles URI, so an existing declaration under any
                // prefix stops both the registration and the ignorable entry.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.CloudFiles.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("cloudfiles", global::RepackageMsix.IPackage.CloudFiles.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("cloudfiles");
                }

            }

        }
        /// <summary>
        /// Declares the com prefix for the Com URI when add is true and the URI is not yet present;
        /// no version changes follow.
        /// </summary>
        public void AddNamespaceIf_Com(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("com", global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("com");
                }

            }

        }
        /// <summary>
        /// Declares com2 under the shared pattern; the version flag is accepted but never read.
        /// </summary>
        public void AddNamespaceIf_Com2(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com2.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("com2", global::RepackageMsix.IPackage.Com2.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("com2");
                }

            }

        }
        /// <summary>
        /// Declares com3 under the shared pattern, with no minimum or max-tested update.
        /// </summary>
        public void AddNamespaceIf_Com3(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com3.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("com3", global::RepackageMsix.IPackage.Com3.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("com3");
                }

            }
        }
        /// <summary>
        /// Declares com4, then, whenever add is true, also adjusts the version range. The minimum
        /// moves to the build that GetWinBuildVerFromString returns for "2kNum" unless
        /// DoNotChangePackageMinVersion is set, and max version tested moves to the same build
        /// regardless of that flag. The version calls run even when com4 was already declared.
        /// </summary>
        public void AddNamespaceIf_Com4(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com4.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("com4", global::RepackageMsix.IPackage.Com4.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("com4");
                }
                // The flag guards only the minimum; the max-tested update below runs either way.
                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("2kNum"));
                }
                Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMaxVersionTested(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("2kNum"));


            }

        }
        /// <summary>
        /// Same shape as AddNamespaceIf_Com4, but both the optional minimum and the unconditional
        /// max-tested update use the build returned for "21H2Win11".
        /// </summary>
        public void AddNamespaceIf_Com5(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com5.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("com5", global::RepackageMsix.IPackage.Com5.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("com5");
                }
                // Sits outside the presence check, so the minimum is revisited on every call with
                // add true, not only when com5 is first added.
                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("21H2Win11"));
                }
                Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMaxVersionTested(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("21H2Win11"));


            }

        }
        /// <summary>
        /// Declares the desktop prefix for the Desktop URI when add is true and the URI is missing;
        /// no versions change.
        /// </summary>
        public void AddNamespaceIf_Desktop(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop", global::RepackageMsix.IPackage.Desktop.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop");
                }

            }

        }
        /// <summary>
        /// Declares desktop2 under the shared pattern; DoNotChangePackageMinVersion is unused.
        /// </summary>
        public void AddNamespaceIf_Desktop2(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop2.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop2", global::RepackageMsix.IPackage.Desktop2.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop2");
                }

            }

        }
        /// <summary>
        /// Declares desktop3 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Desktop3(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop3.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop3", global::RepackageMsix.IPackage.Desktop3.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop3");
                }

            }
        }
        /// <summary>
        /// Declares desktop4 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Desktop4(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop4.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop4", global::RepackageMsix.IPackage.Desktop4.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop4");
                }

            }
        }
        /// <summary>
        /// Declares desktop5 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Desktop5(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop5.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop5", global::RepackageMsix.IPackage.Desktop5.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop5");
                }

            }
        }
        /// <summary>
        /// Declares desktop6 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Desktop6(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop6.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop6", global::RepackageMsix.IPackage.Desktop6.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop6");
                }

            }

        }
        /// <summary>
        /// Declares desktop7, then moves the minimum (unless the flag is set) and always moves max
        /// version tested to the build returned for "Desktop7".
        /// </summary>
        public void AddNamespaceIf_Desktop7(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop7", global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop7");
                }
                // Outside the presence check, so these updates apply even when desktop7 was
                // already in the manifest.
                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("Desktop7"));
                }
                Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMaxVersionTested(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("Desktop7"));

            }

        }
        /// <summary>
        /// Declares desktop8, optionally raises the minimum to the "21H2Win11" build, and then
        /// raises max version tested through man_Dependencies rather than
        /// UpdateManifestMaxVersionTested. The max-tested step ignores
        /// DoNotChangePackageMinVersion.
        /// </summary>
        public void AddNamespaceIf_Desktop8(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop8.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop8", global::RepackageMsix.IPackage.Desktop8.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop8");
                }

                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("21H2Win11"));
                }
                // Starts from the build returned for "latest" and clamps it up to 22621. For
                // example, a returned 19041 becomes 22621, while 22631 is kept as is.
                uint maxVersionTested = global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("latest");
                if (maxVersionTested < 22621)
                {
                    maxVersionTested = 22621;
                }
                //desktop8 requires at least 22621 be set as max tested version, if its higher its fine
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies != null)
                {
                    // Skipped when the manifest has no Dependencies element, in which case no
                    // max-tested value is set. The value is passed as bare build-number text such
                    // as "22621", not as a dotted four-part version.
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.SetMaxVersionTestedAtLeast(maxVersionTested.ToString());
                }
            }

        }
        /// <summary>
        /// Declares desktop9 without touching the minimum. Max version tested is raised to at least
        /// 10.0.21301.0 only when Dependencies exists and DoNotChangePackageMinVersion is false, so
        /// setting that flag here also suppresses the max-tested change.
        /// </summary>
        public void AddNamespaceIf_Desktop9(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop9.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop9", global::RepackageMsix.IPackage.Desktop9.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop9");
                }

                //not requiring updatemanifest minversion
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies != null)
                {
                    // Unlike the other methods, here the flag gates the max-tested value, because
                    // this method has no minimum update.
                    if (!DoNotChangePackageMinVersion)
                    {
                        //apparently no min version required.
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.SetMaxVersionTestedAtLeast("10.0.21301.0");

                    }
                }
            }

        }

        /// <summary>
        /// Declares desktop10, optionally raises the minimum to the "23H2" build, and clamps max
        /// version tested to at least 22621 as AddNamespaceIf_Desktop8 does, but applies it through
        /// UpdateManifestMaxVersionTested. It also marks the package as needing MakeAppX.
        /// </summary>
        public void AddNamespaceIf_Desktop10(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop10.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("desktop10", global::RepackageMsix.IPackage.Desktop10.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("desktop10");
                }
                // Only this minimum step honours the flag; the clamp and the MakeAppX mark below
                // run whenever add is true.
                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("23H2"));

                }
                //22621
                uint maxVersionTested = global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("latest");
                if (maxVersionTested < 22621)
                {
                    maxVersionTested = 22621;
                }
                // Among these methods only this one sets NeedsMakeAppX, and it does so even when
                // desktop10 was already declared.
                Current_RepackageMsix.analysis.NeedsMakeAppX = true;
                // Example: if "latest" returns 22000, 22621 is passed; if it returns 26100, that
                // value is passed unchanged.
                Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMaxVersionTested(Current_RepackageMsix, maxVersionTested);

            }

        }
        /// <summary>
        /// Declares the rescap prefix for the Rescap URI when add is true and the URI is missing;
        /// no version changes.
        /// </summary>
        public void AddNamespaceIf_Rescap(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("rescap", global::RepackageMsix.IPackage.Rescap.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("rescap");
                }

            }

        }
        /// <summary>
        /// Declares rescap2 under the shared pattern; the version flag is unused.
        /// </summary>
        public void AddNamespaceIf_Rescap2(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap2.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("rescap2", global::RepackageMsix.IPackage.Rescap2.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("rescap2");
                }

            }

        }
        /// <summary>
        /// Declares rescap3 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Rescap3(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("rescap3", global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("rescap3");
                }

            }

        }
        /// <summary>
        /// Declares rescap4 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Rescap4(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap4.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("rescap4", global::RepackageMsix.IPackage.Rescap4.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("rescap4");
                }

            }

        }
        /// <summary>
        /// Declares rescap5 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Rescap5(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap5.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("rescap5", global::RepackageMsix.IPackage.Rescap5.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("rescap5");
                }

            }

        }
        /// <summary>
        /// Declares rescap6 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Rescap6(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap6.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("rescap6", global::RepackageMsix.IPackage.Rescap6.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("rescap6");
                }

            }

        }
        /// <summary>
        /// Declares the uap prefix for the Uap URI when add is true and the URI is missing; no
        /// version changes.
        /// </summary>
        public void AddNamespaceIf_Uap(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap", global::RepackageMsix.IPackage.Uap.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap");
                }

            }

        }
        /// <summary>
        /// Declares uap2 under the shared pattern; DoNotChangePackageMinVersion is unused.
        /// </summary>
        public void AddNamespaceIf_Uap2(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap2.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap2", global::RepackageMsix.IPackage.Uap2.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap2");
                }

            }
        }
        /// <summary>
        /// Declares uap3 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap3(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap3.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap3", global::RepackageMsix.IPackage.Uap3.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap3");
                }

            }
        }
        /// <summary>
        /// Declares uap4 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap4(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap4.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap4", global::RepackageMsix.IPackage.Uap4.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap4");
                }

            }

        }
        /// <summary>
        /// Declares uap5 and, unless the flag is set, moves the minimum to the build returned for
        /// "21H1"; max version tested is left as it is.
        /// </summary>
        public void AddNamespaceIf_Uap5(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap5.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap5", global::RepackageMsix.IPackage.Uap5.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap5");
                }
                // Outside the presence check, so the minimum is revisited even when uap5 was
                // already declared.
                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("21H1"));
                }

            }

        }
        public void AddNamespaceIf_Uap6(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap6", global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap6");
                }

            }

        }
        /// <summary>
        /// Declares uap7, then optionally moves the minimum and always moves max version tested to
        /// the build returned for "1809".
        /// </summary>
        public void AddNamespaceIf_Uap7(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap7", global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap7");
                }
                //undocumented but ok
                //either way it can't apply a minversion higher than it already is..
                if (!DoNotChangePackageMinVersion)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("1809"));
                }
                // Runs regardless of DoNotChangePackageMinVersion and of whether uap7 was newly
                // added.
                Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMaxVersionTested(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("1809"));

            }

        }

        /// <summary>
        /// Declares uap8 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap8(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap8.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap8", global::RepackageMsix.IPackage.Uap8.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap8");
                }

            }

        }
        /// <summary>
        /// Declares uap10, may adjust the minimum when DoNotChangePackageMinVersion is false, and
        /// always calls UpdateManifestMaxVersionTested with a value derived from the build returned
        /// for "latest".
        /// </summary>
        public void AddNamespaceIf_Uap10(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap10");
                }
                //undocumented but ok
                //either way it can't apply a minversion higher than it already is..
                if (!DoNotChangePackageMinVersion)
                {
                    uint minver = global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("23H2");
                    if(Current_RepackageMsix.appxmanifest.IManifestPackage.GetManifestMinVersion(Current_RepackageMsix) < minver)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMinVersion(Current_RepackageMsix, global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("2004"));
                    }

                }
                uint maxVersionTested = global::RepackageMsix.Statics.StaticClass.GetWinBuildVerFromString("latest");
                if (maxVersionTested < 22635)
                {
                    maxVersionTested = 22653;
                }

                // Runs whenever add is true, independent of the minimum flag and of whether uap10
                // was already declared.
                Current_RepackageMsix.appxmanifest.IManifestPackage.UpdateManifestMaxVersionTested(Current_RepackageMsix, maxVersionTested);



            }

        }
        /// <summary>
        /// Declares uap11 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap11(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap11.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap11", global::RepackageMsix.IPackage.Uap11.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap11");
                }

            }
        }
        /// <summary>
        /// Declares uap12 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap12(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap12.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap12", global::RepackageMsix.IPackage.Uap12.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap12");
                }

            }
        }
        /// <summary>
        /// Declares uap13 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap13(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap13.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap13", global::RepackageMsix.IPackage.Uap13.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap13");
                }

            }
        }
        /// <summary>
        /// Declares uap15 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap15(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap15.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap15", global::RepackageMsix.IPackage.Uap15.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap15");
                }

            }
        }
        /// <summary>
        /// Declares uap16 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap16(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap16.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap16", global::RepackageMsix.IPackage.Uap16.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap16");
                }

            }
        }
        /// <summary>
        /// Declares uap17 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Uap17(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap17.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("uap17", global::RepackageMsix.IPackage.Uap17.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("uap17");
                }

            }
        }
        /// <summary>
        /// Declares the virtualization prefix for the Virtualization URI when add is true and the
        /// URI is missing; the version flag is unused.
        /// </summary>
        public void AddNamespaceIf_Virtualization(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Virtualization.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("virtualization", global::RepackageMsix.IPackage.Virtualization.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("virtualization");
                }

            }

        }

        /// <summary>
        /// Declares the wincap prefix for the Wincap URI under the shared pattern, without version
        /// changes.
        /// </summary>
        public void AddNamespaceIf_Wincap(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Wincap.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("wincap", global::RepackageMsix.IPackage.Wincap.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("wincap");
                }

            }

        }
        /// <summary>
        /// Declares wincap2 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Wincap2(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Wincap2.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("wincap2", global::RepackageMsix.IPackage.Wincap2.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("wincap2");
                }

            }

        }
        /// <summary>
        /// Declares wincap3 under the shared pattern, without version changes.
        /// </summary>
        public void AddNamespaceIf_Wincap3(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Wincap3.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("wincap3", global::RepackageMsix.IPackage.Wincap3.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("wincap3");
                }

            }

        }


        /// <summary>
        /// Declares the win32dependencies prefix for the Win32Dependencies URI when add is true and
        /// the URI is missing; no versions change.
        /// </summary>
        public void AddNamespaceIf_Win32Dependencies(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
        {

            if (add == true)
            {
                // As in every method here, an existing declaration of this URI under any prefix
                // skips both the registration and the ignorable entry.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Win32Dependencies.DeclareNameSpace.uri) == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddToList("win32dependencies", global::RepackageMsix.IPackage.Win32Dependencies.DeclareNameSpace.uri);

                    Current_RepackageMsix.appxmanifest.IManifestPackage.AddToIgnorableNamespaces("win32dependencies");
                }

            }

        }


    }
}
