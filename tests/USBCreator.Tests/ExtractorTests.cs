using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using USBCreator.Helpers;
using Xunit;

namespace USBCreator.Tests
{
    public class ExtractorTests : TempFolderTest
    {
        [Fact]
        public void ExtractsTheArchiveAndReportsProgress()
        {
            Write(Path.Combine("content", "Voices", "voice.dat"), "voice");
            string archive = Path.Combine(Folder, "voices.zip");
            // Entries are stored relative to "content", so extraction must produce
            // target/Voices/voice.dat.
            ZipFile.CreateFromDirectory(Path.Combine(Folder, "content"), archive);
            string target = Path.Combine(Folder, "target");
            List<int> progress = new List<int>();
            List<string> errors = new List<string>();

            using (Extractor extractor = new Extractor())
            {
                // Progress arrives as whole percentages, and every value must lie in 0 to 100.
                extractor.ProgressUpdated += progress.Add;
                extractor.ErrorReceived += errors.Add;
                extractor.Extract(archive, target);
            }

            Assert.Equal("voice", File.ReadAllText(Path.Combine(target, "Voices", "voice.dat")));
            Assert.NotEmpty(progress);
            Assert.All(progress, percent => Assert.InRange(percent, 0, 100));
            Assert.Empty(errors);
        }

        [Fact]
        public void ABrokenArchiveReachesErrorReceivedOnTheCallersThread()
        {
            string archive = Write("broken.zip", "not an archive");

            using (Extractor extractor = new Extractor())
            {
                // The macOS voice step throws from its handler and relies on Extract passing it on.
                extractor.ErrorReceived += error =>
                {
                    // Null or empty messages are ignored here, so only a real error message
                    // throws.
                    if (error != "" && error != null)
                    {
                        throw new InvalidOperationException(error);
                    }
                };

                // Extract has to let an exception thrown by an ErrorReceived handler reach its
                // caller instead of swallowing it.
                Assert.Throws<InvalidOperationException>(() => extractor.Extract(archive, Path.Combine(Folder, "target")));
            }
        }
    }
}
