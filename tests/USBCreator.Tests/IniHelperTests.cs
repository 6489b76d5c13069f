using System.IO;
using USBCreator.Helpers;
using Xunit;

namespace USBCreator.Tests
{
    public class IniHelperTests : TempFolderTest
    {
        [Fact]
        public void SetCreatesTheFileAndGetReadsTheValueBack()
        {
            string path = Path.Combine(Folder, "key.ini");

            // The file does not exist yet, so SetIniValue has to create it.
            IniHelper.SetIniValue("Licence", "RegKey", path, "ABC");

            Assert.Equal("ABC", IniHelper.GetIniValue("Licence", "RegKey", path, ""));
        }

        [Fact]
        public void GetMatchesNamesWhateverTheirCaseAndFallsBackToTheDefault()
        {
            // Spaces around '=' are trimmed. A key is only looked up in its own section, so
            // Language2 under [Other] yields the default.
            string path = Write("config.ini", "[I18N]\r\nLanguage1 = de\r\n[Other]\r\nLanguage2=fr\r\n");

            Assert.Equal("de", IniHelper.GetIniValue("i18n", "LANGUAGE1", path, "x"));
            Assert.Equal("x", IniHelper.GetIniValue("I18N", "Language2", path, "x"));
            Assert.Equal("x", IniHelper.GetIniValue("Missing", "Language1", path, "x"));
            Assert.Equal("x", IniHelper.GetIniValue("I18N", "Language1", Path.Combine(Folder, "absent.ini"), "x"));
        }

        [Fact]
        public void SetReplacesOrAddsInItsSectionAndKeepsEveryOtherLine()
        {
            // The blank line and the comment must survive. A new key goes after the section's last
            // entry, before the blank line.
            string path = Write("config.ini", "; settings\r\n[I18N]\r\nlanguage1=en-gb\r\nLanguage2=en-us\r\n\r\n[View]\r\nZoom=2\r\n");

            IniHelper.SetIniValue("I18N", "Language1", path, "de");
            IniHelper.SetIniValue("i18n", "Language3", path, "fr");
            IniHelper.SetIniValue("Licence", "RegKey", path, "X");

            // The replaced line takes the caller's spelling of the key. An unknown section is
            // appended at the end of the file.
            Assert.Equal(
                new[] { "; settings", "[I18N]", "Language1=de", "Language2=en-us", "Language3=fr", "", "[View]", "Zoom=2", "[Licence]", "RegKey=X" },
                File.ReadAllLines(path));
        }
    }
}
