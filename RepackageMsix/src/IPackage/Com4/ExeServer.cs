/*
 * Holds one com4 ExeServer manifest element: its four attributes, the Class and ClassReference
 * children it lists, and any XML comments found inside it. The constructor clears every member and
 * then, for a non-null node, parses attributes, then child elements, then checks requirements.
 * Each problem raises IsBadEntry and logs an event, and parsing continues with the next item.
 * DeepClone copies the attribute values and child objects into a fresh empty instance. CreateNode
 * writes the element back out, registers the com4 namespace prefix on first use, and hands each
 * child to that child's own CreateNode.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;


namespace RepackageMsix.IPackage.Com4
{
	public class ExeServer
	{
		/// <summary>
		/// Parsing sets this whenever an attribute, child or requirement fails, and only Clear sets
		/// it back to false, so any single failure marks the whole entry.
		/// </summary>
		public bool IsBadEntry = false;
		/// <summary>
		/// Comment texts taken from the element's children, kept so that CreateNode can write them
		/// out again after all child elements.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();


		private string _Executable;
		public string Executable
		{
			get { return _Executable; }
			set 
			{
				// A value that is neither null nor accepted by the validator is ignored and the
				// previous value stays. ReadInXmlNodeData relies on this: it reads the property
				// back to detect a rejection.
				if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value))
					this._Executable = value;
			}
		}

		private string _Arguments;
		public string Arguments
		{
			get { return _Arguments; }
			set 
			{
				// Same keep-previous-value rule as Executable, using a different validator.
				if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
					this._Arguments = value;
			}
		}

		private string _DisplayName;
		public string DisplayName
		{
			get { return _DisplayName; }
			set 
			{
				// The input is trimmed before validation and a blank result becomes null, so a
				// name of only spaces clears the property and " App " is stored as "App" if the
				// validator accepts it.
				var ns = value;
				if (ns != null)
				{
					ns = ns.Trim();
					if (ns.Length == 0)
						ns = null;
				}

				if (ns == null || GeneralTypes.Statics.Validate_DisplayName_String(ns))
					this._DisplayName = ns;
			}
		}

		private string _LaunchAndActivationPermission;
		public string LaunchAndActivationPermission
		{
			get { return _LaunchAndActivationPermission; }
			set 
			{
				if (value == null || GeneralTypes.Statics.Validate_PermissionsCom_String(value))
					this._LaunchAndActivationPermission = value;
			}
		}


		/// <summary>
		/// Child entries. While reading, the two lists together are capped at 10000 entries.
		/// </summary>
		public List<OutOfProcessClass> ClassList { get; set; } = new List<OutOfProcessClass>();
		public List<OutProcessClassReference> ClassReferenceList { get; set; } = new List<OutProcessClassReference>();




		/// <summary>
		/// A null node yields an empty instance, which DeepClone uses as its starting point.
		/// </summary>
		public ExeServer(XmlNode node)
		{
			Clear();
			if (node != null)
				ReadInXmlNodeData(node);
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			Executable = null;
			Arguments = null;
			DisplayName = null;
			LaunchAndActivationPermission = null;
			// Clear installs new list instances rather than emptying the old ones, so a list
			// obtained before the call keeps its contents.
			ClassList = new List<OutOfProcessClass>();
			ClassReferenceList = new List<OutProcessClassReference>();
		}


		/// <summary>
		/// The string copies pass back through the setters and are validated again. Comments and
		/// IsBadEntry are not carried over, so the clone starts with an empty comment list and
		/// IsBadEntry false.
		/// </summary>
		public ExeServer DeepClone()
		{
			var ns = new ExeServer(null);


			if (_Executable != null)
				ns.Executable = (string)_Executable.Clone();
			if (_Arguments != null)
				ns.Arguments = (string)_Arguments.Clone();
			if (_DisplayName != null)
				ns.DisplayName = (string)_DisplayName.Clone();
			if (_LaunchAndActivationPermission != null)
				ns.LaunchAndActivationPermission = (string)_LaunchAndActivationPermission.Clone();


			foreach (var item in ClassList)
			{
				ns.ClassList.Add(item.DeepClone());
			}
			foreach (var item in ClassReferenceList)
			{
				ns.ClassReferenceList.Add(item.DeepClone());
			}

			return ns;
		}

		/// <summary>
		/// Searches both the defined classes and the references, comparing lowercased forms, so
		/// "{ABC}" matches "{abc}".
		/// </summary>
		public bool HasClsidReference(string clsid)
		{
			foreach (var item in ClassList)
			{
				if (item.Id.ToLower().Equals(clsid.ToLower()))
					return true;
			}
			foreach (var item in ClassReferenceList)
			{
				if (item.Id.ToLower().Equals(clsid.ToLower()))
					return true;
			}
			return false;
		}

		public bool HasClsidDefinition(string clsid)
		{
			return false;
		}

		/// <summary>
		/// Compares against Executable, ignoring case under the invariant culture. With no
		/// Executable set the result is false.
		/// </summary>
		public bool HasFilePathDefinition(string filePath)
		{
			if (this.Executable != null)
			{
				if (this.Executable.Equals(filePath, StringComparison.InvariantCultureIgnoreCase))
					return true;
			}
			return false;
		}






		/// <summary>
		/// Attributes are read before children, and the requirement check runs last so it sees
		/// everything that was parsed. Each attribute and child has its own try block, so one
		/// failure is logged and the loop moves on to the next item.
		/// </summary>
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
					{
						case ("Executable"):
							{
								Executable = attribute.Value;
								// Reading the property back shows whether the setter accepted the
								// value. A rejected value leaves Executable null, which differs
								// from the attribute text and flags the entry.
								if (!attribute.Value.Equals(Executable))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}

						case ("Arguments"):
							{
								Arguments = attribute.Value;
								if (!attribute.Value.Equals(Arguments))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}

						case ("DisplayName"):
							{
								DisplayName = attribute.Value;
								// DisplayName reads back in its trimmed form, so attribute text
								// with surrounding spaces also fails this comparison.
								if (!attribute.Value.Equals(DisplayName))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}

						case ("LaunchAndActivationPermission"):
							{
								LaunchAndActivationPermission = attribute.Value;
								if (!attribute.Value.Equals(LaunchAndActivationPermission))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}


						// An unknown attribute marks the entry bad, while an unknown child element
						// below is only logged.
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
								break;
							}
					}
				}
				catch (Exception err)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
				}
			}


			foreach (XmlNode childNode in node.ChildNodes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
					{
						case ("#comment"):
							{
								XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));
								break;
							}

						case ("Class"):
							{
								var cls = new OutOfProcessClass(childNode);
								// A child that failed its own parsing is not added; its inner XML
								// is logged instead.
								if (cls.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
								}
								else
								{
									// The cap counts both lists together. With 6000 classes and
									// 4000 references already stored, the next Class or
									// ClassReference is refused as too many entries.
									if ((ClassList.Count + ClassReferenceList.Count) < 10000)
										ClassList.Add(cls);
									else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
									}
								}
								break;
							}

						case ("ClassReference"):
							{
								var mcl = new OutProcessClassReference(childNode);
								if (mcl.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
								}
								else
								{
									if ((ClassList.Count + ClassReferenceList.Count) < 10000)
										ClassReferenceList.Add(mcl);
									else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
									}
								}
								break;
							}

						default:
							{
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
								break;
							}
					}
				}
				catch (Exception err)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
				}
			}

			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		/// <summary>
		/// Executable is the only required attribute, and the size limit matches the cap applied
		/// while reading.
		/// </summary>
		private bool VerifyRequirements()
		{
			if (this.Executable == null)
				return false;
			if ((ClassList.Count + ClassReferenceList.Count) > 10000)
				return false;

			return true;
		}




		/// <summary>
		/// The caller supplies the target document and the shared namespace table, and this call
		/// may add an entry to that table.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// get namespace

			var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// If the com4 namespace URI is not registered yet, it is added under the prefix com4
			// and looked up again, so ns is set before the element is created.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ExeServer", ns.Value);

			// Only attributes that hold a value are written; a null member produces no attribute.
			if (this.Executable != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("Executable");
				attrFullManifest.Value = this.Executable;
				node.Attributes.Append(attrFullManifest);
			}
			if (this.Arguments != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("Arguments");
				attrFullManifest.Value = this.Arguments;
				node.Attributes.Append(attrFullManifest);
			}
			if (this.DisplayName != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("DisplayName");
				attrFullManifest.Value = this.DisplayName;
				node.Attributes.Append(attrFullManifest);
			}
			if (this.LaunchAndActivationPermission != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
				attrFullManifest.Value = this.LaunchAndActivationPermission;
				node.Attributes.Append(attrFullManifest);
			}

			foreach (var cls in ClassList)
			{
				var childNode = cls.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				node.AppendChild(childNode);
			}
			foreach (var cls in ClassReferenceList)
			{
				// References are written with the element name ClassReference passed in
				// explicitly.
				var childNode = cls.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
				node.AppendChild(childNode);
			}

			// Comments are appended after all child elements, so their original positions among
			// the children are not kept.
			if (XmlCommentList != null)
			{
				foreach (var cmt in XmlCommentList)
				{
					var childNode = WriteManifestDoc.CreateComment(cmt);
					node.AppendChild(childNode);
				}
			}

			return node;
		}
	}
}
