/*
 * Builds the remote installation window by creating its view model, handing it to the bottom line
 * control as content, and sizing the tab control to its largest tab once that control has loaded.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.FormsAndControls.CommonWpfControls;
using System.Windows;


namespace Lornevia.RemotingServices.RemoteClientMMI
{
  /// <summary>
  /// Interaction logic for RemoteInstallationForm.xaml
  /// </summary>
  public partial class RemoteInstallationForm 
  {
    public RemoteInstallationForm()
    {
      InitializeComponent();
      ViewModel = new RemoteInstallationViewModel();
      formBottomLine.Content = ViewModel;
    }

    private void tabControl1_Loaded(object sender, RoutedEventArgs e)
    {
      TabControlHelper.AdjustToLargestTab(tabControl1);
    }
  }
}
