using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
	/// <summary>
	/// Holds one device launch action. It needs Verb, ActionDisplayName and DeviceEvent.
	/// </summary>
	public class LaunchAction_Device
	{
		#region Global Variables

		public List<String> XmlCommentList { get; set; } = new List<String>();

		public Boolean IsBadEntry = false;

		// A string value of verb name. Digits 0-9, letters A-Z and a-z, hyphen (-) and underscore (_) only.
		// Max Length = 64 characters.
		private String _Verb = null;
		public String Verb
		{
			get { return _Verb; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_AutoPlayVerb_String(value))
				{
					_Verb = value;
				}
			}
		}

		// 	A caption for the action that is displayed to the user. For example, "Play with Microsoft(R) Groove(TM)".
		// Max Length = 256 characters.
		private String _ActionDisplayName = null;
		public String ActionDisplayName
		{
			get { return _ActionDisplayName; }
			set
			{
				var TempActionDisplayName = value;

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

		// 	The device event that triggered the launch of the app. It must be one of these values:
		// connect, connectWithNFCTapSound
		// This is required so the system knows when to launch the app from a connection of the device to the computer.
		// Max Length = 64 characters.
		private String _DeviceEvent = null;
		public String DeviceEvent
		{
			get { return _DeviceEvent; }
			set
			{
				// DeviceEvent uses the AutoPlay verb rule and is not limited to the two values
				// named above.
				if (value == null || GeneralTypes.Statics.Validate_AutoPlayVerb_String(value))
				{
					_DeviceEvent = value;
				}
			}
		}

		#endregion Global Variables

		//
		// Class Constructor
		//

		#region Constructor & Destructors

		public LaunchAction_Device(XmlNode node)
		{
			Clear();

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

			Verb = null;
			ActionDisplayName = null;
			DeviceEvent = null;
		}

		public LaunchAction_Device DeepClone()
		{
			// Only the three attribute values are copied; comments and the flag are not.
			LaunchAction_Device LaunchAction_Device = new LaunchAction_Device(null);

			if (_Verb != null) { LaunchAction_Device.Verb = (string)_Verb.Clone(); }
			if (_ActionDisplayName != null) { LaunchAction_Device.ActionDisplayName = (string)_ActionDisplayName.Clone(); }
			if (_DeviceEvent != null) { LaunchAction_Device.DeviceEvent = (string)_DeviceEvent.Clone(); }

			return LaunchAction_Device;
		}

		/// <summary>
		/// This element holds no clsid, so this always returns false, whatever clsid is passed.
		/// </summary>
		public Boolean HasClsidReference(String clsid)
		{
			return false;
		}

		/// <summary>
		/// Always returns false, whatever clsid is passed.
		/// </summary>
		public Boolean HasClsidDefinition(String clsid)
		{
			return false;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String Node_Name)
		{
			// Add namespaces into the namespace stack file.
			NameSpace NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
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
			if (DeviceEvent != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("DeviceEvent");
				XmlAttribute.Value = DeviceEvent;
				BaseNode.Attributes.Append(XmlAttribute);
			}

			//
			// Create comments.
			//
			if (XmlCommentList != null)
			{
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
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(XmlAttribute.Name))
					{
						//
						// Verb
						//
						case "Verb":
							{
								// A rejected value keeps the previous value, so the comparison
								// below marks the entry bad.
								Verb = XmlAttribute.Value;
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
								// Trimming makes a value with surrounding spaces fail the
								// comparison, so it is logged as bad.
								ActionDisplayName = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(ActionDisplayName))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// DeviceEvent
						//
						case "DeviceEvent":
							{
								DeviceEvent = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(DeviceEvent))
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
			if (Verb == null || ActionDisplayName == null || DeviceEvent == null)
			{
				return false;
			}

			return true;
		}

		#endregion Functions
	}
}
