namespace USBCreator.Models
{
    /// <summary>
    /// An archive to download and extract into TargetPath.
    /// </summary>
    public class ItemToDownload
    {
        public ItemToDownload(string name, string url, string targetPath)
        {
            Name = name;
            Url = url;
            TargetPath = targetPath;
        }

        public string Name { get; }

        public string Url { get; }

        public string TargetPath { get; }
    }
}
