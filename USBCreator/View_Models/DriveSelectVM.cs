/*
 * Lists removable USB volumes for the drive selection view and keeps that list current as volumes
 * arrive and leave. Drives are found through WMI at construction, then tracked by two WMI event
 * watchers whose list changes run on the UI dispatcher. On Proceed, SelectDrive loads the
 * installed-products record, checks any stored licence key, and sets App.LicenceKeyState and
 * App.InstallState. It reports the outcome as a Message on the shared messenger, which the drive
 * selection control turns into a message box or the next step.
 */
using MyToolkit.Command;
using MyToolkit.Messaging;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Input;

using USBCreator.Helpers;
using USBCreator.Models;
using USBCreator.User_Controls;

using Protection.Net;

namespace USBCreator.View_Models
{
  public class DriveSelectVM : INotifyPropertyChanged
  {
    private ICommand _ProceedCommand;
    private ObservableCollection<Drive> _Drives;
    private Drive _SelectedDrive;

    private static bool mUpdateList;

    public DriveSelectVM()
    {
      // Order matters here: Drives must exist before GetUSBDrives fills it, and the watchers start
      // only after the initial list is built.
      ProceedCommand = new RelayCommand(SelectDrive);
      Drives = new ObservableCollection<Drive>();
      GetUSBDrives();
      MonitorUSBDrives();
    }

    #region Public Properties ...
    public event PropertyChangedEventHandler PropertyChanged;

    public ICommand ProceedCommand
    {
      get { return _ProceedCommand; }
      private set
      {
        if (Equals(_ProceedCommand, value))
          return;

        _ProceedCommand = value;
        OnPropertyChanged(new PropertyChangedEventArgs("ProceedCommand"));
      }
    }

    public ObservableCollection<Drive> Drives
    {
      get
      {
        return _Drives;
      }
      set
      {
        if (Equals(_Drives, value))
          return;

        _Drives = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Drives"));
      }
    }

    public Drive SelectedDrive
    {
      get { return _SelectedDrive; }
      set
      {
        if (Equals(_SelectedDrive, value))
          return;

        _SelectedDrive = value;
        // DriveSelected is computed from SelectedDrive, so its change is raised here as well.
        OnPropertyChanged(new PropertyChangedEventArgs("DriveSelected"));
        OnPropertyChanged(new PropertyChangedEventArgs("SelectedDrive"));
      }
    }

    public bool DriveSelected
    {
      // Returns false when nothing is chosen and for the placeholder entry added when no drive is
      // found, which is recognised only by its display name.
      get { return SelectedDrive != null && SelectedDrive.Name != "No removable drives detected - plug in a USB stick."; }
    }
    #endregion

