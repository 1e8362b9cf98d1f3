/*
 * Holds an XML analysis report's state: the document, its root and fixes elements, save flags, a
 * temp path and the file name.
 */
using System.Xml;

namespace RepackageMsix_OutputReport
{
    public class OutputReportClass
    {
        public XmlDocument Xml_Document;
        public XmlElement ReportRootElement;
        public XmlElement El_Fixes;

        public bool InitialDocumentCreated; // docuemnt must be saved another time
        public bool FileNeedsReSaving; // force a resave

        public string BaseTempPath;

        string _AnalysisReportFileName;
        public string AnalysisReportFileName { get { return _AnalysisReportFileName; } set { _AnalysisReportFileName = value; } }

        /// <summary>
        /// Sets only the file name; the XML fields and temp path stay null and both flags false
        /// until assigned.
        /// </summary>
        public OutputReportClass(string filename)
        {
            _AnalysisReportFileName = filename;
        }
    }



}
