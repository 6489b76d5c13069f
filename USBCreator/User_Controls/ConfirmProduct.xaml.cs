/*
 * Shows the product confirmation step. On any Message from the shared messenger it unsubscribes
 * and replaces the host container's content with the next wizard step, chosen from
 * App.InstallState. The host UserControl from the constructor is passed on to that step, so each
 * step swaps content in the same container.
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
  /// Interaction logic for ConfirmProduct.xaml
  /// </summary>
  public partial class ConfirmProduct : UserControl
  {
    private UserControl mContent;

    public ConfirmProduct(UserControl content)
    {
      Messenger.Default.Register<Message>(this, new Action<Message>(MessageReceived));

      InitializeComponent();

      mContent = content;
    }

    private void MessageReceived(Message msg)
    {
      // Deregistering first means any message type, including an error, advances exactly once.
      Messenger.Default.Deregister<Message>(this);

      switch (App.InstallState)
      {
        case InstallState.FullInstall:
          {
            // A full install on Windows starts with language selection, while other operating
            // systems go straight to voices.
            if (App.ProductOperatingSystem == Helpers.OperatingSystem.Windows)
            {
              mContent.Content = new SelectLanguage(mContent);
            }
            else
            {
              mContent.Content = new SelectVoices(mContent);
            }
            break;
          }
        case InstallState.ScreenRulerInstall:
          {
            mContent.Content = new SelectLanguage(mContent);
            break;
          }
        case InstallState.ScreenRulerReplace:
          {
            mContent.Content = new SelectLanguage(mContent);
            break;
          }
        case InstallState.ScreenRulerUpgrade:
          {
            mContent.Content = new Upgrade(mContent);
            break;
          }
        case InstallState.Upgrade:
          {
            mContent.Content = new SelectVoices(mContent);
            break;
          }
        case InstallState.Voices:
          {
            mContent.Content = new SelectVoices(mContent);
            break;
          }
      }
    }
  }
}
