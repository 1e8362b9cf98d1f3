/*
 * Models a uap2 WebAccountProvider element: five string attributes, a list of ManagedUrls children
 * and any XML comments. ReadInXmlNodeData assigns each attribute through a validating setter. It
 * marks the provider bad when a stored value differs from the XML, when a name is unknown, when a
 * child has problems or is unknown, or when Url or BackgroundEntryPoint is missing. CreateNode
 * writes the attributes and ManagedUrls children back and registers the uap2 and uap10 namespaces
 * as needed. DeepClone and the clsid queries both walk the ManagedUrls list.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.IPackage.Uap2
{
	public class WebAccountProvider
	{
		//
		//	Requirements for Creation: 
		//		(all)		can not be null, must pass and have valid string pattern
		//
		public bool IsBadEntry;


		public string Url
		{
			get { return _Url; }

			set
			{
				// Null clears the Url. A non-null URL that fails validation is dropped without an
				// error and the previous value remains.
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_WebAccountProviderUrl_String(value)))

				{ _Url = value; }
			}
		}

		private string _Url; // REQUIRED


		public string BackgroundEntryPoint
		{
			get { return _BackgroundEntryPoint; }

			set
			{
				// Checked with the entry-point validator, not the non-empty check that DisplayName
				// and DisplayPurpose use.
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_EntryPoint_String(value)))
				{ _BackgroundEntryPoint = value; }
			}
		}
		private string _BackgroundEntryPoint;


		public string DisplayName
		{
			get { return _DisplayName; }

			set
			{
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{ _DisplayName = value; }
			}
		}
		private string _DisplayName; // OPTIONAL



		public string DisplayPurpose
		{
			get { return _DisplayPurpose; }

			set
			{
				if ((value == null) ||
				(GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{ _DisplayPurpose = value; }
			}
		}
		private string _DisplayPurpose; // OPTIONAL

		public string Square44x44Logo
		{
			get { return _Square44x44Logo; }

			set
			{
				// Checked with the image-file validator; a rejected path leaves the old value.
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_ImageFile_String(value)))
				{ _Square44x44Logo = value; }
			}
		}
		private string _Square44x44Logo;    // OPTIONAL

		/// <summary>
		/// Filled from comment children during parsing.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();
		/// <summary>
		/// Holds only ManagedUrls children that parsed without problems.
		/// </summary>
		public List<ManagedUrls> ManagedUrlsList { get; set; } = new List<ManagedUrls>();

		//
		// For deep cloning
		//
		public WebAccountProvider(System.Xml.XmlNode node)
		{
			// Clear runs first, so a null node, as DeepClone passes, gives an empty provider.
			Clear();

			if (node != null)
			{ ReadInXmlNodeData(node); }
		}
		public void Clear()
		{
			IsBadEntry = false;

			// The lists are emptied in place rather than replaced.
			XmlCommentList.Clear();

			Url = null;
			BackgroundEntryPoint = null;
			DisplayName = null;
			DisplayPurpose = null;
			Square44x44Logo = null;

			ManagedUrlsList.Clear();
		}

		public WebAccountProvider DeepClone()
		{
			// The five string attributes and a copy of each ManagedUrls child are carried into
			// the clone. Comments and the bad-entry flag are not.
			WebAccountProvider Clone = new Uap2.WebAccountProvider(null);

			if (_Url != null)
			{ Clone.Url = (string)_Url.Clone(); }

			if (_BackgroundEntryPoint != null)
			{ Clone.BackgroundEntryPoint = (string)_BackgroundEntryPoint.Clone(); }

			if (_DisplayName != null)
			{ Clone.DisplayName = (string)_DisplayName.Clone(); }

			if (_DisplayPurpose != null)
			{ Clone.DisplayPurpose = (string)_DisplayPurpose.Clone(); }

			if (_Square44x44Logo != null)
			{ Clone.Square44x44Logo = (string)_Square44x44Logo.Clone(); }

			// Each ManagedUrls child is deep-cloned, so no child instance is shared between
			// original and clone.
			foreach (ManagedUrls ManagedUrlsItem in ManagedUrlsList)
			{ Clone.ManagedUrlsList.Add(ManagedUrlsItem.DeepClone()); }

			return Clone;
		}


		// when Clsid
		public bool HasClsidReference(string clsid)
		{
			// True as soon as any ManagedUrls child reports the clsid; false for an empty list.
			foreach (ManagedUrls ManagedUrlsItem in ManagedUrlsList)
			{
				if (ManagedUrlsItem.HasClsidReference(clsid))
				{ return true; }
			}

			return false;
		}


		// for Clsid
		public bool HasClsidDefinition(string clsid)
		{
			// Same walk, asking each ManagedUrls child whether it defines the clsid.
			foreach (ManagedUrls ManagedUrlsItem in ManagedUrlsList)
			{
				if (ManagedUrlsItem.HasClsidDefinition(clsid))
				{ return true; }
			}

			return false;
		}


		//
		// Generate Manifest file
		//
		public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// Finds or registers the uap2 namespace, then fetches it again so the element is
			// always created with a prefix and URI.
			NameSpace CurrentNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (CurrentNameSpace == null)
			{
				NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
				CurrentNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			System.Xml.XmlNode MyRoot = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, CurrentNameSpace.Key, "WebAccountProvider", CurrentNameSpace.Value);


			// uap10 is registered in the namespace list even though no attribute written here uses
			// it.
			if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri) == null)
			{ NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri); }



			// Each attribute is written without a prefix and only when set, in the fixed order
			// Url, BackgroundEntryPoint, DisplayName, DisplayPurpose, Square44x44Logo.
			if (Url != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("Url");
				AttributeItem.Value = Url;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (BackgroundEntryPoint != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("BackgroundEntryPoint");
				AttributeItem.Value = BackgroundEntryPoint;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (DisplayName != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("DisplayName");
				AttributeItem.Value = DisplayName;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (DisplayPurpose != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("DisplayPurpose");
				AttributeItem.Value = DisplayPurpose;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (Square44x44Logo != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("Square44x44Logo");
				AttributeItem.Value = Square44x44Logo;
				MyRoot.Attributes.Append(AttributeItem);
			}



			if (ManagedUrlsList != null)
			{
				// Each ManagedUrls child writes its own node, and the nodes are appended in list
				// order.
				foreach (var Item in ManagedUrlsList)
				{
					var Node = Item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					MyRoot.AppendChild(Node);
				}
			}


			return MyRoot;
		}


		private void ReadInXmlNodeData(System.Xml.XmlNode node)
		{
			// Read Attributes
			foreach (System.Xml.XmlAttribute AttribItem in node.Attributes)
			{
				try
				{
					// Attribute names are matched after Trim_NS. Each attribute gets its own try,
					// so one failure does not stop the others.
					switch (GeneralTypes.Statics.Trim_NS(AttribItem.Name))
					{
						case "Url":
							// Assign, then compare: a Url that fails validation leaves Url null,
							// so Equals fails, a bad value is logged and the provider is marked
							// bad. The requirement check at the end then also reports it as
							// missing.
							Url = AttribItem.Value;

							if (!AttribItem.Value.Equals(Url))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;


						case "BackgroundEntryPoint":
							// The same check applies to the other four attributes, each against
							// its own validator.
							BackgroundEntryPoint = AttribItem.Value;

							if (!AttribItem.Value.Equals(BackgroundEntryPoint))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;


						case "DisplayName":
							DisplayName = AttribItem.Value;

							if (!AttribItem.Value.Equals(DisplayName))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;


						case "DisplayPurpose":
							DisplayPurpose = AttribItem.Value;

							if (!AttribItem.Value.Equals(DisplayPurpose))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;


						case "Square44x44Logo":
							Square44x44Logo = AttribItem.Value;

							if (!AttribItem.Value.Equals(Square44x44Logo))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;


						default:
							// Any attribute not listed above marks the provider bad and is logged,
							// and parsing continues.
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(AttribItem.Name, AttribItem.Value, node.Name);
							break;
					}
				}
				catch (Exception ex)
				{
					// An exception on one attribute is logged and marks the provider bad; the loop
					// moves on.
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
						case "#comment":
							// ADD comments
							XmlCommentList.Add(Statics.StaticClass.FormatComment(ChildItem.InnerText));
							break;

						// Children named ManagedUrls are parsed as ManagedUrls. A child
						// with problems is left out of the list and marks this provider bad
						// instead.
						case "ManagedUrls":
							ManagedUrls Urls = new ManagedUrls(ChildItem);
							if (Urls.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildItem.Name, ChildItem.InnerXml);
							}
							else
							{
								ManagedUrlsList.Add(Urls);
							}

							break;


						default:
							// Any child other than a comment or ManagedUrls, including text, is
							// reported as unknown and marks the provider bad.
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, ChildItem.Name);
							break;
					}
				}
				catch (Exception ex)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}


			// Runs after both loops, so a required attribute that was absent or rejected shows up
			// here.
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
			// url
			if ((Url == null) ||

				// BackgroundEntryPoint
				(BackgroundEntryPoint == null))

			{ return false; }


			// Only Url and BackgroundEntryPoint are required. DisplayName, DisplayPurpose,
			// Square44x44Logo and the ManagedUrls list may be empty.
			return true;
		}
	}
}
