/*
 * Hosts the drive selection step and reacts to messages from its view model. Error and Info
 * messages show a message box and keep the step open. SuccessProceed unsubscribes and moves the
 * host container to product confirmation. The DrivesFocus action refocuses the drive list.
 */
using USBCreator.View_Models;
using MyToolkit.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for DriveSelect.xaml
  /// </summary>
  public partial class DriveSelect : System.Windows.Controls.UserControl
  {
    private System.Windows.Controls.UserControl mContent;

    public DriveSelect(System.Windows.Controls.UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));
      // Loaded fires only after the control joins the visual tree, so attaching the handler before
      // InitializeComponent still works.
      this.Loaded += (s, e) => { lstDrives.Focus(); };

      InitializeComponent();

      mContent = content;
    }    

    private void MessageReceived(Message msg)
    {
      if (msg.messageType == MessageType.Error)
      {
        System.Windows.MessageBox.Show(msg.message, Application.Current.MainWindow.Title, 
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }
      if (msg.messageType == MessageType.Info)
      {
        System.Windows.MessageBox.Show(msg.message);
        return;
      }
      if (msg.messageType == MessageType.SuccessProceed)
      {
        Messenger.Default.Deregister<Message>(this);

        mContent.Content = new ConfirmProduct(mContent);
        
      }
      if(msg.messageType == MessageType.Action)
      {
        if(msg.message == "DrivesFocus")
        {
          // BeginInvoke queues the focus on the UI thread, because DrivesFocus is sent from the
          // view model's drive-arrival watcher callback.
          Application.Current.Dispatcher.BeginInvoke(new Action(() => 
          {
            lstDrives.Focus();
          }), null);
        }
      }      
    }
  }
}
