/*
 * Checks that UrlFile reads the target of a .url file written to a temp file, which is deleted
 * afterwards.
 */
using System.IO;
using RepackageMsix.Interfaces;
using Xunit;

namespace ZalsaTia.Tests
{
    public class UrlFileTests
    {
        [Fact]
        public void ReadUrlFile_InternetShortcut_TakesTheShellsUrl()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".url");
            // The [DEFAULT] section carries a different BASEURL, so the test fails if that URL is
            // taken instead of the one under [InternetShortcut].
            File.WriteAllLines(path, new[] { "[DEFAULT]", "BASEURL=http://other/", "[InternetShortcut]", "URL=https://example.com/a?b=c", "IconFile=site.ico" });
            try
            {
                UrlFile url = new UrlFile();

                Assert.True(url.ReadUrlFile(path));
                Assert.Equal("https://example.com/a?b=c", url.TargetPath);
                // The shell's reading was taken: the file's own IconFile is read only when it fails.
                Assert.NotEqual("site.ico", url.IconLocation);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
