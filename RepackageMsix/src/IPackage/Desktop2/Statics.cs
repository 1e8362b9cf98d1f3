/*
 * Static checks that a string is one of a fixed set of allowed values for event log types and for
 * firewall rule direction, IP protocol and profile, or that it is a valid port number. The set
 * checks use exact, case-sensitive comparison and call Equals on the argument, so they expect a
 * non-null string. The port check handles null itself.
 */
using System;





namespace RepackageMsix.IPackage.Desktop2
{
  public class Statics
  {
    public static bool Validate_DesktopEventLoggingType_String(string test)
      {
        if (test.Equals ("EVENTLOG_AUDIT_FAILURE"      ) == true) return true;
        if (test.Equals ("EVENTLOG_AUDIT_SUCCESS"      ) == true) return true;
        if (test.Equals ("EVENTLOG_ERROR_TYPE"         ) == true) return true;
        if (test.Equals ("EVENTLOG_INFORMATION_TYPE"   ) == true) return true;
        if (test.Equals ("EVENTLOG_WARNING_TYPE"       ) == true) return true;

        return false;
      }


    public static bool Validate_FirewallRuleDirection_String(string test)
      {
        // Only lower-case in and out are accepted; IN or Out fails.
        if (test.Equals ("in" ) == true) return true;
        if (test.Equals ("out") == true) return true;

        return false;
      }


    public static bool Validate_FirewallRuleIPProtocol_String(string test)
      {
        if (test.Equals ("AH"       ) == true) return true;
        if (test.Equals ("EGP"      ) == true) return true;
        if (test.Equals ("ESP"      ) == true) return true;
        if (test.Equals ("GGP"      ) == true) return true;
        if (test.Equals ("GRE"      ) == true) return true;
        if (test.Equals ("HMP"      ) == true) return true;
        if (test.Equals ("ICMPv4"   ) == true) return true;
        if (test.Equals ("ICMPv6"   ) == true) return true;
        if (test.Equals ("IGMP"     ) == true) return true;
        if (test.Equals ("OSPFIGP"  ) == true) return true;
        if (test.Equals ("PUP"      ) == true) return true;
        if (test.Equals ("RDP"      ) == true) return true;
        if (test.Equals ("RSVP"     ) == true) return true;
        if (test.Equals ("RVD"      ) == true) return true;
        if (test.Equals ("TCP"      ) == true) return true;
        if (test.Equals ("UDP"      ) == true) return true;

        return false;
      }


    /// <summary>
    /// Parses with Convert.ToInt64; a non-numeric or too-large string throws, is caught, and gives
    /// false. Example: "443" passes, while "0" and "65536" fall outside the 1 to 65535 range and
    /// fail.
    /// </summary>
    public static bool Validate_FirewallRulePort_String (string test)
      {
        if (test == null)
          return false;

        try { Int64 x = Convert.ToInt64 (test);

              if (x >= 1 && x <= 65535)
                return true;
            }
        catch { }

        return false;
      }


    public static bool Validate_FirewallRuleProfile_String(string test)
      {
        // Values must match exactly, including the mixed case of domainAndPrivate.
        if (test.Equals ("domain"          ) == true) return true;
        if (test.Equals ("private"         ) == true) return true;
        if (test.Equals ("domainAndPrivate") == true) return true;
        if (test.Equals ("public"          ) == true) return true;
        if (test.Equals ("all"             ) == true) return true;

        return false;
      }


  }
}
