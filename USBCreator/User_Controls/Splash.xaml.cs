using System;
using System.Windows.Controls;

using MyToolkit.Messaging;
using USBCreator.View_Models;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for Splash.xaml
  /// </summary>
  public partial class Splash : UserControl
  {
    private UserControl mContent;

    public Splash(UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));

      InitializeComponent();

      mContent = content;
    }

    private void MessageReceived(Message msg)
    {
      if (msg.messageType == MessageType.SuccessProceed)
      {
        Messenger.Default.Deregister<Message>(this);

        mContent.Content = new EnterKey(mContent);
      }
    }
  }
}
