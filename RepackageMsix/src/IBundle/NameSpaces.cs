/*
 * Tracks the prefix and namespace pairs that a written bundle manifest declares, and puts one type
 * over each schema-versioned OptionalBundle and Packages class. NameSpaces keeps a list sorted by
 * prefix with unique prefixes; lookups scan it in order and return the first match or null. The
 * AddNamespaceIf methods register a schema namespace on the current bundle manifest and mark its
 * prefix ignorable. The wrappers take an integer schema version and build the matching versioned
 * object from an XmlNode. On output they make sure that version's namespace is in the shared list
 * before asking the object for its node, so building nodes also fills the namespace list.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks; 

namespace RepackageMsix.IBundle
{
	/// <summary>
	/// Entries are held by reference, so FindByUrl hands back the stored NameSpace object itself.
	/// </summary>
	public class NameSpaces
	{
		//Each node can only have one of each name space
		public List<NameSpace> Namespaces = new List<NameSpace>();
		/// <summary>
		/// Uniqueness is by prefix only: if shortref is already present the call returns with no
		/// change even when the stored URL differs, so the first registration of a prefix wins. The
		/// same URL can still be added under a second prefix.
		/// </summary>
		public void AddToList(string shortref, string url)
		{
			foreach (var ns in Namespaces)
			{
				if (ns.Key.Equals(shortref))
				{ return; }
			}

			NameSpace newnamespace = new NameSpace
			{
				Key = shortref,
				Value = url
			};
			// Entries go through AlphabetizeAdd rather than Add so the list stays sorted by
			// prefix.
			AlphabetizeAdd(newnamespace);
		}
		/// <summary>
		/// Inserts before the first entry whose key compares greater than or equal to the new key,
		/// using culture-sensitive string.CompareTo, or appends at the end. With keys b, b2, build,
		/// adding b1 passes b (b sorts before b1) and stops at b2, giving b, b1, b2, build.
		/// Duplicate keys are not checked here.
		/// </summary>
		public void AlphabetizeAdd(NameSpace nsnew)
		{
			int ndx = 0;
			foreach (var ns in Namespaces)
			{
				if (0 <= ns.Key.CompareTo(nsnew.Key))
				{
					Namespaces.Insert(ndx, nsnew);
					return;
				}
				ndx++;
			}

			Namespaces.Add(nsnew);
			return;
		}
		public void ClearList()
		{
			Namespaces.Clear();
		}
		/// <summary>
		/// string.Equals is ordinal and case-sensitive, so an upper-cased form such as the URI
		/// field does not match an entry stored from uri.
		/// </summary>
		public string FindShortRef(string url)
		{
			foreach (var ns in Namespaces)
			{
				if (ns.Value.Equals(url))
				{
					return ns.Key;
				}
			}
			return null;
		}
		/// <summary>
		/// Reverse lookup by prefix; returns the first match in list order, or null when no entry
		/// has that prefix.
		/// </summary>
		public string FindUrl(string shortref)
		{
			foreach (var ns in Namespaces)
			{
				if (ns.Key.Equals(shortref))
				{
					return ns.Value;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the whole entry, which CreateNode callers pass on as the node's prefix and
		/// namespace; null when the URL is not listed.
		/// </summary>
		public NameSpace FindByUrl(string url)
		{
			foreach (var ns in Namespaces)
			{
				if (ns.Value.Equals(url))
				{
					return ns;
				}
			}
			return null;
		}
		/// <summary>
		/// add.Equals(true) holds only when the nullable carries true; null and false both skip.
		/// The work is done on the bundle manifest's list reached through Current_RepackageMsix,
		/// not on this instance, and the prefix is made ignorable only when the URL was not yet
		/// listed.
		/// </summary>
		public void AddNamespaceIf_Build(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Build.DeclareNameSpace.uri) == null)
				{
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("build", global::RepackageMsix.IPackage.Build.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("build");
				}
			}
		}
		/// <summary>
		/// Because lookups go by URL, whichever code path first registers this URL decides its
		/// prefix; later calls here then leave both lists unchanged.
		/// </summary>
		public void AddNamespaceIf_Bundle2013(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2013.DeclareNameSpace.uri) == null)
				{
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("b", global::RepackageMsix.IBundle.Bundle2013.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("b");
				}
			}
		}
		public void AddNamespaceIf_Bundle2014(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2014.DeclareNameSpace.uri) == null)
				{
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("b1", global::RepackageMsix.IBundle.Bundle2014.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("b1");
				}
			}
		}
		public void AddNamespaceIf_Bundle2016(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri) == null)
				{
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("b2", global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("b2");
				}
			}
		}
		public void AddNamespaceIf_Bundle2017(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri) == null)
				{
					// If the URL is already listed under another prefix, that prefix stays and
					// nothing is added to the ignorable namespaces.
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("b3b", global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("b3b");
				}
			}
		}
		public void AddNamespaceIf_Bundle2018(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri) == null)
				{
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("b4", global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("b4");
				}
			}
		}
		public void AddNamespaceIf_Bundle2019(RepackageMsix Current_RepackageMsix, bool? add, bool DoNotChangePackageMinVersion)
		{
			if (add.Equals(true))
			{
				if (Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri) == null)
				{
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.NameSpaceDefinitions.AddToList("b5", global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri);
					Current_RepackageMsix.bundleappxmanifest.IBundleManifestPackage.AddToIgnorableNamespaces("b5");
				}
			}
		}
	}
	/// <summary>
	/// Key is the prefix and Value the namespace URL; the CreateNode methods pass them to
	/// XmlDocument.CreateNode in that role.
	/// </summary>
	public class NameSpace
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// Holds at most one versioned OptionalBundle, chosen by NodeSchemaVersion: 2 for 2016, 3 for
	/// 2017 and 4 for 2018.
	/// </summary>
	public class Wrapper_OptionalBundle
	{
		public bool IsBadEntry = false;
		public global::RepackageMsix.IBundle.Bundle2016.OptionalBundle OptionalBundle2016 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2017.OptionalBundle OptionalBundle2017 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2018.OptionalBundle OptionalBundle2018 { get; set; }
		public int NodeSchemaVersion = 0;
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		public Wrapper_OptionalBundle(int nodeSchemaVersion, System.Xml.XmlNode node)
		{
			NodeSchemaVersion = nodeSchemaVersion;
			switch (nodeSchemaVersion)
			{
				case (2):
					{
						OptionalBundle2016 = new global::RepackageMsix.IBundle.Bundle2016.OptionalBundle(node);
						// The return only ends the switch early; the bad object stays stored, and
						// CreateNode still writes it.
						if (OptionalBundle2016.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (3):
					{
						OptionalBundle2017 = new global::RepackageMsix.IBundle.Bundle2017.OptionalBundle(node);
						if (OptionalBundle2017.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (4):
					{
						OptionalBundle2018 = new global::RepackageMsix.IBundle.Bundle2018.OptionalBundle(node);
						if (OptionalBundle2018.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				// Any other version, including 0, 1 and 5, leaves all three properties null and
				// marks the wrapper bad.
				default:
					IsBadEntry = true;
					break;
			}
		}
		public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, global::RepackageMsix.IBundle.NameSpaces NameSpaceDefinitions)
		{
			// The result is null for versions without an OptionalBundle; for a known version the
			// schema namespace is first registered in the shared list, reusing any prefix already
			// mapped to its URL.
			switch (NodeSchemaVersion)
			{
				case (0): { return null; }
				case (1): { return null; }
				case (2):
					{
						global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri);
						if (found == null)
						{ NameSpaceDefinitions.AddToList("b2", global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri); }
						return OptionalBundle2016.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "OptionalBundle", found);
					}
				case (3):
					{
						global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri);
						if (found == null)
						{ NameSpaceDefinitions.AddToList("b3", global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri); }
						return OptionalBundle2017.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "OptionalBundle", found);
					}
				case (4):
					{
						global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
						if (found == null)
						{ NameSpaceDefinitions.AddToList("b4", global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri); }
						return OptionalBundle2018.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "OptionalBundle", found);
					}
				default:
					return null;
			}
		}
	}
	/// <summary>
	/// Maps versions 0 to 5 onto the 2013, 2014, 2016, 2017, 2018 and 2019 Packages classes; the
	/// constructor fills only the property for the given version.
	/// </summary>
	public class Wrapper_Packages
	{
		public bool IsBadEntry = false;
		public global::RepackageMsix.IBundle.Bundle2013.Packages Packages2013 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2014.Packages Packages2014 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2016.Packages Packages2016 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2017.Packages Packages2017 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2018.Packages Packages2018 { get; set; }
		public global::RepackageMsix.IBundle.Bundle2019.Packages Packages2019 { get; set; }
		public int NodeSchemaVersion = 0;
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		public Wrapper_Packages(int nodeSchemaVersion, System.Xml.XmlNode node)
		{
			NodeSchemaVersion = nodeSchemaVersion;
			switch (nodeSchemaVersion)
			{
				case (0):
					{
						Packages2013 = new global::RepackageMsix.IBundle.Bundle2013.Packages(node);
						if (Packages2013.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (1):
					{
						Packages2014 = new global::RepackageMsix.IBundle.Bundle2014.Packages(node);
						if (Packages2014.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (2):
					{
						Packages2016 = new global::RepackageMsix.IBundle.Bundle2016.Packages(node);
						if (Packages2016.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (3):
					{
						Packages2017 = new global::RepackageMsix.IBundle.Bundle2017.Packages(node);
						if (Packages2017.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (4):
					{
						Packages2018 = new global::RepackageMsix.IBundle.Bundle2018.Packages(node);
						if (Packages2018.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				case (5):
					{
						Packages2019 = new global::RepackageMsix.IBundle.Bundle2019.Packages(node);
						if (Packages2019.IsBadEntry) { IsBadEntry = true; return; }
						break;
					}
				// Versions outside 0 to 5 set no property, so CreateNode later returns an empty
				// list.
				default:
					IsBadEntry = true;
					break;
			}
		}
		/// <summary>
		/// Emits one Packages node for each non-null property in fixed 2013 to 2019 order, so a
		/// normally built wrapper yields one node or none. Each step registers that version's
		/// namespace under b0 to b5 when its URL is not yet listed, which changes the shared
		/// NameSpaceDefinitions.
		/// </summary>
		public List<System.Xml.XmlNode> CreateNode(System.Xml.XmlDocument WriteManifestDoc, global::RepackageMsix.IBundle.NameSpaces NameSpaceDefinitions)
		{
			List<System.Xml.XmlNode> list = new List<System.Xml.XmlNode>();

			if (Packages2013 != null)
			{
				global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2013.DeclareNameSpace.uri);
				if (found == null)
				{ NameSpaceDefinitions.AddToList("b0", global::RepackageMsix.IBundle.Bundle2013.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2013.DeclareNameSpace.uri); }
				list.Add(Packages2013.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", found));
			}
			if (Packages2014 != null)
			{
				global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2014.DeclareNameSpace.uri);
				if (found == null)
				{ NameSpaceDefinitions.AddToList("b1", global::RepackageMsix.IBundle.Bundle2014.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2014.DeclareNameSpace.uri); }
				list.Add(Packages2014.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", found));
			}
			if (Packages2016 != null)
			{
				global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri);
				if (found == null)
				{ NameSpaceDefinitions.AddToList("b2", global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2016.DeclareNameSpace.uri); }
				list.Add(Packages2016.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", found));
			}
			if (Packages2017 != null)
			{
				global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri);
				if (found == null)
				{ NameSpaceDefinitions.AddToList("b3", global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2017.DeclareNameSpace.uri); }
				list.Add(Packages2017.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", found));
			}
			if (Packages2018 != null)
			{
				global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
				if (found == null)
				{ NameSpaceDefinitions.AddToList("b4", global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri); }
				list.Add(Packages2018.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", found));
			}
			if (Packages2019 != null)
			{
				global::RepackageMsix.IBundle.NameSpace found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri);
				if (found == null)
				{ NameSpaceDefinitions.AddToList("b5", global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri); found = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri); }
				list.Add(Packages2019.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", found));
			}
			return list;
		}
	}
}
