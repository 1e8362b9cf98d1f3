/*
 * Holds one desktop SearchProtocol manifest element. The constructor parses an XmlNode into
 * validated ProtocolName and ProtocolActivatorCLSID values plus its XML comments, and CreateNode
 * writes it back into a new document. Parsing problems never reach the caller: each one sets
 * IsBadEntry and is logged, so callers check IsBadEntry after construction.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;


namespace RepackageMsix.IPackage.Desktop
{
		/// <summary>
		/// This class defines a Windows Shell 'SearchProtocol' object for use in the W10.Manifest.Extensions.Desktop 
		/// </summary>
	public class SearchProtocol
	{
		/// <summary>
		/// Set whenever an attribute, child or requirement check fails, and stays true until Clear
		/// is called.
		/// </summary>
		public bool	IsBadEntry;

		/// <summary>
		/// Xml comment lines associated with this element
		/// </summary>
		public List<String> XmlCommentList {get;set;} = new List<string>();

		// Required
		private string _ProtocolName;
		private string _ProtocolActivatorCLSID;

		public string	ProtocolName
		{
			get { return _ProtocolName; }
			// Invalid names are dropped silently and the old value stays; null is always accepted
			// so Clear can reset the field.
			set{ if (value==null || GeneralTypes.Statics.Validate_AlphaNumeric_String(value))
				{_ProtocolName = value;} }

		}
		public string	ProtocolActivatorCLSID
		{
			get { return _ProtocolActivatorCLSID; }
			// Same rule as ProtocolName, but the value must pass the GUID check instead.
			set{ if (value==null || GeneralTypes.Statics.Validate_GUID_String(value)) 
				{_ProtocolActivatorCLSID = value;} }
		}
		#region constructors
		public SearchProtocol(XmlNode node)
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
			this.ProtocolName = null;
			this.ProtocolActivatorCLSID = null;
		} // end of Clear()

		/// <summary>
		/// Returns a deep copy of the object, duplicating all member data
		/// </summary>
		public SearchProtocol	DeepClone()
		{
			// Passing null skips parsing, so the copy starts empty; only the two attributes are
			// copied, not XmlCommentList or IsBadEntry.
			SearchProtocol SearchProtocolCopy = new SearchProtocol(null);

			if (this._ProtocolName != null) {SearchProtocolCopy.ProtocolName = (string) this._ProtocolName.Clone();} 
			if (this._ProtocolActivatorCLSID != null) {SearchProtocolCopy.ProtocolActivatorCLSID = (string) this._ProtocolActivatorCLSID.Clone();} 

			return SearchProtocolCopy;
		} // end of DeepClone()

		public bool HasClsidReference(string clsid)
		{
			// Both sides are lowered before comparing, so CLSIDs differing only in letter case
			// match; braces are part of the compared text.
			if (this.ProtocolActivatorCLSID != null && this._ProtocolActivatorCLSID.ToLower().Equals(clsid.ToLower())) {return true;}
			return false;
		}
		public bool HasClsidDefinition(string clsid)
		{
			// Not used for desktop

			return false;
		}


		/// <summary>
		/// Creates an XmlNode replica of this object for writing to an XML file
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{	

			// https://learn.microsoft.com/en-us/uwp/schemas/windows10-desktop-v3_appxmanifestschema/element-desktop-searchprotocol

			NameSpace	nsDesktop = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			// Registers the desktop prefix in the shared NameSpaceDefinitions when absent, so
			// later elements written with it reuse the same prefix.
			if (nsDesktop == null)
			{
				NameSpaceDefinitions.AddToList("desktop", DeclareNameSpace.uri);
				nsDesktop = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}
			
			XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDesktop.Key, "SearchProtocol", nsDesktop.Value);

			if (this.ProtocolName != null)
			{
				// Attributes carry no namespace, and a null value omits the attribute rather than
				// writing an empty one.
				XmlAttribute ProtocolName_attrib = WriteManifestDoc.CreateAttribute("ProtocolName");
				ProtocolName_attrib.Value = ProtocolName;
				xmlnode.Attributes.Append(ProtocolName_attrib);
			}
			if (this.ProtocolActivatorCLSID != null)
			{
				XmlAttribute ProtocolActivatorCLSID_attrib = WriteManifestDoc.CreateAttribute("ProtocolActivatorCLSID");
				ProtocolActivatorCLSID_attrib.Value = ProtocolActivatorCLSID;
				xmlnode.Attributes.Append(ProtocolActivatorCLSID_attrib);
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
			// Example:
			//<desktop:SearchProtocol ProtocolName="jsonexplorer" ProtocolActivatorCLSID="{BBDDC7A8-FED4-4F1C-9396-3F2F3C85E5B5}" />

			foreach(XmlAttribute attrib in node.Attributes)
			{
				// Each attribute has its own try, so one failure is logged and the loop goes on
				// with the rest.
				try
				{
					switch (attrib.Name.Trim_NS())
					{
						case "ProtocolName":
							this.ProtocolName = attrib.Value;
							// The setter keeps its old value on rejection, so a mismatch with the
							// raw text means validation failed; the property then stays null, so
							// VerifyRequirements later logs Missing Requirements as well.
							if (!attrib.Value.Equals(ProtocolName)) {this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);}
							break;
						case "ProtocolActivatorCLSID":
							this.ProtocolActivatorCLSID = attrib.Value;
							if (!attrib.Value.Equals(ProtocolActivatorCLSID)) {this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);}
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
			} // end foreach 
			foreach(XmlNode childnode in node.ChildNodes)
			{
				try
				{
					// Child names are matched without Trim_NS; only comments are kept, and any
					// element child marks the entry bad.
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
			// Either attribute still null after parsing, whether absent or rejected, fails the
			// check.
			if (ProtocolName == null || ProtocolActivatorCLSID == null) { return false;}
			return true;
		} // end of VerifyRequirements()
		#endregion
	} // end of class SearchProtocol
} //end of namespace
