/*
 * Builds the confirmation sentence shown before the USB build starts and passes the user's
 * go-ahead on as a message. The constructor picks the wording once from App.InstallState, using
 * App.ProductDisplayName and App.ProductVersion as they stand at that moment. Proceed only sends a
 * SuccessProceed message through Messenger.Default, and whatever listens for it moves the flow on.
 */
namespace USBCreator.View_Models
{
    using System.ComponentModel;
    using System.Windows.Input;
    using MyToolkit.Command;
    using MyToolkit.Messaging;

    public class ConfirmProductVM : INotifyPropertyChanged
    {
        /// <summary>
        /// This initial text is also what NotValid gets, and what any state the switch does not
        /// list gets.
        /// </summary>
        private string mConfirmText = $"You are about to create a portable USB version of {App.ProductDisplayName}.";
        private ICommand mProceedCommand;

        public ConfirmProductVM()
        {
            this.ProceedCommand = new RelayCommand(this.Proceed);

            switch (App.InstallState)
            {
                case Helpers.InstallState.NotValid:
                    break;
                case Helpers.InstallState.FullInstall:
                case Helpers.InstallState.ScreenRulerInstall:
                case Helpers.InstallState.ScreenRulerReplace:
                    this.ConfirmText =
                        $"You are about to create a portable USB version of {App.ProductDisplayName}.";
                    break;
                case Helpers.InstallState.Upgrade:
                case Helpers.InstallState.ScreenRulerUpgrade:
                    // For these two products the upgrade text leaves out the version number. Every
                    // other product shows App.ProductVersion in the sentence.
                    if (App.ProductDisplayName == "TalsatecView" || App.ProductDisplayName == "ScreenRuler")
                    {
                        this.ConfirmText = "You are about to update " + App.ProductDisplayName + " to the latest version.";
                    }
                    else
                    {
                        this.ConfirmText =
                            $"You are about to update {App.ProductDisplayName} to version {App.ProductVersion}.";
                    }

                    break;
                case Helpers.InstallState.Voices:
                    this.ConfirmText =
                        App.ProductDisplayName
                        + " is already up to date. Proceed to change the voices for your installation.";
                    break;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ConfirmText
        {
            get => this.mConfirmText;

            set
            {
                // The ordinal comparison means only a real change in characters raises
                // PropertyChanged, so setting the same text refreshes no bindings.
                if (string.Equals(this.mConfirmText, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.mConfirmText = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ConfirmText)));
            }
        }

        public ICommand ProceedCommand
        {
            get => this.mProceedCommand;

            // The command is set only in the constructor. No view can have subscribed by then, so
            // that notification reaches no handler.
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

        private void Proceed()
        {
            // The receiver gets only the SuccessProceed type and the "OK" text; no page state
            // travels with it.
            Messenger.Default.Send(new Message(MessageType.SuccessProceed, "OK"));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => this.PropertyChanged?.Invoke(this, eventArgs);
    }
}
