/*
 * Takes a registration number typed or scanned into the barcode tab, rejects blank input, and
 * looks up the registration either through the server API or in the local offline store, depending
 * on the parent page's offline mode. Assigning RegistNumber drives the whole flow: validation,
 * then the lookup, then either a switch of the code tab to a confirmation view model loaded with
 * the form and header, or an error. Non-success API replies are shown through Message and
 * MessageCond. Blank input, offline misses and thrown exceptions become an error on the
 * RegistNumber field. initialize resets the tab so it can be reused.
 */
using ConferenceER_Reception.Api;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace ConferenceER_Reception.ViewModel
{
    /// <summary>
    /// バーコードリーダタブ 用 ViewModel
    /// </summary>
    class BarcodeTabViewModel : ITabViewModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親 ViewModel クラスのインスタンス</param>
        public BarcodeTabViewModel(CheckinPageViewModel parent) : base(parent) {
            this.registNo = null;
            MessageCond = Visibility.Hidden;
        }

        string registNo;
        /// <summary>
        /// 登録番号
        /// </summary>
        public string RegistNumber
        {
            get
            {
                return this.registNo;
            }
            set
            {
                // Collapsing the message at the start of every assignment hides the result of the
                // previous lookup before the new one runs.
                MessageCond = Visibility.Collapsed;
                OnPropertyChanged("MessageCond");
                // The field is stored before validation because _validation reads the value back
                // through the RegistNumber getter.
                this.registNo = value;
                // On blank input the method stops once the field error is set, and the blank value
                // stays in registNo.
                if (!_validation())
                {
                    return;
                }
                // Both branches end in switchPageToConfirmTab when a registration is found.
                if (!parent.getParent().OfflineMode)
                {
                    try
                    {
                        // Any other failure of the online lookup is shown as a field error.
                        memberInfo();
                    }
                    catch (Exception ex)
                    {
                        setError("エラーが発生しました。" + ex.Message);
                    }
                }
                else
                {
                    showOfflineMemberInfo();
                }
            }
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
        /// タブの表示状態と入力値をリセットするメソッド
        /// </summary>
        public void initialize()
        {
            this.registNo = null;
            Message = null;
            MessageCond = Visibility.Hidden;
            OnPropertyChanged("MessageCond");
            OnPropertyChanged("Message");
        }

        /// <summary>
        /// 登録情報取得 API サーバへの問合せ 結果処理
        /// </summary>
        private void memberInfo()
        {
            MemberInfo api = new MemberInfo();
            api.RegistNumber = this.registNo;
            RestResponse response = null;
            try
            {
                // A WebException goes to the application's exception handler, and the method
                // returns without setting Message.
                response = api.processApi();
            }
            catch (System.Net.WebException ex)
            {
                parent.getParent().apiExceptionHandler.handleException(ex);
                return;
            }

            HttpStatusCode code = response.statusCode;
            // Success needs both HTTP 200 and the response's own status flag, so a 200 reply with
            // status false falls through to the unknown-error branch.
            if (code == HttpStatusCode.OK && response.status)
            {
                // The cast relies on processApi returning a MemberInfoResponse for this API.
                var res = response as MemberInfoResponse;
                RegistrationForm form = res.Data;
                RegistrationHeader header = res.Header;
                switchPageToConfirmTab(header, form);
                return;
            }
            string msg = response.message;
            if (code == HttpStatusCode.NotFound)
            {
                Message = "該当の申し込みデータが見つかりません。";
            }
            else
            {
                Message = "不明なエラーが発生しました。";
                // The server's text is appended on a new line only when it is neither null nor
                // empty, for example the generic error line followed by the server's reason.
                if (msg != null && !msg.Equals(string.Empty))
                {
                    Message += Environment.NewLine + msg;
                }
            }
            MessageCond = Visibility.Visible;
            // Clearing registNo and raising RegistNumber empties the input box, so the next scan
            // starts from nothing.
            this.registNo = null;
            OnPropertyChanged("RegistNumber");
            OnPropertyChanged("Message");
            OnPropertyChanged("MessageCond");
        }

        /// <summary>
        /// 入力値検査
        /// </summary>
        /// <returns>検査結果</returns>
        private bool _validation()
        {
            // The check rejects null, "" and strings made only of spaces.
            if (string.IsNullOrEmpty(this.RegistNumber) || string.IsNullOrWhiteSpace(this.RegistNumber))
            {
                setError("入力値は空白にできません。");
                return false;
            }
            // Clears any error left on the field by an earlier input.
            RemoveError("RegistNumber");
            return true;
        }

        /// <summary>
        /// Barcodeタブ のオフライン申込情報検索
        /// </summary>
        private void showOfflineMemberInfo()
        {
            OfflineManager offline = OfflineManager.GetInstance();
            try
            {
                // The event id comes from the event information held by OfflineManager, not from
                // the page.
                string eventId = offline.getEventInfo(true).EventId;
                var header = offline.getHeader(eventId, true);
                var form = offline.getRegistration(eventId, this.registNo);
                if (form != null)
                {
                    switchPageToConfirmTab(header, form);
                    return;
                }
                else
                {
                    // An offline miss is shown as a field error instead of through Message, and
                    // the input is then cleared.
                    setError("該当の申し込みが見つかりません。");
                    this.registNo = null;
                    OnPropertyChanged("RegistNumber");
                    return;
                }
            }
            catch (Exception ex)
            {
                setError("エラーが発生しました。" + ex.Message);
            }
        }

        /// <summary>
        /// 入力情報エラーをセットするメソッド
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void setError(string message)
        {
            // Every error of this tab is attached to the RegistNumber property, so it appears at
            // the input box.
            AddError("RegistNumber", message);
        }

        /// <summary>
        /// 申込情報確認タブに画面切替
        /// </summary>
        /// <param name="header">申込ヘッダ情報</param>
        /// <param name="form">申込情報</param>
        private void switchPageToConfirmTab(RegistrationHeader header, RegistrationForm form)
        {
            // Reuses the confirmation view model already registered for the code tab when there is
            // one. initialize runs in both cases, so state from a previous registrant is cleared
            // before the new form and header are set.
            ConfirmTabViewModel confirm = parent.getChildViewModel(CheckinPageViewModel.TAB.TAB_CODE, typeof(ConfirmTabViewModel)) as ConfirmTabViewModel;
            if (confirm == null)
            {
                confirm = new ConfirmTabViewModel(parent);
            }
            confirm.initialize();
            confirm.Form = form;
            confirm.Header = header;
            // Assigning CurrentCodeTabViewModel replaces what the code tab shows with the
            // confirmation view.
            parent.CurrentCodeTabViewModel = confirm;
        }
    }
}
