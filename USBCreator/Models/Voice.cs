using System.Collections.Generic;
using System.ComponentModel;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;

namespace USBCreator.Models
{
    /// <summary>
    /// A voice that can be installed with the product. Size is in MB.
    /// </summary>
    public class Voice : INotifyPropertyChanged
    {
        private bool mIsChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public string FileName { get; set; }

        public string DownloadLink { get; set; }

        public double Size { get; set; }

        public OperatingSystem OperatingSystem { get; set; }

        public List<string> Languages { get; set; }

        public bool IsChecked
        {
            get => mIsChecked;
            set
            {
                if (mIsChecked == value)
                    return;

                mIsChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
    }
}
