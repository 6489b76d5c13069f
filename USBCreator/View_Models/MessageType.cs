namespace USBCreator.View_Models
{
    /// <summary>
    /// What a Message reports. Action asks the page to do something, named by the message text.
    /// </summary>
    public enum MessageType
    {
        Error,
        Info,
        SuccessProceed,
        Action
    }
}
