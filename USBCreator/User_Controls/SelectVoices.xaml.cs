using System;
using System.Windows;
using System.Windows.Controls;

using MyToolkit.Messaging;
using USBCreator.Helpers;
using USBCreator.View_Models;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for SelectVoices.xaml
  /// </summary>
  public partial class SelectVoices : UserControl
  {
    private UserControl mContent;

    /// <summary>
    /// New installs download the product with the voices. An upgrade or a change of voices goes
    /// through the upgrade page.
    /// </summary>
    public SelectVoices(UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));

      InitializeComponent();

      mContent = content;
    }

    private void MessageReceived(Message msg)
    {
      // On error the page keeps listening, so the selection can be changed and tried again.
      if (msg.messageType == MessageType.Error)
      {
        System.Windows.MessageBox.Show(msg.message, Application.Current.MainWindow.Title,
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }

      if (msg.messageType == MessageType.SuccessProceed)
      {
        Messenger.Default.Deregister<Message>(this);

        switch (App.InstallState)
        {
          case InstallState.FullInstall:
          case InstallState.ScreenRulerReplace:
            mContent.Content = new DownloadZips(mContent);
            break;
          case InstallState.Upgrade:
          case InstallState.Voices:
            mContent.Content = new Upgrade(mContent);
            break;
        }
      }
    }
  }
}
