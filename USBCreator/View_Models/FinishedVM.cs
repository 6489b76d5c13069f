/*
 * Backs the final wizard screen. It exposes a fixed completion sentence built from App's product
 * name and operating system, and a single command whose only action is to broadcast a
 * SuccessProceed message through the shared MyToolkit messenger. Whichever listener receives that
 * message handles navigation.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using USBCreator.Helpers;
using MyToolkit.Command;
using MyToolkit.Messaging;

namespace USBCreator.View_Models
{
    public class FinishedVM : INotifyPropertyChanged
    {
        #region - Properties -
        #region - Commands -
        private ICommand proceedCommand;
        /// <summary>
        /// Set once in the constructor; the equality guard skips the change notification when the
        /// same command is assigned again.
        /// </summary>
        public ICommand ProceedCommand
        {
            get
            {
                return proceedCommand;
            }
            private set
            {
                if (Equals(proceedCommand, value))
                    return;

                proceedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProceedCommand)));
            }
        }
        #endregion

        /// <summary>
        /// Formatted when the instance is created, so later changes to App's product values are not
        /// reflected in this text.
        /// </summary>
        public string FinishedText { get; } 
            = string.Format("Your portable version of {0} has been created and enabled. You can eject it and use it in any {1} machine.", App.ProductDisplayName, App.ProductOperatingSystem);
        #endregion
        // ----------------

        public event PropertyChangedEventHandler PropertyChanged;

        public FinishedVM()
        {
            ProceedCommand = new RelayCommand(Proceed);
        }

        private void Proceed()
        {
            Messenger.Default.Send(new Message(MessageType.SuccessProceed, "OK"));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, eventArgs);
        }
    }
}
