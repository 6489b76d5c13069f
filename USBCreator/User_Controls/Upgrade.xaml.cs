/*
 * Waits on the messenger during the upgrade step. An Error message shows a download failure box
 * and shuts the application down. SuccessProceed unsubscribes and, through the UI dispatcher,
 * moves the host container on to drive protection, following the same flow as the zip download
 * step.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using MyToolkit.Messaging;
using USBCreator.Helpers;
using USBCreator.View_Models;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for Upgrade.xaml
  /// </summary>
  public partial class Upgrade : UserControl
  {
    private UserControl mContent;

    public Upgrade(UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));

      InitializeComponent();

      mContent = content;
    }

    private void MessageReceived(Message msg)
    {
      if (msg.messageType == MessageType.Error)
      {
        System.Windows.MessageBox.Show("Failed download! Please check you are online and try again.", Application.Current.MainWindow.Title,
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
        Application.Current.Shutdown();
        return;
      }

      if (msg.messageType == MessageType.SuccessProceed)
      {
        // Only success unsubscribes, so other message types leave the handler registered.
        Messenger.Default.Deregister<Message>(this);

        Application.Current.Dispatcher.Invoke(delegate
        {
          mContent.Content = new ProtectDrive(mContent);
        });
      }
    }
  }
}
