/*
 * Parses one firewall rule stored as a registry value, a pipe-separated list of Key=Value parts
 * plus a bare version part, into typed properties, and then decides whether the rule can be
 * carried over or why not. The constructor runs ParseValue and then Validate, so the fixability
 * fields are settled once construction returns. IsInManifest starts false and stays an open
 * settable flag. The Get properties turn the parsed fields into display text: joined profiles,
 * joined port lists, an IP protocol name, and a fixability flag or string.
 */
using RepackageMsix.Statics;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFirewallRegistryRule
    {
        /// <summary>
        /// Name of the registry value, stored as passed to the constructor.
        /// </summary>
        public string vName { get; set; }
        /// <summary>
        /// Raw value data read by ParseValue; it must be non-null, because the Split call sits
        /// outside the per-part catch and would throw from the constructor.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// False after construction; while true, both fixability getters report the rule as fixed
        /// regardless of IsNotFixable.
        /// </summary>
        public bool IsInManifest { get; set; }
        /// <summary>
        /// Set by Validate to true when an AppPkgId is present or a required field is missing, with
        /// the reason in WhyNotFixable.
        /// </summary>
        public bool IsNotFixable { get; set; }
        /// <summary>
        /// Stays null when Validate finds no problem.
        /// </summary>
        public string WhyNotFixable { get; set; }

        // Value properties
        public string Version { get; set; }
        /// <summary>
        /// Each scalar field below keeps the text after the first '=' of its part; if the value
        /// repeats a key, the last occurrence wins.
        /// </summary>
        public string Action { get; set; }
        public string Active { get; set; }
        public string Dir { get; set; }
        public string Protocol { get; set; }
        /// <summary>
        /// The three profile flags are set independently, so a value with several Profile parts can
        /// enable more than one.
        /// </summary>
        public bool ProfilePublic { get; set; }
        public bool ProfilePrivate { get; set; }
        public bool ProfileDomain { get; set; }
        public string ICMP4 { get; set; }
        public string ICMP6 { get; set; }
        /// <summary>
        /// Holds the path after conversion from its registry-relative form, not the raw text from
        /// the value.
        /// </summary>
        public string App { get; set; }
        public string Svc { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public string EmbedCtxt { get; set; }
        public string LuOwn { get; set; }
        /// <summary>
        /// Any non-empty value makes Validate mark the rule not fixable before the required-field
        /// check runs.
        /// </summary>
        public string AppPkgId { get; set; }
        public string Platform { get; set; }
        public string Platform2 { get; set; }

        // Display Properties

        public string GetProfileList
        {
            // Joins the set profiles in the fixed order Public, Private, Domain, e.g. Public and
            // Domain give "Public|Domain"; with none set the result is an empty string.
            get
            {
                string plist = "";
                if (ProfilePublic)
                {
                    plist = plist + "Public|";
                }
                if (ProfilePrivate)
                {
                    plist = plist + "Private|";
                }
                if (ProfileDomain)
                {
                    plist = plist + "Domain|";
                }
                return plist.TrimEnd(new char[] { '|' });
            }
        }
        /// <summary>
        /// Joins the LPort, then LPort2_10, then LA6 entries with '|', e.g. ["80"] and
        /// ["5000-5010"] give "80|5000-5010". TrimEnd drops the trailing separator, and with no
        /// entries the result is empty.
        /// </summary>
        public string GetLocalPorts
        {
            get
            {
                string ports = "";
                foreach (string port in LPortList)
                {
                    ports = ports + port + "|";
                }
                foreach (string port in LPort2_10List)
                {
                    ports = ports + port + "|";
                }
                foreach (string port in LA6List)
                {
                    ports = ports + port + "|";
                }
                return ports.TrimEnd(new char[] { '|' });
            }
        }
        /// <summary>
        /// Remote counterpart, joining the RPort, RPort2_10 and RA6 entries in that order with the
        /// same separator handling.
        /// </summary>
        public string GetRemotePorts
        {
            get
            {
                string ports = "";
                foreach (string port in RPortList)
                {
                    ports = ports + port + "|";
                }
                foreach (string port in RPort2_10List)
                {
                    ports = ports + port + "|";
                }
                foreach (string port in RA6List)
                {
                    ports = ports + port + "|";
                }
                return ports.TrimEnd(new char[] { '|' });
            }
        }
        /// <summary>
        /// Maps the decimal protocol number text to its IANA keyword by exact text match, e.g. "6"
        /// gives "TCP" and "17" gives "UDP". Text not listed, such as "06", "TCP" or "255", and
        /// listed numbers whose case only breaks, such as "61", return null.
        /// </summary>
        public string GetIpProtocol
        {
            get
            {
                if (Protocol != null)
                {
                    switch (Protocol)
                    {
                        case "0":
                            return "HOPOPT";
                        case "1":
                            return "ICMP";
                        case "2":
                            return "IGMP";
                        case "3":
                            return "GGP";
                        case "4":
                            return "IP-in-IP";
                        case "5":
                            return "ST";
                        case "6":
                            return "TCP";
                        case "7":
                            return "CBT";
                        case "8":
                            return "EGP";
                        case "9":
                            return "IGP";
                        case "10":
                            return "BBN-RCC-MON";
                        case "11":
                            return "NVP-II";
                        case "12":
                            return "PUP";
                        case "13":
                            return "ARGUS";
                        case "14":
                            return "EMCON";
                        case "15":
                            return "XNET";
                        case "16":
                            return "CHAOS";
                        case "17":
                            return "UDP";
                        case "18":
                            return "MUX";
                        case "19":
                            return "DCN-MEAS";
                        case "20":
                            return "HMP";
                        case "21":
                            return "PRM";
                        case "22":
                            return "XNS-IDP";
                        case "23":
                            return "TRUNK-1";
                        case "24":
                            return "TRUNK-2";
                        case "25":
                            return "LEAF-1";
                        case "26":
                            return "LEAF-2";
                        case "27":
                            return "RDP";
                        case "28":
                            return "IRTP";
                        case "29":
                            return "ISO-TP4";
                        case "30":
                            return "NETBLT";
                        case "31":
                            return "MFE-NSP";
                        case "32":
                            return "MERIT-INP";
                        case "33":
                            return "DCCP";
                        case "34":
                            return "3PC";
                        case "35":
                            return "IDPR";
                        case "36":
                            return "XDP";
                        case "37":
                            return "DDP";
                        case "38":
                            return "IDPR-CMTP";
                        case "39":
                            return "TP++";
                        case "40":
                            return "IL";
                        case "41":
                            return "IPv6";
                        case "42":
                            return "SDRP";
                        case "43":
                            return "IPv6-Route";
                        case "44":
                            return "IPv6-Frag";
                        case "45":
                            return "IDPR";
                        case "46":
                            return "RSVP";
                        case "47":
                            return "GRE";
                        case "48":
                            return "DSR";
                        case "49":
                            return "BNA";
                        case "50":
                            return "ESP";
                        case "51":
                            return "AH";
                        case "52":
                            return "I-NLSP";
                        case "53":
                            return "SwIPe";
                        case "54":
                            return "NARP";
                        case "55":
                            return "MOBILE";
                        case "56":
                            return "TLSP";
                        case "57":
                            return "SKIP";
                        case "58":
                            return "IPv6-ICMP";
                        case "59":
                            return "IPv6-NoNxt";
                        case "60":
                            return "IPv6-Opts";
                        case "61":
                            break;
                        case "62":
                            return "CFTP";
                        case "63":
                            break;
                        case "64":
                            return "SAT-EXPAK";
                        case "65":
                            return "KRYPTOLAN";
                        case "66":
                            return "RVD";
                        case "67":
                            return "IPPC";
                        case "68":
                            break;
                        case "69":
                            return "SAT-MON";
                        case "70":
                            return "VISA";
                        case "71":
                            return "IPCU";
                        case "72":
                            return "CPNX";
                        case "73":
                            return "CPHB";
                        case "74":
                            return "WSN";
                        case "75":
                            return "PVP";
                        case "76":
                            return "BR-SAT-MON";
                        case "77":
                            return "SUN-ND";
                        case "78":
                            return "WB-MON";
                        case "79":
                            return "WP-EXPAK";
                        case "80":
                            return "ISO-IP";
                        case "81":
                            return "VMPT";
                        case "82":
                            return "SECURE-VMTP";
                        case "83":
                            return "VINES";
                        case "84":
                            return "IPMP";
                        case "85":
                            return "NSFNET-IGP";
                        case "86":
                            return "DGP";
                        case "87":
                            return "TCF";
                        case "88":
                            return "EIGRP";
                        case "89":
                            return "OSPF";
                        case "90":
                            return "Sprite-RPC";
                        case "91":
                            return "LARP";
                        case "92":
                            return "MTP";
                        case "93":
                            return "AX.25";
                        case "94":
                            return "OS";
                        case "95":
                            return "MICP";
                        case "96":
                            return "SCC-SP";
                        case "97":
                            return "ETHERIP";
                        case "98":
                            return "ENCAP";
                        case "99":
                            break;
                        case "100":
                            return "GMTP";
                        case "101":
                            return "IPMP";
                        case "102":
                            return "PNNI";
                        case "103":
                            return "PIM";
                        case "104":
                            return "ARIS";
                        case "105":
                            return "SPS";
                        case "106":
                            return "QNX";
                        case "107":
                            return "A/N";
                        case "108":
                            return "IPComp";
                        case "109":
                            return "SNP";
                        case "110":
                            return "Compaq-Peer";
                        case "111":
                            return "IPX-in-IP";
                        case "112":
                            return "VRRP";
                        case "113":
                            return "PGM";
                        case "114":
                            break;
                        case "115":
                            return "L2TP";
                        case "116":
                            return "DDX";
                        case "117":
                            return "IATP";
                        case "118":
                            return "STP";
                        case "119":
                            return "SRP";
                        case "120":
                            return "UTI";
                        case "121":
                            return "SMP";
                        case "122":
                            return "SM";
                        case "123":
                            return "PTP";
                        case "124":
                            return "IS-IS over IPv4";
                        case "125":
                            return "FIRE";
                        case "126":
                            return "CRTP";
                        case "127":
                            return "CRUDP";
                        case "128":
                            return "SSCOPMCE";
                        case "129":
                            return "IPLT";
                        case "130":
                            return "SPS";
                        case "131":
                            return "PIPE";
                        case "132":
                            return "SCTP";
                        case "133":
                            return "FC";
                        case "134":
                            return "RSVP-E2E-IGNORE";
                        case "135":
                            return "Mobility Header";
                        case "136":
                            return "UDPLite";
                        case "137":
                            return "MPLS-in-IP";
                        case "138":
                            return "manet";
                        case "139":
                            return "HIP";
                        case "140":
                            return "Shim6";
                        case "141":
                            return "WESP";
                        case "142":
                            return "ROHC";
                        case "143":
                            return "Ethernet";
                        case "144":
                            return "AGGFRAG";
                        case "145":
                            return "NSH";
                        case "146":
                            return "Homa";
                        case "147":
                            return "BIT-EMU";
                        default:
                            break;
                    }
                    // Reached from every break above, so an unmapped number yields null rather
                    // than the raw Protocol text.
                    return null;
                }
                // Only reached when Protocol is null, so this also returns null.
                return Protocol;
            }
        }
        /// <summary>
        /// Three-state result: null when the rule is already in the manifest, otherwise true unless
        /// Validate flagged the rule.
        /// </summary>
        public bool? GetIsFixable
        {
            get
            {
                if (IsInManifest)
                {
                    // it is fixed
                    return null;
                }
                else
                {
                    // still needs fixing.
                    return !IsNotFixable;
                }
            }
        }
        /// <summary>
        /// String form of the same decision: "Fixed", or "True" or "False" from bool.ToString.
        /// </summary>
        public string GetIsFixableString
        {
            get
            {
                if (IsInManifest)
                {
                    return "Fixed";
                }
                else
                {
                    return (!IsNotFixable).ToString();
                }
            }
        }
        /// <summary>
        /// These lists come from property initializers, which run before the constructor body, so
        /// ParseValue can add to them and the port getters can enumerate them without null checks.
        /// </summary>
        public List<string> LPortList { get; set; } = new List<string>();
        public List<string> LPort2_10List { get; set; } = new List<string>();
        public List<string> RPortList { get; set; } = new List<string>();
        public List<string> RPort2_10List { get; set; } = new List<string>();
        public List<string> LA6List { get; set; } = new List<string>();
        public List<string> RA6List { get; set; } = new List<string>();
        /// <summary>
        /// Collects the parts ParseValue could not place. An unknown key contributes only its
        /// value; an unrecognized profile and a bare part that is not a version contribute the
        /// whole part.
        /// </summary>
        public List<string> Others { get; set; } = new List<string>();
        /// <summary>
        /// Order matters: Validate reads App, Dir, Protocol and AppPkgId, which ParseValue fills
        /// in.
        /// </summary>
        public AnalyzedFirewallRegistryRule(string name, string value)
        {
            vName = name;
            Value = value;
            ParseValue();
            IsInManifest = false; // assume no until proven otherwise
            Validate();
        }
        /// <summary>
        /// Splits on '|' and handles each part on its own. For example,
        /// "v2.30|Action=Allow|Dir=In|Protocol=6|LPort=80|" sets Version "v2.30", Action "Allow",
        /// Dir "In" and Protocol "6", and adds "80" to LPortList. The empty part after the final
        /// '|' lands in Others.
        /// </summary>
        private void ParseValue()
        {
            string[] parts = Value.Split('|');
            foreach (string part in parts)
            {
                // An exception while handling one part is swallowed, so only that part is skipped
                // and parsing continues with the next.
                try
                {
                    if (part.Contains("="))
                    {
                        // Splitting on every '=' means a value containing '=' keeps only the text
                        // before its own first '=', and a part such as "Name=" gives an empty
                        // value.
                        string[] prt = part.Split('=');
                        // Keys are matched case-insensitively; values keep their original case
                        // except where they are compared below.
                        switch (prt[0].ToLower())
                        {
                            case "action":
                                Action = prt[1];
                                break;
                            case "active":
                                Active = prt[1];
                                break;
                            case "dir":
                                Dir = prt[1];
                                break;
                            case "protocol":
                                Protocol = prt[1];
                                break;
                            case "profile":
                                // Each Profile part sets one flag; a value other than public,
                                // private or domain, compared case-insensitively, is kept whole in
                                // Others.
                                if (prt[1].ToLower().Equals("public"))
                                {
                                    ProfilePublic = true;
                                }
                                else if (prt[1].ToLower().Equals("private"))
                                {
                                    ProfilePrivate = true;
                                }
                                else if (prt[1].ToLower().Equals("domain"))
                                {
                                    ProfileDomain = true;
                                }
                                else
                                {
                                    Others.Add(part);
                                }
                                break;
                            case "lport":
                                // Port keys may repeat, so each occurrence is appended to its list
                                // rather than replacing the one before.
                                LPortList.Add(prt[1]);
                                break;
                            case "lport2_10":
                                LPort2_10List.Add(prt[1]);
                                break;
                            case "rport":
                                RPortList.Add(prt[1]);
                                break;
                            case "rport2_10":
                                RPort2_10List.Add(prt[1]);
                                break;
                            case "icmp4":
                                ICMP4 = prt[1];
                                break;
                            case "icmp6":
                                ICMP6 = prt[1];
                                break;
                            case "la6":
                                LA6List.Add(prt[1]);
                                break;
                            case "ra6":
                                RA6List.Add(prt[1]);
                                break;
                            case "app":
                                // a vfs file path (usually) for the application being granted this permission.
                                App = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(prt[1]); // stored in the registry with relitive paths
                                break;
                            case "svc":
                                Svc = prt[1];
                                break;
                            case "name":
                                Name = prt[1];
                                break;
                            case "desc":
                                Desc = prt[1];
                                break;
                            case "embedctxt":
                                EmbedCtxt = prt[1];
                                break;
                            case "luown":
                                LuOwn = prt[1];
                                break;
                            case "apppkgid":
                                AppPkgId = prt[1];
                                break;
                            case "platform":
                                Platform = prt[1];
                                break;
                            case "platform2":
                                Platform2 = prt[1];
                                break;
                            default:
                                // Only the value is kept for an unknown key, so the key name
                                // itself is not recorded.
                                Others.Add(prt[1]);
                                break;
                        }
                    }
                    else
                    {
                        // should be version info
                        if (part.ToLower().StartsWith("v"))
                        {
                            // Any bare part starting with v or V, in any position, becomes
                            // Version, and a later one replaces an earlier one.
                            Version = part;
                        }
                        else
                        {
                            // Other bare parts, including the empty one produced by a trailing
                            // '|', are kept in Others.
                            Others.Add(part);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// AppPkgId takes precedence, so when it is present the missing-field check is skipped.
        /// Otherwise each missing App, Dir or Protocol is named in turn, e.g. missing App and
        /// Protocol gives "Missing required fields: App Protocol". When neither branch applies,
        /// IsNotFixable stays false and WhyNotFixable stays null.
        /// </summary>
        private void Validate()
        {
            if (!string.IsNullOrEmpty(AppPkgId))
            {
                WhyNotFixable = "AppPkgId is present, indicating this was for a packaged app and is probably background noise in the capture.";
                IsNotFixable = true; // dont want to dig further
            }
            else if (string.IsNullOrEmpty(App) || string.IsNullOrEmpty(Dir) || string.IsNullOrEmpty(Protocol))
            {
                IsNotFixable = true;
                WhyNotFixable = @"Missing required fields:";
                if (string.IsNullOrEmpty(App))
                {
                    WhyNotFixable += " App";
                }
                if (string.IsNullOrEmpty(Dir))
                {
                    WhyNotFixable += " Dir";
                }
                if (string.IsNullOrEmpty(Protocol))
                {
                    WhyNotFixable += " Protocol";
                }
            }
        }
    }
}
