namespace USBCreator.Helpers
{
    /// <summary>
    /// The system that a product and its voices are for.
    /// </summary>
    public enum OperatingSystem
    {
        Windows,
        MacOS
    }
}
