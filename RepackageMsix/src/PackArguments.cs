/*
 * Carries the options for one pack run: the output file name, the format flags UseCim, UseVHDx and
 * UseMakeAppX, whether and how to sign, and the certificate, password, timestamp, key-pair, token
 * and custom strings that each signing method may need. The class has fields only and no logic.
 */
namespace RepackageMsix
{
    public class PackArguments
    {
        public bool UseCim;
        public bool UseVHDx;
        public string filename;
        public bool DoSign;
        public int SigningMethod;
        public bool SignShowWindow;

        public string? signtoolcertfilename;
        public string? signtoolcertpassword;
        public string? VersionCommentForManifest;
        public string? signtooltimestamp;
        public string? keylockercertsubjectname;
        public string? keylockerpemcertsubjectname;
        public string? keylockerkeypair;

        public string? pemFile;
        public string? tokensubject;
        public string? tokenthumbprint;
        public string? tokentimestamp;

        public string? customSigningString;

        public bool HasUtf16Paths;
        public bool UseMakeAppX;
    }
}
