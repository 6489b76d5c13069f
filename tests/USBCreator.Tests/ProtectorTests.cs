using System.Linq;
using Protection.Net;
using Xunit;

namespace USBCreator.Tests
{
    public class ProtectorTests
    {
        [Fact]
        public void ThePlaceholderUnlockCodeLeavesItLocked()
        {
            // With this unlock code, no key is generated and no key validates.
            Protector protector = new Protector("PROTECTOR_UNLOCK_CODE");

            Assert.Null(protector.GenerateKey("E:\\key.ini", true));
            Assert.False(protector.ValidateKey("", "E:\\key.ini", true));
        }

        [Fact]
        public void ObfuscateKeyInsertsTwelveCharactersAndTheDashes()
        {
            string key = "0123456789ABCDEF0123456789ABCDEF";

            string obfuscated = new Protector("PROTECTOR_UNLOCK_CODE").ObfuscateKey(key);

            // A 32-character key plus 12 inserted characters plus 4 dashes gives 48 characters,
            // with the dashes at 8, 13, 18 and 23.
            Assert.Equal(new[] { 8, 13, 18, 23 }, Enumerable.Range(0, obfuscated.Length).Where(i => obfuscated[i] == '-'));
            string letters = obfuscated.Replace("-", "");
            Assert.Equal(key.Length + 12, letters.Length);
            // The key's own characters stay in order among the inserted ones.
            int next = 0;
            foreach (char letter in letters)
            {
                if (next < key.Length && letter == key[next])
                {
                    ++next;
                }
            }

            Assert.Equal(key.Length, next);
        }
    }
}
