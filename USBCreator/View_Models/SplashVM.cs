/*
 * Backs the opening wizard screen with a single command whose only action is to send a
 * SuccessProceed message through the shared MyToolkit messenger. Whatever listens for that message
 * decides what happens next.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MyToolkit.Command;
using MyToolkit.Messaging;

namespace USBCreator.View_Models
{
    public class SplashVM : INotifyPropertyChanged
    {
        #region - Properties -
        #region - Commands -
        private ICommand proceedCommand;
        /// <summary>
        /// Assigned once in the constructor; the setter's equality guard raises no notification for
        /// a repeated assignment.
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

        #endregion
        // ----------------

        public event PropertyChangedEventHandler PropertyChanged;

        public SplashVM()
        {
            ProceedCommand = new RelayCommand(Proceed);
        }

        private void Proceed()
        {
            // The other screens' proceed commands send the same SuccessProceed message with the
            // text OK, so a listener cannot tell from the message which screen sent it.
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
