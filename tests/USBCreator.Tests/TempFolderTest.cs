using System;
using System.IO;

namespace USBCreator.Tests
{
    /// <summary>
    /// Gives each test a new folder under the temp path and removes it afterwards.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected TempFolderTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "USBCreator.Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
        }

        protected string Folder { get; }

        protected string Write(string relativePath, string text)
        {
            string path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
