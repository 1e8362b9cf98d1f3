/*
 * Checks that LineEntry splits a tab-separated PSF debug line into PID, instance and detail text,
 * and flags a line of another shape as invalid.
 */
using ParsePsfDebugLog;
using Xunit;

namespace ZalsaTia.Tests
{
    public class PsfDebugLogTests
    {
        [Fact]
        public void LineEntry_ParsesPsfLine_AndRejectsOtherLines()
        {
            LineEntry entry = new LineEntry("00000012\t0.01234560\t[4300] [7] CreateFileW: path=C:\\Data\\a.txt");
            Assert.False(entry.IsInvalid);
            Assert.Equal(4300, entry.PID);
            Assert.Equal(7, entry.Instance);
            Assert.Equal("CreateFileW: path=C:\\Data\\a.txt", entry.detail);

            Assert.True(new LineEntry("08-29 16:03:08.788  4300  6824 D mfd_debug: 0").IsInvalid);
        }
    }
}
