/*
 * Shows the last wizard step. The first Message of any type it receives afterward unsubscribes it
 * and ends the application through Application.Current.Shutdown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Resources;

using USBCreator.Helpers;
using USBCreator.View_Models;
using MyToolkit.Messaging;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for Finished.xaml
  /// </summary>
  public partial class Finished : UserControl
  {
    private UserControl mContent;

    public Finished(UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));
      InitializeComponent();

      mContent = content;
    }

    private void MessageReceived(Message msg)
    {
      // Deregistering before shutdown keeps a second message from reaching this handler while the
      // application closes.
      Messenger.Default.Deregister<Message>(this);

      // End the application
      Application.Current.Shutdown();
    }
  }
}
