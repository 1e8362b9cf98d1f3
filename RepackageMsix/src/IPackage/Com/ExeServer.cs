/*
 * Models a COM out-of-process server element: it reads one from an XmlNode, holds its attributes
 * and Class children, and writes them back as an XmlNode. Each attribute setter runs a validator
 * and silently keeps the old value when the validator rejects a non-null value. Parsing relies on
 * this by comparing the raw attribute with what was stored and setting IsBadEntry on a mismatch.
 * Unknown attributes or children, exceptions and a missing Executable also set IsBadEntry. Class
 * children must carry no prefix or the COM prefix, and the com namespace is registered on first
 * output if it is not already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
	public class ExeServer
	{
		// Esrtandard site element
		public bool IsBadEntry;

		/// <summary>
		/// Comment text found among the children while parsing, written back as XML comments after
		/// the Class elements by CreateNode.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();
		// attributes
		private string _Executable;
		private string _Arguments;
		private string _DisplayName;
		private string _LaunchAndActivationPermission;
		public string Executable
		{
			get { return _Executable; }
			// A rejected non-null value is dropped without error, so the property keeps its
			// previous value, which is null after Clear.
			set { if (value is null || GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value)) _Executable = value; }
		}
		public string Arguments
		{
			get { return _Arguments; }
			set { if (value is null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _Arguments = value; }
		}
		public string DisplayName
		{
			get { return _DisplayName; }
			// Whitespace-only input becomes null. Surrounding spaces are trimmed before
			// validation, so " Name " stores "Name"; the raw value then differs from the stored
			// one and ReadInXmlNodeData flags the entry.
			set { var strvalue = value?.Trim(); if (strvalue != null && strvalue.Length == 0) strvalue = null; if (strvalue is null || GeneralTypes.Statics.Validate_DisplayName_String(strvalue)) _DisplayName = strvalue; }
		}
		public string LaunchAndActivationPermission
		{
			get { return _LaunchAndActivationPermission; }
			set { if (value is null || GeneralTypes.Statics.Validate_PermissionsCom_String(value)) _LaunchAndActivationPermission = value; }
		}

		// attributes - done

		//elements
		public List<OutOfProcessClass> Classes { get; set; } = new List<OutOfProcessClass>();

		//elements - done


		public ExeServer(XmlNode node)
		{
			// Clear runs before parsing, so the parse always starts from null attributes, an empty
			// Classes list and IsBadEntry false.
			Clear();
			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			Executable = null;
			Arguments = null;
			DisplayName = null;
			LaunchAndActivationPermission = null;
			Classes.Clear();
		}

		public ExeServer DeepClone()
		{
			// Values are copied through the validating setters and each Class through its own
			// DeepClone; IsBadEntry and XmlCommentList stay at their Clear defaults in the copy.
			var NewObj = new ExeServer(null);
			if (_Executable != null) NewObj.Executable = (string)_Executable.Clone();
			if (_Arguments != null) NewObj.Arguments = (string)_Arguments.Clone();
			if (_DisplayName != null) NewObj.DisplayName = (string)_DisplayName.Clone();
			if (_LaunchAndActivationPermission != null) NewObj.LaunchAndActivationPermission = (string)_LaunchAndActivationPermission.Clone();
			foreach (var item in Classes)
			{
				NewObj.Classes.Add(item.DeepClone());
			}
			return NewObj;
		}

		// This Server class is a child of a COM Extension. A clsid defined here is a definition, not a reference,
		// so this always returns false.
		public bool HasClsidReference(string clsid)
		{
			return false;
		}

		public bool HasClsidDefinition(string clsid)
		{
			foreach (var item in Classes)
			{
				// Ids are compared case-insensitively by lowercasing both sides, and a match
				// counts only while Executable is set; clsid must be non-null.
				if (item.Id.ToLower().Equals(clsid.ToLower()) && Executable != null)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasFilePathDefinition(string filePath)
		{
			if (Executable != null && Executable.Equals(filePath, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}

		// Depends upon the very well documented use case that the WriteManifestDoc, NameSpaces, and NamesSpace objects already exist.
		// The Node_Ns already exists inside of NameSpaceDefinitions. THIS is how the element is attached to a proper prefix. One for
		// the application, one for Com, one for uap, uap10, etc.
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			// The element's prefix and URI come from the caller's Node_Ns, so the element name and
			// namespace are chosen by the parent.
			var ComNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

			if (DisplayName != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("DisplayName");
				attrib.Value = DisplayName;
				_ = ComNode.Attributes.Append(attrib);
			}
			if (Executable != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("Executable");
				attrib.Value = Executable;
				_ = ComNode.Attributes.Append(attrib);
			}
			if (Arguments != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("Arguments");
				attrib.Value = Arguments;
				_ = ComNode.Attributes.Append(attrib);
			}
			if (LaunchAndActivationPermission != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
				attrib.Value = LaunchAndActivationPermission;
				_ = ComNode.Attributes.Append(attrib);
			}
			if (Classes != null)
			{
				// Class children always use the com namespace; if it is not registered yet, it is
				// added under the "com" prefix and looked up again so clsns is not null.
				var clsns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
				if (clsns is null) { NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri); clsns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

				foreach (var item in Classes)
				{
					var classnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class", clsns);
					ComNode.AppendChild(classnode);
				}
			}
			// Comments are appended after all Class nodes, so on output they follow the classes
			// whatever their original position.
			if (XmlCommentList != null)
			{
				foreach (var item in XmlCommentList)
				{
					var comment = WriteManifestDoc.CreateComment(item);
					_ = ComNode.AppendChild(comment);
				}
			}
			return ComNode;
		}

		// INTERNAL - PARSE - Create the object. If element is missing create defaults.
		private void ReadInXmlNodeData(XmlNode node) // Classes are completely manual driven.
		{
			// Each attribute has its own try, so a failure on one attribute flags the entry and
			// the loop still reads the rest.
			foreach (XmlAttribute attra in node.Attributes) // If any element attribute's prefix is unknown, it is because namespace was not declared , or this is inside wrong XmlElement.
			{
				try
				{
					switch (attra.Name.Trim_NS())
					{
						// The stored value is compared with the raw one; if the setter rejected
						// it, the property is still null and the entry is flagged.
						case "Executable": Executable = attra.Value; if (!attra.Value.Equals(Executable)) IsBadEntry = true; break;
						case "Arguments": Arguments = attra.Value; if (!attra.Value.Equals(Arguments)) IsBadEntry = true; break;
						case "DisplayName": DisplayName = attra.Value; if (!attra.Value.Equals(DisplayName)) IsBadEntry = true; break;
						case "LaunchAndActivationPermission": LaunchAndActivationPermission = attra.Value; if (!attra.Value.Equals(LaunchAndActivationPermission)) IsBadEntry = true; break;
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attra.Name, attra.Value, node.Name);
								break;
							}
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
					switch (childnode.Name.Trim_NS())
					{
						case "#comment": XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText)); break;
						case "Class":
							{
								// A prefixed name such as p:Class splits into two parts and is
								// kept only when p, lowercased, equals DeclareNameSpace.prefix;
								// any other split count is parsed directly.
								var split = childnode.Name.Split(':');
								if (split.Count() == 2)
								{
									if (split[0].ToLower().Equals(DeclareNameSpace.prefix))
									{
										// A bad Class is logged and left out of Classes, so only
										// valid classes are written back.
										var val = new OutOfProcessClass(childnode); if (val.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml); break; } else Classes.Add(val);
									}
									else
									{
										IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
									}
								}
								else 
								{ 
									var val = new OutOfProcessClass(childnode); if (val.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml); } else Classes.Add(val); 
								}
								break;
							}
						default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name); break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			// Runs after every attribute and child is read, so an Executable that was missing or
			// rejected by its setter both end here.
			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}


		// INTERNAL - PARSE - Verify requirements are met. DO NOT FIX HERE.
		private bool VerifyRequirements()
		{
			// Executable is required to be able to run the COM server. 
			if (Executable == null)
			{
				return false;
			}
			return true;
		}
	}
}
