/*
 * Backs the event list page. Construction resets the parent's toolbar state and loads the events
 * from the API, reporting any failure in Message. Select builds a check-in page for the chosen
 * event and switches to it only when that page reports it is selected. Download asks for
 * confirmation through a MahApps dialog, then fetches the event's offline data behind a splash.
 * After a failed selection or a finished download, initialize runs again so the toolbar matches
 * the current state, with the synchronize button shown only when OfflineManager reports offline
 * data.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// イベント一覧画面 用 ViewModel
    /// </summary>
    class EventListPageViewModel : IPageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// One settings object is shared by every instance for the yes-or-no download confirmation.
        /// </summary>
        private static MetroDialogSettings _dialogSettings = new MetroDialogSettings()
        {
            AffirmativeButtonText = "はい",
            NegativeButtonText = "いいえ",
            AnimateHide = true,
            AnimateShow = true,
            ColorScheme = MetroDialogColorScheme.Theme,
        };

        /// <summary>
        /// コンストラクタ (イベント一覧を API から取得する)
        /// </summary>
        /// <param name="parent">親 ViewModel クラスのインスタンス</param>
        public EventListPageViewModel(ApplicationViewModel parent) : base(parent)
        {
            // 受付画面で有効にしたサブイベントボタンを戻す
            parent.SubEventEnabled = false;
            // Button state is set before the API call, so it is in place even if fetching fails.
            initialize();

            try
            {
                // Only WebException is caught here; any other exception from the call propagates
                // out of the constructor.
                EventListResponse response = new EventList().processApi();
                if (response.isOk())
                {
                    // Events stays null when the response is not OK.
                    Events = response.Data;
                    OnPropertyChanged("Events");
                }
                else
                {
                    setMessage("イベント一覧を取得できませんでした。" + Environment.NewLine + response.message);
                }
            }
            catch (WebException ex)
            {
                // The shared handler on the parent reports the network error, and Message gets
                // only the generic line.
                parent.apiExceptionHandler.handleException(ex);
                setMessage("イベント一覧を取得できませんでした。");
            }
        }

        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public IDialogCoordinator DialogCoordinator { get; set; }

        /// <summary>
        /// イベント一覧
        /// </summary>
        public EventInfo[] Events { get; private set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// ボタンの表示状態を設定する
        /// </summary>
        private void initialize()
        {
            parent.ShowSubEvent = Visibility.Collapsed;
            parent.ShowBackToReception = Visibility.Collapsed;
            // Recomputed on each call, so the button tracks whether offline data exists after a
            // download.
            parent.ShowSynchronize = OfflineManager.GetInstance().existOfflineData(false) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void setMessage(string message)
        {
            Message = message;
            OnPropertyChanged("Message");
        }

        #region [ICommand]
        private ICommand _selectCommand;
        private ICommand _downloadCommand;

        /// <summary>
        /// イベント選択 (受付画面に切替)
        /// </summary>
        public ICommand Select
        {
            get
            {
                if (_selectCommand == null)
                {
                    _selectCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // Clears any previous message before trying the selection.
                            setMessage(null);
                            // 受付画面の ViewModel はボタンの表示状態を変えるため、選択できなければ戻す
                            CheckinPageViewModel page = new CheckinPageViewModel(parent) { EventInfo = parameter as EventInfo };
                            try
                            {
                                // IsSelected is read inside the try, so any exception it raises is
                                // caught here.
                                if (page.IsSelected)
                                {
                                    parent.CurrentPageViewModel = page;
                                    return;
                                }
                                setMessage("イベントを選択できませんでした。");
                            }
                            catch (WebException ex)
                            {
                                // A network error is passed to the handler without setting
                                // Message.
                                parent.apiExceptionHandler.handleException(ex);
                            }
                            catch (Exception ex)
                            {
                                setMessage("イベントを選択できませんでした。" + Environment.NewLine + ex.Message);
                            }
                            // Reached only when the selection did not succeed, since success
                            // returns early.
                            initialize();
                        }
                    };
                }
                return _selectCommand;
            }
        }

        /// <summary>
        /// オフラインデータのダウンロード
        /// </summary>
        public ICommand Download
        {
            get
            {
                if (_downloadCommand == null)
                {
                    _downloadCommand = new DelegateCommand()
                    {
                        ExecuteHandler = async parameter =>
                        {
                            // Runs in an async handler so the dialog can be awaited.
                            // DialogCoordinator must already have been set by the view, and the
                            // parameter is expected to be an EventInfo.
                            EventInfo eventInfo = parameter as EventInfo;
                            string message = eventInfo.EventName + Environment.NewLine + "のオフラインデータをダウンロードしますか?" + Environment.NewLine + "既存のオフラインデータは削除されます。";
                            var res = await DialogCoordinator.ShowMessageAsync(this, "オフラインデータのダウンロード", message, MessageDialogStyle.AffirmativeAndNegative, _dialogSettings);
                            // Any result other than Affirmative, including a dismissed dialog,
                            // leaves everything unchanged.
                            if (res != MessageDialogResult.Affirmative)
                            {
                                return;
                            }

                            Exception error = null;
                            // Exceptions are captured in error inside the splash action and
                            // reported after the modal dialog closes.
                            ProcessingSplash splash = new ProcessingSplash("ダウンロード中です。", "しばらくお待ちください。", () =>
                            {
                                try
                                {
                                    OfflineManager.GetInstance().fetchData(eventInfo.EventId);
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                }
                            });
                            splash.Owner = Application.Current.MainWindow;
                            splash.ShowDialog();

                            if (error == null)
                            {
                                setMessage("オフラインデータをダウンロードしました。");
                            }
                            else
                            {
                                // A UIException is shown as it is; other errors get the generic
                                // line followed by their own message.
                                setMessage(error is UIException ? error.Message : "ダウンロードに失敗しました。" + Environment.NewLine + error.Message);
                            }
                            // Runs after both success and failure, so the synchronize button
                            // appears once offline data exists.
                            initialize();
                        }
                    };
                }
                return _downloadCommand;
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            // Checked for null because no view may be bound yet.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
