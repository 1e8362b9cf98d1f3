using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop
{
    using IPackage = global::RepackageMsix.IPackage;
	/// <summary>
	/// Holds one desktop ExecutionAlias element: the alias name and an optional override flag
	/// written under the uap8 namespace.
	/// </summary>
	public class ExecutionAlias
	{
		public bool	IsBadEntry;

		/// <summary>
		/// Xml comment lines associated with this element
		/// </summary>
		public List<String> XmlCommentList {get;set;} = new List<string>();

		// Required
		private string _Alias;			// "Uses full name, name only, or name.ext form of the execution alias, e.g. game1.exe"
		// uap8:AllowOverride - Allows executable files to be added to the %LocalAppData%\Microsoft\WindowsApps folder if the resources they provide are needed elsewhere, as defined in the App Execution Aliases documentation
		public bool?	AllowOverride {get;set;}

		public string	Alias
		{
			get { return _Alias; }
			// A value that fails validation is dropped and the previous alias is kept; null is
			// always accepted so Clear can reset it.
			set{ if (value==null || GeneralTypes.Statics.Validate_ExecutableNoPath_String(value)) {_Alias = value;} }
		}
		#region constructors
		public ExecutionAlias(XmlNode node)
		{
			this.Clear();

			if (node != null)
			{
				this.ReadInXmlNodeData(node);
			}
		}
		#endregion

		/// <summary>
		/// Return the object to original unloaded (no member data) state
		/// </summary>
		public void Clear()
		{
			this.IsBadEntry = false;
			XmlCommentList.Clear();
			this.Alias = null;
			this.AllowOverride = null;
		} // end of Clear()

		/// <summary>
		/// Returns a deep copy of the object, duplicating all member data
		/// </summary>
		public ExecutionAlias	DeepClone()
		{
			// Passing null skips parsing, so the copy starts empty; comments and IsBadEntry are
			// not copied.
			ExecutionAlias ExecutionAliasCopy = new ExecutionAlias(null);
			if (this._Alias != null) {ExecutionAliasCopy.Alias = (string)this._Alias.Clone();}
			ExecutionAliasCopy.AllowOverride = this.AllowOverride;

			return ExecutionAliasCopy;
		} // end of DeepClone()

		/// <summary>
		/// Creates an XmlNode replica of this object for writing to an XML file
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace	nsDesktop = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			if (nsDesktop == null)
			{
				NameSpaceDefinitions.AddToList("desktop", DeclareNameSpace.uri);
				nsDesktop = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}
			
			XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDesktop.Key, "ExecutionAlias", nsDesktop.Value);

			// The uap8 namespace is declared even when AllowOverride is null, so writing an alias
			// always registers it.
			NameSpace	nsUap8 = NameSpaceDefinitions.FindByUrl(IPackage.Uap8.DeclareNameSpace.uri);

			if (nsUap8 == null)
			{
				NameSpaceDefinitions.AddToList("uap8", IPackage.Uap8.DeclareNameSpace.uri);
				nsUap8 = NameSpaceDefinitions.FindByUrl(IPackage.Uap8.DeclareNameSpace.uri);
			}

			if (this.Alias != null)
			{
				XmlAttribute Alias_attrib = WriteManifestDoc.CreateAttribute("Alias");
				Alias_attrib.Value = Alias;
				xmlnode.Attributes.Append(Alias_attrib);
			}
			if (this.AllowOverride != null)
			{
				// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/appxmanifestschema/schema-root-executionalias
				// There is a placeholder AllowOverride field in the desktop namespace, but it is 'depricated' in the namespace and moved to uap8
				// This effectively makes it unusable
				XmlAttribute AllowOverride_attrib = WriteManifestDoc.CreateAttribute(nsUap8.Key,"AllowOverride",nsUap8.Value);
				// Boolean.ToString gives "True" or "False", which is lowered to the xml boolean
				// form "true" or "false".
				AllowOverride_attrib.Value = AllowOverride.ToString().ToLower();
				xmlnode.Attributes.Append(AllowOverride_attrib);
			} // end if HasValue

			if (XmlCommentList != null)
			{
				foreach(String comment in XmlCommentList)
				{
					XmlComment xmlcomment = WriteManifestDoc.CreateComment(comment);
					xmlnode.AppendChild(xmlcomment);
				}
			}
			return xmlnode;
		}

		#region private methods
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach(XmlAttribute attrib in node.Attributes)
			{
				// The namespace declaration is skipped here so it is not reported as an unknown
				// attribute.
				if (!attrib.Name.Equals("xmlns:desktop"))
				{
					try
					{
						switch (attrib.Name.Trim_NS())
						{
							case "Alias":
								this.Alias = attrib.Value;
								if (!attrib.Value.Equals(Alias)) {this.IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
								}
								break;
							case "AllowOverride":
								// Matched after the prefix is trimmed, so the attribute is
								// accepted from any namespace, desktop or uap8.
								AllowOverride = GeneralTypes.Statics.Convert_To_Boolean(attrib.Value);
								break;

							default:
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
								break;
						} // end switch 
					}
					catch (Exception exc)
					{
						this.IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
					}
				}
			}
			foreach(XmlNode childnode in node.ChildNodes)
			{
				try
				{
					switch (childnode.Name)
					{
						case "#comment":
							this.XmlCommentList.Add(Statics.StaticClass.FormatComment(childnode.InnerText));
							break;

						default:
							this.IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
							break;
					} // end switch 
				}
				catch (Exception exc)
				{
					this.IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
				}
			} // end foreach 

			if (!VerifyRequirements())
			{
				this.IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}

		} // end of ReadInXmlNodeData()


		private bool VerifyRequirements()
		{
			if (Alias == null) { return false;}
			return true;
		} // end of VerifyRequirements()
		#endregion
	} // end of class ExecutionAlias
} //end of namespace
