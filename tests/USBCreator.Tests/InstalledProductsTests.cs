using System;
using System.Collections.Generic;
using System.IO;
using USBCreator.Models;
using Xunit;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;

namespace USBCreator.Tests
{
    public class InstalledProductsTests : TempFolderTest
    {
        [Fact]
        public void AnAbsentFileStartsEmpty()
        {
            // A missing file yields empty lists instead of an exception.
            InstalledProducts installed = InstalledProducts.Load(Path.Combine(Folder, "installed.xml"));

            Assert.Empty(installed.Products);
            Assert.Empty(installed.Voices);
        }

        [Fact]
        public void SaveThenLoadKeepsProductsWithTheirVersionsAndVoices()
        {
            string path = Path.Combine(Folder, "installed.xml");
            InstalledProducts installed = InstalledProducts.Load(path);
            installed.Products.Add(new Product { Name = "ScreenRuler", Version = new Version(7, 1, 2), OperatingSystem = OperatingSystem.Windows });
            // A fractional size and a language list must survive the round trip.
            installed.Voices.Add(new Voice { Name = "German Steffi", Size = 120.5, OperatingSystem = OperatingSystem.MacOS, Languages = new List<string> { "de-DE" } });
            // Save writes to the path given to Load.
            installed.Save();

            InstalledProducts loaded = InstalledProducts.Load(path);

            Product product = Assert.Single(loaded.Products);
            Assert.Equal("ScreenRuler", product.Name);
            Assert.Equal(new Version(7, 1, 2), product.Version);
            Assert.Equal(OperatingSystem.Windows, product.OperatingSystem);
            Voice voice = Assert.Single(loaded.Voices);
            Assert.Equal("German Steffi", voice.Name);
            Assert.Equal(120.5, voice.Size);
            Assert.Equal(OperatingSystem.MacOS, voice.OperatingSystem);
            Assert.Equal(new[] { "de-DE" }, voice.Languages);
        }
    }
}
