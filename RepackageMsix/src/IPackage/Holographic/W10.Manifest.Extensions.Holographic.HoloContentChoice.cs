/*
 * Parses a holographic content choice from an XmlNode into a single file path, taken from its
 * Value attribute or, failing that, from the element's text, and sets IsBadEntry with an event-log
 * entry when parsing fails.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Holographic
{
	public class HoloContentChoice
	{
		public bool	IsBadEntry;

		/// <summary>
		/// Xml comment lines associated with this element
		/// </summary>
		public List<String> XmlCommentList {get;set;} = new List<string>();

		// The relative path of the holographic content file.
		private string _HoloContent;
		public string	HoloContent
		{
			get { return _HoloContent; }
			set{ if (value==null || GeneralTypes.Statics.Validate_FileName_String(value)) 
				{_HoloContent = value;} }
		}

		#region constructors
		public HoloContentChoice(XmlNode node)
		{
			this.Clear();

			if (node != null)
			{
				this.ReadInXmlNodeData(node);
			}
		}
		#endregion

		public void Clear()
		{
			this.IsBadEntry = false;
			XmlCommentList.Clear();
			HoloContent = null;
		} // end of Clear()

		#region private methods
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach(XmlAttribute attrib in node.Attributes)
			{
				try
				{
					// Names are matched raw, without Trim_NS, so a prefixed Value attribute falls
					// to the default case.
					switch (attrib.Name)
					{
						case "Value":
							// Writes the field directly, so the Value attribute skips the
							// Validate_FileName_String check in the setter.
							this._HoloContent = attrib.Value;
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
			if (HoloContent == null)
			{
				// With no Value attribute the text content is used, so
				// <HoloContentChoice>model.holo</HoloContentChoice> yields "model.holo"; this path
				// also skips the setter.
				this._HoloContent = node.InnerText;
			}

			if (HoloContent == null)
			{
				this.IsBadEntry = true;
			}

			if (!VerifyRequirements())
			{
				this.IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		} // end of ReadInXmlNodeData()


		private bool VerifyRequirements()
		{
			if (HoloContent == null) { return false;}
			return true;
		} // end of VerifyRequirements()
		#endregion
	} // end of class HoloContentChoice
} //end of namespace
