/*
 * Models one file-type association entry of a package manifest. The constructor parses an XmlNode
 * into validated properties and child objects, CreateNode writes them back into a new document,
 * and DeepClone copies them. Parsing runs every value through the property setters, which keep the
 * old value when a validator rejects the new one. After each assignment the reader compares the
 * stored value with the input, and on any difference it sets IsBadEntry and logs the attribute or
 * element. CreateNode adds each namespace it needs to the shared NameSpaces list the first time
 * that namespace is used. SetVerbDefaultValue and the two HasClsid methods then edit or query the
 * parsed child objects.
 */
using RepackageMsix.IPackage.Desktop10;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
	/// <summary>
	/// An instance is either parsed from a node by the constructor or built empty from a null node
	/// and then filled through its properties. IsBadEntry records whether anything read was
	/// rejected, while the object keeps whatever parts were accepted.
	/// </summary>
	public class FileTypeAssociation
	{
		/// <summary>
		/// Set to true by a rejected attribute, a bad or unknown child, a caught exception or
		/// missing requirements during parsing. Only Clear resets it, and setting properties later
		/// does not change it.
		/// </summary>
		public bool IsBadEntry = false;
		/// <summary>
		/// Holds the text of XML comments found among the children, formatted by
		/// StaticClass.FormatComment. CreateNode writes them back as the last children of the
		/// element, so their original position among the siblings is not kept.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();

		// Required
		private string _Name;
		/// <summary>
		/// A null clears the name. A non-null value is stored lowercased only when
		/// Validate_NonEmpty_String accepts it; otherwise the previous value stays. For example,
		/// setting "Docs" stores "docs".
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set
			{
				if (value == null)
				{
					_Name = value;
					return;
				}

				if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
				{
					_Name = value.ToLower();
				}
			}
		}

		private string _DesiredView;
		/// <summary>
		/// Null always clears the field. Any other value is kept only when the validator accepts
		/// it, so a rejected value leaves the old one in place instead of throwing.
		/// </summary>
		public string DesiredView
		{
			get { return _DesiredView; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
				{
					_DesiredView = value;
				}
			}
		}
		private bool? _Desktop2_UseUrl;
		/// <summary>
		/// Three-state flag: null leaves the attribute out of the output, while true or false
		/// writes it in the desktop2 namespace.
		/// </summary>
		public bool? Desktop2_UseUrl
		{
			get { return _Desktop2_UseUrl; }
			set { _Desktop2_UseUrl = value; }
		}
		private bool? _Desktop2_AllowSilentDefaultTakeOver;
		public bool? Desktop2_AllowSilentDefaultTakeOver
		{
			get { return _Desktop2_AllowSilentDefaultTakeOver; }
			set { _Desktop2_AllowSilentDefaultTakeOver = value; }
		}
		private string _Desktop5_ThumbnailTypeOverlay;
		public string Desktop5_ThumbnailTypeOverlay
		{
			get { return _Desktop5_ThumbnailTypeOverlay; }
			set
			{
				// Image-file validation decides whether the value is accepted. A rejected value
				// leaves the earlier one in place, and the reader detects this by comparing after
				// the assignment.
				if (value == null || GeneralTypes.Statics.Validate_ImageFile_String(value))
				{
					_Desktop5_ThumbnailTypeOverlay = value;
				}
			}
		}
		private string _Uap8_Launch;
		public string Uap8_Launch
		{
			get { return _Uap8_Launch; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
				{
					_Uap8_Launch = value;
				}
			}
		}
		/// <summary>
		/// Required child: VerifyRequirements fails while this is null. The reader stores it only
		/// when the parsed SupportedFileTypes reports no bad entry.
		/// </summary>
		public SupportedFileTypes SupportedFileTypesList { get; set; }

		/// <summary>
		/// Backing field of DisplayName. Because it is public, writes to it skip the setter's
		/// checks, and DeepClone reads it directly.
		/// </summary>
		public string _DisplayName;
		public string DisplayName
		{
			get { return _DisplayName; }
			set
			{
				// && binds tighter than ||, so this accepts null, or a string that both passes
				// Validate_NonEmpty_String and has at most 256 characters. A 300-character name is
				// rejected and the old value is kept.
				if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) && value.Length <= 256)
				{
					_DisplayName = value;
				}
			}
		}
		private string _Logo;
		public string Logo
		{
			get { return _Logo; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_ImageFile_String(value))
				{
					_Logo = value;
				}
			}
		}
		/// <summary>
		/// The reader stores this even when its own parse reports a bad entry, unlike
		/// SupportedFileTypesList and EditFlags.
		/// </summary>
		public Uap4.KindMap Uap4_KindMap { get; set; }

		private string _InfoTip;
		public string InfoTip
		{
			get { return _InfoTip; }
			set
			{
				// A value that Validate_FTA_InfoTip_String rejects leaves the previous tip
				// unchanged.
				if (value == null || GeneralTypes.Statics.Validate_FTA_InfoTip_String(value))
				{
					_InfoTip = value;
				}
			}
		}
		/// <summary>
		/// Holds both the uap2 and uap3 verb lists that SetVerbDefaultValue walks.
		/// </summary>
		public Uap2.SupportedVerbs Uap2_SupportedVerbs { get; set; }
		/// <summary>
		/// These six handler children are the only ones HasClsidReference and HasClsidDefinition
		/// search. Like KindMap, each is kept even if its own parse reported a bad entry.
		/// </summary>
		public Desktop2.ThumbnailHandler Desktop2_ThumbnailHandler { get; set; }
		public Desktop2.DesktopPreviewHandler Desktop2_DesktopPreviewHandler { get; set; }
		public Desktop2.DesktopPropertyHandler Desktop2_DesktopPropertyHandler { get; set; }
		public Desktop2.OleClass Desktop2_OleClass { get; set; }
		public Desktop3.PropertyLists Desktop3_PropertyLists { get; set; }
		public IconHandler Desktop10_IconHandler { get; set; }
		/// <summary>
		/// The reader accepts an EditFlags element with or without a namespace prefix, and
		/// DeepClone shares this instance with the clone instead of cloning it.
		/// </summary>
		public EditFlags EditFlags { get; set; }
		/// <summary>
		/// Clear runs first, so every property starts at null. With a null node nothing is read and
		/// VerifyRequirements is not run, so an empty object has IsBadEntry false even though it
		/// lacks Name and SupportedFileTypesList.
		/// </summary>
		public FileTypeAssociation(XmlNode node)
		{
			Clear();

			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}
		/// <summary>
		/// Resets the object through the setters. Null passes every setter check, so each property
		/// ends up null. The comment list is emptied in place rather than replaced.
		/// </summary>
		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			// default properties
			Name = null;
			DesiredView = null;
			Desktop2_UseUrl = null;
			Desktop2_AllowSilentDefaultTakeOver = null;
			Desktop5_ThumbnailTypeOverlay = null;
			Uap8_Launch = null;

			DisplayName = null;
			Logo = null;
			InfoTip = null;

			EditFlags = null;

			// custom
			SupportedFileTypesList = null;
			Uap4_KindMap = null;
			Desktop2_ThumbnailHandler = null;
			Desktop2_DesktopPreviewHandler = null;
			Desktop2_DesktopPropertyHandler = null;
			Desktop2_OleClass = null;
			Desktop3_PropertyLists = null;
			Uap2_SupportedVerbs = null;
			Desktop10_IconHandler = null;
		}

		/// <summary>
		/// The clone starts from the null-node constructor, then each property is copied through
		/// its setter, so every value goes through validation again. Strings go through
		/// string.Clone and nested objects through their own DeepClone. XmlCommentList and
		/// IsBadEntry are not copied, so the clone has no comments and IsBadEntry false.
		/// </summary>
		public FileTypeAssociation DeepClone()
		{
			FileTypeAssociation nClone = new FileTypeAssociation(null);

			// Properties
			if (_Name != null) { nClone.Name = (string)_Name.Clone(); }
			if (_DesiredView != null) { nClone.DesiredView = (string)_DesiredView.Clone(); }
			// Nullable booleans are value types, so plain assignment copies them.
			nClone.Desktop2_UseUrl = Desktop2_UseUrl;
			nClone.Desktop2_AllowSilentDefaultTakeOver = Desktop2_AllowSilentDefaultTakeOver;
			if (_Desktop5_ThumbnailTypeOverlay != null) { nClone.Desktop5_ThumbnailTypeOverlay = (string)_Desktop5_ThumbnailTypeOverlay.Clone(); }
			if (_Uap8_Launch != null) { nClone.Uap8_Launch = (string)_Uap8_Launch.Clone(); }

			if (_DisplayName != null) { nClone.DisplayName = (string)_DisplayName.Clone(); }
			if (_Logo != null) { nClone.Logo = (string)_Logo.Clone(); }
			if (_InfoTip != null) { nClone.InfoTip = (string)_InfoTip.Clone(); }
			// The only child assigned by reference, so the clone and this object share one
			// EditFlags instance and a change made through either one shows in both.
			nClone.EditFlags = EditFlags;
			// Objects
			if (SupportedFileTypesList != null) { nClone.SupportedFileTypesList = SupportedFileTypesList.DeepClone(); }
			if (Uap2_SupportedVerbs != null) { nClone.Uap2_SupportedVerbs = Uap2_SupportedVerbs.DeepClone(); }

			if (Uap4_KindMap != null) { nClone.Uap4_KindMap = Uap4_KindMap.DeepClone(); }
			if (Desktop2_ThumbnailHandler != null) { nClone.Desktop2_ThumbnailHandler = Desktop2_ThumbnailHandler.DeepClone(); }
			if (Desktop2_DesktopPreviewHandler != null) { nClone.Desktop2_DesktopPreviewHandler = Desktop2_DesktopPreviewHandler.DeepClone(); }
			if (Desktop2_DesktopPropertyHandler != null) { nClone.Desktop2_DesktopPropertyHandler = Desktop2_DesktopPropertyHandler.DeepClone(); }
			if (Desktop2_OleClass != null) { nClone.Desktop2_OleClass = Desktop2_OleClass.DeepClone(); }
			if (Desktop3_PropertyLists != null) { nClone.Desktop3_PropertyLists = Desktop3_PropertyLists.DeepClone(); }
			if (Desktop10_IconHandler != null) { nClone.Desktop10_IconHandler = Desktop10_IconHandler.DeepClone(); }

			return nClone;
		}
		/// <summary>
		/// Asks each non-null handler child in turn and returns true at the first one that
		/// references the CLSID. Verbs, kind map, file types and edit flags are never consulted,
		/// and with no handlers the result is false.
		/// </summary>
		public bool HasClsidReference(string clsid)
		{
			if (Desktop2_ThumbnailHandler != null && Desktop2_ThumbnailHandler.HasClsidReference(clsid)) { return true; }
			if (Desktop2_DesktopPreviewHandler != null && Desktop2_DesktopPreviewHandler.HasClsidReference(clsid)) { return true; }
			if (Desktop2_DesktopPropertyHandler != null && Desktop2_DesktopPropertyHandler.HasClsidReference(clsid)) { return true; }
			if (Desktop2_OleClass != null && Desktop2_OleClass.HasClsidReference(clsid)) { return true; }
			if (Desktop3_PropertyLists != null && Desktop3_PropertyLists.HasClsidReference(clsid)) { return true; }
			if (Desktop10_IconHandler != null && Desktop10_IconHandler.HasClsidReference(clsid)) { return true; }
			return false;
		}
		/// <summary>
		/// Same order and early return as HasClsidReference, but it calls each handler's
		/// HasClsidDefinition instead. The two methods can give different answers for the same
		/// CLSID.
		/// </summary>
		public bool HasClsidDefinition(string clsid)
		{
			if (Desktop2_ThumbnailHandler != null && Desktop2_ThumbnailHandler.HasClsidDefinition(clsid)) { return true; }
			if (Desktop2_DesktopPreviewHandler != null && Desktop2_DesktopPreviewHandler.HasClsidDefinition(clsid)) { return true; }
			if (Desktop2_DesktopPropertyHandler != null && Desktop2_DesktopPropertyHandler.HasClsidDefinition(clsid)) { return true; }
			if (Desktop2_OleClass != null && Desktop2_OleClass.HasClsidDefinition(clsid)) { return true; }
			if (Desktop3_PropertyLists != null && Desktop3_PropertyLists.HasClsidDefinition(clsid)) { return true; }
			if (Desktop10_IconHandler != null && Desktop10_IconHandler.HasClsidDefinition(clsid)) { return true; }
			return false;
		}
		/// <summary>
		/// Builds the element in Node_Ns, the caller's namespace for the element itself, and adds
		/// its attributes and children. Each namespace the output needs is looked up by URI in
		/// NameSpaceDefinitions and added with a fixed prefix if absent, so the shared list grows
		/// as a side effect. Children are appended in a fixed order, with comments last.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Node_Ns)
		{
			// The uap namespace is resolved up front because the DisplayName, Logo and InfoTip
			// children are written in it even when Node_Ns is a different namespace.
			NameSpace nsUap = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			// This element is defined by these extension versions:
			// http://schemas.microsoft.com/appx/manifest/uap/windows10

			if (nsUap == null)
			{
				// Adding the entry and then searching again returns it, so nsUap is non-null from
				// here on. The same add-then-find step is repeated below for desktop2, desktop5
				// and uap8.
				NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
				nsUap = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode Node_FileTypeAssociation = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "FileTypeAssociation", Node_Ns.Value);
			// Attributes are written only for non-null properties, and Name and DesiredView carry
			// no namespace.
			if (Name != null)
			{
				XmlAttribute nAtt_Name = WriteManifestDoc.CreateAttribute("Name");
				nAtt_Name.Value = Name;
				Node_FileTypeAssociation.Attributes.Append(nAtt_Name);
			}
			if (DesiredView != null)
			{
				XmlAttribute nAtt_DesiredView = WriteManifestDoc.CreateAttribute("DesiredView");
				nAtt_DesiredView.Value = DesiredView;
				Node_FileTypeAssociation.Attributes.Append(nAtt_DesiredView);
			}
			if (Desktop2_UseUrl != null)
			{
				// Initialize the Namespace
				NameSpace nsDesktop2 = NameSpaceDefinitions.FindByUrl(Desktop2.DeclareNameSpace.uri);
				if (nsDesktop2 == null)
				{
					// desktop2 is registered lazily, so its prefix enters NameSpaceDefinitions
					// here only when one of its attributes is actually written.
					NameSpaceDefinitions.AddToList("desktop2", Desktop2.DeclareNameSpace.uri);
					nsDesktop2 = NameSpaceDefinitions.FindByUrl(Desktop2.DeclareNameSpace.uri);
				}

				// Creating the attribute with nsDesktop2's key and URI makes the document emit it
				// as a prefixed desktop2 attribute.
				XmlAttribute nAtt_Desktop = WriteManifestDoc.CreateAttribute(nsDesktop2.Key, "UseUrl", nsDesktop2.Value);
				// ToString on the nullable bool gives "True" or "False", and lowering it yields
				// the "true" or "false" form written to the manifest.
				nAtt_Desktop.Value = Desktop2_UseUrl.ToString().ToLower();
				Node_FileTypeAssociation.Attributes.Append(nAtt_Desktop);
			}
			if (Desktop2_AllowSilentDefaultTakeOver != null)
			{
				// Initialize the Namespace
				NameSpace nsDesktop2 = NameSpaceDefinitions.FindByUrl(Desktop2.DeclareNameSpace.uri);
				if (nsDesktop2 == null)
				{
					NameSpaceDefinitions.AddToList("desktop2", Desktop2.DeclareNameSpace.uri);
					nsDesktop2 = NameSpaceDefinitions.FindByUrl(Desktop2.DeclareNameSpace.uri);
				}

				XmlAttribute nAtt_Desktop = WriteManifestDoc.CreateAttribute(nsDesktop2.Key, "AllowSilentDefaultTakeOver", nsDesktop2.Value);
				nAtt_Desktop.Value = Desktop2_AllowSilentDefaultTakeOver.ToString().ToLower();
				Node_FileTypeAssociation.Attributes.Append(nAtt_Desktop);
			}
			if (Desktop5_ThumbnailTypeOverlay != null)
			{
				// Initialize the Namespace
				NameSpace nsDesktop5 = NameSpaceDefinitions.FindByUrl(Desktop5.DeclareNameSpace.uri);
				if (nsDesktop5 == null)
				{
					NameSpaceDefinitions.AddToList("desktop5", Desktop5.DeclareNameSpace.uri);
					nsDesktop5 = NameSpaceDefinitions.FindByUrl(Desktop5.DeclareNameSpace.uri);
				}

				XmlAttribute nAtt_Desktop = WriteManifestDoc.CreateAttribute(nsDesktop5.Key, "ThumbnailTypeOverlay", nsDesktop5.Value);
				nAtt_Desktop.Value = Desktop5_ThumbnailTypeOverlay;
				Node_FileTypeAssociation.Attributes.Append(nAtt_Desktop);
			}
			if (Uap8_Launch != null)
			{
				// Initialize the Namespace
				NameSpace nsUap8 = NameSpaceDefinitions.FindByUrl(Uap8.DeclareNameSpace.uri);
				if (nsUap8 == null)
				{
					NameSpaceDefinitions.AddToList("uap8", Uap8.DeclareNameSpace.uri);
					nsUap8 = NameSpaceDefinitions.FindByUrl(Uap8.DeclareNameSpace.uri);
				}

				XmlAttribute nAtt_Uap = WriteManifestDoc.CreateAttribute(nsUap8.Key, "Launch", nsUap8.Value);
				nAtt_Uap.Value = Uap8_Launch;
				Node_FileTypeAssociation.Attributes.Append(nAtt_Uap);
			}


			// Children
			if (SupportedFileTypesList != null)
			{
				// Nested objects build their own elements and add any namespaces they need to the
				// same shared list.
				XmlNode Node_SupportedFileTypes = SupportedFileTypesList.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_SupportedFileTypes);
			}
			if (DisplayName != null)
			{
				// Written with nsUap regardless of Node_Ns, which is why nsUap had to be set up
				// before any child was added.
				XmlNode Node_DisplayName = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsUap.Key, "DisplayName", nsUap.Value);
				Node_DisplayName.InnerText = DisplayName;
				Node_FileTypeAssociation.AppendChild(Node_DisplayName);
			}
			if (Logo != null)
			{
				XmlNode Node_Logo = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsUap.Key, "Logo", nsUap.Value);
				Node_Logo.InnerText = Logo;
				Node_FileTypeAssociation.AppendChild(Node_Logo);
			}
			if (Uap4_KindMap != null)
			{
				XmlNode Node_KindMap = Uap4_KindMap.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_KindMap);
			}
			if (Uap2_SupportedVerbs != null)
			{
				// Registers uap2 before SupportedVerbs.CreateNode runs, if no entry for its URI
				// exists yet.
				if (NameSpaceDefinitions.FindByUrl(Uap2.DeclareNameSpace.uri) == null)
				{
					NameSpaceDefinitions.AddToList("uap2", Uap2.DeclareNameSpace.uri);
					NameSpace nsUap2 = NameSpaceDefinitions.FindByUrl(Uap2.DeclareNameSpace.uri);
				}

				XmlNode Node_Uap2_SupportedVerbs = Uap2_SupportedVerbs.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_Uap2_SupportedVerbs);
			}
			if (InfoTip != null)
			{
				XmlNode Node_InfoTip = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsUap.Key, "InfoTip", nsUap.Value);
				Node_InfoTip.InnerText = InfoTip;
				Node_FileTypeAssociation.AppendChild(Node_InfoTip);
			}
			if (EditFlags != null)
			{
				XmlNode Node_EditFlags = EditFlags.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_EditFlags);
			}

			// Definitions Module.
			// ProgId Things
			if (Desktop2_ThumbnailHandler != null)
			{
				// The handler children follow the simpler children in a fixed order: thumbnail,
				// preview, property, OLE class, property lists, icon.
				XmlNode Node_ThumbnailHandler = Desktop2_ThumbnailHandler.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_ThumbnailHandler);
			}
			if (Desktop2_DesktopPreviewHandler != null)
			{
				XmlNode Node_DesktopPreviewHandler = Desktop2_DesktopPreviewHandler.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_DesktopPreviewHandler);
			}
			if (Desktop2_DesktopPropertyHandler != null)
			{
				XmlNode Node_DesktopPropertyHandler = Desktop2_DesktopPropertyHandler.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_DesktopPropertyHandler);
			}
			if (Desktop2_OleClass != null)
			{
				XmlNode Node_OleClass = Desktop2_OleClass.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_OleClass);
			}
			if (Desktop3_PropertyLists != null)
			{
				XmlNode Node_PropertyLists = Desktop3_PropertyLists.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_PropertyLists);
			}
			if (Desktop10_IconHandler != null)
			{
				XmlNode Node_IconHandler = Desktop10_IconHandler.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				Node_FileTypeAssociation.AppendChild(Node_IconHandler);
			}

			// Each stored comment is appended after every other child, so comments read from
			// anywhere inside the element end up at its end on output.
			if (XmlCommentList != null)
			{
				foreach (var comment in XmlCommentList)
				{
					XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
					Node_FileTypeAssociation.AppendChild(xmlComment);
				}
			}

			return Node_FileTypeAssociation;
		}
		/// <summary>
		/// Sets the Extensible Application Association Default flag associated with a verb.
		/// This implies that the uap2 and uap3 entries are points to a verb on this FTA.
		/// </summary>
		/// <returns>false == could not find verb. not applicable</returns>
		public bool SetVerbDefaultValue(string verb, bool value)
		{
			// Let's set the Default Value with some additional constraints
			// If we are adding true , then set all remaining to false.
			// If we are adding false, then do nothing, because we expect a remaining one to have been set to true somehow.

			bool bFound = false;
			// Matching against verb is case-insensitive because both sides go through ToLower. The
			// method returns false when Uap2_SupportedVerbs is null or when no verb in either list
			// has that text. verb must be non-null whenever a verb with non-null text exists,
			// because verb.ToLower would throw.
			bool bValue = value;

			if (Uap2_SupportedVerbs != null)
			{

				if (Uap2_SupportedVerbs.Uap2_Verbs != null)
				{
					// Only the first matching verb in this list gets the new value, because the
					// break stops there. A second verb with the same text keeps its old flag.
					foreach (var item in Uap2_SupportedVerbs.Uap2_Verbs)
					{
						if (item.ValueAsText != null)
						{
							if (item.ValueAsText.ToLower().Equals(verb.ToLower()))
							{
								item.Uap7_Default = value;
								bFound = true;
								break;
							}
						}
					}

					if (bValue)
					{
						// set the other vals to false
						foreach (var item in Uap2_SupportedVerbs.Uap2_Verbs)
						{
							// Verbs with null text count as non-matching and are cleared. Verbs
							// that share the target text are skipped and keep their flags.
							if (item.ValueAsText == null || !item.ValueAsText.ToLower().Equals(verb.ToLower()))
							{
								item.Uap7_Default = false;
							}
						}
					}
				}
				// The uap3 list gets the same treatment on its own, so with value true a match in
				// the uap2 list still clears every non-matching uap3 verb. Example: uap2 [open,
				// edit] and uap3 [print] with SetVerbDefaultValue("open", true) leaves open true
				// and both edit and print false.
				if (Uap2_SupportedVerbs.Uap3_Verbs != null)
				{
					foreach (var item in Uap2_SupportedVerbs.Uap3_Verbs)
					{
						if (item.ValueAsText != null)
						{
							if (item.ValueAsText.ToLower().Equals(verb.ToLower()))
							{
								item.Uap7_Default = value;
								bFound = true;
								break;
							}
						}
					}

					if (bValue)
					{
						// set the other vals to false
						foreach (var item in Uap2_SupportedVerbs.Uap3_Verbs)
						{
							if (item.ValueAsText == null || !item.ValueAsText.ToLower().Equals(verb.ToLower()))
							{
								item.Uap7_Default = false;
							}
						}
					}
				}


				// we are adding a true, and ensureing all others are false.
				// trust that we are adding false properly
				bool bAlreadyFoundOne = false;
				// Final pass over both lists, uap2 before uap3: the first verb still flagged true
				// keeps its flag and every later true is reset, so at most one default survives.
				// With value false this pass removes extra defaults. If open and print were both
				// true and edit is set false, print is reset and open stays.
				if (Uap2_SupportedVerbs.Uap2_Verbs != null)
				{
					// set the other vals to false
					foreach (var item in Uap2_SupportedVerbs.Uap2_Verbs)
					{
						if (item.Uap7_Default == true)
						{
							if (bAlreadyFoundOne)
							{
								item.Uap7_Default = false;
							}
							bAlreadyFoundOne = true;
						}
					}
				}
				if (Uap2_SupportedVerbs.Uap3_Verbs != null)
				{
					// set the other vals to false
					foreach (var item in Uap2_SupportedVerbs.Uap3_Verbs)
					{
						if (item.Uap7_Default == true)
						{
							if (bAlreadyFoundOne)
							{
								item.Uap7_Default = false;
							}
							bAlreadyFoundOne = true;
						}
					}
				}
			}

			// bFound is true if either list had a match, even when the final pass reset that
			// match's flag. For example, when both lists contain the verb, only the uap2 one stays
			// true.
			return bFound;
		}
		//=====================
		private void ReadInXmlNodeData(XmlNode node)
		{
			// Iterate Attributes of node.
			// ==========================
			// Read out the attributes
			foreach (XmlAttribute item in node.Attributes)
			{
				// Each attribute has its own try, so an exception marks the entry bad and is
				// logged, but the remaining attributes are still read.
				try
				{
					// The switch uses the name without its prefix. The prefixed cases below check
					// the prefix separately, using the full item.Name.
					string attributeName = GeneralTypes.Statics.Trim_NS(item.Name);

					switch (attributeName)
					{
						// Assign the values that require some validation of the input.
						//============================================================
						case "Name":
							Name = item.Value;
							// Comparing the input with the stored value catches both outcomes of
							// the setter: a rejected value, where the old one is kept, and a
							// changed one. Because Name lowercases, "MyType" is stored as "mytype"
							// and also sets IsBadEntry.
							if (!item.Value.Equals(Name))
							{
								// If the property validation changed the value, then flag that the desired input was bad.
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
							}
							break;
						case "DesiredView":
							DesiredView = item.Value;
							if (!item.Value.Equals(DesiredView))
							{
								// If the property validation changed the value, then flag that the desired input was bad.
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
							}
							break;
						case "UseUrl":
							// Only the form prefix:UseUrl with the desktop2 prefix is accepted. An
							// unprefixed UseUrl, a name with two colons, or another prefix each
							// mark the entry bad and leave the property unset. Only the
							// attribute's prefix is lowercased before the comparison.
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop2.DeclareNameSpace.prefix))
									{
										// The result of Convert_To_Boolean is stored without the
										// compare-after-assign check used for the string
										// properties.
										Desktop2_UseUrl = GeneralTypes.Statics.Convert_To_Boolean(item.Value);
									}
									else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
								}
								else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							}
							else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							break;
						case "AllowSilentDefaultTakeOver":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop2.DeclareNameSpace.prefix))
									{
										Desktop2_AllowSilentDefaultTakeOver = GeneralTypes.Statics.Convert_To_Boolean(item.Value);
									}
									else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
								}
								else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							}
							else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							break;
						case "ThumbnailTypeOverlay":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop5.DeclareNameSpace.prefix))
									{
										// Same prefix rule with desktop5, plus the
										// compare-after-assign check because this setter validates
										// the image path.
										Desktop5_ThumbnailTypeOverlay = item.Value;
										if (!item.Value.Equals(Desktop5_ThumbnailTypeOverlay))
										{
											// If the property validation changed the value, then flag that the desired input was bad.
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
										}
									} else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
								}
								else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							}
							else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							break;
						case "Launch":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Uap8.DeclareNameSpace.prefix))
									{
										// The uap8 prefix is required, and a value the setter
										// rejects differs from the input and is flagged.
										Uap8_Launch = item.Value;
										if (!item.Value.Equals(Uap8_Launch))
										{
											// If the property validation changed the value, then flag that the desired input was bad.
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
										}
									} else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
								}
								else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							}
							else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							break;
						// Unrecognized attributes are ignored without marking the entry bad,
						// unlike unknown child elements below.
						default:
							//nothing to do.  variable wasn't needed.
							break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}


			// Iterate Elements of node.
			// ==========================
			// Read out the Elements
			foreach (XmlNode item in node.ChildNodes)
			{
				// Children are parsed one at a time, each under its own try, in the same way as
				// the attribute loop.
				try
				{
					string nodeName = GeneralTypes.Statics.Trim_NS(item.Name);

					//############################################################################
					switch (nodeName)
					{
						// Assign the values that require some validation of the input.
						//============================================================
						case "#comment":
							// Comment nodes carry the name "#comment". Their text is kept so that
							// CreateNode can write them again.
							XmlCommentList.Add(Statics.StaticClass.FormatComment(item.InnerText));
							break;
						case "DisplayName":
							{
								// A null result from Help_GetValueString is treated as bad in its
								// own right. The DisplayName setter accepts null, so the
								// comparison alone would not catch it.
								string tmp = GeneralTypes.Statics.Help_GetValueString(item);
								DisplayName = tmp;
								if (tmp == null || (tmp != null && !tmp.Equals(DisplayName)))
								{
									// If the property validation changed the value, then flag that the desired input was bad.
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
								}
							}
							break;
						case "Logo":
							{
								string tmp = GeneralTypes.Statics.Help_GetValueString(item);
								Logo = tmp;
								if (tmp == null || (tmp != null && !tmp.Equals(Logo)))
								{
									// If the property validation changed the value, then flag that the desired input was bad.
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
								}
							}
							break;
						case "InfoTip":
							{
								string tmp = GeneralTypes.Statics.Help_GetValueString(item);
								InfoTip = tmp;
								if (tmp == null || (tmp != null && !tmp.Equals(InfoTip)))
								{
									// If the property validation changed the value, then flag that the desired input was bad.
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
								}
							}
							break;
						case "EditFlags":
							// A bad EditFlags child is dropped instead of stored, which leaves
							// EditFlags at its previous value.
							EditFlags temp_EditFlags = new EditFlags(item);
							if (temp_EditFlags.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
							}
							else
							{
								EditFlags = temp_EditFlags;
							}
							break;
						case "SupportedFileTypes":
							// A prefixed SupportedFileTypes must use this namespace's own prefix,
							// and an unprefixed one is also accepted. In both cases a bad parse is
							// dropped, which then also makes VerifyRequirements fail.
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(DeclareNameSpace.prefix))
									{
										SupportedFileTypes temp_SupportedFileTypes = new SupportedFileTypes(item);
										if (temp_SupportedFileTypes.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
										}
										else
										{
											SupportedFileTypesList = temp_SupportedFileTypes;
										}
									} else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
								} else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value); }
							} else
							{
								SupportedFileTypes temp_SupportedFileTypes = new SupportedFileTypes(item);
								if (temp_SupportedFileTypes.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
								}
								else
								{
									SupportedFileTypesList = temp_SupportedFileTypes;
								}
							}
							break;

						// Defaults
						case "KindMap":
							// KindMap and the handler cases below require their namespace prefix.
							// They store the child before checking it, so a bad child stays
							// attached and CreateNode will write it. These cases log InnerXml
							// instead of Value.
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Uap4.DeclareNameSpace.prefix))
									{
										Uap4_KindMap = new Uap4.KindMap(item);
										if (Uap4_KindMap.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "ThumbnailHandler":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop2.DeclareNameSpace.prefix))
									{
										// A repeated ThumbnailHandler replaces the earlier one,
										// and the same holds for the other handler children and
										// KindMap.
										Desktop2_ThumbnailHandler = new Desktop2.ThumbnailHandler(item);
										if (Desktop2_ThumbnailHandler.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "DesktopPreviewHandler":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop2.DeclareNameSpace.prefix))
									{
										Desktop2_DesktopPreviewHandler = new Desktop2.DesktopPreviewHandler(item);
										if (Desktop2_DesktopPreviewHandler.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "DesktopPropertyHandler":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop2.DeclareNameSpace.prefix))
									{
										Desktop2_DesktopPropertyHandler = new Desktop2.DesktopPropertyHandler(item);
										if (Desktop2_DesktopPropertyHandler.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "OleClass":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop2.DeclareNameSpace.prefix))
									{
										Desktop2_OleClass = new Desktop2.OleClass(item);
										if (Desktop2_OleClass.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "PropertyLists":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop3.DeclareNameSpace.prefix))
									{
										Desktop3_PropertyLists = new Desktop3.PropertyLists(item);
										if (Desktop3_PropertyLists.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "SupportedVerbs":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Uap2.DeclareNameSpace.prefix))
									{
										// SupportedVerbs itself is accepted only with the uap2
										// prefix.
										Uap2_SupportedVerbs = new Uap2.SupportedVerbs(item);
										if (Uap2_SupportedVerbs.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						case "IconHandler":
							if (item.Name.Contains(":"))
							{
								string[] arr = item.Name.Split(Convert.ToChar(":"));
								if (arr.Count() == 2)
								{
									if (arr[0].ToLower().Equals(Desktop10.DeclareNameSpace.prefix))
									{
										Desktop10_IconHandler = new Desktop10.IconHandler(item);
										if (Desktop10_IconHandler.IsBadEntry)
										{
											IsBadEntry = true;
											RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
										}
									} else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
									}
								} else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
								}
							} else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
							}
							break;
						default:
							// Unexpected element encountered
							IsBadEntry = true;
							// Any child whose name is not listed is flagged as unknown instead of
							// being skipped silently.
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
							break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			// Runs after both loops, so it sees everything that was assigned. A bad
			// SupportedFileTypes was never stored, so it also triggers this failure.
			if (!VerifyRequirements())
			{
				// Missing required items.
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		/// <summary>
		/// There are requirements that must be met for this element to be defined... This checks those.
		/// </summary>
		private bool VerifyRequirements()
		{
			// Only Name and SupportedFileTypesList are required. DisplayName, Logo, InfoTip and
			// all handlers are optional here. Name is null when the attribute was absent or the
			// validator rejected it.
			if (Name == null)
			{
				return false;
			}
			if (SupportedFileTypesList == null)
			{
				return false;
			}
			return true;
		}
	}
}
