/*
 * Models a uap4 InputType element of a media codec: a required SubType plus optional MkvCodecId
 * and CodecMimeType attributes that belong to the uap5 and uap6 namespaces. Each value sits behind
 * a validating setter that keeps its old value when the check fails, and the reader spots this by
 * comparing the stored value with the attribute text. Reading matches attributes by local name and
 * checks the prefix separately, accepts only comments as children, then requires SubType. Writing
 * registers each namespace only when it is needed. The element holds no CLSIDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap4
{
	public class MediaCodecsInput
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();


		private string _SubType;

		private string _Uap5_MkvCodecId;

		private string _Uap6_CodecMimeType;


		public string SubType
		{
			get
			{
				return _SubType;
			}

			set
			{
				// Null clears the field. Any other value is stored only if the subtype check
				// passes; otherwise the field keeps what it had.
				if (value == null || GeneralTypes.Statics.Validate_MediaCodecSubType_String(value))
					_SubType = value;
			}

		}

		public string Uap5_MkvCodecId
		{
			get
			{
				return _Uap5_MkvCodecId;
			}

			set
			{
				// A value that fails the check is dropped silently here. Callers detect this by
				// comparing afterwards.
				if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
					_Uap5_MkvCodecId = value;
			}

		}

		public string Uap6_CodecMimeType
		{
			get
			{
				return _Uap6_CodecMimeType;
			}

			set
			{
				if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
					_Uap6_CodecMimeType = value;
			}

		}


		public MediaCodecsInput(XmlNode node)
		{
			Clear();

			if (node != null)
				ReadInXmlNodeData(node);
		}


		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			SubType = null;
			Uap5_MkvCodecId = null;
			Uap6_CodecMimeType = null;
		}


		public MediaCodecsInput DeepClone()
		{
			// Only the three attribute values are copied. Comments and IsBadEntry start as Clear
			// left them.
			MediaCodecsInput ret = new MediaCodecsInput(null);

			if (_SubType != null)
				ret.SubType = (string)_SubType.Clone();

			if (_Uap5_MkvCodecId != null)
				ret.Uap5_MkvCodecId = (string)_Uap5_MkvCodecId.Clone();

			if (_Uap6_CodecMimeType != null)
				ret.Uap6_CodecMimeType = (string)_Uap6_CodecMimeType.Clone();

			return ret;
		}


		/// <summary>
		/// No attribute of this element holds a CLSID, so both queries answer false for any input.
		/// </summary>
		public bool HasClsidReference(string clsid)
		{
			return false;
		}


		public bool HasClsidDefinition(string clsid)
		{
			return false;
		}


		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			// The element written is named InputType, not after this class.
			XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "InputType", ns.Value);


			if (SubType != null)
			{
				// SubType is written without a prefix, while the uap5 and uap6 attributes below
				// are created in their own namespaces.
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("SubType");
				attr.Value = SubType;
				node.Attributes.Append(attr);
			}


			if (Uap5_MkvCodecId != null)
			{
				// uap5 is added to the shared definitions only when MkvCodecId is set, so an input
				// without it adds no uap5 entry.
				NameSpace uap5Ns = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap5.DeclareNameSpace.uri);
				if (uap5Ns == null)
				{
					NameSpaceDefinitions.AddToList("uap5", global::RepackageMsix.IPackage.Uap5.DeclareNameSpace.uri);
					uap5Ns = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap5.DeclareNameSpace.uri);
				}

				XmlAttribute attr = WriteManifestDoc.CreateAttribute(uap5Ns.Key, "MkvCodecId", uap5Ns.Value);
				attr.Value = Uap5_MkvCodecId;
				node.Attributes.Append(attr);
			}


			if (Uap6_CodecMimeType != null)
			{
				// The same on-demand registration applies to uap6 for CodecMimeType.
				NameSpace uap6Ns = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri);
				if (uap6Ns == null)
				{
					NameSpaceDefinitions.AddToList("uap6", global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri);
					uap6Ns = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri);
				}

				XmlAttribute attr = WriteManifestDoc.CreateAttribute(uap6Ns.Key, "CodecMimeType", uap6Ns.Value);
				attr.Value = Uap6_CodecMimeType;
				node.Attributes.Append(attr);
			}


			if (XmlCommentList != null)
			{
				foreach (string comment in XmlCommentList)
				{
					XmlComment XComment = WriteManifestDoc.CreateComment(comment);
					node.AppendChild(XComment);
				}
			}


			return node;
		}


		private void ReadInXmlNodeData(XmlNode node)
		{
			// Prefixes from the attribute names are lower-cased before being compared with these,
			// so UAP5:MkvCodecId matches uap5.
			string prefix = DeclareNameSpace.prefix;
			string uap5Prefix = global::RepackageMsix.IPackage.Uap5.DeclareNameSpace.prefix;
			string uap6Prefix = global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.prefix;

			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					string[] colonParts;

					// Switching on LocalName lets one case handle both prefixed and unprefixed
					// forms. The prefix is then checked by splitting Name at the colon.
					switch (attr.LocalName)
					{
						case "SubType":
							colonParts = attr.Name.Split(':');
							// Two parts means a prefix was given, e.g. uap4:SubType splits into
							// uap4 and SubType. Any prefix other than uap4 is reported as an
							// unknown attribute.
							if (colonParts.Count() == 2)
							{
								if (colonParts[0].ToLower().Equals(prefix))
								{
									SubType = attr.Value;
									// After Clear the field is null, so a rejected value leaves
									// null, Equals returns false and the entry is flagged.
									if (!attr.Value.Equals(SubType))
									{
										IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
									}
								}
								else
								{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); }
							}
							else
							{
								// An unprefixed SubType is also accepted and validated the same
								// way.
								SubType = attr.Value;
								if (!attr.Value.Equals(SubType))
								{
									IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
								}
							}

							break;

						case "MkvCodecId":
							colonParts = attr.Name.Split(':');
							// MkvCodecId must carry a prefix. A bare MkvCodecId gives one part and
							// is reported as a bad value, and a prefix other than uap5 is reported
							// as an unknown attribute.
							if (colonParts.Count() == 2)
							{
								if (colonParts[0].ToLower().Equals(uap5Prefix))
								{
									Uap5_MkvCodecId = attr.Value;
									if (!attr.Value.Equals(Uap5_MkvCodecId))
									{
										IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
									}
								}
								else
								{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); }
							}
							else
							{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }

							break;

						case "CodecMimeType":
							colonParts = attr.Name.Split(':');
							// Same rule as MkvCodecId, except the prefix must be uap6.
							if (colonParts.Count() == 2)
							{
								if (colonParts[0].ToLower().Equals(uap6Prefix))
								{
									Uap6_CodecMimeType = attr.Value;
									if (!attr.Value.Equals(Uap6_CodecMimeType))
									{
										IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
									}
								}
								else
								{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); }
							}
							else
							{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }

							break;

						default:
							// Any other local name flags the entry as an unknown attribute.
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
							break;
					}
				}
				catch (System.Exception ex)
				{
					IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}


			foreach (XmlNode cNode in node.ChildNodes)
			{
				try
				{
					switch (cNode.Name.Trim_NS())
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(cNode.InnerText));
							break;

						default:
							// Anything besides a comment flags the element, text nodes included.
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cNode.Name);
							break;
					}
				}
				catch (System.Exception ex)
				{
					IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}


			if (!VerifyRequirements())
			{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
		}


		private bool VerifyRequirements()
		{
			// Only SubType is required. The uap5 and uap6 values may be absent.
			if (SubType == null)
				return false;

			return true;
		}

	}
}
