using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Iot
{
	/// <summary>
	/// Holds one Iot-namespace Capability element read from a package manifest, with its comments,
	/// so it can be validated and written back.
	/// </summary>
	public class Capability
	{
		public bool	IsBadEntry;

		/// <summary>
		/// Xml comment lines associated with this element
		/// </summary>
		public List<String> XmlCommentList {get;set;} = new List<string>();

		// The name of the capability.
		private string _Name;
		public string	Name
		{
			get { return _Name; }
			// A value that fails validation is dropped and the previous name is kept; null is
			// always accepted so Clear can reset the field.
			set{ if (value==null || GeneralTypes.Statics.Validate_Capability_Iot_String(value)) 
				{_Name = value;} }
		}

		#region constructors
		public Capability(XmlNode node)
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
			Name = null;
		} // end of Clear()

		/// <summary>
		/// Creates an XmlNode replica of this object for writing to an XML file
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace	ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			// Declares the iot prefix on first use so later elements find the same namespace entry
			// instead of adding it again.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("iot", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}
			
			XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Capability", ns.Value);
			if (Name != null && Name.Length > 0)
			{
				XmlAttribute Name_attrib = WriteManifestDoc.CreateAttribute("Name");
				Name_attrib.Value = Name;
				xmlnode.Attributes.Append(Name_attrib);
			}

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
			//<Capability Name="privateNetworkClientServer" />
			foreach(XmlAttribute attrib in node.Attributes)
			{
				try
				{
					switch (attrib.Name.Trim_NS())
					{
						case "Name":
							Name = attrib.Value;
							// The setter silently rejects bad values, so a mismatch with the raw
							// attribute marks the entry bad.
							if (!attrib.Value.Equals(Name)) {IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);}
							break;

						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
							break;
					} // end switch 
				}
				catch (Exception exc)
				{
					this.IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
				}
			} // end foreach attribute
			
			foreach(XmlNode childnode in node.ChildNodes)
			{
				try
				{
					switch (childnode.Name.Trim_NS())
					{
						case "#comment":
							XmlCommentList.Add(Statics.StaticClass.FormatComment(childnode.InnerText));
							break;

						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
							break;
					} // end switch 
				}
				catch (Exception exc)
				{
					this.IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
				}
			} // end foreach child XmlNode

			// Runs after every attribute is read, so a rejected or missing Name is reported here
			// as well as by the value check.
			if (!VerifyRequirements())
			{
				this.IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}

		} // end of ReadInXmlNodeData()


		private bool VerifyRequirements()
		{
			if (Name == null) { return false;}
			return true;
		} // end of VerifyRequirements()
		#endregion
	} // end of class Capability




	public static class DeclareNameSpace
	{
		// see version string in package manifest
		// <Package xmlns="http://schemas.microsoft.com/appx/manifest/foundation/windows10"...
		// <Capability Name="privateNetworkClientServer" />
		public static string	uri = @"http://schemas.microsoft.com/appx/manifest/iot/windows10"; //version 1 of the iot schema
		public static string	URI = uri.ToUpper();
		public static string	prefix = @"iot";

	} // end of class DeclareNameSpace
} // end of namespace
