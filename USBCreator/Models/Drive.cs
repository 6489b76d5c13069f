using System.IO;

namespace USBCreator.Models
{
    /// <summary>
    /// A drive in the drive list. Drive(null) is the placeholder shown while there is none.
    /// </summary>
    public class Drive
    {
        public Drive(DriveInfo drive)
        {
            if (drive == null)
            {
                Name = "No removable drives detected - plug in a USB stick.";
                return;
            }

            Path = drive.Name;
            Valid = drive.IsReady;
            Name = Valid ? $"{drive.VolumeLabel} ({Path})" : Path;
        }

        public string Name { get; }

        public string Path { get; }

        public bool Valid { get; }
    }
}
