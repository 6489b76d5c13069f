using System.Globalization;
using System.Xml;

namespace USBCreator.Helpers
{
    /// <summary>
    /// Reads the activation-count reply: the root's child elements "count" (how often the key was
    /// used) and "max" (how often it may be).
    /// </summary>
    public class ActivationCount
    {
        public enum ActivationAllowed
        {
            Yes,
            NoMaxReached,
            NoSomethingWentWrong
        }

        public ActivationCount(XmlDocument doc)
        {
            int count;
            int max;

            if (!TryReadNumber(doc, "count", out count) || !TryReadNumber(doc, "max", out max))
            {
                AllowsUSBStickGeneration = ActivationAllowed.NoSomethingWentWrong;
            }
            else if (count < max)
            {
                AllowsUSBStickGeneration = ActivationAllowed.Yes;
            }
            else
            {
                AllowsUSBStickGeneration = ActivationAllowed.NoMaxReached;
            }
        }

        public ActivationAllowed AllowsUSBStickGeneration { get; }

        private static bool TryReadNumber(XmlDocument doc, string name, out int number)
        {
            XmlNode node = doc.DocumentElement?.SelectSingleNode(name);
            number = 0;
            return node != null && int.TryParse(node.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }
    }
}
