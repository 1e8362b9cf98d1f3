/*
 * Builds one App-V script entry from an XML element. The caller supplies where the script came
 * from and which event it belongs to. The constructor reads the element's RunInVirtualEnvironment
 * attribute and its Path, Arguments, Wait and ApplicationId children into properties, comparing
 * names case-insensitively by upper-casing them. Anything absent or unrecognised leaves the
 * matching property at its default, so the nullable flags separate "not stated" from an explicit
 * true or false.
 */
using System;
using System.IO;
using System.Xml;


namespace RepackageMsix.Analysis
    {
    public class AnalyzedAppVScript
        {
        public AppVScriptSource Source { get; set; }

        public AppVScriptEventType EventType { get; set; }

        public string Path { get; set; }
        public string Arguments { get; set; }

        public bool Wait { get; set; }
        public string Timeout { get; set; }
        /// <summary>
        /// Stays null unless a Wait child carries a RollbackOnError attribute whose value is true/1
        /// or false/0, in any case.
        /// </summary>
        public bool? Rollback { get; set; }

        /// <summary>
        /// Stays null unless the element's RunInVirtualEnvironment attribute is true/1 or false/0;
        /// any other value leaves it null.
        /// </summary>
        public bool? RunInVE { get; set; }

        public string ApplicationId { get; set; }

        public AnalyzedAppVScript(AppVScriptSource source, AppVScriptEventType eventType, System.Xml.XmlNode Xn)
            {
            Source = source;
            EventType = eventType;

            // With a null node only Source and EventType are set, and all other properties keep
            // their defaults.
            if (Xn != null)
                {
                if (Xn.Attributes != null)
                    {
                    foreach (XmlAttribute riveAttr in Xn.Attributes)
                        {
                        try
                            {
                            // Example: RunInVirtualEnvironment="True" upper-cases to TRUE and sets
                            // RunInVE to true, while a value such as "yes" matches no case and
                            // leaves it null.
                            if (riveAttr.Name.ToUpper() == "RUNINVIRTUALENVIRONMENT")
                                {
                                string val = riveAttr.Value.ToUpper();
                                switch (val)
                                    {
                                    case "TRUE":
                                    case "1":
                                        RunInVE = true;
                                        break;
                                    case "FALSE":
                                    case "0":
                                        RunInVE = false;
                                        break;
                                    default:
                                        break;
                                    }
                                }
                            }
                        catch
                            {

                            }
                        }
                    }

                // Child names outside the four handled ones are ignored; when a name repeats, the
                // later child overwrites the value taken from the earlier one.
                foreach (XmlNode xn in Xn.ChildNodes)
                    {
                    string name = xn.Name.ToUpper();
                    switch (name)
                        {
                        case "PATH":
                            try
                                {
                                Path = xn.InnerText;
                                }
                            catch
                                {

                                }
                            break;

                        case "ARGUMENTS":
                            try
                                {
                                Arguments = xn.InnerText;
                                }
                            catch
                                {

                                }
                            break;

                        case "WAIT":
                            try
                                {
                                // The mere presence of a Wait element turns Wait on, whether or
                                // not it has attributes.
                                Wait = true;
                                if (xn.Attributes != null)
                                    {
                                    foreach (XmlAttribute waitAttr in xn.Attributes)
                                        {
                                        string waitAttrName = waitAttr.Name.ToUpper();
                                        switch (waitAttrName)
                                            {
                                            case "ROLLBACKONERROR":
                                                switch (waitAttr.Value.ToUpper())
                                                    {
                                                    case "TRUE":
                                                    case "1":
                                                        Rollback = true;
                                                        break;
                                                    case "FALSE":
                                                    case "0":
                                                        Rollback = false;
                                                        break;
                                                    }
                                                break;

                                            case "TIMEOUT":
                                                // Timeout is kept as the raw attribute text and is
                                                // not parsed into a number.
                                                Timeout = waitAttr.Value;
                                                break;
                                            }
                                        }
                                    }
                                }
                            catch
                                {

                                }
                            break;

                        case "APPLICATIONID":
                            try
                                {
                                ApplicationId = xn.InnerText;
                                }
                            catch
                                {

                                }
                            break;
                        }
                    }
                }
            }
        }
    }
