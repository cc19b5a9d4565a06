/*
 * Backs the main window. It holds the selected event, the page view model shown in the content
 * area, and the visibility and enabled flags of the toolbar buttons, raising PropertyChanged on
 * each set of these bound properties except Content. Page view models receive this instance as
 * their parent; they switch pages by assigning CurrentPageViewModel and change the button flags
 * too. Commands are built on first read and cached, each wrapping a DelegateCommand handler. The
 * login and offline flags are fixed at construction and decide whether logout calls the API and
 * whether the event list can be opened.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// メイン画面 用 ViewModel (ログイン画面 ViewModel の基底)
    /// </summary>
    class ApplicationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the constructor. Together with OfflineMode, it decides whether logoutApi
        /// contacts the server.
        /// </summary>
        private bool _isLogin;
        private EventInfo _eventInfo;
        private object _currentPageViewModel;
        /// <summary>
        /// The three Visibility fields start as Visible, the enum's default value, until a page
        /// sets them.
        /// </summary>
        private Visibility _showSubEvent;
        private Visibility _showBackToReception;
        private Visibility _showSynchronize;
        private bool _subEventEnabled;

        /// <summary>
        /// API 通信エラーの通知
        /// </summary>
        public readonly ApiExceptionHandler apiExceptionHandler = new ApiExceptionHandler();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isLogin">ログインフラグ</param>
        /// <param name="offlineMode">オフラインモードフラグ</param>
        public ApplicationViewModel(bool isLogin, bool offlineMode)
        {
            this._isLogin = isLogin;
            // Only this class can set OfflineMode, and it does so only here, so the mode stays the
            // same for the view model's lifetime.
            this.OfflineMode = offlineMode;
        }

        /// <summary>
        /// オフラインモード
        /// </summary>
        public bool OfflineMode { get; private set; }

        /// <summary>
        /// 選択中のイベント情報
        /// </summary>
        public EventInfo EventInfo
        {
            get { return _eventInfo; }
            // The event is raised on every assignment, even when the value is unchanged.
            set { _eventInfo = value; OnPropertyChanged("EventInfo"); }
        }

        /// <summary>
        /// 表示中のページ ViewModel
        /// </summary>
        public object CurrentPageViewModel
        {
            get { return _currentPageViewModel; }
            // Assigning a new page view model is how pages are switched; the field keeps no
            // reference to the previous one.
            set { _currentPageViewModel = value; OnPropertyChanged("CurrentPageViewModel"); }
        }

        /// <summary>
        /// ページ表示領域
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// サブイベントボタン 表示フラグ
        /// </summary>
        public Visibility ShowSubEvent
        {
            get { return _showSubEvent; }
            set { _showSubEvent = value; OnPropertyChanged("ShowSubEvent"); }
        }

        /// <summary>
        /// 受付へ戻るボタン 表示フラグ
        /// </summary>
        public Visibility ShowBackToReception
        {
            get { return _showBackToReception; }
            set { _showBackToReception = value; OnPropertyChanged("ShowBackToReception"); }
        }

        /// <summary>
        /// 同期ボタン 表示フラグ
        /// </summary>
        public Visibility ShowSynchronize
        {
            get { return _showSynchronize; }
            set { _showSynchronize = value; OnPropertyChanged("ShowSynchronize"); }
        }

        /// <summary>
        /// サブイベントボタン 有効フラグ
        /// </summary>
        public bool SubEventEnabled
        {
            get { return _subEventEnabled; }
            // Raised even when the value is unchanged. EventListPageViewModel resets this to false
            // when the event list opens.
            set { _subEventEnabled = value; OnPropertyChanged("SubEventEnabled"); }
        }

        /// <summary>
        /// ログアウト API 通信 (オンラインでログインしている場合のみ、失敗しても画面は閉じる)
        /// </summary>
        public void logoutApi()
        {
            // Returns without calling the API unless the window was opened logged in and online.
            if (!_isLogin || OfflineMode)
            {
                return;
            }
            // Every exception is swallowed, so a failed logout call never stops the window from
            // closing.
            try
            {
                new Logout().processApi();
            }
            catch (Exception)
            {

            }
        }

        #region [ICommand]
        private ICommand _logoutCommand;
        private ICommand _backToReceptionCommand;
        private ICommand _synchronizeCommand;
        private ICommand _eventListCommand;
        private ICommand _subEventCommand;
        private ICommand _exitCommand;
        private ICommand _versionCommand;

        /// <summary>
        /// ログアウトボタン (ログイン画面を開き、メイン画面を閉じる)
        /// </summary>
        public ICommand Logout
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance.
                if (_logoutCommand == null)
                {
                    _logoutCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // The old main window is captured first, because MainWindow is
                            // reassigned to the login window before the old one is closed.
                            Window main = Application.Current.MainWindow;
                            LoginWindow login = new LoginWindow();
                            Application.Current.MainWindow = login;
                            login.Show();
                            // MainWindow.OnClosed がログアウト API を呼ぶ
                            main.Close();
                        }
                    };
                }
                return _logoutCommand;
            }
        }

        /// <summary>
        /// 受付へ戻るボタン
        /// </summary>
        public ICommand BackToReception
        {
            get
            {
                if (_backToReceptionCommand == null)
                {
                    _backToReceptionCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // Builds a fresh check-in page for the current event, so no state from
                            // the previous check-in page is kept.
                            CurrentPageViewModel = new CheckinPageViewModel(this) { EventInfo = EventInfo };
                        }
                    };
                }
                return _backToReceptionCommand;
            }
        }

        /// <summary>
        /// 同期ボタン (オフラインデータをサーバへ送信)
        /// </summary>
        public ICommand Synchronize
        {
            get
            {
                if (_synchronizeCommand == null)
                {
                    _synchronizeCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // The splash runs the upload. Any exception is stored in error instead
                            // of being thrown, and it is read after the modal ShowDialog returns.
                            Exception error = null;
                            ProcessingSplash splash = new ProcessingSplash("同期中です。", "しばらくお待ちください。", () =>
                            {
                                try
                                {
                                    // Called inside the splash action, so the dialog is visible
                                    // while the upload runs.
                                    OfflineManager.GetInstance().synchronizeData();
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                }
                            });
                            // Making the main window the owner keeps the splash in front of it
                            // while the dialog is shown.
                            splash.Owner = Application.Current.MainWindow;
                            splash.ShowDialog();

                            if (error == null)
                            {
                                MessageBox.Show("同期が完了しました。", "同期");
                            }
                            else
                            {
                                // A UIException shows its own message. Any other error gets a
                                // generic failure line; for example, an error message X becomes
                                // 同期に失敗しました。 followed by X on the next line.
                                MessageBox.Show(error is UIException ? error.Message : "同期に失敗しました。" + Environment.NewLine + error.Message, "同期");
                            }
                        }
                    };
                }
                return _synchronizeCommand;
            }
        }

        /// <summary>
        /// イベント一覧ボタン (オンラインのみ)
        /// </summary>
        public ICommand EventList
        {
            get
            {
                if (_eventListCommand == null)
                {
                    _eventListCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // Each press builds a new list page, which loads the event list from
                            // the API while it is being constructed.
                            CurrentPageViewModel = new EventListPageViewModel(this);
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // In offline mode the command cannot execute, so buttons bound to it
                            // are disabled.
                            return !OfflineMode;
                        }
                    };
                }
                return _eventListCommand;
            }
        }

        /// <summary>
        /// サブイベントボタン
        /// </summary>
        public ICommand SubEvent
        {
            get
            {
                if (_subEventCommand == null)
                {
                    _subEventCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // A new subevent page view model is created on every press, with no
                            // CanExecute check here.
                            CurrentPageViewModel = new SubEventPageViewModel(this);
                        }
                    };
                }
                return _subEventCommand;
            }
        }

        /// <summary>
        /// 終了メニュー
        /// </summary>
        public ICommand Exit
        {
            get
            {
                if (_exitCommand == null)
                {
                    _exitCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // Ends the whole application, whichever window is showing.
                            Application.Current.Shutdown();
                        }
                    };
                }
                return _exitCommand;
            }
        }

        /// <summary>
        /// バージョン情報メニュー
        /// </summary>
        public ICommand Version
        {
            get
            {
                if (_versionCommand == null)
                {
                    _versionCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            System.Reflection.AssemblyName name = System.Reflection.Assembly.GetExecutingAssembly().GetName();
                            MessageBox.Show(name.Name + Environment.NewLine + "バージョン " + name.Version, "バージョン情報");
                        }
                    };
                }
                return _versionCommand;
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            // Protected so that derived view models can raise it too; the null check covers the
            // case of no subscribers.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
