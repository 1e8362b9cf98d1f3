/*
 * Models a uap2 Verb element: its inner text, an Id, optional Extended and uap7 Default flags, and
 * four optional rescap3 DDE attributes. Every string property validates in its setter and keeps
 * its old value when it rejects an input. ReadInXmlNodeData detects a rejection by comparing the
 * stored value with the XML and marks the Verb bad on any mismatch. Unknown attributes or child
 * elements, exceptions, and a missing text or Id also set IsBadEntry, which only Clear resets.
 * CreateNode writes the element back and registers the uap2, uap7 and rescap3 namespaces when
 * first needed.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.IPackage.Uap2
{
	public class Verb
	{
		//
		//	Requirements for Creation: 
		//		(all)		can not be null, must pass and have valid string pattern
		//
		public string ValueAsText
		{
			get
			{ return _ValueAsText; }

			set
			{
				// A non-null input must be non-empty and is passed through CleanupVerbId. Only the
				// cleaned result is validated and stored, so the stored text can differ from what
				// was assigned. Null always clears it.
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{
					string ResultantString = Statics.StaticClass.CleanupVerbId(value);
					if (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(ResultantString))
					{ _ValueAsText = ResultantString; }
				}
			}
		}

		private string _ValueAsText;   // REQUIRED


		public string Id
		{
			get { return _Id; }

			set
			{
				// Unlike ValueAsText, Id is validated as given, with no cleanup step; null clears
				// it.
				if ((value == null) ||
				  (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(value)))
				{ _Id = value; }
			}
		}

		private string _Id;   // REQUIRED



		//	"To indicate whether it is an extended verb. Extended verbs are verbs that should only be
		//	displayed subject to a condition, such as the presence of a modifier key (for example, CTRL
		//	or shift) being pressed while the context menu is opening. These are sometimes called invisible
		//	verbs. Extended verbs should not be reported for code behind calls such as IContextMenu::Query
		//	ContextMenu with the CMF_VERBSONLY flag."
		//
		public bool? Extended { get; set; }
		public bool? Uap7_Default { get; set; }


		// REQUIRES...  <uap2:Verb Id="Print_OpenWith" Extended="true" desktop7:Scope = "explorer" rescap3:DdeExecCommand = "<about dde commands...>">
		public string Rescap3_DdeExecCommand
		{
			get { return _Rescap3_DdeExecCommand; }

			set
			{
				// Each DDE setter only checks that the string is non-empty. Null clears the value
				// and a rejected value is ignored, leaving the old one.
				if ((value == null) ||
				  (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{ _Rescap3_DdeExecCommand = value; }

			}
		}
		private string _Rescap3_DdeExecCommand;

		public string Rescap3_DdeExecApplication
		{
			get { return _Rescap3_DdeExecApplication; }

			set
			{
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{ _Rescap3_DdeExecApplication = value; }
			}
		}
		private string _Rescap3_DdeExecApplication;   // optional

		public string Rescap3_DdeExecTopic
		{
			get { return _Rescap3_DdeExecTopic; }

			set
			{
				if ((value == null) ||
				  (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{ _Rescap3_DdeExecTopic = value; }
			}
		}
		private string _Rescap3_DdeExecTopic;   // optional

		public string Rescap3_DdeExecIfExec
		{
			get { return _Rescap3_DdeExecIfExec; }

			set
			{
				if ((value == null) ||
				 (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
				{ _Rescap3_DdeExecIfExec = value; }
			}
		}
		private string _Rescap3_DdeExecIfExec;   // optional


		/// <summary>
		/// Set by parsing whenever a value is rejected, unknown or missing; only Clear sets it back
		/// to false.
		/// </summary>
		public bool IsBadEntry;

		/// <summary>
		/// Holds comments found among the children; CreateNode writes them back inside the element
		/// after its text.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();

		//
		// For deep cloning
		//
		public Verb(System.Xml.XmlNode node)
		{
			// Clear runs first, so a null node, as DeepClone passes, gives an empty Verb.
			Clear();

			if (node != null)
			{ ReadInXmlNodeData(node); }
		}
		public void Clear()
		{
			IsBadEntry = false;

			XmlCommentList.Clear();
			// ValueAsText and Id are reset through their setters, which always accept null.
			ValueAsText = null;

			Id = null;

			Extended = null;
			Uap7_Default = null;

			// The DDE fields are reset through their backing fields. Going through the setters
			// would have the same effect, since they accept null.
			_Rescap3_DdeExecCommand = null;
			_Rescap3_DdeExecApplication = null;
			_Rescap3_DdeExecTopic = null;
			_Rescap3_DdeExecIfExec = null;
		}

		public Verb DeepClone()
		{
			// Builds an empty Verb and copies values across through the setters, so the stored
			// ValueAsText goes through CleanupVerbId and validation again. IsBadEntry and
			// XmlCommentList stay as Clear left them.
			Verb Clone = new Uap2.Verb(null);

			if (_ValueAsText != null)
			{ Clone.ValueAsText = (string)_ValueAsText.Clone(); }

			if (_Id != null)
			{ Clone.Id = (string)_Id.Clone(); }

			// The nullable flags are value types, so plain assignment copies them.
			Clone.Extended = Extended;
			Clone.Uap7_Default = Uap7_Default;

			//
			// Do not be fooled, copy must be complete, as new requirements may have been recently added
			//
			if (_Rescap3_DdeExecCommand != null)
			{ Clone.Rescap3_DdeExecCommand = (string)_Rescap3_DdeExecCommand.Clone(); }

			if (_Rescap3_DdeExecApplication != null)
			{ Clone.Rescap3_DdeExecApplication = (string)_Rescap3_DdeExecApplication.Clone(); }

			if (_Rescap3_DdeExecTopic != null)
			{ Clone.Rescap3_DdeExecTopic = (string)_Rescap3_DdeExecTopic.Clone(); }

			if (_Rescap3_DdeExecIfExec != null)
			{ Clone.Rescap3_DdeExecIfExec = (string)_Rescap3_DdeExecIfExec.Clone(); }

			return Clone;
		}


		//
		// Generate Manifest file
		//
		public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// Finds or registers the uap2 namespace, so the element always carries the uap2 prefix
			// and URI.
			NameSpace CurrentNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (CurrentNameSpace == null)
			{
				NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
				CurrentNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			System.Xml.XmlNode MyRoot = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, CurrentNameSpace.Key, "Verb", CurrentNameSpace.Value);

			// The text becomes the element's InnerText before any comment children are appended,
			// so it comes first among the children.
			if (ValueAsText != null)
			{ MyRoot.InnerText = ValueAsText; }


			if (Id != null)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("Id");
				AttributeItem.Value = Id;
				MyRoot.Attributes.Append(AttributeItem);
			}



			if (Extended.HasValue)
			{
				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute("Extended");
				// Extended.ToString yields True or False, and lowering it gives the XML forms true
				// and false.
				AttributeItem.Value = Extended.ToString().ToLower();
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (Uap7_Default.HasValue)
			{
				// The uap7 namespace is registered only when Default is set, and the attribute is
				// written with that prefix.
				NameSpace CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri);
				if (CheckNs == null)
				{
					NameSpaceDefinitions.AddToList("uap7", global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri);
					CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri);
				}

				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute(CheckNs.Key, "Default", CheckNs.Value);
				AttributeItem.Value = Uap7_Default.ToString().ToLower();
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (Rescap3_DdeExecCommand != null)
			{
				// All four rescap3 attributes repeat this lookup. The first one present registers
				// the rescap3 namespace and the later ones find it.
				NameSpace CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				if (CheckNs == null)
				{
					NameSpaceDefinitions.AddToList("rescap3", global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
					CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				}

				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute(CheckNs.Key, "DdeExecCommand", CheckNs.Value);
				AttributeItem.Value = Rescap3_DdeExecCommand;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (Rescap3_DdeExecApplication != null)
			{
				NameSpace CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				if (CheckNs == null)
				{
					NameSpaceDefinitions.AddToList("rescap3", global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
					CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				}

				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute(CheckNs.Key, "DdeExecApplication", CheckNs.Value);
				AttributeItem.Value = Rescap3_DdeExecApplication;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (Rescap3_DdeExecTopic != null)
			{
				NameSpace CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				if (CheckNs == null)
				{
					NameSpaceDefinitions.AddToList("rescap3", global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
					CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				}

				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute(CheckNs.Key, "DdeExecTopic", CheckNs.Value);
				AttributeItem.Value = Rescap3_DdeExecTopic;
				MyRoot.Attributes.Append(AttributeItem);
			}

			if (Rescap3_DdeExecIfExec != null)
			{
				NameSpace CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				if (CheckNs == null)
				{
					NameSpaceDefinitions.AddToList("rescap3", global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
					CheckNs = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap3.DeclareNameSpace.uri);
				}

				System.Xml.XmlAttribute AttributeItem = WriteManifestDoc.CreateAttribute(CheckNs.Key, "DdeExecIfExec", CheckNs.Value);
				AttributeItem.Value = Rescap3_DdeExecIfExec;
				MyRoot.Attributes.Append(AttributeItem);
			}

			// Comments
			if (XmlCommentList != null)
			{
				// Each stored comment becomes an XML comment child, in the order it was read.
				foreach (var CommentItem in XmlCommentList)
				{
					var TopComment = WriteManifestDoc.CreateComment(CommentItem);
					MyRoot.AppendChild(TopComment);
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
					// Attribute names are matched after Trim_NS. Each attribute is handled inside
					// its own try, so one failure does not stop the rest.
					switch (GeneralTypes.Statics.Trim_NS(AttribItem.Name))
					{
						case "Id":
							// Assign, then compare: if the setter rejects the value, Id keeps its
							// old value and Equals fails. For example, an Id that fails the
							// verb-id pattern leaves Id null, so a bad value is logged and the
							// Verb is marked bad.
							Id = AttribItem.Value;

							if (!AttribItem.Value.Equals(Id))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;


						case "Extended":
							// Extended and Default take whatever Convert_To_Boolean returns, with
							// no compare step. Anything it throws is caught below and marks the
							// Verb bad.
							Extended = GeneralTypes.Statics.Convert_To_Boolean(AttribItem.Value);
							break;

						case "Default":
							Uap7_Default = GeneralTypes.Statics.Convert_To_Boolean(AttribItem.Value);
							break;


						// Requires...  <uap2:Verb Id="Print_OpenWith" Extended="true" desktop7:Scope = "explorer" rescap3:DdeExecCommand = "<about dde commands...>">    
						case "DdeExecCommand":
							Rescap3_DdeExecCommand = AttribItem.Value;

							// The same assign-and-compare check applies to each DDE attribute. An
							// empty string is rejected by the setter and therefore flagged.
							if (!AttribItem.Value.Equals(Rescap3_DdeExecCommand))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;

						case "DdeExecApplication":
							Rescap3_DdeExecApplication = AttribItem.Value;

							if (!AttribItem.Value.Equals(Rescap3_DdeExecApplication))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;

						case "DdeExecTopic":
							Rescap3_DdeExecTopic = AttribItem.Value;

							if (!AttribItem.Value.Equals(Rescap3_DdeExecTopic))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;

						case "DdeExecIfExec":
							Rescap3_DdeExecIfExec = AttribItem.Value;

							if (!AttribItem.Value.Equals(Rescap3_DdeExecIfExec))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, AttribItem.Name, AttribItem.Value);
							}

							break;

						default:
							// Any attribute not listed above marks the Verb bad and is logged, but
							// parsing goes on.
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(AttribItem.Name, AttribItem.Value, node.Name);
							break;
					}
				}
				catch (Exception ex)
				{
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


						// Text children are handled through the ValueAsText setter, so a rejected
						// text or a text changed by CleanupVerbId fails the Equals check below and
						// marks the Verb bad.
						case "#text":
							// HANDLE        <uap2:Verb Id=".pdf_file" >PLATFORM.SHELL.OPENWITH.EXE %1</uap2:Verb>

							ValueAsText = ChildItem.InnerText;

							if (!ChildItem.InnerText.Equals(ValueAsText))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildItem.Name, ChildItem.InnerText);
							}

							break;


						default:
							// Any other child, including any child element, is reported as unknown
							// and marks the Verb bad.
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


			// Runs after both loops and needs both the text and the Id. On a fresh Verb, a text or
			// Id rejected earlier is still null here and is reported again as a missing
			// requirement.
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
			// ValueAsText
			if ((ValueAsText == null) ||

				// Id
				(Id == null))


			{ return false; }


			// Reached only when the text and the Id are both set; the DDE attributes and the flags
			// are optional.
			return true;
		}
	}
}
