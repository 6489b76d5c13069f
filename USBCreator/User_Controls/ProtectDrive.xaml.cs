/*
 * Runs the drive protection step: once loaded, it asks its resource-held view model to protect the
 * drive, then waits on the messenger. An Error message shows a box and shuts down. SuccessProceed
 * unsubscribes and moves the host container to the finished step.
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
  /// Interaction logic for ProtectDrive.xaml
  /// </summary>
  public partial class ProtectDrive : UserControl
  {
    private UserControl mContent;

    protected ProtectDriveVM ViewModel
    {
      get
      {
        // The instance declared under the ViewModel key in the XAML resources is returned, so it
        // is available only after InitializeComponent has run.
        return (ProtectDriveVM)Resources["ViewModel"];
      }
    }

    public ProtectDrive(UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));

      InitializeComponent();

      mContent = content;

      this.Loaded += (o, e) => 
      {
        ViewModel.Protect();
      };
    }

    private void MessageReceived(Message msg)
    {
      if (msg.messageType == MessageType.Error)
      {
        System.Windows.MessageBox.Show(msg.message, Application.Current.MainWindow.Title,
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
        Application.Current.Shutdown();

        return;
      }

      if (msg.messageType == MessageType.SuccessProceed)
      {
        Messenger.Default.Deregister<Message>(this);

        mContent.Content = new Finished(mContent);
      }
    }
  }
}
