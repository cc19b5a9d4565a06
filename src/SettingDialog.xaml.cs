/*
 * Saves the URL and the cloud-or-server choice from the dialog to user settings when OK is
 * pressed.
 */
using System.Windows;

namespace ConferenceER_Reception
{
	/// <summary>
	/// SettingDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingDialog : Window
	{
		public SettingDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 接続設定を保存して閉じる
		/// </summary>
		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			Properties.Settings.Default.Url = textBoxUrl.Text;
			// IsChecked is a nullable bool, so an unset state counts as server.
			Properties.Settings.Default.isCloud = radioButtonCloud.IsChecked == true;
			Properties.Settings.Default.Save();
			this.DialogResult = true;
		}
	}
}
