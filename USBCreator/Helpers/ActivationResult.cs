namespace USBCreator.Helpers
{
    /// <summary>
    /// The activation server's answer to App.ActivateWithThisKey.
    /// </summary>
    public enum ActivationResult
    {
        OK,
        NetworkError,
        TooManyUses,
        FailedToActivate
    }
}
