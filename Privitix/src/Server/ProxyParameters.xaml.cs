/*
 * A WPF dialog that edits the proxy settings held by the shared SettingsManager instance. On load
 * it copies the stored values into the controls, decrypting the password. OK writes them all back
 * with the password encrypted by DataProtector, saves, and closes, while Cancel closes without
 * writing anything. SetTextBoxEnabled runs after loading and on every change of either check box,
 * so the user, password, host and port fields can be edited only when a proxy is used and the
 * default proxy is not.
 */
using Garsatra.AppSettings;
using System.Windows;

namespace Garsatra.Server
{
	/// <summary>
	/// Logique d'interaction pour ProxyParameters.xaml
	/// </summary>
	public partial class ProxyParameters : Window
	{
		#region ProxyParameters()
		public ProxyParameters()
		{
			InitializeComponent();
		}
		#endregion
		#region Button_OK_Click(object sender, RoutedEventArgs e)
		private void Button_OK_Click(object sender, RoutedEventArgs e)
		{
			// Comparing with true turns a null (indeterminate) IsChecked into false, so the stored
			// flag is always a plain yes or no.
			SettingsManager.Instance.UseProxy = chkUseProxy.IsChecked == true;
			SettingsManager.Instance.Proxy_UseDefault = chkDefaultProxy.IsChecked == true;
			SettingsManager.Instance.ProxyUsername = tbProxyUser.Text;
			// The password is stored only in encrypted form, and Window_Loaded_1 reverses this
			// with DataProtector.Decrypt.
			SettingsManager.Instance.ProxyPassword = DataProtector.Encrypt(tbProxyPassword.Password);
			SettingsManager.Instance.Proxy_Host = tbProxyHost.Text;
			// The port is saved exactly as typed, with no numeric check here.
			SettingsManager.Instance.Proxy_Port = tbProxyPort.Text;
			// Save runs only after all six values are assigned, so the settings are persisted
			// together.
			SettingsManager.Instance.Save();
			Close();
		}
		#endregion
		#region Button_Cancel_Click(object sender, RoutedEventArgs e)
		private void Button_Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		#endregion
		#region Window_Loaded_1
		private void Window_Loaded_1(object sender, RoutedEventArgs e)
		{
			chkUseProxy.IsChecked = SettingsManager.Instance.UseProxy;
			chkDefaultProxy.IsChecked = SettingsManager.Instance.Proxy_UseDefault;
			tbProxyUser.Text = SettingsManager.Instance.ProxyUsername;
			tbProxyPassword.Password = DataProtector.Decrypt(SettingsManager.Instance.ProxyPassword);
			tbProxyHost.Text = SettingsManager.Instance.Proxy_Host;
			tbProxyPort.Text = SettingsManager.Instance.Proxy_Port;
			// Setting IsChecked to the value it already holds raises no Checked or Unchecked
			// event, so the enabled state is applied here directly.
			SetTextBoxEnabled();
		}
		#endregion
		#region chkDefaultProxy_Checked
		private void chkDefaultProxy_Checked(object sender, RoutedEventArgs e)
		{
			SetTextBoxEnabled();
		}
		#endregion
		#region chkDefaultProxy_Unchecked
		private void chkDefaultProxy_Unchecked(object sender, RoutedEventArgs e)
		{
			SetTextBoxEnabled();
		}
		#endregion
		#region chkUseProxy_Checked
		private void chkUseProxy_Checked(object sender, RoutedEventArgs e)
		{
			SetTextBoxEnabled();
		}
		#endregion
		#region chkUseProxy_Unchecked
		private void chkUseProxy_Unchecked(object sender, RoutedEventArgs e)
		{
			SetTextBoxEnabled();
		}
		#endregion
		#region SetTextBoxEnabled
		private void SetTextBoxEnabled()
		{
			// For example, Use proxy checked and Default unchecked enables the fields. An
			// indeterminate Default box makes IsChecked == false evaluate to false, which keeps
			// them disabled.
			var b = chkUseProxy.IsChecked == true && chkDefaultProxy.IsChecked == false;
			tbProxyPassword.IsEnabled = b;
			tbProxyUser.IsEnabled = b;
			tbProxyHost.IsEnabled = b;
			tbProxyPort.IsEnabled = b;
		}
		#endregion
	}
}
