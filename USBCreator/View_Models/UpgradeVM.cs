/*
 * Runs a download-and-install job for a USB drive in the background and shows its progress to
 * bindings through property-change notifications. The constructor starts UpgradeUSB on a worker
 * thread. UpgradeUSB builds the download list from the shared App state, then for each item
 * downloads it to a temp file and extracts it; for the first item of an upgrade it also applies a
 * directory diff against the existing install. WebClient events, extractor callbacks and the diff
 * loop each map their own 0–100 percentage onto one overall bar, using the item index, the
 * download count and a base value that each phase resets. At the end it may relabel the drive,
 * updates the installed-products record and sends a success message; a fault is logged and sent as
 * an error message instead.
 */
using MyToolkit.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Shell;
using USBCreator.Helpers;
using USBCreator.Models;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;

namespace USBCreator.View_Models
{
    public class UpgradeVM : INotifyPropertyChanged
    {
        // Binded variables are used to display installation progression message at main window, the rest do the same
        private string _currentStatus = "Downloading";
        public string CurrentStatus
        {
            get => _currentStatus;
            set { if (string.Equals(_currentStatus, value, StringComparison.Ordinal)) return; _currentStatus = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentStatus))); }
        }

        /// <summary>
        /// Starting offset of the current phase on the 0–100 bar. The download and extraction
        /// handlers add their own share on top of it.
        /// </summary>
        private double mBaseProgress;
        public double InstallProgress
        {
            get => mInstallProgressValue;
            set { if (mInstallProgressValue == value) return; mInstallProgressValue = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(InstallProgress))); }
        }
        private double mInstallProgressValue;

        private bool mIndeterminateStatus;
        public bool IndeterminateStatus
        {
            get => mIndeterminateStatus;
            set { if (mIndeterminateStatus == value) return; mIndeterminateStatus = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IndeterminateStatus))); }
        }

        private bool _progressPercentageVisible = true;
        public bool ProgressPercentageVisible
        {
            get => _progressPercentageVisible;
            set { if (_progressPercentageVisible == value) return; _progressPercentageVisible = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProgressPercentageVisible))); }
        }

        private string _installProgressText = "0.0% completed";
        public string InstallProgressText
        {
            get => _installProgressText;
            set { if (string.Equals(_installProgressText, value, StringComparison.Ordinal)) return; _installProgressText = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(InstallProgressText))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Index into mDownloads of the item being processed. It advances with the loop counter in
        /// UpgradeUSB, and the download and extraction progress handlers read it.
        /// </summary>
        private int mItemIndex = 0;
        /// <summary>
        /// SetupDownloads sets this to 2 when only one item is queued or in the voices state, which
        /// widens the upgrade-path progress formulas; otherwise it stays 1.
        /// </summary>
        private int mProgressStep = 1;
        /// <summary>
        /// Temp file of the current download. It is deleted before the next download starts and
        /// again after the loop.
        /// </summary>
        private string mDownloadPath;
        /// <summary>
        /// Extraction target for the upgrade and voice paths. DoUpgrade reads it as the diff source
        /// and deletes it.
        /// </summary>
        private string mOutputPath;

        // items to download and the client that downloads them
        private List<ItemToDownload> mDownloads = new List<ItemToDownload>();
        /// <summary>
        /// One client is reused for every item. This works because each awaited download finishes
        /// before the next one starts; UpgradeUSB attaches its handlers.
        /// </summary>
        private WebClient mDownloader = new WebClient();

        public UpgradeVM()
        {
            // The continuation is scheduled on the synchronization context of the constructing
            // thread, so the object must be created where one exists, such as the UI thread;
            // otherwise FromCurrentSynchronizationContext throws InvalidOperationException.
            try
            {
                // A failure inside UpgradeUSB faults its task and is reported here on the page's thread
                Task.Run(UpgradeUSB).ContinueWith(task =>
                {
                    // Only the first inner exception's message is logged and shown.
                    Logging.Log("Error downloading: " + task.Exception.InnerException.Message);
                    Messenger.Default.Send(new Message(MessageType.Error, task.Exception.InnerException.Message));
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception e)
            {
                Logging.Log("Error downloading: " + e.Message);
                Messenger.Default.Send(new Message(MessageType.Error, e.Message));
            }
        }

        /// <summary>
        /// This method is technically the entry method because its called straight after the UpgradeVM
        /// object has been initialized.
        /// It sets all necessary components of the installer, downloads each item
        /// and starts the installation process.
        /// </summary>
        private async Task UpgradeUSB()
        {
            // The taskbar state goes to Normal for the run and back to None only on success;
            // DownloadComplete sets Error when a download fails.
            App.ProgressState = TaskbarItemProgressState.Normal;
            mDownloader.DownloadProgressChanged += DownloadProgress;
            mDownloader.DownloadFileCompleted += DownloadComplete;

            // This must run before the loop because mDownloads.Count drives both the loop bound
            // and every progress formula.
            SetupDownloads();   // what you download depends on the setup state of the User's USB
            mItemIndex = 0;

            // i and mItemIndex both start at 0 and move together, so mItemIndex equals i inside
            // the body. The handlers read mItemIndex because they cannot see i.
            for (var i = 0; i < mDownloads.Count; i++, mItemIndex++)
            {
                var itemToDownload = mDownloads[mItemIndex];
                // The previous item's temp file is removed before a new one is made.
                // GetTempFileName creates an empty file, which the download then overwrites.
                if (mDownloadPath != null && File.Exists(mDownloadPath))
                {
                    File.Delete(mDownloadPath);
                }

                mDownloadPath = Path.GetTempFileName();     //the name of the download by default

                CurrentStatus = $"Downloading {itemToDownload.Name} ({mItemIndex + 1} of {mDownloads.Count})";
                if (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.ScreenRulerUpgrade)
                {
                    // In an upgrade the first half of the bar belongs to the product, and the
                    // remaining items share the second half. Example with 3 downloads: item 1
                    // starts at 50 and item 2 at 75, each in a 25-point slot. For item 0 the
                    // formula gives 25, but DownloadProgress does not read mBaseProgress at index
                    // 0.
                    mBaseProgress = 50.0 + (50.0 / (mDownloads.Count - 1.0) * (mItemIndex - 1.0));
                }
                else
                {
                    // Otherwise each item gets an equal slot. With 4 downloads, item 2 starts at
                    // 100/4*2 = 50 and its slot ends at 75.
                    mBaseProgress = 100.0 / mDownloads.Count * mItemIndex;
                }
                // A failed download throws from this await, which faults the UpgradeUSB task so
                // the constructor's continuation reports it.
                await mDownloader.DownloadFileTaskAsync(new Uri(itemToDownload.Url), mDownloadPath); // main method that does the download

                // Extraction runs on the thread pool, so its progress callbacks set the bound
                // properties from that thread.
                await Task.Run(DoExtraction); // actual extraction process for update

                // Only item 0 of an upgrade is the product, so only it goes through the diff.
                // Setting 50 afterwards puts the bar at the start of the second half, whatever
                // value UpgradeProgress reached.
                if (mItemIndex == 0 && (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.ScreenRulerUpgrade))
                {
                    await Task.Run(DoUpgrade);
                    InstallProgress = 50.0;
                }

            }

            // After the loop the bar turns indeterminate and hides its percentage, because the
            // remaining steps report no progress.
            IndeterminateStatus = true;
            CurrentStatus = "Finishing up..";
            ProgressPercentageVisible = false;
            if (mDownloadPath != null && File.Exists(mDownloadPath))
            {
                File.Delete(mDownloadPath);
            }

            var usbdrive = new DriveInfo(App.USBDriveRootPath);
            // Only the replace state renames the drive's volume label.
            if (App.InstallState == InstallState.ScreenRulerReplace)
            {
                usbdrive.VolumeLabel = "CLAROREAD";
            }

            // The record is written only after every download and extraction has succeeded, so a
            // fault earlier leaves it untouched.
            UpdateInstalledXML();  //XML file used by other TalsatecProducts and Updater do determine installed softwares.

            App.ProgressState = TaskbarItemProgressState.None;
            Messenger.Default.Send(new Message(MessageType.SuccessProceed, "OK"));
        }

        /// <summary>
        /// Adds downloads to the global mDownloads list. What items that are added are dependent on
        /// the user's USB's current installation downloads.
        /// </summary>
        private void SetupDownloads()
        {
            // The product URL is the inner text of the App's download-link element.
            var productDownloadLink = App.DownloadLink.InnerText;

            // In either upgrade state the product is the first entry in the list. That is why
            // index 0 means the product everywhere else in the code.
            if (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.ScreenRulerUpgrade)
            {
                mDownloads.Add(new ItemToDownload(App.ProductDisplayName, productDownloadLink, App.InstallPath));
            }

            // The existing voice folder is deleted before any download, whatever the state.
            if (Directory.Exists(App.VoiceInstallFolder))
            {
                Directory.Delete(App.VoiceInstallFolder, true);
            }

            // One voice entry per App.Voices item is queued in every state except the two checked
            // here.
            if (App.InstallState != InstallState.ScreenRulerInstall)
            {
                if (App.InstallState != InstallState.ScreenRulerUpgrade)
                {
                    foreach (var voice in App.Voices)
                    {
                        mDownloads.Add(new ItemToDownload("Voice Components", voice.DownloadLink, App.VoiceInstallPath));
                    }
                }
            }

            // Example: an upgrade with no voices queues only the product, so Count is 1 and the
            // step becomes 2. The voices state also gets 2, whatever its count.
            if (mDownloads.Count == 1 || App.InstallState == InstallState.Voices)
            {
                mProgressStep = 2;
            }
        }

        /// <summary>
        /// This method extracts the downloaded file, reporting its progress.
        /// In the case of a product upgrade, the product downloaded will be
        /// taken to the temp extract path and it's differences will be used in the Upgrade method.
        /// Otherwise it is extracted to the item's target path, voices going through a temp folder first.
        /// </summary>
        private void DoExtraction()
        {
            CurrentStatus = "Extracting " + mDownloads[mItemIndex].Name + " to drive...";
            // The base restarts from the truncated current bar value, so extraction continues
            // where the download stopped; for example, 37.5 becomes 37.
            mBaseProgress = (int)InstallProgress;
            // Because && binds tighter than ||, the plain upgrade state sends only item 0 to the
            // temp folder. The other upgrade state, which queues no voices, sends its single item
            // there too.
            if ((mItemIndex == 0 && App.InstallState == InstallState.Upgrade) || App.InstallState == InstallState.ScreenRulerUpgrade) //.prod upgrade
            {
                // Get the drive root for new temporary path, this will be used in Upgrade.
                mOutputPath = Path.Combine(Path.GetTempPath(), "Talsatec Software", "USB Upgrade");

                using (var extractor = new Extractor())
                {
                    extractor.ProgressUpdated += ExtractionProgress; // Update progress bar
                    // Any non-empty error text becomes an exception raised inside the extractor's
                    // callback; null or empty text is ignored.
                    extractor.ErrorReceived += err => // No error event handler, send Exception to calling
                    {
                        if (err != "" && err != null)
                        {
                            throw new Exception(err);
                        }
                    };

                    // DoUpgrade later diffs this folder against the install path, so it must hold
                    // the full new product tree.
                    extractor.Extract(mDownloadPath, mOutputPath);
                }
            }
            else
            {
                // Items that are not the upgrade product extract straight to their target path
                // when the product OS is Windows. For any other OS value they take the two-stage
                // route below.
                if (App.ProductOperatingSystem == OperatingSystem.Windows) //.prod setup (install)
                {
                    using (var extractor = new Extractor())
                    {

                        extractor.ProgressUpdated += ExtractionProgress;
                        extractor.ErrorReceived += err =>
                        {
                            if (err != "" && err != null)
                            {
                                throw new Exception(err);
                            }
                        };

                        extractor.Extract(mDownloadPath, mDownloads[mItemIndex].TargetPath);
                    }
                }
                else  // voice install
                {
                    mOutputPath = Path.Combine(Path.GetTempPath(), "Talsatec Software");


                    using (var extractor = new Extractor())
                    {
                        extractor.ProgressUpdated += ExtractionProgress;
                        extractor.ErrorReceived += err =>
                        {
                            if (err != "" && err != null)
                            {
                                throw new Exception(err);
                            }
                        };

                        // The first pass unpacks the download into the temp folder. It must
                        // produce a file named Payload~, which the second pass extracts in place.
                        extractor.Extract(mDownloadPath, mOutputPath);
                    }

                    using (var extractor = new Extractor())
                    {
                        // Errors from the inner extraction only go to the console and do not stop
                        // the install.
                        extractor.ErrorReceived += error => { Console.WriteLine(error); };
                        extractor.Extract(Path.Combine(mOutputPath, "Payload~"), mOutputPath);
                    }

                    // Only this subfolder of the unpacked tree is copied into a Voices folder
                    // under the item's target path. The whole temp folder is then deleted.
                    var installDir = Path.Combine(mOutputPath, "Talsatec Software", "Vocalizer Expressive Voices");
                    var outputDir = Path.Combine(mDownloads[mItemIndex].TargetPath, "Voices");
                    Xcopy.CopyDir(installDir, outputDir);
                    Directory.Delete(mOutputPath, true);
                }
            }
        }

        /// <summary>
        /// This method will only be called if the user already has a product with older
        /// installation. Extracted files are iterated and destination counterparts are deleted/added as detected.
        /// </summary>
        private void DoUpgrade()
        {
            CurrentStatus = "Upgrading " + App.ProductDisplayName + "...";
            // The base resets as in DoExtraction, but UpgradeProgress uses fixed offsets instead
            // of this value.
            mBaseProgress = (int)InstallProgress;
            var diffGenerator = new DiffGenerator
            {
                SourcePath = mOutputPath,   //output path is the downloaded folder temp path
                DestinationPath = App.InstallPath // destination is the local installation folder
            };
            // After Generate, the four lists read below drive every change: the extra entries are
            // deleted and the missing ones are copied.
            diffGenerator.Generate();

            // All work is collected first so the total count is known before anything runs, which
            // allows per-action progress. Deletions are queued ahead of copies.
            var actions = new List<Action>();
            foreach (var dir in diffGenerator.ExtraDirectories)
            {
                var directory = dir.FullName;
                // Each lambda captures a fresh local path, so a deferred action uses its own
                // iteration's value.
                actions.Add(() => { Directory.Delete(directory, true); });
            }

            foreach (var file in diffGenerator.ExtraFiles)
            {
                var filePath = file.FullName;
                actions.Add(() => { File.Delete(filePath); });
            }

            foreach (var dir in diffGenerator.MissingDirectories)
            {
                string sourceDirectory = dir.FullName;
                // A missing directory is placed under the destination root by its name alone and
                // copied with its whole subtree.
                var destinationDirectory = Path.Combine(diffGenerator.DestinationPath, dir.Name);
                actions.Add(() => { DirectoryCopy(sourceDirectory, destinationDirectory); });
            }

            foreach (var file in diffGenerator.MissingFiles)
            {
                var filePath = file.FullName;
                // The relative path is made by stripping the source root plus a backslash.
                // Example: source C:\T\U and file C:\T\U\bin\a.dll give bin\a.dll.
                var relativePath = filePath.Replace(diffGenerator.SourcePath + "\\", "");
                var destPath = Path.Combine(diffGenerator.DestinationPath, relativePath);

                actions.Add(() =>
                {
                    // Parent folders are created before the copy, and an existing file at the
                    // destination is overwritten.
                    Directory.CreateDirectory(Path.GetDirectoryName(destPath));
                    file.CopyTo(destPath, true);
                });
            }

            for (var i = 0; i < actions.Count; i++)
            {
                // This uses integer arithmetic: with 8 actions, i = 3 gives 100*3/8 = 37. The last
                // action reports below 100 because progress is sent before it runs.
                var percent = 100 * i / actions.Count;    // report progress, then invoke the action at index i
                UpgradeProgress(percent);
                actions[i].Invoke();
            }
            // The temp tree is removed only after every action has run; if an action throws, the
            // tree stays.
            Directory.Delete(mOutputPath, true);
        }


        /// <summary>
        /// Updates installed.xml on the USB drive
        /// </summary>
        private void UpdateInstalledXML()
        {
            Product product = new Product
            {
                Name = App.ProductDisplayName,
                Version = App.ProductVersion,
                OperatingSystem = App.ProductOperatingSystem
            };

            if (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.ScreenRulerUpgrade)
            {
                // In an upgrade, every recorded product with the same OS gets the new version.
                App.InstalledProducts.Products.Where(p => p.OperatingSystem == App.ProductOperatingSystem).ToList().ForEach(p => p.Version = App.ProductVersion);
            }

            if (App.InstallState != InstallState.ScreenRulerInstall && App.InstallState != InstallState.ScreenRulerUpgrade)
            {
                // Only voices that have a name are recorded.
                IEnumerable<Voice> selectedVoices = App.Voices.Where(voice => voice.Name != null);
                // In these two states, recorded voices for the product's OS are removed first, so
                // the list is replaced. In other states the selected voices are appended as they
                // are.
                if (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.Voices)
                {
                    App.InstalledProducts.Voices.RemoveAll(v => v.OperatingSystem == App.ProductOperatingSystem);
                }

                App.InstalledProducts.Voices.AddRange(selectedVoices);
            }

            App.InstalledProducts.Save();
        }

        /// <summary>
        /// This method is the event delegate for the WebClient's DownloadProgressChanged.
        /// It adjustes the InstallProgress and sets the InstallProgressText for XAML bindings.
        /// </summary>
        private void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            double offsetPercent = 0;

            if (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.ScreenRulerUpgrade)
            {
                if (mItemIndex == 0)
                {
                    // Item 0 of an upgrade ignores mBaseProgress. With step 1 a full download
                    // reaches 100/2/3 = 16.67; with step 2 it reaches 33.33, which is where
                    // ExtractionProgress picks up.
                    offsetPercent = ((e.ProgressPercentage / 2.0) * mProgressStep) / 3.0;
                }
                else
                {
                    // Later upgrade items fill half of their slot. With 3 downloads the slot is 25
                    // points, so a full download adds 100/2/2/2 = 12.5.
                    offsetPercent = mBaseProgress + e.ProgressPercentage / (mDownloads.Count - 1.0) / 2.0 / 2.0;
                }
            }
            else
            {
                // Otherwise a full download fills half an equal slot. With 4 downloads that is
                // 100/4/2 = 12.5.
                offsetPercent = mBaseProgress + e.ProgressPercentage / (double)mDownloads.Count / 2.0;
            }

            InstallProgress = offsetPercent;
            InstallProgressText = $"{(int)InstallProgress}% Completed";
            // The taskbar value is a fraction from 0 to 1, so the percentage is divided by 100.
            App.ProgressValue = offsetPercent / 100.0;         // to update TaskBar icon progress
        }

        /// <summary>
        /// Checks the result of a finished download and marks the taskbar as failed if an error occured.
        /// The error itself faults the awaited download task, so it leaves UpgradeUSB.
        /// </summary>
        /// <param name="e">Check Error member</param>
        private void DownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            // Only the taskbar is updated here; the error itself reaches UpgradeUSB through the
            // awaited task.
            if (e.Error != null)
            {
                App.ProgressState = TaskbarItemProgressState.Error;
            }
        }

        /// <summary>
        /// Maps the extractor's percent onto the bar with the same layout as DownloadProgress,
        /// covering the later part of each item's range.
        /// </summary>
        private void ExtractionProgress(int percent)
        {
            double offsetPercent = 0;

            if (App.InstallState == InstallState.Upgrade || App.InstallState == InstallState.ScreenRulerUpgrade)
            {
                if (mItemIndex == 0)
                {
                    // percent / 3 and percent / 2 are integer divisions. With step 2, 100% gives
                    // 33.33 + 33 = 66.33; with step 1, it gives 16.67 + 50/3 = 16.67 + 16 = 32.67.
                    if (mProgressStep == 2)
                    {
                        offsetPercent = 33.33 + (percent / 3);
                    }
                    else
                    {
                        offsetPercent = 16.67 + (percent / 2) / 3;
                    }
                }
                else
                {
                    // Later items continue from the truncated value that DoExtraction stored and
                    // add the same half-slot their download did; with 3 downloads, 75 plus up to
                    // 12.5.
                    offsetPercent = mBaseProgress + percent / (mDownloads.Count - 1.0) / 2.0 / 2.0;
                }
            }
            else
            {
                // Non-upgrade items likewise add up to half an equal slot on top of the stored
                // base.
                offsetPercent = mBaseProgress + percent / (double)mDownloads.Count / 2.0;
            }

            InstallProgress = offsetPercent;
            InstallProgressText = string.Format("{0}% Completed", (int)InstallProgress);
            App.ProgressValue = offsetPercent / 100.0;
        }

        private void UpgradeProgress(int percent)
        {
            double offsetPercent = 0;

            if (mProgressStep == 2)
            {
                // Integer division again: with step 2, 50% gives 66.67 + 16 = 82.67; with step 1,
                // 50% gives 33.33 + 25/3 = 33.33 + 8 = 41.33.
                offsetPercent = 66.67 + (percent / 3);
            }
            else
            {
                offsetPercent = 33.33 + (percent / 2) / 3;
            }

            InstallProgress = offsetPercent;
            InstallProgressText = string.Format("{0}% Completed", (int)InstallProgress);
            App.ProgressValue = offsetPercent / 100.0;
        }

        /// <summary>
        /// This method receives the user selected language code. It parses it to a first and second value,
        /// and returns a dictionary that can be used to convert the raw code to the format that installers need.
        ///
        /// Please note this method is called for one product (Claroread) and is not generic. You should create your
        /// own method for other programs.
        /// </summary>
        /// <returns>Dictionary containing first and second code of user selected language</returns>
        private Dictionary<string, string> TalsatecReadCode()
        {
            var first = "";
            var second = "";
            // The two switches run independently on the same code. Examples: de-DE gives de and
            // en-gb; es-MX gives es-mx and en-us; en-AU falls to the default en-gb with an empty
            // second flag. An unlisted code also gets en-gb and keeps the empty initial second
            // flag.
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
                    // For these codes the first flag is the lowercase two-letter language part,
                    // such as sv from sv-SE.
                    first = App.UserSelectedLanguageCode.Substring(0, 2).ToLowerInvariant();
                    break;
                case "cs-CZ":
                    first = "cz";
                    break;
                case "en-US":
                    first = "en-us";
                    break;
                case "es-MX":
                case "fr-CA":
                    first = App.UserSelectedLanguageCode.ToLowerInvariant();
                    break;
                case "nn-NO":
                    first = "no";
                    break;
                default:
                    first = "en-gb";
                    break;
            }
            // Non-English codes get en-gb as the second flag, and the listed English variants get
            // an empty one.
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
                    second = "en-gb";
                    break;
                case "en-GB":
                case "en-US":
                case "en-AU":
                case "en-IE":
                case "en-NZ":
                    second = "";
                    break;
                case "es-MX":
                    second = "en-us";
                    break;
                default:
                    break;
            }
            return new Dictionary<string, string>
            {
                ["FirstFlag"] = first,
                ["SecondFlag"] = second
            };
        }

        /// <summary>
        /// The match is case-insensitive through ToUpperInvariant, so de and DE map alike, and a
        /// null argument throws NullReferenceException. Regional Spanish and ca collapse to es,
        /// French variants to fr, and any unlisted flag to en-gb.
        /// </summary>
        private string TalsatecCaptureCode(string firstFlag)
        {
            switch (firstFlag.ToUpperInvariant())
            {
                case "EN-US":
                    return "en-us";
                case "SV":
                    return "sv";
                case "CA":
                case "ES-AR":
                case "ES-MX":
                case "ES":
                    return "es";
                case "FR":
                case "FR-CA":
                    return "fr";
                case "NL":
                case "NL-BE":
                    return "nl";
                case "DA":
                    return "da";
                case "PL":
                    return "pl";
                case "DE":
                    return "de";
                case "IT":
                    return "it";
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
        /// <summary>
        /// Uses the same pattern with full culture names. Only five languages are told apart, so
        /// nl-be, for example, falls to en-GB here.
        /// </summary>
        public string TalsatecIdeasCode(string firstFlag)
        {
            switch (firstFlag.ToUpperInvariant())
            {
                case "EN-US":
                    return "en-US";
                case "SV":
                    return "sv-SE";
                case "ES-AR":
                case "ES-MX":
                case "CA":
                case "ES":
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

        /// <summary>
        /// A broader mapping to culture names: both CS and CZ give cs-CZ, and NO gives nb-NO.
        /// </summary>
        private string ScreenRulerCode(string firstFlag)
        {
            switch (firstFlag.ToUpperInvariant())
            {
                case "EN-US":
                    return "en-US";
                case "SV":
                    return "sv-SE";
                case "ES-AR":
                case "ES-MX":
                case "CA":
                case "ES":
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

        /// <summary>
        /// Copies a directory tree depth first. Files are copied with overwrite off, so an existing
        /// target file makes CopyTo throw IOException. Subdirectories are listed before the
        /// destination is created.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();
            Directory.CreateDirectory(destDirName);

            foreach (FileInfo file in dir.GetFiles())
            {
                var targetFilePath = Path.Combine(destDirName, file.Name);
                file.CopyTo(targetFilePath, false);
            }

            foreach (DirectoryInfo subDir in dirs)
            {
                string newDestinationDir = Path.Combine(destDirName, subDir.Name);
                DirectoryCopy(subDir.FullName, newDestinationDir);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional invoke skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
