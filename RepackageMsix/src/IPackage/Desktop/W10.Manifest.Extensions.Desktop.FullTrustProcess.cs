using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop
{
	/// <summary>
	/// Holds one desktop FullTrustProcess element and its ParameterGroup children; each GroupId
	/// must be unique and at most 1000 groups are kept.
	/// </summary>
	public class FullTrustProcess
	{
		public bool	IsBadEntry;

		/// <summary>
		/// Xml comment lines associated with this element
		/// </summary>
		public List<String> XmlCommentList {get;set;} = new List<string>();

		public List<ParameterGroup> ParameterGroupList {get;set;} = new List<ParameterGroup>();

		#region constructors
		public FullTrustProcess(XmlNode node)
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
			this.ParameterGroupList.Clear();
		} // end of Clear()

		/// <summary>
		/// Returns a deep copy of the object, duplicating all member data
		/// </summary>
		public FullTrustProcess	DeepClone()
		{
			FullTrustProcess FullTrustProcessCopy = new FullTrustProcess(null);

			// Only the groups are copied; comments and IsBadEntry are left at their defaults.
			foreach (ParameterGroup pgrp in this.ParameterGroupList)
			{
				FullTrustProcessCopy.ParameterGroupList.Add(pgrp.DeepClone());
			}


			return FullTrustProcessCopy;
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
			
			XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDesktop.Key, "FullTrustProcess", nsDesktop.Value);

			if (this.ParameterGroupList != null)
			{
				foreach (ParameterGroup child in this.ParameterGroupList)
				{
					XmlNode childnode = child.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					xmlnode.AppendChild(childnode);
				}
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
			foreach(XmlAttribute attrib in node.Attributes)
			{
				try
				{
					switch (attrib.Name.Trim_NS())
					{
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
					switch (childnode.Name.Trim_NS())
					{
						case "#comment":
							this.XmlCommentList.Add(Statics.StaticClass.FormatComment(childnode.InnerText));
							break;

						case "ParameterGroup":
							ParameterGroup Item = new ParameterGroup(childnode);
							// A bad group is logged and left out of the list, so it is not written
							// back.
							if (Item.IsBadEntry) {this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerText);
								break;}

							// There can only be ** a maximum of one thousand ** ParameterGroup elements
							if (this.ParameterGroupList.Count <1000)
							{
								// Linear scan over the groups already read; a match with an
								// earlier GroupId drops this one and marks the whole process bad.
								bool selflink=false;
								//<desktop:ParameterGroup GroupId="ResultCode" Parameters="MAIN=192" />
								foreach (ParameterGroup existent in this.ParameterGroupList)
								{
									// Ensure that the GroupId parameter is unique
									if (Item.GroupId.Equals(existent.GroupId)) {selflink=true;}
								}
								if (selflink) {this.IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, "Duplicate value for GroupId parameter."); 
								break;}

								ParameterGroupList.Add(Item);
							}
							else
							{
								// The 1001st and any later groups are dropped rather than stored.
								this.IsBadEntry=true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, "Too many entries");
							}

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


		// There can only be ** a maximum of one thousand ** ParameterGroup elements
		// ParameterGroup.GroupId Should be unique
		private bool VerifyRequirements()
		{
			// Also checked here because the list can be changed through its public setter after
			// reading.
			if (ParameterGroupList.Count>1000) { return false;}

			foreach (ParameterGroup thisparameter in ParameterGroupList)
			{
				// Each group matches itself once, so a count above one means a duplicate GroupId.
				int count = 0;
				foreach (ParameterGroup subparameter in ParameterGroupList)
				{
					if (thisparameter.GroupId.Equals(subparameter.GroupId)) {count++;}
				}
				if (count>1) {return false;}
			}
			return true;
		} // end of VerifyRequirements()
		#endregion
	} // end of class FullTrustProcess

	/// <summary>
	/// Holds one ParameterGroup: a GroupId and a Parameters string, both required for the entry to
	/// be valid.
	/// </summary>
	public class ParameterGroup
	{
		public bool	IsBadEntry;

		/// <summary>
		/// Xml comment lines associated with this element
		/// </summary>
		public List<String> XmlCommentList {get;set;} = new List<string>();

		// Required
		private string _GroupId;
		private string _Parameters;

		public string	GroupId
		{
			get { return _GroupId; }
			// A value that fails the non-empty check is dropped and the previous GroupId is kept.
			set{ if (value==null ||GeneralTypes.Statics.Validate_NonEmpty_String(value)) 
				{_GroupId = value;} }
		}
		public string	Parameters
		{
			get { return _Parameters; }
			// Parameters longer than 32767 characters are rejected and the previous value is kept;
			// 32767 itself is allowed.
			set{ if (value==null ||value.Length<=32767) 
				{_Parameters = value;} }
		}
		#region constructors
		public ParameterGroup(XmlNode node)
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
			this.GroupId = null;
			this.Parameters = null;
		} // end of Clear()

		/// <summary>
		/// Returns a deep copy of the object, duplicating all member data
		/// </summary>
		public ParameterGroup	DeepClone()
		{
			ParameterGroup ParameterGroupCopy = new ParameterGroup(null);   
			
			if (this._GroupId != null) {ParameterGroupCopy.GroupId = (string) this._GroupId.Clone();}
			if (this._Parameters != null) {ParameterGroupCopy.Parameters = (string) this._Parameters.Clone();} 

			return ParameterGroupCopy;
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
			
			XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDesktop.Key, "ParameterGroup", nsDesktop.Value);

			if (this.GroupId != null)
			{
				XmlAttribute GroupId_attrib = WriteManifestDoc.CreateAttribute("GroupId");
				GroupId_attrib.Value = GroupId;
				xmlnode.Attributes.Append(GroupId_attrib);
			}
			if (this.Parameters != null)
			{
				XmlAttribute Parameters_attrib = WriteManifestDoc.CreateAttribute("Parameters");
				Parameters_attrib.Value = Parameters;
				xmlnode.Attributes.Append(Parameters_attrib);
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
			foreach(XmlAttribute attrib in node.Attributes)
			{
				try
				{
					switch (attrib.Name.Trim_NS())
					{
						case "GroupId":
							this.GroupId = attrib.Value;
							// The setters silently reject bad values, so a mismatch with the raw
							// attribute marks the entry bad.
							if (!attrib.Value.Equals(GroupId)) {this.IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);}
							break;
						case "Parameters":
							this.Parameters = attrib.Value;
							if (!attrib.Value.Equals(Parameters)) {this.IsBadEntry = true;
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
			if (GroupId == null || Parameters == null) { return false;}
			return true;
		} // end of VerifyRequirements()
		#endregion
	} // end of class ParameterGroup
} //end of namespace