    #region Private Methods ...
    public void SelectDrive()
    { 
      // The root path is recorded app-wide before any check, so it stays set even when the
      // selection is later rejected.
      App.USBDriveRootPath = SelectedDrive.Path;
      DriveInfo drive = new DriveInfo(SelectedDrive.Path);

      // The installed-products record is reloaded on every Proceed, so each attempt sees its
      // current content.
      App.InstalledProducts = InstalledProducts.Load(App.InstalledXMLPath);

      // This is a lazy query, enumerated again by Count and FirstOrDefault below.
      var installedProducts = App.InstalledProducts
        .Products
        .Where(product => product.OperatingSystem == App.ProductOperatingSystem);

      //Only if exists
      if (App.InstalledProducts.Products.Count > 0)
      {
        // LicenceKeyState becomes NA when no product, or none for this operating system, is
        // recorded. It becomes NotValid when a matching product exists but key.ini is absent or
        // its RegKey fails validation. Otherwise it becomes Valid.
        if (installedProducts.Count() > 0)
        {
          if (File.Exists(Path.Combine(App.InstallPath, "key.ini")))
          {
            Protector prot = new Protector("PROTECTOR_PRODUCT_ID");
            bool isValid = false;

            string encryptedKey = IniHelper.GetIniValue("Licence", "RegKey", Path.Combine(App.InstallPath, "key.ini"), "");
            if (encryptedKey != null || encryptedKey.Length > 0)
            {
              isValid = prot.ValidateKey(encryptedKey, Path.Combine(App.ProductInstallLocation, "key.ini"), true);
            }

            if (isValid)
            {
              App.LicenceKeyState = LicenceKeyState.Valid;
            }
            else
            {
              App.LicenceKeyState = LicenceKeyState.NotValid;
            }
          }
          else
          {
            App.LicenceKeyState = LicenceKeyState.NotValid;
          }
        }
        else
        {
          App.LicenceKeyState = LicenceKeyState.NA;
        }
      }
      else
      {
        App.LicenceKeyState = LicenceKeyState.NA;
      }
      // An invalid licence stops here, before any install state is assigned, so App.InstallState
      // keeps whatever value it had before.
      if (App.LicenceKeyState == LicenceKeyState.NotValid)
      {
        NotifyView(MessageType.Error, "Invalid installation for " + App.ProductDisplayName + ". Please contact support.");
        return;
      }

      Product product = null;
      if (installedProducts != null)
      {
        product = installedProducts.FirstOrDefault();
      }

      // Valid is only set when at least one product matched this operating system, so product is
      // non-null in this branch.
      if (App.LicenceKeyState == LicenceKeyState.Valid)
      {
        if ((product.Name == App.ProductDisplayName) ||
            (product.Name == "ScreenRuler" && App.ProductDisplayName == "TalsatecView"))
        {
          // The two ScreenRulers are alike.If the installed one is newer than this one then we cannot proceed
          if (product.Version < App.ProductVersion)
          {
            // For example, an installed version lower than this package's gives Upgrade, or
            // ScreenRulerUpgrade for the two screen-ruler codenames. An equal or higher installed
            // version gives Voices, or NotValid for those codenames.
            if (App.ProductCodename == App.SCREENRULER_USB || App.ProductCodename == App.CLAROVIEW_USB)
            {
              App.InstallState = InstallState.ScreenRulerUpgrade;
            }
            else
            {
              App.InstallState = InstallState.Upgrade;
            }
          }
          else
          {
            if (App.ProductCodename == App.SCREENRULER_USB || App.ProductCodename == App.CLAROVIEW_USB)
            {
              App.InstallState = InstallState.NotValid;
            }
            else
            {
              App.InstallState = InstallState.Voices;
            }
            
          }
        }
        else
        {
          bool isTalsatecRead = new[] { App.CLAROREAD_PLUS_USB, App.CLAROREAD_PRO_USB, App.CLAROREAD_STANDARD_USB }
                             .Where(talsatecRead => App.ProductCodename == talsatecRead)
                             .Count() > 0;

          // An installed ScreenRuler or TalsatecView can only be replaced by the three editions
          // above.
          if (product.Name.Contains("ScreenRuler") || product.Name.Contains("TalsatecView"))
          {
            if (App.ProductCodename == App.CLAROREAD_SE_USB)
            {
              App.InstallState = InstallState.NotValid;
            }
            else if (isTalsatecRead)
            {
              App.InstallState = InstallState.ScreenRulerReplace;
            }
            else
            {
              App.InstallState = InstallState.NotValid;
            }
          }
          // Any other installed product cannot be replaced
          else
          {
            App.InstallState = InstallState.NotValid;
          }
        }
      }
      else
      {
        // With no licence to check (NA), a codename containing CLAROREAD or WORDREAD gets a full
        // install, and every other codename gets the screen-ruler install.
        if (App.ProductCodename.Contains("CLAROREAD") || App.ProductCodename.Contains("WORDREAD"))
        {
          App.InstallState = InstallState.FullInstall;
        }
        else 
        { 
          App.InstallState = InstallState.ScreenRulerInstall;
        }
      }

      // NotValid can only come from the product comparison above, so product is set and its name
      // can be shown.
      if (App.InstallState == InstallState.NotValid)
      {
        NotifyView(MessageType.Error, String.Format("Cannot install {0}, {1} is already installed for {2}.",
                                                    App.ProductDisplayName,
                                                    product.Name,
                                                    App.ProductOperatingSystem));
        return;
      }

      // Decimal gigabytes: 2,000,000,000 bytes, about 1.86 GiB. This check comes last, so licence
      // and product errors are reported first.
      if (drive.TotalFreeSpace < App.MINIMUM_USB_FREE_SPACE)
      {
        NotifyView(MessageType.Error, "You need to have 2 GB of free space on your drive.");
        return;
      }

      // Only this path lets the drive selection control unsubscribe and move on to product
      // confirmation.
      NotifyView(MessageType.SuccessProceed, "OK");
    }

