/*
 * Writes the analysis report as a plain text log. The file name pattern is fixed in the
 * constructor, the real file is created with a header on the first WriteToFile, each call appends
 * one line, and ForceCloseOut appends a footer. The file is opened and closed on every write, so
 * no handle stays open between calls.
 */
using RepackageMsix.Statics;
using System;
using System.IO;

namespace RepackageMsix_OutputReport
{
    public class OutputReportClass
    {

        enum WriteStatus
        { NotInitialized, Idle, Open, Closed }

        string FilenameMask;
        public string FullFilename;
        WriteStatus WriteState;

        bool bPackageIdentity;          //PACKAGE IDENTITY INFORMATION
        bool bTimeAndDateAnalyzed;      //            Time and Date Analyzed
        bool bSchemaVersionUsed;        //            Schema Version Used
        bool bPackagedFilter;           //PACKAGED FILTERS INFORMATION


        /// <summary>
        /// Adds .log when the name contains ".log" nowhere, then resolves it to a full path through
        /// PreserveOrCreateExportFolder. Nothing is written until the first WriteToFile.
        /// </summary>
        public OutputReportClass(string relativeAnalysisReportFilename)
        {
            FilenameMask = relativeAnalysisReportFilename;
            if (!FilenameMask.Contains(".log"))  { FilenameMask += ".log"; }
            FilenameMask = PreserveOrCreateExportFolder.GetPathForFile(FilenameMask);
            WriteState = WriteStatus.NotInitialized;

            bPackageIdentity = false;
            bTimeAndDateAnalyzed = false;
            bSchemaVersionUsed = false;
            bPackagedFilter = false;
        }

        public void WriteToFile(string content)
        {
            if (WriteState == WriteStatus.NotInitialized)
            {
                // A date string is inserted into the real file name, and CreateText replaces any
                // existing file with that name.
                FullFilename = StaticClass.InsertDateStringAfterFilename(FilenameMask);
                using (TextWriter writer = File.CreateText(FullFilename))
                {
                    writer.WriteLine("ZalsaTia ANALYSIS REPORT");
                    //  Package Identity
                    bPackageIdentity = true;
                    //  Time and date analyzed
                    bTimeAndDateAnalyzed = true;
                    //  Schema version used
                    bSchemaVersionUsed = true;
                    //  Filters
                    bPackagedFilter = true;

                    // Remaining data is appended later

                    writer.WriteLine("");
                    writer.WriteLine("ANALYZED FILES");
                    writer.WriteLine("Action|Inclusion|File");
                }
                WriteState = WriteStatus.Idle;
            }
            // Every call, including the first, appends content as one line after the header.
            using (TextWriter tw = File.AppendText(FullFilename))
            {
                tw.WriteLine(content);
            }

        }

        /// <summary>
        /// Appends the footer only once the report has been started. Each further call appends
        /// another footer, and a later WriteToFile still appends after it, because only
        /// NotInitialized triggers a new header.
        /// </summary>
        public void ForceCloseOut()
        {
            if (WriteState != WriteStatus.NotInitialized)
            { 
                using (TextWriter tw = File.AppendText(FullFilename))
                {
                    tw.WriteLine("");
                    tw.WriteLine("END OF ZALSATIA ANALYSIS REPORT");
                }

                WriteState = WriteStatus.Closed;
            }
        }

        /// <summary>
        /// Ends the report by calling ForceCloseOut.
        /// </summary>
        public void Dispose()
        {
            ForceCloseOut();
        }
    }
}
