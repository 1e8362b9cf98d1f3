/*
 * Describes one resource entry by its Language, Scale and DxFeatureLevel attributes, each optional
 * and each checked by its setter. Reading parses the attributes, then accepts only comment
 * children; any other child marks the entry bad. VerifyRequirements always returns true, so the
 * missing-requirements log is never written from here. CreateNode writes only the attributes that
 * are set, under the names they were read with.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2017
{
	using Statics = global::RepackageMsix.IPackage.GeneralTypes.Statics;

    public class Resource
	{
		public bool IsBadEntry;
		public List<string> XmlCommentList { get; set; } = new List<string>();

		private string _Language;
		/// <summary>
		/// Language is only checked to be non-empty here, while Scale has its own validator.
		/// </summary>
		public string Language { get { return _Language; } set { if (value == null || Statics.Validate_NonEmpty_String(value)) _Language = value; } }
		private string _Scale;
		public string Scale { get { return _Scale; } set { if (value == null || Statics.Validate_Scale_All_String(value)) _Scale = value; } }
		private string _DxFeatureLevel;
		/// <summary>
		/// The property is spelled DXFeatureLevel, but the XML attribute read and written is
		/// DxFeatureLevel.
		/// </summary>
		public string DXFeatureLevel { get { return _DxFeatureLevel; } set { if (value == null || Statics.Validate_NonEmpty_String(value)) _DxFeatureLevel = value; } }

		public Resource(XmlNode node)
		{
			Clear();

			if (node != null) ReadInXmlNodeData(node);
		}
		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			_Language = null;
			_Scale = null;
			_DxFeatureLevel = null;
		}
		public Resource DeepClone()
		{
			// The copy starts cleared, so IsBadEntry and XmlCommentList are not carried over.
			var Dup = new Resource(null);
			if (_Language != null) Dup.Language = (string)_Language.Clone();
			if (_Scale != null) Dup.Scale = (string)_Scale.Clone();
			if (_DxFeatureLevel != null) Dup.DXFeatureLevel = (string)_DxFeatureLevel.Clone();
			return Dup;
		}
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			if (Language != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Language");
				attr.Value = Language;
				node.Attributes.Append(attr);
			}
			if (Scale != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Scale");
				attr.Value = Scale;
				node.Attributes.Append(attr);
			}
			if (DXFeatureLevel != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("DxFeatureLevel");
				attr.Value = DXFeatureLevel;
				node.Attributes.Append(attr);
			}
			return node;
		}
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (Statics.Trim_NS(attr.Name))
					{
						case "Language":
							{
								Language = attr.Value;
								// A value the setter refused leaves Language unequal to the
								// attribute text, which flags the entry.
								if (attr.Value.Equals(Language) == false) IsBadEntry = true;
								break;
							}

						case "Scale":
							{
								Scale = attr.Value;
								if (attr.Value.Equals(Scale) == false) IsBadEntry = true;
								break;
							}

						case "DxFeatureLevel":
							{
								DXFeatureLevel = attr.Value;
								if (attr.Value.Equals(DXFeatureLevel) == false) IsBadEntry = true;
								break;
							}

						default:
							{
								// An attribute outside the three known names is logged and not
								// stored, so CreateNode will not write it back.
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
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

			// A resource element takes no child elements. Only comments are accepted.
			foreach (XmlNode subNode in node.ChildNodes)
			{
				try
				{
					switch (Statics.Trim_NS(subNode.Name))
					{
						case "#comment":
							{
								XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
								break;
							}
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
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

			if (VerifyRequirements() == false)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}
		private bool VerifyRequirements()
		{
			return true;
		}
	}
}