    private void MonitorUSBDrives()
    {
      // Win32_VolumeChangeEvent EventType 2 is a volume arrival and 3 a removal. WMI raises these
      // events on background threads, so list changes go through the dispatcher.
      ManagementEventWatcher arrivalWatcher = new ManagementEventWatcher();
      WqlEventQuery arrivalQuery = new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2");

      arrivalWatcher.EventArrived += new EventArrivedEventHandler(async (o, e) =>
      {
        // DriveName is the volume's letter and colon, which DriveInfo accepts and which the
        // removal handler compares against.
        string driveName = (string)e.NewEvent.Properties["DriveName"].Value;

        Drive newDrive = new Drive(new DriveInfo(driveName));

        if (newDrive.Valid)
        {
          // Awaiting the dispatcher operation waits until the add has run on the UI thread, so
          // Drives.Last() below sees the new drive.
          await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
          {
            // Remove 'no drives' message if it's there
            if(Drives[0].Name == "No removable drives detected - plug in a USB stick.")
            {
              // The placeholder is only added to an empty list, so when present it is the sole
              // entry at index 0.
              Drives.RemoveAt(0);
            }

            Drives.Add(newDrive);
          }), new object[0]);

          // Select newest added drive
          SelectedDrive = Drives.Last();

          // Focus drive select listbox
          NotifyView(MessageType.Action, "DrivesFocus");
        }
      });

      arrivalWatcher.Query = arrivalQuery;
      arrivalWatcher.Start();

      var removalWatcher = new ManagementEventWatcher();
      var removalQuery = new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 3");

      removalWatcher.EventArrived += new EventArrivedEventHandler((o, e) =>
      {
        // Removes listed drives whose first two path characters match the removed volume's name.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
          for (int i = 0; i < Drives.Count; i++)
          {
            if (Drives[i].Path.Substring(0, 2) == (string)e.NewEvent.Properties["DriveName"].Value)
            {
              Drives.RemoveAt(i);
            }
          }

          // Restoring the placeholder keeps Drives[0] valid for the arrival handler.
          if(Drives.Count == 0)
          {
            // Add 'no drives' message so user knows they have removed the key
            Drives.Add(new Drive(null));
          }
        }), new object[0]);
      });

      removalWatcher.Query = removalQuery;
      removalWatcher.Start();
    }

    private void GetUSBDrives()
    {
      // Walks WMI from USB disk drives to their partitions, then to logical disks, keeping only
      // disks whose media type mentions external or removable. Each drive letter found becomes a
      // Drive if it passes Valid.
      Drives.Clear();

      // Uses Management to detect USB drives
      string deviceId = "";
      string deviceTag = "";
      string deviceDriveLetter = "";

      using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
              "SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'"))
      {
        ManagementObjectCollection disks = searcher.Get();
        foreach (ManagementObject disk in disks)
        {
          try
          {
            // A missing DeviceID or MediaType throws here, and the catch below skips that disk and
            // keeps scanning the rest.
            deviceId = disk["DeviceID"].ToString();
            string mediaType = disk["MediaType"].ToString().ToLower();

            //use only for removable disks.
            if (mediaType.Contains("external") || mediaType.Contains("removable"))
            {
              using (ManagementObjectSearcher partitions = new ManagementObjectSearcher(
                  "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceId + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition"))
              {
                ManagementObjectCollection partitionCollection = partitions.Get();
                foreach (ManagementObject partitionObject in partitionCollection)
                {
                  deviceTag = partitionObject["DeviceID"].ToString();

                  using (ManagementObjectSearcher logicalUnits = new ManagementObjectSearcher(
                      "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + deviceTag + "'} WHERE AssocClass = Win32_LogicalDiskToPartition"))
                  {
                    ManagementObjectCollection logicalUnitCollection = logicalUnits.Get();
                    foreach (ManagementObject logicalUnitObject in logicalUnitCollection)
                    {
                      deviceDriveLetter = logicalUnitObject["DeviceID"].ToString();

                      Drive usbDrive = new Drive(new DriveInfo(deviceDriveLetter));

                      // Ignore any drives which do not meet the criteria
                      if (usbDrive.Valid)
                      {
                        Drives.Add(usbDrive);
                      }
                    }
                  }
                }
              }
            }
          }
          catch (NullReferenceException)
          { }
        }
      }

      if(Drives.Count == 0)
      {
        // Add 'no drives' message so user knows they have removed the key
        Drives.Add(new Drive(null));
      }

      // Select automatically if just one drive detected
      if (Drives.Count == 1 && Drives[0].Name != "No removable drives detected - plug in a USB stick.")
      {
        // Setting SelectedDrive raises change notifications for both SelectedDrive and
        // DriveSelected, so bound views see the selection immediately.
        SelectedDrive = Drives[0];
      }
    }

    /// <summary>
    /// Every outcome reaches the view only through Messenger.Default, and the view model holds no
    /// reference to its control.
    /// </summary>
    private void NotifyView(MessageType messageType, string message)
    {
      Messenger.Default.Send(new Message(messageType, message));
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      // Copying the handler to a local prevents a race if the last subscriber detaches between the
      // null check and the call.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, eventArgs);
      }
    }
    #endregion
  }
}
