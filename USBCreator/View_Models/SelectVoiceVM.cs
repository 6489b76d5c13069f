/*
 * Lets the user pick speech voices to put on the drive and turns those picks into App's download
 * list. LoadVoices reads an XML catalogue for the product's operating system, builds one Voice per
 * file element and prechecks some of them. mSelectedVoices then holds the checked voices in the
 * order they were checked; Watcher keeps it current as each voice's IsChecked changes.
 * SelectVoices turns that list into App.Voices, adding shared packages on Windows, and sends Error
 * or SuccessProceed depending on whether the total fits the drive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using MyToolkit.Command;
using MyToolkit.Messaging;
using USBCreator.Helpers;
using USBCreator.Models;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;

namespace USBCreator.View_Models
{
    public class SelectVoiceVM : INotifyPropertyChanged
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

        /// <summary>
        /// Bound per item; toggling goes through IsChecked so that Watcher updates the selection
        /// list.
        /// </summary>
        private ICommand selectItemCommand;
        public ICommand SelectItemCommand
        {
            get
            {
                return selectItemCommand;
            }
            private set
            {
                if (Equals(selectItemCommand, value))
                    return;

                selectItemCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectItemCommand)));
            }
        }
        #endregion

        private ObservableCollection<Voice> voices = new ObservableCollection<Voice>();
        public ObservableCollection<Voice> Voices
        {
            get
            {
                return voices;
            }
            // Also raises VoiceSelected, because replacing the collection can change whether any
            // voice is checked.
            set
            {
                if (Equals(voices, value))
                    return;

                voices = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VoiceSelected)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Voices)));
            }
        }

        /// <summary>
        /// Base address for the shared archive packages added in SelectVoices; each package link is
        /// this prefix followed by an archive file name.
        /// </summary>
        private const string REALSPEAK_VOICE_DIR = "http://download.vendor.example/rs-realspeak-voices-usb/";
        /// <summary>
        /// SelectVoices reads this list rather than the IsChecked flags, so the list must stay in
        /// step with those flags.
        /// </summary>
        private List<Voice> mSelectedVoices = new List<Voice>();
        /// <summary>
        /// True when at least one listed voice is checked; it scans Voices, not mSelectedVoices.
        /// </summary>
        public bool VoiceSelected
        {
            get
            {
                return Voices.Where(voice => voice.IsChecked).Count() > 0;
            }
        }
        #endregion
        // ----------------

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectVoiceVM()
        {
            ProceedCommand = new RelayCommand(SelectVoices);
            SelectItemCommand = new RelayCommand<Voice>(SelectItem);

            // Handles both this object's own events and each voice's events. Only the IsChecked
            // name passes the filter, and this class never raises that name itself.
            PropertyChanged += Watcher;

            LoadVoices();

            // Handlers are attached only after LoadVoices has created the voices. Voices
            // prechecked there are therefore added to mSelectedVoices directly rather than through
            // Watcher.
            foreach (Voice voice in Voices)
            {
                voice.PropertyChanged += Watcher;
            }
        }

        private void Watcher(object sender, PropertyChangedEventArgs e)
        {
            // Runs on the thread that toggled the voice, so the selection keeps the order of the toggles
            if (e.PropertyName == "IsChecked")
            {
                // Checking appends the voice to mSelectedVoices; unchecking removes its first
                // matching entry.
                if ((sender as Voice).IsChecked)
                    mSelectedVoices.Add((Voice)sender);
                else
                    mSelectedVoices.Remove((Voice)sender);

                // VoiceSelected is computed, so it is raised by name whenever a check changes.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VoiceSelected"));
            }
        }

        private void SelectItem(Voice voice)
        {
            voice.IsChecked = !voice.IsChecked;
        }

        public void LoadVoices()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Only Windows and MacOS load a catalogue; any other value leaves xmlDoc empty, so no
            // voices are listed. DTDs in the remote file are ignored rather than processed.
            switch (App.ProductOperatingSystem)
            {
                case OperatingSystem.Windows:
                    using (XmlReader reader = XmlReader.Create("https://www.vendor.example/downloads/usb_windows_voices.xml", new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                        xmlDoc.Load(reader);
                    break;
                case OperatingSystem.MacOS:
                    using (XmlReader reader = XmlReader.Create("https://www.vendor.example/downloads/usb_mac_voices.xml", new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                        xmlDoc.Load(reader);
                    break;
            }

            // Each file element must contain name, filename, downloadLink and size children. If
            // one is missing, SelectSingleNode returns null and the InnerText read throws.
            foreach (XmlNode fileNode in xmlDoc.GetElementsByTagName("file"))
            {
                // Size is parsed with the invariant culture, so 1.5 reads as one and a half under
                // any UI culture. SelectVoices adds this value to a total in megabytes.
                Voice voice = new Voice
                {
                    Name = fileNode.SelectSingleNode("name").InnerText,
                    FileName = fileNode.SelectSingleNode("filename").InnerText,
                    DownloadLink = fileNode.SelectSingleNode("downloadLink").InnerText,
                    Size = double.Parse(fileNode.SelectSingleNode("size").InnerText, System.Globalization.CultureInfo.InvariantCulture),
                    OperatingSystem = App.ProductOperatingSystem
                };

                if (App.ProductOperatingSystem == OperatingSystem.Windows)
                {
                    // Windows catalogue entries carry a languages element with several language
                    // children; macOS entries carry a single language element.
                    XmlNodeList languageNodes = fileNode.SelectSingleNode("languages").SelectNodes("language");
                    List<string> languages = new List<string>();
                    foreach (XmlNode languageNode in languageNodes)
                    {
                        languages.Add(languageNode.InnerText);
                    }
                    
                    voice.Languages = languages;
                }
                else
                {
                    voice.Languages = new List<string> { fileNode.SelectSingleNode("language").InnerText };
                }


                // Prechecking depends on the install state. A full install or
                // InstallState.ScreenRulerReplace checks voices for the chosen language; other
                // states check voices already installed for this operating system.
                switch (App.InstallState)
                {
                    case InstallState.FullInstall:
                    case InstallState.ScreenRulerReplace:
                        foreach (string language in voice.Languages)
                        {
                            // match is reset for each language and flipped to true on equality. On
                            // Windows the code chosen on the language page is compared, so
                            // choosing de-DE checks every voice that lists de-DE. On macOS the
                            // current UI culture name is compared instead.
                            bool match = false;
                            if (App.ProductOperatingSystem == OperatingSystem.Windows)
                            {
                                if (language == App.UserSelectedLanguageCode)
                                    match = !match;
                            }
                            else // macos
                            {
                                if (language == System.Globalization.CultureInfo.CurrentUICulture.Name)
                                    match = !match;
                            }
                            if (match)
                            {
                                voice.IsChecked = true;
                                mSelectedVoices.Add(voice);
                            }
                        }
                        break;
                    default:
                        // A voice counts as installed when App.InstalledProducts holds one with
                        // the same Name and operating system.
                        if (App.InstalledProducts.Voices
                            .Where(v => v.Name == voice.Name)
                            .Where(v => v.OperatingSystem == App.ProductOperatingSystem)
                            .FirstOrDefault() != null)
                        {
                            voice.IsChecked = true;
                            mSelectedVoices.Add(voice);
                        }
                        break;
                }


                Voices.Add(voice);
            }

            // Sorting happens after all voices are added. Voices is therefore shown by Name, while
            // mSelectedVoices keeps catalogue order for the prechecked voices.
            Voices.Sort(v => v.Name);
        }

        /// <summary>
        /// Rebuilds App.Voices from scratch on every call, so calling it again does not accumulate
        /// entries. Voice sizes are summed on top of the 1000 reserve and compared with the drive's
        /// total size in megabytes.
        /// </summary>
        public void SelectVoices()
        {
            // 1 GB in MB
            double voicesSize = 1000;
            App.Voices = new List<Voice>();
            bool isRealSpeakEngineSelected = false;
            bool isRealSpeakSelected_ENU = false;
            bool isRealSpeakSelected_ENA = false;
            bool isRealSpeakSelected_ENG = false;
            bool isRealSpeakSelected_DAD = false;
            bool isRealSpeakSelected_DUN = false;
            bool isRealSpeakSelected_ENI = false;
            bool isRealSpeakSelected_ENE = false;
            bool isRealSpeakSelected_FRF = false;
            bool isRealSpeakSelected_GED = false;
            bool isRealSpeakSelected_ITI = false;
            bool isRealSpeakSelected_SPM = false;
            bool isRealSpeakSelected_NON = false;
            bool isRealSpeakSelected_ENS = false;
            bool isRealSpeakSelected_SPA = false;
            bool isRealSpeakSelected_SWS = false;

            // On Windows, each selected voice is preceded by the packages it needs. An engine
            // package is added once, before anything else, and a group's archive is added the
            // first time any voice of that group appears. For example, checking English (USA) Jill
            // and then English (USA) Tom gives App.Voices = engine, ENU archive, Jill, Tom.
            foreach (var voice in mSelectedVoices)
            {
                voicesSize += voice.Size;
                if (App.ProductOperatingSystem == OperatingSystem.Windows)
                {
                    if (!isRealSpeakEngineSelected)
                    {
                        isRealSpeakEngineSelected = !isRealSpeakEngineSelected;
                        // Package entries carry only a DownloadLink and add nothing to voicesSize.
                        App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "Engine.zip" });
                    }
                    // Names are matched exactly. A name not listed here adds no group archive, but
                    // the voice itself is still added below.
                    switch (voice.Name)
                    {
                        case "English (USA) Jennifer":
                        case "English (USA) Jill":
                        case "English (USA) Samantha":
                        case "English (USA) Tom":
                            // Each flag ensures its archive is queued once, even when several
                            // voices of the same group are selected.
                            if (isRealSpeakSelected_ENU)
                                break;
                            isRealSpeakSelected_ENU = !isRealSpeakSelected_ENU;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ENU.zip" });
                            break;
                        case "English (Australia) Karen":
                        case "English (Australia) Lee":
                            if (isRealSpeakSelected_ENA)
                                break;
                            isRealSpeakSelected_ENA = !isRealSpeakSelected_ENA;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ENA.zip" });
                            break;
                        case "English (UK) Daniel":
                        case "English (UK) Emily":
                        case "English (UK) Serena":
                            if (isRealSpeakSelected_ENG)
                                break;
                            isRealSpeakSelected_ENG = !isRealSpeakSelected_ENG;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ENG.zip" });
                            break;
                        case "Danish Ida":
                        case "Danish Nanna":
                            if (isRealSpeakSelected_DAD)
                                break;
                            isRealSpeakSelected_DAD = !isRealSpeakSelected_DAD;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "DAD.zip" });
                            break;
                        case "Dutch (Netherlands) Claire":
                        case "Dutch (Netherlands) Laura":
                            if (isRealSpeakSelected_DUN)
                                break;
                            isRealSpeakSelected_DUN = !isRealSpeakSelected_DUN;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "DUN.zip" });
                            break;
                        case "French (Canada) Felix":
                        case "French (Canada) Julie":
                        // The Canadian and the France French voices all share the FRF archive.
                        case "French (France) Sebastien":
                        case "French (France) Virginie":
                            if (isRealSpeakSelected_FRF)
                                break;
                            isRealSpeakSelected_FRF = !isRealSpeakSelected_FRF;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "FRF.zip" });
                            break;
                        case "German Steffi":
                        case "German Yannick":
                            if (isRealSpeakSelected_GED)
                                break;
                            isRealSpeakSelected_GED = !isRealSpeakSelected_GED;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "GED.zip" });
                            break;
                        case "English (India) Sangeeta":
                            if (isRealSpeakSelected_ENI)
                                break;
                            isRealSpeakSelected_ENI = !isRealSpeakSelected_ENI;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ENI.zip" });
                            break;
                        case "English (Ireland) Moira":
                            if (isRealSpeakSelected_ENE)
                                break;
                            isRealSpeakSelected_ENE = !isRealSpeakSelected_ENE;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ENE.zip" });
                            break;
                        case "Italian Paolo":
                        case "Italian Silvia":
                            if (isRealSpeakSelected_ITI)
                                break;
                            isRealSpeakSelected_ITI = !isRealSpeakSelected_ITI;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ITI.zip" });
                            break;
                        case "Spanish (Mexico) Javier":
                        case "Spanish (Mexico) Paulina":
                            if (isRealSpeakSelected_SPM)
                                break;
                            isRealSpeakSelected_SPM = !isRealSpeakSelected_SPM;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "SPM.zip" });
                            break;
                        case "Norwegian Nora":
                        case "Norwegian Stine":
                            if (isRealSpeakSelected_NON)
                                break;
                            isRealSpeakSelected_NON = !isRealSpeakSelected_NON;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "NON.zip" });
                            break;
                        case "English (Scotland) Fiona":
                            if (isRealSpeakSelected_ENS)
                                break;
                            isRealSpeakSelected_ENS = !isRealSpeakSelected_ENS;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "ENS.zip" });
                            break;
                        case "Spanish (Spain) Diego":
                        case "Spanish (Spain) Isabel":
                        case "Spanish (Spain) Monica":
                            if (isRealSpeakSelected_SPA)
                                break;
                            isRealSpeakSelected_SPA = !isRealSpeakSelected_SPA;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "SPA.zip" });
                            break;
                        case "Swedish Alva":
                        case "Swedish Ingrid":
                            if (isRealSpeakSelected_SWS)
                                break;
                            isRealSpeakSelected_SWS = !isRealSpeakSelected_SWS;
                            App.Voices.Add(new Voice { DownloadLink = REALSPEAK_VOICE_DIR + "SWS.zip" });
                            break;
                        default:
                            break;
                    }
                }
                // On macOS only the selected voices themselves are queued.
                App.Voices.Add(voice);
            }

            DriveInfo usbDrive = new DriveInfo(App.USBDriveRootPath);
            // TotalSize is integer-divided into whole MiB, and the drive's total capacity is used
            // rather than its free space. An 8,000,000,000-byte stick gives 7629, so with the 1000
            // reserve the selected voices may total up to 6629.
            if (voicesSize > (usbDrive.TotalSize / 1048576))
            {
                // App.Voices stays filled even when this error is sent.
                Messenger.Default.Send(new Message(MessageType.Error, "Your USB stick is not big enough for TalsatecRead and all the voices you have selected. Unselect some voices or use a bigger USB stick."));
            }
            else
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
