/*
 * Lists the supported UI languages for the user to choose from and publishes the choice to App.
 * LoadLanguages fills Languages from App's language-name list and preselects the entry that
 * matches the current UI culture. Watcher copies every SelectedItem change into
 * App.UserSelectedLanguageCode. ProceedCommand just broadcasts SuccessProceed through the
 * messenger.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MyToolkit.Command;
using MyToolkit.Messaging;
using USBCreator.Helpers;

namespace USBCreator.View_Models
{
    public class SelectLanguageVM : INotifyPropertyChanged
    {
        #region - Properties -
        #region - Commands -
        private ICommand proceedCommand;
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

        private ObservableCollection<CultureInfo> languages = new ObservableCollection<CultureInfo>();
        public ObservableCollection<CultureInfo> Languages
        {
            get
            {
                return languages;
            }
            set
            {
                if (Equals(languages, value))
                    return;

                languages = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Languages)));
            }
        }

        private CultureInfo selectedItem;
        /// <summary>
        /// Also raises LanguageSelected, because that computed property depends on this field and
        /// has no setter of its own.
        /// </summary>
        public CultureInfo SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (Equals(selectedItem, value))
                    return;

                selectedItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LanguageSelected)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedItem)));
            }
        }

        public bool LanguageSelected
        {
            get
            {
                return SelectedItem != null;
            }
        }
        #endregion
        // ----------------

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectLanguageVM()
        {
            ProceedCommand = new RelayCommand(Proceed);

            // Subscribed before LoadLanguages so that a preselected culture is already copied to
            // App when construction ends.
            PropertyChanged += Watcher;

            LoadLanguages();
        }

        private void Watcher(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                // Clearing the selection stores null, not an empty code.
                App.UserSelectedLanguageCode = SelectedItem?.Name;
            }
        }

        /// <summary>
        /// Each name becomes a CultureInfo, so a name the system does not recognise throws here.
        /// Matching compares full culture names: with a current UI culture of en-GB, an en-US entry
        /// is listed but not preselected.
        /// </summary>
        private void LoadLanguages()
        {
            CultureInfo systemCulture = CultureInfo.CurrentUICulture;
            foreach (string talsatecLanguageName in App.TALSATEC_LANGUAGE_NAMES)
            {
                CultureInfo culture = new CultureInfo(talsatecLanguageName);
                Languages.Add(culture);

                // check if system culture equals we have and change select item
                if (culture.Name == systemCulture.Name)
                {
                    SelectedItem = culture;
                }
            }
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
