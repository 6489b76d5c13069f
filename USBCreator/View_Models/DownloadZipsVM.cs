/*
 * Downloads the product archive and any chosen voices and unpacks each onto the USB drive. It then
 * adds the launcher shortcut, language settings, a volume label and a record in the
 * installed-products list. The constructor starts InstallUSB on the thread pool. InstallUSB walks
 * mDownloads one item at a time, awaiting the WebClient download into a temp file and then running
 * DoExtraction on the thread pool. mItemIndex, mBaseProgress and mDownloadPath are shared between
 * that loop and the progress handlers, which turn each step's percentage into one overall 0-100
 * value. Success and errors both leave as Messenger messages.
 */
namespace USBCreator.View_Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Shell;
    using Helpers;
    using Models;
    using MyToolkit.Messaging;
    using Path = System.IO.Path;
    using OperatingSystem = Helpers.OperatingSystem;

    public class DownloadZipsVM : INotifyPropertyChanged
    {
        private string mCurrentStatus = "Downloading";
        /// <summary>
        /// Start of the overall percentage for the current phase. InstallUSB sets it per item for
        /// download progress, and DoExtraction resets it from the current progress for extraction.
        /// </summary>
        private double mBaseProgress;
        private double mInstallProgressValue;
        private bool mIndeterminateStatus;
        /// <summary>
        /// Index into mDownloads of the item being fetched or extracted. The progress handlers read
        /// it to choose their formula, so it must match the item in progress.
        /// </summary>
        private int mItemIndex;
        private bool mProgressPercentageVisible = true;
        private string mInstallProgressText = "0.0% completed";
        /// <summary>
        /// Multiplier for the first item's share. It is 1 when voices follow, so the first item
        /// fills 0-50%, and 2 when that item is the only download, so it fills 0-100%.
        /// </summary>
        private int mProgressStep = 1;
        private List<ItemToDownload> mDownloads = new List<ItemToDownload>();
        /// <summary>
        /// One WebClient serves every download in turn, including the shortcut archive. Its
        /// handlers are attached once, at the start of InstallUSB.
        /// </summary>
        private WebClient mDownloader = new WebClient();
        /// <summary>
        /// Temp file holding the latest download. Each new download deletes the previous file
        /// first, and InstallUSB deletes the last one at the end.
        /// </summary>
        private string mDownloadPath;

        public DownloadZipsVM()
        {
            try
            {
                // Task.Run returns at once, so this catch only sees failures in starting the task.
                // An exception raised inside InstallUSB faults its task, and the continuation
                // reports it the same way on the page's thread.
                Task.Run(() => this.InstallUSB()).ContinueWith(
                    task =>
                    {
                        Helpers.Logging.Log("Error downloading: " + task.Exception.InnerException.Message);
                        Messenger.Default.Send(new Message(MessageType.Error, task.Exception.InnerException.Message));
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnFaulted,
                    TaskScheduler.FromCurrentSynchronizationContext());
                return;
            }
            catch (Exception exception)
            {
                Helpers.Logging.Log("Error downloading: " + exception.Message);
                Messenger.Default.Send(new Message(MessageType.Error, exception.Message));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string CurrentStatus
        {
            get => this.mCurrentStatus;

            set
            {
                if (string.Equals(this.mCurrentStatus, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mCurrentStatus = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.CurrentStatus)));
            }
        }

        /// <summary>
        /// Overall 0-100 value, written by both progress handlers.
        /// </summary>
        public double InstallProgress
        {
            get => this.mInstallProgressValue;

            set
            {
                if (this.mInstallProgressValue == value)
                {
                    return;
                }

                this.mInstallProgressValue = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.InstallProgress)));
            }
        }

        public bool IndeterminateStatus
        {
            get => this.mIndeterminateStatus;

            set
            {
                if (this.mIndeterminateStatus == value)
                {
                    return;
                }

                this.mIndeterminateStatus = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IndeterminateStatus)));
            }
        }

        public bool ProgressPercentageVisible
        {
            get => this.mProgressPercentageVisible;

            set
            {
                if (this.mProgressPercentageVisible == value)
                {
                    return;
                }

                this.mProgressPercentageVisible = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ProgressPercentageVisible)));
            }
        }

        public string InstallProgressText
        {
            get => this.mInstallProgressText;

            set
            {
                if (string.Equals(this.mInstallProgressText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mInstallProgressText = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.InstallProgressText)));
            }
        }

        private async Task InstallUSB()
        {
            // The taskbar shows normal progress for the whole run and is set back to None only
            // after the installed list is saved.
            App.ProgressState = TaskbarItemProgressState.Normal;
            this.mDownloader.DownloadProgressChanged += this.DownloadProgress;
            this.mDownloader.DownloadFileCompleted += this.DownloadComplete;
            // SetupDownloads must fill mDownloads and set mProgressStep before the loop and the
            // handlers read them.
            this.SetupDownloads();

            if (App.InstallState == InstallState.ScreenRulerReplace)
            {
                // Either folder may be absent, since the drive holds ScreenRuler or TalsatecView.
                // Other failures skip the rest and are ignored.
                try
                {
                    if (Directory.Exists(Path.Combine(App.InstallPath, "ScreenRuler")))
                    {
                        new DirectoryInfo(Path.Combine(App.InstallPath, "ScreenRuler")).Delete(true);
                    }

                    if (Directory.Exists(Path.Combine(App.InstallPath, "TalsatecView")))
                    {
                        new DirectoryInfo(Path.Combine(App.InstallPath, "TalsatecView")).Delete(true);
                    }

                    File.Delete(Path.Combine(App.USBDriveRootPath, "Start ScreenRuler.exe"));
                    File.Delete(Path.Combine(App.USBDriveRootPath, "Start TalsatecView.exe"));
                }
                catch (Exception)
                {
                    // ignored
                }

                // With the old record removed, the volume label check below can find an empty
                // list, and UpdateInstalledXML adds the new product record at the end.
                App.InstalledProducts.Products.RemoveAll(p => p.Name == "ScreenRuler");
            }

            this.mItemIndex = 0;

            for (; this.mItemIndex < this.mDownloads.Count; this.mItemIndex++)
            {
                ItemToDownload item = this.mDownloads[this.mItemIndex];

                // On the first pass mDownloadPath is still null, so nothing is deleted.
                if (this.mDownloadPath != null && File.Exists(this.mDownloadPath))
                {
                    File.Delete(this.mDownloadPath);
                }

                // GetTempFileName creates an empty file with a unique name, and the download then
                // overwrites it.
                this.mDownloadPath = Path.GetTempFileName();
                this.CurrentStatus =
                    $"Downloading {item.Name} ({this.mItemIndex + 1} of {this.mDownloads.Count})";
                // Base for this item's download progress, read only when mItemIndex is above 0.
                // With 3 items, item 1 starts at 50 and item 2 at 75, so each takes 50/(3-1) = 25
                // points, split between download and extraction. For item 0 this value is never
                // read before DoExtraction replaces it.
                this.mBaseProgress = 50 + ((50.0 / (this.mDownloads.Count - 1.0)) * (this.mItemIndex - 1.0));

                // The download finishes before extraction starts, so the two never use
                // mDownloadPath at the same time. A failed download faults this await and ends
                // InstallUSB.
                await this.mDownloader.DownloadFileTaskAsync(new Uri(item.Url), this.mDownloadPath);
                await Task.Run(() => { this.DoExtraction(); });
            }

            // The remaining steps report no percentage, so from here the bar is indeterminate.
            this.IndeterminateStatus = true;
            this.CurrentStatus = "Finishing up..";
            this.ProgressPercentageVisible = false;
            await this.GetShortcut();

            // This removes the shortcut archive fetched by GetShortcut.
            if (this.mDownloadPath != null && File.Exists(this.mDownloadPath))
            {
                File.Delete(this.mDownloadPath);
            }

            if (App.ProductOperatingSystem == OperatingSystem.Windows)
            {
                this.SetLanguage();
            }

            DriveInfo di = new DriveInfo(App.USBDriveRootPath);

            // Only drives reported as removable get a label. The product record is added later, in
            // UpdateInstalledXML, so an empty list here means the drive had no recorded products
            // before this run. The Contains checks are case-sensitive.
            if (di.DriveType == DriveType.Removable)
            {
                if (App.ProductCodename == App.SCREENRULER_USB && App.InstalledProducts.Products.Count() == 0)
                {
                    di.VolumeLabel = "SCREENRULER";
                }
                else if (App.ProductCodename == App.CLAROVIEW_USB && App.InstalledProducts.Products.Count() == 0)
                {
                    di.VolumeLabel = "CLAROVIEW";
                }
                else if (App.ProductCodename.Contains("CLAROREAD"))
                {
                    di.VolumeLabel = "CLAROREAD";
                }
                else if (App.ProductCodename.Contains("WORDREAD"))
                {
                    di.VolumeLabel = "WORDREAD";
                }
            }

            // Runs only after every download, extraction and shortcut copy has succeeded, because
            // a fault anywhere above skips the rest of the method.
            this.UpdateInstalledXML();
            App.ProgressState = TaskbarItemProgressState.None;
            Messenger.Default.Send(new Message(MessageType.SuccessProceed, "OK"));
        }

        private void SetupDownloads()
        {
            // The product is always item 0, and the progress handlers treat it separately from the
            // voices.
            this.mDownloads.Add(new ItemToDownload(App.ProductDisplayName, App.DownloadLink.InnerText, App.InstallPath));

            if (App.InstallState != InstallState.ScreenRulerInstall
                && App.InstallState != InstallState.ScreenRulerUpgrade)
            {
                // Each voice becomes an item named "Voice Components", the name DoExtraction
                // checks to choose the macOS voice path. ScreenRuler install and upgrade get no
                // voices.
                foreach (Voice voice in App.Voices)
                {
                    this.mDownloads.Add(new ItemToDownload("Voice Components", voice.DownloadLink, App.VoiceInstallPath));
                }
            }

            // With no voices there is one item, and mProgressStep 2 stretches its download to
            // 0-50% and its extraction to 50-100%.
            if (this.mDownloads.Count == 1)
            {
                this.mProgressStep = 2;
            }
        }

        private void DoExtraction()
        {
            this.CurrentStatus = $"Extracting {this.mDownloads[this.mItemIndex].Name} to drive...";
            // Truncating to an int starts extraction at the whole percent the download reached.
            // With three items, item 1's download ends at 62.5, so its extraction runs from 62 to
            // 74.5.
            this.mBaseProgress = (int)this.InstallProgress;

            // Windows archives, and macOS archives other than voices, extract straight to the
            // item's target. Every other case, including macOS voice items, takes the multi-step
            // path below.
            if (App.ProductOperatingSystem == OperatingSystem.Windows
                || (App.ProductOperatingSystem == OperatingSystem.MacOS && this.mDownloads[this.mItemIndex].Name != "Voice Components"))
            {
                using (Extractor extractor = new Extractor())
                {
                    extractor.ProgressUpdated += this.ExtractionProgress;
                    extractor.ErrorReceived += err =>
                    {
                        if (err != "" && err != null)
                        {
                            throw new Exception(err);
                        }
                    };
                    extractor.Extract(this.mDownloadPath, this.mDownloads[this.mItemIndex].TargetPath);
                }
            }
            else
            {
                // Voices for MacOS installer.
                string selfExtractingVoicesFilePath = Path.Combine(Path.GetTempPath(), "Talsatec Software");

                using (Extractor extractor = new Extractor())
                {
                    extractor.ProgressUpdated += this.ExtractionProgress;
                    // Errors from this extraction throw and stop the voice step, as for the
                    // archives above. The Payload~ and launcher extractors only write errors to
                    // the console.
                    extractor.ErrorReceived += err =>
                    {
                        if (err != "" && err != null)
                        {
                            throw new Exception(err);
                        }
                    };
                    // The voice download is first unpacked into a temp "Talsatec Software" folder.
                    // The "Payload~" file found there is then unpacked into the same folder.
                    extractor.Extract(this.mDownloadPath, selfExtractingVoicesFilePath);
                }

                using (Extractor extractor = new Extractor())
                {
                    extractor.ErrorReceived += o => { Console.WriteLine(o); };
                    extractor.Extract(Path.Combine(selfExtractingVoicesFilePath, "Payload~"), selfExtractingVoicesFilePath);
                }

                // Only the "Vocalizer Expressive Voices" folder from the unpacked payload reaches
                // the drive, placed under the target's Voices folder.
                string voicesDir = Path.Combine(selfExtractingVoicesFilePath, "Talsatec Software", "Vocalizer Expressive Voices");
                string targetVoicesDir = Path.Combine(this.mDownloads[this.mItemIndex].TargetPath, "Voices");
                Xcopy.CopyDir(voicesDir, targetVoicesDir);
                // Deleting the whole temp "Talsatec Software" folder leaves the shortcuts alone:
                // GetShortcut extracts into a subfolder of the same path, but it runs only after
                // the loop.
                Directory.Delete(selfExtractingVoicesFilePath, true);
            }
        }

        private async Task GetShortcut()
        {
            if (this.mDownloadPath != null && File.Exists(this.mDownloadPath))
            {
                File.Delete(this.mDownloadPath);
            }

            // This reuses mDownloadPath, so the last item's archive is deleted first, and the
            // shortcut archive becomes the file InstallUSB removes afterward.
            this.mDownloadPath = Path.GetTempFileName();
            await this.mDownloader.DownloadFileTaskAsync(
                new Uri("https://downloads.example/usbcreator/Shortcuts.zip"), this.mDownloadPath);
            // Error text from this extractor is written to the console, not thrown.
            await Task.Run(() =>
            {
                using (var extractor = new Extractor())
                {
                    extractor.ErrorReceived += o =>
                    {
                        Console.WriteLine(o);
                    };
                    extractor.Extract(this.mDownloadPath, Path.Combine(Path.GetTempPath(), "Talsatec Software", "USB Shortcuts"));
                }
            });

            // Windows gets a "Start <product>.exe" launcher at the drive root.
            if (App.ProductOperatingSystem == OperatingSystem.Windows)
            {
                string source = Path.Combine(
                    Path.GetTempPath(),
                    "Talsatec Software",
                    "USB Shortcuts",
                    $"Start {App.ProductDisplayName}.exe");
                string destination = Path.Combine(App.USBDriveRootPath, Path.GetFileName(source));
                Xcopy.Copy(source, destination, true);
            }
            else
            {
                string source = Path.Combine(
                    Path.GetTempPath(),
                    "Talsatec Software",
                    "USB Shortcuts",
                    $"Start {App.ProductDisplayName}");
                string shortcutDotHiddenSource = Path.Combine(
                    Path.GetTempPath(),
                    "Talsatec Software",
                    "USB Shortcuts",
                    $"Start {App.ProductDisplayName} DOT");
                var dotHiddenAttribInfo = new FileInfo(shortcutDotHiddenSource);
                // Assigning Attributes replaces every attribute of the extracted companion file
                // with Hidden alone.
                dotHiddenAttribInfo.Attributes = FileAttributes.Hidden;
                string destination = Path.Combine(App.USBDriveRootPath, Path.GetFileName(source));
                Xcopy.Copy(source, destination, true);
                // The companion file is named "._Start <product>", the name form macOS uses for
                // AppleDouble files on non-Mac volumes.
                string dotHiddenDestination = Path.Combine(App.USBDriveRootPath, "._Start " + App.ProductDisplayName);
                Xcopy.Copy(shortcutDotHiddenSource, dotHiddenDestination, true);
            }

            // The extracted shortcuts are deleted once copied; the parent temp folder stays.
            Directory.Delete(Path.Combine(Path.GetTempPath(), "Talsatec Software", "USB Shortcuts"), true);
        }

        private void UpdateInstalledXML()
        {
            // TalsatecView is recorded under the name ScreenRuler, the same name removed in
            // replace mode.
            Product prod = new Product
            {
                Name = App.ProductDisplayName == "TalsatecView" ? "ScreenRuler" : App.ProductDisplayName,
                Version = App.ProductVersion,
                OperatingSystem = App.ProductOperatingSystem
            };
            App.InstalledProducts.Products.Add(prod);

            if (App.InstallState != InstallState.ScreenRulerInstall
                && App.InstallState != InstallState.ScreenRulerUpgrade)
            {
                // Voices with a null Name are left out of the record. The ScreenRuler states
                // record no voices, matching SetupDownloads.
                foreach (Voice voice in App.Voices.Where(voice => voice.Name != null))
                {
                    App.InstalledProducts.Voices.Add(voice);
                }
            }

            // Save is called once, after both the product and the voice lists are updated.
            App.InstalledProducts.Save();
        }

        private void SetLanguage()
        {
            // Runs only for Windows products. Each config file is changed only if it exists, so
            // products not on the drive are skipped.
            Dictionary<string, string> codes = this.TalsatecReadCode();
            string configFilePath;

            configFilePath = Path.Combine(
                App.ProductInstallLocation,
                "config.ini");

            if (File.Exists(configFilePath))
            {
                // TalsatecRead takes both flags. SecondFlag can be empty, as it is for "en-US".
                IniHelper.SetIniValue("I18N", "Language1", configFilePath, codes["FirstFlag"]);
                IniHelper.SetIniValue("I18N", "Language2", configFilePath, codes["SecondFlag"]);
            }

            // The same two keys also go into TalsatecRead's settings copy of config.ini under
            // ProductInstallLocation.
            configFilePath = Path.Combine(
                App.ProductInstallLocation,
                "Settings",
                "Talsatec Software",
                "TalsatecRead",
                "6",
                "config.ini");

            if (File.Exists(configFilePath))
            {
                IniHelper.SetIniValue("I18N", "Language1", configFilePath, codes["FirstFlag"]);
                IniHelper.SetIniValue("I18N", "Language2", configFilePath, codes["SecondFlag"]);
            }

            // TalsatecCapture, TalsatecIdeas and ScreenRuler each get FirstFlag translated through
            // their own table. For "cz" they get "cz", "en-GB" and "cs-CZ".
            configFilePath = Path.Combine(App.InstallPath, "TalsatecCapture", "TalsatecCapture.ini");

            if (File.Exists(configFilePath))
            {
                IniHelper.SetIniValue("I18N", "Language1", configFilePath, this.TalsatecCaptureCode(codes["FirstFlag"]));
            }

            configFilePath = Path.Combine(App.InstallPath, "TalsatecIdeas", "config.ini");

            if (File.Exists(configFilePath))
            {
                IniHelper.SetIniValue("I18N", "Language", configFilePath, this.TalsatecIdeasCode(codes["FirstFlag"]));
            }

            configFilePath = Path.Combine(App.InstallPath, "ScreenRuler", "config.ini");

            if (File.Exists(configFilePath))
            {
                IniHelper.SetIniValue("I18N", "Language", configFilePath, this.ScreenRulerCode(codes["FirstFlag"]));
            }

            configFilePath = Path.Combine(App.InstallPath, "TalsatecView", "config.ini");

            if (File.Exists(configFilePath))
            {
                // TalsatecView uses the ScreenRuler code table.
                IniHelper.SetIniValue("I18N", "Language", configFilePath, this.ScreenRulerCode(codes["FirstFlag"]));
            }
        }

        private void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            double percentageComplete = 0;

            // For the first item, the download fills 0-25% when voices follow (step 1) or 0-50%
            // when it is alone (step 2). At 60% downloaded that gives 15 or 30.
            if (this.mItemIndex == 0)
            {
                percentageComplete = (e.ProgressPercentage / 4.0) * this.mProgressStep;
            }
            else
            {
                // Later items add to the base stored for the item, which the assignment below
                // leaves as it is.
                percentageComplete =
                    this.mBaseProgress + (((e.ProgressPercentage / (this.mDownloads.Count - 1.0)) / 2) / 2);
            }

            // For later items with three downloads, item 2 at 50% downloaded gives 75 + 50/2/2/2 =
            // 81.25. App.ProgressValue carries the same value as a 0-1 fraction for the taskbar.
            this.InstallProgress = percentageComplete;
            this.InstallProgressText = $"{(int)this.InstallProgress}% Completed";
            App.ProgressValue = percentageComplete / 100.0;
        }

        /// <summary>
        /// Marks the taskbar as failed. The download error itself faults the awaited download
        /// task, so it leaves InstallUSB.
        /// </summary>
        private void DownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                App.ProgressState = TaskbarItemProgressState.Error;
            }
        }

        private void ExtractionProgress(int percent)
        {
            double percentageComplete = 0;

            if (this.mItemIndex == 0)
            {
                // For the first item, extraction continues from 25 to 50% when voices follow, or
                // from 50 to 100% when it is alone. At 40% extracted that gives 25 + 10 = 35, or
                // 50 + 20 = 70.
                percentageComplete = (25 * this.mProgressStep) + (percent / (4.0 / this.mProgressStep));
            }
            else
            {
                // For later items, each extraction percent adds a quarter of the item's share.
                // With three items, item 2 at 100% extracted goes from base 87 to 87 + 100/2/2/2 =
                // 99.5.
                percentageComplete =
                    this.mBaseProgress + (((percent / (this.mDownloads.Count - 1.0)) / 2) / 2);
            }

            this.InstallProgress = percentageComplete;
            this.InstallProgressText = $"{(int)this.InstallProgress}% Completed";
            App.ProgressValue = percentageComplete / 100.0;
        }

        /// <summary>
        /// Maps the chosen culture to TalsatecRead's two flags. Most codes reduce to the lower-case
        /// language, so "de-DE" gives "de". Czech and Norwegian use "cz" and "no", and "en-US",
        /// "es-MX" and "fr-CA" keep their region. Anything else becomes "en-gb".
        /// </summary>
        private Dictionary<string, string> TalsatecReadCode()
        {
            string firstFlag = string.Empty;
            string secondFlag = string.Empty;

            switch (App.UserSelectedLanguageCode)
            {
                case "ca-ES":
                case "da-DK":
                case "nl-BE":
                case "nl-NL":
                case "fi-FI":
                case "fr-FR":
                case "de-DE":
                case "it-IT":
                case "pl-PL":
                case "pt-PT":
                case "es-ES":
                case "sv-SE":
                    firstFlag = App.UserSelectedLanguageCode.Substring(0, 2).ToLowerInvariant();
                    break;
                case "cs-CZ":
                    firstFlag = "cz";
                    break;
                case "en-US":
                    firstFlag = "en-us";
                    break;
                case "es-MX":
                case "fr-CA":
                    firstFlag = App.UserSelectedLanguageCode.ToLowerInvariant();
                    break;
                case "nn-NO":
                    firstFlag = "no";
                    break;
                default:
                    firstFlag = "en-gb";
                    break;
            }

            // The listed non-English cultures get "en-gb" as the second flag, and "es-MX" gets
            // "en-us". English cultures, and any code not listed, keep the empty string, since
            // this switch has no default.
            switch (App.UserSelectedLanguageCode)
            {
                case "ca-ES":
                case "cs-CZ":
                case "da-DK":
                case "nl-BE":
                case "nl-NL":
                case "fi-FI":
                case "fr-CA":
                case "fr-FR":
                case "de-DE":
                case "it-IT":
                case "nn-NO":
                case "pl-PL":
                case "pt-PT":
                case "es-ES":
                case "sv-SE":
                    secondFlag = "en-gb";
                    break;
                case "en-GB":
                case "en-US":
                case "en-AU":
                case "en-NZ":
                case "en-IE":
                    secondFlag = string.Empty;
                    break;
                case "es-MX":
                    secondFlag = "en-us";
                    break;
            }

            return new Dictionary<string, string>
            {
                { "FirstFlag", firstFlag },
                { "SecondFlag", secondFlag }
            };
        }

        private string TalsatecCaptureCode(string firstFlag)
        {
            // Comparison is on upper case, so "es-mx" and "ES-MX" both give "es". Flags with no
            // case here, such as "fi" or "pt", get "en-gb". A null flag would throw, but
            // TalsatecReadCode never returns one.
            switch (firstFlag.ToUpperInvariant())
            {
                case "EN-US":
                    return "en-us";
                case "SV":
                    return "sv";
                case "ES":
                case "ES-MX":
                case "CA":
                case "ES-AR":
                    return "es";
                case "FR":
                case "FR-CA":
                    return "fr";
                case "NL":
                case "NL-BE":
                    return "nl";
                case "PL":
                    return "pl";
                case "DE":
                    return "de";
                case "IT":
                    return "it";
                case "DA":
                    return "da";
                case "NO":
                    return "no";
                case "KO":
                    return "ko";
                case "CZ":
                    return "cz";
                default:
                    return "en-gb";
            }
        }

        public string TalsatecIdeasCode(string firstFlag)
        {
            // A shorter table than ScreenRulerCode, covering only English, Swedish, Spanish,
            // French and Dutch. So "de" and "nl-be" both give "en-GB".
            switch (firstFlag.ToUpperInvariant())
            {
                case "EN-US":
                    return "en-US";
                case "SV":
                    return "sv-SE";
                case "ES":
                case "ES-MX":
                case "CA":
                case "ES-AR":
                    return "es-ES";
                case "FR":
                case "FR-CA":
                    return "fr-FR";
                case "NL":
                    return "nl-NL";
                default:
                    return "en-GB";
            }
        }

        private string ScreenRulerCode(string firstFlag)
        {
            // Returns full culture names. "no" maps to "nb-NO", and both "cs" and "cz" map to
            // "cs-CZ".
            switch (firstFlag.ToUpperInvariant())
            {
                case "EN-US":
                    return "en-US";
                case "SV":
                    return "sv-SE";
                case "ES":
                case "ES-MX":
                case "CA":
                case "ES-AR":
                    return "es-ES";
                case "FR":
                case "FR-CA":
                    return "fr-FR";
                case "NL":
                    return "nl-NL";
                case "IT":
                    return "it-IT";
                case "CS":
                case "CZ":
                    return "cs-CZ";
                case "DA":
                    return "da-DK";
                case "DE":
                    return "de-DE";
                case "KO":
                    return "ko-KR";
                case "NO":
                    return "nb-NO";
                case "PL":
                    return "pl-PL";
                default:
                    return "en-GB";
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => this.PropertyChanged?.Invoke(this, eventArgs);
    }
}
