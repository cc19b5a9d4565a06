/*
 * Shows one applicant's registration for the chosen program and records their check-in. The search
 * tab fills it by calling initialize and then setting Form and Header. Contents is rebuilt from
 * both on every read through ConfirmTabViewModel.getContents, and each setter raises Contents so
 * the bound list refreshes. The CheckIn command sends program status 3 to the server through
 * Synchronize, or to OfflineManager when the page is in OfflineMode, then marks the form and shows
 * a result message. Back returns to the barcode tab or the search tab, depending on which tab
 * holds this instance.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// プログラム受付 申込情報確認タブ 用 ViewModel
    /// </summary>
    class SEConfirmTabViewModel : SEITabViewModel
    {
        /// <summary>
        /// Null until a form is assigned; the CheckIn command is enabled only while it is set, and
        /// checkIn relies on it being non-null.
        /// </summary>
        RegistrationForm _form;
        RegistrationHeader _header;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親 ViewModel クラスのインスタンス</param>
        public SEConfirmTabViewModel(SECheckinPageViewModel parent) : base(parent)
        {
            // The message area starts hidden; setMessage shows it together with the text.
            MessageCond = Visibility.Collapsed;
        }

        /// <summary>
        /// 申込情報 (Status はプログラムの申し込み状況)
        /// </summary>
        public RegistrationForm Form
        {
            get { return _form; }
            // Raising Contents as well makes the view re-read the computed list, which has no
            // backing field of its own.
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
            // Built anew on each read, so it reflects the current header and form, including a
            // Status that checkIn changes before raising Contents.
            get { return ConfirmTabViewModel.getContents(_header, _form); }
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
            // Clears both inputs and hides the message so a reused instance shows nothing of the
            // previous applicant until new data is assigned.
            Form = null;
            Header = null;
            setMessage(null);
        }

        private void setMessage(string message)
        {
            Message = message;
            // Null hides the message area; any other string, even an empty one, shows it.
            MessageCond = message == null ? Visibility.Collapsed : Visibility.Visible;
            OnPropertyChanged("Message");
            OnPropertyChanged("MessageCond");
        }

        /// <summary>
        /// プログラムへの受付 (登録自体の状態は変更しない)
        /// </summary>
        private void checkIn()
        {
            string eventId = parent.EventInfo.EventId;
            // Status 3 is the checked-in value (the search tab treats 1 as applied and 3 as
            // checked in); the entry is stamped with the current time and wrapped in the selected
            // sub-event.
            ProgramCondition program = new ProgramCondition() { Id = parent.SubEventProgram.ProgramId, Status = 3 };
            program.setLastUpdate(DateTime.Now);
            SubEventCondition condition = new SubEventCondition() { Id = parent.SubEvents.SubEventId, Programs = new ProgramCondition[] { program } };

            // Online, the change is sent at once; offline, it is written through OfflineManager
            // and no network call is made.
            if (!parent.getParent().OfflineMode)
            {
                Synchronize api = new Synchronize();
                api.updateData = new SynchronizeEntity()
                {
                    EventId = eventId,
                    // 登録の Status 0 はサーバで「変更しない」
                    Subscriptions = new Subscription[] {
                        new Subscription() { RegistNumber = _form.RegistNumber, Status = 0, HasSubevent = true, SubEvents = new SubEventCondition[] { condition } }
                    },
                };
                // A WebException thrown here is not caught in this method and reaches the CheckIn
                // command handler.
                RestResponse response = api.processApi();
                if (!response.isOk())
                {
                    // Returning here leaves _form unchanged, so the screen keeps the old status
                    // and only the failure text is shown.
                    setMessage(ConfirmTabViewModel.getFailureMessage(response));
                    return;
                }
            }
            else
            {
                OfflineManager.GetInstance().checkIntoProgram(eventId, _form.RegistNumber, condition);
            }
            // The local copy is updated only after the server accepted the change or the offline
            // store was written, so the screen shows the new status without fetching again.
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
                                // A WebException is passed to the application-wide handler with a
                                // fixed message; any other exception has its own message appended
                                // on a new line.
                                checkIn();
                            }
                            catch (WebException ex)
                            {
                                parent.getParent().apiExceptionHandler.handleException(ex);
                                setMessage("受付できませんでした。");
                            }
                            catch (Exception ex)
                            {
                                setMessage("受付できませんでした。" + Environment.NewLine + ex.Message);
                            }
                        },
                        CanExecuteHandler = parameter =>
                        {
                            // Returns false while no form is assigned, for example right after
                            // initialize.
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
                            // This type can be held under both the code tab and the search tab;
                            // comparing the instance held for the code tab with this one shows
                            // which tab opened the confirmation.
                            if (parent.getChildViewModel(SECheckinPageViewModel.TAB.TAB_CODE, typeof(SEConfirmTabViewModel)) == this)
                            {
                                SEBarcodeTabViewModel barcode = parent.getChildViewModel(SECheckinPageViewModel.TAB.TAB_CODE, typeof(SEBarcodeTabViewModel)) as SEBarcodeTabViewModel;
                                // Reset before it is made current again.
                                barcode.initialize();
                                parent.CurrentCodeTabViewModel = barcode;
                            }
                            else
                            {
                                parent.CurrentSearchTabViewModel = parent.getChildViewModel(SECheckinPageViewModel.TAB.TAB_SEARCH, typeof(SESearchTabViewModel));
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
