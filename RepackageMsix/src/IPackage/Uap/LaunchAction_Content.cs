/*
 * Holds one launch action with Verb, ActionDisplayName and ContentEvent values, read from a
 * manifest XML element and written back as one. The constructor clears state and, given a node,
 * parses attributes and comment children through the validating property setters, then checks that
 * all three attributes are present. Any rejected, unknown or missing value sets IsBadEntry and
 * logs an event instead of throwing. CreateNode rebuilds the element in the uap namespace under
 * the caller's element name.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
	public class LaunchAction_Content
	{
		#region Global Variables

		public List<String> XmlCommentList { get; set; } = new List<String>();

		/// <summary>
		/// Stays true once any parse step fails; only Clear resets it.
		/// </summary>
		public Boolean IsBadEntry = false;

		// A string value of verb name. Digits 0-9, letters A-Z and a-z, hyphen (-) and underscore (_) only.
		// Max Length = 64 characters.
		private String _Verb = null;
		public String Verb
		{
			get { return _Verb; }
			set
			{
				// A value that fails validation is dropped silently and the old value is kept, so
				// rejection is only visible by reading the property back, as ReadInXmlNodeData
				// does.
				if (value == null || GeneralTypes.Statics.Validate_AutoPlayVerb_String(value))
				{
					_Verb = value;
				}
			}
		}

		// A caption for the action that is displayed to the user. For example, "Play with Microsoft(R) Groove(TM)".
		// Max Length = 256 characters.
		private String _ActionDisplayName = null;
		public String ActionDisplayName
		{
			get { return _ActionDisplayName; }
			set
			{
				var TempActionDisplayName = value;

				// Surrounding whitespace is trimmed, and a blank or all-whitespace value becomes
				// null, so "   " clears the field.
				if (TempActionDisplayName != null)
				{
					TempActionDisplayName = TempActionDisplayName.Trim();
					if (TempActionDisplayName.Length == 0)
					{
						TempActionDisplayName = null;
					}
				}

				if (TempActionDisplayName == null || GeneralTypes.Statics.Validate_DisplayName_String(TempActionDisplayName))
				{
					_ActionDisplayName = TempActionDisplayName;
				}
			}
		}

		private String _ContentEvent = null;
		public String ContentEvent
		{
			get { return _ContentEvent; }
			set
			{
				// Checked with the same validator as Verb.
				if (value == null || GeneralTypes.Statics.Validate_AutoPlayVerb_String(value))
				{
					_ContentEvent = value;
				}
			}
		}

		#endregion Global Variables

		//
		// Class Constructor
		//

		#region Constructor & Destructors

		public LaunchAction_Content(XmlNode node)
		{
			Clear();

			// A null node leaves an empty instance with IsBadEntry false; DeepClone builds its
			// copy this way.
			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}

		#endregion Constructor & Destructors

		//
		// Functions
		//

		#region Functions

		public void Clear()
		{
			IsBadEntry = false;

			XmlCommentList.Clear();

			// Assigning null always passes the setters, so every field is reset.
			Verb = null;
			ActionDisplayName = null;
			ContentEvent = null;
		}

		public LaunchAction_Content DeepClone()
		{
			// Values are copied back through the setters, which accept them again since they
			// already passed. Comments are not copied, so the clone starts with an empty
			// XmlCommentList and IsBadEntry false.
			LaunchAction_Content LaunchAction_Content = new LaunchAction_Content(null);

			if (_Verb != null) { LaunchAction_Content.Verb = (String)_Verb.Clone(); }
			if (_ActionDisplayName != null) { LaunchAction_Content.ActionDisplayName = (String)_ActionDisplayName.Clone(); }
			if (_ContentEvent != null) { LaunchAction_Content.ContentEvent = (String)_ContentEvent.Clone(); }

			return LaunchAction_Content;
		}

		/// <summary>
		/// Both lookups return false for any clsid, since this element holds none.
		/// </summary>
		public Boolean HasClsidReference(String clsid)
		{
			return false;
		}

		public Boolean HasClsidDefinition(String clsid)
		{
			return false;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String Node_Name)
		{
			// Add namespaces into the namespace stack file.
			NameSpace NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// If the uap URI isn't registered yet, it is added under the uap prefix and looked up
			// again, so NameSpace is non-null when the element is created.
			if (NameSpace == null)
			{
				NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
				NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			// Create Base XML Node
			XmlNode BaseNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpace.Key, Node_Name, NameSpace.Value);
			// -

			//
			// Create Xml Attributes
			//
			if (Verb != null)
			{
				// Attributes are written in the fixed order Verb, ActionDisplayName, ContentEvent,
				// each only when non-null.
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("Verb");
				XmlAttribute.Value = Verb;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (ActionDisplayName != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("ActionDisplayName");
				XmlAttribute.Value = ActionDisplayName;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (ContentEvent != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("ContentEvent");
				XmlAttribute.Value = ContentEvent;
				BaseNode.Attributes.Append(XmlAttribute);
			}

			//
			// Create comments.
			//
			if (XmlCommentList != null)
			{
				// Stored comments go after the attributes, as child nodes of the element.
				foreach (var Item in XmlCommentList)
				{
					var XmlComment = WriteManifestDoc.CreateComment(Item);
					BaseNode.AppendChild(XmlComment);
				}
			}
			// -

			return BaseNode;
		}

		private void ReadInXmlNodeData(XmlNode node)
		{
			//
			// Read XmlAttributes data.
			//
			foreach (XmlAttribute XmlAttribute in node.Attributes)
			{
				// Each attribute has its own try, so an exception flags the entry and reading goes
				// on with the next attribute.
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(XmlAttribute.Name))
					{
						//
						// Verb
						//
						case "Verb":
							{
								Verb = XmlAttribute.Value;
								// A rejected value leaves the stored one unchanged (null on a
								// first read), so it differs from the raw value and the entry is
								// flagged.
								if (!XmlAttribute.Value.Equals(Verb))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// ActionDisplayName
						//
						case "ActionDisplayName":
							{
								ActionDisplayName = XmlAttribute.Value;
								// The setter trims, so " Play " is stored as "Play" and differs
								// here, and is flagged too; an all-blank value is stored as null
								// and flagged the same way.
								if (!XmlAttribute.Value.Equals(ActionDisplayName))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// ContentEvent
						//
						case "ContentEvent":
							{
								ContentEvent = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(ContentEvent))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						// Unknown Attribute
						default:
							{
								IsBadEntry = true;

								// Dump Manifest File Event.
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(XmlAttribute.Name, XmlAttribute.Value, node.Name);

								break;
							}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;

					// Dump Manifest File Event.
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// -

			//
			// Read in the node's contents
			//
			foreach (XmlNode XmlChildNode in node.ChildNodes)
			{
				try
				{
					// Only comment children are accepted; any other element or a text node falls
					// to the default case.
					switch
						(
						// Get the Node Name
						GeneralTypes.Statics.Trim_NS(XmlChildNode.Name)
						)
					{
						//
						// Xml Comment
						//
						case "#comment":
							{
								XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(XmlChildNode.InnerText));
								break;
							}

						//
						// Unknown Xml Node Child Key
						//
						default:
							{
								IsBadEntry = true;

								// Dump Manifest File Event.
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlChildNode.Name);
								break;
							}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;

					// Dump Manifest File Event.
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// -

			//
			// Verify Requirements
			//
			if (!VerifyRequirements())
			{
				// Runs after all attributes are read, so an attribute rejected above, left null,
				// also fails this check and logs a second event.
				IsBadEntry = true;

				// Dump Manifest File Event.
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		private Boolean VerifyRequirements()
		{
			//
			// Check the required attributes have been set.
			//
			if (Verb == null || ActionDisplayName == null || ContentEvent == null)
			{
				// All three attributes are required; any one missing fails the entry.
				return false;
			}

			return true;
		}

		#endregion Functions
	}
}
