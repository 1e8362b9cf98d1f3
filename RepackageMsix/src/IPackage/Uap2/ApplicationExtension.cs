/*
 * Represents a uap2 application Extension element: a Category and a list of WebAccountProvider
 * children, on top of the fields ExtensionBase carries. The constructor clears state and, if given
 * a node, parses it. The base class reads its part first, then Category and WebAccountProvider
 * children are read, and a missing Category marks the entry bad. CreateNode writes the element
 * back, passing shared attributes to the base class and children to each provider. DeepClone
 * copies base fields from a base snapshot plus this class's own data.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.IPackage.Uap2
{
	public class ApplicationExtension : ExtensionBase
	{
		//
		//	Requirements for Creation: 
		//		(all)		can not be null, must pass and have valid string pattern
		//

		public string Category
		{
			get { return _Category; }

			// A null value is always stored, which is how Clear resets it. A non-null value that
			// fails the pattern check is dropped without an error and the old value stays.
			set
			{
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_ApplicationExtensionCategory_Uap2_String(value)))
				{ _Category = value; }
			}
		}
		private string _Category; // REQUIRED



		/// <summary>
		/// ReadInXmlNodeData adds only providers that parsed without problems.
		/// </summary>
		public List<WebAccountProvider> Uap2_WebAccountProviderList { get; set; } = new List<WebAccountProvider>();

		//
		// For deep cloning
		//
		public ApplicationExtension(System.Xml.XmlNode node)
		{
			// Clear runs before parsing, so a null node yields an empty object; DeepClone relies
			// on this.
			Clear();

			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}
		public override void Clear()
		{
			base.Clear();

			Category = null;
		}

		/// <summary>
		/// Base-class fields are read from the snapshot the inherited Clone returns and copied one
		/// by one onto a fresh instance. Category and each provider are copied after that.
		/// </summary>
		public ApplicationExtension DeepClone()
		{
			ApplicationExtension Clone = new Uap2.ApplicationExtension(null);


			ExtensionBase Snapshot = this.Clone();


			Clone.IsBadEntry = Snapshot.IsBadEntry;
			Clone.XmlCommentList = new List<string>(Snapshot.XmlCommentList);

			Clone.Executable = Snapshot.Executable;
			Clone.EntryPoint = Snapshot.EntryPoint;
			Clone.RuntimeType = Snapshot.RuntimeType;
			Clone.StartPage = Snapshot.StartPage;
			Clone.ResourceGroup = Snapshot.ResourceGroup;
			Clone.Uap10_TrustLevel = Snapshot.Uap10_TrustLevel;
			Clone.Uap10_RuntimeBehavior = Snapshot.Uap10_RuntimeBehavior;
			Clone.Uap10_HostId = Snapshot.Uap10_HostId;
			Clone.Uap10_Parameters = Snapshot.Uap10_Parameters;
			Clone.Uap11_Id = Snapshot.Uap11_Id;
			Clone.Uap11_Subsystem = Snapshot.Uap11_Subsystem;
			Clone.Uap11_SupportsMultipleInstances = Snapshot.Uap11_SupportsMultipleInstances;
			Clone.Uap11_ResourceGroup = Snapshot.Uap11_ResourceGroup;
			Clone.Uap11_CurrentDirectoryPath = Snapshot.Uap11_CurrentDirectoryPath;
			Clone.Uap11_Parameters = Snapshot.Uap11_Parameters;
			Clone.Desktop7_CompatMode = Snapshot.Desktop7_CompatMode;
			Clone.Desktop7_Scope = Snapshot.Desktop7_Scope;




			//
			// Do not be fooled, copy must be complete, as new requirements may have been recently added
			//
			if (_Category != null)
			{ Clone.Category = (string)_Category.Clone(); }

			// Each provider is cloned itself, so the original and the clone share no provider
			// instance.
			foreach (WebAccountProvider AssocItem in Uap2_WebAccountProviderList)
			{ Clone.Uap2_WebAccountProviderList.Add(AssocItem.DeepClone()); }

			return Clone;
		}


		// Check references for Clsid
		public bool HasClsidReference(string clsid)
		{
			// Returns true at the first provider that reports the clsid; an empty list gives
			// false.
			foreach (WebAccountProvider AssocItem in Uap2_WebAccountProviderList)
			{
				if (AssocItem.HasClsidReference(clsid))
				{ return true; }
			}

			return false;
		}

		// Check definition for Clsid
		public bool HasClsidDefinition(string clsid)
		{
			// Same walk as HasClsidReference, but asks each provider whether it defines the clsid.
			foreach (WebAccountProvider AssocItem in Uap2_WebAccountProviderList)
			{
				if (AssocItem.HasClsidDefinition(clsid))
				{ return true; }
			}

			return false;
		}


		//
		// Generate Manifest file
		//
		public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// The uap2 namespace is looked up by URI and registered under the uap2 prefix only if
			// absent. It is then fetched again, so CurrentNameSpace is set before the element is
			// created.
			NameSpace CurrentNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (CurrentNameSpace == null)
			{
				NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
				CurrentNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			System.Xml.XmlNode MyRoot = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, CurrentNameSpace.Key, "Extension", CurrentNameSpace.Value);

			// The uap10 namespace is registered whether or not any uap10 value is set, before the
			// base class writes its attributes.
			if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri) == null)
			{ NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri); }



			if (Category != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("Category");
				AttributeItem.Value = Category;
				MyRoot.Attributes.Append(AttributeItem);
			}



			// The base class appends its attributes after Category, so Category comes first on the
			// element.
			AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, CurrentNameSpace, MyRoot);




			if (Uap2_WebAccountProviderList != null)
			{
				foreach (var Item in Uap2_WebAccountProviderList)
				{
					var Node = Item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					MyRoot.AppendChild(Node);
				}
			}


			return MyRoot;
		}


		public override void ReadInXmlNodeData(System.Xml.XmlNode node)
		{
			// The base class parses its share of the node first; attributes and children not named
			// in the switches below are passed over without being flagged here.
			base.ReadInXmlNodeData(node);


			// Read Attributes
			foreach (System.Xml.XmlAttribute AttribItem in node.Attributes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(AttribItem.Name))
					{
						case "Category":
							// If the setter rejects the value, Category keeps its earlier value
							// (null on a fresh object). The Equals check then fails and the entry
							// is marked bad. For example, a Category that fails validation leaves
							// null and sets IsBadEntry.
							Category = AttribItem.Value;

							if (!AttribItem.Value.Equals(Category))
							{ IsBadEntry = true; }

							break;
					}
				}
				catch (Exception ex)
				{
					// An exception on one attribute marks the entry bad and is logged, and the
					// loop goes on to the next attribute.
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}




			// Read Elements
			foreach (System.Xml.XmlNode ChildItem in node.ChildNodes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(ChildItem.Name))
					{
						case "WebAccountProvider":
							WebAccountProvider SubItem = new WebAccountProvider(ChildItem);

							// A provider with problems is logged and left out of the list, and
							// this extension is also marked bad.
							if (SubItem.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildItem.Name, ChildItem.InnerXml);
							}
							else
							{ Uap2_WebAccountProviderList.Add(SubItem); }

							break;
					}
				}
				catch (Exception ex)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}



			// Runs after both loops, so a Category rejected above is reported again here as
			// missing.
			if (VerifyRequirements() == false)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}


		//
		// Return TRUE when OK
		//
		private bool VerifyRequirements()
		{
			// Category must exist
			if (Category == null)
				return false;


			return true;
		}
	}
}
