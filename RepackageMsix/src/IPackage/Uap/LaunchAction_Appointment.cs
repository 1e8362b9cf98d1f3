using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
	/// <summary>
	/// Holds one launch action element for appointments. The element name is given when it is
	/// written, so the same class serves more than one tag.
	/// </summary>
	public class LaunchAction_Appointment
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
				// The setter silently keeps the old value when validation fails. The reader relies
				// on this to detect bad input.
				if (value == null || GeneralTypes.Statics.Validate_AppointmentsProviderLaunchActionVerbs_Uap_String(value))
				{
					_Verb = value;
				}
			}
		}

		// The system view that's desired. One of these values: "default", "useLess", "useHalf", or "useMore".
		// Max Length = 16 characters.
		private String _DesiredView = null;
		public String DesiredView
		{
			get { return _DesiredView; }
			set
			{
				// Whitespace is trimmed and a blank value becomes null, so an all-space attribute
				// reads as absent.
				var TempDesiredView = value;

				if(TempDesiredView != null)
				{ 
					TempDesiredView = TempDesiredView.Trim();
					if(TempDesiredView.Length == 0)
					{
						TempDesiredView = null;
					}
				}

				// DesiredView is validated with the display name rule, not against a fixed list of
				// view values.
				if (TempDesiredView == null || GeneralTypes.Statics.Validate_DisplayName_String(TempDesiredView)) 
				{ 
					_DesiredView = TempDesiredView;
				}
			}
		}

		// Identifies the application executable associated with the verb that identifies the action.
		// Max Length = 260 characters.
		private String _Executable = null;
		public String Executable
		{
			get { return _Executable; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value))
				{
					_Executable = value;
				}
			}
		}

		// The name of the entry point method in the app listed in the Executable attribute.
		// Max Length = 260 characters.
		private String _EntryPoint = null;
		public String EntryPoint
		{
			get { return _EntryPoint; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_EntryPoint_String(value))
				{
					_EntryPoint = value;
				}
			}
		}

		// The runtime type of the app. This is useful if the app uses a background task handler that describes the task in more than one runtime type. This information will tell the system which in-process runtime extension host to load for it.
		// Max Length = 260 characters.
		private String _RuntimeType = null;
		public String RuntimeType
		{
			get { return _RuntimeType; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_ActivatableClassId_String(value))
				{
					_RuntimeType = value;
				}
			}
		}

		// The file name of the page the app uses to handle the user's request. For example, Appointments.html or Contacts/RewardsHandler.html.
		// Max Length = 260 characters.
		private String _StartPage = null;
		public String StartPage
		{
			get { return _StartPage; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
				{
					_StartPage = value;
				}
			}
		}
		
		// This is an ASCII identifier for this app action and will be used to identify the string resources in the MrtResourceFile section of the manifest.
		// Max Length = 64 characters.
		private String _ResourceGroup = null;
		public String ResourceGroup
		{
			get { return _ResourceGroup; }
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_AsciiWindowsId_String(value))
				{
					_ResourceGroup = value;
				}
			}
		}

		#endregion Global Variables

		//
		// Class Constructor
		//

		#region Constructor & Destructors

		public LaunchAction_Appointment(XmlNode node)
		{
			// Setting the properties to null in Clear goes through the setters. Null always passes
			// validation, so the fields really are reset.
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
			DesiredView = null;
			Executable = null;
			EntryPoint = null;
			RuntimeType = null;
			StartPage = null;
			ResourceGroup = null;
		}

		public LaunchAction_Appointment DeepClone()
		{
			// The copy holds only the attribute values; comments and IsBadEntry are not copied.
			// Re-assigning through the setters re-runs validation on values that already passed.
			LaunchAction_Appointment LaunchAction_Appointment = new LaunchAction_Appointment(null);

			if (_Verb != null) { LaunchAction_Appointment.Verb = (String)_Verb.Clone(); }
			if (_DesiredView != null) { LaunchAction_Appointment.DesiredView = (String)_DesiredView.Clone(); }
			if (_Executable != null) { LaunchAction_Appointment.Executable = (String)_Executable.Clone(); }
			if (_EntryPoint != null) { LaunchAction_Appointment.EntryPoint = (String)_EntryPoint.Clone(); }
			if (_RuntimeType != null) { LaunchAction_Appointment.RuntimeType = (String)_RuntimeType.Clone(); }
			if (_StartPage != null) { LaunchAction_Appointment.StartPage = (String)_StartPage.Clone(); }
			if (_ResourceGroup != null) { LaunchAction_Appointment.ResourceGroup = (String)_ResourceGroup.Clone(); }

			return LaunchAction_Appointment;
		}

		/// <summary>
		/// Always returns false, whatever clsid is passed.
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
				// Attributes are created without a namespace and are only written when set, so
				// null values are left out of the output.
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("Verb");
				XmlAttribute.Value = Verb;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (DesiredView != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("DesiredView");
				XmlAttribute.Value = DesiredView;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (Executable != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("Executable");
				XmlAttribute.Value = Executable;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (EntryPoint != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("EntryPoint");
				XmlAttribute.Value = EntryPoint;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (RuntimeType != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("RuntimeType");
				XmlAttribute.Value = RuntimeType;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (StartPage != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("StartPage");
				XmlAttribute.Value = StartPage;
				BaseNode.Attributes.Append(XmlAttribute);
			}
			if (ResourceGroup != null)
			{
				XmlAttribute XmlAttribute = WriteManifestDoc.CreateAttribute("ResourceGroup");
				XmlAttribute.Value = ResourceGroup;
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
								// If the setter rejected the value, the property keeps its earlier
								// value and the comparison below fails. For example, " useHalf "
								// is stored trimmed as "useHalf" and so is also reported as a bad
								// value.
								Verb = XmlAttribute.Value;
								// Because a rejected or changed value is detected by comparing
								// with the raw text, any setter that normalises its input, such as
								// by trimming, flags that input too.
								if (!XmlAttribute.Value.Equals(Verb))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// DesiredView
						//
						case "DesiredView":
							{
								// A blank DesiredView is stored as null, so Equals returns false
								// and the entry is marked bad.
								DesiredView = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(DesiredView))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// Executable
						//
						case "Executable":
							{
								Executable = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(Executable))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// EntryPoint
						//
						case "EntryPoint":
							{
								EntryPoint = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(EntryPoint))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// RuntimeType
						//
						case "RuntimeType":
							{
								RuntimeType = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(RuntimeType))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// StartPage
						//
						case "StartPage":
							{
								StartPage = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(StartPage))
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlAttribute.Name, XmlAttribute.Value);
								}

								break;
							}

						//
						// ResourceGroup
						//
						case "ResourceGroup":
							{
								ResourceGroup = XmlAttribute.Value;
								if (!XmlAttribute.Value.Equals(ResourceGroup))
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
				// Called even when earlier attributes failed, so one node can log several events.
				IsBadEntry = true;

				// Dump Manifest File Event.
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		/// <summary>
		/// Only Verb is required; all other attributes are optional.
		/// </summary>
		private Boolean VerifyRequirements()
		{
			//
			// Check the required attribute has been set.
			//
			if (Verb == null)
			{
				return false;
			}

			return true;
		}

		#endregion Functions
	}
}
