/*
 * Holds the licence key the user types and checks it when the proceed command runs, reporting the
 * result as a Messenger message. A valid key that still allows USB creation also loads the
 * download link and version into App. DownloadZipsVM later uses App.DownloadLink for its first
 * download.
 */
namespace USBCreator.View_Models
{
    using System.ComponentModel;
    using System.Windows.Input;
    using MyToolkit.Command;
    using MyToolkit.Messaging;

    public class EnterKeyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts from any key already stored in App, so the page shows it again when the user
        /// comes back.
        /// </summary>
        private string mLicenceKey = App.LicenceKey;
        private ICommand mProceedCommand;

        public EnterKeyVM() => this.ProceedCommand = new RelayCommand(this.CheckLicenceKey);

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand ProceedCommand
        {
            get => this.mProceedCommand;

            private set
            {
                if (Equals(this.mProceedCommand, value))
                {
                    return;
                }

                this.mProceedCommand = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ProceedCommand)));
            }
        }

        public string LicenceKey
        {
            get => this.mLicenceKey;

            set
            {
                if (string.Equals(this.mLicenceKey, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.mLicenceKey = value;
                // CanProceed depends on LicenceKey, so each key change also raises it.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.CanProceed)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.LicenceKey)));
            }
        }

        /// <summary>
        /// Reading Length needs a non-null key. Any non-empty text enables proceeding; the format
        /// is not checked until CheckLicenceKey.
        /// </summary>
        public bool CanProceed => this.LicenceKey.Length > 0;

        private void CheckLicenceKey()
        {
            // The key is stored in App before validation, so a rejected key stays there too.
            App.LicenceKey = this.LicenceKey;

            if (App.IsValidLicenceKey(App.LicenceKey))
            {
                // Any ActivationAllowed value not handled here sends no message, so the page stays
                // as it is.
                switch (App.GetKeyUsage(App.LicenceKey).AllowsUSBStickGeneration)
                {
                    case Helpers.ActivationCount.ActivationAllowed.Yes:
                        // The version has to be set before the success message moves the flow on.
                        this.GetVersionNumber();
                        Messenger.Default.Send(new Message(MessageType.SuccessProceed, "OK"));
                        break;
                    case Helpers.ActivationCount.ActivationAllowed.NoMaxReached:
                        Messenger.Default.Send(new Message(
                            MessageType.Error,
                            "This key has been used too many times. Please contact Sales."));
                        break;
                    case Helpers.ActivationCount.ActivationAllowed.NoSomethingWentWrong:
                        Messenger.Default.Send(new Message(
                            MessageType.Error,
                            "There was a problem checking the key. Please check the key, your Internet connection,"
                            + " and contact Support."));
                        break;
                }
            }
            else
            {
                Messenger.Default.Send(new Message(MessageType.Error, "Invalid licence key!"));
            }
        }

        private void GetVersionNumber()
        {
            App.GetDownloadLink();
            // System.Version needs text in the form major.minor[.build[.revision]], such as
            // "6.2.1". Any other text throws here, inside the command.
            App.ProductVersion = new System.Version(App.DownloadLink.Attributes.GetNamedItem("version").InnerText);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => this.PropertyChanged?.Invoke(this, eventArgs);
    }
}
