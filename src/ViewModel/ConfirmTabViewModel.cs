/*
 * Drives the confirmation tab of the check-in page. It shows one registration as label-value pairs
 * built from a header definition, and checks that registrant in. When online, check-in goes to the
 * server through the synchronize API; when offline, it goes to OfflineManager's local data. The
 * local Form status changes only after either path succeeds. Back checks whether this instance is
 * the one the parent registered under the code tab, and otherwise returns to the search tab.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// 申込情報確認タブ 用 ViewModel
    /// </summary>
    class ConfirmTabViewModel : ITabViewModel
    {
        RegistrationForm _form;
        RegistrationHeader _header;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親 ViewModel クラスのインスタンス</param>
        public ConfirmTabViewModel(CheckinPageViewModel parent) : base(parent)
        {
            // The message area starts hidden, before any message is set.
            MessageCond = Visibility.Collapsed;
        }

        /// <summary>
        /// 申込情報
        /// </summary>
        public RegistrationForm Form
        {
            get { return _form; }
            // Contents is computed from Form and Header, so changing either one must also raise
            // Contents.
            set { _form = value; OnPropertyChanged("Form"); OnPropertyChanged("Contents"); }
        }

        /// <summary>
        /// 申込ヘッダ情報
        /// </summary>
        public RegistrationHeader Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged("Header"); OnPropertyChanged("Contents"); }
        }

        /// <summary>
        /// 表示内容 (ヘッダの項目ごとに 項目名・値)
        /// </summary>
        public List<ConfirmContent> Contents
        {
            // A new list is built on every read, so bindings see the current Form values after
            // each Contents notification.
            get { return getContents(_header, _form); }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// メッセージ表示フラグ
        /// </summary>
        public Visibility MessageCond { get; private set; }

        /// <summary>
        /// タブの表示内容をリセットするメソッド
        /// </summary>
        public void initialize()
        {
            Form = null;
            Header = null;
            setMessage(null);
        }

        /// <summary>
        /// ヘッダの項目ごとに 項目名と申込情報の値を返す (確認タブ共通)
        /// </summary>
        /// <param name="header">申込ヘッダ情報</param>
        /// <param name="form">申込情報</param>
        public static List<ConfirmContent> getContents(RegistrationHeader header, RegistrationForm form)
        {
            List<ConfirmContent> contents = new List<ConfirmContent>();
            if (header == null || form == null)
            {
                return contents;
            }
            foreach (DictionaryEntry entry in header.getHeader())
            {
                // Each header key names a RegistrationForm property, which is looked up by
                // reflection. An unknown key gives a null value for that row instead of failing; a
                // key RegistNumber, for example, yields its label and the form's RegistNumber.
                PropertyInfo property = typeof(RegistrationForm).GetProperty((string)entry.Key);
                contents.Add(new ConfirmContent()
                {
                    Key = (string)entry.Key,
                    Label = (string)entry.Value,
                    Value = property == null ? null : property.GetValue(form),
                });
            }
            return contents;
        }

        /// <summary>
        /// 受付結果のメッセージ (受付できなかった場合はサーバのメッセージを添える)
        /// </summary>
        public static string getFailureMessage(RestResponse response)
        {
            string message = "受付できませんでした。";
            // Server text is appended on a new line only when it is present; for example, message
            // X gives 受付できませんでした。 and then X. A null or empty message leaves just the first line.
            if (!string.IsNullOrEmpty(response.message))
            {
                message += Environment.NewLine + response.message;
            }
            return message;
        }

        private void setMessage(string message)
        {
            Message = message;
            // Visibility follows the message: null hides the area, and any other string, even an
            // empty one, shows it.
            MessageCond = message == null ? Visibility.Collapsed : Visibility.Visible;
            OnPropertyChanged("Message");
            OnPropertyChanged("MessageCond");
        }

        /// <summary>
        /// 受付 (オンラインは同期 API、オフラインはローカルデータを更新)
        /// </summary>
        private void checkIn()
        {
            if (!parent.getParent().OfflineMode)
            {
                // The online path sends a single subscription for this registrant, with status 3
                // and the local time.
                Synchronize api = new Synchronize();
                api.updateData = new SynchronizeEntity()
                {
                    EventId = parent.EventId,
                    Subscriptions = new Subscription[] {
                        new Subscription() { RegistNumber = _form.RegistNumber, Status = 3, LastUpdate = DateTime.Now }
                    },
                };
                RestResponse response = api.processApi();
                // On a non-OK response, the failure message is shown and the method returns before
                // the form's status is touched.
                if (!response.isOk())
                {
                    setMessage(getFailureMessage(response));
                    return;
                }
            }
            else
            {
                // Offline check-in updates only the local data for this event and registration
                // number.
                OfflineManager.GetInstance().checkIn(parent.EventId, _form.RegistNumber);
            }
            // Reached only after success on either path. The form is updated locally, and Contents
            // is raised so the displayed status refreshes.
            _form.Status = 3;
            OnPropertyChanged("Contents");
            setMessage("受付しました。");
        }

        #region [ICommand]
        private ICommand _checkInCommand;
        private ICommand _backCommand;

        /// <summary>
        /// 受付ボタン
        /// </summary>
        public ICommand CheckIn
        {
            get
            {
                if (_checkInCommand == null)
                {
                    _checkInCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            try
                            {
                                checkIn();
                            }
                            catch (WebException ex)
                            {
                                // Network failures go to the shared handler on the top-level view
                                // model and show a message without details.
                                parent.getParent().apiExceptionHandler.handleException(ex);
                                setMessage("受付できませんでした。");
                            }
                            catch (Exception ex)
                            {
                                // Any other exception from checkIn shows its message under the
                                // generic line.
                                setMessage("受付できませんでした。" + Environment.NewLine + ex.Message);
                            }
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // Disabled while no form is loaded, which also keeps checkIn from
                            // running with a null _form.
                            return _form != null;
                        }
                    };
                }
                return _checkInCommand;
            }
        }

        /// <summary>
        /// 戻るボタン (タブの検索画面に切替)
        /// </summary>
        public ICommand Back
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new DelegateCommand()
                    {
                        ExecuteHandler = parameter =>
                        {
                            // If this instance is the one the parent registered for the code tab,
                            // the barcode tab is reset and shown again; otherwise the search tab
                            // goes back to its search view model.
                            if (parent.getChildViewModel(CheckinPageViewModel.TAB.TAB_CODE, typeof(ConfirmTabViewModel)) == this)
                            {
                                BarcodeTabViewModel barcode = parent.getChildViewModel(CheckinPageViewModel.TAB.TAB_CODE, typeof(BarcodeTabViewModel)) as BarcodeTabViewModel;
                                barcode.initialize();
                                parent.CurrentCodeTabViewModel = barcode;
                            }
                            else
                            {
                                parent.CurrentSearchTabViewModel = parent.getChildViewModel(CheckinPageViewModel.TAB.TAB_SEARCH, typeof(SearchTabViewModel));
                            }
                        }
                    };
                }
                return _backCommand;
            }
        }
        #endregion
    }
}
