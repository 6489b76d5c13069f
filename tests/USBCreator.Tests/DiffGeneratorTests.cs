using System.Collections.Generic;
using System.IO;
using System.Linq;
using USBCreator.Helpers;
using Xunit;

namespace USBCreator.Tests
{
    public class DiffGeneratorTests : TempFolderTest
    {
        [Fact]
        public void ListsWhatTheUpgradeDeletesAndCopies()
        {
            Write(Path.Combine("new", "same.txt"), "same");
            Write(Path.Combine("new", "changed.txt"), "abcd");
            Write(Path.Combine("new", "added.txt"), "added");
            Write(Path.Combine("new", "NewDir", "Inner", "x.txt"), "x");
            Write(Path.Combine("new", "Shared", "Sub", "y.txt"), "y");
            Write(Path.Combine("old", "same.txt"), "same");
            // This file is the same length as its counterpart and differs only in the last
            // character, so files are told apart by content, not by size.
            Write(Path.Combine("old", "changed.txt"), "abce");
            // installed.xml is reported as an extra file like any other destination-only file.
            Write(Path.Combine("old", "installed.xml"), "<InstalledProducts />");
            Write(Path.Combine("old", "OldDir", "z.txt"), "z");
            Write(Path.Combine("old", "Shared", "old.txt"), "old");

            DiffGenerator diff = new DiffGenerator
            {
                SourcePath = Path.Combine(Folder, "new"),
                DestinationPath = Path.Combine(Folder, "old")
            };
            diff.Generate();

            // Extra entries are relative to the destination and missing ones to the source. A
            // directory that exists on one side only is listed once, and its contents appear in
            // neither file list.
            Assert.Equal(new[] { "OldDir" }, Names(diff.ExtraDirectories.Select(d => d.FullName), diff.DestinationPath));
            Assert.Equal(new[] { "Shared/old.txt", "installed.xml" }, Names(diff.ExtraFiles.Select(f => f.FullName), diff.DestinationPath));
            Assert.Equal(new[] { "NewDir" }, Names(diff.MissingDirectories.Select(d => d.FullName), diff.SourcePath));
            Assert.Equal(new[] { "Shared/Sub/y.txt", "added.txt", "changed.txt" }, Names(diff.MissingFiles.Select(f => f.FullName), diff.SourcePath));
        }

        /// <summary>
        /// Strips the root and its separator and turns separators into '/'. Ordinal sorting puts
        /// uppercase first, e.g. "Shared/old.txt" before "installed.xml".
        /// </summary>
        private static IEnumerable<string> Names(IEnumerable<string> paths, string root)
        {
            return paths
                .Select(path => path.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/'))
                .OrderBy(name => name, System.StringComparer.Ordinal);
        }
    }
}
