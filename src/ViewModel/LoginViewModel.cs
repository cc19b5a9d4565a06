/*
 * Backs the offline buttons of the login window. Offline reads the stored event information,
 * closes the login window and opens a new MainWindow, passing true, and it is enabled only while
 * offline data exists. DeleteOffline asks for confirmation in a Metro dialog shown through
 * DialogCoordinator, then deletes the database files and resets the OfflineManager singleton.
 * IsOfflineEnabled exposes the same existence check as a plain property. DialogCoordinator has to
 * be set before DeleteOffline runs, because the dialog is shown through it.
 */
using ConferenceER_Reception.Offline;
using ConferenceER_Reception.Offline.Db;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// ログイン 画面用 ViewModel
    /// </summary>
    class LoginViewModel : ApplicationViewModel
    {
        // オフライン起動ボタン (クリック時処理)
        private ICommand _offlineCommand;
        /// <summary>
        /// オフライン起動ボタン (クリック時処理)
        /// </summary>
        public ICommand Offline
        {
            get
            {
                // The singleton is fetched on each read of the property, but the handlers capture
                // the instance from the read that first built the command.
                OfflineManager offline = OfflineManager.GetInstance();
                // The command is created lazily once, so every binding receives the same instance.
                if (_offlineCommand == null)
                {
                    _offlineCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // This call runs before any window is touched, so an exception from it
                            // leaves the login window open.
                            offline.getEventInfo(true);

                            // メインウィンドウの切り替え
                            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                            (Application.Current.MainWindow as LoginWindow).Close();

                            // Switching to OnExplicitShutdown before closing the login window
                            // stops WPF from ending the application when its current main window
                            // closes.
                            MainWindow main = new MainWindow(true);
                            Application.Current.MainWindow = main;
                            // The mode is restored only after the new window has become
                            // MainWindow, so closing the main window later ends the application
                            // again.
                            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                            main.Show();
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // WPF re-queries this, and the button stays disabled while no offline
                            // data exists.
                            return offline.existOfflineData(true);
                        }
                    };
                }
                return _offlineCommand;
            }
        }

        // オフラインファイル破棄ボタン (クリック時処理)
        private ICommand _deleteOfflineCommand;
        /// <summary>
        /// The dialog settings are shared by all instances and give the dialog Japanese yes and no
        /// button labels.
        /// </summary>
        private static MetroDialogSettings _dialogSettings = new MetroDialogSettings()
        {
            AffirmativeButtonText = "はい",
            NegativeButtonText = "いいえ",
            AnimateHide = true,
            AnimateShow = true,
            ColorScheme = MetroDialogColorScheme.Theme,
        };
        private static string title = "オフラインデータファイルの削除";
        private static string message_delete = "オフラインデータファイルと過去のバックアップファイルを全て削除してよろしいですか?";
        /// <summary>
        /// オフラインファイル破棄ボタン (クリック時処理)
        /// </summary>
        public ICommand DeleteOffline
        {
            get
            {
                OfflineManager offline = OfflineManager.GetInstance();
                if (_deleteOfflineCommand == null)
                {
                    _deleteOfflineCommand = new DelegateCommand()
                    {
                        ExecuteHandler = async parameter =>
                        {
                            try
                            {
                                // With no database files present, the user is told so in a message
                                // box and no dialog is shown.
                                if (DatabaseManager.existDatabaseFiles())
                                {
                                    string dir = DatabaseManager.getDirectory();

                                    // Dialog
                                    string message = message_delete + Environment.NewLine + dir + Environment.NewLine + "にある全てのファイルが削除されます。";
                                    // Only a Negative result cancels; any other result goes on to
                                    // delete.
                                    var res = await DialogCoordinator.ShowMessageAsync(this, title, message, MessageDialogStyle.AffirmativeAndNegative, _dialogSettings);
                                    if (res == MessageDialogResult.Negative)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        // The files are deleted first, and the manager's state is
                                        // reset afterwards.
                                        DatabaseManager.deleteDatabaseFiles();
                                        offline.reset();
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("オフラインデータはファイルは存在しません。", title);
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception from the dialog, the deletion or the reset is shown
                                // in a message box with its message.
                                MessageBox.Show(ex.Message, "エラー");
                            }
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // Always executable, because whether files exist is checked inside the
                            // handler.
                            return true;
                        }
                    };
                }
                return _deleteOfflineCommand;
            }
        }

        /// <summary>
        /// オフライン起動ボタン 有効性フラグ
        /// </summary>
        public bool IsOfflineEnabled
        {
            get
            {
                // Evaluated again on each read; no value is cached.
                return OfflineManager.GetInstance().existOfflineData(true);
            }
        }

        /// <summary>
        /// Has to be assigned from outside before DeleteOffline can show its dialog.
        /// </summary>
        public IDialogCoordinator DialogCoordinator { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isLogin">ログインフラグ</param>
        public LoginViewModel(bool isLogin = false) : base(isLogin, false)
        { }
    }
}
