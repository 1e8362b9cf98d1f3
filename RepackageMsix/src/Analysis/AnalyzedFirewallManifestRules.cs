/*
 * Wraps a manifest FirewallRules set and gives a one-line text form of each rule for display. Its
 * port matching methods take one kind of port list and check each entry against the rule list by
 * exact string equality. They stop at the first entry that has no match.
 */
using RepackageMsix.IPackage.Desktop2;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFirewallManifestRules
    {
        public FirewallRules MRules { get; set; }
        public bool IsInRegistry { get; set; }
        public AnalyzedFirewallManifestRules(FirewallRules mRules)
        {
            MRules = mRules;
        }
        /// <summary>
        /// Returns true when every entry equals some rule's LocalPortMin by ordinal, case-sensitive
        /// comparison; only the minimum is compared. For example, ["80","443"] against rules with
        /// minimums "80" and "8080" returns false at "443", and an empty list returns true.
        /// </summary>
        public bool HasMatchingLPortList(List<string> lportList)
        {
            bool allFound = true;
            foreach (string lport in lportList)
            {
                bool found = false;
                foreach (FirewallRules_Rule fwr in MRules.FirewallRules_RuleList)
                {
                    if (string.Equals(fwr.LocalPortMin, lport))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return allFound;
        }
        /// <summary>
        /// Each entry is a "min-max" range such as "5000-5010" and matches only a rule whose
        /// LocalPortMin is "5000" and whose LocalPortMax is "5010". An entry without exactly one
        /// hyphen, such as "5000", never matches and makes the whole result false.
        /// </summary>
        public bool HasMatchingLPort2_10List(List<string> lport2_10List)
        {
            bool allFound = true;
            foreach (string lport in lport2_10List)
            {
                bool found = false;
                string[] ports = lport.Split('-');
                if (ports.Count() == 2)
                {
                    foreach (FirewallRules_Rule fwr in MRules.FirewallRules_RuleList)
                    {
                        if (string.Equals(fwr.LocalPortMin, ports[0]) && string.Equals(fwr.LocalPortMax, ports[1]))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return allFound;
        }
        /// <summary>
        /// Remote-port counterpart of HasMatchingLPortList, compared against RemotePortMin only,
        /// with the same early false and the same true for an empty list.
        /// </summary>
        public bool HasMatchingRPortList(List<string> rportList)
        {
            bool allFound = true;
            foreach (string rport in rportList)
            {
                bool found = false;
                foreach (FirewallRules_Rule fwr in MRules.FirewallRules_RuleList)
                {
                    if (string.Equals(fwr.RemotePortMin, rport))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return allFound;
        }
        /// <summary>
        /// Remote counterpart of the range check, with the same "min-max" split and the same false
        /// result for an entry that does not split into two parts.
        /// </summary>
        public bool HasMatchingRPort2_10List(List<string> rport2_10List)
        {
            bool allFound = true;
            foreach (string rport in rport2_10List)
            {
                bool found = false;
                string[] ports = rport.Split('-');
                if (ports.Count() == 2)
                {
                    foreach (FirewallRules_Rule fwr in MRules.FirewallRules_RuleList)
                    {
                        if (string.Equals(fwr.RemotePortMin, ports[0]) && string.Equals(fwr.RemotePortMax, ports[1]))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return allFound;
        }
        public bool HasMatchingLA6List(List<string> la6List)
        {
            return true;
        }
        public bool HasMatchingRA6List(List<string> ra6List)
        {
            return true;
        }
        public string GetExecutable
        {
            get { return MRules.Executable; }
        }
        /// <summary>
        /// Builds one line per rule that starts with Profile, Direction and IpProtocol, and appends
        /// each port field, e.g. " LocalPortMin=80", only when that field is non-null. A null rule
        /// set gives an empty list.
        /// </summary>
        public List<string> GetRulesDisplayForm
        {
            get
            {
                List<string> Rulelist = new List<string>();
                if (MRules != null)
                {
                    foreach (FirewallRules_Rule rule in MRules.FirewallRules_RuleList)
                    {
                        string outrule = "Profile=" + rule.Profile + " Direction=" + rule.Direction + " IpProtocol=" + rule.IPProtocol;
                        if (rule.LocalPortMin != null)
                        {
                            outrule = outrule + " LocalPortMin=" + rule.LocalPortMin;
                        }
                        if (rule.LocalPortMax != null)
                        {
                            outrule = outrule + " LocalPortMax=" + rule.LocalPortMax;
                        }
                        if (rule.RemotePortMin != null)
                        {
                            outrule = outrule + " RemotePortMin=" + rule.RemotePortMin;
                        }
                        if (rule.RemotePortMax != null)
                        {
                            outrule = outrule + " RemotePortMax=" + rule.RemotePortMax;
                        }
                        Rulelist.Add(outrule);
                    }
                }
                return Rulelist;
            }
        }
    }
}
