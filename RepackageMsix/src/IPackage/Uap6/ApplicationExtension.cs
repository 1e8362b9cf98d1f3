/*
 * Models a uap6 application Extension element, adding a Category attribute and optional
 * BarcodeScannerProvider and LocalExperiencePack children to the members kept by ExtensionBase.
 * Reading runs the base reader first and then this class's own pass over the same node. Writing
 * builds the uap6-prefixed element, adds Category, lets the base add its members, and then appends
 * the child elements. HasClsidReference and HasClsidDefinition delegate to whichever children
 * exist, and DeepClone rebuilds the base members by hand before cloning the children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap6
{
    using IPackage = global::RepackageMsix.IPackage;
	public class ApplicationExtension : ExtensionBase
	{
		private string _Category;
		public string Category
		{
			get { return _Category; }
			set
			{
				// Null is always stored; other text only if the Uap6 category validator accepts it
				// with the flags true and false, otherwise the previous value stays.
				if (value == null || IPackage.GeneralTypes.Statics.Validate_ExtensionCategory_Uap6_String(value, true, false)) _Category = value;
			}
		}

		/// <summary>
		/// At most one of each child is kept; a later element of the same name replaces an earlier
		/// one.
		/// </summary>
		public BarcodeScannerProvider BarCodeScannerProviderEntry { get; set; } = null; // uap6
		public LocalExperiencePack LocalExperiencePackEntry { get; set; } = null; // uap6

		public ApplicationExtension(XmlNode node)
		{
			// Clear and ReadInXmlNodeData are overrides that call their base versions, so both
			// steps cover the ExtensionBase part and this class's part.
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
			BarCodeScannerProviderEntry = null;
			LocalExperiencePackEntry = null;
		}

		public ApplicationExtension DeepClone()
		{
			ApplicationExtension rv = new ApplicationExtension(null);
			// Clone comes from ExtensionBase; its values are copied field by field onto rv because
			// rv has to be an ApplicationExtension.
			ExtensionBase cloneBase = this.Clone();

			// copy base class members

			rv.IsBadEntry = cloneBase.IsBadEntry;
			// A new list, so adding comments to the clone leaves this entry's list alone.
			rv.XmlCommentList = new List<string>(cloneBase.XmlCommentList);

			rv.Executable = cloneBase.Executable; // nonstandard
			rv.EntryPoint = cloneBase.EntryPoint; // nonstandard
			rv.RuntimeType = cloneBase.RuntimeType;
			rv.StartPage = cloneBase.StartPage;
			rv.ResourceGroup = cloneBase.ResourceGroup;

			rv.Uap10_TrustLevel = cloneBase.Uap10_TrustLevel;
			rv.Uap10_RuntimeBehavior = cloneBase.Uap10_RuntimeBehavior;
			rv.Uap10_HostId = cloneBase.Uap10_HostId;
			rv.Uap10_Parameters = cloneBase.Uap10_Parameters;

			rv.Uap11_Id = cloneBase.Uap11_Id;
			rv.Uap11_Subsystem = cloneBase.Uap11_Subsystem;
			rv.Uap11_SupportsMultipleInstances = cloneBase.Uap11_SupportsMultipleInstances;
			rv.Uap11_ResourceGroup = cloneBase.Uap11_ResourceGroup;
			rv.Uap11_CurrentDirectoryPath = cloneBase.Uap11_CurrentDirectoryPath;
			rv.Uap11_Parameters = cloneBase.Uap11_Parameters;

			rv.Desktop7_CompatMode = cloneBase.Desktop7_CompatMode;
			rv.Desktop7_Scope = cloneBase.Desktop7_Scope;

			// Done with base class members


			if (_Category != null)
			{
				rv.Category = (string)_Category.Clone();
			}

			// The ?. operator keeps an absent child absent in the copy.
			rv.BarCodeScannerProviderEntry = BarCodeScannerProviderEntry?.DeepClone();
			rv.LocalExperiencePackEntry = LocalExperiencePackEntry?.DeepClone();

			return rv;
		}

		public bool HasClsidReference(string clsid)
		{
			// True as soon as either child reports the CLSID; LocalExperiencePack answers false
			// for any value.
			if (BarCodeScannerProviderEntry != null && BarCodeScannerProviderEntry.HasClsidReference(clsid)) return true;
			if (LocalExperiencePackEntry != null && LocalExperiencePackEntry.HasClsidReference(clsid)) return true;
			return false;
		}

		public bool HasClsidDefinition(string clsid)
		{
			if (BarCodeScannerProviderEntry != null && BarCodeScannerProviderEntry.HasClsidDefinition(clsid)) return true;
			if (LocalExperiencePackEntry != null && LocalExperiencePackEntry.HasClsidDefinition(clsid)) return true;
			return false;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns1 == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns1.Key, "Extension", ns1.Value); // Always with prefix


			// Registers the Uap10 namespace in the shared definitions before AddToCreatedNode
			// runs, whatever this entry holds.
			if (NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri) == null)
			{
				NameSpaceDefinitions.AddToList(IPackage.Uap10.DeclareNameSpace.prefix, IPackage.Uap10.DeclareNameSpace.uri);
				NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri);
			}

			if (Category != null)
			{
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category");
				attr.Value = Category;
				newNode.Attributes.Append(attr);
			}

			// The base members are added after Category and before the child elements, which fixes
			// their order in the output.
			AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns1, newNode);


			if (BarCodeScannerProviderEntry != null)
			{
				XmlNode sub = BarCodeScannerProviderEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				newNode.AppendChild(sub);
			}
			if (LocalExperiencePackEntry != null)
			{
				XmlNode sub = LocalExperiencePackEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				newNode.AppendChild(sub);
			}

			return newNode;
		}



		public override void ReadInXmlNodeData(XmlNode node)
		{
			// The base reader goes through the same node first; the loops below only pick up what
			// belongs to this class.
			base.ReadInXmlNodeData(node);


			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					// Only Category is handled; other attribute names have no default case here
					// and are passed over.
					switch (attr.Name.Trim_NS())
					{
						case "Category": Category = attr.Value;
							// A Category refused by the setter flags the entry but, unlike the
							// child cases, is not logged here.
							if (!attr.Value.Equals(Category))
							{
								IsBadEntry = true;
							}
						break;

					}
				}
				catch (Exception x)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				try
				{
					switch (child.Name.Trim_NS())
					{
						// The child parses itself in its constructor; its IsBadEntry then marks
						// this extension bad and the child's text is logged.
						case "BarCodeScannerProvider":
							BarCodeScannerProviderEntry = new BarcodeScannerProvider(child);
							if (BarCodeScannerProviderEntry.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
							}
						break;

						case "LocalExperiencePack":
							LocalExperiencePackEntry = new LocalExperiencePack(child);
							if (LocalExperiencePackEntry.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
							}
						break;
					}
				}
				catch (Exception x)
				{
					IsBadEntry = true;

					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			}

			// Category is required; a missing or refused value flags the entry after both loops.
			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		private bool VerifyRequirements()
		{
			if (Category == null) return false;

			return true;
		}



	}
}
