/*
 * Models a uap4 Font entry holding one File path, set from a string or parsed from an XmlNode.
 * Every constructor calls Clear first. Parsing reads the attributes, then keeps child comments,
 * then requires File. The File setter keeps its old value when given a name that fails validation,
 * so callers compare what they assigned with what was stored and set IsBadEntry on a mismatch.
 * Errors inside the parse loops are caught, logged through the event-log helpers and turned into
 * IsBadEntry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap4
{
	public class Font
    {
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();

		/// <summary>
		/// Returns the text after the last backslash, e.g. Fonts\a.ttf gives a.ttf. A null File, or
		/// one with no backslash, comes back unchanged.
		/// </summary>
		public string GetJustFileName
		{
			get
			{
				if (File != null && File.Contains('\\'))
					return File.Substring(File.LastIndexOf('\\') + 1);
				else
					return File;
			}
		}


		private string _File;


		public string File
		{
			get
			{
				return _File;
			}

			set
			{
				// Null is always accepted so Clear can reset the field. A rejected value leaves
				// the previous one in place rather than throwing.
				if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
					_File = value;
			}
		}

		public Font(string packagename)
		{
			Clear();

			File = packagename;

			// A mismatch means the setter rejected packagename, so File stayed null. A null
			// packagename matches null and is not flagged.
			if (!string.Equals(File, packagename))
				IsBadEntry = true;
		}


		public Font(XmlNode node)
		{
			Clear();

			if (node != null)
				ReadInXmlNodeData(node);
		}


		public Font()
		{
			Clear();
		}


		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			File = null;
		}

		public Font DeepClone()
		{
			Font ret = new Font();

			if (_File != null)
				ret.File = (string)File.Clone();

			return ret;
		}

		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (attr.Name)
                    {
						case "File":
							File = attr.Value;
							// After Clear, File is null, so a rejected value leaves null here,
							// Equals returns false and the entry is flagged.
							if (!attr.Value.Equals(File))
							{
								IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
							}
                            break;

						// The uap4 namespace declaration is allowed on this element and ignored.
						case "xmlns:uap4":
							break;

						default:
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
							break;
					}
				}
				catch (System.Exception ex)
				{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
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
							// Unknown child elements are logged, but unlike unknown attributes
							// they leave IsBadEntry unchanged.
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cNode.Name);
							break;
					}
				}
				catch (System.Exception ex)
				{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
			}


			if (!VerifyRequirements())
			{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
		}

		private bool VerifyRequirements()
		{
			if (File == null)
				return false;

			return true;
		}


	}
}
