using System.IO;
using USBCreator.Helpers;
using Xunit;

namespace USBCreator.Tests
{
    public class XcopyTests : TempFolderTest
    {
        [Fact]
        public void CopyDirCopiesEverythingBelowAndOverwrites()
        {
            Write(Path.Combine("source", "a.txt"), "new");
            Write(Path.Combine("source", "Sub", "Deeper", "b.txt"), "b");
            Write(Path.Combine("target", "a.txt"), "old");

            // An existing target file is overwritten, and missing nested directories such as
            // Sub/Deeper are created.
            Xcopy.CopyDir(Path.Combine(Folder, "source"), Path.Combine(Folder, "target"));

            Assert.Equal("new", File.ReadAllText(Path.Combine(Folder, "target", "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(Folder, "target", "Sub", "Deeper", "b.txt")));
        }
    }
}
