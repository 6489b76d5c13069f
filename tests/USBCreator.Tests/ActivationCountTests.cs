using System.Xml;
using USBCreator.Helpers;
using Xunit;
using ActivationAllowed = USBCreator.Helpers.ActivationCount.ActivationAllowed;

namespace USBCreator.Tests
{
    public class ActivationCountTests
    {
        /// <summary>
        /// A count equal to the maximum already blocks generation. A reply with no max, or a max
        /// that is not a whole number, gives NoSomethingWentWrong rather than Yes.
        /// </summary>
        [Theory]
        [InlineData("<reply><count>2</count><max>3</max></reply>", ActivationAllowed.Yes)]
        [InlineData("<reply><count>3</count><max>3</max></reply>", ActivationAllowed.NoMaxReached)]
        [InlineData("<reply><count>2</count></reply>", ActivationAllowed.NoSomethingWentWrong)]
        [InlineData("<reply><count>2</count><max>3.5</max></reply>", ActivationAllowed.NoSomethingWentWrong)]
        public void AllowsGenerationWhileTheCountIsUnderTheMaximum(string reply, ActivationAllowed expected)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(reply);

            Assert.Equal(expected, new ActivationCount(doc).AllowsUSBStickGeneration);
        }
    }
}
