using System;
using System.Windows;
using System.Windows.Threading;

using USBCreator.User_Controls;

namespace USBCreator
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();

      // Every page gets the host and swaps the next page into it.
      ucContent.Content = new Splash(ucContent);

      // The download pages set App.ProgressState and App.ProgressValue from background tasks. The
      // timer copies them to the taskbar on the UI thread.
      DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
      timer.Tick += (s, e) =>
      {
        tbiProgress.ProgressState = App.ProgressState;
        tbiProgress.ProgressValue = App.ProgressValue;
      };
      timer.Start();
    }
  }
}
