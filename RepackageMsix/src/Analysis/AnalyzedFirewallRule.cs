/*
 * Parses one pipe-delimited firewall rule string into typed properties and decides whether it can
 * be carried over as a fixable rule. The constructor stores the name and raw value, then calls
 * ParseValue to fill the fields and Validate to judge them, so that order matters: Validate reads
 * only what parsing set. The Get* properties rebuild pipe-joined strings from the parsed fields
 * for display. GetIsFixable combines IsInManifest with the outcome of validation.
 */
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFirewallRule
    {
        public string vName { get; set; } = null;
        public string Value { get; set; } = null;
        public bool IsInManifest { get; set; } = false;
        public string WhyNotFixable { get; set; } = null;

        public string Version { get; set; } = null;
        public string Action { get; set; } = null;
        public string Active { get; set; } = null;
        public string Dir { get; set; } = null;
        public string Protocol { get; set; } = null;
        public bool ProfilePublic { get; set; } = false;
        public bool ProfilePrivate { get; set; } = false;
        public bool ProfileDomain { get; set; } = false;
        public string LPort { get; set; } = null;
        public string LPort2_10 { get; set; } = null;
        public string RPort { get; set; } = null;
        public string RPort2_10 { get; set; } = null;

        public string ICMP4 { get; set; } = null;
        public string ICMP6 { get; set; } = null;
        public List<string> LA6 { get; set; } = new List<string>();
        public List<string> RA6 { get; set; } = new List<string>();
        public string App { get; set; } = null;
        public string Svc { get; set; } = null;
        public string Name { get; set; } = null;
        public string Desc { get; set; } = null;
        public string EmbedCtxt { get; set; } = null;
        public string LuOwn { get; set; } = null;
        public string AppPkgId { get; set; } = null;
        public string Platform { get; set; } = null;
        public string Platform2 { get; set; } = null;
        public List<string> Others { get; set; } = new List<string>();
        /// <summary>
        /// Joins the set profile flags in Public, Private, Domain order; with Public and Domain set
        /// it yields "Public|Domain", and with none set it yields an empty string.
        /// </summary>
        public string GetProfileList {
            get
            {
                string o  = "";
                if (ProfilePublic) o += "Public|";
                if (ProfilePrivate) o += "Private|";
                if (ProfileDomain) o += "Domain|";
                return o.TrimEnd('|');
            }
        }

        /// <summary>
        /// Appends LPort, LPort2_10 and then every LA6 entry, each followed by '|', and trims the
        /// trailing separator; LPort "80" plus LA6 {"x"} gives "80|x".
        /// </summary>
        public string GetLocalPorts
        {
            get
            {
                string o = "";
                if (!string.IsNullOrEmpty(LPort)) o += LPort + "|";
                if (!string.IsNullOrEmpty(LPort2_10)) o += LPort2_10 + "|";
                if (LA6.Count > 0)
                {
                    foreach (var la6 in LA6)
                    {
                        o += la6 + "|";
                    }
                }
                return o.TrimEnd('|');
            }
        }

        /// <summary>
        /// Mirrors GetLocalPorts for the remote fields, using RPort, RPort2_10 and RA6.
        /// </summary>
        public string GetRemotePorts {
            get
            {
                string o = "";
                if (!string.IsNullOrEmpty(RPort)) o += RPort + "|";
                if (!string.IsNullOrEmpty(RPort2_10)) o += RPort2_10 + "|";
                if (RA6.Count > 0)
                {
                    foreach (var la6 in RA6)
                    {
                        o += la6 + "|";
                    }
                }
                return o.TrimEnd('|');
            }
        }

        /// <summary>
        /// Three-state result: null when the rule is already in the manifest, otherwise the inverse
        /// of IsNotFixable.
        /// </summary>
        public bool? GetIsFixable
        {
            get
            {
               if (IsInManifest)
                {
                    return null;
                }
               return !IsNotFixable;
            }
        }
        /// <summary>
        /// Starts true, but Validate runs in the constructor and resets it, so after construction
        /// it reflects the validation outcome.
        /// </summary>
        public bool IsNotFixable { get; set; } = true;

        /// <summary>
        /// The value must not be null, because ParseValue splits it directly.
        /// </summary>
        public AnalyzedFirewallRule(string name, string value)
        {
            vName = name;
            Value = value;
            ParseValue();
            Validate();
        }

        /// <summary>
        /// Splits on '|' and routes each token by its lowercased key; because w[1] is only the text
        /// between the first and second '=', "desc=a=b" stores just "a". The try wraps each token
        /// separately, so an exception on one token leaves the remaining tokens still parsed.
        /// </summary>
        private void ParseValue()
        {
            var all = Value.Split('|');
            foreach (var v in all)
            {
                try
                {
                    if (v.Contains("="))
                    {
                        var w = v.Split('=');
                        switch (w[0].ToLower())
                        {
                            case "action": Action = w[1]; break;
                            case "active": Active = w[1]; break;
                            case "dir": Dir = w[1]; break;
                            case "protocol": Protocol = w[1]; break;
                            // Repeated profile tokens accumulate, so
                            // "profile=public|profile=domain" sets two flags; an unrecognised
                            // profile keeps the whole token in Others.
                            case "profile":
                                if (w[1].ToLower().Equals("public")) ProfilePublic = true;
                                else if (w[1].ToLower().Equals("private")) ProfilePrivate = true;
                                else if (w[1].ToLower().Equals("domain")) ProfileDomain = true;
                                else Others.Add(v); break;
                            case "lport": LPort = w[1]; break;
                            case "lport2_10": LPort2_10 = w[1]; break;
                            case "rport": RPort = w[1]; break;
                            case "rport2_10": RPort2_10 = w[1]; break;
                            case "icmp4": ICMP4 = w[1]; break;
                            case "icmp6": ICMP6 = w[1]; break;
                            // LA6 and RA6 may appear many times, so they collect into lists rather
                            // than overwriting.
                            case "la6": LA6.Add(w[1]); break;
                            case "ra6": RA6.Add(w[1]); break;
                            case "app": App = w[1]; break;
                            case "svc": Svc = w[1]; break;
                            case "name": Name = w[1]; break;
                            case "desc": Desc = w[1]; break;
                            case "embedctxt": EmbedCtxt = w[1]; break;
                            case "luown": LuOwn = w[1]; break;
                            case "apppkgid": AppPkgId = w[1]; break;
                            case "platform": Platform = w[1]; break;
                            case "platform2": Platform2 = w[1]; break;
                            // Unknown keys store only their value part, unlike unknown profiles,
                            // which keep the key too.
                            default: Others.Add(w[1]); break;
                        }
                    } else if (v.ToLower().StartsWith("v"))
                    {
                        Version = v;
                    } else
                    {
                        Others.Add(v);
                    }
                } catch
                {

                }
            }
        }

        /// <summary>
        /// Clears the flag first, then sets it on the first failing check; the AppPkgId check runs
        /// first, so its reason wins over the missing-fields reason.
        /// </summary>
        private void Validate()
        {
            IsNotFixable = false;
            if (!string.IsNullOrEmpty(AppPkgId))
            {
                WhyNotFixable =
                    "AppPkgId is present, indicating this was for a packaged app and is probably background noise in the capture.";
                IsNotFixable = true;
                return;
            }

            // Name, Dir and Protocol must all be non-empty; lacking any one makes the rule not
            // fixable.
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Dir) || string.IsNullOrEmpty(Protocol))
            {
                IsNotFixable = true;
                WhyNotFixable = "Missing required fields";
                return;
            }
        }
    }
}
