namespace USBCreator.Helpers
{
    /// <summary>
    /// The state of the key file of a product already on the drive. NA when there is none.
    /// </summary>
    public enum LicenceKeyState
    {
        Valid,
        NotValid,
        NA
    }
}
