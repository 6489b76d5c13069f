using System.Collections.Generic;
using System.IO;

namespace USBCreator.Helpers
{
    /// <summary>
    /// Compares a new install under SourcePath with the one under DestinationPath.
    /// </summary>
    public class DiffGenerator
    {
        public string SourcePath { get; set; }

        public string DestinationPath { get; set; }

        /// <summary>
        /// Folders under DestinationPath with no counterpart under SourcePath. Their contents are
        /// not listed again.
        /// </summary>
        public List<DirectoryInfo> ExtraDirectories { get; } = new List<DirectoryInfo>();

        /// <summary>
        /// Files under DestinationPath, outside ExtraDirectories, with no counterpart under
        /// SourcePath.
        /// </summary>
        public List<FileInfo> ExtraFiles { get; } = new List<FileInfo>();

        /// <summary>
        /// Top-level folders of SourcePath that DestinationPath lacks.
        /// </summary>
        public List<DirectoryInfo> MissingDirectories { get; } = new List<DirectoryInfo>();

        /// <summary>
        /// Files under SourcePath, outside MissingDirectories, whose counterpart is absent or
        /// differs in content.
        /// </summary>
        public List<FileInfo> MissingFiles { get; } = new List<FileInfo>();

        public void Generate()
        {
            FindExtra(DestinationPath, SourcePath);
            FindMissing(SourcePath, DestinationPath);
        }

        private void FindExtra(string destination, string source)
        {
            foreach (string directory in Directory.GetDirectories(destination))
            {
                string counterpart = Path.Combine(source, Path.GetFileName(directory));
                if (Directory.Exists(counterpart))
                {
                    FindExtra(directory, counterpart);
                }
                else
                {
                    ExtraDirectories.Add(new DirectoryInfo(directory));
                }
            }

            foreach (string file in Directory.GetFiles(destination))
            {
                if (!File.Exists(Path.Combine(source, Path.GetFileName(file))))
                {
                    ExtraFiles.Add(new FileInfo(file));
                }
            }
        }

        private void FindMissing(string source, string destination)
        {
            foreach (string directory in Directory.GetDirectories(source))
            {
                string counterpart = Path.Combine(destination, Path.GetFileName(directory));
                if (source == SourcePath && !Directory.Exists(counterpart))
                {
                    MissingDirectories.Add(new DirectoryInfo(directory));
                }
                else
                {
                    FindMissing(directory, counterpart);
                }
            }

            foreach (string file in Directory.GetFiles(source))
            {
                FileInfo sourceFile = new FileInfo(file);
                FileInfo counterpart = new FileInfo(Path.Combine(destination, sourceFile.Name));
                if (!counterpart.Exists || !SameContent(sourceFile, counterpart))
                {
                    MissingFiles.Add(sourceFile);
                }
            }
        }

        private static bool SameContent(FileInfo first, FileInfo second)
        {
            if (first.Length != second.Length)
            {
                return false;
            }

            using (FileStream firstStream = first.OpenRead())
            using (FileStream secondStream = second.OpenRead())
            {
                int value;
                while ((value = firstStream.ReadByte()) != -1)
                {
                    if (value != secondStream.ReadByte())
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
