namespace USBCreator.Helpers
{
    /// <summary>
    /// What the wizard does to the chosen drive, set by DriveSelectVM.
    /// </summary>
    public enum InstallState
    {
        NotValid,
        FullInstall,
        ScreenRulerInstall,
        ScreenRulerReplace,
        ScreenRulerUpgrade,
        Upgrade,
        Voices
    }
}
