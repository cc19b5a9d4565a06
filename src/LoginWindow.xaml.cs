/*
 * Login screen that binds a LoginViewModel, registered for MahApps dialogs, and checks that both
 * ID and password were typed. It then calls the Login API and, on success, makes MainWindow the
 * application's main window before closing itself. A menu handler opens the connection-settings
 * dialog, filled from the saved settings.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.ViewModel;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows;

namespace ConferenceER_Reception
{
    public partial class LoginWindow : MetroWindow
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
            LoginViewModel vm = new LoginViewModel(false);
            this.DataContext = vm;
            vm.DialogCoordinator = MahApps.Metro.Controls.Dialogs.DialogCoordinator.Instance;
            // Registering the view model lets DialogCoordinator find this window when the view
            // model shows dialogs.
            MahApps.Metro.Controls.Dialogs.DialogParticipation.SetRegister(this, vm);
        }

        /// <summary>
        /// ログイン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void doLogin(object sender, RoutedEventArgs e)
		{
            // 初期化
            textErrorMessage.Text = string.Empty;
            // Both error fields are cleared first so that an earlier failure is not shown next to
            // a new result.
            textErrorCode.Text = string.Empty;

			string id = loginIdBox.Text;
			string pass = passwordBox.Password;

			if (id == null || id == string.Empty || pass == null || pass == string.Empty)
			{
				textErrorMessage.Text = "ログインIDまたはパスワードが入力されていません";
			}
			else
			{
				Login api = new Login();
				// This is called directly from the click handler, so the UI thread waits until
				// processApi returns.
				ApiStatus status = api.processApi(id, pass);
				if (status.Status)
				{
					// The new window becomes App.MainWindow before this window closes, so closing
					// the login window does not end the application.
					App.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
					MainWindow win = new MainWindow();
					App.Current.MainWindow = win;
					App.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
					this.Close();
					win.Show();
				}
				else
				{
					// The error code line appears only for a non-empty code, but the message is
					// shown either way.
					if(status.ErrorCode != null && status.ErrorCode != string.Empty)
                    {
						textErrorCode.Text = "エラーコード: " + status.ErrorCode;
					}
					textErrorMessage.Text = status.ErrorMessage;
				}
			}
		}

		/// <summary>
		/// 接続設定ダイアログ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_Setting_Click(object sender, RoutedEventArgs e)
		{
			SettingDialog dialog = new SettingDialog();
			dialog.Owner = this;

			bool cloud = Properties.Settings.Default.isCloud;
			string url = Properties.Settings.Default.Url;

			// A null Url leaves the text box at its default text.
			if (url != null)
			{
				dialog.textBoxUrl.Text = url;
			}
			
			if(cloud == true)
            {
				dialog.radioButtonCloud.IsChecked = true;
            }
            else
            {
				dialog.radioButtonServer.IsChecked = true;
			}

			// Opens modally and ignores the return value.
			dialog.ShowDialog();
		}
	}
}
