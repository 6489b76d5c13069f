using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace USBCreator.Models
{
    /// <summary>
    /// The products and voices on the drive, kept in installed.xml.
    /// </summary>
    public class InstalledProducts
    {
        private string mPath;

        public List<Product> Products { get; } = new List<Product>();

        public List<Voice> Voices { get; } = new List<Voice>();

        /// <summary>
        /// Reads the file at path, or starts empty where it is absent. Save writes back to path.
        /// </summary>
        public static InstalledProducts Load(string path)
        {
            InstalledProducts installed = new InstalledProducts();
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    installed = (InstalledProducts)new XmlSerializer(typeof(InstalledProducts)).Deserialize(stream);
                }
            }

            installed.mPath = path;
            return installed;
        }

        public void Save()
        {
            using (FileStream stream = File.Create(mPath))
            {
                new XmlSerializer(typeof(InstalledProducts)).Serialize(stream, this);
            }
        }
    }
}
