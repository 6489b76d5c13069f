/*
 * Writes licence key files onto the prepared drive, after first activating the entered key online
 * for some install states. Protect uses App.InstallState to decide whether to activate and whether
 * to write keys at all. It then walks the install folder to pick target files and hands each one
 * to CreateKeyFile. CreateKeyFile chooses between the two protector objects and either stores the
 * key as an ini entry or writes it raw. Outcomes are reported as messenger messages: Error for
 * failures and SuccessProceed at the end of Protect.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using USBCreator.Helpers;
using Protection.Net;
using USBProtectorVB6;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;
using System.Collections.Generic;
using MyToolkit.Messaging;

namespace USBCreator.View_Models
{
    public class ProtectDriveVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ini section and entry names under which the generated key is stored in Windows files and
        /// in the root key file.
        /// </summary>
        private const string PROTECTION_SECTION = "Licence";
        private const string PROTECTION_KEY = "RegKey";
        /// <summary>
        /// Created in Protect before any CreateKeyFile call; CreateKeyFile depends on both being
        /// set.
        /// </summary>
        Protector mProtector;
        ProtectorVB6 mProtectorVB6;

        public void Protect()
        {
            // Only these three install states activate the key. The three failure results return
            // before any key file is written, while any other result falls through to key
            // creation.
            if (App.InstallState == InstallState.FullInstall ||
                App.InstallState == InstallState.ScreenRulerInstall ||
                App.InstallState == InstallState.ScreenRulerReplace)
            {
                var result = App.ActivateWithThisKey(App.LicenceKey);
                switch (result)
                {
                    case ActivationResult.NetworkError:
                        Messenger.Default.Send(new Message(MessageType.Error, "Failed to connect to activation server. Please check your connection and try again."));
                        return;
                    case ActivationResult.TooManyUses:
                        Messenger.Default.Send(new Message(MessageType.Error, "This key has been used too many times. Please contact Support"));
                        return;
                    case ActivationResult.FailedToActivate:
                        Messenger.Default.Send(new Message(MessageType.Error, "Failed to authenticate the key. Please contact Support"));
                        return;
                }
            }

            // A voices-only install writes no key files and goes straight to the success message.
            if (App.InstallState != InstallState.Voices)
            {
                mProtector = new Protector("PROTECTOR_UNLOCK_CODE");
                mProtectorVB6 = new ProtectorVB6Class();
                mProtectorVB6.UnlockProtection("PROTECTOR_UNLOCK_CODE");

                List<DirectoryInfo> directories = null;
                if (App.ProductOperatingSystem == OperatingSystem.Windows)
                {
                    string[] allowedDirectories =
                    {
                        "Talsatec AudioNote", "TalsatecCapture", "TalsatecIdeas", "TalsatecRead", "TalsatecRead SE", "TalsatecRead Pro", "TalsatecRead Plus", "TalsatecView", "Scan Screen Plus", "ScreenRuler", "Batch Audio Converter", "Save to Video"
                    };
                    // Array Contains is an exact, case-sensitive comparison, so only
                    // subdirectories whose names equal a listed entry receive a key.ini.
                    directories = new DirectoryInfo(App.InstallPath).GetDirectories().Where(directory => allowedDirectories.Contains(directory.Name)).ToList();

                    foreach (DirectoryInfo directory in directories)
                    {
                        string path = Path.Combine(directory.FullName, "key.ini");
                        CreateKeyFile(path);
                    }
                }
                else // macOS
                {
                    // On macOS every subdirectory whose name contains .app gets its licence file
                    // inside its Contents folder.
                    directories = new DirectoryInfo(App.InstallPath).GetDirectories().Where(directory => directory.Name.Contains(".app")).ToList();

                    foreach (DirectoryInfo directory in directories)
                    {
                        CreateKeyFile(Path.Combine(directory.FullName, "Contents", "license.ini"));

                    }
                }

                // After the per-directory files, the install root also receives a key.ini.
                // CreateKeyFile recognises this exact path and applies the root-file rules to it.
                directories.Clear();
                directories.Add(new DirectoryInfo(App.InstallPath));
                CreateKeyFile(Path.Combine(directories.First().FullName, "key.ini"));
            }

            Messenger.Default.Send(new Message(MessageType.SuccessProceed, "OK"));
        }

        /// <summary>
        /// Writes one key file at path, using one of three cases. The first covers Windows
        /// directories whose uppercase name contains the checked marker but not its FILES variant.
        /// The second covers the install-root file and every other Windows target. The third covers
        /// macOS app licences, which get the key written as raw ASCII.
        /// </summary>
        private void CreateKeyFile(string path)
        {
            // If path does not exist it means a disk has been removed in the process
            if (!Directory.Exists(Path.GetPathRoot(path)))
            {
                Messenger.Default.Send(new Message(MessageType.Error, "Could not access the USB drive. Did you remove it? If not, try a different USB stick."));
                return;
            }

            // Deleting first means each run starts without the previous file's contents.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            string key = "";

            // Talsatec read is the only one without the driver on Windows
            string directoryName = new DirectoryInfo(path).Parent.Name; // Without parent name it generates key.ini which forces TalsatecRead to magnify even if within the rest of the configuration it says Voice
            if (directoryName.ToUpper().Contains("TALSATECREAD") && App.ProductOperatingSystem == OperatingSystem.Windows && !directoryName.ToUpper().Contains("TALSATECREAD FILES"))
            {
                // The placeholder X is written before GenerateKey runs; the Windows branch further
                // down then overwrites the same entry with the generated key.
                IniHelper.SetIniValue(PROTECTION_SECTION, PROTECTION_KEY, path, "X"); // create the Constrol Panel Location thing that tells magnifier not to start up first time
                string keyFilePath = path;
                key = mProtectorVB6.GenerateKey(ref keyFilePath); // create the .ini protect file (key.ini) using vb6-protectore DLL
            }
            else if (path == Path.Combine(App.InstallPath, "key.ini") || App.ProductOperatingSystem == OperatingSystem.Windows)
            {
                // The flag passed to Protector.GenerateKey is true for the root key.ini and every
                // Windows target, and false only for macOS app licence files.
                key = mProtector.GenerateKey(path, true);
            }
            else
            {
                key = mProtector.GenerateKey(path, false);
            }

            // Same condition as the second branch above, so macOS app licence files are the only
            // ones that reach the raw write below.
            if (path == Path.Combine(App.InstallPath, "key.ini") || App.ProductOperatingSystem == OperatingSystem.Windows)
            {
                IniHelper.SetIniValue(PROTECTION_SECTION, PROTECTION_KEY, path, key);
                return;
            }

            // Mac only
            using (FileStream keyFile = File.OpenWrite(path))
            {
                // OpenWrite writes from the start of the file without truncating it; a key ABC,
                // for example, is written as the four bytes of " ABC".
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(" " + key); // Mac requires space in the beggining of the file
                keyFile.Write(bytes, 0, bytes.Length);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, eventArgs);
        }
    }
}
