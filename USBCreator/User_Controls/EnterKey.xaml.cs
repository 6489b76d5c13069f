/*
 * Hosts the licence key step. An Error message shows a box and keeps the step open for another
 * attempt. Any other message unsubscribes and replaces the host container's content with the drive
 * selection step. The key text box takes focus once the control has loaded.
 */
using USBCreator.View_Models;
using MyToolkit.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for EnterKey.xaml
  /// </summary>
  public partial class EnterKey : System.Windows.Controls.UserControl
  {
    private System.Windows.Controls.UserControl mContent;

    public EnterKey(System.Windows.Controls.UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));
      InitializeComponent();

      mContent = content;

      this.Loaded += (o, e) => { txtLicenceKey.Focus(); };
    }

    private void MessageReceived(Message msg)
    {
      if (msg.messageType == MessageType.Error)
      {
        System.Windows.MessageBox.Show(msg.message, Application.Current.MainWindow.Title,
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }

      // This is reached for every non-error message type, not only SuccessProceed.
      Messenger.Default.Deregister<Message>(this);

      // Move onto drive detection form
      mContent.Content = new DriveSelect(mContent);
    }
  }
}
