using System;
using System.Windows.Controls;

using MyToolkit.Messaging;
using USBCreator.Helpers;
using USBCreator.View_Models;

namespace USBCreator.User_Controls
{
  /// <summary>
  /// Interaction logic for SelectLanguage.xaml
  /// </summary>
  public partial class SelectLanguage : UserControl
  {
    private UserControl mContent;

    /// <summary>
    /// A ScreenRuler install has no voices, so it goes straight to the download.
    /// </summary>
    public SelectLanguage(UserControl content)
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

        if (App.InstallState == InstallState.ScreenRulerInstall)
        {
          mContent.Content = new DownloadZips(mContent);
        }
        else
        {
          mContent.Content = new SelectVoices(mContent);
        }
      }
    }
  }
}
