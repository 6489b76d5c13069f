using System;
using System.Xml.Serialization;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;

namespace USBCreator.Models
{
    /// <summary>
    /// A product recorded in installed.xml.
    /// </summary>
    public class Product
    {
        public string Name { get; set; }

        [XmlIgnore]
        public Version Version { get; set; }

        /// <summary>
        /// Version as text, since XmlSerializer can't write System.Version.
        /// </summary>
        [XmlElement("Version")]
        public string VersionText
        {
            get => Version?.ToString();
            set => Version = value == null ? null : new Version(value);
        }

        public OperatingSystem OperatingSystem { get; set; }
    }
}
