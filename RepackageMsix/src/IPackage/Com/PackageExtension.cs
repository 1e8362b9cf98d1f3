using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
	/// <summary>
	/// The COM extension element: Category plus its ComInterface children, layered on the shared
	/// extension base.
	/// </summary>
	public class PackageExtension : PackageExtensionBase
	{
		// Esrtandard base site element

		// attributes
		private string _Category;
		public string Category
		{
			get { return _Category; }
			set { if (value is null || GeneralTypes.Statics.Validate_PackageExtensionCategory_Com_String(value)) _Category = value; }
		}

		// attributes - done

		//elements
		public List<ComInterface> ComInterfaces { get; set; } = new List<ComInterface>();

		//elements - done



		public PackageExtension(XmlNode node)
		{
			Clear();
			if (node != null)
			{
				// The override starts by calling the base reader, so the base parse runs once per
				// node.
				ReadInXmlNodeData(node);
			}
		}

		public override void Clear()
		{
			base.Clear();
			Category = null;
			ComInterfaces.Clear();
		}

		public PackageExtension DeepClone()
		{
			// Clone copies the base part; this class then adds its own Category and a deep copy of
			// each interface.
			var NewObj = (PackageExtension)Clone();
			if (_Category != null) NewObj.Category = (string)_Category.Clone();
			foreach (var item in ComInterfaces)
			{
				NewObj.ComInterfaces.Add(item.DeepClone());
			}
			return NewObj;
		}

		// ------------------------------- Generate This Elements XML Output ---------------------------------
		// Depends upon the very well documented use case that the WriteManifestDoc, NameSpaces, and NamesSpace objects already exist.
		// The Node_Ns already exists inside of NameSpaceDefinitions. THIS is how the element is attached to a proper prefix. One for
		// the application, one for com, one for uap, uap10, etc.
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			var Node_NsCom = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (Node_NsCom is null) { NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri); Node_NsCom = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

			var comextension = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_NsCom.Key, "Extension", Node_NsCom.Value);

			if (Category != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("Category");
				attrib.Value = Category;
				_ = comextension.Attributes.Append(attrib);
			}

			// Base content is added before the interfaces, so shared children come first in the
			// output.
			AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, Node_NsCom, comextension);

			foreach (var item in ComInterfaces)
			{
				var comxmlnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				comextension.AppendChild(comxmlnode);
			}
			return comextension;
		}


		public bool IsTypelibDefined(string typelib)
		{
			if (typelib != null)
			{
				string lGuid = typelib;
				// Strips surrounding braces, e.g. "{1234}" becomes "1234"; it assumes a closing
				// brace whenever an opening one is present.
				if (typelib.StartsWith("{")) lGuid = typelib.Substring(1, typelib.Length - 2);

				// A null Category is treated as not matching.
				if (Category != null && Category.Equals("windows.comInterface"))
				{
					foreach (var item in ComInterfaces)
					{
						if (item.IsTypelibDefined(lGuid)) return true;
					}
				}
			}
			return false;
		}

		public ProxyStub FindProxyStubByIid(string Iid)
		{
			foreach (var item in ComInterfaces)
			{
				foreach (var proxyitem in item.ProxyStubList)
				{
					// Case-insensitive IID match; returns the first proxy stub found across all
					// interfaces.
					if (proxyitem.BaseClass.Id.Equals(Iid, StringComparison.OrdinalIgnoreCase))
					{
						return proxyitem;
					}
				}
			}
			return null;
		}


		public override void ReadInXmlNodeData(XmlNode node)
		{
			base.ReadInXmlNodeData(node);

			foreach (XmlAttribute attra in node.Attributes) // If any element attribute's prefix is unknown, it is because namespace was not declared, and this is inside wrong XmlElement.
			{
				try
				{
					// Unlike the other readers, the raw name is compared, so a prefixed Category
					// attribute is not matched. Other attributes are left to the base reader and
					// not flagged here.
					switch (attra.Name)
					{
						case "Category": Category = attra.Value; if (!attra.Value.Equals(Category)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attra.Name, attra.Value); } break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			foreach (XmlNode childnode in node.ChildNodes)
			{
				try
				{
					// Children other than ComInterface are ignored here without being flagged.
					if (childnode.Name.Trim_NS() == "ComInterface")
					{
						ComInterface val = null;
						var split = childnode.Name.Split(':');
						if (split.Count() == 2)
						{
							if (split[0].ToLower().Equals(DeclareNameSpace.prefix)) val = new ComInterface(childnode);
							else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml); }
						}
						else val = new ComInterface(childnode);

						if (val != null)
						{
							if (val.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml); }
							else if (ComInterfaces.Count > 1000) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name); }
							else ComInterfaces.Add(val);
						}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, childnode.Name);
				}
			}
			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}


		// INTERNAL - PARSE - Verify requirements are met. DO NOT FIX HERE.
		private bool VerifyRequirements()
		{
			// Checked after the loop; the add guard above keeps the count at most 1001, which this
			// still rejects.
			if (ComInterfaces.Count > 1000) return false;
			return true;
		}
	}
}
